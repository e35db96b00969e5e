/*
 * Backs the stock order settings dialog. The constructor loads each setting from the Stock section
 * of ConfigCenter into a DlgParamModel and the shortcut fields, and the view edits them through
 * bindings. OKCommand writes them back, saves the section and closes with true. CancelCommand
 * closes with false and writes nothing. Several pairs of exclusive flags are decoded from one
 * integer key on load, and only one flag of each pair is encoded again on save.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.BondCommand.ParamDialog.Model;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgBondCommandPrarmViewModel : LDWindowViewModel
    {
        private DlgParamModel _params;
        private ICommand _cancelCommand;
        private ICommand _oKCommand;

        private bool _isKJQ = true;//是否开启快捷键
        /// <summary>
        /// These start at 0 and are replaced in the constructor by stored values. The setters below
        /// keep them non-null, so the double casts in OKCommand always have a value.
        /// </summary>
        private double? shortcutValue1 = 0;
        private double? shortcutValue2 = 0;
        private double? shortcutValue3 = 0;
        private double? shortcutValue4 = 0;
        private double? shortcutValue5 = 0;

        public DlgBondCommandPrarmViewModel()
        {
            // Each flag pair reads one integer key twice and splits on it, so exactly one flag of
            // the pair is true after loading. For example, double_click_opt 0 gives IsBuyStock
            // true and IsSaleStock false, while 1 or any other non-zero value gives the reverse.
            // Missing keys fall back to the third argument, so a fresh config selects IsBuyStock,
            // OrderDirBuy, InputQTYZ and ShowAllTypeY.
            Params = new DlgParamModel()
            {
                IsBuyStock = ConfigCenter.Instance.GetConfigInt(ConfigType.Stock, "double_click_opt", 0) == 0,
                IsSaleStock = ConfigCenter.Instance.GetConfigInt(ConfigType.Stock, "double_click_opt", 0) != 0,
                OrderDirBuy = ConfigCenter.Instance.GetConfigInt(ConfigType.Stock, "def_order_dir", 1) == 1,
                OrderDirSale = ConfigCenter.Instance.GetConfigInt(ConfigType.Stock, "def_order_dir", 1) != 1,
                ChangePriceUint = ConfigCenter.Instance.GetConfigDouble(ConfigType.Stock, "change_price_uint", 0.1),
                AffterOrderEmpCode = ConfigCenter.Instance.GetConfigBool(ConfigType.Stock, "clean_code", false),
                AffterOrderEmpPrice = ConfigCenter.Instance.GetConfigBool(ConfigType.Stock, "clean_price", false),
                AffterOrderEmpOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.Stock, "clean_qty", true),
                BeforOrderDoRisk = ConfigCenter.Instance.GetConfigBool(ConfigType.Stock, "befor_order_dorisk", false),
                DoOrderReAff = ConfigCenter.Instance.GetConfigBool(ConfigType.Stock, "befor_confirm", true),
                InputQTYWY = ConfigCenter.Instance.GetConfigInt(ConfigType.Stock, "input_qty_type", 1) == 0,
                InputQTYZ = ConfigCenter.Instance.GetConfigInt(ConfigType.Stock, "input_qty_type", 1) != 0,
                CancelCmdAndCancelOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.Stock, "clcmd_and_clorder", true),
                ModCmdAndCancelOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.Stock, "modcmd_and_clorder", true),
                ShowAllTypeWY = ConfigCenter.Instance.GetConfigInt(ConfigType.Stock, "show_type", 1) == 0,
                ShowAllTypeY = ConfigCenter.Instance.GetConfigInt(ConfigType.Stock, "show_type", 1) != 0
            };
            // Both price types are stored as strings and matched against the PriceValue entries in
            // Params' option lists. This therefore has to run after Params is assigned above.
            string tempDefPriceForSale = ConfigCenter.Instance.GetConfigStr(ConfigType.Stock, "sell_price_type");
            string tempDefPriceForBuy = ConfigCenter.Instance.GetConfigStr(ConfigType.Stock, "buy_price_type");

            // An empty stored string is treated as "0", so an unset key selects the option whose
            // PriceValue is "0". If no option matches, FirstOrDefault yields the default value of
            // DefPriceType.
            Params.DefPriceForSale = Params.DefPriceForSales.FirstOrDefault<DefPriceType>(o => o.PriceValue == (tempDefPriceForSale.Length > 0 ? tempDefPriceForSale : "0"));
            Params.DefPriceForBuy = Params.DefPriceForBuys.FirstOrDefault<DefPriceType>(o => o.PriceValue == (tempDefPriceForBuy.Length > 0 ? tempDefPriceForBuy : "0"));

            // These are assigned through the properties rather than the fields, so loaded values
            // pass through the same null-to-zero setters that the view uses.
            ISKJQ = ConfigCenter.Instance.GetConfigBool(ConfigType.Stock, "is_KJQ", true);
            ShortcutValue1 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Stock, "shortcut_value1", 20);
            ShortcutValue2 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Stock, "shortcut_value2", 25);
            ShortcutValue3 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Stock, "shortcut_value3", 33);
            ShortcutValue4 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Stock, "shortcut_value4", 50);
            ShortcutValue5 = ConfigCenter.Instance.GetConfigDouble(ConfigType.Stock, "shortcut_value5", 100);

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
        /// A null from the view, such as a cleared input, is stored as 0. ShortcutValue2 to
        /// ShortcutValue5 behave the same way.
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

        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // The command is created on first read and reused. Closing with false skips
                    // every ConfigCenter write, so changes in Params and the shortcut values are
                    // not saved.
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

                        // Each pair is written from only one of its flags, the inverse of the load
                        // in the constructor. IsBuyStock false writes 1, which reads back as
                        // IsSaleStock true. OrderDirBuy false writes 2, which reads back as
                        // OrderDirSale, since only 1 means buy on load.
                        ConfigCenter.Instance.SetConfigInt(ConfigType.Stock, "double_click_opt", Params.IsBuyStock ? 0 : 1);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.Stock, "def_order_dir", Params.OrderDirBuy ? 1 : 2);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Stock, "change_price_uint", (double)Params.ChangePriceUint);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Stock, "clean_code", Params.AffterOrderEmpCode);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Stock, "clean_price", Params.AffterOrderEmpPrice);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Stock, "clean_qty", Params.AffterOrderEmpOrder);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Stock, "befor_order_dorisk", Params.BeforOrderDoRisk);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Stock, "befor_confirm", Params.DoOrderReAff);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.Stock, "input_qty_type", Params.InputQTYWY ? 0 : 1);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.Stock, "show_type", Params.ShowAllTypeWY ? 0 : 1);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Stock, "clcmd_and_clorder", Params.CancelCmdAndCancelOrder);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Stock, "modcmd_and_clorder", Params.ModCmdAndCancelOrder);

                        // This writes the PriceValue of the selected option, which is the same
                        // string the constructor matches on the next load.
                        ConfigCenter.Instance.SetConfigStr(ConfigType.Stock, "sell_price_type", Params.DefPriceForSale.PriceValue);
                        ConfigCenter.Instance.SetConfigStr(ConfigType.Stock, "buy_price_type", Params.DefPriceForBuy.PriceValue);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.Stock, "is_KJQ", ISKJQ);
                        // The casts rely on the shortcut setters having replaced null with 0.
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Stock, "shortcut_value1", ((double)ShortcutValue1));
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Stock, "shortcut_value2", ((double)ShortcutValue2));
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Stock, "shortcut_value3", ((double)ShortcutValue3));
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Stock, "shortcut_value4", ((double)ShortcutValue4));
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.Stock, "shortcut_value5", ((double)ShortcutValue5));
                        // SaveConfig runs once after all Set calls so it covers every written
                        // value. Close(true) comes last, so an exception from a write or the save
                        // leaves the dialog open.
                        ConfigCenter.Instance.SaveConfig(ConfigType.Stock);
                        Close(true);

                    });
                }
                return _oKCommand;
            }
        }
    }
}
