/*
 * Builds and submits a basket of orders against the stock positions of one account. A published
 * PositionTransactionBasketCommandViewModel reaches GetPositionStockInfos. If the account keys
 * changed, GetInfos reloads the position rows and subscribes quotes; otherwise Func_Compute
 * recomputes each row's order quantity, value and post-trade weights from the command's quantity
 * type and volume. Quotes arriving in OnQuotationRecevied fill in prices, stop status and limit
 * markers, which KickUpDown uses to drop rows from SelectedItems. A published OK event runs
 * CommandOK, which may confirm in a dialog before DoOrders sends the selected rows in one
 * asynchronous request whose callback alerts and may reload.
 */
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Basket.EventArgs;
using System.Linq;
using System.Text;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// Implementing IQuotaCallBack lets QuotationDataCenter deliver quotes to OnQuotationRecevied
    /// for every subscription that passes this instance.
    /// </summary>
    public class PositionTransactionBasketCommandInfoViewMode : WELVAVEX.ClientPlugin.LDWindowViewModel,WELVAVEX.Client.Commom.Interface.IQuotaCallBack
    {

        #region 构造函数
        /// <summary>
        /// Both handlers run each time the matching payload is published on the shared
        /// EventAggregator, so the command view model and the OK signal arrive from outside rather
        /// than through method calls.
        /// </summary>
        public PositionTransactionBasketCommandInfoViewMode(bool isDetail = false)
        { 
            this.EventAggregator.GetEvent<PubSubEvent<PositionTransactionBasketCommandViewModel>>().Subscribe(GetPositionStockInfos);
            this.EventAggregator.GetEvent<PubSubEvent<PositionTransactionBasketCommandOKViewModelArgs>>().Subscribe(CommandOK);
        }

        #endregion

        #region 指令执行

        /// <summary>
        /// Supplies the account keys, quantity type, volume, direction and end date; CommandOK,
        /// DoOrders, GetInfos and Func_Compute all dereference it, so GetPositionStockInfos must
        /// have run first.
        /// </summary>
        private PositionTransactionBasketCommandViewModel basketCommand;
        public PositionTransactionBasketCommandViewModel BasketCommand
        {
            get { return basketCommand; }
            set { SetProperty(ref basketCommand, value); }
        }

        /// <summary>
        /// Created lazily, so reads never return null; holds the subset of BasketComposModelInfos
        /// that Func_Compute prices and DoOrders submits.
        /// </summary>
        private ObservableCollection<BasketComposModel> selectedItems;
        public ObservableCollection<BasketComposModel> SelectedItems
        {
            get
            {
                if (selectedItems == null)
                {
                    selectedItems = new ObservableCollection<BasketComposModel>();
                }
                return selectedItems;
            }

            set { SetProperty(ref selectedItems, value); }
        }

        private void CommandOK(PositionTransactionBasketCommandOKViewModelArgs obj)
        {
            #region 指令执行

            // Rows are reset to order_qty 0 by GetInfos and Func_Compute, so a basket with nothing
            // computed or nothing selected sums to 0 and stops here.
            if (SelectedItems.Sum(o => o.order_qty) <= 0)
            {
                Alert("没有要下达的指令!");
                return;
            }

            // A missing "after_confirm" setting defaults to 0, which shows the confirmation dialog
            // on the same SelectedItems collection; only an explicit true result sends, so cancel
            // or a null result sends nothing.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.DOBUSINESS, "after_confirm", 0) == 0)
            {
                PositionTransactionBasketCommandAffirmDlgViewModel model =
                    new PositionTransactionBasketCommandAffirmDlgViewModel();
                model.SelectedItems = SelectedItems;
                var result = ShowDialog<PositionTransactionBasketCommandAffirmDlgView>(model);
                if (result == true)
                {
                    this.DoOrders();
                }
            }
            else
            {
                this.DoOrders();
            }

            #endregion

        }

        /// <summary>
        /// Rebuilt on every DoOrders call; between calls they keep the lists of the last request.
        /// </summary>
        StringBuilder exch_no_str;
        StringBuilder stock_code_str;
        StringBuilder comm_dir_str;
        StringBuilder limit_price_str;
        StringBuilder comm_qty_str;
        StringBuilder comm_amt_str;

        /// <summary>
        /// Joins the selected rows into parallel semicolon-delimited lists plus fixed scalar
        /// fields, then hands the request to the trade logic; the outcome is handled in
        /// Instance_OnReceviedCallBack.
        /// </summary>
        void DoOrders()
        {
            IsBusy = false;
            exch_no_str = new StringBuilder("");
            stock_code_str = new StringBuilder("");
            comm_dir_str = new StringBuilder("");
            limit_price_str = new StringBuilder("");
            comm_qty_str = new StringBuilder("");
            comm_amt_str = new StringBuilder("");
            // Every value is written with a trailing semicolon, so two rows on exchanges 1 and 2
            // give "1;2;", and the n-th entry of every list belongs to the same row.
            string c = "{0};";
            foreach (var item in SelectedItems)
            {
                exch_no_str.AppendFormat(c, item.Exchange_no);
                stock_code_str.AppendFormat(c, item.StockCode);
                comm_dir_str.AppendFormat(c, item.order_dir);
                // Every row gets a limit price of 0, sent together with price_kind 0.
                limit_price_str.AppendFormat(c, 0);
                comm_qty_str.AppendFormat(c, item.order_qty);
                comm_amt_str.AppendFormat(c, item.order_value);
            }
            // Stays 0 when no operator info is available.
            int commBatchNo = 0;
            var op = OperatorManager.Instance.GetOperatorInfo();
            if (op != null)
            {
                commBatchNo = op.GetMaxCommandBatchNo();
            }
            int price_kind = 0;
            int ctrl_type = 0;
            string comm_remark = "持仓买卖";
            // Today's date as an eight-digit integer in year-month-day order.
            int comm_begin_date = int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
            // On a PB system the end date comes from the operator's InitDate; otherwise it is the
            // date part of CommandEndDate.
            int comm_end_date = WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem
                ? OperatorManager.Instance.GetOperatorInfo().InitDate
                : int.Parse(BasketCommand.CommandEndDate.ToString("yyyyMMdd"));
            int comm_begin_time = int.Parse("093000");
            // Time part of CommandEndDate as an integer, so 14:55:00 becomes 145500.
            int comm_end_time = int.Parse(BasketCommand.CommandEndDate.ToString("HHmmss"));
            ulong basket_id = 10000000000000000000;
            int external_no = 0;

            string comm_oper_0_1 = "12";

            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_3_6DTO req = new ReqFunctdsecuL_3_6DTO(operatorInfo.CommonDTO)
            {
                co_no = BasketCommand.AccountInfo.CoNo,
                pd_no = BasketCommand.AccountInfo.Product_No,
                exch_group_no = BasketCommand.AccountInfo.Exch_group_No,
                asset_acco_no = BasketCommand.AccountInfo.AssetAccoNo,
                exch_no_str = exch_no_str.ToString(),
                stock_code_str = stock_code_str.ToString(),
                comm_batch_no = commBatchNo,
                comm_executor = BasketCommand.OperatorInfo.OperatorNo,
                comm_dir_str = comm_dir_str.ToString(),
                price_kind = price_kind,
                ctrl_type = ctrl_type,
                limit_price_str = limit_price_str.ToString(),
                comm_qty_str = comm_qty_str.ToString(),
                comm_amt_str = comm_amt_str.ToString(),
                comm_remark = comm_remark,
                comm_begin_date = comm_begin_date,
                comm_end_date = comm_end_date,
                comm_begin_time = comm_begin_time,
                comm_end_time = comm_end_time,
                basket_id = basket_id,
                external_no = (ulong)external_no,
                comm_oper_way = comm_oper_0_1,
            };
            string requestId;
            // The callback and the value 5000 are passed to AsyncSend; any result is handled in
            // Instance_OnReceviedCallBack.
            operatorInfo.TradeLogic.AsyncSend(req, out requestId, Instance_OnReceviedCallBack, 5000);
        }

        /// <summary>
        /// Detaches itself from req first, then either parses the reply and alerts success or logs
        /// and alerts the error; UI work is routed through Dispatcher, and both paths end by
        /// queuing IsBusy = false.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess == true)
            {
                // Parses the reply through TrdSecuAppr before the success alert is shown.
                TrdSecuAppr.GetFunctdsecuL_3_6Models(req, unpacker);

                Dispatcher.Invoke(() =>
                {
                    Alert("下单成功!");
                }, "Instance_OnReceviedCallBack");
                // When "after_clear" is 0 (also the default), the volume is zeroed and GetInfos
                // reloads the rows, which clears every selection and computed quantity.
                if (ConfigCenter.Instance.GetConfigInt(ConfigType.DOBUSINESS, "after_clear", 0) == 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BasketCommand.Volume = 0;
                    }), "Instance_OnReceviedCallBack");
                    GetInfos();
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsBusy = false;
                }), "Instance_OnReceviedCallBack");
                return;
            }
            // On failure the error text is both logged and shown, and no rows are reloaded.
            WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            Dispatcher.Invoke(new Action(() =>
            {
                Alert("下单失败!\n错误信息:" + req.ErrorInfo);
            }), "Instance_OnReceviedCallBack");
            Dispatcher.BeginInvoke(new Action(() =>
            {
                IsBusy = false;
            }), "Instance_OnReceviedCallBack");
        }

        #endregion
        /// <summary>
        /// Keys of the account whose rows are loaded; they start at 0, so the first command for an
        /// account with any nonzero key triggers a load.
        /// </summary>
        private int Exch_group_No;
        private int AssetAccoNo;
        private int Product_No;
        private string _ExchGroupName;
        public string ExchGroupName
        {
            get { return _ExchGroupName; }
            set { SetProperty(ref _ExchGroupName, value); }
        }


        /// <summary>
        /// Stores the published command, then reloads rows only when the exchange group, asset
        /// account or product differ from the cached keys; for the same account it only recomputes
        /// quantities on the existing rows.
        /// </summary>
        private void GetPositionStockInfos(PositionTransactionBasketCommandViewModel obj)
        {
            BasketCommand = obj;
            ExchGroupName = BasketCommand.AccountInfo.ExchGroupName;
            if (BasketCommand.AccountInfo.Exch_group_No != Exch_group_No
                || BasketCommand.AccountInfo.AssetAccoNo != AssetAccoNo
                || BasketCommand.AccountInfo.Product_No != Product_No)
            {
                Exch_group_No = BasketCommand.AccountInfo.Exch_group_No;
                AssetAccoNo = BasketCommand.AccountInfo.AssetAccoNo;
                Product_No = BasketCommand.AccountInfo.Product_No;
                GetInfos();
            }
            else
            {
                Func_Compute();
            }
        }


        #region GetStockInfos
        /// <summary>
        /// Every position row shown for the account, selected or not; created lazily so reads never
        /// return null.
        /// </summary>
        private ObservableCollection<BasketComposModel> basketComposModelInfos;
        public ObservableCollection<BasketComposModel> BasketComposModelInfos
        {
            get
            {
                if (basketComposModelInfos == null)
                    basketComposModelInfos = new ObservableCollection<BasketComposModel>();
                return basketComposModelInfos;
            }
            set { SetProperty(ref basketComposModelInfos, value); }
        }

        //选择目标股票信息

        private BasketComposModel basketComposModelInfo;
        /// <summary>
        /// Changing to a different non-null row resubscribes quotes for that single stock, and
        /// OnQuotationRecevied then refreshes RealTimeData from its quotes.
        /// </summary>
        public BasketComposModel BasketComposModelInfo
        {
            get
            {
                return basketComposModelInfo;
            }

            set
            {
                if (value != basketComposModelInfo)
                {
                    SetProperty(ref basketComposModelInfo, value);
                    if (value != null)
                    {
                        QuotationDataCenter.Instance.ResetSubQuotation(value.StockCodeNo, value.Exchange_no, value.StockCode, this);
                    }
                }

            }
        }
        private List<BasketComposModel> basketComposList = new List<BasketComposModel>();
        private List<BasketComposModel> selectedBasketComposList = new List<BasketComposModel>();
        /// <summary>
        /// The clears, each row add and the final GetHangQing are all queued with BeginInvoke in
        /// that order, so the list is emptied before new rows appear and the subscription sees
        /// every new row. Position types 26, 27 and 28 are excluded from the filter.
        /// </summary>
        private void GetInfos()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                IsBusy = false;
                BasketComposModelInfos.Clear();//清除全部列表
                basketComposList.Clear();
                SelectedItems.Clear();//清除已选中列表
                selectedBasketComposList.Clear();
            }), "GetInfos");
            var stokPositionInfo =
               TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().Where(
                p => p.Exch_group_No == BasketCommand.AccountInfo.Exch_group_No
                    && p.AssetAccoNo == BasketCommand.AccountInfo.AssetAccoNo
                    && p.Product_No == BasketCommand.AccountInfo.Product_No
                    && p.Stock_type != 26 && p.Stock_type != 27 && p.Stock_type != 28);
            foreach (StockPositionInfoModel item in stokPositionInfo)
            {
                #region StockPosition
                BasketComposModel model = new BasketComposModel();
                // Looked up by StockCodeNo; supplies StockType and StopStatus, which the position
                // record does not carry here.
                var ssi = DataToNoMap.Instance.GetStockCodeByNo(item.StockCodeNo);

                model.ExchGroupName = item.Exch_group_name;
                model.Exchange_no = item.Exchange_no;
                model.Exchange_name = item.Exchange_no.ToString();
                model.StockCode = item.Stock_code;
                model.StockName = item.Stock_name;
                model.StockType = ssi.StockType;
                model.StockCodeNo = item.StockCodeNo;
                // Quantities are cast to long and amounts to decimal, matching the model fields
                // used later in Func_Compute.
                model.posi_qty = (long)item.Current_qty;
                model.trade_avail_qty = (long)(item.Order_available_qty);
                model.pre_close_price = (decimal)item.Pre_close_price;
                // Prices start at 0 so GetHangQing will request a quote for this row.
                model.last_price = 0;
                model.StopStatus = ssi.StopStatus;
                model.StockType = ssi.StockType;
                model.posi_market_value = (decimal)item.Holding_amt;
                model.per_secu_posi_ratio = (decimal)item.Hold_nav_ratio;
                model.cost_price = (decimal)item.Cost_price;
                model.amount_to_cost = (decimal)item.Current_cost_amt;
                model.Profit_and_loss = (decimal)item.Float_pandl;
                model.Profit_and_loss_ratio = (decimal)item.Pandl_ratio;
                model.FBegQty = (decimal)item.Begin_qty;
                model.On_that_day_to_buy = 0;
                model.On_that_day_to_sell = 0;
                model.Number_of_frozen = (decimal)item.Frozen_qty;
                model.Thaw_the_number = (decimal)item.Unfrozen_qty;
                model.order_dir = 0;
                model.order_qty = 0;
                model.posi_qty_after_changed = 0;
                model.changed_per_secu_posi_ratio = 0;
                model.posi_market_value_after_changed = 0;
                // With kicking on, rows whose StopStatus is "2" start unselected; with it off
                // every row starts selected.
                if (KickUpDownStatus)
                {
                    if (model.StopStatus != "2")
                    {
                        model.IsSelected = true;
                    }
                    else
                    {
                        model.IsSelected = false;
                    }
                }
                else
                    model.IsSelected = true;

                #endregion

                // The add is queued per row; a row lands in SelectedItems only if IsSelected was
                // set above.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BasketComposModelInfos.Add(model);
                    if (model.IsSelected)
                    {
                        SelectedItems.Add(model);
                    }
                }), "GetInfos");
            }
            // Queued after the adds, so every new row is in BasketComposModelInfos when the
            // subscription runs on the Dispatcher.
            Dispatcher.BeginInvoke(new Action(GetHangQing), "GetInfos");
        }
        #endregion

        private ICommand _reHQ;
        /// <summary>
        /// Created once on first read; executing it repeats the quote subscription for rows still
        /// lacking prices.
        /// </summary>
        public ICommand reHQ
        {
            get
            {
                if (_reHQ == null)
                {
                    _reHQ = new DelegateCommand(GetHangQing);
                }
                return _reHQ;
            }
        }

        /// <summary>
        /// Collects only rows whose last price or previous close is below 0.00001 and passes the
        /// whole list in one ResetSubQuotation call, so rows that already have both prices are left
        /// out.
        /// </summary>
        private void GetHangQing()
        {
            var subInfos = new List<SubQuotationCode>();
            foreach (var item in BasketComposModelInfos)
            {
                if (item.last_price < 0.00001m || item.pre_close_price < 0.00001m)
                    subInfos.Add(new SubQuotationCode
                    {
                        Code = item.StockCode,
                        StockCodeNo = item.StockCodeNo,
                        ExchangeNo = item.Exchange_no
                    });
            }
            QuotationDataCenter.Instance.ResetSubQuotation(subInfos, this);
        }


        /// <summary>
        /// Finds the first row with the same exchange and code; quotes for stocks not in the list
        /// only matter for the selected-row check at the end.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            //如果是在持仓界面收到的行情数据，更改持仓证券信息
            var sModel = BasketComposModelInfos.Where(p => p.Exchange_no == obj.ExchangeNo
            && p.StockCode == obj.Code).FirstOrDefault();
            if (sModel != null)
            {
                // Fields are filled only while last_price is still below the threshold, so the
                // first quote for a row sets its price, stop status and limit marker, and later
                // quotes leave them unchanged.
                if (sModel.last_price < 0.00001m)
                {
                    // Raw prices are scaled by PriceUnit, so NewPrice 12340 with PriceUnit 1000
                    // gives 12.34.
                    sModel.last_price = ((decimal)obj.stockData.NewPrice / obj.stockData.PriceUnit);
                    if (obj.stockData.StopFlag == 1)
                    {
                        sModel.StopStatus = "2";
                    }
                    else
                    {
                        sModel.StopStatus = "1";
                        // Marked "4" when the price is at or below DownPrice with no first-level
                        // buy count and a nonzero price; marked "3" when at or above UpPrice with
                        // no first-level sell count.
                        if (obj.stockData.NewPrice <= obj.stockData.DownPrice && obj.stockData.BuyCount1 == 0 && obj.stockData.NewPrice != 0)
                        {
                            sModel.LimitUpDownStatus = "4";
                            // Only SelectedItems is changed here; IsSelected and order fields are
                            // brought in line on the next Func_Compute.
                            if (KickUpDownStatus)
                                SelectedItems.Remove(sModel);
                        }
                        else if (obj.stockData.NewPrice >= obj.stockData.UpPrice && obj.stockData.SellCount1 == 0)
                        {
                            sModel.LimitUpDownStatus = "3";
                            if (KickUpDownStatus)
                                SelectedItems.Remove(sModel);
                        }
                        else
                        {
                            sModel.LimitUpDownStatus = "1";
                        }
                    }
                }
                // Previous close is also filled only once, when it is still below the threshold.
                if (sModel.pre_close_price < 0.00001m)
                {
                    sModel.pre_close_price = ((decimal)obj.stockData.PrevClose / obj.stockData.PriceUnit);
                }
            }

            //选中的证券，更改信息
            if (BasketComposModelInfo != null && obj.ExchangeNo == BasketComposModelInfo.Exchange_no && obj.Code == BasketComposModelInfo.StockCode)
                RealTimeData = new StockRealTime(BasketComposModelInfo.StockCodeNo, BasketComposModelInfo.StockName, obj.stockData, null, 0);
        }


        /// <summary>
        /// Kicking is on by default.
        /// </summary>
        bool kickStopStatus = true;
        /// <summary>
        /// Switching off re-adds rows marked "3" or "4" that are not stopped and not already
        /// selected by StockCodeNo; in both directions KickUpDown then applies the new mode.
        /// </summary>
        public bool KickUpDownStatus
        {
            get { return kickStopStatus; }
            set
            {
                if (kickStopStatus != value)
                {
                    SetProperty(ref kickStopStatus, value);
                    if (!value)
                    {
                        foreach (var item in BasketComposModelInfos)
                        {
                            if ((item.LimitUpDownStatus == "3" || item.LimitUpDownStatus == "4") && item.StopStatus != "2" && SelectedItems.FirstOrDefault(o => o.StockCodeNo == item.StockCodeNo) == null)
                                SelectedItems.Add(item);
                        }
                    }
                    KickUpDown(value);
                }
            }
        }

        /// <summary>
        /// Iterates a copy from ToList because rows are removed from SelectedItems inside the loop.
        /// With kick on, stopped and limit-marked rows are dropped; with it off only stopped rows
        /// are. Dropped rows get zero order fields and after-change values equal to the current
        /// position.
        /// </summary>
        private void KickUpDown(bool kick)
        {
            if (kick)
            {
                foreach (var item in SelectedItems.ToList())
                {
                    if (item.StopStatus == "2" || item.LimitUpDownStatus == "3" || item.LimitUpDownStatus == "4")
                    {
                        item.IsSelected = false;
                        item.order_qty = 0;
                        item.order_value = 0;
                        item.order_dir = 0;
                        item.posi_market_value_after_changed = item.posi_market_value;
                        item.posi_qty_after_changed = item.posi_qty;
                        SelectedItems.Remove(item);
                    }
                }
            }
            else
            {
                foreach (var item in SelectedItems.ToList())
                {
                    if (item.StopStatus == "2")
                    {
                        item.IsSelected = false;
                        item.order_qty = 0;
                        item.order_value = 0;
                        item.posi_market_value_after_changed = item.posi_market_value;
                        item.posi_qty_after_changed = item.posi_qty;
                        SelectedItems.Remove(item);
                    }
                }
            }
        }

        private decimal positionValue;
        public decimal PositionValue
        {
            get { return positionValue; }
            set { SetProperty(ref positionValue, value); }
        }

        /// <summary>
        /// Recomputes everything in order: apply kicking, sync selection and price per row, compute
        /// weights, size orders by quantity type, then rebuild totals and weights including the
        /// changes. It works on the existing rows and never reloads them.
        /// </summary>
        private void Func_Compute()
        {
            KickUpDown(KickUpDownStatus);
            PositionValue = 0;
            //买1
            //卖2
            int show_type = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKETFORM, "show_type", 0);
            // The sign applied to sell order values: setting 0 gives +1, any other value gives -1,
            // so a 1000-value sale counts as 1000 or -1000.
            if (show_type == 0)
                show_type = 1;
            else
                show_type = -1;
            // Setting 0 prices rows at previous close; any other value uses the last quoted price.
            int buy_price_type = ConfigCenter.Instance.GetConfigInt(ConfigType.BASKETFORM, "buy_price_type", 0);
            foreach (var item in BasketComposModelInfos)
            {
                // Membership is tested with BasketComposModelComparer, so selection is matched by
                // that comparer rather than by reference.
                if (SelectedItems.Contains(item, new BasketComposModelComparer()))
                {
                    item.IsSelected = true;
                    // Every selected row takes the command's single direction; unselected rows get
                    // direction 0 and are skipped by every sizing branch.
                    item.order_dir = basketCommand.Order_Dir;
                }
                else
                {
                    item.IsSelected = false;
                    item.order_dir = 0;
                }
                if (buy_price_type == 0)
                    item.price = item.pre_close_price;
                else
                    item.price = item.last_price;
                // order_qty is reset here, so rows the sizing branches skip end with no order and
                // unchanged positions.
                item.posi_market_value = (decimal)item.posi_qty * item.price;
                item.order_qty = 0;
                item.posi_qty_after_changed = item.posi_qty;
                item.posi_market_value_after_changed = item.posi_market_value;
                item.Profit_and_loss = item.posi_market_value - item.amount_to_cost;
                // With zero cost the ratio keeps its previous value.
                if (item.amount_to_cost != 0)
                {
                    item.Profit_and_loss_ratio = item.Profit_and_loss / item.amount_to_cost;
                }
                this.PositionValue += (decimal)item.posi_qty * item.price;
            }
            foreach (var item in BasketComposModelInfos)
            {
                if (PositionValue != 0)
                {
                    item.per_secu_posi_ratio = item.posi_market_value / this.PositionValue;
                }
                else
                    item.per_secu_posi_ratio = 0;
            }



            // Type 2 sizes by a percentage of held quantity, rounded to 100-share lots with
            // Math.Round's default to-even rule: 1000 shares at Volume 25 gives 250, 2.5 lots,
            // rounded to 2, so 200 shares.
            if (BasketCommand.QtyTypeInfo.Qty_type == 2)
            {
                foreach (var item in SelectedItems)
                {
                    if (item.order_dir == 1)
                    {
                        item.order_qty = Math.Round((decimal)((item.posi_qty * BasketCommand.Volume) / 100) / 100) * 100;
                        item.order_value = item.order_qty * item.price;
                        item.posi_qty_after_changed = item.posi_qty + item.order_qty;
                        item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                    }
                    else if (item.order_dir == 2)
                    {
                        // A percentage sell is capped at trade_avail_qty, like the other two
                        // sell cases.
                        item.order_qty = Math.Round((decimal)((item.posi_qty * BasketCommand.Volume) / 100) / 100) * 100;
                        // Sells are capped at the tradable quantity, so 300 computed against 200
                        // available becomes 200.
                        if (item.order_qty > item.trade_avail_qty)
                            item.order_qty = item.trade_avail_qty;
                        // Sell values carry the show_type sign, so with -1 they subtract from
                        // CommandAmount.
                        item.order_value = item.order_qty * item.price * show_type;
                        item.posi_qty_after_changed = item.posi_qty - item.order_qty;
                        item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                    }
                }

            }
            else if (BasketCommand.QtyTypeInfo.Qty_type == 3)
            {
                foreach (var item in SelectedItems)
                {
                    // A zero price falls back to previous close; if both are zero the method
                    // alerts and returns, leaving later rows, totals and CommandAmount uncomputed.
                    if (item.price == 0 && item.pre_close_price != 0)
                        item.price = item.pre_close_price;
                    else if (item.price == 0 && item.pre_close_price == 0)
                    {
                        Alert(item.StockCode + item.StockName + "买卖价格不能为0");
                        return;
                    }
                    if (item.order_dir == 1)
                    {
                        // Type 3 treats Volume as an amount per row: 10000 at price 12.5 is 800
                        // shares, 8 lots, so 800.
                        item.order_qty = Math.Round((decimal)BasketCommand.Volume / item.price / 100) * 100;
                        item.order_value = item.order_qty * item.price;
                        item.posi_qty_after_changed = item.posi_qty + item.order_qty;
                        item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                    }
                    else if (item.order_dir == 2)
                    {
                        item.order_qty = Math.Round((decimal)BasketCommand.Volume / item.price / 100) * 100;
                        // Same cap as above: a sell larger than trade_avail_qty is reduced to it.
                        if (item.trade_avail_qty - item.order_qty < 0)
                            item.order_qty = item.trade_avail_qty;
                        item.order_value = item.order_qty * item.price * show_type;
                        item.posi_qty_after_changed = item.posi_qty - item.order_qty;
                        item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                    }
                }
            }
            else if (BasketCommand.QtyTypeInfo.Qty_type == 4)
            {
                // Type 4 spreads a share of the account's cash across buys, or sells a percentage
                // of tradable quantity, depending on the command direction.
                decimal avail_value = 0m;
                if (basketCommand.Order_Dir == 1)
                {
                    // Volume percent of available cash, capped at the full amount: 100000 at
                    // Volume 50 gives 50000.
                    avail_value = (decimal)((BasketCommand.AccountInfo.Available * BasketCommand.Volume) / 100);
                    if (avail_value > (decimal)BasketCommand.AccountInfo.Available)
                        avail_value = (decimal)BasketCommand.AccountInfo.Available;
                    // Buy amounts are weighted by each row's share of this total: a row worth
                    // 30000 of 60000 gets 25000, at price 10 that is 2500 shares.
                    var posi_market_value = SelectedItems.Sum(o => o.posi_market_value);
                    foreach (var item in SelectedItems)
                    {
                        if (item.price == 0 && item.pre_close_price != 0)
                            item.price = item.pre_close_price;
                        else if (item.price == 0 && item.pre_close_price == 0)
                        {
                            Alert(item.StockCode + item.StockName + "买卖价格不能为0");
                            return;
                        }
                        if (item.order_dir == 1)
                        {
                            // With a zero total or price the row keeps order_qty 0 from the
                            // earlier reset.
                            if (posi_market_value != 0 && item.price != 0)
                            {
                                item.order_qty = Math.Round(avail_value * item.posi_market_value / posi_market_value / item.price / 100) * 100;
                            }
                            item.posi_qty_after_changed = item.posi_qty + item.order_qty;
                            item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                            item.order_value = item.order_qty * item.price;
                        }
                    }
                }
                else if (basketCommand.Order_Dir == 2)
                {
                    foreach (var item in SelectedItems)
                    {
                        if (item.order_dir == 2)
                        {
                            // Percentage of tradable quantity: 1500 at Volume 30 gives 450, 4.5
                            // lots, rounded to even 4, so 400 shares.
                            item.order_qty = Math.Round((decimal)item.trade_avail_qty * (decimal)BasketCommand.Volume / 100 / 100) * 100;
                            if (item.order_qty > item.trade_avail_qty)
                                item.order_qty = item.trade_avail_qty;
                            item.posi_qty_after_changed = item.posi_qty - item.order_qty;
                            item.posi_market_value_after_changed = item.posi_qty_after_changed * item.price;
                            item.order_value = item.order_qty * item.price * show_type;
                        }
                    }
                }
            }
            // Totals are rebuilt after sizing; rows no longer in SelectedItems, matched by
            // StockCodeNo, are reset so they add only their current value.
            PositionValue = 0m;
            PositionValue_after_changed = 0m;
            foreach (var item in BasketComposModelInfos)
            {
                if (SelectedItems.FirstOrDefault(o => o.StockCodeNo == item.StockCodeNo) == null)
                {
                    item.IsSelected = false;
                    item.order_qty = 0;
                    item.order_value = 0;
                    item.order_dir = 0;
                    item.posi_market_value_after_changed = item.posi_market_value;
                    item.posi_qty_after_changed = item.posi_qty;
                }
                // The pre-change total uses quantity times price, while the post-change total uses
                // each row's after-change value, so buys raise it and sells lower it.
                this.PositionValue += item.posi_qty * item.price;
                this.PositionValue_after_changed += item.posi_market_value_after_changed;
            }
            // Both weight sets fall back to 0 when their total is zero, so an empty or unpriced
            // list leaves no division by zero.
            foreach (var item in BasketComposModelInfos)
            {
                if (PositionValue != 0)
                {
                    item.per_secu_posi_ratio = item.posi_market_value / this.PositionValue;
                }
                else
                    item.per_secu_posi_ratio = 0;
                if (PositionValue_after_changed != 0)
                {
                    item.changed_per_secu_posi_ratio = item.posi_market_value_after_changed / this.PositionValue_after_changed;
                }
                else
                    item.changed_per_secu_posi_ratio = 0;
            }
            // Adding and removing a blank row raises two CollectionChanged notifications, so bound
            // views redraw the rows whose fields changed above.
            var nullModel = new BasketComposModel();
            BasketComposModelInfos.Add(nullModel);
            BasketComposModelInfos.Remove(nullModel);
            // Sum of selected order values; with show_type -1 sells count negative.
            BasketCommand.CommandAmount = (double)SelectedItems.Sum(o => o.order_value);
        }

        private decimal positionvalue_after_changed;
        public decimal PositionValue_after_changed
        {
            get { return positionvalue_after_changed; }
            set { SetProperty(ref positionvalue_after_changed, value); }
        }

        /// <summary>
        /// Every assignment publishes this view model on the EventAggregator, even when the value
        /// is unchanged.
        /// </summary>
        private StockRealTime _realTimeData;
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                SetProperty(ref _realTimeData, value);
                this.EventAggregator.GetEvent<PubSubEvent<PositionTransactionBasketCommandInfoViewMode>>().Publish(this);
            }
        }
    }
}
