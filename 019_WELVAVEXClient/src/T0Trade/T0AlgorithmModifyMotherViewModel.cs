/*
 * Backs the dialog that edits the algorithm settings of one or more T0 strategy mother orders.
 * ShowOrderInfoRsps takes the orders and parses the first order's target_strategy_param, a list of
 * "key:value;" pairs, into the bindable fields. The user then edits those fields. ConfirmCommand
 * runs DoConfirm, which checks the amount or ratio, rebuilds the pair list from the fields and
 * writes it, the chosen direction and ValidDays into every order before closing the dialog with
 * true. The keys match between the two methods: 1 is the middle exposure flag, 2 the direction
 * value, 3 the single amount, 4 the loss ratio upper limit, 5 the auto-close value and 6 the open
 * value ratio.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;


namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// 策略母单修改对话框 ViewModel
    /// </summary>
    public class T0AlgorithmModifyMotherViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>母单列表
        /// </summary>
        public ObservableCollection<MotherOrderModel>
            StockOrderHints
        {
            // ShowOrderInfoRsps replaces this collection as a whole, and DoConfirm writes the
            // edited settings into each order in it.
            get { return stockOrderHints; }
            set { this.SetProperty(ref stockOrderHints, value,"StockOrderHints"); }
        }
        private ObservableCollection<MotherOrderModel>
        stockOrderHints = new ObservableCollection<MotherOrderModel>();

        /// <summary>
        /// 有效期  0：当日，1：至母单结束
        /// </summary>
        public Int32 ValidDays
        {
            get { return _ValidDays; }
            set { SetProperty(ref _ValidDays, value, "ValidDays"); }
        }
        /// <summary>
        /// ValidDays is loaded from the first order's strategy_valid_type and copied back to every
        /// order on confirm.
        /// </summary>
        private Int32 _ValidDays = 0;

        /// <summary>
        /// 方向选择
        /// </summary>
        public ObservableCollection<ParamNameValue> BuyOrSellDirectionInfos
        {
            get { return _BuyOrSellDirectionInfos; }
            set { SetProperty(ref _BuyOrSellDirectionInfos, value, "BuyOrSellDirectionInfos"); }
        }
        /// <summary>
        /// 选择的方向
        /// </summary>
        public ParamNameValue SelectBuyOrSellDirection
        {
            get { return _SelectBuyOrSellDirection; }
            set { SetProperty(ref _SelectBuyOrSellDirection, value, "SelectBuyOrSellDirection"); }
        }
        /// <summary>
        /// Filled in the constructor with three entries. Their ParamValue ("b", "l", "s") is what
        /// goes into key 2 and T0_strategy_dir, and loading matches the selection by that value.
        /// </summary>
        private ObservableCollection<ParamNameValue> _BuyOrSellDirectionInfos;
        private ParamNameValue _SelectBuyOrSellDirection;



        /// <summary>
        /// 单笔开仓方式
        /// </summary>
        public ObservableCollection<ParamNameValue> SingleModels
        {
            get { return _SingleModels; }
            set { SetProperty(ref _SingleModels, value, "SingleModels"); }
        }
        /// <summary>
        /// 选择的开仓模式
        /// </summary>
        public ParamNameValue SelectSingleModel
        {
            get { return _SelectSingleModel; }
            set
            {
                // The field is set before the checks so they read the new value. The amount mode
                // resets SingleMaxAmount to 50000 and hides the ratio input; the ratio mode sets
                // it to 0 and shows the ratio input; null or any other name changes neither.
                // Because of this reset, ShowOrderInfoRsps applies a loaded amount only after its
                // loop.
                SetProperty(ref _SelectSingleModel, value, "SelectSingleModel");
                if (SelectSingleModel != null)
                {
                    if (SelectSingleModel.ParamName == "单笔开仓金额")
                    {
                        SingleMaxAmount=50000;
                        IsOpenValueRateVisi = System.Windows.Visibility.Collapsed;
                    }
                    else if (SelectSingleModel.ParamName == "开仓市值占比")
                    {
                        SingleMaxAmount = 0;
                        IsOpenValueRateVisi = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
        private ObservableCollection<ParamNameValue> _SingleModels;
        private ParamNameValue _SelectSingleModel;

        /// <summary>
        /// 是否是开仓市值占比
        /// </summary>
        public Visibility IsOpenValueRateVisi
        {
            get { return _IsOpenValueRateVisi; }
            set { SetProperty(ref _IsOpenValueRateVisi, value,"IsOpenValueRateVisi"); }
        }
        /// <summary>
        /// Starts collapsed, which matches the amount mode the constructor selects.
        /// </summary>
        private Visibility _IsOpenValueRateVisi = Visibility.Collapsed;

        /// <summary>
        /// 轧差后自动平敞口
        /// </summary>
        public ObservableCollection<ParamNameValue> AutoCloseExposure
        {
            get { return _AutoCloseExposure; }
            set { SetProperty(ref _AutoCloseExposure, value, "AutoCloseExposure"); }
        }
        /// <summary>
        /// 选择的敞口
        /// </summary>
        public ParamNameValue SelectAutoCloseExposure
        {
            get { return _SelectAutoCloseExposure; }
            set { SetProperty(ref _SelectAutoCloseExposure, value, "SelectAutoCloseExposure"); }
        }
        
        /// <summary>
        /// 是否是中间敞口
        /// </summary>
        public Boolean IsSelectMidExposure
        {
            // Written under key 1 as 1 when set and 0 otherwise.
            get { return _IsSelectMidExposure; }
            set { SetProperty(ref _IsSelectMidExposure, value, "IsSelectMidExposure"); }
        }

        private ObservableCollection<ParamNameValue> _AutoCloseExposure;
        private ParamNameValue _SelectAutoCloseExposure;
        private Boolean _IsSelectMidExposure;

        /// <summary>
        /// 单笔开仓金额
        /// </summary>
        public Double SingleMaxAmount
        {
            get { return _SingleMaxAmount; }
            set { SetProperty(ref _SingleMaxAmount, value,"SingleMaxAmount"); }
        }
        /// <summary>
        /// Written under key 3 in both modes. In ratio mode it is 0 unless a loaded amount or a
        /// later edit replaces the reset from the mode setter.
        /// </summary>
        private Double _SingleMaxAmount;

        /// <summary>开仓市值占比
        /// </summary>
        public Double OpenValueRate
        {
            get { return _OpenValueRate; }
            set { SetProperty(ref _OpenValueRate, value, "OpenValueRate"); }
        }
        /// <summary>
        /// Held in percent for the user and written under key 6 as a fraction, so the default 20
        /// goes out as 0.2 and a loaded 0.2 comes back as 20.
        /// </summary>
        private Double _OpenValueRate=20;

        /// <summary>
        /// 止损比例上限值
        /// </summary>
        public Double SingleLossRatioUpperLimit
        {
            get { return _SingleLossRatioUpperLimit; }
            set { SetProperty(ref _SingleLossRatioUpperLimit, value, "SingleLossRatioUpperLimit"); }
        }
        /// <summary>
        /// Written under key 4; the constructor sets it to 1.0.
        /// </summary>
        private Double _SingleLossRatioUpperLimit;

        // 初始化
        public T0AlgorithmModifyMotherViewModel()
            : base()
        {
            // Direction and exposure start with no selection. On confirm, keys 2 and 5 are
            // therefore left out unless the user picks a value or one is loaded.
            BuyOrSellDirectionInfos = new ObservableCollection<ParamNameValue>();
            BuyOrSellDirectionInfos.Add(new ParamNameValue("双开", "b", 0));
            BuyOrSellDirectionInfos.Add(new ParamNameValue("多头", "l", 0));
            BuyOrSellDirectionInfos.Add(new ParamNameValue("空头", "s", 0));

            SingleModels = new ObservableCollection<ParamNameValue>();
            SingleModels.Add(new ParamNameValue("单笔开仓金额", "1", 0));
            SingleModels.Add(new ParamNameValue("开仓市值占比", "2", 0));

            if(SingleModels!=null)
            {
                // Selected only after SingleModels is filled, so the mode setter runs and leaves
                // SingleMaxAmount at 50000 with the ratio input hidden.
                SelectSingleModel = SingleModels.Where(o => o.ParamName == "单笔开仓金额").FirstOrDefault();
            }

            // The ParamValue "0" or "1" of these entries goes into key 5, and loading matches the
            // selection by it.
            AutoCloseExposure = new ObservableCollection<ParamNameValue>();
            AutoCloseExposure.Add(new ParamNameValue("不平", "0", 0));
            AutoCloseExposure.Add(new ParamNameValue("平", "1", 0));

            SingleLossRatioUpperLimit = 1.0;
        }

        /// <summary>确定
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            // Each read of this property returns a new command bound to DoConfirm.
            get { return new DelegateCommand(DoConfirm); }
        }
        private void DoConfirm()
        {
            // Values below 0.000001 count as zero. If either check fails, the dialog stays open
            // and no order is changed. SelectSingleModel is read here without a null check, so a
            // mode must be selected; the constructor selects one.
            if (this.SelectSingleModel.ParamName == "开仓市值占比" && this.OpenValueRate < 0.000001)
            {
                Alert("开仓市值占比不能为0");
                return;
            }

            if (this.SelectSingleModel.ParamName == "单笔开仓金额" && this.SingleMaxAmount < 0.000001)
            {
                Alert("单笔最大金额不能为0");
                return;
            }
            // Pairs are appended in the order 1, 2, 3, 6, 4, 5. For example, middle exposure off,
            // direction 双开, amount mode with 50000, limit 1 and exposure 平 give
            // "1:0;2:b;3:50000;4:1;5:1;".
            StringBuilder paramstrbuilder = new StringBuilder();
            String f=@"{0}:{1};";

            if (IsSelectMidExposure)
            {
                paramstrbuilder.AppendFormat(f, "1", 1);
            }
            else
            {
                paramstrbuilder.AppendFormat(f, "1", 0);
            }

            // A null or unlisted direction appends no key 2. Each listed name appends its own
            // ParamValue.
            if (this.SelectBuyOrSellDirection == null)
            {
            }
            else if (this.SelectBuyOrSellDirection.ParamName == "双开")
            {
                paramstrbuilder.AppendFormat(f, "2", this.SelectBuyOrSellDirection.ParamValue);
            }
            else if (this.SelectBuyOrSellDirection.ParamName == "多头")
            {
                paramstrbuilder.AppendFormat(f, "2", this.SelectBuyOrSellDirection.ParamValue);
            }
            else if (this.SelectBuyOrSellDirection.ParamName == "空头")
            {
                paramstrbuilder.AppendFormat(f, "2", this.SelectBuyOrSellDirection.ParamValue);
            }

            paramstrbuilder.AppendFormat(f, "3", this.SingleMaxAmount);
            // Key 6 appears only in ratio mode, as a fraction: 20 becomes 0.2. ShowOrderInfoRsps
            // switches to ratio mode only when key 6 is present.
            if (this.SelectSingleModel.ParamName == "开仓市值占比")
            {
                paramstrbuilder.AppendFormat(f, "6", this.OpenValueRate/100);
            }

            paramstrbuilder.AppendFormat(f, "4", this.SingleLossRatioUpperLimit);

            // A null or unlisted exposure appends no key 5.
            if (this.SelectAutoCloseExposure == null)
            {
            }
            else if (this.SelectAutoCloseExposure.ParamName == "不平")
            {
                paramstrbuilder.AppendFormat(f, "5", this.SelectAutoCloseExposure.ParamValue);
            }
            else if (this.SelectAutoCloseExposure.ParamName == "平")
            {
                paramstrbuilder.AppendFormat(f, "5", this.SelectAutoCloseExposure.ParamValue);
            }
            // The string is built once and goes to every order, even though only the first order's
            // settings were loaded. The direction is overwritten only when one is selected;
            // otherwise each order keeps its own T0_strategy_dir.
            foreach (var mothermodel in StockOrderHints)
            {
                if (SelectBuyOrSellDirection != null)
                {
                    mothermodel.T0_strategy_dir = SelectBuyOrSellDirection.ParamValue;
                }
                mothermodel.target_strategy_param= paramstrbuilder.ToString();
                mothermodel.strategy_valid_type=ValidDays;
            }
            // Reached only after both checks pass, so a true result means every order in the list
            // was updated.
            this.Close(true);
        }

        /// <summary>
        /// 点击查看信息
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        public void ShowOrderInfoRsps(List<MotherOrderModel> orderInfoRsps)
        {
            // Only the first order seeds the fields. An empty list leaves every field unchanged
            // and StockOrderHints empty.
            this.StockOrderHints = new ObservableCollection<MotherOrderModel>(orderInfoRsps);
            var sstock = this.StockOrderHints.FirstOrDefault();
            if (sstock != null)
            {
                // Splitting "1:0;2:b;" leaves a trailing empty entry; it splits into one part and
                // the count check skips it, as it does any entry with more than one colon. Unknown
                // keys are ignored. A non-numeric value under keys 3, 4 or 6 makes double.Parse
                // throw.
                List<String> paramslist = sstock.target_strategy_param.Split(';').ToList();
                // The amount is held aside until the loop ends rather than assigned at once.
                Double amount = 0;
                foreach (var e in paramslist)
                {
                    String[] splitdetial = e.Split(':');
                    if (splitdetial.Count() != 2)
                    {
                        continue;
                    }
                    switch (splitdetial[0].Trim())
                    {
                        case "1":
                            {
                                // Only an exact "1" turns middle exposure on; any other value
                                // turns it off.
                                if (splitdetial[1].Trim() == "1")
                                {
                                    this.IsSelectMidExposure = true;
                                }
                                else
                                {
                                    this.IsSelectMidExposure = false;
                                }
                            }
                            break;
                        case "2":
                            {
                                if (this.BuyOrSellDirectionInfos != null)
                                {
                                    this.SelectBuyOrSellDirection = this.BuyOrSellDirectionInfos.Where(o => o.ParamValue == splitdetial[1].Trim()).FirstOrDefault();
                                    // A value with no matching direction leaves the selection
                                    // null, and the order's direction is then kept.
                                    if (this.SelectBuyOrSellDirection != null)
                                    {
                                        // This also writes the direction back into the first
                                        // order.
                                        sstock.T0_strategy_dir = this.SelectBuyOrSellDirection.ParamValue;
                                    }
                                }
                            }
                            break;
                        case "3":
                            {
                                amount = double.Parse(splitdetial[1].Trim());
                            }
                            break;
                        case "6":
                            {
                                // The stored fraction is turned back into percent, so 0.2 becomes
                                // 20. Selecting ratio mode afterwards runs its setter, which sets
                                // SingleMaxAmount to 0.
                                this.OpenValueRate = double.Parse(splitdetial[1].Trim()) * 100;
                                if (this.SingleModels != null)
                                {
                                    this.SelectSingleModel = this.SingleModels.Where(o => o.ParamName == "开仓市值占比").FirstOrDefault();
                                }
                            }
                            break;
                        case "4":
                            {
                                this.SingleLossRatioUpperLimit = double.Parse(splitdetial[1].Trim());
                            }
                            break;
                        case "5":
                            {
                                if (this.AutoCloseExposure != null)
                                {
                                    // A value with no matching entry leaves the selection null, so
                                    // the next confirm leaves out key 5.
                                    this.SelectAutoCloseExposure = this.AutoCloseExposure.Where(o => o.ParamValue == splitdetial[1].Trim()).FirstOrDefault();
                                }
                            }
                            break;
                    }
                }
                // Applied after the loop because key 6 may follow key 3 and reset SingleMaxAmount
                // through the mode setter. For example, "3:30000;6:0.2;" leaves 0 after the loop,
                // and 30000 is restored here. A zero or missing amount keeps whatever value the
                // mode setter left.
                if (amount > 0.000001)
                {
                    this.SingleMaxAmount = amount;
                }
                
                // ValidDays also comes from the first order only.
                ValidDays = sstock.strategy_valid_type;
            }
        }
    }
}
