// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class SetupTemplateHelper
    {
        public static global::WELVAVEX.Client.DataCenter.SetupTemplateModel Load(string funcCode) { return default; }
        public static global::WELVAVEX.Client.DataCenter.SetupTemplateModel LoadFromServer(global::WELVAVEX.Client.DataCenter.ConfigType configType) { return default; }
        public static global::WELVAVEX.Client.DataCenter.SetupTemplateModel LoadHighNavTraderConfig(global::WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig, object configType) { return default; }
        public static global::WELVAVEX.Client.DataCenter.SetupTemplateModel LoadListViewConfig(global::WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig, object configType) { return default; }
        public static global::WELVAVEX.Client.DataCenter.SetupTemplateModel LoadTraderConfig(global::WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig, object configType) { return default; }
        public static global::WELVAVEX.Client.DataCenter.SetupTemplateModel LoadViewDefualtConfig(global::WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig, object viewConfigType) { return default; }
        public static void Save(global::WELVAVEX.Client.DataCenter.SetupTemplateModel configuratorTemplate, string funcCode) { }
        public static void SaveListCheckBoxToServer(global::WELVAVEX.Client.DataCenter.SetupTemplateModel st, global::WELVAVEX.Client.DataCenter.ConfigType configtype) { }
        public static void SaveSwitchViewDefualtConfig(global::WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig, global::WELVAVEX.Client.DataCenter.ConfigType configType) { }
        public static void SaveToServer(global::WELVAVEX.Client.DataCenter.SetupTemplateModel st, global::WELVAVEX.Client.DataCenter.ConfigType configtype) { }
        public static void SaveTraderConfig(global::WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig, object configType) { }
        public static void SaveViewDefualtConfig(global::WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig, object viewConfigType) { }
    }
}
