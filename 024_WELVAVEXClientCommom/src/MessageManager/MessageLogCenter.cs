using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The messages of the message panel: every AddErrorMessage is kept (with its time and the two
    /// numbers the caller gave), written to the log, and announced through MessageAdded, which
    /// may be raised on any thread.
    /// </summary>
    public partial class MessageLogCenter
    {
        private readonly List<MessageLogItem> messages = new List<MessageLogItem>();

        public static global::WELVAVEX.Client.MessageManager.MessageLogCenter Instance { get; set; } = new MessageLogCenter();

        public event Action<MessageLogItem> MessageAdded;

        /// <summary>
        /// A copy of the messages so far, oldest first.
        /// </summary>
        public List<MessageLogItem> GetMessages()
        {
            lock (messages)
            {
                return new List<MessageLogItem>(messages);
            }
        }

        public void AddErrorMessage(string errorInfo, int kind = 0, int code = 0, object playMusic = null, object rowIds = null, bool flag = false)
        {
            var item = new MessageLogItem(DateTime.Now, FormatErrorText(errorInfo, kind, code, playMusic, rowIds, flag), kind, code);
            lock (messages)
            {
                messages.Add(item);
            }
            Commom.LogHelper.Logger.Info("消息:" + item.Text);
            MessageAdded?.Invoke(item);
        }

        /// <summary>The message with its sound (kind and code 0).</summary>
        public void AddErrorMessage(string errorInfo, object playMusic)
        {
            AddErrorMessage(errorInfo, 0, 0, playMusic);
        }

        public void AddErrorMessage(object errorInfo, int kind = 0, int code = 0)
        {
            AddErrorMessage(Convert.ToString(errorInfo), kind, code);
        }

        /// <summary>
        /// The text as the panel shows it: one line, without surrounding blanks.
        /// </summary>
        public static string FormatErrorText(string errorInfo, int kind, int code, object playMusic, object rowIds, bool flag)
        {
            return (errorInfo ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();
        }
    }

    public class MessageLogItem
    {
        public MessageLogItem(DateTime time, string text, int kind, int code)
        {
            Time = time;
            Text = text;
            Kind = kind;
            Code = code;
        }

        public DateTime Time { get; }
        public string Text { get; }
        public int Kind { get; }
        public int Code { get; }
    }
}
