/*
 * Loads and saves the settings of the switch execution parameter dialog. The constructor picks one
 * configuration section from two inputs: IsExeOrder, and a three-state buy/sell flag. Init then
 * reads every setting from that section, passing a default for each. OKCommand runs DoSave, which
 * writes the settings back to the same section and saves it. It then writes the cancel-confirm
 * flag to its own cancellation section and closes the window. Editing a property only changes a
 * field; nothing is stored until DoSave runs.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.SwitchExe.Dialog
{
    public class SwitchCommandExeParamDlgViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Chosen once in Init and used by both loading and DoSave, so reads and writes for one
        /// instance always hit the same section.
        /// </summary>
        ConfigType configtype;
        /// <summary>
        /// These start at 0, and their setters turn null into 0, so the .Value reads in DoSave
        /// always find a value.
        /// </summary>
        double? shortcutValue1 = 0;
        double? shortcutValue2 = 0;
        double? shortcutValue3 = 0;
        double? shortcutValue4 = 0;

        public SwitchCommandExeParamDlgViewModel(bool IsExeOrder = true, bool? _isbuy = null)
        {
            // isbuy must be stored before Init, because Init branches on it. IsExeOrder reaches
            // Init as a parameter because the property is only set afterwards.
            isbuy = _isbuy;
            Init(IsExeOrder);
            this.IsExeOrder = IsExeOrder;
        }
        private void Init(bool IsExeOrder)
        {
            // Six sections, one for each pairing of isbuy (null, true or false) with IsExeOrder.
            // Example: isbuy false with IsExeOrder true selects ExecutorSwitchCanExe_sell, and
            // isbuy null with IsExeOrder false selects ConditionalSwitchCanExe.
            if (isbuy == null)
            {
                if (IsExeOrder)
                    configtype = ConfigType.ExecutorSwitchCanExe;
                else
                    configtype = ConfigType.ConditionalSwitchCanExe;
            }
            else if (isbuy == true)
            {
                if (IsExeOrder)
                    configtype = ConfigType.ExecutorSwitchCanExe_buy;
                else
                    configtype = ConfigType.ConditionalSwitchCanExe_buy;
            }
            else if (isbuy == false)
            {
                if (IsExeOrder)
                    configtype = ConfigType.ExecutorSwitchCanExe_sell;
                else
                    configtype = ConfigType.ConditionalSwitchCanExe_sell;
            }
            IsBeforConfirm = ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true);
            // focus_type is stored as an int. 1 gives IsFocusOK true; any other value gives false.
            // IsFocusCancel is loaded as the opposite, and with the default 1 focus goes to OK.
            IsFocusOK = ConfigCenter.Instance.GetConfigInt(configtype, "focus_type", 1) == 1 ? true : false;
            IsFocusCancel = !IsFocusOK;
            CleanQty = ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true);
            AfterConfirm = ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true);
            // The third arguments are the defaults handed to ConfigCenter: 5 and 1 for the two
            // intervals, then 100, 55, 33 and 25 for the four shortcut values.
            ScannInterval = ConfigCenter.Instance.GetConfigDouble(configtype, "scann_interval", 5);
            OrderInterval = ConfigCenter.Instance.GetConfigDouble(configtype, "order_interval", 1);
            ShortcutValue1 = ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 100);
            ShortcutValue2 = ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 55);
            ShortcutValue3 = ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33);
            ShortcutValue4 = ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 25);
            // offset_way true sets ByAbsoluteValue. ByPercentage is loaded as its inverse and is
            // never saved itself, so only ByAbsoluteValue decides what is stored.
            ByAbsoluteValue = ConfigCenter.Instance.GetConfigBool(configtype, "offset_way", true);
            ByPercentage = !ByAbsoluteValue;
            // This is read from the same cancellation section that DoSave writes it to, not from
            // the section used by the other settings.
            IsBeforCancelConfirm = ConfigCenter.Instance.GetConfigBool(!IsExeOrder
                ? (isbuy == true ? ConfigType.ConditionalSwitchCancellation_buy
                    : isbuy == false ? ConfigType.ConditionalSwitchCancellation_sell
                    : ConfigType.ConditionalSwitchCancellation)
                : ConfigType.ExecutorSwitchCancellation, "is_befor_cancel_confirm", true);
            // clean_code defaults to false; every other flag here defaults to true.
            AfterClear= ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false);
        }

        public bool IsBeforConfirm
        {
            get { return isBeforConfirm; }
            set { SetProperty(ref isBeforConfirm, value); }
        }
        bool isBeforConfirm;

        public bool IsBeforCancelConfirm
        {
            get { return isBeforCancelConfirm; }
            set { SetProperty(ref isBeforCancelConfirm, value); }
        }
        bool isBeforCancelConfirm;

        public bool AfterConfirm
        {
            get { return afterConfirm; }
            set { SetProperty(ref afterConfirm, value); }
        }
        bool afterConfirm;

        public bool IsFocusOK
        {
            get { return isFocusOK; }
            set { SetProperty(ref isFocusOK, value); }
        }
        bool isFocusOK;

        /// <summary>
        /// After loading, this flag can change on its own, but DoSave stores only IsFocusOK as
        /// focus_type.
        /// </summary>
        public bool IsFocusCancel
        {
            get { return isFocusCancel; }
            set { SetProperty(ref isFocusCancel, value); }
        }
        bool isFocusCancel;

        public bool CleanQty
        {
            get { return cleanQty; }
            set { SetProperty(ref cleanQty, value); }
        }
        bool cleanQty;

        public double ScannInterval
        {
            get { return scannInterval; }
            set { SetProperty(ref scannInterval, value); }
        }
        double scannInterval;

        public double OrderInterval
        {
            get { return orderInterval; }
            set { SetProperty(ref orderInterval, value); }
        }
        double orderInterval;

        public double? ShortcutValue1
        {
            get { return shortcutValue1; }
            set
            {
                if (value == null) value = 0;
                SetProperty(ref shortcutValue1, value);
            }
        }
        public double? ShortcutValue2
        {
            get { return shortcutValue2; }
            set
            {
                if (value == null) value = 0;
                SetProperty(ref shortcutValue2, value);
            }
        }
        public double? ShortcutValue3
        {
            get { return shortcutValue3; }
            set
            {
                if (value == null) value = 0;
                SetProperty(ref shortcutValue3, value);
            }
        }
        public double? ShortcutValue4
        {
            get { return shortcutValue4; }
            set
            {
                if (value == null) value = 0;
                SetProperty(ref shortcutValue4, value);
            }
        }

        public bool ByAbsoluteValue
        {
            get { return byAbsoluteValue; }
            set { SetProperty(ref byAbsoluteValue, value); }
        }
        bool byAbsoluteValue;

        public bool ByPercentage
        {
            get { return byPercentage; }
            set { SetProperty(ref byPercentage, value); }
        }
        bool byPercentage;

        /// <summary>
        /// Set once in the constructor after Init. DoSave reads it to pick the cancellation
        /// section.
        /// </summary>
        public bool IsExeOrder
        {
            get { return _IsExeOrder; }
            set { SetProperty(ref _IsExeOrder, value); }
        }
        private bool _IsExeOrder;

        public bool AfterClear
        {
            get { return _afterClear; }
            set { SetProperty(ref _afterClear, value); }
        }
        bool _afterClear;

        ICommand okCommand;
        bool? isbuy = null;
        public ICommand OKCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command.
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoSave);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Writes twelve values to configtype and saves that section before the cancel-confirm flag
        /// is handled. When IsExeOrder is false, the flag goes to the buy, sell or plain
        /// conditional cancellation section according to isbuy. When it is true, the flag always
        /// goes to ExecutorSwitchCancellation, whatever isbuy is. Each section is saved right after
        /// its write.
        /// </summary>
        private void DoSave()
        {
            ConfigCenter.Instance.SetConfigBool(configtype, "befor_confirm", IsBeforConfirm);
            ConfigCenter.Instance.SetConfigInt(configtype, "focus_type", IsFocusOK ? 1 : 0);
            ConfigCenter.Instance.SetConfigBool(configtype, "clean_qty", CleanQty);
            ConfigCenter.Instance.SetConfigBool(configtype, "after_confirm", AfterConfirm);
            ConfigCenter.Instance.SetConfigDouble(configtype, "scann_interval", ScannInterval);
            ConfigCenter.Instance.SetConfigDouble(configtype, "order_interval", OrderInterval);
            ConfigCenter.Instance.SetConfigDouble(configtype, "shortcut_value1", ShortcutValue1.Value);
            ConfigCenter.Instance.SetConfigDouble(configtype, "shortcut_value2", ShortcutValue2.Value);
            ConfigCenter.Instance.SetConfigDouble(configtype, "shortcut_value3", ShortcutValue3.Value);
            ConfigCenter.Instance.SetConfigDouble(configtype, "shortcut_value4", ShortcutValue4.Value);
            ConfigCenter.Instance.SetConfigBool(configtype, "offset_way", ByAbsoluteValue);
            ConfigCenter.Instance.SetConfigBool(configtype, "clean_code", AfterClear);
            ConfigCenter.Instance.SaveConfig(configtype);
            if (!IsExeOrder)
            {
                if (isbuy == true)
                {
                    ConfigCenter.Instance.SetConfigBool(ConfigType.ConditionalSwitchCancellation_buy, "is_befor_cancel_confirm", IsBeforCancelConfirm);
                    ConfigCenter.Instance.SaveConfig(ConfigType.ConditionalSwitchCancellation_buy);
                }
                else if (isbuy == false)
                {
                    ConfigCenter.Instance.SetConfigBool(ConfigType.ConditionalSwitchCancellation_sell, "is_befor_cancel_confirm", IsBeforCancelConfirm);
                    ConfigCenter.Instance.SaveConfig(ConfigType.ConditionalSwitchCancellation_sell);
                }
                else
                {
                    ConfigCenter.Instance.SetConfigBool(ConfigType.ConditionalSwitchCancellation, "is_befor_cancel_confirm", IsBeforCancelConfirm);
                    ConfigCenter.Instance.SaveConfig(ConfigType.ConditionalSwitchCancellation);
                }
            }
            else
            {
                ConfigCenter.Instance.SetConfigBool(ConfigType.ExecutorSwitchCancellation, "is_befor_cancel_confirm", IsBeforCancelConfirm);
                ConfigCenter.Instance.SaveConfig(ConfigType.ExecutorSwitchCancellation);
            }
            // Reached only after every section has been saved.
            this.Close(true);
        }
    }
}
