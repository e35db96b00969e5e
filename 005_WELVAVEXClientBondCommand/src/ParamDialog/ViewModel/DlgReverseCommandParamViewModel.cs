/*
 * Edits a set of order-confirmation settings stored in one ConfigCenter section,
 * ReverseRepoCommandConfirm. The constructor builds the amount-type choices, then reads each
 * setting from that section into bindable properties. OKCommand runs DoSave, which writes those
 * keys back, saves the section once and closes the window with true. The key strings in the
 * constructor and in DoSave must stay identical, or a value written on save would not be read on
 * the next open.
 */
#region Using directives

using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

#endregion Using directives

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgReverseCommandParamViewModel : ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// The constructor overwrites these initial values for every field except isAfterClear.
        /// That field is neither read from nor written to the configuration, so it starts as false
        /// on each new instance.
        /// </summary>
        private bool isAllSelected = false;
        private bool _isKJQ = true;
        private ParamNameValue buyAmountType;
        private ObservableCollection<ParamNameValue> buyAmountTypes = new ObservableCollection<ParamNameValue>();
        private bool isAfterClear = false;
        private bool isBeforConfirm = false;
        private bool isAfterConfirm = false;
        private bool _BeforOrderDoRisk = false;
        private bool isFocusOK = false;
        private bool isFocusCancel = false;
        private double? shortcutValue1 = 0;
        private double? shortcutValue2 = 0;
        private double? shortcutValue3 = 0;
        private double? shortcutValue4 = 0;
        private double? shortcutValue5 = 0;

        public DlgReverseCommandParamViewModel() : base()
        {
            // The first choice is selected before the stored value is read, so it stays selected
            // when nothing matches. Each second argument, "1", "2", "4" or "5", is the string
            // stored under buy_amount_type.
            var d = new ParamNameValue("可用比例", "1", 0); 
            BuyAmountTypes.Add(d);
            BuyAmountType = d;
            BuyAmountTypes.Add(new ParamNameValue("单账户金额", "2", 0));
            BuyAmountTypes.Add(new ParamNameValue("预留金额", "4", 0));
            BuyAmountTypes.Add(new ParamNameValue("净值比例预留", "5", 0));

            // The stored string is compared with ParamValue. An empty value, or one with no
            // matching choice such as "3", leaves the first choice selected.
            var str = ConfigCenter.Instance.GetConfigStr(ConfigType.ReverseRepoCommandConfirm, "buy_amount_type");
            if (!string.IsNullOrEmpty(str)) 
            {
                var c = BuyAmountTypes.FirstOrDefault(p => p.ParamValue == str);
                if (c != null)
                {
                    BuyAmountType = c;
                }
            }

            // Each read here pairs with a write of the same key in DoSave. The properties are set
            // through their setters, so each raises a change notification when the loaded value
            // differs from the field's initial one.
            IsAllSelected = ConfigCenter.Instance.GetConfigBool(ConfigType.ReverseRepoCommandConfirm, "IsAllSelected", true);
            IsBeforConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.ReverseRepoCommandConfirm, "befor_confirm", true);
            IsAfterConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.ReverseRepoCommandConfirm, "after_confirm", true);
            BeforOrderDoRisk = ConfigCenter.Instance.GetConfigBool(ConfigType.ReverseRepoCommandConfirm, "befor_order_dorisk", false);
            // Only a stored 1 gives focus to the OK button; any other value, such as 0 or 2, gives
            // it to Cancel. IsFocusCancel is derived only once, here, and this class does not keep
            // the two properties opposite afterwards; DoSave records only IsFocusOK.
            IsFocusOK = ConfigCenter.Instance.GetConfigInt(ConfigType.ReverseRepoCommandConfirm, "focus_type", 1) == 1;
            IsFocusCancel = !IsFocusOK;
            ISKJQ = ConfigCenter.Instance.GetConfigBool(ConfigType.ReverseRepoCommandConfirm, "is_KJQ", true);
            ShortcutValue1 = ConfigCenter.Instance.GetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value1", 20);
            ShortcutValue2 = ConfigCenter.Instance.GetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value2", 25);
            ShortcutValue3 = ConfigCenter.Instance.GetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value3", 33);
            ShortcutValue4 = ConfigCenter.Instance.GetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value4", 50);
            ShortcutValue5 = ConfigCenter.Instance.GetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value5", 100);
        }

        public bool ISKJQ
        {
            get { return _isKJQ; }
            set { SetProperty<bool>(ref _isKJQ, value, nameof(ISKJQ)); }
        }

        /// <summary>
        /// The shortcut setters turn null into 0, and the fields start at 0, so the .Value reads in
        /// DoSave never meet a null. For example, clearing the first shortcut field saves 0 for
        /// shortcut_value1.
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
                SetProperty<double?>(ref shortcutValue1, value, nameof(ShortcutValue1));
            }
        }

        public double? ShortcutValue2
        {
            get { return shortcutValue2; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty<double?>(ref shortcutValue2, value, nameof(ShortcutValue2));
            }
        }

        public double? ShortcutValue3
        {
            get { return shortcutValue3; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty<double?>(ref shortcutValue3, value, nameof(ShortcutValue3));
            }
        }

        public double? ShortcutValue4
        {
            get { return shortcutValue4; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty<double?>(ref shortcutValue4, value, nameof(ShortcutValue4));
            }
        }

        public double? ShortcutValue5
        {
            get { return shortcutValue5; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty<double?>(ref shortcutValue5, value, nameof(ShortcutValue5));
            }
        }

        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set { SetProperty<bool>(ref isAllSelected, value, nameof(IsAllSelected)); }
        }

        public ParamNameValue BuyAmountType
        {
            get { return buyAmountType; }
            set { SetProperty(ref buyAmountType, value, nameof(BuyAmountType)); }
        }

        public ObservableCollection<ParamNameValue> BuyAmountTypes
        {
            get { return buyAmountTypes; }
            set { SetProperty(ref buyAmountTypes, value, nameof(BuyAmountTypes)); }
        }

        public bool IsAfterClear
        {
            get { return isAfterClear; }
            set { SetProperty<bool>(ref isAfterClear, value, nameof(IsAfterClear)); }
        }

        public bool IsBeforConfirm
        {
            get { return isBeforConfirm; }
            set { SetProperty<bool>(ref isBeforConfirm, value, nameof(IsBeforConfirm)); }
        }

        public bool IsAfterConfirm
        {
            get { return isAfterConfirm; }
            set { SetProperty<bool>(ref isAfterConfirm, value, nameof(IsAfterConfirm)); }
        }

        public bool BeforOrderDoRisk
        {
            get { return _BeforOrderDoRisk; }
            set { SetProperty<bool>(ref _BeforOrderDoRisk, value, nameof(BeforOrderDoRisk)); }
        }

        public bool IsFocusOK
        {
            get { return isFocusOK; }
            set { SetProperty<bool>(ref isFocusOK, value, nameof(IsFocusOK)); }
        }

        public bool IsFocusCancel
        {
            get { return isFocusCancel; }
            set { SetProperty<bool>(ref isFocusCancel, value, nameof(IsFocusCancel)); }
        }

        private ICommand okCommand;

        /// <summary>
        /// The command is created on first read and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                    okCommand = new DelegateCommand(DoSave);
                return okCommand;
            }
        }

        /// <summary>
        /// All values are written into the section before SaveConfig persists it in a single call.
        /// The window closes with true only after that call returns.
        /// </summary>
        private void DoSave()
        {
            // With no amount type selected the key is not written, so the previously stored value
            // remains.
            if (BuyAmountType != null)
            {
                ConfigCenter.Instance.SetConfigStr(ConfigType.ReverseRepoCommandConfirm, "buy_amount_type", BuyAmountType.ParamValue);
            }

            ConfigCenter.Instance.SetConfigBool(ConfigType.ReverseRepoCommandConfirm, "IsAllSelected", IsAllSelected);
            ConfigCenter.Instance.SetConfigBool(ConfigType.ReverseRepoCommandConfirm, "befor_confirm", IsBeforConfirm);
            ConfigCenter.Instance.SetConfigBool(ConfigType.ReverseRepoCommandConfirm, "after_confirm", IsAfterConfirm);
            ConfigCenter.Instance.SetConfigBool(ConfigType.ReverseRepoCommandConfirm, "befor_order_dorisk", BeforOrderDoRisk);
            // The boolean is stored as 1 or 0, which matches the constructor's comparison with 1,
            // so a saved true reads back as IsFocusOK true.
            ConfigCenter.Instance.SetConfigInt(ConfigType.ReverseRepoCommandConfirm, "focus_type", IsFocusOK ? 1 : 0);
            ConfigCenter.Instance.SetConfigBool(ConfigType.ReverseRepoCommandConfirm, "is_KJQ", ISKJQ);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value1", ShortcutValue1.Value);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value2", ShortcutValue2.Value);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value3", ShortcutValue3.Value);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value4", ShortcutValue4.Value);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.ReverseRepoCommandConfirm, "shortcut_value5", ShortcutValue5.Value);
            ConfigCenter.Instance.SaveConfig(ConfigType.ReverseRepoCommandConfirm);

            this.Close(true);
        }
    }
}
