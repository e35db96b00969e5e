/*
 * Holds the options of a settings dialog and moves them between the view and configuration. The
 * constructor builds four sell-amount choices and reads every option from the
 * CFG_INI_PAPAYA_REPORT section, except the cancel-confirm flag, which comes from
 * CFG_PAPAYA_EVERY_TIME_CONFIRM. Some values land in the class's own bindable properties and some
 * in a DlgParamModel. OKCommand runs DoSave, which writes the same keys back, saves both sections
 * and closes the dialog with a true result. Nothing in this class writes configuration before OK.
 */
using WELVAVEX.Client.Bond.ParamDialog.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    [ConfigClass(ConfigType.CFG_INI_PAPAYA_REPORT, "配置信息-国债逆回购一日窗体", 1019, "hint=配置信息-国债逆回购一日窗体")]
    public class DlgReverseForOneDayParamViewModel : LDWindowViewModel
    {
        public DlgReverseForOneDayParamViewModel()
        {

            // The assignment inside Add makes the first choice, value "1", the default selection;
            // the stored choice read below replaces it only when one matches.
            SellAmountTypes.Add(SellAmountType = new ParamNameValue("可用比例", "1",0)); //默认值可用比例 
            SellAmountTypes.Add(new ParamNameValue("单账户金额", "2" , 0));
            SellAmountTypes.Add(new ParamNameValue("预留金额", "4" , 0));
            SellAmountTypes.Add(new ParamNameValue("净值比例预留", "5" , 0));
		//出售金额类型

            string sellAmountType = ConfigCenter.Instance.GetConfigStr(ConfigType.CFG_INI_PAPAYA_REPORT, "sell_amount_type");
            // A missing or empty sell_amount_type keeps the default "1". So does a value no
            // ParamValue equals, such as "3", which none of the four choices uses.
            if (!string.IsNullOrEmpty(sellAmountType))
            {
                var ont = SellAmountTypes.FirstOrDefault(p => p.ParamValue == sellAmountType);
                if (ont != null)
                    SellAmountType = ont;
            }
			
            #region 一键确认
            IsAllSelected = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "IsAllSelected", true);
            IsBeforConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "befor_confirm", true);
            IsAfterConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "after_confirm", true);
            // focus_type 1 selects OK and any other stored value selects Cancel. IsFocusCancel is
            // always the negation and is not saved itself.
            IsFocusOK = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_PAPAYA_REPORT, "focus_type", 1) == 1;
            IsFocusCancel = !IsFocusOK;
            #endregion
            #region 报价类型
            // Removes the price type whose PriceValue is "1" from Params' list before the default
            // is chosen, so no such entry remains to be offered here.
            Params.DefPriceForSales.Remove(Params.DefPriceForSales.FirstOrDefault(o => o.PriceValue == "1"));
            var tempDefPriceForSale = ConfigCenter.Instance.GetConfigStr(ConfigType.CFG_INI_PAPAYA_REPORT, "sell_price_type");

            // An empty stored value falls back to "11"; a stored "12" selects the entry whose
            // PriceValue is "12" if the list holds one.
            Params.DefPriceForSale = Params.DefPriceForSales.FirstOrDefault(o => o.PriceValue == (tempDefPriceForSale.Length > 0 ? tempDefPriceForSale : "11"));

            #endregion
            #region 询价波动区间
            // Falls back to 2 when change_price_uint is absent.
            Params.ChangePriceUint = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "change_price_uint", 2);

            #endregion
            #region 询价回复等待时间
            // Both the upper and lower waiting times default to 10 when their keys are absent.
            Params.AutoDoTimeMax = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_PAPAYA_REPORT,"autodo_time_max" , 10);
            Params.AutoDoTimeMin = ConfigCenter.Instance.GetConfigInt(ConfigType.CFG_INI_PAPAYA_REPORT,"autodo_time_min" , 10);

            #endregion

            Params.BeforOrderDoRisk = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT,"befor_order_dorisk" , false);

            // This one flag is read from CFG_PAPAYA_EVERY_TIME_CONFIRM, not the main section;
            // _params is the same object as Params.
            _params.IsBeforCancelConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_PAPAYA_EVERY_TIME_CONFIRM, "is_befor_cancel_confirm", true);

            // Shortcut defaults 20, 25, 33, 50 and 100 apply when the keys are absent; each setter
            // turns null into 0.
            ISKJQ = ConfigCenter.Instance.GetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "is_KJQ", true);
            ShortcutValue1 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value1", 20);
            ShortcutValue2 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value2", 25);
            ShortcutValue3 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value3", 33);
            ShortcutValue4 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value4", 50);
            ShortcutValue5 = ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value5", 100);
        }
        #region 快捷键
        private bool _isKJQ = true;
        public bool ISKJQ
        {
            get { return _isKJQ; }
            set { SetProperty(ref _isKJQ, value); }
        }
        private double? shortcutValue1 = 0;
        /// <summary>
        /// Storing 0 for null keeps the (double) casts in DoSave from meeting a null.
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
        /// <summary>
        /// Created by the field initializer, which runs before the constructor body reads
        /// configuration into it.
        /// </summary>
        private DlgParamModel _params = new DlgParamModel();
        public DlgParamModel Params
        {
            get { return _params; }
            set { SetProperty(ref _params, value); }
        }

        ParamNameValue sellAmountType;
        public ParamNameValue SellAmountType
        {
            get { return sellAmountType; }
            set { SetProperty(ref sellAmountType, value); }
        }
        ObservableCollection<ParamNameValue> sellAmountTypes = new ObservableCollection<ParamNameValue>();
        /// <summary>
        /// The constructor fills it with four choices whose ParamValue is "1", "2", "4" and "5".
        /// DoSave stores SellAmountType's ParamValue, and the constructor restores only values
        /// found in this list.
        /// </summary>
        public ObservableCollection<ParamNameValue> SellAmountTypes
        {
            get { return sellAmountTypes; }
            set { SetProperty(ref sellAmountTypes, value); }
        }
        #region 一键确认
        bool isAfterClear;
        public bool IsAfterClear
        {
            get { return isAfterClear; }
            set { SetProperty(ref isAfterClear, value); }
        }

        bool isBeforConfirm;
        public bool IsBeforConfirm
        {
            get { return isBeforConfirm; }
            set { SetProperty(ref isBeforConfirm, value); }
        }

        bool isAfterConfirm;
        public bool IsAfterConfirm
        {
            get { return isAfterConfirm; }
            set { SetProperty(ref isAfterConfirm, value); }
        }

        bool isFocusOK;
        public bool IsFocusOK
        {
            get { return isFocusOK; }
            set { SetProperty(ref isFocusOK, value); }
        }
        bool isFocusCancel;
        public bool IsFocusCancel
        {
            get { return isFocusCancel; }
            set { SetProperty(ref isFocusCancel, value); }
        }

        bool isAllSelected;
        /// <summary>
        /// Loaded from and saved under the key IsAllSelected, defaulting to true.
        /// </summary>
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set { SetProperty(ref isAllSelected, value); }
        }
        #endregion
        ICommand okCommand;
        /// <summary>
        /// Created on first read and cached, so each read returns the same command running DoSave.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoSave);
                }
                return okCommand;
            }
        }
        private void DoSave()
        {
            #region 出售金额类型
            // When SellAmountType is null, sell_amount_type is not written and keeps its stored
            // value.
            if (SellAmountType != null)
            {
                ConfigCenter.Instance.SetConfigStr(ConfigType.CFG_INI_PAPAYA_REPORT, "sell_amount_type", SellAmountType.ParamValue);
            }
            #endregion
            #region 一键确认
            ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "befor_confirm", IsBeforConfirm);
            ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "after_confirm", IsAfterConfirm);

            // Only IsFocusOK is stored, as 1 or 0; the constructor derives IsFocusCancel from it
            // on the next load.
            ConfigCenter.Instance.SetConfigInt(ConfigType.CFG_INI_PAPAYA_REPORT, "focus_type", IsFocusOK ? 1 : 0);
            #endregion
            #region 撤单风控

            ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "befor_order_dorisk", Params.BeforOrderDoRisk);
            #endregion

            #region 报价类型
            // The constructor matches this stored PriceValue against DefPriceForSales on the next
            // load.
            ConfigCenter.Instance.SetConfigStr(ConfigType.CFG_INI_PAPAYA_REPORT, "sell_price_type", Params.DefPriceForSale.PriceValue);
            #endregion
            #region 询价波动区间

            ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "change_price_uint", (double)Params.ChangePriceUint);
            #endregion

            #region 询价回复等待时间
            ConfigCenter.Instance.SetConfigInt(ConfigType.CFG_INI_PAPAYA_REPORT,"autodo_time_max" , (int)Params.AutoDoTimeMax);
            ConfigCenter.Instance.SetConfigInt(ConfigType.CFG_INI_PAPAYA_REPORT,"autodo_time_min" , (int)Params.AutoDoTimeMin);
            #endregion
            //一键生成全部选中标记
            ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "IsAllSelected", IsAllSelected);
            ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "is_KJQ", ISKJQ);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value1", (double)ShortcutValue1);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value2", (double)ShortcutValue2);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value3", (double)ShortcutValue3);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value4", (double)ShortcutValue4);
            ConfigCenter.Instance.SetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value5", (double)ShortcutValue5);
            // Saves the main section after all its keys are set. The cancel-confirm flag lives in
            // its own section and needs the separate SaveConfig that follows.
            ConfigCenter.Instance.SaveConfig(ConfigType.CFG_INI_PAPAYA_REPORT);
            ConfigCenter.Instance.SetConfigBool(ConfigType.CFG_PAPAYA_EVERY_TIME_CONFIRM, "is_befor_cancel_confirm", Params.IsBeforCancelConfirm);
            ConfigCenter.Instance.SaveConfig(ConfigType.CFG_PAPAYA_EVERY_TIME_CONFIRM);
            // Closes with true only after both sections have been saved.
            Close(true);
        }
    }
}
