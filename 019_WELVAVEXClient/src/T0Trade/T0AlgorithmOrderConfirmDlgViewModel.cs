/*
 * Collects T0 algorithm strategy settings in a confirmation dialog and turns each listed stock row
 * into one strategy request. ShowOrderInfoRsps fills StockOrderHints from source rows merged with
 * current position quantities, and bound properties hold the user's direction, sizing mode,
 * amounts, loss line, valid days and auto-close choice. DoConfirm checks the inputs, fetches one
 * strategy batch number and one order batch number, and builds a shared key:value parameter string
 * and one request per row. It then closes itself and opens the feedback dialog, whose
 * OnSendOrderInfo event calls SendPreOrderInfo to send the requests on a background task. Each
 * reply is passed through Instance_OnPreOrderReceviedCallBack to the feedback view model while
 * t0hintView is set.
 */
namespace WELVAVEX.Client.T0Trade
{
    using WELVAVEX.Client.Connection;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.MessageManager;
    using WELVAVEX.Client.SetParamDlg;
    using WELVAVEX.ClientPlugin;
    using LDsdkDefineEx;
    using Microsoft.Practices.Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Threading.Tasks;

    /// <summary>
    /// T0算法确认购买窗口VIewModel
    /// </summary>
    public class T0AlgorithmOrderConfirmDlgViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Rebuilt by every DoConfirm with one request per StockOrderHints row, in row order, and
        /// handed to the feedback view model alongside those rows.
        /// </summary>
        public List<ReqFunctdsecuL_11_11DTO> T0AlgorithmOrderList;

        /// <summary>
        /// Set only while DoConfirm shows the feedback dialog; replies that arrive once it is
        /// cleared are dropped.
        /// </summary>
        private T0AlgorithmOrderHintViewModel t0hintView;
        /// <summary>
        /// Copied into every request as strategy_exec_broker; the constructor argument replaces
        /// this default, and a successful Instance_OnReceviedCallBack can overwrite it.
        /// </summary>
        private string strategy_exec_broker = " ";

        public T0AlgorithmOrderConfirmDlgViewModel(string strategyExecBroker)
            : base()
        {
            this.IsSelectMidExposure = true;
            this.SingleMaxAmount = 50000;
            SingleLossRatioUpperLimit = 1;
            this.ValidDays = 1;

            this.BuyOrSellDirectionInfos = new ObservableCollection<ParamNameValue>();
            this.BuyOrSellDirectionInfos.Add(new ParamNameValue("双开", "b"));
            this.BuyOrSellDirectionInfos.Add(new ParamNameValue("多头", "l"));
            this.BuyOrSellDirectionInfos.Add(new ParamNameValue("空头", "s"));
            if (this.BuyOrSellDirectionInfos != null)
                this.SelectBuyOrSellDirection = this.BuyOrSellDirectionInfos.Where(o => o.ParamName == "双开").FirstOrDefault();

            this.SingleModels = new ObservableCollection<ParamNameValue>();
            this.SingleModels.Add(new ParamNameValue("单笔开仓金额", "1"));
            this.SingleModels.Add(new ParamNameValue("开仓市值占比", "2"));
            if (this.SingleModels != null)
                this.SelectSingleModel = this.SingleModels.Where(o => o.ParamName == "单笔开仓金额").FirstOrDefault();

            this.AutoCloseExposure = new ObservableCollection<ParamNameValue>();
            this.AutoCloseExposure.Add(new ParamNameValue("不平", "0"));
            this.AutoCloseExposure.Add(new ParamNameValue("平", "1"));
            if (this.AutoCloseExposure != null)
                this.SelectAutoCloseExposure = this.AutoCloseExposure.Where(o => o.ParamName == "平").FirstOrDefault();

            this.strategy_exec_broker = strategyExecBroker;
        }

        /// <summary>
        /// T0单
        /// </summary>
        private ObservableCollection<T0AlgorithmOrderModel> _StockOrderHints = new ObservableCollection<T0AlgorithmOrderModel>();
        /// <summary>
        /// DoConfirm writes OrderMsg and SendId onto these same row objects, and the feedback
        /// dialog then shows them.
        /// </summary>
        public ObservableCollection<T0AlgorithmOrderModel> StockOrderHints
        {
            get
            {
                return this._StockOrderHints;
            }
            set
            {
                this.SetProperty(ref this._StockOrderHints, value, "StockOrderHints");
            }
        }

        /// <summary>
        /// 有效天数
        /// </summary>
        private int _ValidDays;
        /// <summary>
        /// Sent unchanged as strategy_valid_type on every request.
        /// </summary>
        public int ValidDays
        {
            get
            {
                return _ValidDays;
            }
            set
            {
                this.SetProperty(ref this._ValidDays, value, "ValidDays");
            }
        }

        /// <summary>
        ///买卖方向
        /// </summary>
        private ObservableCollection<ParamNameValue> _BuyOrSellDirectionInfos;
        public ObservableCollection<ParamNameValue> BuyOrSellDirectionInfos
        {
            get
            {
                return _BuyOrSellDirectionInfos;
            }
            set
            {
                this.SetProperty(ref this._BuyOrSellDirectionInfos, value
                    , "BuyOrSellDirectionInfos");
            }
        }

        /// <summary>
        /// 选择买卖方向
        /// </summary>
        private ParamNameValue _SelectBuyOrSellDirection;
        /// <summary>
        /// Its ParamValue (b, l or s) is sent under key 2 of the strategy parameter string.
        /// </summary>
        public ParamNameValue SelectBuyOrSellDirection
        {
            get
            {
                return _SelectBuyOrSellDirection;
            }
            set
            {
                this.SetProperty(ref this._SelectBuyOrSellDirection, value, "SelectBuyOrSellDirection");
            }
        }

        /// <summary>
        /// 模式
        /// </summary>
        private ObservableCollection<ParamNameValue> _SingleModels;
        public ObservableCollection<ParamNameValue> SingleModels
        {
            get
            {
                return _SingleModels;
            }
            set
            {
                this.SetProperty(ref this._SingleModels, value, "SingleModels");
            }
        }

        /// <summary>
        /// 选择模式
        /// </summary>
        private ParamNameValue _SelectSingleModel;
        public ParamNameValue SelectSingleModel
        {
            get
            {
                return _SelectSingleModel;
            }
            // Switching mode resets SingleMaxAmount, to 50000 for the amount mode and to 0 for the
            // ratio mode, so a value the user typed is lost on each switch; null or an unknown
            // name leaves the amount and visibility unchanged.
            set
            {
                this.SetProperty(ref this._SelectSingleModel, value, "SelectSingleModel");

                if (SelectSingleModel != null)
                {
                    if (SelectSingleModel.ParamName == "单笔开仓金额")
                    {
                        this.SingleMaxAmount = 50000;
                        this.IsOpenValueRateVisi = System.Windows.Visibility.Collapsed;
                    }
                    else if (SelectSingleModel.ParamName == "开仓市值占比")
                    {
                        this.SingleMaxAmount = 0;
                        this.IsOpenValueRateVisi = System.Windows.Visibility.Visible;
                    }
                }
            }
        }


        /// <summary>
        /// 开仓市值占比可见性
        /// </summary>
        private System.Windows.Visibility _IsOpenValueRateVisi = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Visible only in the ratio mode, so the rate field is shown only when key 6 will be sent.
        /// </summary>
        public System.Windows.Visibility IsOpenValueRateVisi
        {
            get
            {
                return _IsOpenValueRateVisi;
            }
            set
            {
                this.SetProperty(ref this._IsOpenValueRateVisi, value, "IsOpenValueRateVisi");
            }
        }

        /// <summary>
        /// 策略到期未平仓自动平仓 0－不平 1－平
        /// </summary>
        private ObservableCollection<ParamNameValue> _AutoCloseExposure;
        public ObservableCollection<ParamNameValue> AutoCloseExposure
        {
            get
            {
                return _AutoCloseExposure;
            }
            set
            {
                this.SetProperty(ref this._AutoCloseExposure, value, "AutoCloseExposure");
            }
        }

        /// <summary>
        /// 策略到期未平仓自动平仓 0－不平 1－平
        /// </summary>
        private ParamNameValue _SelectAutoCloseExposure;
        /// <summary>
        /// Its ParamValue (0 or 1) is sent under key 5.
        /// </summary>
        public ParamNameValue SelectAutoCloseExposure
        {
            get
            {
                return _SelectAutoCloseExposure;
            }
            set
            {
                this.SetProperty(ref this._SelectAutoCloseExposure, value, "SelectAutoCloseExposure");
            }
        }

        /// <summary>
        /// 策略中途月末是否有剩余敞口
        /// </summary>
        private bool _IsSelectMidExposure;
        /// <summary>
        /// Sent under key 1 as 1 when true and 0 when false.
        /// </summary>
        public bool IsSelectMidExposure
        {
            get
            {
                return _IsSelectMidExposure;
            }
            set
            {
                this.SetProperty(ref this._IsSelectMidExposure, value, "IsSelectMidExposure");
            }
        }

        /// <summary>
        /// 单笔最大开仓金额
        /// </summary>
        private double _SingleMaxAmount;
        /// <summary>
        /// Sent under key 3 in both modes; in the ratio mode it defaults to 0 and DoConfirm does
        /// not reject a zero there.
        /// </summary>
        public double SingleMaxAmount
        {
            get
            {
                return this._SingleMaxAmount;
            }
            set
            {
                this.SetProperty(ref this._SingleMaxAmount, value, "SingleMaxAmount");
            }
        }

        /// <summary>
        /// 开仓市值占比
        /// </summary>
        private double _OpenValueRate = 20;
        /// <summary>
        /// Entered as a percentage and sent under key 6 divided by 100, so the default 20 becomes
        /// 0.2.
        /// </summary>
        public double OpenValueRate
        {
            get
            {
                return this._OpenValueRate;
            }
            set
            {
                this.SetProperty(ref this._OpenValueRate, value, "OpenValueRate");
            }
        }

        /// <summary>
        /// 单笔回撤控制线
        /// </summary>
        private double _SingleLossRatioUpperLimit;
        /// <summary>
        /// Sent under key 4 as entered, with no scaling.
        /// </summary>
        public double SingleLossRatioUpperLimit
        {
            get
            {
                return _SingleLossRatioUpperLimit;
            }
            set
            {
                this.SetProperty(ref this._SingleLossRatioUpperLimit, value, "SingleLossRatioUpperLimit");
            }
        }


        public DelegateCommand ConfirmCommand
        {
            get
            {
                // A new command object is created on every read of this property.
                return new DelegateCommand(DoConfirm);
            }
        }

        /// <summary>
        /// T0算法 确认订单下单窗口
        /// </summary>
        private void DoConfirm()
        {
            // Values below 1e-06, including negatives, count as zero, and only the field used by
            // the current mode is checked.
            if (this.SelectSingleModel.ParamName == "开仓市值占比" && this.OpenValueRate < 1e-06)
            {
                this.Alert("开仓市值占比不能为0");
                return;
            }

            if (this.SelectSingleModel.ParamName == "单笔开仓金额" && this.SingleMaxAmount < 1e-06)
            {
                this.Alert("单笔最大金额不能为0");
                return;
            }

            // With no rows the method returns without an alert and leaves the dialog open.
            if (this.StockOrderHints == null || this.StockOrderHints.Count == 0) return;

            this.T0AlgorithmOrderList = new List<ReqFunctdsecuL_11_11DTO>();
            int index = 0;
            Operator opInfo = OperatorManager.Instance.GetOperatorInfo();
            // A result of 0 means no batch number could be got; one strategy and one order batch
            // number are shared by all requests of this confirm.
            int strategyBatchNo = opInfo.GetMaxStrategyBatchNo();
            if (strategyBatchNo == 0)
            {
                Alert("策略批号失败");
                return;
            }

            int orderBatchNo = opInfo.GetOrderBatchNo();
            if (orderBatchNo == 0)
            {
                Alert("获取订单批号失败");
                return;
            }

            // With the defaults the string is "1:1;2:b;3:50000;4:1;5:1;"; in the ratio mode with
            // rate 20 it is "1:1;2:b;3:0;6:0.2;4:1;5:1;", since key 6 is appended right after key
            // 3.
            System.Text.StringBuilder stringBuilder = new StringBuilder();
            string formatStr = "{0}:{1};";
            if (this.IsSelectMidExposure)
                stringBuilder.AppendFormat(formatStr, "1", 1); //  中途月末开仓是否只开剩余敞口 1-是 0-否
            else
                stringBuilder.AppendFormat(formatStr, "1", 0);

            // If the selected name matches none of the three options, key 2 is left out of the
            // string.
            if (this.SelectBuyOrSellDirection.ParamName == "双开")
                stringBuilder.AppendFormat(formatStr, "2", this.SelectBuyOrSellDirection.ParamValue);////  b-双开 l-多头 s-空头
            else if (this.SelectBuyOrSellDirection.ParamName == "多头")
                stringBuilder.AppendFormat(formatStr, "2", this.SelectBuyOrSellDirection.ParamValue);////  b-双开 l-多头 s-空头
            else if (this.SelectBuyOrSellDirection.ParamName == "空头")
                stringBuilder.AppendFormat(formatStr, "2", this.SelectBuyOrSellDirection.ParamValue);////  b-双开 l-多头 s-空头

            stringBuilder.AppendFormat(formatStr, "3", this.SingleMaxAmount);   //  单笔最大开仓金额

            if (this.SelectSingleModel.ParamName == "开仓市值占比")
                stringBuilder.AppendFormat(formatStr, "6", this.OpenValueRate / 100.0);  //  市值占比

            stringBuilder.AppendFormat(formatStr, "4", this.SingleLossRatioUpperLimit);//   单笔回撤控制线

            // Key 5 is likewise left out when the selected name matches neither option.
            if (this.SelectAutoCloseExposure.ParamName == "不平")
                stringBuilder.AppendFormat(formatStr, "5", this.SelectAutoCloseExposure.ParamValue);               //   0－不平 1－平
            else if (this.SelectAutoCloseExposure.ParamName == "平")
                stringBuilder.AppendFormat(formatStr, "5", this.SelectAutoCloseExposure.ParamValue);               //   0－不平 1－平

            foreach (T0AlgorithmOrderModel content in this.StockOrderHints)
            {
                // Numbering starts at 1 for the first row; the same number is stored as the row's
                // SendId and the request's SendID and StrTag, and the feedback view matches
                // replies to rows through StrTag.
                index++;
                content.OrderMsg = "策略下达中。。。";
                content.SendId = index;

                // Each request is built from the operator's CommonDTO, and its menu number is
                // looked up from the request's function code.
                ReqFunctdsecuL_11_11DTO req = new ReqFunctdsecuL_11_11DTO(opInfo.CommonDTO);
                T0AlgorithmOrderList.Add(req);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.comm_opor = opInfo.CommonDTO.opor_no;
                req.co_no = opInfo.CommonDTO.opor_co_no;
                req.SendID = index;
                req.strategy_batch_no = strategyBatchNo;
                req.order_batch_no = orderBatchNo;
                req.StrTag = index.ToString();
                req.pd_code = content.Product_No.ToString();
                req.stock_code = content.StockCode;
                req.exch_no = content.ExchNo;
                req.asset_acco_no = content.Asset_account_No;
                // Rounded down to whole lots of 100, so 1250 becomes 1200 and anything under 100
                // becomes 0.
                req.strategy_qty = Math.Floor(content.OrderQty / 100) * 100;
                req.exch_group_no = content.Exch_group_No;
                req.strategy_oper_way = "91";
                req.strategy_valid_type = this.ValidDays;
                req.strategy_exec_broker = strategy_exec_broker;
                // Uses the rounded quantity, so 1200 at a last price of 10.5 gives 12600.
                req.strategy_amt = req.strategy_qty * content.Last_price;
                req.strategy_dir = 1;
                req.target_strategy_param = stringBuilder.ToString();
                req.over_night_qty = 0;
            }
            // This dialog closes before the feedback dialog is shown.
            this.Close(true);

            t0hintView = new T0AlgorithmOrderHintViewModel();
            // Must be subscribed before ShowOrderInfoRsps, because that call raises
            // OnSendOrderInfo at once; a later subscription would send nothing.
            t0hintView.OnSendOrderInfo += SendPreOrderInfo;
            t0hintView.TitilText = "策略下达反馈";
            t0hintView.ShowOrderInfoRsps(this.StockOrderHints, this.T0AlgorithmOrderList);
            this.ShowDialog<T0AlgorithmOrderHintView>(t0hintView);
            // Once this returns, the handler is detached and t0hintView cleared, so
            // Instance_OnPreOrderReceviedCallBack ignores replies that arrive later.
            t0hintView.OnSendOrderInfo -= SendPreOrderInfo;
            t0hintView = null;
        }

        /// <summary>
        /// On success, takes strategy_exec_broker from the first returned record and keeps the
        /// current value if none came back; on failure the alert is raised through the Dispatcher.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            if (req.IsSuccess)
            {
                TradeConnection tradeConn = OperatorManager.Instance.GetOperatorInfo().TradeConnect;
                List<FuncpubL_3_18Model> dataModels = Base.GetFuncpubL_3_18Models(req, unpacker);

                if (dataModels != null && dataModels.Count > 0)
                {
                    this.strategy_exec_broker = dataModels.FirstOrDefault().strategy_exec_broker;
                }
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.Alert("未获取到策略执行商！");
                });
            }
        }

        /// <summary>
        /// 显示反馈信息
        /// </summary>
        /// <param name="orderInfoRsps">反馈信息列表</param>
        public void ShowOrderInfoRsps(List<T0SourceModel> orderInfoRsps, List<FunctdsecuL_6_122Model> LeavePosiList)
        {
            // If orderInfoRsps is null the list stays empty; otherwise it is replaced below by a
            // new collection.
            this.StockOrderHints.Clear();

            List<T0AlgorithmOrderModel> list = new List<T0AlgorithmOrderModel>();
            if (orderInfoRsps != null)
            {
                foreach (T0SourceModel item in orderInfoRsps)
                {
                    T0AlgorithmOrderModel model = null;
                    if (LeavePosiList != null)
                    {
                        // A position matches on stock code, exchange, asset account and exchange
                        // group; only the first match is used, and the passed source items are
                        // changed in place.
                        FunctdsecuL_6_122Model leavePosi = LeavePosiList.FirstOrDefault(i => i.stock_code == item.StockCode
                            && i.exch_no == item.exch_no && i.asset_acco_no == item.asset_acco_no
                            && i.exch_group_no == item.exch_group_no);
                        if (leavePosi != null)
                        {
                            item.long_curr_qty = leavePosi.long_curr_qty;
                            item.short_curr_qty = leavePosi.short_curr_qty;
                        }
                        else
                        {
                            item.long_curr_qty = 0;
                            item.short_curr_qty = 0;
                        }
                    }
                    else
                    {
                        item.long_curr_qty = 0;
                        item.short_curr_qty = 0;
                    }
                    model = new T0AlgorithmOrderModel(item);
                    list.Add(model);
                }
                // Rows are ordered by Product_No before they are shown.
                this.StockOrderHints = new ObservableCollection<T0AlgorithmOrderModel>(list.OrderBy(p => p.Product_No));
            }
        }

        /// <summary>
        /// 发送预下单订单信息
        /// </summary>
        private void SendPreOrderInfo(List<ReqFunctdsecuL_11_11DTO> sendOrderInfos)
        {
            // Sending runs on a background task, so this method returns before any request has
            // gone out; a request whose AsyncSend returns false has its requestId logged as an
            // error.
            Task.Factory.StartNew(() =>
            {
                Operator opInfo = OperatorManager.Instance.GetOperatorInfo();
                foreach (var sendInfo in sendOrderInfos)
                {
                    string requestId;
                    if (!opInfo.TradeLogic.AsyncSend(sendInfo, out requestId, Instance_OnPreOrderReceviedCallBack, 5000))
                    {
                        WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(requestId);
                    }
                }
            });
            return;
        }

        private void Instance_OnPreOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Removes itself from the request's OnReceviedCallBack so it does not run again for
            // that request.
            req.OnReceviedCallBack -= Instance_OnPreOrderReceviedCallBack;
            if (t0hintView != null)
            {
                t0hintView.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
    }
}
