/*
 * Edits a set of options for a window: the constructor reads each option from the
 * CFG_INI_CRYEPOTION_REPORT config section, plus one flag from CFG_CANCEL_EVERY_TIME_CONFIRM. The
 * values go into a DlgParamModel and into shortcut properties for the view to bind. OKCommand
 * writes the same keys back, saves both sections and closes the dialog with a true result. Nothing
 * in this class writes configuration before OK runs. Pairs of exclusive choices share one integer
 * key, where 1 means the first choice and anything else the second.
 */
using WELVAVEX.Client.Bond.ParamDialog.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    [ConfigClass(ConfigType.CFG_INI_CRYEPOTION_REPORT, "配置信息-国债逆回购窗体", 1007, "hint=配置信息-国债逆回购窗体")]
    public class DlgRepurchaseparamViewModel : LDWindowViewModel
    {
        public DlgRepurchaseparamViewModel()
        {
            // Each missing key falls back to the default passed here; clean_qty starts true while
            // clean_code and clean_price start false. Each integer key fills two complementary
            // flags. If avalable_qty_type reads 1, AvalableQTYWY is true and AvalableQTYZ false,
            // and any other value, such as 0, gives the reverse. The same holds for focus_type,
            // input_qty_type and show_type.
            Params = new DlgParamModel
            {
                AffterOrderEmpCode = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT,"clean_code" , false),
                AffterOrderEmpPrice = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "clean_price", false),
                AffterOrderEmpOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "clean_qty", true),
                AffterOrderTips = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT,"after_confirm" , true),
                AvalableQTYWY = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT,"avalable_qty_type" , 1) == 1,
                AvalableQTYZ = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT,"avalable_qty_type" , 1) != 1,
                BeforOrderDoRisk = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT,"befor_order_dorisk" , false),
                DoOrderReAff = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "befor_confirm", true),
                DoOrderReAffAndFouseAff = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "focus_type", 1) == 1,
                DoOrderReAffAndFouseCancel = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "focus_type", 1) != 1,
                InputQTYWY = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT,"input_qty_type" , 1) == 1,
                InputQTYZ = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "input_qty_type", 1) != 1,
                ShowAllTypeWY = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "show_type", 1) == 1,
                ShowAllTypeY = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "show_type", 1) != 1,
                IsBeforCancelConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_CANCEL_EVERY_TIME_CONFIRM, "is_befor_cancel_confirm", true),
            };
            // is_KJQ defaults to true, and the five shortcut values default to 20, 25, 33, 50 and
            // 100 when their keys are absent.
            ISKJQ = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "is_KJQ", true);
            ShortcutValue1 = ConfigCenter.Instance.GetConfigDouble( ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value1", 20);
            ShortcutValue2 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value2", 25);
            ShortcutValue3 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value3", 33);
            ShortcutValue4 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value4", 50);
            ShortcutValue5 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value5", 100);
        }
        #region 快捷键
        /// <summary>
        /// Starts true, but the constructor always overwrites it from is_KJQ.
        /// </summary>
        private bool _isKJQ = true;
        public bool ISKJQ
        {
            get { return _isKJQ; }
            set { SetProperty(ref _isKJQ, value); }
        }
        private double? shortcutValue1 = 0;
        /// <summary>
        /// Assigning null stores 0 instead. With the field starting at 0, the property never holds
        /// null, so the (double) casts in OKCommand always have a value.
        /// </summary>
        public double? ShortcutValue1
        {
            get { return shortcutValue1; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref shortcutValue1, value);
            }
        }
        private double? shortcutValue2 = 0;
        /// <summary>
        /// Same null-to-0 rule as ShortcutValue1, as are the next three.
        /// </summary>
        public double? ShortcutValue2
        {
            get { return shortcutValue2; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref shortcutValue2, value);
            }
        }
        private double? shortcutValue3 = 0;
        public double? ShortcutValue3
        {
            get { return shortcutValue3; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref shortcutValue3, value);
            }
        }
        private double? shortcutValue4 = 0;
        public double? ShortcutValue4
        {
            get { return shortcutValue4; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref shortcutValue4, value);
            }
        }
        private double? shortcutValue5 = 0;
        public double? ShortcutValue5
        {
            get { return shortcutValue5; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref shortcutValue5, value);
            }
        }


        #endregion
        private DlgParamModel _params;
        /// <summary>
        /// Built once in the constructor from configuration; OKCommand reads its flags back when
        /// saving.
        /// </summary>
        public DlgParamModel Params
        {
            get { return _params; }
            set { SetProperty(ref _params, value); }
        }
        private ICommand _oKCommand;
        /// <summary>
        /// Created on first read and cached, so every read returns the same command.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (_oKCommand == null)
                {
                    _oKCommand = new DelegateCommand(() =>
                    {
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "clean_code", Params.AffterOrderEmpCode);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "clean_price", Params.AffterOrderEmpPrice);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "clean_qty", Params.AffterOrderEmpOrder);

                        ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "after_confirm", Params.AffterOrderTips);
                        // Writes 1 when the first choice of the pair is set and 0 otherwise. On
                        // load, 0 maps back to AvalableQTYZ, so the pair round-trips. If neither
                        // flag is set, the second choice is what gets stored.
                        ConfigCenter.Instance.SetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "avalable_qty_type", Params.AvalableQTYWY ? 1 : 0);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT,"befor_order_dorisk" , Params.BeforOrderDoRisk);

                        ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "befor_confirm", Params.DoOrderReAff);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "focus_type", Params.DoOrderReAffAndFouseAff ? 1 : 0);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "input_qty_type", Params.InputQTYWY ? 1 : 0);

                        // ShowAllTypeY is not read here; show_type follows ShowAllTypeWY alone.
                        ConfigCenter.Instance.SetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "show_type", Params.ShowAllTypeWY ? 1 : 0);
                        #region 快捷键
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "is_KJQ", ISKJQ);
                        // These casts cannot meet null because the setters store 0 for null.
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value1", (double)ShortcutValue1);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value2", (double)ShortcutValue2);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value3", (double)ShortcutValue3);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value4", (double)ShortcutValue4);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value5", (double)ShortcutValue5);
                        #endregion
                        // SaveConfig works per ConfigType, so the flag written to
                        // CFG_CANCEL_EVERY_TIME_CONFIRM needs the separate save that follows.
                        ConfigCenter.Instance.SaveConfig(ConfigType.CFG_INI_CRYEPOTION_REPORT);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_CANCEL_EVERY_TIME_CONFIRM, "is_befor_cancel_confirm", Params.IsBeforCancelConfirm);
                        ConfigCenter.Instance.SaveConfig(ConfigType.CFG_CANCEL_EVERY_TIME_CONFIRM);
                        // Closes with true only after both sections have been saved.
                        Close(true);
                    });

                }
                return _oKCommand;
            }
        }
    }
}
