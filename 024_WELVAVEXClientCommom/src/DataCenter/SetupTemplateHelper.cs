using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data.Request;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Loads and saves the screens' settings templates (SetupTemplateModel), in three places:
    /// - by function code (Load/Save): a file of the user's folder, SetupTemplate_&lt;funcCode&gt;.xml;
    /// - on the trading server by section (ConfigType), per operator: LoadFromServer,
    ///   LoadViewDefualtConfig and LoadListViewConfig read what SaveToServer,
    ///   SaveListCheckBoxToServer, SaveViewDefualtConfig and SaveSwitchViewDefualtConfig keep
    ///   (the whole template as XML text; query pubL.5.225, then add pubL.5.223 or replace
    ///   pubL.5.224);
    /// - the settings dialogs' part (confirmations, clearing after an order, the risk trial, quick
    ///   quantities, default price types…): the keys the dialogs write in the user's settings
    ///   (ConfigCenter section of the ConfigType), read by LoadTraderConfig and
    ///   LoadHighNavTraderConfig, written by SaveTraderConfig.
    /// A load that finds nothing saved gives a new template (the server's and the function code's)
    /// or leaves the screen's template as it is (the loads into a screen's template).
    /// </summary>
    public partial class SetupTemplateHelper
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SetupTemplateModel));

        /// <summary>
        /// The quick-quantity slots (ShortCutValue/ShortCutType n): 1–5 buy (or every direction),
        /// 6–10 sell, 11–15 target, 21–35 the high-NAV and centralized screens' further buttons.
        /// </summary>
        private static readonly int[] ShortCutSlots = Enumerable.Range(1, 15).Concat(Enumerable.Range(21, 15)).ToArray();

        /// <summary>
        /// The dialogs' default quick quantities of the five slots of a row (ratios, in percent).
        /// </summary>
        private static readonly double[] ShortCutDefaults = { 20, 25, 33, 50, 100 };

        /// <summary>
        /// The members that come from the settings dialogs' keys, never from a saved template.
        /// </summary>
        private static readonly HashSet<string> TraderMembers = new HashSet<string>
        {
            "BeforConfirm", "AfterConfirm", "CleanCode", "CleanPrice", "CleanQty", "BeforOrderDoRisk", "DefOrderDir",
            "EnableFalseType", "EnableRatio", "IsKJQ", "IsDiffDir", "ContiAutoCalc", "BuyPriceType", "SellPriceType", "IsAllSelected",
        };

        // ---- By function code, in the user's folder.

        public static SetupTemplateModel Load(string funcCode)
        {
            return ConfigDataCenter.LoadUserXMLFiles<SetupTemplateModel>(LocalFileName(funcCode)) ?? new SetupTemplateModel();
        }

        public static void Save(SetupTemplateModel configuratorTemplate, string funcCode)
        {
            ConfigDataCenter.SaveUserXMLFiles(configuratorTemplate, LocalFileName(funcCode));
        }

        private static string LocalFileName(string funcCode)
        {
            return "SetupTemplate_" + funcCode + ".xml";
        }

        // ---- On the trading server, by section.

        /// <summary>
        /// The operator's template of the section, or a new one when none is kept (or the server
        /// can't be asked); its configtype is the section.
        /// </summary>
        public static SetupTemplateModel LoadFromServer(ConfigType configType)
        {
            SetupTemplateModel model = ReadFromServer(configType) ?? new SetupTemplateModel();
            model.configtype = configType;
            return model;
        }

        public static void SaveToServer(SetupTemplateModel st, ConfigType configtype)
        {
            string text = ToText(st);
            FuncpubL_5_225Model row;
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (text == null || !TryQuery(op, configtype, out row))
            {
                return;
            }
            ReqBaseDTO req;
            if (row == null)
            {
                req = new ReqFuncpubL_5_223DTO(op.CommonDTO) { config_type = configtype.ToString(), config_value = text };
            }
            else
            {
                req = new ReqFuncpubL_5_224DTO(op.CommonDTO) { template_id = row.template_id, config_type = configtype.ToString(), config_value = text };
            }
            string errorMsg = "";
            LDFastMessageAdapter reply = null;
            if (!op.TradeLogic.SyncSend(req, ref errorMsg, ref reply))
            {
                LogHelper.Logger.Error("界面设置保存失败(" + configtype + ")：" + errorMsg);
            }
            reply?.FreeMsg();
        }

        /// <summary>
        /// A list's filter check boxes, kept with the rest of its template.
        /// </summary>
        public static void SaveListCheckBoxToServer(SetupTemplateModel st, ConfigType configtype)
        {
            SaveToServer(st, configtype);
        }

        public static void SaveSwitchViewDefualtConfig(SetupTemplateModel localConfig, ConfigType configType)
        {
            SaveToServer(localConfig, configType);
        }

        public static void SaveViewDefualtConfig(SetupTemplateModel localConfig, ConfigType viewConfigType)
        {
            SaveToServer(localConfig, viewConfigType);
        }

        /// <summary>
        /// The screen's kept state (directions, quantity and price types, locks, list filters…)
        /// copied into the screen's template; the dialogs' settings in it stay as they are.
        /// Returns the screen's template (a new one when it had none).
        /// </summary>
        public static SetupTemplateModel LoadViewDefualtConfig(SetupTemplateModel localConfig, ConfigType viewConfigType)
        {
            SetupTemplateModel saved = ReadFromServer(viewConfigType);
            if (localConfig == null)
            {
                localConfig = saved ?? new SetupTemplateModel();
            }
            else if (saved != null)
            {
                foreach (PropertyInfo property in typeof(SetupTemplateModel).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.CanWrite && !IsTraderMember(property.Name))
                    {
                        property.SetValue(localConfig, property.GetValue(saved, null), null);
                    }
                }
            }
            localConfig.configtype = viewConfigType;
            return localConfig;
        }

        /// <summary>
        /// A list's filters (the template that SaveListCheckBoxToServer keeps) into its template.
        /// </summary>
        public static SetupTemplateModel LoadListViewConfig(SetupTemplateModel localConfig, ConfigType configType)
        {
            return LoadViewDefualtConfig(localConfig, configType);
        }

        private static SetupTemplateModel ReadFromServer(ConfigType configType)
        {
            FuncpubL_5_225Model row;
            if (!TryQuery(OperatorManager.Instance.GetOperatorInfo(), configType, out row) || row == null)
            {
                return null;
            }
            try
            {
                using (var reader = new StringReader(row.config_value ?? ""))
                {
                    return (SetupTemplateModel)Serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException ex)
            {
                LogHelper.Logger.Error("界面设置无法读取(" + configType + ")", ex);
                return null;
            }
        }

        /// <summary>
        /// Asks the server for the operator's template of the section: false when it couldn't
        /// answer; row is null when it keeps none.
        /// </summary>
        private static bool TryQuery(Operator op, ConfigType configType, out FuncpubL_5_225Model row)
        {
            row = null;
            var req = new ReqFuncpubL_5_225DTO(op.CommonDTO) { config_type = configType.ToString() };
            string errorMsg = "";
            LDFastMessageAdapter reply = null;
            if (!op.TradeLogic.SyncSend(req, ref errorMsg, ref reply))
            {
                LogHelper.Logger.Error("界面设置查询失败(" + configType + ")：" + errorMsg);
                reply?.FreeMsg();
                return false;
            }
            row = MessageMapping.Parse<FuncpubL_5_225Model>(reply).LastOrDefault();
            reply.FreeMsg();
            return true;
        }

        /// <summary>
        /// The template as XML text; null (and a log line) when a member holds a value that XML
        /// can't carry.
        /// </summary>
        private static string ToText(SetupTemplateModel st)
        {
            try
            {
                using (var writer = new StringWriter(CultureInfo.InvariantCulture))
                {
                    Serializer.Serialize(writer, st);
                    return writer.ToString();
                }
            }
            catch (InvalidOperationException ex)
            {
                LogHelper.Logger.Error("界面设置无法保存", ex);
                return null;
            }
        }

        // ---- The settings dialogs' part, in the user's settings.

        /// <summary>
        /// The dialogs' settings of the section (ConfigCenter, with the dialogs' defaults) into the
        /// screen's template; returns it (a new one when it had none), its configtype the section.
        /// </summary>
        public static SetupTemplateModel LoadTraderConfig(SetupTemplateModel localConfig, ConfigType configType)
        {
            SetupTemplateModel model = localConfig ?? new SetupTemplateModel();
            ConfigCenter config = ConfigCenter.Instance;
            model.configtype = configType;
            model.BeforConfirm = config.GetConfigBool(configType, "befor_confirm", true);
            model.AfterConfirm = config.GetConfigBool(configType, "after_confirm", true);
            model.CleanCode = config.GetConfigBool(configType, "clean_code", false);
            model.CleanPrice = config.GetConfigBool(configType, "clean_price", false);
            model.CleanQty = config.GetConfigBool(configType, "clean_qty", true);
            model.BeforOrderDoRisk = config.GetConfigBool(configType, "befor_order_dorisk", false);
            model.DefOrderDir = config.GetConfigInt(configType, "def_order_dir", 1);
            model.EnableFalseType = config.GetConfigInt(configType, "enable_false_type", 1);
            model.EnableRatio = config.GetConfigDouble(configType, "enable_ratio", 100);
            model.IsKJQ = config.GetConfigBool(configType, "is_KJQ", true);
            model.IsDiffDir = config.GetConfigBool(configType, "is_Diff_Dir", false);
            model.ContiAutoCalc = config.GetConfigBool(configType, "ContiIsAutoCalc", false);
            model.BuyPriceType = config.GetConfigInt(configType, "buy_price_type", 0);
            model.SellPriceType = config.GetConfigInt(configType, "sell_price_type", 0);
            model.IsAllSelected = config.GetConfigBool(configType, "IsAllSelected", true);
            foreach (int slot in ShortCutSlots)
            {
                // A slot is an absolute quantity (shortcut_type 1) or a ratio (2, the default).
                ShortCutValue(slot).SetValue(model, config.GetConfigDouble(configType, "shortcut_value" + slot, ShortCutDefaults[(slot - 1) % 5]), null);
                ShortCutType(slot)?.SetValue(model, config.GetConfigInt(configType, "shortcut_type" + slot, 2) == 1, null);
            }
            return model;
        }

        public static SetupTemplateModel LoadHighNavTraderConfig(SetupTemplateModel localConfig, ConfigType configType)
        {
            return LoadTraderConfig(localConfig, configType);
        }

        /// <summary>
        /// The dialogs' settings of the screen's template back into the section, written to the
        /// user's settings file.
        /// </summary>
        public static void SaveTraderConfig(SetupTemplateModel localConfig, ConfigType configType)
        {
            ConfigCenter config = ConfigCenter.Instance;
            config.SetConfigBool(configType, "befor_confirm", localConfig.BeforConfirm);
            config.SetConfigBool(configType, "after_confirm", localConfig.AfterConfirm);
            config.SetConfigBool(configType, "clean_code", localConfig.CleanCode);
            config.SetConfigBool(configType, "clean_price", localConfig.CleanPrice);
            config.SetConfigBool(configType, "clean_qty", localConfig.CleanQty);
            config.SetConfigBool(configType, "befor_order_dorisk", localConfig.BeforOrderDoRisk);
            config.SetConfigInt(configType, "def_order_dir", localConfig.DefOrderDir);
            config.SetConfigInt(configType, "enable_false_type", localConfig.EnableFalseType);
            config.SetConfigDouble(configType, "enable_ratio", localConfig.EnableRatio);
            config.SetConfigBool(configType, "is_KJQ", localConfig.IsKJQ);
            config.SetConfigBool(configType, "is_Diff_Dir", localConfig.IsDiffDir);
            config.SetConfigBool(configType, "ContiIsAutoCalc", localConfig.ContiAutoCalc);
            config.SetConfigInt(configType, "buy_price_type", localConfig.BuyPriceType);
            config.SetConfigInt(configType, "sell_price_type", localConfig.SellPriceType);
            config.SetConfigBool(configType, "IsAllSelected", localConfig.IsAllSelected);
            foreach (int slot in ShortCutSlots)
            {
                config.SetConfigDouble(configType, "shortcut_value" + slot, (double)ShortCutValue(slot).GetValue(localConfig, null));
                PropertyInfo type = ShortCutType(slot);
                if (type != null)
                {
                    config.SetConfigInt(configType, "shortcut_type" + slot, (bool)type.GetValue(localConfig, null) ? 1 : 2);
                }
            }
            config.SaveConfig(configType);
        }

        private static bool IsTraderMember(string name)
        {
            return TraderMembers.Contains(name) || name.StartsWith("ShortCutValue", StringComparison.Ordinal) || name.StartsWith("ShortCutType", StringComparison.Ordinal);
        }

        private static PropertyInfo ShortCutValue(int slot)
        {
            return typeof(SetupTemplateModel).GetProperty("ShortCutValue" + slot);
        }

        /// <summary>
        /// Slots 1–5 and 21–25 have a type; the others share their row's.
        /// </summary>
        private static PropertyInfo ShortCutType(int slot)
        {
            return typeof(SetupTemplateModel).GetProperty("ShortCutType" + slot);
        }
    }
}
