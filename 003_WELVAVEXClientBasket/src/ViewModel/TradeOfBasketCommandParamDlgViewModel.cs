/*
 * Loads the basket-trade dialog settings from ConfigCenter under ConfigType.BASKET_TRADE, holds
 * them in properties the dialog can bind to, and writes them back when OK runs. The constructor
 * reads each flag as an int where 1 means true, each shortcut value as an int, and each price or
 * quantity option as a string that is matched against a fixed list whose first entry is the
 * fallback. DoSave is reached through OKCommand. It writes every setting back with true stored as
 * 1 and false as 2, saves the BASKET_TRADE section once and then closes the dialog with true.
 */
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.SetParamDlg;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// Builds on BasketDlgParamModel, which supplies DoCommandReAff, IsFocusOK, IsFocusCancel,
    /// AffterClearCommandQuantity, SetProperty and Close. Every key this class reads in the
    /// constructor is written again in DoSave, so a key added to one of the two should be added to
    /// the other.
    /// </summary>
    public class TradeOfBasketCommandParamDlgViewModel : BasketDlgParamModel
    {
        /// <summary>
        /// All state comes from configuration at construction, so the dialog shows the last saved
        /// values each time a new instance is created.
        /// </summary>
        public TradeOfBasketCommandParamDlgViewModel()
            : base()
        {
            // Only a stored 1 counts as true, and a missing key also gives true through the
            // default of 1. For example, a stored 2 or 0 gives false.
            this.DoCommandReAff = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "after_confirm", 1) == 1 ? true : false;
            this.IsFocusOK = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "focus_type", 1) == 1 ? true : false;
            // Focus is a single stored choice. Cancel gets focus exactly when OK does not, and
            // only IsFocusOK is written back in DoSave.
            this.IsFocusCancel = !this.IsFocusOK;
            this.AffterClearCommandQuantity = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "after_clear", 1) == 1 ? true : false;

            // Each of the four shortcuts stores one flag that picks absolute amount (1) or ratio
            // (anything else). When the key is missing, absolute amount is the default.
            this.absolute_amount_1 = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "shortcut_type1", 1) == 1 ? true : false;
            this.absolute_amount_2 = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "shortcut_type2", 1) == 1 ? true : false;
            this.absolute_amount_3 = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "shortcut_type3", 1) == 1 ? true : false;
            this.absolute_amount_4 = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "shortcut_type4", 1) == 1 ? true : false;

            // The ratio flags are not stored in configuration. They start as the opposite of the
            // matching absolute flag, so each pair begins with exactly one of the two set.
            this.ratio_1 = !this.absolute_amount_1;
            this.ratio_2 = !this.absolute_amount_2;
            this.ratio_3 = !this.absolute_amount_3;
            this.ratio_4 = !this.absolute_amount_4;

            // The defaults 100, 200, 300 and 400 apply only when the key is missing. These ints
            // convert to the int? properties, so the properties hold a value after construction.
            this.value_1 = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "shortcut_value1", 100);
            this.value_2 = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "shortcut_value2", 200);
            this.value_3 = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "shortcut_value3", 300);
            this.value_4 = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "shortcut_value4", 400);
            // The key is spelled "befor_risk_of_trial", and DoSave must use the same spelling or
            // the setting will not round-trip.
            this.before_order_risk_trial = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKET_TRADE, "befor_risk_of_trial", 1) == 1 ? true : false;

            // Each option list is filled in a fixed order, and its first entry is selected before
            // the saved value is looked up. The selection is therefore never null, even when
            // configuration is empty or unknown.
            ParamNameValue param = null;
            param = new ParamNameValue("最新价", "0", 0);
            this.BuyPriceTypes.Add(param);
            this.BuyPriceType = param;
            this.BuyPriceTypes.Add(new ParamNameValue("均价", "1", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("卖价5", "25", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("卖价4", "24", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("卖价3", "23", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("卖价2", "22", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("卖价1", "21", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("买价1", "11", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("买价2", "12", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("买价3", "13", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("买价4", "14", 0));
            this.BuyPriceTypes.Add(new ParamNameValue("买价5", "15", 0));
            // The saved value is matched on ParamValue, not on the display name. For example, "23"
            // selects the entry added with "23". A value that matches no entry, such as "99",
            // leaves the first entry selected.
            string strValue = ConfigCenter.Instance.GetConfigStr(ConfigType.BASKET_TRADE, "buy_price_type");
            if (!string.IsNullOrEmpty(strValue))
            {
                var t = this.BuyPriceTypes.FirstOrDefault(p => p.ParamValue == strValue);
                if (t != null)
                {
                    this.BuyPriceType = t;
                }
            }


            // This list has the same entries and codes as the buy list but uses separate
            // ParamNameValue instances. It also has its own selection and its own config key.
            param = new ParamNameValue("最新价", "0", 0);
            this.SellPriceTypes.Add(param);
            this.SellPriceType = param;
            this.SellPriceTypes.Add(new ParamNameValue("均价", "1", 0));
            this.SellPriceTypes.Add(new ParamNameValue("卖价5", "25", 0));
            this.SellPriceTypes.Add(new ParamNameValue("卖价4", "24", 0));
            this.SellPriceTypes.Add(new ParamNameValue("卖价3", "23", 0));
            this.SellPriceTypes.Add(new ParamNameValue("卖价2", "22", 0));
            this.SellPriceTypes.Add(new ParamNameValue("卖价1", "21", 0));
            this.SellPriceTypes.Add(new ParamNameValue("买价1", "11", 0));
            this.SellPriceTypes.Add(new ParamNameValue("买价2", "12", 0));
            this.SellPriceTypes.Add(new ParamNameValue("买价3", "13", 0));
            this.SellPriceTypes.Add(new ParamNameValue("买价4", "14", 0));
            this.SellPriceTypes.Add(new ParamNameValue("买价5", "15", 0));
            // The same lookup rules as for the buy price apply here. An empty string or a missing
            // key keeps the first entry.
            strValue = ConfigCenter.Instance.GetConfigStr(ConfigType.BASKET_TRADE, "sell_price_type");
            if (!string.IsNullOrEmpty(strValue))
            {
                var t = this.SellPriceTypes.FirstOrDefault(p => p.ParamValue == strValue);
                if (t != null)
                {
                    this.SellPriceType = t;
                }
            }


            // The order price list for withdrawals and replacements is built the same way as the
            // buy and sell lists, with its own instances and its own key.
            param = new ParamNameValue("最新价", "0", 0);
            this.WithdrawalsReplacementOrderPriceTypes.Add(param);
            this.WithdrawalsReplacementOrderPriceType = param;
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("均价", "1", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("卖价5", "25", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("卖价4", "24", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("卖价3", "23", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("卖价2", "22", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("卖价1", "21", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("买价1", "11", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("买价2", "12", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("买价3", "13", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("买价4", "14", 0));
            this.WithdrawalsReplacementOrderPriceTypes.Add(new ParamNameValue("买价5", "15", 0));
            strValue = ConfigCenter.Instance.GetConfigStr(ConfigType.BASKET_TRADE, "withdrawals_replacement_price_type");
            if (!string.IsNullOrEmpty(strValue))
            {
                var t = this.WithdrawalsReplacementOrderPriceTypes.FirstOrDefault(p => p.ParamValue == strValue);
                if (t != null)
                {
                    this.WithdrawalsReplacementOrderPriceType = t;
                }
            }


            // The quantity policy entries use the longer ParamNameValue constructor. Their
            // ParamValue codes are "1", "2" and "3", and the first of these is the fallback
            // selection. The two entries after the first take identical extra arguments.
            param = new ParamNameValue("绝对金额", "1", 0, "元", double.MaxValue, 0, 10000, 0, 0);
            this.QuantityBasedPolicyTypes.Add(param);
            this.QuantityBasedPolicyType = param;
            this.QuantityBasedPolicyTypes.Add(new ParamNameValue("总量比例", "2", 1, "%", 100, 0, 1, 0, 0));
            this.QuantityBasedPolicyTypes.Add(new ParamNameValue("未完成比例", "3", 1, "%", 100, 0, 1, 0, 0));
            // If the saved policy code is unknown, the policy stays on the entry created above.
            strValue = ConfigCenter.Instance.GetConfigStr(ConfigType.BASKET_TRADE, "quantity_based_policy");
            if (!string.IsNullOrEmpty(strValue))
            {
                var t = this.QuantityBasedPolicyTypes.FirstOrDefault(p => p.ParamValue == strValue);
                if (t != null)
                {
                    this.QuantityBasedPolicyType = t;
                }
            }
        }

        /// <summary>
        /// Loaded from shortcut_type1 and saved back to it. The setters for all four absolute flags
        /// only store the new value through SetProperty and do not update the paired ratio flag.
        /// </summary>
        private bool _absolute_amount_1 = false;
        public bool absolute_amount_1
        {
            get { return this._absolute_amount_1; }
            set { this.SetProperty(ref this._absolute_amount_1, value); }
        }

        private bool _absolute_amount_2 = false;
        public bool absolute_amount_2
        {
            get { return this._absolute_amount_2; }
            set { this.SetProperty(ref this._absolute_amount_2, value); }
        }

        private bool _absolute_amount_3 = false;
        public bool absolute_amount_3
        {
            get { return this._absolute_amount_3; }
            set { this.SetProperty(ref this._absolute_amount_3, value); }
        }

        private bool _absolute_amount_4 = false;
        public bool absolute_amount_4
        {
            get { return this._absolute_amount_4; }
            set { this.SetProperty(ref this._absolute_amount_4, value); }
        }

        /// <summary>
        /// The ratio flags are never written to configuration, so on the next load they are rebuilt
        /// from the absolute flags alone.
        /// </summary>
        private bool _ratio_1 = false;
        public bool ratio_1
        {
            get { return this._ratio_1; }
            set { this.SetProperty(ref this._ratio_1, value); }
        }

        private bool _ratio_2 = false;
        public bool ratio_2
        {
            get { return this._ratio_2; }
            set { this.SetProperty(ref this._ratio_2, value); }
        }

        private bool _ratio_3 = false;
        public bool ratio_3
        {
            get { return this._ratio_3; }
            set { this.SetProperty(ref this._ratio_3, value); }
        }

        private bool _ratio_4 = false;
        public bool ratio_4
        {
            get { return this._ratio_4; }
            set { this.SetProperty(ref this._ratio_4, value); }
        }

        /// <summary>
        /// Shortcut value for slot 1, saved under shortcut_value1.
        /// </summary>
        private int? _value_1 = 0;
        public int? value_1
        {
            get { return this._value_1; }
            set
            {
                // A cleared value (null) is stored as 0 instead. This keeps the property non-null,
                // so the .Value reads in DoSave get a number, which is 0 after the field was
                // emptied.
                if (!value.HasValue)
                {
                    value = 0;
                }
                this.SetProperty(ref this._value_1, value);
            }
        }

        /// <summary>
        /// Same null-to-0 rule as value_1, for shortcut_value2.
        /// </summary>
        private int? _value_2 = 0;
        public int? value_2
        {
            get { return this._value_2; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                this.SetProperty(ref this._value_2, value);
            }
        }

        /// <summary>
        /// Same null-to-0 rule as value_1, for shortcut_value3.
        /// </summary>
        private int? _value_3 = 0;
        public int? value_3
        {
            get { return this._value_3; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                this.SetProperty(ref this._value_3, value);
            }
        }

        /// <summary>
        /// Same null-to-0 rule as value_1, for shortcut_value4.
        /// </summary>
        private int? _value_4 = 0;
        public int? value_4
        {
            get { return this._value_4; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                this.SetProperty(ref this._value_4, value);
            }
        }


        /// <summary>
        /// Risk-trial flag, loaded from and saved to "befor_risk_of_trial" with the same 1/2
        /// encoding as the other flags.
        /// </summary>
        private bool _before_order_risk_trial = false;
        public bool before_order_risk_trial
        {
            get { return this._before_order_risk_trial; }
            set { this.SetProperty(ref this._before_order_risk_trial, value); }
        }


        /// <summary>
        /// Selected entry from BuyPriceTypes. DoSave writes its ParamValue, so the saved setting is
        /// the code and not the display label.
        /// </summary>
        private ParamNameValue buyPriceType = null;
        public ParamNameValue BuyPriceType
        {
            get { return buyPriceType; }
            set { this.SetProperty(ref this.buyPriceType, value); }
        }
        /// <summary>
        /// Option list for the buy price, filled once in the constructor.
        /// </summary>
        private ObservableCollection<ParamNameValue> buyPriceTypes = new ObservableCollection<ParamNameValue>();
        public ObservableCollection<ParamNameValue> BuyPriceTypes
        {
            get { return this.buyPriceTypes; }
            set { this.SetProperty(ref this.buyPriceTypes, value); }
        }


        /// <summary>
        /// Selected entry from SellPriceTypes. Its ParamValue is saved under sell_price_type.
        /// </summary>
        private ParamNameValue sellPriceType = null;
        public ParamNameValue SellPriceType
        {
            get { return sellPriceType; }
            set { this.SetProperty(ref this.sellPriceType, value); }
        }
        private ObservableCollection<ParamNameValue> sellPriceTypes = new ObservableCollection<ParamNameValue>();
        public ObservableCollection<ParamNameValue> SellPriceTypes
        {
            get { return this.sellPriceTypes; }
            set { this.SetProperty(ref this.sellPriceTypes, value); }
        }


        /// <summary>
        /// Selected entry from WithdrawalsReplacementOrderPriceTypes. Its ParamValue is saved under
        /// withdrawals_replacement_price_type.
        /// </summary>
        private ParamNameValue withdrawalsReplacementOrderPriceType = null;
        public ParamNameValue WithdrawalsReplacementOrderPriceType
        {
            get { return withdrawalsReplacementOrderPriceType; }
            set { this.SetProperty(ref this.withdrawalsReplacementOrderPriceType, value); }
        }
        private ObservableCollection<ParamNameValue> withdrawalsReplacementOrderPriceTypes = new ObservableCollection<ParamNameValue>();
        public ObservableCollection<ParamNameValue> WithdrawalsReplacementOrderPriceTypes
        {
            get { return this.withdrawalsReplacementOrderPriceTypes; }
            set { this.SetProperty(ref this.withdrawalsReplacementOrderPriceTypes, value); }
        }


        /// <summary>
        /// Selected quantity policy. Its ParamValue ("1", "2" or "3") is saved under
        /// quantity_based_policy.
        /// </summary>
        private ParamNameValue quantityBasedPolicyType = null;
        public ParamNameValue QuantityBasedPolicyType
        {
            get { return quantityBasedPolicyType; }
            set { this.SetProperty(ref this.quantityBasedPolicyType, value); }
        }
        private ObservableCollection<ParamNameValue> quantityBasedPolicyTypes = new ObservableCollection<ParamNameValue>();
        public ObservableCollection<ParamNameValue> QuantityBasedPolicyTypes
        {
            get { return this.quantityBasedPolicyTypes; }
            set { this.SetProperty(ref this.quantityBasedPolicyTypes, value); }
        }

        /// <summary>
        /// Created on first access and reused afterwards, so every binding to OKCommand shares the
        /// same DelegateCommand.
        /// </summary>
        private ICommand _oKCommand = null;
        public ICommand OKCommand
        {
            get
            {
                if (_oKCommand == null)
                {
                    // No can-execute predicate is given, so the command is always enabled.
                    _oKCommand = new DelegateCommand(this.DoSave);
                }
                return _oKCommand;
            }
        }

        /// <summary>
        /// Writes every setting from this dialog back to the BASKET_TRADE section, then closes the
        /// dialog.
        /// </summary>
        private void DoSave()
        {
            // False is written as 2, not 0. The constructor treats any value other than 1 as
            // false, so either would load back the same way.
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "after_confirm", this.DoCommandReAff ? 1 : 2);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "focus_type", this.IsFocusOK ? 1 : 2);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "after_clear", this.AffterClearCommandQuantity ? 1 : 2);

            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "shortcut_type1", this.absolute_amount_1 ? 1 : 2);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "shortcut_type2", this.absolute_amount_2 ? 1 : 2);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "shortcut_type3", this.absolute_amount_3 ? 1 : 2);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "shortcut_type4", this.absolute_amount_4 ? 1 : 2);
            // These .Value reads rely on the value setters, which turn a cleared field into 0.
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "shortcut_value1", this.value_1.Value);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "shortcut_value2", this.value_2.Value);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "shortcut_value3", this.value_3.Value);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "shortcut_value4", this.value_4.Value);
            ConfigCenter.Instance.SetConfigInt(ConfigType.BASKET_TRADE, "befor_risk_of_trial", this.before_order_risk_trial ? 1 : 2);
            // The selections are dereferenced directly. They hold whatever the constructor
            // selected unless the view has set them since.
            ConfigCenter.Instance.SetConfigStr(ConfigType.BASKET_TRADE, "buy_price_type", this.BuyPriceType.ParamValue);
            ConfigCenter.Instance.SetConfigStr(ConfigType.BASKET_TRADE, "sell_price_type", this.SellPriceType.ParamValue);
            ConfigCenter.Instance.SetConfigStr(ConfigType.BASKET_TRADE, "withdrawals_replacement_price_type", this.WithdrawalsReplacementOrderPriceType.ParamValue);
            ConfigCenter.Instance.SetConfigStr(ConfigType.BASKET_TRADE, "quantity_based_policy", this.QuantityBasedPolicyType.ParamValue);
            // The Set calls above only stage values. SaveConfig runs once after all of them,
            // before Close, so the settings are persisted before the dialog reports its result.
            ConfigCenter.Instance.SaveConfig(ConfigType.BASKET_TRADE);
            // Closes the dialog with true after saving. No code path here closes with false.
            this.Close(true);
        }
    }


}
