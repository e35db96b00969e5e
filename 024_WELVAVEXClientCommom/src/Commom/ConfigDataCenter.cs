using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace WELVAVEX.Client.Commom
{
    public partial class ConfigDataCenter
    {
        public static string ClientVersion { get; set; }
        public static string CurrentUserName { get; set; }
        // The trade date, as the sign-in takes it (Operator.InitDate: today).
        public static global::System.DateTime InitDate { get; set; } = global::System.DateTime.Today;
        public static bool IsComboVisiable { get; set; }
        public static bool IsCommandNeedTrader { get; set; }
        public static bool IsGemRegistrationSystem { get; set; }
        public static bool IsNotShowExchangeGroup { get; set; }
        public static bool IsPBSystem { get; set; }
        public static bool IsPreOrder { get; set; }
        public static bool IsRiskRelease { get; set; }
        public static bool IsTORRORENClient { get; set; }
        public static int PasswordDate { get; set; }
        public static string Site { get; set; }
        public static global::WELVAVEX.Client.Contract.ServiceContracts.MessageContracts.ESystemSkin SystemSkin { get; set; }
        /// <summary>
        /// The folder of the signed-in user's files: UserData\&lt;CurrentUserName&gt; under the
        /// program's folder ("default" before anyone has signed in).
        /// </summary>
        public static string UserDir
        {
            get
            {
                string user = string.IsNullOrWhiteSpace(CurrentUserName) ? "default" : CurrentUserName.Trim();
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserData", user);
            }
        }

        /// <summary>
        /// The text of a file in the program's folder, or null when there is none.
        /// </summary>
        public static string LoadRootDirFiles(string fileName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
        }

        /// <summary>
        /// A file of the user's folder read as XML into T; default(T) when it is missing or unreadable.
        /// </summary>
        public static T LoadUserXMLFiles<T>(string fileName)
        {
            string path = Path.Combine(UserDir, fileName);
            if (!File.Exists(path))
            {
                return default(T);
            }
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("读取用户文件失败:" + path, ex);
                return default(T);
            }
        }

        /// <summary>
        /// Writes value as XML to a file of the user's folder.
        /// </summary>
        public static void SaveUserXMLFiles<T>(T value, string fileName)
        {
            Directory.CreateDirectory(UserDir);
            using (var stream = new FileStream(Path.Combine(UserDir, fileName), FileMode.Create))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }

        /// <summary>
        /// Writes text to a file in the program's folder; mode Create replaces it, Append adds to it.
        /// </summary>
        public static void SaveUserRootFiles(string content, string fileName, FileMode mode)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            using (var stream = new FileStream(path, mode, FileAccess.Write))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                writer.Write(content);
            }
        }
    }
}
