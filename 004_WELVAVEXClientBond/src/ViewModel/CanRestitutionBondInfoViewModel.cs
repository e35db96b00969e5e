/*
 * Backs a grid of bond positions that carry a pledge code, and sends pledge orders from it in
 * batches. Loading sends two position queries whose callbacks merge rows into initListDate by
 * group, exchange, account, product and stock code. A waiting task polls the two done flags and
 * then publishes the sorted rows to Restitutioninfos on the UI thread. Position events from the
 * trading data center and a 30-second background poll, gated by isrefresh, keep the rows current.
 * DoOrder splits each positive entered quantity into chunks of at most MaxQty, confirms them,
 * shuffles them and hands them to a result dialog whose send callback issues one request per chunk
 * and matches each reply by SendID.
 */
using WELVAVEX.Client.Bond.Model;
using WELVAVEX.Client.Bond.ParamDialog.View;
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Bond.ViewModel
{
    public class CanRestitutionBondInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Set by SetRadGridView and used for the footer recalculation, the column settings and the
        /// export, so those paths depend on the view having called it.
        /// </summary>
        Telerik.Windows.Controls.RadGridView gridView;

        /// <summary>
        /// Gate for the periodic refresh: it stays false while a load or refresh waits for both
        /// query callbacks, so an overlapping refresh is skipped rather than queued.
        /// </summary>
        bool isrefresh = true;
        /// <summary>
        /// Rows gathered by the two query callbacks before they are published. InitBaseInfo
        /// replaces the list, but periodic refreshes keep merging into the same list, so rows added
        /// there persist.
        /// </summary>
        List<RestitutionModel> initListDate = new List<RestitutionModel>();
        public void Init()
        {
            try
            {
                InitBaseInfo();
                // Position events are attached after the load has started, and UnInit detaches
                // both.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionReceviedForImpawn += Instance_OnPositionsUpdated;

                // Starts the background thread that refreshes every 30 seconds.
                UpdateReImpawnQtyThreadStart();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("质押交易-转回质押-交易界面(init)" + ex);
            }


        }
        #region 基本信息
        private ObservableCollection<RestitutionModel> _restitutioninfos = new ObservableCollection<RestitutionModel>();
        //质押入库信息行信息。
        public ObservableCollection<RestitutionModel> Restitutioninfos
        {
            get { return _restitutioninfos; }
            set { SetProperty<ObservableCollection<RestitutionModel>>(ref _restitutioninfos, value); }
        }
        private ObservableCollection<RestitutionModel> _selectedReImpawnInfos = new ObservableCollection<RestitutionModel>();
        public ObservableCollection<RestitutionModel> SelectedReImpawnInfos { get { return _selectedReImpawnInfos; } }
        /// <summary>
        /// Set by ReqReList_OnReceviedCallBack and ReqAvailList_OnReceviedCallBack whether the
        /// reply succeeded or not, so the waiting loops can also finish after a failed reply.
        /// </summary>
        bool isdonegetAcc = false;
        bool isdonegetTrade = false;
        /// <summary>
        /// Direction code stamped on every order chunk and forwarded as order_dir by Send.
        /// </summary>
        const int nOrderDir = 22;
        ICommand _okCmd;
        public ICommand OkCommand
        {
            get
            {
                if (_okCmd == null)
                    _okCmd = new DelegateCommand(DoOrder);
                return _okCmd;
            }
        }
        long nTotalOrderQty;
        ICommand _refreshCmd;
        public ICommand RefreshCmd
        {
            get {
                if (_refreshCmd == null)
                    _refreshCmd = new DelegateCommand(RefreshInfos);
                return _refreshCmd;
            }
        }

        /// <summary>
        /// Requeries all positions in the data center, then starts a list refresh;
        /// GetReImpawnQtyForThread skips that refresh if one is still pending.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
            GetReImpawnQtyForThread();
        }

        /// <summary>
        /// Result dialog of the batch being sent. It is cleared once the dialog closes, so replies
        /// that arrive later update only the order objects.
        /// </summary>
        ParamDialog.ViewModel.DlgImpwanOrderResultInfoViewModel returnVM;
        /// <summary>
        /// orderConfirmInfos holds the chunks in creation order for the confirmation dialog.
        /// sendOrderInfos holds the same objects in shuffled order, and replies are looked up in
        /// it.
        /// </summary>
        List<OrderInfoRsp> orderConfirmInfos = new List<OrderInfoRsp>();
        List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();
        /// <summary>
        /// 输入数量变化的时候。
        /// </summary>
        /// <param name="info"></param>
        private void PutImpawnChange(RestitutionModel info)
        {
            // Queued on the dispatcher so the bound selection collection and the grid footers
            // change on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Zero keeps a row selected, and DoOrder drops it later. A null quantity compares
                // false and is removed, like a negative one. Only rows already in Restitutioninfos
                // can be added, which is why the add paths insert a row before hooking this
                // callback.
                if (info.PutImpawnQty >= 0)
                {
                    if (!_selectedReImpawnInfos.Contains(info) && Restitutioninfos.Contains(info))
                    {
                        _selectedReImpawnInfos.Add(info);
                    }
                }
                else
                {
                    _selectedReImpawnInfos.Remove(info);
                }

                UpdateCalculateAggregates(gridView);
            }));
        }

        /// <summary>
        /// Returns early with an alert when nothing is selected, when no positive quantity is
        /// entered, or when no batch number is obtained. Otherwise it builds the chunks, asks for
        /// confirmation and opens the result dialog that drives Send.
        /// </summary>
        void DoOrder()
        {
            if (SelectedReImpawnInfos != null && SelectedReImpawnInfos.Count > 0)
            {
                // Rows with a zero or null quantity stay selected but are left out of the order.
                List<RestitutionModel> infos = SelectedReImpawnInfos.Where(o => o.PutImpawnQty > 0).ToList();
                if (infos.Count > 0)
                {
                    // One batch number is shared by every chunk of this submission.
                    int nBatchNo = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().GetOrderBatchNo();
                    if (nBatchNo <= 0)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            Alert("获取批号失败！");
                        });
                        return;
                    }

                    orderConfirmInfos.Clear();
                    // SendID counts from 1 across all rows, so each chunk gets a tag that is
                    // unique within the batch and can be matched to its reply.
                    int nAllSendId = 0;
                    foreach (var info in infos)
                    {
                        long nAvailableOrderQty = Math.Abs((long)info.PutImpawnQty);
                        long nMaxOrderQty = info.MaxQty;
                        // The remainder goes first and full MaxQty chunks follow; the do-while
                        // always emits at least one order. Example: 250 with MaxQty 100 gives 50
                        // (250 % 100), leaving 200, then 100, leaving 100, then 100, leaving 0, so
                        // the orders are 50, 100, 100. With 30 and MaxQty 100, a single order of
                        // 30 is made.
                        do
                        {
                            nAllSendId++;
                            OrderInfoRsp order = new OrderInfoRsp();
                            order.Batch_no = nBatchNo;
                            order.SendID = nAllSendId;
                            order.Product_No = info.pd_no;
                            order.Product_Name = info.ProductName;
                            order.Exchange_no = info.exch_no;

                            order.ImpawnCode = info.ImpawnCode;
                            order.ImpawnCodeNo = info.ImpawnCodeNo;

                            order.StockCode = info.StockCode;
                            order.StockCodeNo = info.stock_code_no;
                            order.StockName = info.StockName;
                            order.Direction = nOrderDir;
                            order.Exch_group_No = info.exch_group_no;
                            order.Asset_account_No = info.asset_acco_no;
                            order.VolumeTotalOriginal = nAvailableOrderQty % nMaxOrderQty == 0 ? nMaxOrderQty : nAvailableOrderQty % nMaxOrderQty;
                            // Every chunk of a row carries the ratio times the row's whole entered
                            // quantity. Send does not pass this value on and sends an order_price
                            // of 1 instead.
                            order.LimitPrice = info.ImpawnRatio * info.PutImpawnQty.Value;
                            order.Exch_Group_Name = info.ExchGroupName;
                            order.OrderMsg = "订单发送中……";
                            order.Str_Temp = info.StrImpawnRatio;
                            nTotalOrderQty += order.VolumeTotalOriginal;
                            orderConfirmInfos.Add(order);

                            nAvailableOrderQty -= order.VolumeTotalOriginal;
                        }
                        while (nAvailableOrderQty >= nMaxOrderQty);
                    }

                    DlgImpwanOrderparamViewModel vm = new DlgImpwanOrderparamViewModel();
                    vm.ShowOrderInfoRsps(orderConfirmInfos);
                    bool? result = this.ShowDialog<DlgImpwanOrderparamView>(vm);
                    // Cancelling or closing the confirmation (false or null) stops here, before
                    // any request is sent.
                    if (result != true)
                        return;
                    // The ticks are truncated to int only to seed the generator.
                    Random random = new Random((int)DateTime.Now.Ticks);

                    sendOrderInfos.Clear();
                    foreach (OrderInfoRsp info in orderConfirmInfos)
                    {
                        // Inserting each chunk at a random index from 0 to the current count
                        // shuffles the send order; with three chunks, any of the six orders can
                        // result.
                        sendOrderInfos.Insert(random.Next(sendOrderInfos.Count + 1), info);
                    }

                    // Send is handed to the result dialog, which calls it to issue the requests.
                    // After ShowDialog returns, the OnSend handler is removed and returnVM is
                    // cleared, so later replies stop updating the view.
                    returnVM = new DlgImpwanOrderResultInfoViewModel(sendOrderInfos, Send, 0, 0, 0);
                    this.ShowDialog<DlgImpwanOrderResultInfoView>(returnVM);
                    returnVM.OnSend -= Send;
                    returnVM = null;
                    return;
                }
                Dispatcher.Invoke(new Action(() => { 
                Alert("请输入数量！");
                }));
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Alert("请选择行！");
            }));
        }

        /// <summary>
        /// Issues one asynchronous request per chunk in the list's order. Replies return to
        /// Order_OnReceviedCallBack, which pairs each reply with its chunk through StrTag.
        /// </summary>
        private void Send(List<OrderInfoRsp> orderinfolist)
        {
            foreach (OrderInfoRsp info in orderinfolist)
            {
                WELVAVEX.Client.DataCenter.Operator p = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_11DTO req = new ReqFunctdsecuL_4_11DTO(p.CommonDTO);

                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);

                req.exch_no = info.Exchange_no;
                // The pledge code, not the stock code, is the security that is ordered.
                req.stock_code = info.ImpawnCode;
                req.order_price = 1; //限价。
                req.exch_group_no = info.Exch_group_No;
                req.asset_acco_no = info.Asset_account_No;
                req.order_dir = info.Direction;
                req.order_qty = info.VolumeTotalOriginal;
                req.order_batch_no = info.Batch_no;
                req.order_oper_way = "22";//成交方式，质押解押。
                // SendID as text is the key that Order_OnReceviedCallBack uses to find this chunk
                // in sendOrderInfos.
                req.StrTag = info.SendID.ToString();

                string strErrString;
                p.TradeLogic.AsyncSend(req, out strErrString, Order_OnReceviedCallBack);
            }
        }

        private void Order_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself from the request so the handler does not run again for it.
            req.OnReceviedCallBack -= Order_OnReceviedCallBack;

            // Pairs the reply with its chunk through the SendID tag set in Send.
            OrderInfoRsp order = sendOrderInfos.Find(o => o.SendID.ToString() == req.StrTag);
            order.ReturnFlag = req.IsSuccess;
            if (req.IsSuccess)
            {
                order.OrderMsg = ("订单下达成功！");
            }
            else
            {
                order.OrderMsg = (req.ErrorMessage);
            }
            // Null-conditional because returnVM is cleared once the result dialog closes.
            returnVM?.UpDateView(order);
        }

        #endregion

        #region 数据请求。
        /// <summary>
        /// Starts a full load. The flags are reset before the waiting task starts, so it cannot see
        /// values left by an earlier load. Both queries then go out with row_count -1, and their
        /// callbacks fill a fresh initListDate.
        /// </summary>
        private void InitBaseInfo()
        {
            isdonegetAcc = false;
            isdonegetTrade = false;
            // isrefresh stays false until GetImpawnRatio publishes the rows, so the 30-second poll
            // skips while this load is pending.
            isrefresh = false;
            initListDate = new List<RestitutionModel>();
            WELVAVEX.Client.DataCenter.Operator p = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpdsecuL_3_37DTO reqReList = new ReqFuncpdsecuL_3_37DTO(p.CommonDTO);

            reqReList.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqReList.CommonDTO.function_code);
            reqReList.row_count = -1;

            ReqFunctdsecuL_2_37DTO req = new ReqFunctdsecuL_2_37DTO(p.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.row_count = -1;

            Task.Run(() => GetImpawnRatio());

            string strReturnMsg;
            p.TradeLogic.AsyncSend(reqReList, out strReturnMsg, ReqReList_OnReceviedCallBack);
            p.TradeLogic.AsyncSend(req, out strReturnMsg, ReqAvailList_OnReceviedCallBack);
        }

        /// <summary>
        /// Merges the 2_37 reply into initListDate for products that pass the account filter. A row
        /// with the same group, exchange, account, product and stock code is updated. Otherwise a
        /// row is created only when the stock is known, its type is 21 to 49, its pledge code is
        /// not blank and its pledge ratio is positive. Either reply can arrive first, so both
        /// callbacks create or update rows the same way.
        /// </summary>
        private void ReqAvailList_OnReceviedCallBack(ReqBaseDTO reqReList, LDFastMessageAdapter unpacker)
        {
            reqReList.OnReceviedCallBack -= ReqAvailList_OnReceviedCallBack;
            if (reqReList.IsSuccess)
            {
                List<FunctdsecuL_2_37Model> infos = TrdSecuAcco.GetFunctdsecuL_2_37Models(reqReList, unpacker);
                foreach (FunctdsecuL_2_37Model item in infos)
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(item.pd_no))
                    {
                        var info = initListDate.FirstOrDefault(o => o.exch_group_no == item.exch_group_no && o.exch_no == item.exch_no && o.asset_acco_no == item.asset_acco_no && o.pd_no == item.pd_no && o.stock_code_no == item.stock_code_no);
                        if (info == null)
                        { 
                            //如果这条股份数据不存在向仓位里添加，并更新质押数量。
                            StockCodeInfo stockinfo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                            if (stockinfo != null && stockinfo.StockType >= 21 && stockinfo.StockType <= 49 && stockinfo.ImpawnCode != null && stockinfo.ImpawnCode.Trim().Length > 0 && stockinfo.ImpawnRatio > 0.0)
                            {
                                //需要再去找相对于的冻结的受限质押。
                                var impawnLockInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.Exch_group_No == item.exch_group_no && o.Exchange_no == item.exch_no && o.AssetAccoNo == item.asset_acco_no && o.Product_No == item.pd_no && o.Stock_type == 27);
                                // AvaiLQty comes from the type-27 position with the same group,
                                // exchange, account and product. It is matched without the stock
                                // code, so all rows of a product share it, and it is 0 when no
                                // such position exists. The value is rounded to one decimal
                                // through text, e.g. 1234.56 becomes 1234.6.
                                double nPutImpawnQty =Convert.ToDouble(((impawnLockInfo?.Order_available_qty??0)).ToString("0.0"));
                                RestitutionModel initinfo = new RestitutionModel(item, stockinfo) { AvaiLQty = nPutImpawnQty };
                                initListDate.Add(initinfo);
                            }

                        }
                        else
                        {
                            info.UpdateInfo(item);
                        }

                    }
                }

            }
            // Set after success or failure, so the waiting loop can proceed.
            isdonegetTrade = true;
        }

        /// <summary>
        /// Same merge for the 3_37 reply, parsed through ProductSecuPosi; it sets isdonegetAcc when
        /// done.
        /// </summary>
        private void ReqReList_OnReceviedCallBack(ReqBaseDTO reqReList, LDFastMessageAdapter unpacker)
        {
            reqReList.OnReceviedCallBack -= ReqReList_OnReceviedCallBack;
            if (reqReList.IsSuccess)
            {
                List<FuncpdsecuL_3_37Model> infos = ProductSecuPosi.GetFuncpdsecuL_3_37Models(reqReList, unpacker);
                foreach (FuncpdsecuL_3_37Model item in infos)
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(item.pd_no))
                    {
                        RestitutionModel info = initListDate.FirstOrDefault(o => o.exch_group_no == item.exch_group_no && o.exch_no == item.exch_no && o.asset_acco_no == item.asset_acco_no && o.pd_no == item.pd_no && o.stock_code_no == item.stock_code_no);
                        if (info == null)
                        {//查询哪一条股份是在这里时不存在的

                            //如果这条股份数据不存在向仓位里添加，并更新质押数量。
                            StockCodeInfo stockinfo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                            if (stockinfo != null && stockinfo.StockType >= 21 && stockinfo.StockType <= 49 && stockinfo.ImpawnCode != null && stockinfo.ImpawnCode.Trim().Length > 0 && stockinfo.ImpawnRatio > 0.0)
                            {
                                //需要再去找相对于的冻结的受限质押。
                                var impawnLockInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.Exch_group_No == item.exch_group_no && o.Exchange_no == item.exch_no && o.AssetAccoNo == item.asset_acco_no && o.Product_No == item.pd_no && o.Stock_type == 27);
                                double nPutImpawnQty = Convert.ToDouble(((impawnLockInfo?.Order_available_qty ?? 0)).ToString("0.0"));
                                RestitutionModel initinfo = new RestitutionModel(item, stockinfo) { AvaiLQty = nPutImpawnQty };
                                initListDate.Add(initinfo);
                            }

                        }
                        else
                        {
                            info.UpdateInfo(item);
                        }

                    }
                }

            }
            isdonegetAcc = true;
        }


        /// <summary>
        /// Runs on a pool thread and spins in 5 ms sleeps until both callbacks have finished. The
        /// synchronous Invoke replaces Restitutioninfos, sorted by account and then stock code,
        /// before the queued BeginInvoke loop runs, so the loop walks the new collection. Each row
        /// then gets the PutImpawnChange hook and a starting quantity of its Impawn_Qty truncated
        /// to long, and isrefresh reopens the poll.
        /// </summary>
        private void GetImpawnRatio()
        {
            while (!isdonegetAcc || !isdonegetTrade)
            {
                Thread.Sleep(5);
            }
            myDispatachInvoke(() =>
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Restitutioninfos = new ObservableCollection<RestitutionModel>(
                        initListDate.OrderBy(o => o.asset_acco_no).ThenBy(o => o.stock_code_no));
                }));
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (RestitutionModel model in Restitutioninfos)
                    {
                        model.GetExpandInfo(PutImpawnChange);
                        model.PutImpawnQty = (long)model.Impawn_Qty;
                    }
                    isrefresh = true;
                }));
            });
        }


        #endregion

        #region  仓位变化。
        /// <summary>
        /// Applies each position in the batch through UpdatePosition.
        /// </summary>
        private void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            foreach (StockPositionInfoModel newPosition in newPositions)
            {
                UpdatePosition(newPosition);
            }
        }

        private void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            UpdatePosition(newPosition);
        }

        /// <summary>
        /// Applies one position change to the displayed rows. Only stock types 21 to 49 are
        /// considered, and the candidates are rows with the same group, exchange, account and
        /// product.
        /// </summary>
        private void UpdatePosition(StockPositionInfoModel newPosition)
        {
            myDispatachInvoke(() =>
            {

                if (newPosition.Stock_type >= 21 && newPosition.Stock_type <= 49)
                {
                    IEnumerable<RestitutionModel> findinfolist = Restitutioninfos.Where(p => p.exch_group_no == newPosition.Exch_group_No && p.exch_no == newPosition.Exchange_no && p.asset_acco_no == newPosition.AssetAccoNo && p.pd_no == newPosition.Product_No);
                    if (findinfolist != null)
                    {
                        // A row with the same stock code gets the expected-pledge quantity minus
                        // the unfrozen order quantity, e.g. 1000 minus 200 gives 800, and the
                        // footers are recalculated.
                        RestitutionModel findinfo = findinfolist.FirstOrDefault(p => p.stock_code_no == newPosition.StockCodeNo);
                        if (findinfo != null)
                        {
                            double npaystockqty = (newPosition.Exep_Put_Impawn - newPosition.Order_unfrozen_qty);
                            findinfo.UpdateInfo(npaystockqty);


                            UpdateCalculateAggregates(gridView);


                        }
                        else {
                            //如果是股份池冻结仓位的质押仓位发生变化。则改变该产品下所有质押仓位的质押仓位。
                            if (newPosition.Stock_type == 27)
                            {
                                // A type-27 position sets AvaiLQty on every row of that product.
                                // Where the value dropped, PutImpawnQty is assigned to itself so
                                // the model's setter runs again against the smaller value.
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    foreach (RestitutionModel info in findinfolist)
                                    {
                                        double noldqty = info.AvaiLQty;
                                        info.AvaiLQty = Convert.ToDouble(newPosition.Order_available_qty.ToString("0.0"));
                                        if (noldqty > info.AvaiLQty)
                                        {
                                            info.PutImpawnQty = info.PutImpawnQty;
                                        }
                                    }
                                }));
                            }
                            //否则是添加仓位，需要刷新界面。
                            else
                            {
                                // Any other position without a matching row becomes a new row.
                                AddNewDate(newPosition);
                            }
                        }
                    }
                    //如果不存在该产品则刷新界面。
                    else
                    {
                        if (newPosition.Stock_type != 27)
                        {
                            AddNewDate(newPosition);
                        }
                    }

                }
            });
        }


        /// <summary>
        /// Builds a row from a position when the product is allowed, the stock is known, its pledge
        /// code is not blank and its ratio is positive. The stock-type range is not checked again,
        /// because UpdatePosition already required 21 to 49.
        /// </summary>
        private void AddNewDate(StockPositionInfoModel newPosition)
        {
            if (!FilterAccountHelper.filterOrderAccountByPdNo(newPosition.Product_No))
            {
                return;
            }

            //如果这条股份数据不存在向仓位里添加，并更新质押数量。
            StockCodeInfo stockinfo = DataToNoMap.Instance.GetStockCodeByNo(newPosition.StockCodeNo);
            if (stockinfo != null && stockinfo.ImpawnCode != null && stockinfo.ImpawnCode.Trim().Length > 0 && stockinfo.ImpawnRatio > 0.0)
            {
                //需要再去找相对于的冻结的受限质押。
                var impawnLockInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.Exch_group_No == newPosition.Exch_group_No && o.Exchange_no == newPosition.Exchange_no && o.AssetAccoNo == newPosition.AssetAccoNo && o.Product_No == newPosition.Product_No && o.Stock_type == 27);
                double nPutImpawnQty = Convert.ToDouble(((impawnLockInfo?.Order_available_qty ?? 0)).ToString("0.0"));
                RestitutionModel initinfo = new RestitutionModel(newPosition, stockinfo) { AvaiLQty = nPutImpawnQty };
                // The row is added synchronously before the queued code hooks PutImpawnChange,
                // which only selects rows already in Restitutioninfos.
                Dispatcher.Invoke(new Action(() =>
                {
                    Restitutioninfos.Add(initinfo);
                }));
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    initinfo.GetExpandInfo(PutImpawnChange);
                    initinfo.PutImpawnQty = (long)initinfo.Impawn_Qty;
                }));
            }
        }
        #endregion


        //刷新线程
        ManualResetEvent stopPolling = new ManualResetEvent(false);
        /// <summary>
        /// A new event is created for each start, and UnInit sets the event held in stopPolling.
        /// </summary>
        private void UpdateReImpawnQtyThreadStart()
        {
            stopPolling = new ManualResetEvent(false);
            new Thread(UpdateReImpawnQty) { IsBackground = true }.Start();
        }
        /// <summary>
        /// 每隔30秒
        /// </summary>
        private void UpdateReImpawnQty()
        {
            // The loop keeps its own reference, so it watches the event it started with even if
            // the field is later replaced.
            ManualResetEvent stop = stopPolling;
            // WaitOne returns false after each 30-second timeout, which triggers a refresh, and
            // true once the event is set, which ends the loop.
            while (!stop.WaitOne(30 * 1000))
            {
                GetReImpawnQtyForThread();
            }
        }

        /// <summary>
        /// Refreshes without rebuilding the list, and returns at once while isrefresh is false.
        /// Otherwise it resets the flags and resends both queries, whose callbacks merge into the
        /// existing initListDate. It then starts a thread that waits for both replies.
        /// </summary>
        private void GetReImpawnQtyForThread()
        {
            if (!isrefresh)
            {
                return;
            }
            isrefresh = false;
            isdonegetAcc = isdonegetTrade = false;
            WELVAVEX.Client.DataCenter.Operator p = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpdsecuL_3_37DTO reqReList = new ReqFuncpdsecuL_3_37DTO(p.CommonDTO);

            reqReList.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqReList.CommonDTO.function_code);
            reqReList.row_count = -1;

            ReqFunctdsecuL_2_37DTO req = new ReqFunctdsecuL_2_37DTO(p.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.row_count = -1;

            new Thread(GetImpawnRatioForThread) { IsBackground = true }.Start();

            string strReturnMsg;
            p.TradeLogic.AsyncSend(reqReList, out strReturnMsg, ReqReList_OnReceviedCallBack);
            p.TradeLogic.AsyncSend(req, out strReturnMsg, ReqAvailList_OnReceviedCallBack);
        }

        /// <summary>
        /// After both replies arrive, pushes rows to the UI that have a non-blank pledge code and a
        /// stock type from 21 to 49 other than 27, then reopens the gate.
        /// </summary>
        private  void GetImpawnRatioForThread()
        {
            while (!isdonegetAcc || !isdonegetTrade)
            {
                Thread.Sleep(5);
            }
            foreach (RestitutionModel model in initListDate)
            {
                if (model.ImpawnCode != null && model.ImpawnCode.Trim().Length != 0 && model.StockType >= 21 && model.StockType <= 49 && model.StockType != 27)
                {
                    UpdatePositionForThread(model);
                }
            }
            isrefresh = true;
        }

        /// <summary>
        /// Updates the displayed row with the same key from the refreshed model on the UI thread.
        /// When the product has no row with that stock code, the model is added as a new row
        /// instead.
        /// </summary>
        private void UpdatePositionForThread(RestitutionModel item)
        {
            myDispatachInvoke(() =>
            {

                IEnumerable<RestitutionModel> findinfolist = Restitutioninfos.Where(p => p.exch_group_no == item.exch_group_no && p.exch_no == item.exch_no && p.asset_acco_no == item.asset_acco_no && p.pd_no == item.pd_no);
                if (findinfolist != null)
                {
                    RestitutionModel findinfo = findinfolist.FirstOrDefault(p => p.stock_code_no == item.stock_code_no);
                    if (findinfo != null)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            findinfo.UpdateInfo(item);

                        }));
                    }
                    else
                    {
                        //如果那只股票已经没有了则查询该账户下的是有数量，股份代码质押代码与质押比例添加股票信息
                        AddNewDateForThread(item);
                    }

                }
                //如果不存在该产品则刷新界面。
                else
                {
                    if (item.StockType != 27)
                    {
                        AddNewDateForThread(item);
                    }
                }

            });
        }

        /// <summary>
        /// Unlike AddNewDate, this adds the refreshed model instance itself, after setting its
        /// AvaiLQty from the product's type-27 position (0 if there is none).
        /// </summary>
        private void AddNewDateForThread(RestitutionModel item)
        {
            if (!FilterAccountHelper.filterOrderAccountByPdNo(item.pd_no))
            {
                return;
            }
            //需要再去找相对于的冻结的受限质押。
            var impawnLockInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.Exch_group_No == item.exch_group_no && o.Exchange_no == item.exch_no && o.AssetAccoNo == item.asset_acco_no && o.Product_No == item.pd_no && o.Stock_type == 27);
            double nPutImpawnQty = Convert.ToDouble(((impawnLockInfo?.Order_available_qty ?? 0)).ToString("0.0"));
            item.AvaiLQty = nPutImpawnQty;

            // Same order as AddNewDate: the row is added before PutImpawnChange is hooked.
            Dispatcher.Invoke(new Action(() =>
            {
                Restitutioninfos.Add(item);
            }));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                item.GetExpandInfo(PutImpawnChange);
                item.PutImpawnQty = (long)item.Impawn_Qty;
            }));

        }

        #region button check
        /// <summary>
        /// The view must call this before the footer, column and export paths run, since they all
        /// use gridView. The layout key matches the one DoCustomColumn uses.
        /// </summary>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("CanRestitutionBondInfoView", gridView);
        }		

        ICommand customColumnsCommand = null;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Opens the column settings dialog for the same layout key and grid.
            GridParamDlgViewModel viewmodel = new GridParamDlgViewModel("CanRestitutionBondInfoView", gridView);
            this.ShowDialog<GridParamDlgView>(viewmodel);
        }

		ICommand _exportDataCommand = null;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
			GridViewExportHelper gridViewExportHelper = new GridViewExportHelper();
            gridViewExportHelper.Export(gridView, this);
        }
        #endregion

        /// <summary>
        /// Detaches both position events and signals the polling thread to end.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionReceviedForImpawn -= Instance_OnPositionsUpdated;
            // The polling thread checks the event only at its wait, so a refresh already in
            // progress finishes before the thread exits.
            stopPolling.Set();

            base.UnInit();

        }
    }
}
