/*
 * Backs the repurchase settings dialog against the Repurchase section of ConfigCenter. The
 * constructor loads the flags and shortcut values, and the view edits them through bindings.
 * OKCommand writes every value back, saves the section and closes with true, while CancelCommand
 * closes with false without writing. Flag pairs are decoded from one integer key each, and on save
 * only the first flag of each pair decides the stored number.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.BondCommand.ParamDialog.Model;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgRepurchaseCommandparamViewModel : LDWindowViewModel
    {
        private DlgParamModel _params;
        private ICommand _cancelCommand;
        private ICommand _oKCommand;

        /// <summary>
        /// These are placeholders until the constructor loads stored values. The setters keep the
        /// shortcut fields non-null, so the casts in OKCommand always have a value.
        /// </summary>
        private bool _isKJQ = true;//是否开启快捷键
        private double? shortcutValue1 = 0;
        private double? shortcutValue2 = 0;
        private double? shortcutValue3 = 0;
        private double? shortcutValue4 = 0;
        private double? shortcutValue5 = 0;

        public DlgRepurchaseCommandparamViewModel()
        {
            // The "x != 0 ? false : true" forms equal x == 0, so exactly one flag is true for each
            // of the avalable_qty_type, input_qty_type and show_type pairs. With no stored key,
            // the fallback of 0 selects AvalableQTYWY, InputQTYWY and ShowAllTypeWY.
            Params = new DlgParamModel()
            {
                AffterOrderEmpCode = ConfigCenter.Instance.GetConfigBool(ConfigType.Repurchase, "clean_code", false),
                AffterOrderEmpPrice = ConfigCenter.Instance.GetConfigBool(ConfigType.Repurchase, "clean_price", false),
                AffterOrderEmpOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.Repurchase, "clean_qty", true),
                AffterOrderTips = ConfigCenter.Instance.GetConfigBool(ConfigType.Repurchase, "after_confirm", true),
                AvalableQTYWY = ConfigCenter.Instance.GetConfigInt(ConfigType.Repurchase, "avalable_qty_type", 0) != 0 ? false : true,
                AvalableQTYZ = ConfigCenter.Instance.GetConfigInt(ConfigType.Repurchase, "avalable_qty_type", 0) == 0 ? false : true,
                BeforOrderDoRisk = ConfigCenter.Instance.GetConfigBool(ConfigType.Repurchase, "befor_order_dorisk", false),
                DoOrderReAff = ConfigCenter.Instance.GetConfigBool(ConfigType.Repurchase, "befor_confirm", true),
                DoOrderReAffAndFouseAff = ConfigCenter.Instance.GetConfigInt(ConfigType.Repurchase, "focus_type", 1) == 1 ? true : false,
                DoOrderReAffAndFouseCancel = ConfigCenter.Instance.GetConfigInt(ConfigType.Repurchase, "focus_type", 0) == 0 ? false : true,
                InputQTYWY = ConfigCenter.Instance.GetConfigInt(ConfigType.Repurchase, "input_qty_type", 0) != 0 ? false : true,
                InputQTYZ = ConfigCenter.Instance.GetConfigInt(ConfigType.Repurchase, "input_qty_type", 0) == 0 ? false : true,
                ShowAllTypeWY = ConfigCenter.Instance.GetConfigInt(ConfigType.Repurchase, "show_type", 0) != 0 ? false : true,
                ShowAllTypeY = ConfigCenter.Instance.GetConfigInt(ConfigType.Repurchase, "show_type", 0) == 0 ? false : true
            };

            // These are set through the properties, so loaded values pass through the same
            // null-to-zero setters that the view uses.
            ISKJQ = ConfigCenter.Instance.GetConfigBool(ConfigType.Repurchase, "is_KJQ", true);
            ShortcutValue1 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Repurchase, "shortcut_value1", 20);
            ShortcutValue2 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Repurchase, "shortcut_value2", 25);
            ShortcutValue3 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Repurchase, "shortcut_value3", 33);
            ShortcutValue4 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Repurchase, "shortcut_value4", 50);
            ShortcutValue5 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Repurchase, "shortcut_value5", 100);
        }

        /// <summary>
        /// 参数
        /// </summary>
        public DlgParamModel Params
        {
            set
            {
                SetProperty(ref _params, value);
            }
            get
            {
                return _params;
            }
        }


        public bool ISKJQ
        {
            set
            {
                SetProperty(ref _isKJQ, value);
            }
            get
            {
                return _isKJQ;
            }
        }

        /// <summary>
        /// A null from the binding is stored as 0. ShortcutValue2 to ShortcutValue5 below do the
        /// same.
        /// </summary>
        public double? ShortcutValue1
        {
            set
            {
                if (value == null)
                    value = 0;
                SetProperty(ref shortcutValue1, value);

            }
            get
            {
                return shortcutValue1;
            }
        }
        public double? ShortcutValue2
        {
            set
            {
                if (value == null)
                    value = 0;
                SetProperty(ref shortcutValue2, value);
            }
            get
            {
                return shortcutValue2;
            }
        }
        public double? ShortcutValue3
        {
            set
            {
                if (value == null)
                    value = 0;
                SetProperty(ref shortcutValue3, value);
            }
            get
            {
                return shortcutValue3;
            }
        }
        public double? ShortcutValue4
        {
            set
            {
                if (value == null)
                    value = 0;
                SetProperty(ref shortcutValue4, value);
            }
            get
            {
                return shortcutValue4;
            }
        }
        public double? ShortcutValue5
        {
            set
            {
                if (value == null)
                    value = 0;
                SetProperty(ref shortcutValue5, value);
            }
            get
            {
                return shortcutValue5;
            }
        }

        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // The command is created once and reused. Closing with false skips all
                    // ConfigCenter writes, so changes in Params and the shortcut values are not
                    // saved.
                    _cancelCommand = new DelegateCommand(() => Close(false));
                }
                return _cancelCommand;
            }
        }

        /// <summary>
        /// 确定命令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (_oKCommand == null)
                {
                    _oKCommand = new DelegateCommand(() =>
                    {
                        // These write the same keys the constructor reads. For pairs,
                        // AvalableQTYWY true writes 0, which reads back as AvalableQTYWY true and
                        // AvalableQTYZ false.
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Repurchase, "clean_code", Params.AffterOrderEmpCode);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Repurchase, "clean_price", Params.AffterOrderEmpPrice);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Repurchase, "clean_qty", Params.AffterOrderEmpOrder);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Repurchase, "after_confirm", Params.AffterOrderTips);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.Repurchase, "avalable_qty_type", Params.AvalableQTYWY ? 0 : 1);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Repurchase, "befor_order_dorisk", Params.BeforOrderDoRisk);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Repurchase, "befor_confirm", Params.DoOrderReAff);
                        // focus_type is read with two different fallbacks: 1 for
                        // DoOrderReAffAndFouseAff and 0 for DoOrderReAffAndFouseCancel. A missing
                        // key therefore loads the first as true and the second as false. On save,
                        // only DoOrderReAffAndFouseAff is used, writing 1 or 0.
                        ConfigCenter.Instance.SetConfigInt(ConfigType.Repurchase, "focus_type", Params.DoOrderReAffAndFouseAff?1:0);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.Repurchase, "input_qty_type", Params.InputQTYWY ? 0 : 1);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.Repurchase, "show_type", Params.ShowAllTypeWY ? 0 : 1);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Repurchase, "is_KJQ", ISKJQ);
                        // Casting to double relies on the setters having replaced null with 0.
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Repurchase, "shortcut_value1", ((double)ShortcutValue1));
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Repurchase, "shortcut_value2", ((double)ShortcutValue2));
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Repurchase, "shortcut_value3", ((double)ShortcutValue3));
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Repurchase, "shortcut_value4", ((double)ShortcutValue4));
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Repurchase, "shortcut_value5", ((double)ShortcutValue5));
                        // SaveConfig runs after every Set call so it covers all written values.
                        // Close(true) comes last, so an exception from a write or the save leaves
                        // the dialog open.
                        ConfigCenter.Instance.SaveConfig(ConfigType.Repurchase);
                        Close(true);
                    });
                }
                return _oKCommand;
            }
        }
    }
}
