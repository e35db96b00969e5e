/*
 * Keeps a grid of per-batch order summaries for the currently selected command batch numbers,
 * filtered by two checkboxes whose values are loaded from and saved to a server-side setup
 * template. Init builds the list and subscribes to data-center and batch-list events. Each
 * batch-list event replaces CommandBatchNos and rebuilds the whole collection, while order-update
 * events patch, insert or remove single rows. Selecting a row publishes its operator and batch
 * number, and a refresh publishes a reset on the same event. SetRadGridView has to run before
 * DoRefurbish, which calls gridView.UnselectAll directly, and UnInit unsubscribes everything and
 * saves the checkbox state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;

namespace WELVAVEX.Client.CommandOrder
{
    public class DirectReturnCommandExeOrderSumInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Replaced in the constructor by the server copy; it is the object whose flags ForceToSave
        /// writes back.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The same key is used for loading and saving, so both refer to one stored template.
        /// </summary>
        ConfigType configtype = ConfigType.DirectReturnCommandExeOrderView;
        public DirectReturnCommandExeOrderSumInfoViewModel()
        {
            // Loaded before IntSetConfig so the checkboxes start from the saved values.
            st = SetupTemplateHelper.LoadFromServer(configtype);

            IntSetConfig();

            // Lets the checkbox state be saved when a stop-work event is published, not only on
            // UnInit.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Leaves both checkboxes false when no template came back.
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
            }
        }

        /// <summary>
        /// The argument is never read, which is why UnInit can pass null.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value);
            }
        }

        /// <summary>
        /// Stays empty until the first batch-list event; until then FilterOrderInfo rejects every
        /// order, so the grid shows nothing.
        /// </summary>
        List<int> CommandBatchNos = new List<int>();
        /// <summary>
        /// Current row read by SelectionChanged; it is checked again inside the task because it can
        /// change before the task runs.
        /// </summary>
        OrderInfo orderInfo;
        public OrderInfo OrderInfo
        {
            get { return orderInfo; }
            set
            {
                SetProperty(ref orderInfo, value);
            }
        }

        ICommand selectionChangedCommand = null;
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                {
                    selectionChangedCommand = new DelegateCommand(SelectionChanged);
                }
                return selectionChangedCommand;
            }
        }

        /// <summary>
        /// Publishing runs on a thread-pool task, so subscribers receive the event off the UI
        /// thread; if the row was cleared meanwhile, zeros are sent.
        /// </summary>
        private void SelectionChanged()
        {
            if (OrderInfo != null)
            {
                Task.Run(() =>
                {
                    SelectedDirectReturnCommandExeOrderSumArgs args = new SelectedDirectReturnCommandExeOrderSumArgs();
                    args.OperatorID = OrderInfo == null ? 0 : OrderInfo.OperatorID;
                    args.Batch_no = OrderInfo == null ? 0 : OrderInfo.Batch_no;
                    EventAggregator.GetEvent<PubSubEvent<SelectedDirectReturnCommandExeOrderSumArgs>>().Publish(args);
                });
            }
        }

        StockOrderSumInfo selectedOrderInfo;
        public StockOrderSumInfo SelectedOrderInfo
        {
            get { return selectedOrderInfo; }
            set
            {
                SetProperty(ref selectedOrderInfo, value);
            }
        }

        RadGridView gridView;
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
        }

        /// <summary>
        /// When false, fully cancelled orders are hidden. The setter only raises a change
        /// notification, so rows are refiltered only on the next rebuild or update.
        /// </summary>
        bool _isTradCancelCheck;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                SetProperty(ref _isTradCancelCheck, value);
            }
        }

        /// <summary>
        /// When false, fully traded orders are hidden; like the cancel flag, a change takes effect
        /// only on the next rebuild or update.
        /// </summary>
        bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                SetProperty(ref _isTradDoneCheck, value);
            }
        }

        ICommand _orderSelectCmd = null;
        /// <summary>
        /// 查询委托汇总数据
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {

                if (_orderSelectCmd == null)
                {
                    _orderSelectCmd = new DelegateCommand(GetOrderInfos);
                }
                return _orderSelectCmd;
            }
        }

        ICommand refurbishCommand = null;
        public ICommand RefurbishCommand
        {
            get
            {
                if (refurbishCommand == null)
                {
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                }
                return refurbishCommand;
            }
        }

        /// <summary>
        /// Rebuilds from the data already held, asks the data center to query summaries again,
        /// clears the grid selection and tells subscribers to reset.
        /// </summary>
        public void DoRefurbish()
        {
            GetOrderInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockOrderSumInfo(0);
            gridView.UnselectAll();

            PublishResetInfos();
        }

        /// <summary>
        /// Sends IsReset with OperatorID 1 and the default batch number, on a thread-pool task like
        /// SelectionChanged.
        /// </summary>
        private void PublishResetInfos()
        {
            Task.Run(() =>
            {
                SelectedDirectReturnCommandExeOrderSumArgs args = new SelectedDirectReturnCommandExeOrderSumArgs();
                args.OperatorID = 1;
                args.IsReset = true;
                EventAggregator.GetEvent<PubSubEvent<SelectedDirectReturnCommandExeOrderSumArgs>>().Publish(args);
            });
        }

        /// <summary>
        /// The first load runs before any batch list is known, so it yields an empty collection;
        /// the subscriptions made here are removed in UnInit.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoModelsUpdated += Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Subscribe(SetCommandInputInfoByArgs);
        }

        /// <summary>
        /// Logs the tick count before and after so the time spent switching batch lists shows in
        /// the debug log.
        /// </summary>
        public void SetCommandInputInfoByArgs(DirectReturnCommandBatchNoListEventArg args)
        {
            if (args != null)
            {
                LogHelper.Logger.Debug("指令交易-指令切换Order收到" + System.Environment.TickCount);
                ClearGridViewFilters();
                CommandBatchNos.Clear();
                // The field now holds the event's own list object rather than a copy.
                CommandBatchNos = args.BatchNoList;
                GetOrderInfos();
                LogHelper.Logger.Debug("指令交易-指令切换Order收到ok" + System.Environment.TickCount);
            }
        }

        private void Instance_OnOrderInfoRecevied(OrderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }

        private void Instance_OnOrderInfosLoad()
        {
            GetOrderInfos();
        }

        /// <summary>
        /// All rows are patched inside one dispatcher call; every model triggers its own pair of
        /// summary queries.
        /// </summary>
        private void Instance_OnOrderInfosUpdated(List<OrderInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (OrderInfoModel orderInfoModel in obj)
                {
                    UpdateOldOrderInfo(orderInfoModel);
                }
            });
        }

        /// <summary>
        /// Re-queries both summary sets and takes the one whose Batch_no matches the changed order.
        /// An existing row is removed if it no longer passes FilterOrderInfo and updated otherwise,
        /// and a missing row is inserted at the top if it passes. For example, once batch 105
        /// becomes fully cancelled while the cancel checkbox is off, its row is removed.
        /// </summary>
        private void UpdateOldOrderInfo(OrderInfoModel obj)
        {
            try
            {

                List<OrderInfoModel> _orderInfoModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderSumInfos(
                    TradeSumGroupTypeEnum.CommandBatchNo, "84", 0, CommandBatchNos);
                List<OrderInfoModel> _orderInfoModels1 = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderSumInfos(
                     TradeSumGroupTypeEnum.CommandBatchNo, "40", 0, CommandBatchNos);
                _orderInfoModels.AddRange(_orderInfoModels1);
                if (_orderInfoModels != null)
                {
                    OrderInfoModel _order = _orderInfoModels.FirstOrDefault(p => p.Batch_no == obj.Batch_no);

                    if (_order != null)
                    {
                        OrderInfo orderSumInfo = OrderInfos.FirstOrDefault(p => p.Batch_no == _order.Batch_no);

                        if (orderSumInfo != null)
                        {
                            if (!FilterOrderInfo(_order))
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    OrderInfos.Remove(orderSumInfo);
                                });
                            }
                            else
                            {
                                orderSumInfo.Update(_order, IsSelected: false);
                                // The grid aggregates are recalculated only after an in-place
                                // update, because the row's values changed without a collection
                                // change.
                                UpdateCalculateAggregates(gridView);
                            }
                        }
                        else
                        {
                            if (FilterOrderInfo(_order))
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    OrderInfo i = new OrderInfo(_order);
                                    OrderInfos.Insert(0, i);
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so in a batch update the remaining models are
                // still processed.
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the whole list from "84" and "40" summaries, newest batch first, and swaps in a new
        /// collection, so the grid rebinds instead of receiving item changes.
        /// </summary>
        private void GetOrderInfos()
        {
            List<OrderInfo> _orderInfos = new List<OrderInfo>();
            List<OrderInfoModel> _orderInfoModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderSumInfos(
                       TradeSumGroupTypeEnum.CommandBatchNo, "84", 0, CommandBatchNos);
            // The "40" results are appended after the "84" results; both use the same grouping and
            // batch list.
            _orderInfoModels.AddRange(TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderSumInfos(
                       TradeSumGroupTypeEnum.CommandBatchNo, "40", 0, CommandBatchNos));

            foreach (OrderInfoModel order in _orderInfoModels)
            {
                if (FilterOrderInfo(order))
                {
                    OrderInfo i = new OrderInfo(order);
                    _orderInfos.Add(i);
                }
            }

            // The list is built off the dispatcher and only the assignment runs on it.
            Dispatcher.Invoke(() =>
            {
                OrderInfos = new ObservableCollection<OrderInfo>(
                _orderInfos.OrderByDescending(p => p.Batch_no));
            });
        }

        /// <summary>
        /// Returns false for a batch outside CommandBatchNos, for a fully cancelled order when the
        /// cancel box is off, and for a fully traded order when the done box is off. With original
        /// 1000, traded 400 and cancelled 600, 1000 equals 600+400, so the order is hidden while
        /// the cancel box is off. With 1000 traded out of 1000 and nothing cancelled, the cancel
        /// rule does not apply, but the order is hidden while the done box is off. With 400 traded
        /// and nothing cancelled it is shown.
        /// </summary>
        private bool FilterOrderInfo(OrderInfoModel orderInfo)
        {
            if (!CommandBatchNos.Contains(orderInfo.Command_batch_no))
            {
                return false;
            }
            if (!IsTradCancelCheck && orderInfo.CancelAmount > 0 && orderInfo.VolumeTotalOriginal == orderInfo.CancelAmount + orderInfo.VolumeTraded)
            {
                return false;
            }
            if (!IsTradDoneCheck && orderInfo.VolumeTraded > 0 && orderInfo.VolumeTotalOriginal == orderInfo.VolumeTraded)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each column's ClearFilters is queued with BeginInvoke, so it runs later on the
        /// dispatcher. Nothing happens before SetRadGridView.
        /// </summary>
        private void ClearGridViewFilters()
        {
            if (gridView != null)
            {
                foreach (GridViewColumn col in gridView.Columns)
                {
                    Dispatcher.BeginInvoke(new Action(() => { col.ClearFilters(); }));
                }
            }
        }

        /// <summary>
        /// Unsubscribes before saving so no stop-work event can save again in the meantime, then
        /// saves the final checkbox state.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoModelsUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Unsubscribe(SetCommandInputInfoByArgs);
            ForceToSave(null);
            base.UnInit();
        }
    }
}
