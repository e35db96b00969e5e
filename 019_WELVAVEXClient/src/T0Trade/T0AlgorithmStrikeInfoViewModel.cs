/*
 * Keeps the fill list for algorithm orders (operation kind "91") of the mother orders selected in
 * another view. A selection event published with T0AlgorithmMotherOrderInfoViewModel sets the
 * selected strategy ids and rebuilds the list. GetOrderInfo turns those ids into orders of the
 * current operator or of system operators, and a fill is kept only when its order number matches
 * one of those orders. Single and batch fill events from the trading data center pass through the
 * same order filter and are merged row by row in UpdateTraderInfo. Changes to the bound collection
 * are moved onto the UI dispatcher.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Utility = WELVAVEX.Client.Commom.Utility;

namespace WELVAVEX.Client.T0Trade
{
    //成交明细Model
    public class T0AlgorithmStrikeInfoViewModel : LDWindowViewModel
    {
        private RadGridView gridView;

        /// <summary>
        /// Subscriptions to the shared data center and the event aggregator are made here, so fills
        /// arrive from construction on. Until a mother order is selected, select_strategy_id is
        /// empty and every fill is ignored.
        /// </summary>
        public T0AlgorithmStrikeInfoViewModel()
        {
            order_batch_no = -1;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += InStockTradingDataCenter_OnTraderInfoRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += InStockTradingDataCenter_OnTraderInfosUpdated;

            this.EventAggregator.GetEvent<PubSubEvent<T0AlgorithmMotherOrderInfoViewModel>>().Subscribe(OnSelectMotherOrder);
        }

        /// <summary>
        /// 当选中母单的时候
        /// </summary>
        /// <param name="args"></param>
        private void OnSelectMotherOrder(T0AlgorithmMotherOrderInfoViewModel args)
        {
            // A null or empty selection clears both the strategy ids and the list.
            if (args.SelectedStrategyInfos != null && args.SelectedStrategyInfos.Count > 0)
            {
                select_strategy_id = new List<ulong>();

                // 找出成交数据
                IEnumerable<TraderInfoModel> traders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo()
                .Where(i => i.OperKind == "91");

                foreach (var item in args.SelectedStrategyInfos)
                {
                    select_strategy_id.Add(item.strategy_id);
                }


                // Rows are deduplicated by Strike_ID: if two fill records share Strike_ID 7, only
                // the first one met becomes a row.
                List<TraderInfo> _tmpList = new List<TraderInfo>();

                var orders = new List<OrderInfo>();
                orders = GetOrderInfo();

                // Neither value can be null here, because Where returns a sequence and
                // GetOrderInfo always returns a list.
                if (traders != null && orders != null)
                {
                    foreach (var trade in traders)
                    {
                       
                        // Each fill is searched against all selected orders, so the cost grows
                        // with fills times orders. This path checks only the order filter; it does
                        // not check Record_valid_flag or the fill's own operator, as
                        // UpdateTraderInfo does.
                        if (orders.FirstOrDefault(i => i.OrderId == trade.Order_no) != null)
                        {
                            if (_tmpList.FirstOrDefault(p => p.Strike_ID == trade.Strike_ID) == null)
                            {
                                TraderInfo info = new TraderInfo(trade);
                                _tmpList.Add(info);
                            }
                        }
                    }
                }

              
                 // The list is built on the calling thread. Only the finished collection, sorted
                 // highest Strike_No first, is assigned on the dispatcher, and it replaces the
                 // rows of any earlier selection.
                 this.Dispatcher.BeginInvoke(new Action(() => {
                    TraderInfos = new ObservableCollection<TraderInfo>(_tmpList.OrderByDescending(p => p.Strike_No)); ;
                }));
            }
            else
            {
                select_strategy_id = new List<ulong>();
                this.Dispatcher.BeginInvoke(new Action(() => {
                    // Clearing in place keeps the same collection instance bound to the grid.
                    TraderInfos.Clear();
                }));
            }
        }

        /// <summary>
        /// Does nothing; rows come only from the selection event and the data center events.
        /// </summary>
        public void Init()
        {

        }

        #region setColumn

        /// <summary>
        /// 刷新成交
        /// </summary>
        public void RefreshInfos()
        {
            // The grid is emptied before the data center is asked to query fill details again.
            TraderInfos = new ObservableCollection<TraderInfo>();
            
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }

        /// <summary>
        /// A single incoming fill is applied only when its order number belongs to an order of the
        /// selected strategies. Other fills are dropped.
        /// </summary>
        private void InStockTradingDataCenter_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(new Action(() => {
                var orders = new List<OrderInfo>();
                orders = GetOrderInfo();
                if (orders != null)
                {
                    if (orders.FirstOrDefault(i => i.OrderId == obj.Order_no) != null)
                    {
                        UpdateTraderInfo(obj);
                    }
                }
            }));
        }

        /// <summary>
        /// Only Item2 is read. Each fill is kept when its order number matches a selected order,
        /// and all kept fills then go through UpdateTraderInfo in batch order.
        /// </summary>
        private void InStockTradingDataCenter_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(new Action(() => {
                var orders = new List<OrderInfo>();
                List<TraderInfoModel> traderInfos = new List<TraderInfoModel>();

                orders = GetOrderInfo();

                if (orders != null)
                {
                    foreach (var order in orders)
                    {
                        // Takes every trade of the order in the batch, so several fills of one
                        // order in the same batch are all applied here.
                        var traders = obj.Item2.Where(i => i.Order_no == order.OrderId);

                        traderInfos.AddRange(traders);
                    }
                }

                // When no fill matches, no further dispatch is queued.
                if (traderInfos.Count > 0)
                {
                    myDispatachInvoke(new Action(() => {
                        foreach (var i in traderInfos)
                        {
                            UpdateTraderInfo(i);
                        }
                    }));
                }
            }));
        }

        /// <summary>
        /// Keeps data center orders with Oper_kind "91" whose strategy id is selected and whose
        /// operator is the logged-in operator or a system operator. Example: with ids {12}
        /// selected, a "91" order of strategy 12 placed by another non-system operator is left out.
        /// The result is never null, though it can be empty.
        /// </summary>
        private List<OrderInfo> GetOrderInfo()
        {
            var list = new List<OrderInfo>();

            //过滤orderinfo
            foreach (var i in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel()
                .Where(i => i.Oper_kind == "91"))
            {
                if (select_strategy_id != null && select_strategy_id.Contains(i.Strategy_id))
                {
                    if (i.Operator_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                            || Utility.SystemOperateNo.isSystemOpNo(i.Operator_no))
                    {
                        var order = new OrderInfo(i);

                        list.Add(order);
                    }
                }
            }

            return list;
        }

        private void UpdateTraderInfo(TraderInfoModel obj)
        {
            // Trades of other non-system operators or with Record_valid_flag other than 1 are
            // dropped, matching the operator rule of GetOrderInfo.
            if (!FiliterInfos(obj))
            {
                return;
            }

            // Fills of other operation kinds are ignored, even when their order matched.
            if (obj.OperKind != "91")
            {
                return;
            }

            if (TraderInfos != null)
            {
                // A row counts as the same fill only when order number, Strike_ID, execution date,
                // Strike_No, direction and product number all match. A difference in any one of
                // them adds a new row.
                var temp = TraderInfos.FirstOrDefault(o =>
                    o.Order_no == obj.Order_no && o.Strike_ID == obj.Strike_ID &&
                    o.Execution_date == obj.Execution_date &&
                    o.Strike_No == obj.Strike_No &&
                    o.Direction == obj.Direction &&
                    o.Product_No == obj.Product_No);

                if (temp != null)
                {
                    // Invoke blocks the calling thread until the UI thread has applied the update.
                    Dispatcher.Invoke(new Action(()=> {
                        temp.Update(obj);
                    }));
                }
                else
                {
                    TraderInfo one = new TraderInfo(obj);
                    Dispatcher.Invoke(new Action(() => {
                        // New fills are inserted at index 0, so the latest arrival shows first.
                        TraderInfos.Insert(0, one);
                    }));
                }
            }
            else
            {
                // A null collection is replaced before the insert. This assignment happens on the
                // calling thread, while the insert runs on the UI thread.
                TraderInfos = new ObservableCollection<TraderInfo>();
                TraderInfo one = new TraderInfo(obj);
                Dispatcher.Invoke(new Action(() => {
                    TraderInfos.Insert(0, one);
                }));
            }

        }

        /// <summary>
        /// 过滤成交数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                    && !Utility.SystemOperateNo.isSystemOpNo(obj.Operator_no))
            {
                return false;
            }

            if (obj.Record_valid_flag != 1)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Gridset

        /// <summary>
        /// Must be called before the column and export commands run, because both use gridView. The
        /// view name passed here is the same key the column dialog uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("T0AlgorithmStrikeInfoView", gridView);
        }

        /// <summary>
        /// 定制表格
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel gm = new GridParamDlgViewModel("T0AlgorithmStrikeInfoView", gridView);

            this.ShowDialog<GridParamDlgView>(gm);
        }

        #endregion


        #region command

        private System.Windows.Input.ICommand customColumnsCommand;


        #endregion

        private System.Windows.Input.ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        /// <summary>
        /// Exports from the grid registered in SetRadGridView.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper erp = new GridViewExportHelper();

            erp.Export(this.gridView, this);
        }

        #region 参数

        /// <summary>
        /// 批次号
        /// </summary>
        public int order_batch_no { get; set; }

        /// <summary>
        /// 策略id
        /// </summary>
        public ulong strategy_id { get; set; }


        private List<ulong> _select_strategy_id = new List<ulong>();

     
        /// <summary>
        /// 选中的组/策略
        /// </summary>
        public List<ulong> select_strategy_id
        {
            // Assigning a new list raises change notification; adding to the existing list does
            // not.
            get { return _select_strategy_id; }
            set { SetProperty(ref _select_strategy_id, value); }
        }
        #endregion

        #region 数据集

        /// <summary>
        /// 成交数据
        /// </summary>
        public ObservableCollection<TraderInfo> TraderInfos {
            get
            {
                return traderInfos;
            }

            set
            {
                SetProperty(ref traderInfos, value);
            }
        }
        
        /// <summary>
        /// 成交明细数据
        /// </summary>
        private ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TraderInfo>();

        #endregion
    }
}
