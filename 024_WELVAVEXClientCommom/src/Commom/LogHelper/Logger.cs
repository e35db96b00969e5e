/*
 * Writes log lines to a file per day in a log folder under the program's base directory, and
 * removes old files. The four level methods all pass through Write, which builds one line from the
 * time to the millisecond, the level, the managed thread id and the message, with the exception
 * after it when given. Write then appends that line under a static lock. DeleteLogFile is separate
 * and can run at any time; it goes by each file's last write time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WELVAVEX.Client.Commom.LogHelper
{
    /// <summary>
    /// The program's log: one file a day, log\yyyyMMdd.log under the program's folder, one line
    /// per call: time, level, thread, message and the exception if one is given.
    /// </summary>
    public partial class Logger
    {
        /// <summary>
        /// Serializes appends from every thread in this process, so two lines never interleave in
        /// one file; it does not coordinate with other processes.
        /// </summary>
        private static readonly object fileLock = new object();

        /// <summary>Log files older than this many days go when DeleteLogFile runs.</summary>
        private const int KeepDays = 30;

        public static string LogDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log"); }
        }

        public static void Debug(object message, Exception ex = null)
        {
            Write("DEBUG", message, ex);
        }

        public static void Info(object message, Exception ex = null)
        {
            Write("INFO", message, ex);
        }

        public static void Warn(object message, Exception ex = null)
        {
            Write("WARN", message, ex);
        }

        public static void Error(object message, Exception ex = null)
        {
            Write("ERROR", message, ex);
        }

        /// <summary>
        /// Deletes the log files older than KeepDays days.
        /// </summary>
        public static void DeleteLogFile()
        {
            if (!Directory.Exists(LogDir))
            {
                return;
            }
            // Midnight today minus KeepDays: with 30, a file last written at 10:00 thirty days ago
            // is kept, one written at 23:00 thirty-one days ago is deleted.
            DateTime limit = DateTime.Now.Date.AddDays(-KeepDays);
            foreach (string file in Directory.GetFiles(LogDir, "*.log"))
            {
                // A file that is in use or read-only is skipped and the loop goes on to the next.
                try
                {
                    if (File.GetLastWriteTime(file) < limit)
                    {
                        File.Delete(file);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        private static void Write(string level, object message, Exception ex)
        {
            DateTime now = DateTime.Now;
            var line = new StringBuilder();
            line.Append(now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(' ').Append(level)
                .Append(" [").Append(System.Threading.Thread.CurrentThread.ManagedThreadId).Append("] ")
                .Append(message);
            if (ex != null)
            {
                line.Append(Environment.NewLine).Append(ex);
            }
            line.Append(Environment.NewLine);
            try
            {
                lock (fileLock)
                {
                    // Repeated on each write, so a folder removed while the program runs is
                    // recreated.
                    Directory.CreateDirectory(LogDir);
                    // The file name comes from the same timestamp as the line, so a line stamped
                    // just after midnight goes to the new day's file.
                    File.AppendAllText(Path.Combine(LogDir, now.ToString("yyyyMMdd") + ".log"), line.ToString(), Encoding.UTF8);
                }
            }
            catch (IOException)
            {
                // Logging never stops the caller.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
