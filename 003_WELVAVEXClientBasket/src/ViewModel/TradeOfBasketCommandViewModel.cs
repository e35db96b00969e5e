/*
 * Drives a basket trading panel: when a basket command summary is selected elsewhere and published
 * through the event aggregator, it loads that basket's command lines into preview rows, picks the
 * matching account and subscribes to quotes for each stock. Incoming quotes price each row from
 * the configured buy or sell price type plus a user offset, and price type or offset changes
 * reprice every row. Quick-quantity logic then spreads a value or a percentage over the rows in
 * 100-share lots, capped at each row's unexecuted amount. Placing orders optionally shows a
 * confirmation dialog, then sends all rows with a positive quantity in one asynchronous batch
 * request whose per-row fields are joined into parallel semicolon-separated strings. UnInit must
 * be called to drop the quote subscriptions and the selection event subscription.
 */
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Microsoft.Win32;
using System.Text;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Model;
using System.Windows;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Basket.Model;
using AccountInfoViewModel = WELVAVEX.Client.Basket.Model.AccountInfoViewModel;
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// 买卖篮子ViewModel类
    /// </summary>
    public class TradeOfBasketCommandViewModel : LDViewModelBase, IQuotaCallBack
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TradeOfBasketCommandViewModel()
        {
            //模型参数设置窗体实例
            modelParamDlg = new TradeOfBasketCommandParamDlgViewModel();
            //初始化显示对应的初始值
            BuyPrice = 0;
            // These setters run AccountingPrice before the price types are set; that is harmless
            // only because OrderPreviewInfos is still empty here, so the loop body never reads
            // BuyPriceType or SellPriceType.
            SellPrice = 0;

            //订阅篮子指令汇总选中项改变事件
            EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandOrderSumViewModelArgs>>().Subscribe(SetTradeOfBasketCommandOrderSumViewModel);

            //快速输入数量
            QtyCalcCommand = new DelegateCommand(QtyCalc);
            //风险试算
            RiskCalcCommand = new DelegateCommand(DoRiskCalc);
            //下达
            OKCommand = new DelegateCommand(DoOK);
            //设置
            SetParamCommand = new DelegateCommand(DoSetParam);

            // The five quantity buttons must exist before Init, because BaseDateInit writes their
            // values, captions and types directly.
            QuantityButtonInfo_All = new QuantityButton(this);

            QuantityButtonInfo_1 = new QuantityButton(this);

            QuantityButtonInfo_2 = new QuantityButton(this);

            QuantityButtonInfo_3 = new QuantityButton(this);

            QuantityButtonInfo_4 = new QuantityButton(this);

            // Init loads the price types, button setup and quantity policy from the parameter
            // model, then fills the account list.
            Init();
        }
        private List<OrderQtyTypeInfo> orderQtyTypelist = new List<OrderQtyTypeInfo>();//下单数量类型


        /// <summary>
        /// Starts as an empty instance rather than null, so DoOK, DoOrders and SetRemaining_qty can
        /// read its fields before the first selection event arrives.
        /// </summary>
        private StockCommandSumInfo SelectedStockCommandSumInfo = new StockCommandSumInfo();
        /// <summary>
        /// 组合订单数据更新
        /// </summary>
        /// <param name="args"></param>
        private void SetTradeOfBasketCommandOrderSumViewModel(WELVAVEX.Client.Basket.EventArgs.TradeOfBasketCommandOrderSumViewModelArgs args)
        {
            // Replaces the current basket and rebuilds everything that depends on it: account,
            // remaining quantity, preview rows and quote subscriptions.
            SelectedStockCommandSumInfo = args.SelectedStockCommandSum;
            SetRemaining_qty();
        }

        /// <summary>
        /// 显示可买卖的数量
        /// </summary>
        private void SetRemaining_qty()
        {
            // Matches on asset account, exchange group and product together; if nothing matches,
            // FirstOrDefault gives null and the AccountInfo setter ignores it, so the previously
            // selected account stays shown.
            AccountInfo = AccountInfos.FirstOrDefault(o => o.AssetAccoNo == SelectedStockCommandSumInfo.AssetAccoNo
                                                        && o.Exch_group_No == SelectedStockCommandSumInfo.Exch_group_No
                                                        && o.Product_No == SelectedStockCommandSumInfo.Product_No
                                                        );
            Remaining_qty = SelectedStockCommandSumInfo.Remaining_qty;
            #region 显示篮子指令详情
            // The summary's operator id and batch number are the key used to fetch its individual
            // command lines from the trading data center.
            int sumOrderid = SelectedStockCommandSumInfo.OperatorID;
            int batch_no = (int)SelectedStockCommandSumInfo.Batch_no;
            List<StockCommandInfoModel> commandInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(sumOrderid, batch_no);
            // Rows are cleared before the publish below, so listeners receiving this view model
            // see an empty preview until the loop refills it.
            OrderPreviewInfos.Clear();

            //将本篮子下单的篮子实体发布给下单指令主界面，好让其设定选中当前正在显示详细的篮子项
            base.EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandViewModel>>().Publish(this);
            // All quote subscriptions held by this view model are dropped first, so quotes for the
            // previously shown basket stop arriving before the new rows subscribe.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            foreach (StockCommandInfoModel info in commandInfos)
            {
                // Each command line becomes one preview row; a line whose stock code is not found
                // in the code map is skipped entirely, so it is neither displayed, priced nor
                // ordered.
                OrdersForPreviewModel orderPreviewInfo = new OrdersForPreviewModel();
                StockCodeInfo stockCodeInfo = DataToNoMap.Instance.GetStockCodeByCode(info.StockCode);
                if (stockCodeInfo != null)
                {
                    orderPreviewInfo.StockCodeNo = info.StockCodeNo;
                    orderPreviewInfo.Exchange_no = info.Exchange_no;
                    orderPreviewInfo.StockCode = info.StockCode;
                    orderPreviewInfo.StockName = info.StockName;
                    // The command direction becomes the row's order direction; elsewhere 1 is
                    // treated as buy and every other value as sell.
                    orderPreviewInfo.order_dir = info.Command_dir;
                    orderPreviewInfo.StockType = stockCodeInfo.StockType;
                    orderPreviewInfo.Command_id = info.Command_id;
                    orderPreviewInfo.Command_qty = info.Command_qty;
                    ////未执行的数量=计划数量-已下达数量-已撤单数量 
                    orderPreviewInfo.NonExecutionAmount = info.Command_qty - info.Order_qty - info.Cancel_qty;
                    // Example of the unexecuted amount: planned 1000, already ordered 300,
                    // cancelled 100 gives 600, which later caps any quick-quantity result for this
                    // row.
                    OrderPreviewInfos.Add(orderPreviewInfo);
                    // Each row gets its own quote subscription; quotes come back through
                    // OnQuotationRecevied and are matched to rows by exchange and stock code.
                    QuotationDataCenter.Instance.SubQuotation(stockCodeInfo.StockCodeNo, orderPreviewInfo.Exchange_no, orderPreviewInfo.StockCode, this);
                }

            }
            #endregion
        }


        /// <summary>
        /// 预览OrdersForPreviewModel类
        /// </summary>
        private ObservableCollection<OrdersForPreviewModel> orderPreviewInfos = new ObservableCollection<OrdersForPreviewModel>();
        /// <summary>
        /// 预览数据集合属性
        /// </summary>
        public ObservableCollection<OrdersForPreviewModel> OrderPreviewInfos
        {
            get { return orderPreviewInfos; }
            set
            {
                SetProperty(ref orderPreviewInfos, value, "OrderPreviewInfos");
            }

        }
        /// <summary>
        /// 预览OrdersForPreviewModel类
        /// </summary>
        private OrdersForPreviewModel orderPreviewInfo = new OrdersForPreviewModel();
        /// <summary>
        /// 篮子选中项属性
        /// </summary>
        public OrdersForPreviewModel OrderPreviewInfo
        {
            // Holds the row the user has selected in the grid; its quotes also feed RealTimeData.
            get { return this.orderPreviewInfo; }
            set
            {
                if (value != orderPreviewInfo)
                {
                    SetProperty(ref orderPreviewInfo, value, "OrderPreviewInfo");
                    // Runs only when the selection actually changes and reads the new row's
                    // fields, so the value must be non-null; the quote subscription is re-pointed
                    // at the newly selected stock.
                    QuotationDataCenter.Instance.ResetSubQuotation(value.StockCodeNo, value.Exchange_no, value.StockCode, this);
                }
            }
        }

        /// <summary>
        /// initial
        /// </summary>
        public void Init()
        {

            BaseDateInit();
            AccountInit();
        }
        /// <summary>
        /// 基础数据初始化
        /// </summary>
        public void BaseDateInit()
        {
            // Each price type setter reprices all current rows through AccountingPrice.
            BuyPriceType = ParamDlgModel.BuyPriceType;
            SellPriceType = ParamDlgModel.SellPriceType;

            //绝对数量与比例
            QuantityButtonInfo_All.Value = 100;
            // The "all" button is fixed at 100 with absolute type 1 and is never passed to
            // SetQuantityButtonIsEnabled, so it stays enabled under every policy; QtyCalc reads
            // its checked state only under the value policy.
            QuantityButtonInfo_All.Content = "全部";
            QuantityButtonInfo_All.ButtonType = 1;
            QuantityButtonInfo_All.IsEnabled = true;
            QuantityButtonInfo_All.IsChecked = false;

            // Reading .Value on these nullable values throws InvalidOperationException if the
            // parameter model leaves any of them null.
            QuantityButtonInfo_1.Value = ParamDlgModel.value_1.Value;
            QuantityButtonInfo_2.Value = ParamDlgModel.value_2.Value;
            QuantityButtonInfo_3.Value = ParamDlgModel.value_3.Value;
            QuantityButtonInfo_4.Value = ParamDlgModel.value_4.Value;

            //第一个按钮组
            if (ParamDlgModel.absolute_amount_1)
            {
                // ButtonType 1 marks an absolute button captioned with the bare number; type 2
                // marks a percentage button captioned with a trailing percent sign, such as "20%".
                QuantityButtonInfo_1.Content = ParamDlgModel.value_1.ToString();
                QuantityButtonInfo_1.ButtonType = 1;
            }
            else
            {
                QuantityButtonInfo_1.Content = $"{ParamDlgModel.value_1}%";
                QuantityButtonInfo_1.ButtonType = 2;
            }


            //第二个按钮组
            if (ParamDlgModel.absolute_amount_2)
            {
                QuantityButtonInfo_2.Content = ParamDlgModel.value_2.ToString();
                QuantityButtonInfo_2.ButtonType = 1;
            }
            else
            {
                QuantityButtonInfo_2.Content = $"{ParamDlgModel.value_2}%";
                QuantityButtonInfo_2.ButtonType = 2;
            }

            //第三个按钮组
            if (ParamDlgModel.absolute_amount_3)
            {
                QuantityButtonInfo_3.Content = ParamDlgModel.value_3.ToString();
                QuantityButtonInfo_3.ButtonType = 1;
            }
            else
            {
                QuantityButtonInfo_3.Content = $"{ParamDlgModel.value_3}%";
                QuantityButtonInfo_3.ButtonType = 2;
            }

            //第四个按钮组
            if (ParamDlgModel.absolute_amount_4)
            {
                QuantityButtonInfo_4.Content = ParamDlgModel.value_4.ToString();
                QuantityButtonInfo_4.ButtonType = 1;
            }
            else
            {
                QuantityButtonInfo_4.Content = $"{ParamDlgModel.value_4}%";
                QuantityButtonInfo_4.ButtonType = 2;
            }

            // Set last on purpose: the policy setter enables or disables buttons from their
            // ButtonType, so the four button types above must already be assigned.
            QuantityBasedPolicyType = ParamDlgModel.QuantityBasedPolicyType;


        }

        private TradeOfBasketCommandParamDlgViewModel modelParamDlg;   // ViewModel类--TradeOfBasketCommandParamDlgViewModel
        /// <summary>
        /// ViewMode属性
        /// </summary>
        public TradeOfBasketCommandParamDlgViewModel ParamDlgModel
        {
            get { return modelParamDlg; }
            set
            {
                SetProperty(ref modelParamDlg, value, "ParamDlgModel");
            }
        }

        #region 账户信息

        /// <summary>
        /// 初始化账户信息
        /// </summary>
        public void AccountInit()
        {
            // The list is rebuilt from the account data center on each call; the selected
            // AccountInfo is not reset here and is only changed by the next basket selection.
            AccountInfos.Clear();

            List<AccountModel> listAccount = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();

            foreach (var item in listAccount)
            {
                AccountInfoViewModel model = new AccountInfoViewModel();
                // Each account model is copied into a separate view model item, so edits to the
                // list do not touch the data center's models.
                model.CopyFromAccountModel(item);
                AccountInfos.Add(model);
            }
        }

        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        /// <summary>
        /// 账户信息集合
        /// </summary>
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set
            {
                SetProperty(ref accountInfos, value, "AccountInfos");
            }
        }

        private AccountInfoViewModel accountInfo;
        /// <summary>
        /// 账户选中项
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                // Null is ignored and an equal reference is skipped, so once an account is
                // selected the property can never go back to null.
                if (value != null && accountInfo != value)
                {
                    SetProperty(ref accountInfo, value, "AccountInfo");
                }
            }
        }

        #endregion

        private double remaining_qty;
        /// <summary>
        /// 剩余数量
        /// </summary>
        public double Remaining_qty
        {
            get { return remaining_qty; }
            set
            {
                // Shows the selected basket's remaining quantity as delivered in the summary; it
                // is not recalculated from the preview rows.
                SetProperty(ref remaining_qty, value, "Remaining_qty");
            }
        }

        #region 买入与卖出

        private ParamNameValue buyPriceType;
        /// <summary>
        /// 买入价类型
        /// </summary>
        public ParamNameValue BuyPriceType
        {
            get { return buyPriceType; }
            set
            {
                SetProperty(ref buyPriceType, value, "BuyPriceType");
                // Changing the price type reprices every row from its stored quote.
                AccountingPrice();
            }
        }

        private ParamNameValue sellPriceType;
        /// <summary>
        /// 卖出价类型
        /// </summary>
        public ParamNameValue SellPriceType
        {
            get { return sellPriceType; }
            set
            {
                SetProperty(ref sellPriceType, value, "SellPriceType");
                AccountingPrice();
            }
        }


        private double? _BuyPrice = 0;
        /// <summary>
        /// 买价
        /// </summary>        
        public double? BuyPrice
        {
            get { return _BuyPrice; }
            set
            {
                // Null is turned into 0 so the casts to double in AccountingPrice and
                // OnQuotationRecevied never fail; the value is an offset added to the quoted
                // price.
                if (value == null)
                    value = 0;

                SetProperty(ref _BuyPrice, value, "BuyPrice");
                // Any edit of the offset reprices all rows immediately.
                AccountingPrice();
            }
        }

        private double? _SellPrice = 0;
        /// <summary>
        /// 卖价
        /// </summary>
        public double? SellPrice
        {
            get { return _SellPrice; }
            set
            {
                // Same null-to-zero rule as BuyPrice; this offset applies to every row whose
                // direction is not 1.
                if (value == null)
                    value = 0;

                SetProperty(ref _SellPrice, value, "SellPrice");
                AccountingPrice();
            }
        }
        #endregion

        #region 绝对数量与比例绑定属性

        /// <summary>
        /// Plain bindable flags and texts for the four quantity button groups; setting them only
        /// raises change notification.
        /// </summary>
        private bool _IsAbsoluteAmountOrRatio_1;

        public bool IsAbsoluteAmountOrRatio_1
        {
            get { return _IsAbsoluteAmountOrRatio_1; }
            set
            {
                SetProperty(ref _IsAbsoluteAmountOrRatio_1, value, "IsAbsoluteAmountOrRatio_1");
            }
        }

        private bool _IsAbsoluteAmountOrRatio_2;

        public bool IsAbsoluteAmountOrRatio_2
        {
            get { return _IsAbsoluteAmountOrRatio_2; }
            set
            {
                SetProperty(ref _IsAbsoluteAmountOrRatio_2, value, "IsAbsoluteAmountOrRatio_2");
            }
        }

        private bool _IsAbsoluteAmountOrRatio_3;

        public bool IsAbsoluteAmountOrRatio_3
        {
            get { return _IsAbsoluteAmountOrRatio_3; }
            set
            {
                SetProperty(ref _IsAbsoluteAmountOrRatio_3, value, "IsAbsoluteAmountOrRatio_3");
            }
        }

        private bool _IsAbsoluteAmountOrRatio_4;

        public bool IsAbsoluteAmountOrRatio_4
        {
            get { return _IsAbsoluteAmountOrRatio_4; }
            set
            {
                SetProperty(ref _IsAbsoluteAmountOrRatio_4, value, "IsAbsoluteAmountOrRatio_4");
            }
        }

        private string _AbsoluteAmountOrRatio_1;

        public string AbsoluteAmountOrRatio_1
        {
            get { return _AbsoluteAmountOrRatio_1; }
            set
            {
                SetProperty(ref _AbsoluteAmountOrRatio_1, value, "AbsoluteAmountOrRatio_1");
            }
        }

        private string _AbsoluteAmountOrRatio_2;

        public string AbsoluteAmountOrRatio_2
        {
            get { return _AbsoluteAmountOrRatio_2; }
            set
            {
                SetProperty(ref _AbsoluteAmountOrRatio_2, value, "AbsoluteAmountOrRatio_2");
            }
        }

        private string _AbsoluteAmountOrRatio_3;

        public string AbsoluteAmountOrRatio_3
        {
            get { return _AbsoluteAmountOrRatio_3; }
            set
            {
                SetProperty(ref _AbsoluteAmountOrRatio_3, value, "AbsoluteAmountOrRatio_3");
            }
        }

        private string _AbsoluteAmountOrRatio_4;

        public string AbsoluteAmountOrRatio_4
        {
            get { return _AbsoluteAmountOrRatio_4; }
            set
            {
                SetProperty(ref _AbsoluteAmountOrRatio_4, value, "AbsoluteAmountOrRatio_4");
            }
        }


        #endregion


        #region 快速输入数量


        private ParamNameValue quantityBasedPolicyType;
        /// <summary>
        /// 数量取值策略
        /// </summary>
        public ParamNameValue QuantityBasedPolicyType
        {
            get { return quantityBasedPolicyType; }
            set
            {
                // Only a changed policy triggers the button refresh; the new value must be
                // non-null because its ParamValue is read.
                if (quantityBasedPolicyType != value)
                {
                    SetProperty(ref quantityBasedPolicyType, value, "QuantityBasedPolicyType");
                    // Under policy "1" only absolute buttons stay enabled, under any other policy
                    // only percentage buttons do, matching whether Volume holds an amount or a
                    // percentage.
                    SetQuantityButtonIsEnabled(QuantityButtonInfo_1, value.ParamValue);
                    SetQuantityButtonIsEnabled(QuantityButtonInfo_2, value.ParamValue);
                    SetQuantityButtonIsEnabled(QuantityButtonInfo_3, value.ParamValue);
                    SetQuantityButtonIsEnabled(QuantityButtonInfo_4, value.ParamValue);

                    // All check marks are cleared so a button chosen under the old policy does not
                    // carry over into QtyCalc under the new one.
                    QuantityButtonInfo_All.IsChecked = false;
                    QuantityButtonInfo_1.IsChecked = false;
                    QuantityButtonInfo_2.IsChecked = false;
                    QuantityButtonInfo_3.IsChecked = false;
                    QuantityButtonInfo_4.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 设置数量按钮是否可用
        /// </summary>
        /// <param name="qb"></param>
        /// <param name="ParamValue"></param>
        private void SetQuantityButtonIsEnabled(QuantityButton qb, string ParamValue)
        {
            // Truth table: policy "1" with type 1 enables, policy "1" with type 2 disables; any
            // other policy inverts both cases.
            if (ParamValue == "1")
            {
                if (qb.ButtonType == 1)
                {
                    qb.IsEnabled = true;
                }
                else
                {
                    qb.IsEnabled = false;
                }
            }
            else
            {
                if (qb.ButtonType == 1)
                {
                    qb.IsEnabled = false;
                }
                else
                {
                    qb.IsEnabled = true;
                }
            }
        }





        /// <summary>
        /// 全部
        /// </summary>
        private QuantityButton quantityButtonInfo_All;

        public QuantityButton QuantityButtonInfo_All
        {
            get { return quantityButtonInfo_All; }
            set
            {
                SetProperty(ref quantityButtonInfo_All, value, "QuantityButtonInfo_All");
            }
        }


        /// <summary>
        /// 按钮1
        /// </summary>
        private QuantityButton quantityButtonInfo_1;

        public QuantityButton QuantityButtonInfo_1
        {
            get { return quantityButtonInfo_1; }
            set
            {
                SetProperty(ref quantityButtonInfo_1, value, "QuantityButtonInfo_1");
            }
        }
        /// <summary>
        /// 按钮2
        /// </summary>
        private QuantityButton quantityButtonInfo_2;

        public QuantityButton QuantityButtonInfo_2
        {
            get { return quantityButtonInfo_2; }
            set
            {
                SetProperty(ref quantityButtonInfo_2, value, "QuantityButtonInfo_2");
            }
        }
        /// <summary>
        /// 按钮3
        /// </summary>
        private QuantityButton quantityButtonInfo_3;

        public QuantityButton QuantityButtonInfo_3
        {
            get { return quantityButtonInfo_3; }
            set
            {
                SetProperty(ref quantityButtonInfo_3, value, "QuantityButtonInfo_3");
            }
        }
        /// <summary>
        /// 按钮4
        /// </summary>
        private QuantityButton quantityButtonInfo_4;

        public QuantityButton QuantityButtonInfo_4
        {
            get { return quantityButtonInfo_4; }
            set
            {
                SetProperty(ref quantityButtonInfo_4, value, "QuantityButtonInfo_4");
            }
        }


        /// <summary>
        /// 选中按钮
        /// </summary>
        private QuantityButton selectedQuantityButtonInfo;

        public QuantityButton SelectedQuantityButtonInfo
        {
            get { return selectedQuantityButtonInfo; }
            set
            {
                SetProperty(ref selectedQuantityButtonInfo, value, "SelectedQuantityButtonInfo");
            }
        }


        private ICommand qtyCalcCommand;
        /// <summary>
        /// 快速输入数量操作
        /// </summary>
        public ICommand QtyCalcCommand
        {
            get { return qtyCalcCommand; }
            set
            {
                SetProperty(ref qtyCalcCommand, value, "QtyCalcCommand");
            }
        }
        /// <summary>
        /// 快速输入数量操作
        /// </summary>
        public void QtyCalc()
        {
            //按未执行数量计算的价值
            double actvalue;
            //输入的价值
            double estvalue;
            // Value policy: Volume is a money amount to spend, compared against the total value of
            // all unexecuted quantity at current row prices.
            if (QuantityBasedPolicyType.ParamValue == "1")                //按价值分配
            {
                // Example: rows with 600 unexecuted at 10 and 400 at 5 give an actual value of
                // 6000 + 2000 = 8000.
                actvalue = OrderPreviewInfos.Sum(o => o.NonExecutionAmount * o.price).Value;
                estvalue = (double)Volume.Value;
                // With "all" checked every row takes its full unexecuted amount and Volume is
                // overwritten with the resulting total value, so the typed amount is discarded.
                if (QuantityButtonInfo_All.IsChecked)
                {
                    Volume = 0;
                    foreach (OrdersForPreviewModel order in OrderPreviewInfos)
                    {

                        order.order_qty = order.NonExecutionAmount;
                        // Example: 600 at 10.5 and 200 at 20 accumulate Volume to 6300 + 4000 =
                        // 10300; each += raises a property change.
                        Volume += (order.order_qty * order.price);

                    }
                }
                else
                {
                    // If the requested value covers everything, including when both are zero, each
                    // row simply takes its full unexecuted amount and no ratio is computed, which
                    // also avoids dividing by a zero total.
                    if (estvalue >= actvalue)
                    {
                        foreach (OrdersForPreviewModel order in OrderPreviewInfos)
                        {
                            order.order_qty = order.NonExecutionAmount;
                        }

                    }
                    else if (estvalue < actvalue)
                    {
                        // Example: requesting 4000 against 8000 gives k = 0.5; a row with 600
                        // unexecuted becomes round(6 × 0.5) × 100 = 300 and one with 400 becomes
                        // 200.
                        double k = estvalue / actvalue;
                        foreach (OrdersForPreviewModel order in OrderPreviewInfos)
                        {
                            // Math.Round rounds halves to the even neighbour, so 2.5 lots become 2
                            // lots (200), not 3; the result is always a multiple of 100 before the
                            // cap.
                            order.order_qty = (Math.Round((order.NonExecutionAmount / 100 * k))) * 100;
                            if (order.order_qty > order.NonExecutionAmount)
                            {
                                order.order_qty = order.NonExecutionAmount;
                            }
                        }
                    }
                }
            }
            else if (QuantityBasedPolicyType.ParamValue == "2")  //按计划数量比例
            {
                foreach (OrdersForPreviewModel order in OrderPreviewInfos)
                {
                    // Planned-quantity policy: Volume is a percentage of the planned quantity;
                    // example: planned 1000 at 30 gives round(10 × 0.3) × 100 = 300.
                    order.order_qty = (Math.Round(order.Command_qty / 100 * ((double)Volume.Value / 100))) * 100;

                    // Rounding up to the next lot or a percentage above 100 can exceed what is
                    // left, so the result is capped at the unexecuted amount.
                    if (order.order_qty > order.NonExecutionAmount)
                    {
                        order.order_qty = order.NonExecutionAmount;
                    }
                }
            }
            else if (QuantityBasedPolicyType.ParamValue == "3")    //按未下达数量比例
            {
                foreach (OrdersForPreviewModel order in OrderPreviewInfos)
                {
                    // Unexecuted-quantity policy: the same percentage is applied to the unexecuted
                    // amount instead; example: 600 at 50 gives round(6 × 0.5) × 100 = 300.
                    order.order_qty = (Math.Round(order.NonExecutionAmount / 100 * ((double)Volume.Value / 100))) * 100;

                    if (order.order_qty > order.NonExecutionAmount)
                    {
                        order.order_qty = order.NonExecutionAmount;
                    }
                }
            }
        }

        /// <summary>
        /// 实时行情推送接口，当行情推送过程中缺少价格时，自动根据行情参数进行赋值
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Only the first row with this exchange and code is priced; a second row for the same
            // stock would not be matched here.
            OrdersForPreviewModel p1 = OrderPreviewInfos.FirstOrDefault(p => p.Exchange_no == obj.ExchangeNo && p.StockCode == obj.Code);
            if (p1 != null)
            {

                // A row is priced only while its price is still effectively zero, so later quotes
                // do not move an already priced row; repricing after that happens only through
                // AccountingPrice.
                if ((double)p1.price < 0.00001)
                {
                    string ms_PriceType;
                    double ms_PriceTypeValue;
                    // Direction 1 takes the buy price type and buy offset; any other direction
                    // uses the sell ones.
                    if (p1.order_dir == 1)
                    {
                        ms_PriceType = BuyPriceType.ParamValue;
                        ms_PriceTypeValue = (double)BuyPrice;
                    }
                    else
                    {
                        ms_PriceType = SellPriceType.ParamValue;
                        ms_PriceTypeValue = (double)SellPrice;
                    }

                    // int.Parse throws if the price type value is not numeric; the switch below
                    // then assigns value in every branch, including default.
                    double value = ContractCodeCenter.GetQuotationPrice(true, int.Parse(ms_PriceType), 0, obj.stockData) + ms_PriceTypeValue;

                    // Each case divides the raw quote field by PriceUnit and adds the offset;
                    // example: a raw last price of 105000 with a PriceUnit of 10000 and an offset
                    // of 0.01 gives 10.51.
                    switch (ms_PriceType)
                    {
                        case "0":  //最新价 	
                            value = (double)obj.stockData.NewPrice / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "1": //均价 
                            value = (double)obj.stockData.AvgPrice / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "11": //委买价 1
                            value = (double)obj.stockData.BuyPrice1 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "12": //委买价 2
                            value = (double)obj.stockData.BuyPrice2 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "13": //委买价 3
                            value = (double)obj.stockData.BuyPrice3 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "14": //委买价 4
                            value = (double)obj.stockData.BuyPrice4 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "15": //委买价 5
                            value = (double)obj.stockData.BuyPrice5 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "21": //委卖价 1
                            value = (double)obj.stockData.SellPrice1 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "22": //委卖价 2
                            value = (double)obj.stockData.SellPrice2 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "23": //委卖价 3
                            value = (double)obj.stockData.SellPrice3 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "24": //委卖价 4
                            value = (double)obj.stockData.SellPrice4 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        case "25": //委卖价 5
                            value = (double)obj.stockData.SellPrice5 / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                        // Any price type code not listed falls back to the last price.
                        default:
                            value = (double)obj.stockData.NewPrice / (double)obj.stockData.PriceUnit + ms_PriceTypeValue;
                            break;
                    }
                    // The quote is kept on the row so AccountingPrice can reprice it later without
                    // waiting for a new push.
                    p1.QuotationDataInfo = obj;
                    p1.price = value;
                }
            }
            // Independently of the pricing above, a quote for the currently selected row refreshes
            // the real-time display.
            if (obj.ExchangeNo == OrderPreviewInfo.Exchange_no && obj.Code == OrderPreviewInfo.StockCode)
            {
                RealTimeData = new StockRealTime(OrderPreviewInfo.StockCodeNo, OrderPreviewInfo.StockName, obj.stockData);
            }
        }

        /// <summary>
        /// 买卖价类型变更后处理
        /// </summary>
        private void AccountingPrice()
        {
            // Recomputes every row's price from its stored quote using the current type and offset
            // for its direction.
            foreach (OrdersForPreviewModel order in OrderPreviewInfos)
            {
                string ms_PriceType;
                double ms_PriceTypeValue;
                if (order.order_dir == 1)
                {
                    ms_PriceType = BuyPriceType.ParamValue;
                    ms_PriceTypeValue = (double)BuyPrice;
                }
                else
                {
                    ms_PriceType = SellPriceType.ParamValue;
                    ms_PriceTypeValue = (double)SellPrice;
                }

                double value = 0d;
                // Rows whose stored quote has a zero PriceUnit are skipped and keep their current
                // price, which avoids dividing by that unit inside GetQuotationPrice.
                if (order.QuotationDataInfo.stockData.PriceUnit != 0)
                {
                    value = ContractCodeCenter.GetQuotationPrice(true, int.Parse(ms_PriceType), 0, order.QuotationDataInfo.stockData) + ms_PriceTypeValue;
                    order.price = value;
                }
            }
        }

        #endregion

        private ICommand okCommand;

        /// <summary>
        /// 下达操作
        /// </summary>
        public ICommand OKCommand
        {
            get { return okCommand; }
            set
            {
                SetProperty(ref okCommand, value, "OKCommand");
            }
        }
        /// <summary>
        /// 下达操作
        /// </summary>
        public void DoOK()
        {
            // Nothing is sent unless the total order quantity across all rows is positive.
            if (OrderPreviewInfos.Sum(o => o.order_qty) <= 0)
            {
                Alert("没有要下达的指令!");
                return;
            }
            // The confirmation dialog is shown unless the "after_confirm" setting is configured to
            // something other than 1; 1 is also the default when the setting is missing.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.StockTradeWindow, "after_confirm", 1) == 1)
            {
                //交易前弹出确认提示框
                TradeOfBasketCommandAffirmDlgViewModel ds = new TradeOfBasketCommandAffirmDlgViewModel();
                ds.SelectedItems.Clear();
                ds.SucceedAmount = 0;
                ds.FailureAmount = 0;
                foreach (OrdersForPreviewModel item in OrderPreviewInfos)
                {
                    if (item.order_qty > 0)
                    {
                        // Every row with a positive quantity is marked as passed and counted as a
                        // success; FailureAmount stays 0.
                        item.RiskStatus = "通过";
                        ds.SelectedItems.Add(item);
                        ds.SucceedAmount++;
                    }
                }
                //显示篮子确认界面 begin
                ds.OrderInfos.Clear();
                // A single summary line for the dialog copies the basket's identity fields and
                // totals quantity and order value over the selected rows.
                StockCommandSumInfo currSumOrder = new StockCommandSumInfo();
                currSumOrder.Asset_acco_name = SelectedStockCommandSumInfo.Asset_acco_name;
                currSumOrder.Asset_type = SelectedStockCommandSumInfo.Asset_type;
                currSumOrder.AssetAccoNo = SelectedStockCommandSumInfo.AssetAccoNo;
                currSumOrder.BasketId = SelectedStockCommandSumInfo.BasketId;
                currSumOrder.BasketName = SelectedStockCommandSumInfo.BasketName;
                currSumOrder.Batch_no = SelectedStockCommandSumInfo.Batch_no;
                currSumOrder.Order_qty = (long)ds.SelectedItems.Sum(o => o.order_qty);
                currSumOrder.Command_amt = ds.SelectedItems.Sum(o => o.order_value);
                currSumOrder.Exch_group_name = SelectedStockCommandSumInfo.Exch_group_name;
                currSumOrder.Product_Name = SelectedStockCommandSumInfo.Product_Name;
                ds.OrderInfos.Add(currSumOrder);
                //显示篮子确认界面 end
                if (ShowDialog<View.TradeOfBasketCommandAffirmDlgView>(ds) == true)
                {
                    // Orders are sent only when the dialog returns true; cancelling or closing it
                    // sends nothing.
                    DoOrders();
                }
            }
            else
            {
                DoOrders();
            }

        }

        /// <summary>
        /// 交易过程
        /// </summary>
        private void DoOrders()
        {
            // Builds one batch request from the current operator's common DTO; the menu number is
            // looked up from the request's function code.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_15DTO reqFunctdsecuL_4_15DTO = new ReqFunctdsecuL_4_15DTO(op.CommonDTO);
            reqFunctdsecuL_4_15DTO.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunctdsecuL_4_15DTO.CommonDTO.function_code);

            StringBuilder sb_exch_no_str = new StringBuilder("");
            StringBuilder sb_stock_code_str = new StringBuilder("");
            StringBuilder sb_comm_id_str = new StringBuilder("");
            StringBuilder sb_order_dir_str = new StringBuilder("");
            StringBuilder sb_order_qty_str = new StringBuilder("");
            StringBuilder sb_order_price_str = new StringBuilder("");
            StringBuilder sb_price_type_str = new StringBuilder("");

            // Each field gets its own string with one value and a trailing semicolon per row, so
            // position n in every string refers to the same row; example for two rows: quantities
            // "200;300;" and directions "1;2;".
            string fmt = "{0};";

            // DoOrders re-reads the preview rows itself; only rows with a positive quantity are
            // included.
            foreach (OrdersForPreviewModel order in OrderPreviewInfos.Where(o => o.order_qty > 0))
            {
                sb_exch_no_str.AppendFormat(fmt, order.Exchange_no);
                sb_stock_code_str.AppendFormat(fmt, order.StockCode);
                sb_comm_id_str.AppendFormat(fmt, order.Command_id);
                sb_order_dir_str.AppendFormat(fmt, order.order_dir);
                sb_order_qty_str.AppendFormat(fmt, order.order_qty);
                sb_order_price_str.AppendFormat(fmt, order.price);
                // The price type sent is 1 for every row, whatever price type was used to compute
                // the price.
                sb_price_type_str.AppendFormat(fmt, 1);
            }

            // Operator, exchange group and asset account come from the selected basket summary,
            // not from the AccountInfo selection.
            reqFunctdsecuL_4_15DTO.comm_opor = SelectedStockCommandSumInfo.Command_operator;
            reqFunctdsecuL_4_15DTO.exch_group_no = SelectedStockCommandSumInfo.Exch_group_No;
            reqFunctdsecuL_4_15DTO.asset_acco_no = SelectedStockCommandSumInfo.AssetAccoNo;
            reqFunctdsecuL_4_15DTO.exch_no_str = sb_exch_no_str.ToString();
            reqFunctdsecuL_4_15DTO.stock_code_str = sb_stock_code_str.ToString();
            reqFunctdsecuL_4_15DTO.external_no = 0;
            reqFunctdsecuL_4_15DTO.comm_id_str = sb_comm_id_str.ToString();
            // The order batch number is fetched from a fresh operator lookup at send time.
            reqFunctdsecuL_4_15DTO.order_batch_no = OperatorManager.Instance.GetOperatorInfo().GetOrderBatchNo();
            reqFunctdsecuL_4_15DTO.order_dir_str = sb_order_dir_str.ToString();
            reqFunctdsecuL_4_15DTO.order_qty_str = sb_order_qty_str.ToString();
            reqFunctdsecuL_4_15DTO.order_price_str = sb_order_price_str.ToString();
            reqFunctdsecuL_4_15DTO.price_type_str = sb_price_type_str.ToString();
            reqFunctdsecuL_4_15DTO.order_oper_way = "20";

            string msg = "";

            // AsyncSend reports immediate failure through its return value and msg, which is
            // logged; otherwise the result arrives later in Instance_OnReceviedCallBack.
            if (!op.TradeLogic.AsyncSend(reqFunctdsecuL_4_15DTO, out msg, Instance_OnReceviedCallBack, 5000))
            {
                MessageLogCenter.Instance.AddErrorMessage(msg, 0, 0);
            }
        }
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request first, so a further callback event on
            // the same request does not run it again.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                // The success alert is queued on the UI dispatcher because this callback is not
                // required to run on the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("下单成功！");
                }));
                //下单后清零
                if (ConfigCenter.Instance.GetConfigInt(ConfigType.StockTradeWindow, "after_clear", 1) == 1)
                {
                    // With the "after_clear" setting at 1 (the default), Volume is zeroed and
                    // QtyCalc rerun; under the value policy with a positive total this gives k = 0
                    // and every row drops to 0, while the percentage policies also give 0.
                    Volume = 0;
                    QtyCalc();
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0);
            }
        }


        private ICommand riskCalcCommand;
        /// <summary>
        /// 风险试算操作
        /// </summary>
        public ICommand RiskCalcCommand
        {
            get { return riskCalcCommand; }
            set
            {
                SetProperty(ref riskCalcCommand, value, "RiskCalcCommand");
            }
        }

        /// <summary>
        /// 风审试算操作
        /// </summary>
        private void DoRiskCalc()
        {
            // Shows only an alert; no rows or quantities are changed.
            Alert("风险试算");
        }

        private ICommand setParamCommand;
        /// <summary>
        /// 参数设置操作
        /// </summary>
        public ICommand SetParamCommand
        {
            get { return setParamCommand; }
            set
            {
                SetProperty(ref setParamCommand, value, "SetParamCommand");
            }
        }
        /// <summary>
        /// 参数设置操作
        /// </summary>
        private void DoSetParam()
        {
            // The dialog works on its own parameter instance; after OK a separate new instance is
            // assigned, and BaseDateInit reapplies its price types, button setup and quantity
            // policy.
            TradeOfBasketCommandParamDlgViewModel ds = new TradeOfBasketCommandParamDlgViewModel();
            if (ShowDialog<View.TradeOfBasketCommandParamDlgView>(ds) == true)
            {
                ParamDlgModel = new TradeOfBasketCommandParamDlgViewModel();
                BaseDateInit();
            }
        }


        private StockRealTime _realTimeData;
        /// <summary>
        /// 实时行情数据
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                // Built from the selected row's code and name plus the latest quote for that
                // stock.
                SetProperty(ref _realTimeData, value, "RealTimeData");

            }
        }

        private double? volume = 0;
        /// <summary>
        /// 输入的数量或比例
        /// </summary>
        public double? Volume
        {
            get { return volume; }
            set
            {
                // Null becomes 0 so QtyCalc can read Volume.Value without a null check; under the
                // value policy it is an amount, under the two ratio policies a percentage.
                if (value == null)
                    value = 0;

                SetProperty(ref volume, value, "Volume");
            }
        }


        /// <summary>
        /// 断开行情订阅
        /// </summary>        
        public override void UnInit()
        {
            // Drops every quote subscription of this view model and the basket selection
            // subscription before the base cleanup, so no further quotes or selection events reach
            // this instance.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandOrderSumViewModelArgs>>().Unsubscribe(SetTradeOfBasketCommandOrderSumViewModel);
            base.UnInit();
        }
    }
}
