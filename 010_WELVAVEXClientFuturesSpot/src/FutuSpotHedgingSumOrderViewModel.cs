/*
 * Maintains a grid-bound list of combined futures-and-spot hedging order summaries, one row per
 * batch number, and runs cancel, re-order and cancel-and-replace actions on the selected rows.
 * UpdateFutuSumOrderInfo and UpdateSpotSumOrderInfo merge the data centres' futures and stock
 * summaries into these rows, creating a row only for a summary that passes its filter.
 * UpdateHedgingBasketInfo adds basket figures to rows that already exist. Each merge recomputes
 * the combined state with GetOrderStatus and may drop the row through NeedRemove, whose two flags
 * are loaded from and saved to a server-side setup template. SetRadGridView must run before the
 * column and export commands.
 */
using WELVAVEX.Client.Commom;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.FuturesSpot;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// The constructor subscribes to data centre and event aggregator events, and only UnInit
    /// removes those subscriptions. The host must therefore call UnInit when the window closes.
    /// Until then the events keep a reference to this instance and keep calling its handlers.
    /// </summary>
    public class FutuSpotHedgingSumOrderViewModel : ClientPlugin.LDWindowViewModel
    {
        #region 属性
        /// <summary>
        /// Backing list for the grid. Every added row replaces it with a new sorted collection, so
        /// any reference held to an older instance stops seeing later inserts. Read it through the
        /// FutuSpotSumOrderList property.
        /// </summary>
        private ObservableCollection<FutuSpotOrderSumModel> _FutuSpotSumOrderList = new ObservableCollection<FutuSpotOrderSumModel>();
        /// <summary>
        /// Holds the rows selected in the grid. The cancel, re-order and cancel-and-replace
        /// commands and SelectionChanged all read it. An empty collection makes each of the three
        /// commands stop with a prompt.
        /// </summary>
        private ObservableCollection<FutuSpotOrderSumModel> _SelectedFutuSpotSumOrders = new ObservableCollection<FutuSpotOrderSumModel>();

        public ObservableCollection<FutuSpotOrderSumModel> FutuSpotSumOrderList
        {
            get
            {
                return _FutuSpotSumOrderList;
            }

            // SetProperty raises change notification. That is what lets the grid pick up the
            // freshly sorted collection assigned after each insert.
            set
            {
                SetProperty(ref _FutuSpotSumOrderList, value);
            }
        }

        /// <summary>
        /// Bound to the grid's selection. The command handlers iterate it as it stands at the
        /// moment they run.
        /// </summary>
        public ObservableCollection<FutuSpotOrderSumModel> SelectedFutuSpotSumOrders
        {
            get
            {
                return _SelectedFutuSpotSumOrders;
            }

            set
            {
                SetProperty(ref _SelectedFutuSpotSumOrders, value);
            }
        }

        /// <summary>
        /// When false, NeedRemove drops rows whose combined state is "3", both when they first
        /// arrive and on later updates. The value is restored from the setup template in the
        /// constructor and written back by SaveSetConfig.
        /// </summary>
        private bool _IsTradDoneCheck;

        public bool IsTradDoneCheck
        {
            get { return _IsTradDoneCheck; }
            set { SetProperty(ref _IsTradDoneCheck, value); }
        }

        /// <summary>
        /// When false, NeedRemove drops rows whose combined state is "5", the same way the traded
        /// flag works for "3". It is persisted through the same setup template.
        /// </summary>
        private bool _IsTradCancelCheck;

        public bool IsTradCancelCheck
        {
            get { return _IsTradCancelCheck; }
            set { SetProperty(ref _IsTradCancelCheck, value); }
        }
        #endregion 属性

        #region 变量
        /// <summary>
        /// Setup template that carries the persisted checkbox flags. The constructor replaces it
        /// with the copy loaded for configtype, and SaveSetConfig writes it back under the same
        /// config type.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.FutuSpotHedgingSumOrderSetup;
        /// <summary>
        /// Chooses which quote level DoModify uses to price spot legs. It starts at last price and
        /// changes only when ChangeSpotPriceType handles the price-type event.
        /// </summary>
        private int SpotPriceType = (int)PriceType.LastPrice;//最新价
        /// <summary>
        /// Percentage applied to the spot price in DoModify as price * (100 + deviation) / 100. It
        /// is 0 until the price-type event sets it, and 0 leaves the price unchanged.
        /// </summary>
        private double SpotPriceDeviation;
        #endregion 变量

        public FutuSpotHedgingSumOrderViewModel()
        {
            // The flags must be read from the template before GetAllSumOrderList runs, because
            // NeedRemove consults them while the initial rows are built.
            st = SetupTemplateHelper.LoadFromServer(configtype);

            IsTradDoneCheck = st.IsTraded;
            IsTradCancelCheck = st.IsCancel;


            // Fills the list from the data centres' cached summaries. The subscriptions that
            // follow then merge later summary and basket events into the same rows.
            GetAllSumOrderList();

            //期货汇总注册
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoRecevied += Instance_OnFutuOrderSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoUpdate += Instance_OnFutuOrderSumInfoUpdate;

            //现货汇总注册
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockSumOrderInfoModelUpdate += Instance_OnSpotOrderSumInfoRecevied;

            //订单对冲篮子注册
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnHedgingBasketInfoUpdate += Instance_OnHedgingBasketInfoUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnHedgingBasketInfoRecevied += Instance_OnHedgingBasketInfoRecevied;

            //现货点击盘口发过来的价格异动通知
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectedOrderDetailSpotPriceTypeEventArg>>().Subscribe(ChangeSpotPriceType);

            // A stop-work event saves the checkbox flags through ForceToSave. This is in addition
            // to the save done in UnInit.
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// 获取所有的订单汇总对象
        /// </summary>
        private void GetAllSumOrderList()
        {
            // Clearing first makes a re-query rebuild every row from scratch. A row hidden earlier
            // by NeedRemove comes back if the checkbox flags now allow it.
            FutuSpotSumOrderList.Clear();
            List<FutuOrderSumInfoModel> futuOrdersum = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuOrderSumInfo();
            foreach (FutuOrderSumInfoModel item in futuOrdersum)
            {
                UpdateFutuSumOrderInfo(item);
            }

            // Stock summaries go through the same merge path. A batch that already has a row in
            // the list updates that row's spot columns instead of adding another.
            List<StockOrderSumInfoModel> spotOrdersum = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderSumInfo();
            foreach (StockOrderSumInfoModel item in spotOrdersum)
            {
                UpdateSpotSumOrderInfo(item);
            }
        }


        /// <summary>
        /// Saves the flags first, then detaches each of the seven handlers attached in the
        /// constructor so the data centres and event aggregator stop calling into this instance.
        /// Any handler added to the constructor needs a matching removal here.
        /// </summary>
        public override void UnInit()
        {
            //退出记忆参数
            SaveSetConfig();
            //期货汇总注册
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoRecevied -= Instance_OnFutuOrderSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoUpdate -= Instance_OnFutuOrderSumInfoUpdate;

            //现货汇总注册
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockSumOrderInfoModelUpdate -= Instance_OnSpotOrderSumInfoRecevied;

            //订单对冲篮子注册
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnHedgingBasketInfoUpdate -= Instance_OnHedgingBasketInfoUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnHedgingBasketInfoRecevied -= Instance_OnHedgingBasketInfoRecevied;


            //现货点击盘口发过来的价格异动通知
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectedOrderDetailSpotPriceTypeEventArg>>().Unsubscribe(ChangeSpotPriceType);
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }

        /// <summary>
        /// 现货价格类型及偏离度改变
        /// </summary>
        /// <param name="arg"></param>
        public void ChangeSpotPriceType(SelectedOrderDetailSpotPriceTypeEventArg arg)
        {
            // The values are only stored here. They take effect the next time DoModify prices spot
            // orders; entries already handed to a dialog are not repriced.
            SpotPriceType = arg.SpotPriceType;
            SpotPriceDeviation = arg.SpotPriceDeviation;
        }

        /// <summary>
        /// 保存记忆
        /// </summary>
        public void SaveSetConfig()
        {
            // Copies the live checkbox values into the template before sending it. This makes the
            // saved template match the current UI state.
            st.IsTraded = IsTradDoneCheck;
            st.IsCancel = IsTradCancelCheck;

            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// 强制保存记忆参数
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        #region 处理对应汇总订单信息接收以及改变
        /// <summary>
        /// Batch handler for futures summaries. Each item is merged on its own, so one list may add
        /// some rows and update others.
        /// </summary>
        private void Instance_OnFutuOrderSumInfoRecevied(List<FutuOrderSumInfoModel> obj)
        {
            foreach (FutuOrderSumInfoModel item in obj)
            {
                UpdateFutuSumOrderInfo(item);
            }
        }

        private void Instance_OnFutuOrderSumInfoUpdate(FutuOrderSumInfoModel obj)
        {
            UpdateFutuSumOrderInfo(obj);
        }

        /// <summary>
        /// Merges one futures summary into the row with the same batch number. When no such row
        /// exists and the summary passes FilterFutuOrderInfo, it builds a new row instead. Any
        /// exception inside is logged with its message and swallowed, so one bad summary leaves the
        /// list as it was at that point without stopping later updates.
        /// </summary>
        private void UpdateFutuSumOrderInfo(FutuOrderSumInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                try
                {
                    // Rows are matched by OrderBatchNo. If two rows ever shared a batch number,
                    // only the first would be updated.
                    FutuSpotOrderSumModel orderSumInfo = FutuSpotSumOrderList.FirstOrDefault(p => p.OrderBatchNo == obj.order_batch_no);
                    if (orderSumInfo != null)
                    {
                        // Updates to an existing row run through Dispatcher.Invoke, because they
                        // change bound properties and may remove the row from the bound
                        // collection.
                        Dispatcher.Invoke(() =>
                        {
                            orderSumInfo.ContractCode = obj.contrc_code;
                            orderSumInfo.ContractNum = obj.order_qty;
                            orderSumInfo.FutuCancelQty = obj.wtdraw_qty;
                            orderSumInfo.FutuStrikeQty = obj.strike_qty;
                            orderSumInfo.FutuWasteQty = obj.waste_qty;
                            orderSumInfo.FutuDealMarketValue = obj.strike_amt;
                            // Fill ratio of the futures leg against the basket's planned futures
                            // quantity FutuQty. A zero FutuQty, for example before any basket has
                            // been matched, gives 0 instead of a division by zero. SpotDealRatio
                            // is not touched here, because only futures figures changed.
                            orderSumInfo.FutuDealRatio = orderSumInfo.FutuQty == 0 ? 0 : obj.strike_qty / orderSumInfo.FutuQty;
                            orderSumInfo.FutuAccount = obj.asset_acco_no;
                            orderSumInfo.FutuProduct = obj.pd_no;
                            orderSumInfo.FutuExchangeGroup = obj.exch_group_no;
                            orderSumInfo.FutuProductName = obj.Product_Name;
                            orderSumInfo.FutuExchangeGroupName = obj.Exch_group_name;
                            orderSumInfo.FutuAccountName = obj.Asset_account_name;
                            orderSumInfo.FutuDirection = obj.order_dir;
                            orderSumInfo.OpenClose = obj.contrc_dir;
                            orderSumInfo.HedgeType = obj.hedge_type;
                            // The combined columns add this futures summary to the spot figures
                            // already stored on the row, so they stay right whichever side arrived
                            // last. For example, 10 contracts ordered plus 500 spot shares gives
                            // OrderNum 510. UpdateSpotSumOrderInfo does the mirror sum.
                            orderSumInfo.OrderNum = obj.order_qty + orderSumInfo.SpotOrderQty;
                            orderSumInfo.DealVolume = obj.strike_qty + orderSumInfo.SpotStrikeQty;
                            orderSumInfo.Cancel_qty = obj.wtdraw_qty + orderSumInfo.SpotCancelQty;

                            // State is worked out on the combined totals of both legs. The
                            // arguments go in the order total, waste, cancel, strike that
                            // GetOrderStatus expects.
                            orderSumInfo.OrderState = GetOrderStatus(orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty, orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty,
                                       orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty, orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty);

                            // Removal also happens on updates, so a row that reaches state "3" or
                            // "5" while its checkbox is off leaves the grid. The return only exits
                            // this lambda, which skips calcPanKou for the removed row.
                            if (NeedRemove(orderSumInfo.OrderState))
                            {
                                FutuSpotSumOrderList.Remove(orderSumInfo);
                                return;
                            }

                            orderSumInfo.calcPanKou();
                        }, "UpdateFutuSumOrderInfo");
                    }
                    else
                    {
                        // A new row is created only for a summary that passes the operation-way
                        // and operator filters. A rejected summary is simply not shown.
                        if (FilterFutuOrderInfo(obj))
                        {
                            // The spot leg of a new row is the first stock summary with the same
                            // batch number and Oper_kind "36". When none is found, the spot fields
                            // default to 0 or empty and SpotDirection to -1.
                            // UpdateHedgingBasketInfo later reads that -1 as a missing spot leg.
                            StockOrderSumInfoModel stockInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderSumInfo().FirstOrDefault(o => o.Batch_no == obj.order_batch_no && o.Oper_kind == "36");
                            // Basket figures come from the first hedging basket record with
                            // comm_trd_type 2 and a matching record_batch_no. Without one, the
                            // basket fields and the planned quantities FutuQty and SpotQty are 0,
                            // so both deal ratios become 0.
                            HedgingBasketInfoModel hedginginfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetHedgingBasketInfo().FirstOrDefault(o => o.comm_trd_type == 2 && o.record_batch_no == obj.order_batch_no);

                            orderSumInfo = new FutuSpotOrderSumModel
                            {
                                BasketNum = hedginginfo == null ? 0 : hedginginfo.basket_copies,
                                BasketName = hedginginfo == null ? "" : hedginginfo.basket_name,
                                OrderPanKou = hedginginfo == null ? 0 : hedginginfo.hedging_pankou,
                                ReplaceCash = hedginginfo == null ? 0 : hedginginfo.cash_replace_amt,
                                BasketsBaseDiff = hedginginfo == null ? 0 : hedginginfo.basket_base_diff,
                                NominalBaseDiff = hedginginfo == null ? 0 : hedginginfo.name_base_diff,
                                TrackingDeviation = hedginginfo == null ? 0 : hedginginfo.track_base_diff,
                                SpotDealMarketValue = stockInfo == null ? 0 : stockInfo.Execution_amt,
                                SpotAccount = stockInfo == null ? 0 : stockInfo.asset_acco_no,
                                SpotProduct = stockInfo == null ? 0 : stockInfo.Product_No,
                                SpotExchangeGroup = stockInfo == null ? 0 : stockInfo.Exch_group_No,
                                SpotAccountName = stockInfo == null ? "" : stockInfo.Asset_account_name,
                                SpotProductName = stockInfo == null ? "" : stockInfo.Product_Name,
                                SpotExchangeGroupName = stockInfo == null ? "" : stockInfo.Exch_group_name,
                                SpotDirection = stockInfo == null ? -1 : stockInfo.Order_dir,
                                SpotOrderQty = stockInfo == null ? 0 : stockInfo.Order_qty,
                                SpotCancelQty = stockInfo == null ? 0 : stockInfo.Cancel_qty,
                                SpotStrikeQty = stockInfo == null ? 0 : stockInfo.Execution_qty,
                                SpotWasteQty = stockInfo == null ? 0 : stockInfo.Waste_qty,
                                OrderNum = obj.order_qty + (stockInfo == null ? 0 : stockInfo.Order_qty),
                                DealVolume = obj.strike_qty + (stockInfo == null ? 0 : stockInfo.Execution_qty),
                                Cancel_qty = obj.wtdraw_qty + (stockInfo == null ? 0 : stockInfo.Cancel_qty),
                                OrderBatchNo = obj.order_batch_no,
                                ContractCode = obj.contrc_code,
                                ContractNum = obj.order_qty,
                                FutuCancelQty = obj.wtdraw_qty,
                                FutuStrikeQty = obj.strike_qty,
                                FutuWasteQty = obj.waste_qty,
                                FutuDealMarketValue = obj.strike_amt,
                                FutuAccount = obj.asset_acco_no,
                                FutuProduct = obj.pd_no,
                                FutuExchangeGroup = obj.exch_group_no,
                                FutuProductName = obj.Product_Name,
                                HedgeType = obj.hedge_type,
                                FutuExchangeGroupName = obj.Exch_group_name,
                                FutuAccountName = obj.Asset_account_name,
                                FutuDirection = obj.order_dir,
                                OpenClose = obj.contrc_dir,

                                FutuQty = hedginginfo == null ? 0 : hedginginfo.futu_qty,
                                SpotQty = hedginginfo == null ? 0 : hedginginfo.spot_qty,
                            };

                            // The ratios are set after the initializer because they need FutuQty
                            // and SpotQty, which the initializer fills from the basket record.
                            orderSumInfo.FutuDealRatio = orderSumInfo.FutuQty == 0 ? 0 : orderSumInfo.FutuStrikeQty / orderSumInfo.FutuQty;
                            orderSumInfo.SpotDealRatio = orderSumInfo.SpotQty == 0 ? 0 : orderSumInfo.SpotStrikeQty / orderSumInfo.SpotQty;
                            orderSumInfo.OrderState = GetOrderStatus(orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty, orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty,
                                       orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty, orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty);

                            // A new row that is already in a hidden state is never added.
                            // Returning here skips calcPanKou and the insert.
                            if (NeedRemove(orderSumInfo.OrderState))
                            {
                                return;
                            }

                            orderSumInfo.calcPanKou();

                            Dispatcher.Invoke(() =>
                            {
                                // The row is inserted, then the whole list is sorted by
                                // OrderBatchNo descending and replaced with a new collection
                                // through the property. The grid therefore shows the highest batch
                                // numbers first, and each insert costs a full sort.
                                FutuSpotSumOrderList.Insert(0, orderSumInfo);
                                var list = FutuSpotSumOrderList.OrderByDescending(o => o.OrderBatchNo).ToList();
                                FutuSpotSumOrderList = new ObservableCollection<FutuSpotOrderSumModel>(list);
                            }, "UpdateFutuSumOrderInfo");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("期货对冲交易汇总订单报错：" + ex.Message);
                }
            });
        }

        /// <summary>
        /// 期货汇总订单过滤
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterFutuOrderInfo(FutuOrderSumInfoModel orderInfo)
        {
            // Only summaries whose order_oper_way is exactly "36" are kept. A null, empty or blank
            // value is rejected as well.
            if (string.IsNullOrWhiteSpace(orderInfo.order_oper_way) || orderInfo.order_oper_way != "36")
            {
                return false;
            }

            //可操作操作员
            int[] oper_opors = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

            // Because && binds tighter than ||, the test works in two modes. With IsShowOrther on,
            // it rejects operators outside the allowed list; with it off, it rejects anything not
            // placed by the current operator. For example, with IsShowOrther off and current
            // operator 1001, a summary from operator 1002 is rejected.
            if (ConfigCenter.Instance.IsShowOrther && !oper_opors.Contains(orderInfo.opor_no) || !ConfigCenter.Instance.IsShowOrther && orderInfo.opor_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                // A summary that fails the operator test is still accepted when its operator
                // number is 99990001, the value the existing comment labels. Every other rejection
                // is written to the debug log together with the allowed list.
                if (orderInfo.opor_no != 99990001)//不明交易账户是99990001
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.opor_no + "-" + string.Join(",", oper_opors));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 订单对冲交易汇总
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnSpotOrderSumInfoRecevied(List<StockOrderSumInfoModel> obj)
        {
            // Handler attached to OnStockSumOrderInfoModelUpdate in the constructor. Each stock
            // summary in the list is merged separately.
            foreach (StockOrderSumInfoModel item in obj)
            {
                UpdateSpotSumOrderInfo(item);
            }
        }

        /// <summary>
        /// 订单对冲现货交易汇总
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnSpotOrderSumInfoUpdated(StockOrderSumInfoModel obj)
        {
            UpdateSpotSumOrderInfo(obj);
        }

        /// <summary>
        /// Mirror of UpdateFutuSumOrderInfo for the spot leg. It updates the row with the same
        /// batch number or, after FilterSpotOrderInfo, builds a new row joined to the futures
        /// summary and basket record for that batch. Exceptions are logged and swallowed the same
        /// way.
        /// </summary>
        private void UpdateSpotSumOrderInfo(StockOrderSumInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                try
                {
                    FutuSpotOrderSumModel orderSumInfo = FutuSpotSumOrderList.FirstOrDefault(p => p.OrderBatchNo == obj.Batch_no);
                    if (orderSumInfo != null)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            orderSumInfo.SpotDealMarketValue = obj.Execution_amt;
                            // Spot fill ratio against the basket's planned spot quantity SpotQty,
                            // with 0 when SpotQty is 0. FutuDealRatio keeps its value, because
                            // only spot figures changed.
                            orderSumInfo.SpotDealRatio = orderSumInfo.SpotQty == 0 ? 0 : obj.Execution_qty / orderSumInfo.SpotQty;
                            orderSumInfo.SpotAccount = obj.asset_acco_no;
                            orderSumInfo.SpotProduct = obj.Product_No;
                            orderSumInfo.SpotExchangeGroup = obj.Exch_group_No;
                            orderSumInfo.SpotAccountName = obj.Asset_account_name;
                            orderSumInfo.SpotProductName = obj.Product_Name;
                            orderSumInfo.SpotExchangeGroupName = obj.Exch_group_name;
                            orderSumInfo.SpotDirection = obj.Order_dir;
                            orderSumInfo.SpotOrderQty = obj.Order_qty;
                            orderSumInfo.SpotCancelQty = obj.Cancel_qty;
                            orderSumInfo.SpotStrikeQty = obj.Execution_qty;
                            orderSumInfo.SpotWasteQty = obj.Waste_qty;
                            // The combined columns add this spot summary to the futures figures
                            // stored on the row. ContractNum holds the futures order quantity.
                            orderSumInfo.OrderNum = obj.Order_qty + orderSumInfo.ContractNum;
                            orderSumInfo.DealVolume = obj.Execution_qty + orderSumInfo.FutuStrikeQty;
                            orderSumInfo.Cancel_qty = obj.Cancel_qty + orderSumInfo.FutuCancelQty;
                            orderSumInfo.OrderState = GetOrderStatus(orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty, orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty,
                                      orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty, orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty);

                            // Same removal rule as the futures path: a row that reaches a hidden
                            // state is taken out of the bound list, and calcPanKou is skipped.
                            if (NeedRemove(orderSumInfo.OrderState))
                            {
                                FutuSpotSumOrderList.Remove(orderSumInfo);
                                return;
                            }

                            orderSumInfo.calcPanKou();
                        }, "UpdateSpotSumOrderInfo");
                    }
                    else
                    {
                        if (FilterSpotOrderInfo(obj))
                        {
                            // The futures side of a new row is the first futures summary with the
                            // same batch number and order_oper_way "36". Without one, the futures
                            // fields are zero or empty and FutuDirection is -1, which
                            // UpdateHedgingBasketInfo reads as a missing futures leg.
                            FutuOrderSumInfoModel futuInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuOrderSumInfo().FirstOrDefault(o => o.order_batch_no == obj.Batch_no && o.order_oper_way == "36");//组合补单
                            HedgingBasketInfoModel hedginginfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetHedgingBasketInfo().FirstOrDefault(o => o.comm_trd_type == 2 && o.record_batch_no == obj.Batch_no);

                            orderSumInfo = new FutuSpotOrderSumModel
                            {
                                BasketNum = hedginginfo == null ? 0 : hedginginfo.basket_copies,
                                BasketName = hedginginfo == null ? "" : hedginginfo.basket_name,
                                OrderPanKou = hedginginfo == null ? 0 : hedginginfo.hedging_pankou,
                                ReplaceCash = hedginginfo == null ? 0 : hedginginfo.cash_replace_amt,
                                BasketsBaseDiff = hedginginfo == null ? 0 : hedginginfo.basket_base_diff,
                                NominalBaseDiff = hedginginfo == null ? 0 : hedginginfo.name_base_diff,
                                TrackingDeviation = hedginginfo == null ? 0 : hedginginfo.track_base_diff,
                                OrderBatchNo = obj.Batch_no,
                                ContractCode = futuInfo == null ? "" : futuInfo.contrc_code,
                                ContractNum = futuInfo == null ? 0 : futuInfo.order_qty,
                                FutuCancelQty = futuInfo == null ? 0 : futuInfo.wtdraw_qty,
                                FutuStrikeQty = futuInfo == null ? 0 : futuInfo.strike_qty,
                                FutuWasteQty = futuInfo == null ? 0 : futuInfo.waste_qty,
                                FutuDealMarketValue = futuInfo == null ? 0 : futuInfo.strike_amt,
                                FutuAccount = futuInfo == null ? 0 : futuInfo.asset_acco_no,
                                FutuProduct = futuInfo == null ? 0 : futuInfo.pd_no,
                                FutuExchangeGroup = futuInfo == null ? 0 : futuInfo.exch_group_no,
                                FutuProductName = futuInfo == null ? "" : futuInfo.Product_Name,
                                FutuExchangeGroupName = futuInfo == null ? "" : futuInfo.Exch_group_name,
                                HedgeType = futuInfo == null ? 0 : futuInfo.hedge_type,
                                FutuAccountName = futuInfo == null ? "" : futuInfo.Asset_account_name,
                                FutuDirection = futuInfo == null ? -1 : futuInfo.order_dir,
                                OpenClose = futuInfo == null ? 0 : futuInfo.contrc_dir,
                                SpotDealMarketValue = obj.Execution_amt,
                                SpotAccount = obj.asset_acco_no,
                                SpotProduct = obj.Product_No,
                                SpotExchangeGroup = obj.Exch_group_No,
                                SpotAccountName = obj.Asset_account_name,
                                SpotProductName = obj.Product_Name,
                                SpotExchangeGroupName = obj.Exch_group_name,
                                SpotDirection = obj.Order_dir,
                                SpotOrderQty = obj.Order_qty,
                                SpotCancelQty = obj.Cancel_qty,
                                SpotStrikeQty = obj.Execution_qty,
                                SpotWasteQty = obj.Waste_qty,
                                OrderNum = obj.Order_qty + (futuInfo == null ? 0 : futuInfo.order_qty),
                                DealVolume = obj.Execution_qty + (futuInfo == null ? 0 : futuInfo.strike_qty),
                                Cancel_qty = obj.Cancel_qty + (futuInfo == null ? 0 : futuInfo.wtdraw_qty),

                                FutuQty = hedginginfo == null ? 0 : hedginginfo.futu_qty,
                                SpotQty = hedginginfo == null ? 0 : hedginginfo.spot_qty,

                            };
                            // The ratios are computed after the initializer because they need
                            // FutuQty and SpotQty from the basket record. Both are 0 when no
                            // basket matched.
                            orderSumInfo.FutuDealRatio = orderSumInfo.FutuQty == 0 ? 0 : orderSumInfo.FutuStrikeQty / orderSumInfo.FutuQty;
                            orderSumInfo.SpotDealRatio = orderSumInfo.SpotQty == 0 ? 0 : orderSumInfo.SpotStrikeQty / orderSumInfo.SpotQty;
                            orderSumInfo.OrderState = GetOrderStatus(orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty, orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty,
                                        orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty, orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty);

                            // A new row in a hidden state is discarded before it reaches the list.
                            if (NeedRemove(orderSumInfo.OrderState))
                            {
                                return;
                            }

                            orderSumInfo.calcPanKou();

                            Dispatcher.Invoke(() =>
                            {
                                // Same insert, re-sort and replace as the futures path. Rows
                                // created from either side end up in one list, ordered by batch
                                // number with the highest first.
                                FutuSpotSumOrderList.Insert(0, orderSumInfo);
                                var list = FutuSpotSumOrderList.OrderByDescending(o => o.OrderBatchNo).ToList();
                                FutuSpotSumOrderList = new ObservableCollection<FutuSpotOrderSumModel>(list);
                            }, "UpdateSpotSumOrderInfo");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("期货对冲交易汇总订单报错：" + ex.Message);
                }
            });
        }

        /// <summary>
        /// 现货汇总订单过滤
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterSpotOrderInfo(StockOrderSumInfoModel orderInfo)
        {
            // Unlike the futures filter, this one accepts a blank Oper_kind. Only a non-blank
            // value other than "36" is rejected.
            if (!string.IsNullOrWhiteSpace(orderInfo.Oper_kind) && orderInfo.Oper_kind != "36") //组合对冲
            {
                return false;
            }

            //可操作操作员
            int[] oper_opors = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

            // Same operator rule as FilterFutuOrderInfo, applied to Operator_no: the
            // allowed-operator list when IsShowOrther is on, the current operator only when it is
            // off. Operator 99990001 is exempt, as the next check shows.
            if (ConfigCenter.Instance.IsShowOrther && !oper_opors.Contains(orderInfo.Operator_no) || !ConfigCenter.Instance.IsShowOrther && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                if (orderInfo.Operator_no != 99990001)//不明交易账户是99990001
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.Operator_no + "-" + string.Join(",", oper_opors));
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region 订单对冲篮子订单
        private void Instance_OnHedgingBasketInfoUpdated(HedgingBasketInfoModel obj)
        {
            UpdateHedgingBasketInfo(obj);
        }

        /// <summary>
        /// Guards against a null list. A null item inside the list is caught by
        /// UpdateHedgingBasketInfo's own check.
        /// </summary>
        private void Instance_OnHedgingBasketInfoRecevied(List<HedgingBasketInfoModel> objs)
        {
            if (objs != null)
            {
                foreach (HedgingBasketInfoModel item in objs)
                {
                    UpdateHedgingBasketInfo(item);
                }
            }
        }
        /// <summary>
        /// Copies basket figures into the row whose OrderBatchNo equals record_batch_no, then
        /// recomputes both deal ratios and calls calcPanKou. It never creates rows. A basket that
        /// arrives before its summaries is picked up later, when the new row looks the basket up
        /// itself.
        /// </summary>
        private void UpdateHedgingBasketInfo(HedgingBasketInfoModel obj)
        {
            // comm_trd_type  1:转换套利交易；2：组合补单；3：期现对冲单；4:大宗交易
            if (obj == null || obj.comm_trd_type != 2)
            {
                return;
            }

            myDispatachInvoke(() =>
            {
            FutuSpotOrderSumModel orderSumInfo = FutuSpotSumOrderList.FirstOrDefault(o => o.OrderBatchNo == obj.record_batch_no);
            if (orderSumInfo != null)
            {
                orderSumInfo.BasketNum = obj.basket_copies;
                orderSumInfo.BasketName = obj.basket_name;
                orderSumInfo.OrderPanKou = obj.hedging_pankou;
                orderSumInfo.ReplaceCash = obj.cash_replace_amt;
                orderSumInfo.FutuQty = obj.futu_qty;
                orderSumInfo.SpotQty = obj.spot_qty;
                // The ratios are recomputed because FutuQty and SpotQty may have just changed. The
                // struck quantities come from the row, so they reflect the summaries already
                // merged.
                orderSumInfo.FutuDealRatio = orderSumInfo.FutuQty == 0 ? 0 : orderSumInfo.FutuStrikeQty / orderSumInfo.FutuQty;
                orderSumInfo.SpotDealRatio = orderSumInfo.SpotQty == 0 ? 0 : orderSumInfo.SpotStrikeQty / orderSumInfo.SpotQty;
                orderSumInfo.BasketsBaseDiff = obj.basket_base_diff;
                orderSumInfo.NominalBaseDiff = obj.name_base_diff;
                orderSumInfo.TrackingDeviation = obj.track_base_diff;
                orderSumInfo.calcPanKou();

                //判断盘口等是否展示
                if (orderSumInfo.SpotDirection != -1)
                {
                    orderSumInfo.ShowBasketNum = obj.basket_copies.ToString();
                    orderSumInfo.ShowBasketName = obj.basket_name;
                    orderSumInfo.ShowReplaceCash = obj.cash_replace_amt.ToString("N2");
                }
                if (orderSumInfo.FutuDirection != -1)
                {
                    orderSumInfo.ShowNominalBaseDiff = obj.name_base_diff.ToString("N2");
                }
                if (orderSumInfo.SpotDirection != -1 && orderSumInfo.FutuDirection != -1)
                {
                    orderSumInfo.ShowBasketsBaseDiff = obj.basket_base_diff.ToString("N2");
                    orderSumInfo.ShowOrderPanKou = obj.hedging_pankou.ToString("N2");
                    orderSumInfo.ShowTrackingDeviation = obj.track_base_diff.ToString("N2");
                }
            }
            });
        }
        #endregion

        #region 订单执行情况枚举
        //0订单拆单待发送，1交易发送，2部分成交，3全部成交，4部分撤销，5全部撤销(回头协商改)6部分废单（待完全废单后再次修改）7全部废单

        private bool NeedRemove(string status)
        {
            // Returns true for state "5" when the cancel checkbox is off, and for state "3" when
            // the traded checkbox is off. All other states, partial ones included, stay in the
            // list.
            if (!IsTradCancelCheck && status == "5")//全部撤销
            {
                return true;
            }
            if (!IsTradDoneCheck && status == "3")//全部成交
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The checks run in the order waste, cancel, strike, and the first match wins. With 10
        /// ordered, 4 cancelled and 6 struck, the result is "4", not "2". A total of 0 with 0 waste
        /// matches the first test and gives "7". Totals are compared as doubles with ==, so they
        /// must add up exactly to reach a full state.
        /// </summary>
        private string GetOrderStatus(double orderqty, double wasteqty, double cancelqty, double strikeqty)
        {
            if (orderqty == wasteqty)
            {
                return "7";//全部废单
            }
            // A partial state needs a positive amount below the order total. An amount above the
            // total matches neither rule of its category and falls through to the next check.
            if (orderqty > wasteqty && wasteqty > 0)
            {
                return "6";//部分废单
            }


            // Cancellation is checked only after waste, so a row with both some waste and some
            // cancellations reports "6".
            if (orderqty == cancelqty)
            {
                return "5";//全部撤销
            }
            if (orderqty > cancelqty && cancelqty > 0)
            {
                return "4";//部分撤销
            }


            if (orderqty == strikeqty)
            {
                return "3";//全部成交
            }
            if (orderqty > strikeqty && strikeqty > 0)
            {
                return "2";//部分成交
            }

            // Reached when nothing has been wasted, cancelled or struck. For example, 10 ordered
            // with 0 of each gives "1".
            return "1";//交易发送
        }
        #endregion

        #region 自定义列命令
        RadGridView gridView;
        /// <summary>
        /// The view must call this before CustomColumnsCommand or ExportDataCommand runs, because
        /// both pass gridView on. It also applies the saved field layout under the key
        /// "FutuSpotHedgingSumOrderView".
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuSpotHedgingSumOrderView", gridView);
        }

        private ICommand _CustomColumnsCommand;
        /// <summary>
        /// Each command is created on first access and then cached, so every binding gets the same
        /// instance. The other command properties below follow the same pattern.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (_CustomColumnsCommand == null)
                {
                    _CustomColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return _CustomColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Opens the column settings dialog under the same key used in SetRadGridView, so
            // changes made there apply to that layout.
            var dlgViewModel = new GridParamDlgViewModel("FutuSpotHedgingSumOrderView", gridView,null);
            ShowDialog<GridParamDlgView>(dlgViewModel);
        }
        #endregion

        #region 导出命令
        private ICommand _ExportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_ExportDataCommand == null)
                {
                    _ExportDataCommand = new DelegateCommand(ExportData);
                }
                return _ExportDataCommand;
            }
        }

        /// <summary>
        /// 导出命令
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper gridExportHelper = new GridViewExportHelper();
            // Exports through the grid stored by SetRadGridView, so it reflects the grid's current
            // columns and rows.
            gridExportHelper.Export(gridView, this);
        }
        #endregion

        #region 选择框发生改变

        private ICommand selectionChangedCommand;
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (this.selectionChangedCommand == null)
                {
                    this.selectionChangedCommand = new DelegateCommand(this.SelectionChanged);
                }
                return selectionChangedCommand;
            }
        }


        /// <summary>
        /// Publishes the batch numbers of the selected rows on the event aggregator from a
        /// background task, so other views can follow the selection. An empty selection publishes
        /// an empty list.
        /// </summary>
        private void SelectionChanged()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                FutuSpotSumOrderClickEventArg args = new FutuSpotSumOrderClickEventArg();
                args.BatchNos = new List<int>();
                foreach (var item in SelectedFutuSpotSumOrders)
                {
                    args.BatchNos.Add(item.OrderBatchNo);
                }

                //用事件聚合器来做中转
                this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<FutuSpotSumOrderClickEventArg>>().Publish(args);
            });
        }
        #endregion

        #region 撤销命令
        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new DelegateCommand(DoCancel);
                }
                return _CancelCommand;
            }
        }

        /// <summary>
        /// For every selected row, collects the futures orders and then the stock orders that have
        /// Oper_kind "36", share the row's batch number, are still cancellable and belong to an
        /// allowed operator. Depending on the befor_cancel_confirm setting (default true), it
        /// either hands both lists to the confirmation dialog or sends one cancel request per order
        /// straight away.
        /// </summary>
        private void DoCancel()
        {
            if (SelectedFutuSpotSumOrders.Count == 0)
            {
                Alert("请选择需撤销的订单");
                return;
            }

            // Operator info is fetched once. Its CommonDTO seeds each cancel request, and its
            // TradeLogic sends them.
            var oper = OperatorManager.Instance.GetOperatorInfo();

            List<FutuSpotOrderCancelModel> futucanceloders = new List<FutuSpotOrderCancelModel>();//期货
            List<FutuSpotOrderCancelModel> spotcanceloders = new List<FutuSpotOrderCancelModel>();//现货

            // allnum counts orders found in the selected batches, and notoperlocal counts those
            // refused by the operator check. Together they decide which message appears when
            // nothing can be cancelled.
            int notoperlocal = 0;
            int allnum = 0;
            foreach (var item in SelectedFutuSpotSumOrders)
            {
                //期货
                foreach (var order in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel())
                {
                    if (order.Oper_kind != "36")
                    {
                        continue;
                    }

                    if (item.OrderBatchNo == order.Batch_no)
                    {
                        allnum++;

                        //可操作操作员
                        int[] oper_opors = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

                        //不明账户是0 或者 运营管理可下达订单是-1 
                        if (ConfigCenter.Instance.CanOrderOrther && !oper_opors.Contains(order.Operator_no) || !ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            notoperlocal++;
                            continue;
                        }

                        // Orders in any of these states are left out of the cancel list without
                        // counting as refused. When nothing else qualifies, they lead to the state
                        // message.
                        if (order.OrderStatus == "3" ||  // Commit_System_Cancel
                            order.OrderStatus == "4" ||  // Commit_Full_Cancel 已经全撤，不允许再发
                            order.OrderStatus == "6" ||  // Pending_Cancel
                            order.OrderStatus == "7" ||  // Cancel_Success
                            order.OrderStatus == "8" ||  // Cancel_Success
                            order.OrderStatus == "9" ||  // Subsection_Cancel
                            order.OrderStatus == "a" ) // Subsection_Cancel)
                        {
                            //已经全撤则不显示
                            continue;
                        }

                        futucanceloders.Add(new FutuSpotOrderCancelModel
                        {
                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Order_Id = order.OrderId,
                            StockCode = order.InstrumentID,
                            StockName = order.StockName,
                            OpenClose = order.CombOffsetFlag,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Order_Date = order.Order_date,
                            Order_price = order.LimitPrice,
                            OrderMsg = "待确认撤单"
                        });
                    }
                }

                //现货
                foreach (var order in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel())
                {
                    // The stock pass applies the same filters as the futures pass and fills
                    // spotcanceloders, so a batch's two legs are cancelled together when both
                    // qualify.
                    if (order.Oper_kind != "36")
                    {
                        continue;
                    }

                    if (item.OrderBatchNo == order.Batch_no)
                    {
                        allnum++;

                        //可操作操作员
                        int[] oper_opors = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

                        //不明账户是0 或者 运营管理可下达订单是-1 
                        if (ConfigCenter.Instance.CanOrderOrther && !oper_opors.Contains(order.Operator_no) || !ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            notoperlocal++;
                            continue;
                        }
                        if (order.OrderStatus == "3" ||  // Commit_System_Cancel
                            order.OrderStatus == "4" ||  // Commit_Full_Cancel 已经全撤，不允许再发
                            order.OrderStatus == "6" ||  // Pending_Cancel
                            order.OrderStatus == "7" ||  // Cancel_Success
                            order.OrderStatus == "8" ||  // Cancel_Success
                            order.OrderStatus == "9" ||  // Subsection_Cancel
                            order.OrderStatus == "a") // Subsection_Cancel)
                        {
                            //已经全撤则不显示
                            continue;
                        }
                        spotcanceloders.Add(new FutuSpotOrderCancelModel
                        {
                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Order_Id = order.OrderId,
                            StockCode = order.StockCode,
                            StockName = order.StockName,
                            Exchange_no = order.Exchange_no,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Order_Date = order.Order_date,
                            Order_price = order.LimitPrice,
                            OrderMsg = "待确认撤单"
                        });
                    }
                }
            }

            // When nothing qualifies, the message depends on the counters. If every matched order
            // was refused by the operator check, the operator message appears; otherwise the state
            // message does. With no matching orders at all, both counters are 0, so the operator
            // message appears.
            if (futucanceloders.Count == 0 && spotcanceloders.Count == 0)
            {
                if (notoperlocal == allnum)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法撤单");
                return;
            }

            //确认撤销
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.FutuSpotSumOrderSetup, FutuSpotSumOrderSetKey.befor_cancel_confirm, true))
            {
                FutuSpotOrderCancelDlgViewModel dlgViewModel = new FutuSpotOrderCancelDlgViewModel(futucanceloders, spotcanceloders);
                ShowDialog<FutuSpotOrderCancelDlgView>(dlgViewModel);
                return;
            }

            //撤消
            foreach (var item in futucanceloders)
            {
                // Each futures cancel request carries only the original order date and order id.
                // The menu number is looked up from the request's function code.
                ReqFunctdfutuL_4_12DTO req = new ReqFunctdfutuL_4_12DTO(oper.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);

                req.order_date = item.Order_Date;
                req.order_id = item.Order_Id;

                string err;
                // One request is sent per order. The error text returned through err is not
                // examined here; the outcome is handled in the callback.
                oper.TradeLogic.AsyncSend(req, out err, Instance_OnFutuCancelReceviedCallBack);
            }
            foreach (var item in spotcanceloders)
            {
                ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(oper.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);

                req.order_date = item.Order_Date;
                req.order_id = item.Order_Id;

                string err;
                oper.TradeLogic.AsyncSend(req, out err, Instance_OnSpotCancelReceviedCallBack);
            }
        }



        /// <summary>
        /// Removes itself from the request's callback event, then logs the error info to the
        /// message centre when the request failed. Successful cancels produce no message, and the
        /// summary rows are not touched here.
        /// </summary>
        private void Instance_OnFutuCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;

            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }
        }

        /// <summary>
        /// Spot counterpart of the futures callback, with the same self-removal and error logging.
        /// </summary>
        private void Instance_OnSpotCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnSpotCancelReceviedCallBack;

            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }
        }

        #endregion

        #region 补单
        private ICommand _AdditionalCommand;
        public ICommand AdditionalCommand
        {
            get
            {
                if (_AdditionalCommand == null)
                {
                    _AdditionalCommand = new DelegateCommand(DoAdditional);
                }
                return _AdditionalCommand;
            }
        }

        /// <summary>
        /// Builds re-order entries only from orders in state "4", "7" or "8", using the same batch,
        /// Oper_kind and CanOrderOrther operator checks as DoCancel. It always opens the
        /// additional-order dialog with operation kind "36"; no setting skips that dialog.
        /// </summary>
        private void DoAdditional()
        {
            if (SelectedFutuSpotSumOrders.Count == 0)
            {
                Alert("请选择需补单的订单");
                return;
            }

            List<FutuSpotOrderAdditionalModel> futuaddorders = new List<FutuSpotOrderAdditionalModel>();
            List<FutuSpotOrderAdditionalModel> spotaddorders = new List<FutuSpotOrderAdditionalModel>();



            int notoperlocal = 0;
            int allnum = 0;
            foreach (var item in SelectedFutuSpotSumOrders)
            {
                //期货
                foreach (var order in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel())
                {
                    if (order.Oper_kind != "36")
                    {
                        continue;
                    }

                    if (item.OrderBatchNo == order.Batch_no)
                    {
                        allnum++;

                        //可操作操作员
                        int[] oper_opors = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

                        //不明账户是0 或者 运营管理可下达订单是-1 
                        if (ConfigCenter.Instance.CanOrderOrther && !oper_opors.Contains(order.Operator_no) || !ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            notoperlocal++;
                            continue;
                        }

                        // This is the inverse of the cancel rule: only these three states are
                        // eligible. Every other state is skipped without counting as refused.
                        if (order.OrderStatus != "4" &&  //仅已撤单的订单可补单
                            order.OrderStatus != "7" && // Cancel_Success
                            order.OrderStatus != "8") // Cancel_Success
                        {
                            continue;
                        }

                        // The new quantity set below is the original volume for state "8" and the
                        // cancelled amount otherwise. For example, an order of 10 with 4 cancelled
                        // in state "7" proposes 4.
                        var quotation = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.InstrumentID);
                        double maxp = 0;
                        double minp = 0;
                        // Price limits fall back to 0 when no futures quote is cached, and the
                        // dialog receives those zeros as MaxPrice and MinPrice.
                        if (quotation != null && quotation.futuData != null)
                        {
                            maxp = quotation.futuData.UpperLimitPrice;
                            minp = quotation.futuData.LowerLimitPrice;
                        }

                        //order.CombOffsetFlag  开平仓
                        //order.CombHedgeFlag 套保类型

                        futuaddorders.Add(new FutuSpotOrderAdditionalModel
                        {
                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Exchange_no = order.Exchange_no,
                            ProductNo = order.Product_No,
                            AccountNo = order.Asset_account_No,
                            ExchangeGroupNo = order.Exch_group_No,
                            Order_Id = order.OrderId,
                            HedgeType = order.CombHedgeFlag,
                            StockCode = order.InstrumentID,
                            StockName = order.StockName,
                            OpenClose = order.CombOffsetFlag,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Limit_price = order.LimitPrice,
                            Step_price = order.Step_price,
                            NewOrder_price = order.LimitPrice,
                            MaxPrice = maxp,
                            MinPrice = minp,
                            NewOrder_qty = order.OrderStatus == "8" ? order.VolumeTotalOriginal : order.CancelAmount,//8是部分成交部分撤单 补现有在途单
                            OrderBatchNo = order.Batch_no,
                            Order_Date = order.Order_date,
                            OrderMsg = "待确认补单"
                        });
                    }
                }

                //现货
                foreach (var order in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel())
                {
                    // The stock pass for re-orders uses the same batch, operator and state checks
                    // as the futures pass above.
                    if (order.Oper_kind != "36")
                    {
                        continue;
                    }

                    if (item.OrderBatchNo == order.Batch_no)
                    {
                        allnum++;

                        //可操作操作员
                        int[] oper_opors = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

                        //不明账户是0 或者 运营管理可下达订单是-1 
                        if (ConfigCenter.Instance.CanOrderOrther && !oper_opors.Contains(order.Operator_no) || !ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            notoperlocal++;
                            continue;
                        }

                        if (order.OrderStatus != "4" &&  //仅已撤单的订单可补单
                            order.OrderStatus != "7" && // Cancel_Success
                            order.OrderStatus != "8") // Cancel_Success
                        {
                            continue;
                        }

                        var quotation = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.InstrumentID);
                        double maxp = 0;
                        double minp = 0;
                        if (quotation != null && quotation.stockData != null)
                        {
                            // Stock limit prices are stored in units scaled by PriceUnit, with
                            // 1000 used when PriceUnit is 0; an UpPrice of 11000 with PriceUnit 0
                            // gives 11.0. The spot entry always proposes CancelAmount as the new
                            // quantity, whatever the state.
                            maxp = (double)quotation.stockData.UpPrice / (quotation.stockData.PriceUnit == 0 ? 1000 : quotation.stockData.PriceUnit);
                            minp = (double)quotation.stockData.DownPrice / (quotation.stockData.PriceUnit == 0 ? 1000 : quotation.stockData.PriceUnit);
                        }

                        spotaddorders.Add(new FutuSpotOrderAdditionalModel
                        {
                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            ProductNo = order.Product_No,
                            AccountNo = order.Asset_account_No,
                            ExchangeGroupNo = order.Exch_group_No,
                            Order_Id = order.OrderId,
                            StockCode = order.StockCode,
                            StockName = order.StockName,
                            Exchange_no = order.Exchange_no,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Limit_price = order.LimitPrice,
                            NewOrder_price = order.LimitPrice,
                            MaxPrice = maxp,
                            MinPrice = minp,
                            NewOrder_qty = order.CancelAmount,
                            OrderBatchNo = order.Batch_no,
                            Order_Date = order.Order_date,
                            OrderMsg = "待确认补单"
                        });
                    }
                }
            }

            // Same message choice as in DoCancel, based on allnum and notoperlocal.
            if (futuaddorders.Count == 0 && spotaddorders.Count == 0)
            {
                if (notoperlocal == allnum)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法补单");
                return;
            }

            FutuSpotOrderAdditionalDlgViewModel dlgViewModel = new FutuSpotOrderAdditionalDlgViewModel(futuaddorders, spotaddorders, "36");
            ShowDialog<FutuSpotOrderModifyDlgView>(dlgViewModel);
        }
        #endregion

        #region 撤补命令
        private ICommand _ModifyCommand;
        public ICommand ModifyCommand
        {
            get
            {
                if (_ModifyCommand == null)
                {
                    _ModifyCommand = new DelegateCommand(DoModify);
                }
                return _ModifyCommand;
            }
        }

        /// <summary>
        /// Builds cancel-and-replace entries for every still-active order of the selected batches,
        /// with the same state exclusions and operator checks as DoCancel. Each entry keeps the
        /// original quantity and gets a new price from the latest quote: futures take the best
        /// opposite price, spot follows SpotPriceType and SpotPriceDeviation. The order's own limit
        /// price is the fallback. The dialog is always shown.
        /// </summary>
        private void DoModify()
        {
            if (SelectedFutuSpotSumOrders.Count == 0)
            {
                Alert("请选择需撤补的订单");
                return;
            }

            List<FutuSpotOrderModifyModel> futumodifyorders = new List<FutuSpotOrderModifyModel>();
            List<FutuSpotOrderModifyModel> spotmodifyorders = new List<FutuSpotOrderModifyModel>();

            int notoperlocal = 0;
            int allnum = 0;
            foreach (var item in SelectedFutuSpotSumOrders)
            {
                //期货
                foreach (var order in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel())
                {
                    if (order.Oper_kind != "36")
                    {
                        continue;
                    }

                    if (item.OrderBatchNo == order.Batch_no)
                    {
                        allnum++;

                        //可操作操作员
                        int[] oper_opors = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

                        //不明账户是0 或者 运营管理可下达订单是-1 
                        if (ConfigCenter.Instance.CanOrderOrther && !oper_opors.Contains(order.Operator_no) || !ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            notoperlocal++;
                            continue;
                        }

                        if (order.OrderStatus == "3" ||  // Commit_System_Cancel
                            order.OrderStatus == "4" ||  // Commit_Full_Cancel 已经全撤，不允许再发
                            order.OrderStatus == "6" ||  // Pending_Cancel
                            order.OrderStatus == "7" ||  // Cancel_Success
                            order.OrderStatus == "8" ||  // Cancel_Success
                            order.OrderStatus == "9" ||  // Subsection_Cancel
                            order.OrderStatus == "a") // Subsection_Cancel)
                        {
                            //已经全撤则不显示
                            continue;
                        }

                        var quotation = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.InstrumentID);
                        double modifyprice = 0;
                        // A buy (Direction 1) takes AskPrice1 and any other direction takes
                        // BidPrice1. A level below 0.00001 counts as empty and LastPrice is used
                        // instead. For example, a buy with AskPrice1 0 and LastPrice 3850 gets
                        // 3850.
                        if (quotation != null && quotation.futuData != null)
                        {
                            //根据方向 买：AskPrice1，卖：BidPrice1
                            modifyprice = (order.Direction == 1) ? 
                                                (quotation.futuData.AskPrice1 < 0.00001 ? quotation.futuData.LastPrice : quotation.futuData.AskPrice1) : 
                                                (quotation.futuData.BidPrice1 < 0.00001 ? quotation.futuData.LastPrice : quotation.futuData.BidPrice1);
                        }

                        // A zero price, from a missing quote or from an empty book with LastPrice
                        // 0, keeps the order's current LimitPrice.
                        double newprice = modifyprice == 0 ? order.LimitPrice : modifyprice;

                        // The full original volume is proposed, not the remaining amount.
                        long newqty = order.VolumeTotalOriginal;
                        
                        futumodifyorders.Add(new FutuSpotOrderModifyModel
                        {
                            Product_No = order.Product_No,
                            Exch_group_No = order.Exch_group_No,
                            Asset_account_No = order.Asset_account_No,
                            StockCodeNo = order.StockCodeNo,
                            HedgeType = order.CombHedgeFlag,
                            Execution_amt = order.Execution_amt,//总成交金额
                            Order_price = order.LimitPrice,
                            Qty_Unit = order.Qty_Unit,

                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Order_Id = order.OrderId,
                            StockCode = order.InstrumentID,
                            StockName = order.StockName,
                            OpenClose = order.CombOffsetFlag,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Exchange_no = order.Exchange_no,
                            Limit_price = order.LimitPrice,
                            Step_price = order.Step_price,
                            NewOrder_price = newprice,
                            NewOrder_qty = newqty,
                            OrderBatchNo = order.Batch_no,
                            Order_Date = order.Order_date,
                            OrderMsg = "待确认撤补"
                        });
                    }
                }

                //现货
                foreach (var order in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel())
                {
                    // The stock pass applies the same batch, operator and state checks as the
                    // futures pass, then prices from the stock quote.
                    if (order.Oper_kind != "36")
                    {
                        continue;
                    }

                    if (item.OrderBatchNo == order.Batch_no)
                    {
                        allnum++;

                        //可操作操作员
                        int[] oper_opors = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

                        //不明账户是0 或者 运营管理可下达订单是-1 
                        if (ConfigCenter.Instance.CanOrderOrther && !oper_opors.Contains(order.Operator_no) || !ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            notoperlocal++;
                            continue;
                        }

                        if (order.OrderStatus == "3" ||  // Commit_System_Cancel
                            order.OrderStatus == "4" ||  // Commit_Full_Cancel 已经全撤，不允许再发
                            order.OrderStatus == "6" ||  // Pending_Cancel
                            order.OrderStatus == "7" ||  // Cancel_Success
                            order.OrderStatus == "8" ||  // Cancel_Success
                            order.OrderStatus == "9" ||  // Subsection_Cancel
                            order.OrderStatus == "a") // Subsection_Cancel)
                        {
                            //已经全撤则不显示
                            continue;
                        }

                        // Spot quotes are looked up by StockCode. Their prices are in raw scaled
                        // units, converted only after the deviation and the limits are applied.
                        var quotation = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.StockCode);
                        double modifyprice = 0;
                        if (quotation != null && quotation.stockData != null)
                        {
                            //主动方存在反手的问题
                            switch (SpotPriceType)
                            {
                                // BuyOrSale1 to BuyOrSale5 take the opposite side of the book,
                                // starting at level 5 for BuyOrSale1 down to level 1 for
                                // BuyOrSale5. A buy reads SellPrice levels and a sell reads
                                // BuyPrice levels, each stepping down one level while a level is 0
                                // and finally using NewPrice. For example, with BuyOrSale3 a buy
                                // with SellPrice3 0 and SellPrice2 10520 gets 10520.
                                case (int)PriceType.BuyOrSale1:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.SellPrice5 == 0 ? (quotation.stockData.SellPrice4 == 0 ? (quotation.stockData.SellPrice3 == 0 ? (quotation.stockData.SellPrice2 == 0 ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : quotation.stockData.SellPrice2) : quotation.stockData.SellPrice3) : quotation.stockData.SellPrice4) : quotation.stockData.SellPrice5) : (quotation.stockData.BuyPrice5 == 0 ? (quotation.stockData.BuyPrice4 == 0 ? (quotation.stockData.BuyPrice3 == 0 ? (quotation.stockData.BuyPrice2 == 0 ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : quotation.stockData.BuyPrice2) : quotation.stockData.BuyPrice3) : quotation.stockData.BuyPrice4) : quotation.stockData.BuyPrice5);
                                    break;
                                case (int)PriceType.BuyOrSale2:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.SellPrice4 == 0 ? (quotation.stockData.SellPrice3 == 0 ? (quotation.stockData.SellPrice2 == 0 ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : quotation.stockData.SellPrice2) : quotation.stockData.SellPrice3) : quotation.stockData.SellPrice4) : (quotation.stockData.BuyPrice4 == 0 ? (quotation.stockData.BuyPrice3 == 0 ? (quotation.stockData.BuyPrice2 == 0 ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : quotation.stockData.BuyPrice2) : quotation.stockData.BuyPrice3) : quotation.stockData.BuyPrice4);
                                    break;
                                case (int)PriceType.BuyOrSale3:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.SellPrice3 == 0 ? (quotation.stockData.SellPrice2 == 0 ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : quotation.stockData.SellPrice2) : quotation.stockData.SellPrice3) : (quotation.stockData.BuyPrice3 == 0 ? (quotation.stockData.BuyPrice2 == 0 ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : quotation.stockData.BuyPrice2) : quotation.stockData.BuyPrice3);
                                    break;
                                case (int)PriceType.BuyOrSale4:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.SellPrice2 == 0 ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : quotation.stockData.SellPrice2) : (quotation.stockData.BuyPrice2 == 0 ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : quotation.stockData.BuyPrice2);
                                    break;
                                case (int)PriceType.BuyOrSale5:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1);
                                    break;
                                // Last price is used for both directions.
                                case (int)PriceType.LastPrice:
                                    modifyprice = quotation.stockData.NewPrice;
                                    break;
                                // Sale1OrBuy1 to Sale5OrBuy5 take the same side as the order: a
                                // buy reads BuyPrice levels and a sell reads SellPrice levels.
                                // They use the same step-down fallback through level 1 to
                                // NewPrice.
                                case (int)PriceType.Sale1OrBuy1:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1);
                                    break;
                                case (int)PriceType.Sale2OrBuy2:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.BuyPrice2 == 0 ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : quotation.stockData.BuyPrice2) : (quotation.stockData.SellPrice2 == 0 ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : quotation.stockData.SellPrice2);
                                    break;
                                case (int)PriceType.Sale3OrBuy3:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.BuyPrice3 == 0 ? (quotation.stockData.BuyPrice2 == 0 ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : quotation.stockData.BuyPrice2) : quotation.stockData.BuyPrice3) : (quotation.stockData.SellPrice3 == 0 ? (quotation.stockData.SellPrice2 == 0 ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : quotation.stockData.SellPrice2) : quotation.stockData.SellPrice3);
                                    break;
                                case (int)PriceType.Sale4OrBuy4:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.BuyPrice4 == 0 ? (quotation.stockData.BuyPrice3 == 0 ? (quotation.stockData.BuyPrice2 == 0 ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : quotation.stockData.BuyPrice2) : quotation.stockData.BuyPrice3) : quotation.stockData.BuyPrice4) : (quotation.stockData.SellPrice4 == 0 ? (quotation.stockData.SellPrice3 == 0 ? (quotation.stockData.SellPrice2 == 0 ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : quotation.stockData.SellPrice2) : quotation.stockData.SellPrice3) : quotation.stockData.SellPrice4);
                                    break;
                                case (int)PriceType.Sale5OrBuy5:
                                    modifyprice = (order.Direction == 1) ? (quotation.stockData.BuyPrice5 == 0 ? (quotation.stockData.BuyPrice4 == 0 ? (quotation.stockData.BuyPrice3 == 0 ? (quotation.stockData.BuyPrice2 == 0 ? (quotation.stockData.BuyPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.BuyPrice1) : quotation.stockData.BuyPrice2) : quotation.stockData.BuyPrice3) : quotation.stockData.BuyPrice4) : quotation.stockData.BuyPrice5) : (quotation.stockData.SellPrice5 == 0 ? (quotation.stockData.SellPrice4 == 0 ? (quotation.stockData.SellPrice3 == 0 ? (quotation.stockData.SellPrice2 == 0 ? (quotation.stockData.SellPrice1 == 0 ? quotation.stockData.NewPrice : quotation.stockData.SellPrice1) : quotation.stockData.SellPrice2) : quotation.stockData.SellPrice3) : quotation.stockData.SellPrice4) : quotation.stockData.SellPrice5);
                                    break;
                            }

                            //根据价格偏离度计算新的委托价格
                            modifyprice = modifyprice * (100 + SpotPriceDeviation) / 100;

                            // The deviation is applied before clamping, so the result stays within
                            // the day's UpPrice and DownPrice. For example, NewPrice 10500 with
                            // deviation 2 gives 10710, and with UpPrice 10600 it is cut to 10600.
                            // Both limits are compared in the same raw units as the quote prices.
                            if (modifyprice > quotation.stockData.UpPrice)
                            {
                                modifyprice = quotation.stockData.UpPrice;
                            }

                            if (modifyprice < quotation.stockData.DownPrice)
                            {
                                modifyprice =  quotation.stockData.DownPrice;
                            }

                            //转换为真实价格
                            modifyprice = modifyprice / (quotation.stockData.PriceUnit == 0 ? 1000 : quotation.stockData.PriceUnit);

                        }
                        // After division by PriceUnit (1000 when 0), 10710 becomes 10.71. The
                        // LimitPrice fallback applies only when this result is exactly 0.
                        double newprice = modifyprice == 0 ? order.LimitPrice : modifyprice;

                        long newqty = order.VolumeTotalOriginal;

                        spotmodifyorders.Add(new FutuSpotOrderModifyModel
                        {
                            Product_No = order.Product_No,
                            Exch_group_No = order.Exch_group_No,
                            Asset_account_No = order.Asset_account_No,
                            StockCodeNo = order.StockCodeNo,
                            HedgeType = order.CombHedgeFlag,
                            Execution_amt = order.Execution_amt,//总成交金额
                            Order_price = order.LimitPrice,
                            Qty_Unit = order.Qty_Unit,

                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Order_Id = order.OrderId,
                            StockCode = order.StockCode,
                            StockName = order.StockName,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Limit_price = order.LimitPrice,
                            Exchange_no = order.Exchange_no,
                            NewOrder_price = newprice,
                            NewOrder_qty = newqty,
                            OrderBatchNo = order.Batch_no,
                            Order_Date = order.Order_date,
                            OrderMsg = "待确认撤补"
                        });
                    }
                }
            }

            // Same message choice as in DoCancel, based on allnum and notoperlocal.
            if (futumodifyorders.Count == 0 && spotmodifyorders.Count == 0)
            {
                if (notoperlocal == allnum)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法撤补");
                return;
            }
            //确认撤补
            FutuSpotOrderModifyDlgViewModel dlgViewModel = new FutuSpotOrderModifyDlgViewModel(futumodifyorders, spotmodifyorders);
            ShowDialog<FutuSpotOrderModifyDlgView>(dlgViewModel);
        }
        #endregion

        #region 查询命令
        private ICommand _OrderSelectCmd;
        /// <summary>
        /// 查询汇总订单命令
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_OrderSelectCmd == null)
                {
                    _OrderSelectCmd = new DelegateCommand(DoOrderSelect);
                }
                return _OrderSelectCmd;
            }
        }

        /// <summary>
        /// 查询功能
        /// </summary>
        private void DoOrderSelect()
        {
            // Rebuilds the list from the cached summaries only; no query is sent.
            GetAllSumOrderList();
        }

        /// <summary>
        /// 自动刷新
        /// </summary>
        public void DoRefurbish()
        {
            // Asks the futures and stock data centres to query summaries again, and the futures
            // centre to query hedging baskets. This method does not touch FutuSpotSumOrderList
            // directly.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuOrderSumInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockOrderSumInfo();

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryHedgingBasketInfo();
        }
        #endregion
    }
}
