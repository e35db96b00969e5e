/*
 * Shows the futures and spot orders that belong to the batches picked in a summary view, and lets
 * the user cancel, add to, or cancel-and-replace selected orders. The constructor loads the saved
 * spot pricing settings, fills both lists and subscribes to order pushes and to the batch-click
 * and stop-work events. GetBatchNo reloads both lists each time the batch selection changes. Both
 * lists keep only orders whose Oper_Kind is "36" and whose Batch_no is in BatchNos, and each kept
 * order registers its contract in listsubs, which is handed to the quotation center after every
 * change. The three commands check operator rights and order status, then build models and either
 * open a dialog or send requests; UnInit saves settings and detaches every handler the constructor
 * attached.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Extensions;
using LDsdkDefineEx;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack so that it can be passed to ResetSubQuotation as the callback for
    /// the contracts in listsubs.
    /// </summary>
    public class FutuSpotHedgingDetailOrderViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region Properties

        /// <summary>
        /// Backing list for the futures grid. GetFutuOrderInfos replaces it as a whole, sorted by
        /// OrderId descending, and the push handlers insert new orders at index 0, so the newest
        /// order stays on top either way.
        /// </summary>
        private ObservableCollection<OrderInfo> _FutuOrderList = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> FutuOrderList
        {
            get { return _FutuOrderList; }
            set
            {
                SetProperty(ref _FutuOrderList, value);
            }
        }

        /// <summary>
        /// Futures orders the user has selected. The cancel, add and cancel-and-replace commands
        /// read only this collection. It has no setter, so the same instance lasts as long as the
        /// view model.
        /// </summary>
        private ObservableCollection<OrderInfo> _SelectedFutuOrders = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectedFutuOrders
        {
            get { return _SelectedFutuOrders; }
        }

        /// <summary>
        /// Spot counterpart of FutuOrderList, filled by GetSpotOrderInfos and grown by
        /// UpdateSpotOrderInfo under the same rules.
        /// </summary>
        private ObservableCollection<OrderInfo> _SpotOrderList = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SpotOrderList
        {
            get { return _SpotOrderList; }
            set
            {
                SetProperty(ref _SpotOrderList, value);
            }
        }

        /// <summary>
        /// Selected spot orders, read alongside SelectedFutuOrders by all three commands; like that
        /// collection, its instance never changes.
        /// </summary>
        private ObservableCollection<OrderInfo> _SelectedSpotOrders = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectedSpotOrders
        {
            get { return _SelectedSpotOrders; }
        }

        /// <summary>
        /// GetSpotPriceTypeList fills this once with eleven fixed entries. DoCancelAdd's switch has
        /// one case for each PriceTypeNo from 1 through 11.
        /// </summary>
        private ObservableCollection<ContractPriceType> _SpotPriceTypeList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> SpotPriceTypeList
        {
            get { return _SpotPriceTypeList; }
            set
            {
                SetProperty(ref _SpotPriceTypeList, value);
            }
        }

        /// <summary>
        /// Chosen pricing level for spot cancel-and-replace. DoCancelAdd reads it, and
        /// SaveSetConfig stores only its PriceTypeNo.
        /// </summary>
        private ContractPriceType _SpotPriceType;
        public ContractPriceType SpotPriceType
        {
            get { return _SpotPriceType; }
            set
            {
                // The event below is published on every set, even when the same value is set
                // again. It reads SpotPriceType.PriceTypeNo, so assigning null would throw here.
                SetProperty(ref _SpotPriceType, value);
                
                // 国内选中时也设置国内单参数
                EventAggregator.GetEvent<PubSubEvent<SelectedOrderDetailSpotPriceTypeEventArg>>().Publish(new SelectedOrderDetailSpotPriceTypeEventArg()
                {
                    SpotPriceType = SpotPriceType.PriceTypeNo,
                    SpotPriceDeviation = SpotPriceDeviation
                });
            }
        }

        /// <summary>
        /// Percent applied to the spot price in DoCancelAdd: the price is multiplied by (100 +
        /// deviation) / 100, so 2 raises it by 2% and -1 lowers it by 1%.
        /// </summary>
        private double _SpotPriceDeviation;
        public double SpotPriceDeviation
        {
            get { return _SpotPriceDeviation; }
            set
            {
                // Unlike the SpotPriceType setter, this one publishes only on a real change, so
                // assigning the current value again sends nothing.
                if (_SpotPriceDeviation != value)
                {
                    SetProperty(ref _SpotPriceDeviation, value);

                    // 国内选中时也设置国内单参数
                    EventAggregator.GetEvent<PubSubEvent<SelectedOrderDetailSpotPriceTypeEventArg>>().Publish(new SelectedOrderDetailSpotPriceTypeEventArg()
                    {
                        SpotPriceType = SpotPriceType.PriceTypeNo,
                        SpotPriceDeviation = SpotPriceDeviation
                    });
                }
            }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// Settings template. The constructor replaces it with the server copy,
        /// GetSpotPriceTypeList reads the initial spot pricing from it, and SaveSetConfig writes it
        /// back.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Key used both to load and to save the template, so both calls address the same stored
        /// record.
        /// </summary>
        private ConfigType configtype = ConfigType.FutuSpotHedgingSumRedDropDetailOrderView;
        public FutuSpotHedgingDetailOrderViewModel()
        {
            // Must run before GetSpotPriceTypeList, which takes the initial price type and
            // deviation from st.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            GetSpotPriceTypeList();
            // listsubs starts empty so that the two loaders below collect only the contracts of
            // the orders they keep; the whole set is then handed to the quotation center with this
            // view model as callback. BatchNos is still empty at this point, so both loaders keep
            // no orders until the first batch click arrives.
            listsubs = new List<SubQuotationCode>();
            GetFutuOrderInfos();
            GetSpotOrderInfos();
            QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);

            // Pushes from both trading centers go to the handlers below, and UnInit removes these
            // same four. A handler left attached would keep this view model referenced by the
            // singleton centers.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied += Instance_OnFutuOrderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated += Instance_OnFutuOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnSpotOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnSpotOrderInfosUpdated;
            // Prism subscriptions: GetBatchNo reloads the lists on a batch click, and ForceToSave
            // stores settings on stop work. UnInit unsubscribes both.
            EventAggregator.GetEvent<PubSubEvent<FutuSpotSumOrderClickEventArg>>().Subscribe(GetBatchNo);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Batch numbers whose orders are shown. Every filter in this class tests Batch_no against
        /// this list, and each batch click replaces it rather than merging into it.
        /// </summary>
        List<int> BatchNos = new List<int>();
        /// <summary>
        /// Reload path: takes the clicked batch list, empties listsubs, rebuilds both order lists,
        /// then resubscribes quotations for exactly the contracts now shown. An empty batch list
        /// leaves both grids empty.
        /// </summary>
        private void GetBatchNo(FutuSpotSumOrderClickEventArg obj)
        {
            BatchNos = obj.BatchNos;
            listsubs = new List<SubQuotationCode>();
            GetFutuOrderInfos();
            GetSpotOrderInfos();
            QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
        }
        /// <summary>
        /// Persists the current spot price type number and deviation under configtype. UnInit and
        /// ForceToSave call it, and it needs SpotPriceType to be non-null.
        /// </summary>
        public void SaveSetConfig()
        {
            // Only the number is stored; on the next load GetSpotPriceTypeList maps it back to a
            // list entry.
            st.SpotPriceType = SpotPriceType.PriceTypeNo;
            st.SpotPriceDeviation = SpotPriceDeviation;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// 强制保存布局
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            // Same save as UnInit, but the subscriptions stay attached, so the view keeps working
            // after the stop-work event.
            SaveSetConfig();
        }

        /// <summary>
        /// Saves first, while SpotPriceType and the deviation still hold the user's values. It then
        /// detaches the four order handlers and the two Prism subscriptions so that no push reaches
        /// a closed view; base.UnInit runs last.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied -= Instance_OnFutuOrderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfosUpdated -= Instance_OnFutuOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnSpotOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnSpotOrderInfosUpdated;
            EventAggregator.GetEvent<PubSubEvent<FutuSpotSumOrderClickEventArg>>().Unsubscribe(GetBatchNo);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }
        #endregion
        #region 现货买入方式
        /// <summary>
        /// The order of the Add calls is the order shown in the drop-down. The numbers are the keys
        /// that SaveSetConfig stores and DoCancelAdd switches on, so changing a number changes both
        /// which saved setting maps to the entry and which price formula it uses.
        /// </summary>
        private void GetSpotPriceTypeList()
        {
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 6, PriceTypeName = "最新价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 5, PriceTypeName = "对手盘1" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 4, PriceTypeName = "对手盘2" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "对手盘3" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "对手盘4" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "对手盘5" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 7, PriceTypeName = "本方盘1" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 8, PriceTypeName = "本方盘2" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 9, PriceTypeName = "本方盘3" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 10, PriceTypeName = "本方盘4" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 11, PriceTypeName = "本方盘5" });

            // If the saved number matches no entry, the first entry is used, because both the
            // setter and DoCancelAdd read PriceTypeNo from SpotPriceType.
            SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.SpotPriceType) ?? SpotPriceTypeList.First();
            // Set after SpotPriceType, so the SpotPriceType setter has already published with a
            // deviation of 0. This line publishes a second time only if the saved deviation is not
            // 0.
            SpotPriceDeviation = st.SpotPriceDeviation;
        }
        #endregion
        #region 期货成交
        /// <summary>
        /// Single futures push: filter and maybe insert the order, resubscribe quotations with the
        /// possibly larger listsubs, then refresh the futures grid's aggregates.
        /// </summary>
        private void Instance_OnFutuOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateFutuOrderInfo(obj);
                QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
                UpdateCalculateAggregates(FutuGridView);
            });
        }
        /// <summary>
        /// Batch futures push: same steps as the single-order handler, but quotations are
        /// resubscribed and aggregates recomputed once after the whole list, not once per order.
        /// </summary>
        private void Instance_OnFutuOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateFutuOrderInfo(item);
                }
                QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
                UpdateCalculateAggregates(FutuGridView);
            });
        }
        /// <summary>
        /// Adds an order only if it passes the Oper_Kind "36" and batch filter and its OrderId is
        /// not already listed. An order already present is not replaced by the pushed object.
        /// </summary>
        private void UpdateFutuOrderInfo(OrderInfo obj)
        {
            if (obj.Oper_Kind != "36" || !BatchNos.Contains(obj.Batch_no))
            {
                return;
            }
            var order = FutuOrderList.FirstOrDefault(p => p.OrderId == obj.OrderId);

            if (order == null)
            {
                // Dispatcher.Invoke runs the change to the bound collection on the UI thread.
                // Inserting at 0 keeps the newest order first.
                Dispatcher.Invoke(() =>
                {
                    FutuOrderList.Insert(0, obj);
                    AddSubQuotationCode(obj.StockCodeNo, obj.StockCode, obj.Exchange_no);
                });
            }


        }
        /// <summary>
        /// Full futures load: filters the center's current orders the same way UpdateFutuOrderInfo
        /// does, registers each kept contract by InstrumentID, and swaps in a new collection sorted
        /// by OrderId descending. For example, kept ids 5, 9 and 7 are shown as 9, 7, 5.
        /// </summary>
        private void GetFutuOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                // Assigning an empty collection first clears the grid before the sorted result is
                // assigned at the end.
                FutuOrderList = new ObservableCollection<OrderInfo>();
                List<OrderInfo> _orderInfos = new List<OrderInfo>();
                TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos();
                foreach (var o in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos())
                {
                    if (o.Oper_Kind != "36" || !BatchNos.Contains(o.Batch_no))
                        continue;
                    _orderInfos.Add(o);
                    AddSubQuotationCode(o.StockCodeNo, o.InstrumentID, o.Exchange_no);
                }
                // A new collection is assigned instead of filling the old one, so the grid
                // receives one property change rather than one notification per order.
                FutuOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p=>p.OrderId));
            });
        }
        #endregion
        #region 国内成交
        /// <summary>
        /// Single spot push: same steps as the futures handler, applied to SpotOrderList and the
        /// spot grid.
        /// </summary>
        private void Instance_OnSpotOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateSpotOrderInfo(obj);
                QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
                UpdateCalculateAggregates(SpotGridView);
            });
        }
        /// <summary>
        /// Batch spot push: processes every order first, then resubscribes quotations and
        /// recomputes the spot aggregates once.
        /// </summary>
        private void Instance_OnSpotOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateSpotOrderInfo(item);
                }
                QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
                UpdateCalculateAggregates(SpotGridView);
            });
        }
        /// <summary>
        /// Applies the same Oper_Kind, batch and duplicate-OrderId rules as UpdateFutuOrderInfo,
        /// but to SpotOrderList, and registers the contract by StockCode.
        /// </summary>
        private void UpdateSpotOrderInfo(OrderInfo obj)
        {
            if (obj.Oper_Kind != "36" || !BatchNos.Contains(obj.Batch_no))
            {
                return;
            }
            var order = SpotOrderList.FirstOrDefault(p => p.OrderId == obj.OrderId);

            if (order == null)
            {
                Dispatcher.Invoke(() =>
                {
                    SpotOrderList.Insert(0, obj);
                    AddSubQuotationCode(obj.StockCodeNo, obj.StockCode, obj.Exchange_no);
                });
            }


        }
        /// <summary>
        /// Unlike the futures load, this one checks the returned bag for null; a null bag leaves an
        /// empty list. The final assignment goes through Dispatcher.Invoke.
        /// </summary>
        private void GetSpotOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                SpotOrderList = new ObservableCollection<OrderInfo>();
                List<OrderInfo> _orderInfos = new List<OrderInfo>();
                // ConcurrentBag enumeration order is not defined, so the kept orders are sorted by
                // OrderId before display.
                ConcurrentBag<OrderInfo> infos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
                if (null != infos)
                {
                    foreach (var o in infos)
                    {
                        if (o.Oper_Kind != "36" || !BatchNos.Contains(o.Batch_no))
                            continue;
                        _orderInfos.Add(o);
                        AddSubQuotationCode(o.StockCodeNo, o.StockCode, o.Exchange_no);
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    SpotOrderList = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
                });
            });
        }
        #endregion
        /// <summary>
        /// Contracts whose quotes are wanted. Each full load rebuilds it, push handlers grow it,
        /// and the whole list is passed to ResetSubQuotation after every change.
        /// </summary>
        List<SubQuotationCode> listsubs = new List<SubQuotationCode>();
        /// <summary>
        /// Appends a contract only if no entry already has the same StockCodeNo, code and exchange
        /// number, so two orders on one contract add a single entry. The check is a linear scan on
        /// every call.
        /// </summary>
        private void AddSubQuotationCode(int StockCodeNo, string StockCode, int ExchangeNo)
        {
            if (listsubs.FirstOrDefault(o => o.StockCodeNo == StockCodeNo && o.Code == StockCode && o.ExchangeNo == ExchangeNo) != null)
                return;
            listsubs.Add(new SubQuotationCode() { StockCodeNo = StockCodeNo, Code = StockCode, ExchangeNo = ExchangeNo });
        }
        #region 表格相关方法
        /// <summary>
        /// Futures grid supplied by the view. The column and export commands and
        /// UpdateCalculateAggregates use whatever this field holds, so it stays null until
        /// SetFutuRadGridView is called.
        /// </summary>
        RadGridView FutuGridView;
        /// <summary>
        /// Stores the grid and applies the layout saved under the futures key. DoFutuCustomColumn
        /// uses the same key, so both address one layout.
        /// </summary>
        public void SetFutuRadGridView(RadGridView grid)
        {
            FutuGridView = grid;
            GridFieldManager.InitGridField("FutuSpotHedgingDetailOrderViewForFutu", FutuGridView);
        }
        /// <summary>
        /// Created lazily on the first get and reused afterwards, so every binding receives the
        /// same command instance; the other commands in this class follow the same pattern.
        /// </summary>
        private ICommand _FutuCustomColumnsCommand;
        public ICommand FutuCustomColumnsCommand
        {
            get
            {
                if (_FutuCustomColumnsCommand == null)
                {
                    _FutuCustomColumnsCommand = new DelegateCommand(DoFutuCustomColumn);
                }
                return _FutuCustomColumnsCommand;
            }
        }
        /// <summary>
        /// Opens the column settings dialog for the futures grid under the same layout key used by
        /// SetFutuRadGridView.
        /// </summary>
        private void DoFutuCustomColumn()
        {
            GridParamDlgViewModel VM = new GridParamDlgViewModel("FutuSpotHedgingDetailOrderViewForFutu", FutuGridView, null);
            ShowDialog<GridParamDlgView>(VM);
        }

        private ICommand _FutuExportDataCommand;
        public ICommand FutuExportDataCommand
        {
            get
            {
                if (_FutuExportDataCommand == null)
                {
                    _FutuExportDataCommand = new DelegateCommand(DoFutuExportData);
                }
                return _FutuExportDataCommand;
            }
        }
        /// <summary>
        /// Exports the futures grid through a new helper, passing this view model along with the
        /// grid.
        /// </summary>
        private void DoFutuExportData()
        {
            new GridViewExportHelper().Export(FutuGridView, this);
        }


        /// <summary>
        /// Spot grid supplied by the view; the spot commands and UpdateCalculateAggregates use it
        /// the same way FutuGridView is used, with its own layout key.
        /// </summary>
        RadGridView SpotGridView;

        /// <summary>
        /// Stores the spot grid and applies the layout saved under the spot key. DoSpotCustomColumn
        /// uses the same key.
        /// </summary>
        public void SetSpotRadGridView(RadGridView grid)
        {
            SpotGridView = grid;
            GridFieldManager.InitGridField("FutuSpotHedgingDetailOrderViewForSpot", SpotGridView);
        }
        private ICommand _SpotCustomColumnsCommand;
        public ICommand SpotCustomColumnsCommand
        {
            get
            {
                if (_SpotCustomColumnsCommand == null)
                {
                    _SpotCustomColumnsCommand = new DelegateCommand(DoSpotCustomColumn);
                }
                return _SpotCustomColumnsCommand;
            }
        }
        /// <summary>
        /// Opens the column settings dialog for the spot grid under the spot layout key.
        /// </summary>
        private void DoSpotCustomColumn()
        {
            GridParamDlgViewModel VM = new GridParamDlgViewModel("FutuSpotHedgingDetailOrderViewForSpot", SpotGridView, null);
            ShowDialog<GridParamDlgView>(VM);
        }

        private ICommand _SpotExportDataCommand;
        public ICommand SpotExportDataCommand
        {
            get
            {
                if (_SpotExportDataCommand == null)
                {
                    _SpotExportDataCommand = new DelegateCommand(DoSpotExportData);
                }
                return _SpotExportDataCommand;
            }
        }
        /// <summary>
        /// Exports the spot grid through a new helper, passing this view model along with the grid.
        /// </summary>
        private void DoSpotExportData()
        {
            new GridViewExportHelper().Export(SpotGridView, this);
        }
        #endregion
        #region 易盛撤单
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
        /// Cancel flow. Each selected order first passes an operator check: when CanOrderOrther is
        /// set, its Operator_no must be in the allowed list; otherwise it must equal the logged-in
        /// operator's number. Orders that fail are counted. Orders in status "3", "4", "6", "7",
        /// "8", "9" or "a" are then skipped without being counted. The rest become models marked as
        /// awaiting confirmation.
        /// </summary>
        private void DoCancel()
        {
            if (SelectedFutuOrders.Count == 0 && SelectedSpotOrders.Count == 0)
            {
                Alert("请选择要撤销的订单");
                return;
            }
            // Operator info is read once here, and its CommonDTO seeds every cancel request sent
            // below.
            var o = OperatorManager.Instance.GetOperatorInfo();

            List<FutuSpotOrderCancelModel> FutuSpotOrderCancelModels = new List<FutuSpotOrderCancelModel>();
            List<FutuSpotOrderCancelModel> SpotOrderCancelModels = new List<FutuSpotOrderCancelModel>();
            // Counts only operator-check rejections, not status skips, so the messages at the end
            // can tell the two causes apart.
            int count = 0;
            foreach (var order in SelectedFutuOrders)
            {
                // Fetched inside the loop, so the allowed list is read again for every selected
                // order.
                int[] effectPdNoList = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                if (ConfigCenter.Instance.CanOrderOrther)
                {
                    if (!effectPdNoList.Contains(order.Operator_no))
                    {
                        count++;
                        continue;
                    }
                }
                else
                {
                    if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        count++;
                        continue;
                    }
                }
                // Status skip list shared by DoCancel and DoCancelAdd. DoAdditional accepts only
                // "4", "7" and "8" from this list.
                if (order.OrderStatus == "3" || order.OrderStatus == "4" || order.OrderStatus == "6" || order.OrderStatus == "7" || order.OrderStatus == "8" || order.OrderStatus == "9" || order.OrderStatus == "a")
                    continue;
                FutuSpotOrderCancelModels.Add(new FutuSpotOrderCancelModel
                {
                    Product = order.Product_Name,
                    Account = order.Asset_Account_Name,
                    ExchangeGroup = order.Exch_Group_Name,
                    Order_Id = order.OrderId,
                    StockCode = order.InstrumentID,
                    StockName = order.StockName,
                    OpenClose = order.CombOffsetFlag,
                    Order_dir = order.Direction,
                    Order_qty = order.VolumeTotalOriginal,
                    Order_Date = order.Order_Date,
                    Order_price = order.LimitPrice,
                    OrderMsg = "待确认撤单"
                });
            }
            // Spot pass with the same checks. The model carries StockCode and the exchange number
            // and name in place of InstrumentID and the offset flag.
            foreach (var order in SelectedSpotOrders)
            {
                int[] effectPdNoList = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                if (ConfigCenter.Instance.CanOrderOrther)
                {
                    if (!effectPdNoList.Contains(order.Operator_no))
                    {
                        count++;
                        continue;
                    }
                }
                else
                {
                    if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        count++;
                        continue;
                    }
                }
                if (order.OrderStatus == "3" || order.OrderStatus == "4" || order.OrderStatus == "6" || order.OrderStatus == "7" || order.OrderStatus == "8" || order.OrderStatus == "9" || order.OrderStatus == "a")
                    continue;
                SpotOrderCancelModels.Add(new FutuSpotOrderCancelModel
                {
                    Product = order.Product_Name,
                    Account = order.Asset_Account_Name,
                    ExchangeGroup = order.Exch_Group_Name,
                    Order_Id = order.OrderId,
                    StockCode = order.StockCode,
                    StockName = order.StockName,
                    Exchange_no = order.Exchange_no,
                    Exchange_name =order.Exchange_name,
                    Order_dir = order.Direction,
                    Order_qty = order.VolumeTotalOriginal,
                    Order_Date = order.Order_Date,
                    Order_price = order.LimitPrice,
                    OrderMsg = "待确认撤单"
                });
            }

            // Nothing is eligible. If every selected order failed the operator check, the operator
            // message is shown; otherwise at least one was skipped for its status. For example,
            // three selected orders with two failing the operator check and one in status "6" give
            // count 2 against 3, so the status message is shown.
            if (FutuSpotOrderCancelModels.Count == 0 && SpotOrderCancelModels.Count == 0)
            {
                if (count == SelectedFutuOrders.Count + SelectedSpotOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法撤单");
                return;
            }
            // The flag is read with a default of true, so a missing setting means the confirmation
            // dialog is shown. The dialog receives the prepared models, and nothing is sent from
            // here.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.OrderCtrlParam, "befor_cancel_confirm", true))
            {
                FutuSpotOrderCancelDlgViewModel VM = new FutuSpotOrderCancelDlgViewModel(FutuSpotOrderCancelModels, SpotOrderCancelModels);
                ShowDialog<FutuSpotOrderCancelDlgView>(VM);
            }
            else
            {
                // Without confirmation, the same operator and status checks run again on the
                // selections, and one request is sent for each order that passes, carrying that
                // order's date and id.
                foreach (var order in SelectedFutuOrders)
                {
                    int[] effectPdNoList = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                    if (ConfigCenter.Instance.CanOrderOrther)
                    {
                        if (!effectPdNoList.Contains(order.Operator_no))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            continue;
                        }
                    }
                    if (order.OrderStatus == "3" || order.OrderStatus == "4" || order.OrderStatus == "6" || order.OrderStatus == "7" || order.OrderStatus == "8" || order.OrderStatus == "9" || order.OrderStatus == "a")
                        continue;
                    // The request is built from the operator's CommonDTO captured at the top, and
                    // its menu number is looked up from its function code.
                    ReqFunctdfutuL_4_12DTO req = new ReqFunctdfutuL_4_12DTO(o.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.order_date = order.Order_Date;
                    req.order_id = order.OrderId;
                    string outerfunctionname;
                    // Sent asynchronously with a 5000 timeout and the futures callback; the
                    // returned function name is not used afterwards.
                    o.TradeLogic.AsyncSend(req, out outerfunctionname, Instance_OnFutuCancelReceviedCallBack, 5000);
                }
                foreach (var order in SelectedSpotOrders)
                {
                    int[] effectPdNoList = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                    if (ConfigCenter.Instance.CanOrderOrther)
                    {
                        if (!effectPdNoList.Contains(order.Operator_no))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            continue;
                        }
                    }
                    if (order.OrderStatus == "3" || order.OrderStatus == "4" || order.OrderStatus == "6" || order.OrderStatus == "7" || order.OrderStatus == "8" || order.OrderStatus == "9" || order.OrderStatus == "a")
                        continue;
                    // Spot cancel uses its own request type but sets the same fields and uses the
                    // same timeout as the futures request.
                    ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(o.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.order_date = order.Order_Date;
                    req.order_id = order.OrderId;
                    string outerfunctionname;
                    o.TradeLogic.AsyncSend(req, out outerfunctionname, Instance_OnSpotCancelReceviedCallBack, 5000);
                }
            }
        }
        /// <summary>
        /// Removes itself from the request's callback event first, so a later event on the same
        /// request does not call it again. It then logs the error text if the request failed; a
        /// success produces no message here.
        /// </summary>
        private void Instance_OnFutuCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0, null, null, false);
            }
        }
        /// <summary>
        /// Spot counterpart of the futures cancel callback: detaches itself, then logs the error
        /// text only when the request failed.
        /// </summary>
        private void Instance_OnSpotCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnSpotCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0, null, null, false);
            }
        }
        #endregion
        #region 易盛报单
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
        /// Add-order flow. It uses the same operator check and count as DoCancel, but only orders
        /// in status "4", "7" or "8" qualify. Each qualifying order gets a model prefilled with its
        /// original price and the price limits from the latest quote, and all models go to one
        /// dialog.
        /// </summary>
        private void DoAdditional()
        {
            if (SelectedFutuOrders.Count == 0 && SelectedSpotOrders.Count == 0)
            {
                Alert("请选择需补单的订单");
                return;
            }
            List<FutuSpotOrderAdditionalModel> FutuCancelFailedModels = new List<FutuSpotOrderAdditionalModel>();
            List<FutuSpotOrderAdditionalModel> SpotCancelFailedModels = new List<FutuSpotOrderAdditionalModel>();
            int count = 0;
            foreach (var order in SelectedFutuOrders)
            {
                int[] effectPdNoList = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                if (ConfigCenter.Instance.CanOrderOrther)
                {
                    if (!effectPdNoList.Contains(order.Operator_no))
                    {
                        count++;
                        continue;
                    }
                }
                else
                {
                    if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        count++;
                        continue;
                    }
                }
                if (order.OrderStatus != "4" && order.OrderStatus != "7" && order.OrderStatus != "8")
                    continue;
                // When there is no quote, or it has no futures data, both limits stay 0.
                var data = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.InstrumentID);
                double MaxPrice = 0;
                double MinPrice = 0;
                if (data != null && data.futuData != null)
                {
                    MaxPrice = data.futuData.UpperLimitPrice;
                    MinPrice = data.futuData.LowerLimitPrice;
                }
                // NewOrder_qty takes the full original volume when the status is "8" and
                // CancelAmount otherwise; for example, status "7" with VolumeTotalOriginal 10 and
                // CancelAmount 4 proposes 4.
                FutuCancelFailedModels.Add(new FutuSpotOrderAdditionalModel
                {
                    Product = order.Product_Name,
                    Account = order.Asset_Account_Name,
                    ExchangeGroup = order.Exch_Group_Name,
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
                    MaxPrice = MaxPrice,
                    MinPrice = MinPrice,
                    NewOrder_qty = order.OrderStatus == "8" ? order.VolumeTotalOriginal : order.CancelAmount,
                    OrderBatchNo = order.Batch_no,
                    Order_Date = order.Order_Date,
                    OrderMsg = "待确认补单"
                });
            }
            // Spot pass with the same operator check, status rule and counter as the futures pass
            // above.
            foreach (var order in SelectedSpotOrders)
            {
                int[] effectPdNoList = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                if (ConfigCenter.Instance.CanOrderOrther)
                {
                    if (!effectPdNoList.Contains(order.Operator_no))
                    {
                        count++;
                        continue;
                    }
                }
                else
                {
                    if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        count++;
                        continue;
                    }
                }
                if (order.OrderStatus != "4" && order.OrderStatus != "7" && order.OrderStatus != "8")
                    continue;
                var data = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.StockCode);
                double MaxPrice = 0;
                double MinPrice = 0;
                if (data != null && data.stockData != null)
                {
                    // Spot limits are divided by PriceUnit, or by 1000 when PriceUnit is 0; for
                    // example, UpPrice 11000 with PriceUnit 0 gives 11.0.
                    MaxPrice = (double)data.stockData.UpPrice / (data.stockData.PriceUnit == 0 ? 1000 : data.stockData.PriceUnit);
                    MinPrice = (double)data.stockData.DownPrice / (data.stockData.PriceUnit == 0 ? 1000 : data.stockData.PriceUnit);
                }
                // Spot models always propose CancelAmount as the new quantity, with no special
                // case for "8", and carry no offset, hedge or step fields.
                SpotCancelFailedModels.Add(new FutuSpotOrderAdditionalModel
                {
                    Product = order.Product_Name,
                    Account = order.Asset_Account_Name,
                    ExchangeGroup = order.Exch_Group_Name,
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
                    MaxPrice = MaxPrice,
                    MinPrice = MinPrice,
                    NewOrder_qty = order.CancelAmount,
                    OrderBatchNo = order.Batch_no,
                    Order_Date = order.Order_Date,
                    OrderMsg = "待确认补单"
                });
            }
            // Same two-message rule as in DoCancel, with the count against all selected orders
            // deciding which message is shown.
            if (FutuCancelFailedModels.Count == 0 && SpotCancelFailedModels.Count == 0)
            {
                if (count == SelectedFutuOrders.Count + SelectedSpotOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法补单");
                return;
            }
            // Both model lists go to one dialog view model together with "36". This flow and
            // cancel-and-replace both open FutuSpotOrderModifyDlgView, each with its own view
            // model type.
            FutuSpotOrderAdditionalDlgViewModel VM = new FutuSpotOrderAdditionalDlgViewModel(FutuCancelFailedModels, SpotCancelFailedModels,"36");
            ShowDialog<FutuSpotOrderModifyDlgView>(VM);
        }
        #endregion
        #region 易盛改单
        private ICommand _CancelAddCommand;
        public ICommand CancelAddCommand
        {
            get
            {
                if (_CancelAddCommand == null)
                {
                    _CancelAddCommand = new DelegateCommand(DoCancelAdd);
                }
                return _CancelAddCommand;
            }
        }
        /// <summary>
        /// Cancel-and-replace flow. It uses the same operator and status checks as DoCancel. For
        /// each eligible order it proposes a new price from the latest quote together with the
        /// original volume, then opens the modify dialog. Futures take the top of the book; spot
        /// uses the chosen SpotPriceType level plus SpotPriceDeviation.
        /// </summary>
        private void DoCancelAdd()
        {
            if (SelectedFutuOrders.Count == 0 && SelectedSpotOrders.Count == 0)
            {
                Alert("请选择需撤补的订单");
                return;
            }
            List<FutuSpotOrderModifyModel> FutuCancelFailedModels = new List<FutuSpotOrderModifyModel>();
            List<FutuSpotOrderModifyModel> SpotCancelFailedModels = new List<FutuSpotOrderModifyModel>();
            int count = 0;
            foreach (var order in SelectedFutuOrders)
            {
                int[] effectPdNoList = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                if (ConfigCenter.Instance.CanOrderOrther)
                {
                    if (!effectPdNoList.Contains(order.Operator_no))
                    {
                        count++;
                        continue;
                    }
                }
                else
                {
                    if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        count++;
                        continue;
                    }
                }
                if (order.OrderStatus == "3" || order.OrderStatus == "4" || order.OrderStatus == "6" || order.OrderStatus == "7" || order.OrderStatus == "8" || order.OrderStatus == "9" || order.OrderStatus == "a")
                    continue;
                var data = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.InstrumentID);
                double newPrice = 0;
                if (data != null && data.futuData != null)
                {

                    // When Direction is 1, AskPrice1 is used; any other direction uses BidPrice1.
                    // A side price under 0.00001 counts as empty, and LastPrice is used instead;
                    // for example, Direction 1 with ask 0 and last 3520 gives 3520.
                    newPrice = order.Direction == 1 ? (data.futuData.AskPrice1 < 0.00001 ? data.futuData.LastPrice : data.futuData.AskPrice1) : (data.futuData.BidPrice1 < 0.00001 ? data.futuData.LastPrice : data.futuData.BidPrice1);
                }
                // With no quote, or when the picked price is 0, the order's own LimitPrice is
                // proposed instead.
                var orderPrice = (newPrice == 0 ? order.LimitPrice : newPrice);
                // The new quantity is always the original volume, whatever part of the order has
                // already executed.
                var orderQty = order.VolumeTotalOriginal;
                FutuCancelFailedModels.Add(new FutuSpotOrderModifyModel
                {
                    Product_No = order.Product_No,
                    Exch_group_No = order.Exch_group_No,
                    Asset_account_No = order.Asset_account_No,
                    StockCodeNo = order.StockCodeNo,
                    HedgeType = order.CombHedgeFlag,
                    Execution_amt = order.Execution_amt,
                    Order_price = order.LimitPrice,
                    Qty_Unit = order.Qty_Unit,
                    Product = order.Product_Name,
                    Account = order.Asset_Account_Name,
                    ExchangeGroup = order.Exch_Group_Name,
                    Order_Id = order.OrderId,
                    StockCode = order.InstrumentID,
                    StockName = order.StockName,
                    OpenClose = order.CombOffsetFlag,
                    Order_dir = order.Direction,
                    Order_qty = order.VolumeTotalOriginal,
                    Exchange_no = order.Exchange_no,
                    Limit_price = order.LimitPrice,
                    Step_price = order.Step_price,
                    NewOrder_price = orderPrice,
                    NewOrder_qty = orderQty,
                    OrderBatchNo = order.Batch_no,
                    Order_Date = order.Order_Date,
                    OrderMsg = "待确认撤补"
                });
            }
            foreach (var order in SelectedSpotOrders)
            {
                int[] effectPdNoList = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                if (ConfigCenter.Instance.CanOrderOrther)
                {
                    if (!effectPdNoList.Contains(order.Operator_no))
                    {
                        count++;
                        continue;
                    }
                }
                else
                {
                    if (order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        count++;
                        continue;
                    }
                }
                if (order.OrderStatus == "3" || order.OrderStatus == "4" || order.OrderStatus == "6" || order.OrderStatus == "7" || order.OrderStatus == "8" || order.OrderStatus == "9" || order.OrderStatus == "a")
                    continue;
                var data = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.StockCode);
                double newPrice = 0;
                if (data != null && data.stockData != null)
                {
                    // Each multi-level case tries the named level, then falls back one level at a
                    // time toward level 1 and finally NewPrice. With Direction 1, 对手盘 reads Sell
                    // levels and 本方盘 reads Buy levels; other directions use the reverse. For
                    // example, PriceTypeNo 3 with Direction 1, SellPrice3 0 and SellPrice2 10520
                    // gives 10520.
                    switch (SpotPriceType.PriceTypeNo)
                    {
                        case 1://对手盘5
                            newPrice = order.Direction == 1 ? ((data.stockData.SellPrice5 != 0) ? data.stockData.SellPrice5 : ((data.stockData.SellPrice4 != 0) ? data.stockData.SellPrice4 : ((data.stockData.SellPrice3 != 0) ? data.stockData.SellPrice3 : ((data.stockData.SellPrice2 != 0) ? data.stockData.SellPrice2 : ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice)))))
                                    : ((data.stockData.BuyPrice5 != 0) ? data.stockData.BuyPrice5 : ((data.stockData.BuyPrice4 != 0) ? data.stockData.BuyPrice4 : ((data.stockData.BuyPrice3 != 0) ? data.stockData.BuyPrice3 : ((data.stockData.BuyPrice2 != 0) ? data.stockData.BuyPrice2 : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice)))));
                            break;
                        case 2://对手盘4
                            newPrice = order.Direction == 1 ? ((data.stockData.SellPrice4 != 0) ? data.stockData.SellPrice4 : ((data.stockData.SellPrice3 != 0) ? data.stockData.SellPrice3 : ((data.stockData.SellPrice2 != 0) ? data.stockData.SellPrice2 : ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice))))
                                    : ((data.stockData.BuyPrice4 != 0) ? data.stockData.BuyPrice4 : ((data.stockData.BuyPrice3 != 0) ? data.stockData.BuyPrice3 : ((data.stockData.BuyPrice2 != 0) ? data.stockData.BuyPrice2 : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice))));
                            break;
                        case 3://对手盘3
                            newPrice = order.Direction == 1 ? ((data.stockData.SellPrice3 != 0) ? data.stockData.SellPrice3 : ((data.stockData.SellPrice2 != 0) ? data.stockData.SellPrice2 : ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice)))
                                    : ((data.stockData.BuyPrice3 != 0) ? data.stockData.BuyPrice3 : ((data.stockData.BuyPrice2 != 0) ? data.stockData.BuyPrice2 : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice)));
                            break;
                        case 4://对手盘2
                            newPrice = order.Direction == 1 ? ((data.stockData.SellPrice2 != 0) ? data.stockData.SellPrice2 : ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice))
                                    : ((data.stockData.BuyPrice2 != 0) ? data.stockData.BuyPrice2 : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice));
                            break;
                        case 5://对手盘1
                            newPrice = order.Direction == 1 ? ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice)
                                    : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice);
                            break;
                        case 6://最新价
                            // The latest price is used regardless of direction.
                            newPrice = data.stockData.NewPrice;
                            break;
                        case 7://本方盘1
                            newPrice = order.Direction == 1 ? ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice)
                                    : (data.stockData.SellPrice1 != 0 ? data.stockData.SellPrice1 : data.stockData.NewPrice);
                            break;
                        case 8://本方盘2
                            newPrice = order.Direction == 1 ? ((data.stockData.BuyPrice2 != 0) ? data.stockData.BuyPrice2 : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice))
                                    : (data.stockData.SellPrice2 != 0 ? data.stockData.SellPrice2 : ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice));
                            break;
                        case 9://本方盘3
                            newPrice = order.Direction == 1 ? ((data.stockData.BuyPrice3 != 0) ? data.stockData.BuyPrice3 : ((data.stockData.BuyPrice2 != 0) ? data.stockData.BuyPrice2 : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice)))
                                    : (data.stockData.SellPrice3 != 0 ? data.stockData.SellPrice3 : ((data.stockData.SellPrice2 != 0) ? data.stockData.SellPrice2 : ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice)));
                            break;
                        case 10://本方盘4
                            newPrice = order.Direction == 1 ? ((data.stockData.BuyPrice4 != 0) ? data.stockData.BuyPrice4 : ((data.stockData.BuyPrice3 != 0) ? data.stockData.BuyPrice3 : ((data.stockData.BuyPrice2 != 0) ? data.stockData.BuyPrice2 : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice))))
                                    : (data.stockData.SellPrice4 != 0 ? data.stockData.SellPrice4 : ((data.stockData.SellPrice3 != 0) ? data.stockData.SellPrice3 : ((data.stockData.SellPrice2 != 0) ? data.stockData.SellPrice2 : ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice))));
                            break;
                        case 11://本方盘5
                            newPrice = order.Direction == 1 ? ((data.stockData.BuyPrice5 != 0) ? data.stockData.BuyPrice5 : ((data.stockData.BuyPrice4 != 0) ? data.stockData.BuyPrice4 : ((data.stockData.BuyPrice3 != 0) ? data.stockData.BuyPrice3 : ((data.stockData.BuyPrice2 != 0) ? data.stockData.BuyPrice2 : ((data.stockData.BuyPrice1 != 0) ? data.stockData.BuyPrice1 : data.stockData.NewPrice)))))
                                    : (data.stockData.SellPrice5 != 0 ? data.stockData.SellPrice5 : ((data.stockData.SellPrice4 != 0) ? data.stockData.SellPrice4 : ((data.stockData.SellPrice3 != 0) ? data.stockData.SellPrice3 : ((data.stockData.SellPrice2 != 0) ? data.stockData.SellPrice2 : ((data.stockData.SellPrice1 != 0) ? data.stockData.SellPrice1 : data.stockData.NewPrice)))));
                            break;
                    }

                    // The deviation is applied in the quote's raw units, before clamping; for
                    // example, 10520 with a deviation of 2 gives 10730.4.
                    newPrice = newPrice * (100 + SpotPriceDeviation) / 100;
                    // Clamped to UpPrice and DownPrice in the same raw units, before scaling.
                    if (newPrice > data.stockData.UpPrice)
                        newPrice = data.stockData.UpPrice;
                    // A price of 0 from an empty book or an unmatched case is raised to DownPrice
                    // here. So the LimitPrice fallback below applies only when DownPrice is 0 or
                    // there is no quote.
                    if (newPrice < data.stockData.DownPrice)
                        newPrice = data.stockData.DownPrice;
                    // Scaling follows the same rule as the limits in DoAdditional: 10730.4 with
                    // PriceUnit 0 divides by 1000 to give 10.7304, with no rounding to a tick
                    // here.
                    newPrice = newPrice / (data.stockData.PriceUnit == 0 ? 1000 : data.stockData.PriceUnit);//转化为实际价格
                }
                // A computed price of exactly 0 falls back to the order's LimitPrice, the same as
                // for futures.
                var orderPrice = (newPrice == 0 ? order.LimitPrice : newPrice);
                var orderQty = order.VolumeTotalOriginal;
                SpotCancelFailedModels.Add(new FutuSpotOrderModifyModel
                {
                    Product_No = order.Product_No,
                    Exch_group_No = order.Exch_group_No,
                    Asset_account_No = order.Asset_account_No,
                    StockCodeNo = order.StockCodeNo,
                    HedgeType = order.CombHedgeFlag,
                    Execution_amt = order.Execution_amt,
                    Order_price = order.LimitPrice,
                    Qty_Unit = order.Qty_Unit,
                    Product = order.Product_Name,
                    Account = order.Asset_Account_Name,
                    ExchangeGroup = order.Exch_Group_Name,
                    Order_Id = order.OrderId,
                    StockCode = order.StockCode,
                    StockName = order.StockName,
                    Exchange_no = order.Exchange_no,
                    Order_dir = order.Direction,
                    Order_qty = order.VolumeTotalOriginal,
                    Limit_price = order.LimitPrice,
                    NewOrder_price = orderPrice,
                    NewOrder_qty = orderQty,
                    OrderBatchNo = order.Batch_no,
                    Order_Date = order.Order_Date,
                    OrderMsg = "待确认撤补"
                });
            }
            // Same two-message rule as in DoCancel: the operator message only when every selected
            // order failed the operator check.
            if (FutuCancelFailedModels.Count == 0 && SpotCancelFailedModels.Count == 0)
            {
                if (count == SelectedFutuOrders.Count + SelectedSpotOrders.Count)
                {
                    Alert("非本操作员下达订单，无法进行操作！");
                    return;
                }
                Alert("所选订单状态无法撤补");
                return;
            }

            // The dialog receives both model lists; this method sends nothing itself.
            FutuSpotOrderModifyDlgViewModel VM = new FutuSpotOrderModifyDlgViewModel(FutuCancelFailedModels, SpotCancelFailedModels);
            ShowDialog<FutuSpotOrderModifyDlgView>(VM);
        }
        #endregion

        #region IQuotaCallBack Members

        /// <summary>
        /// Quotation callback: asks both trading centers to run their order query again.
        /// </summary>
        public void DoRefurbish()
        {
            //刷新查询
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryOrder();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        /// <summary>
        /// Quote pushes are ignored here; the commands read prices when they run, through
        /// GetLastQuotation.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
        }

        #endregion
    }
}
