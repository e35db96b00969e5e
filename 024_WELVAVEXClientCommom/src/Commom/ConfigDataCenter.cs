// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class ConfigDataCenter
    {
        public static string ClientVersion { get; set; }
        public static string CurrentUserName { get; set; }
        public static global::System.DateTime InitDate { get; set; }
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
        public static dynamic LoadRootDirFiles(string oldUsersSaveFileName) { return default; }
        public static T LoadUserXMLFiles<T>(string arg0) { return default; }
        public static void SaveUserRootFiles(string arg0, string oldUsersSaveFileName, global::System.IO.FileMode create) { }
    }
}
