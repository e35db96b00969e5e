/*
 * Backs the bond trading parameters dialog. The constructor loads each setting from the
 * CT_BOND_TRADE_PARAMS config section, plus one flag from CT_REPURCHASE_RANSOME_PARAMS, into a
 * DlgParamModel and the shortcut properties, using a default for every key that has no stored
 * value. OKCommand writes the same keys back, saves both sections and closes the window with true.
 * Several settings are stored as integers but bound as pairs of booleans, so the loading code and
 * the saving code must use matching encodings. CancelCommand closes with false and writes nothing,
 * so the stored config stays as it was loaded.
 */
using WELVAVEX.Client.Bond.ParamDialog.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgBondTradPrarmViewModel : LDWindowViewModel
    {
        private DlgParamModel _params;
        private ICommand _cancelCommand;
        private ICommand _oKCommand;
        /// <summary>
        /// Starts as true, which matches the default the constructor passes when it reads is_KJQ;
        /// OKCommand saves it unchanged.
        /// </summary>
        private bool _isKJQ = true;

        public bool ISKJQ
        {
            get { return _isKJQ; }
            set { SetProperty(ref _isKJQ, value); }
        }

        /// <summary>
        /// All five shortcut values follow one pattern: the setter turns null into 0, so OKCommand
        /// can read .Value without handling null. For example, assigning null stores 0 and raises
        /// change notification with 0.
        /// </summary>
        private double? shortcutValue1 = 0;

        public double? ShortcutValue1
        {
            get { return shortcutValue1; }
            set
            {
                if (value == null) { value = 0; }
                SetProperty(ref shortcutValue1, value);
            }
        }

        private double? shortcutValue2 = 0;

        public double? ShortcutValue2
        {
            get { return shortcutValue2; }
            set
            {
                if (value == null) { value = 0; }
                SetProperty(ref shortcutValue2, value);
            }
        }

        private double? shortcutValue3 = 0;

        public double? ShortcutValue3
        {
            get { return shortcutValue3; }
            set
            {
                if (value == null) { value = 0; }
                SetProperty(ref shortcutValue3, value);
            }
        }

        private double? shortcutValue4 = 0;

        public double? ShortcutValue4
        {
            get { return shortcutValue4; }
            set
            {
                if (value == null) { value = 0; }
                SetProperty(ref shortcutValue4, value);
            }
        }

        private double? shortcutValue5 = 0;

        public double? ShortcutValue5
        {
            get { return shortcutValue5; }
            set
            {
                if (value == null) { value = 0; }
                SetProperty(ref shortcutValue5, value);
            }
        }


        /// <summary>
        /// Holds most of the dialog's settings. The constructor assigns it once, and OKCommand
        /// reads from it.
        /// </summary>
        public DlgParamModel Params
        {
            get
            {
                return _params;
            }

            set
            {
                SetProperty(ref _params, value);
            }
        }

        /// <summary>
        /// Created on first access and cached, so every binding gets the same instance. Closing
        /// with false writes no config.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(() =>
                    {
                        Close(false);
                    });
                }
                return _cancelCommand;
            }
        }

        /// <summary>
        /// Created on first access and cached, like CancelCommand.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (_oKCommand == null)
                {
                    _oKCommand = new DelegateCommand(() =>
                    {
                        // Reverses the constructor's decoding: IsBuyStock is written as 0 and
                        // anything else as 1, so IsSaleStock is never read when saving.
                        ConfigCenter.Instance.SetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "double_click_opt", Params.IsBuyStock ? 0 : 1);
                        // Buy is written as 1 and anything else as 2. If the stored value was
                        // neither 1 nor 2, both flags were false on load, and saving now writes 2.
                        ConfigCenter.Instance.SetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "def_order_dir", Params.OrderDirBuy ? 1 : 2);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "change_price_uint", Params.ChangePriceUint.Value);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "clean_code", Params.AffterOrderEmpCode);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "clean_price", Params.AffterOrderEmpPrice);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "clean_qty", Params.AffterOrderEmpOrder);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "befor_order_dorisk", Params.BeforOrderDoRisk);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "befor_confirm", Params.DoOrderReAff);
                        // Writes 0 when InputQTYWY is set and 1 otherwise, mirroring the == 0 test
                        // on load; show_type on the next line uses the same encoding.
                        ConfigCenter.Instance.SetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "input_qty_type", Params.InputQTYWY ? 0 : 1);
                        ConfigCenter.Instance.SetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "show_type", Params.ShowAllTypeWY ? 0 : 1);
                        // Each price type is stored as the selected item's PriceValue string,
                        // which is the key the constructor uses to find that item again.
                        ConfigCenter.Instance.SetConfigStr(ConfigType.CT_BOND_TRADE_PARAMS, "sell_price_type", Params.DefPriceForSale.PriceValue);
                        ConfigCenter.Instance.SetConfigStr(ConfigType.CT_BOND_TRADE_PARAMS, "buy_price_type", Params.DefPriceForBuy.PriceValue);
                        ConfigCenter.Instance.SetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "is_KJQ", ISKJQ);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value1", ShortcutValue1.Value);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value2", ShortcutValue2.Value);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value3", ShortcutValue3.Value);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value4", ShortcutValue4.Value);
                        ConfigCenter.Instance.SetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value5", ShortcutValue5.Value);
                        // The values set above are persisted by SaveConfig, called once per
                        // section after all of its keys are set. The repurchase flag lives in a
                        // separate section and needs its own save.
                        ConfigCenter.Instance.SaveConfig(ConfigType.CT_BOND_TRADE_PARAMS);

                        ConfigCenter.Instance.SetConfigBool(ConfigType.CT_REPURCHASE_RANSOME_PARAMS, "is_befor_cancel_confirm", Params.IsBeforCancelConfirm);
                        ConfigCenter.Instance.SaveConfig(ConfigType.CT_REPURCHASE_RANSOME_PARAMS);
                        // The window closes with true only after both sections have been saved.
                        Close(true);
                    });
                }
                return _oKCommand;
            }
        }

        /// <summary>
        /// Reads each setting with a default that applies when the key is absent; for example,
        /// change_price_uint falls back to 0.1 and clean_qty to true.
        /// </summary>
        public DlgBondTradPrarmViewModel()
        {
            {
                // Each pair of complementary flags reads the same key twice. A double_click_opt of
                // 0 sets IsBuyStock and clears IsSaleStock, and any non-zero value does the
                // reverse. def_order_dir sets OrderDirBuy for 1 and OrderDirSale for 2, so any
                // other stored value leaves both false. input_qty_type and show_type default to 1,
                // which selects InputQTYZ and ShowAllTypeY.
                Params = new DlgParamModel
                {
                    IsBuyStock = ConfigCenter.Instance.GetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "double_click_opt", 0) == 0,
                    IsSaleStock = ConfigCenter.Instance.GetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "double_click_opt", 0) != 0,
                    OrderDirBuy = ConfigCenter.Instance.GetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "def_order_dir", 1) == 1,
                    OrderDirSale = ConfigCenter.Instance.GetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "def_order_dir", 1) == 2,
                    ChangePriceUint = ConfigCenter.Instance.GetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "change_price_uint", 0.1),
                    AffterOrderEmpCode = ConfigCenter.Instance.GetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "clean_code", false),
                    AffterOrderEmpPrice = ConfigCenter.Instance.GetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "clean_price", false),
                    AffterOrderEmpOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "clean_qty", true),
                    BeforOrderDoRisk = ConfigCenter.Instance.GetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "befor_order_dorisk", false),
                    DoOrderReAff = ConfigCenter.Instance.GetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "befor_confirm", true),
                    InputQTYWY = ConfigCenter.Instance.GetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "input_qty_type", 1) == 0,
                    InputQTYZ = ConfigCenter.Instance.GetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "input_qty_type", 1) != 0,
                    ShowAllTypeWY = ConfigCenter.Instance.GetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "show_type", 1) == 0,
                    ShowAllTypeY = ConfigCenter.Instance.GetConfigInt(ConfigType.CT_BOND_TRADE_PARAMS, "show_type", 1) != 0,
                    IsBeforCancelConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CT_REPURCHASE_RANSOME_PARAMS, "is_befor_cancel_confirm", true)

                };
                // No default is passed for these two keys. An empty result is replaced by "0"
                // before the lookup below.
                string tempDefPriceForSale = ConfigCenter.Instance.GetConfigStr(ConfigType.CT_BOND_TRADE_PARAMS, "sell_price_type");
                string tempDefPriceForBuy = ConfigCenter.Instance.GetConfigStr(ConfigType.CT_BOND_TRADE_PARAMS, "buy_price_type");
                // Selects the entry in the model's option list whose PriceValue equals the stored
                // string; an empty stored value looks up "0". If no entry matches, FirstOrDefault
                // leaves the selection null.
                Params.DefPriceForSale = Params.DefPriceForSales.FirstOrDefault(o => o.PriceValue == (tempDefPriceForSale.Length > 0 ? tempDefPriceForSale : "0"));
                Params.DefPriceForBuy = Params.DefPriceForBuys.FirstOrDefault(o => o.PriceValue == (tempDefPriceForBuy.Length > 0 ? tempDefPriceForBuy : "0"));
            }

            // Assigned through the property setters, after Params, so bindings are notified. The
            // shortcut defaults are 20, 25, 33, 50 and 100.
            ISKJQ = ConfigCenter.Instance.GetConfigBool(ConfigType.CT_BOND_TRADE_PARAMS, "is_KJQ", true);
            ShortcutValue1 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value1", 20);
            ShortcutValue2 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value2", 25);
            ShortcutValue3 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value3", 33);
            ShortcutValue4 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value4", 50);
            ShortcutValue5 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CT_BOND_TRADE_PARAMS, "shortcut_value5", 100);
        }
    }
}
