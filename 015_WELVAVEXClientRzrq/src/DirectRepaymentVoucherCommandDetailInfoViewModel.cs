/*
 * Shows the repayment instructions that belong to the instruction-summary rows picked elsewhere,
 * and offers actions to cancel them. A summary-selection event stores the picked batches and
 * rebuilds the list from the trading data center's cached instructions. Pushed instruction records
 * then patch that list: rows are added, updated or dropped as they enter or leave the filter. Only
 * in-place updates set NeedUpdate, and a 3-second timer uses it to recalculate the grid's
 * aggregates. SetRadGridView must be called before the timer, column, export and cancel actions
 * can reach the grid.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券-直接还款指令详情
    /// </summary>
    public class DirectRepaymentVoucherCommandDetailInfoViewModel : LDWindowViewModel
    {
        #region ===变量定义
        private StockCommandInfo orderInfo;
        private System.Timers.Timer pTimer;
        /// <summary>
        /// Static, so every instance of this view model shares this one re-entrancy flag for its
        /// timer ticks.
        /// </summary>
        private static int inTimer = 0;
        /// <summary>
        /// Null until the first summary selection arrives; while it is null the filter rejects
        /// every record, so the list stays empty.
        /// </summary>
        List<CommInfo> CommInfos;
        RadGridView gridView = null;
        #endregion

        #region ===属性定义
        public StockCommandInfo OrderInfo
        {
            get 
            { 
                return orderInfo; 
            }
            set 
            {
                SetProperty(ref orderInfo, value, () => OrderInfo);
            }
        }

        private ObservableCollection<StockCommandInfo> orderInfos
            = new ObservableCollection<StockCommandInfo>();
        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get
            {
                return orderInfos;
            }
            set
            {
                SetProperty(ref orderInfos, value, () => OrderInfos);
            }
        }

        private ObservableCollection<StockCommandInfo> selectedorderInfos
           = new ObservableCollection<StockCommandInfo>();
        /// <summary>
        /// Getter only, so this collection instance stays the same for the object's life; both
        /// cancel actions read the user's selection from it.
        /// </summary>
        public ObservableCollection<StockCommandInfo> SelectedOrderInfos
        {
            get
            {
                return this.selectedorderInfos;
            }
        }
        #endregion

        #region    ===构造函数===
        /// <summary>
        /// 构造函数
        /// </summary>
        public DirectRepaymentVoucherCommandDetailInfoViewModel()
        {
            // Each subscription here is removed again in UnInit; leaving one out would keep this
            // instance reachable from the data center after the window closes.
            EventAggregator.GetEvent<PubSubEvent<CurrentDirectRepaymentVoucherCommandSumEventArgs>>().Subscribe(DoUpdateBySelected);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += Instance_OnCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += Instance_OnCommandInfosUpdated;

            // System.Timers.Timer raises Elapsed on a thread-pool thread every 3000 ms, so
            // anything touching the grid has to go through the Dispatcher.
            pTimer = new Timer(3000);
            pTimer.Elapsed += pTimer_Elapsed;
            pTimer.AutoReset = true;
            pTimer.Enabled = true;
        }

        /// <summary>
        /// Closing the timer first stops further ticks from queuing aggregate work for a grid that
        /// is going away.
        /// </summary>
        public override void UnInit()
        {
            if (pTimer != null)
            {
                pTimer.Close();
            }

            EventAggregator.GetEvent<PubSubEvent<CurrentDirectRepaymentVoucherCommandSumEventArgs>>().Unsubscribe(DoUpdateBySelected);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= Instance_OnCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= Instance_OnCommandInfosUpdated;
            base.UnInit();
        }
        #endregion

        private void pTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exchange sets the flag to 1 and returns its old value, so a tick that starts while
            // another holds the flag skips its work.
            if (System.Threading.Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                if (gridView != null)
                {
                    if (NeedUpdate)
                    {
                        // Queued rather than run here; the flag is released right away, and
                        // NeedUpdate is cleared only after the aggregates have been recalculated
                        // on the UI thread.
                        this.Dispatcher.BeginInvoke(new Action(() => { gridView.CalculateAggregates(); NeedUpdate = false; }));
                    }
                }

                System.Threading.Interlocked.Exchange(ref inTimer, 0);
            }
        }

        #region    ===消息处理===
        /// <summary>
        /// 根据选择项进行更新
        /// </summary>
        /// <param name="obj"></param>
        private void DoUpdateBySelected(CurrentDirectRepaymentVoucherCommandSumEventArgs obj)
        {
            LogHelper.Logger.Debug("收到指令汇总选中消息");
            
            // A new selection replaces the stored batches, and the list is rebuilt from scratch.
            CommInfos = obj.CommInfos;

            GetCommandInfos();

        }

        private void Instance_OnCommandInfosRecevied(List<StockCommandInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {

                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                    
                }
                
            });
        }

        private void Instance_OnCommandInfosUpdated(StockCommandInfoModel obj)
        {
            myDispatachInvoke(() =>
            {

                UpdateOldOrderInfo(obj);
             });
        }

        /// <summary>
        /// Looks the record up by Command_id; a listed row that fails the filter is removed, one
        /// that passes is updated, and an unlisted one that passes is inserted.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
             StockCommandInfo oldOrderInfo = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
            if (oldOrderInfo != null)
            {
                if (!FilterOrderInfo(obj))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        OrderInfos.Remove(oldOrderInfo);
                    });

                    return;
                }

                // Updates the existing row in place, so the collection raises no change event;
                // NeedUpdate lets the next timer tick recalculate the grid aggregates.
                oldOrderInfo.Update(obj);
                //需要重新更新绑定
                NeedUpdate = true;
            }
            else
            {
                //新增数据需要过滤
                if (FilterOrderInfo(obj))
                {
                    var newOrder = new StockCommandInfo(obj);

                    this.Dispatcher.Invoke(() =>
                    {
                        // Inserting at index 0 keeps a new instruction at the top, matching the
                        // descending Command_id order of the full rebuild.
                        OrderInfos.Insert(0, newOrder);
                    });
                }
            }
        }

        #endregion
        #region  ===自定义函数===

        /// <summary>
        /// Rebuilds the whole list: it clears the rows, returns with an empty list if no batches
        /// are selected, keeps matching cached instructions and assigns a new collection.
        /// </summary>
        private void GetCommandInfos()
        {
            // Cleared before filtering, so the filter's already-listed check finds nothing and
            // only the batch match decides which records are kept.
            OrderInfos.Clear();

            if (CommInfos == null)
            {
                return;
            }

            var _orderInfos = new List<StockCommandInfo>();


            // Only records whose Command_oper_way is "78" are read from the cache; the filter
            // checks the same value again.
            var queryCommandInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo()
                .Where(p => p.Command_oper_way == "78").ToList();

            if (queryCommandInfo != null)
            {
                foreach (StockCommandInfoModel item in queryCommandInfo)
                {
                    if (FilterOrderInfo(item))
                    {
                        StockCommandInfo oldOrderInfo = new StockCommandInfo(item);
                        _orderInfos.Add(oldOrderInfo);
                    }
                }
            }
            
            this.Dispatcher.Invoke(() =>
            {
                // A new collection is assigned in one step, so the grid rebinds once instead of
                // once per row.
                OrderInfos = new ObservableCollection<StockCommandInfo>(_orderInfos.OrderByDescending(p => p.Command_id));
            });
        }

        /// <summary>
        /// Returns true for a record that is already listed, or one whose batch number and executor
        /// match a selected summary and whose Command_oper_way is "78"; otherwise false.
        /// </summary>
        private bool FilterOrderInfo(StockCommandInfoModel commandInfo)
        {
            if (CommInfos == null)
            {
                return false;
            }

            // Example: a listed row with Command_executor 0 matches a pushed record with the same
            // id whatever its executor, so updates to it keep it in the list even without a batch
            // match.
            if (OrderInfos.FirstOrDefault(p => p.Command_id == commandInfo.Command_id
                 && (p.Command_executor == 0 || p.Command_executor == commandInfo.Command_executor)) != null)
            {
                return true;
            }

            // Example: batch 12 with executor 5 is kept only if CommInfos holds an entry with
            // Comm_Batch_No 12 and Command_executor 5.
            bool flag = CommInfos.FirstOrDefault(p => p.Comm_Batch_No == commandInfo.Batch_no
                    && p.Command_executor == commandInfo.Command_executor) != null;

            if (!flag || commandInfo.Command_oper_way != "78")
            {
                return false;
            }

            return true;
        }
        #endregion

        #region ===GridView

        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The class name is the key for the saved column layout; DoCustomColumn uses the same
            // key, so both work on one layout.
            GridFieldManager.InitGridField(MethodBase.GetCurrentMethod().ReflectedType.Name, gridView);
        }
        #endregion

        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel(MethodBase.GetCurrentMethod().ReflectedType.Name, gridView);
            ShowDialog<GridParamDlgView>(vm);
        }


        #region ===导出文件

        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }
        /// <summary>
        /// 导出Excel数据
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);

        }
        #endregion

        #region    ===按钮功能===
        private ICommand cancelFinaCommand;
        /// <summary>
        /// 撤融资
        /// </summary>
        public ICommand CancelFinaCommand
        {
            get
            {
                if (cancelFinaCommand == null)
                {
                    cancelFinaCommand = new DelegateCommand(DoCancelFina);
                }
                return cancelFinaCommand;
            }
        }

        /// <summary>
        /// Alerts if no selected row is a MarginRepaymentCash instruction, otherwise passes every
        /// cancellable one to the cancel dialog.
        /// </summary>
        private void DoCancelFina()
        {
            if (SelectedOrderInfos.Where(o => o.Command_dir == (int)eCommandDirection.MarginRepaymentCash).Count() == 0)
            {
                Alert("请选择要撤销的还款指令!");
                return;
            }

            List<MultiRzrqCommandModel> orders = new List<MultiRzrqCommandModel>();

            // && binds tighter than ||: status "1" or "2" always qualifies, and status "3"
            // qualifies only when Execution_status is not "3".
            foreach (var item in SelectedOrderInfos.Where(p => p.Command_dir == (int)eCommandDirection.MarginRepaymentCash
                && (p.Command_status == "1" || p.Command_status == "2" || p.Command_status == "3" && p.Execution_status != "3")))
            {
                orders.Add(new MultiRzrqCommandModel
                {
                    Command_Id = item.Command_id,
                    Exchange_no = item.Exchange_no,
                    Product_Name = item.Product_Name,
                    StockCode = item.StockCode,
                    StockName = item.StockName,
                    Command_dir = item.Command_dir,
                    Command_qty = (double)item.Command_qty,
                    Limit_price = item.Limit_price,
                    Exch_group_name = item.Exch_group_name,
                    Asset_Acco_name = item.AssetAccoName,
                });
            }

            // Selected rows of the right direction can all be in states that fail the check above,
            // so the list can still be empty here.
            if (orders.Count() == 0)
            {
                Alert("可撤销指令数为0!");
                return;
            }

            DirectRepaymentVoucherCommandCancelViewModel vmodel = new DirectRepaymentVoucherCommandCancelViewModel();
            vmodel.ShowOrderInfoRsps(orders);
            ShowDialog<DirectRepaymentVoucherCommandCancelView>(vmodel);
        }

        private ICommand cancelLoanCommand;
        /// <summary>
        /// 撤融券
        /// </summary>
        public ICommand CancelLoanCommand
        {
            get
            {
                if (cancelLoanCommand == null)
                {
                    cancelLoanCommand = new DelegateCommand(DoCancelLoan);
                }
                return cancelLoanCommand;
            }
        }

        /// <summary>
        /// Same steps as DoCancelFina, applied to SecuritiesLending instructions.
        /// </summary>
        private void DoCancelLoan()
        {
            if (SelectedOrderInfos.Where(o => o.Command_dir == (int)eCommandDirection.SecuritiesLending).Count() == 0)
            {
                Alert("请选择要撤销的还券指令!");
                return;
            }

            List<MultiRzrqCommandModel> orders = new List<MultiRzrqCommandModel>();

            foreach (var item in SelectedOrderInfos.Where(p => p.Command_dir == (int)eCommandDirection.SecuritiesLending
                && (p.Command_status == "1" || p.Command_status == "2" || p.Command_status == "3" && p.Execution_status != "3")))
            {
                orders.Add(new MultiRzrqCommandModel
                {
                    Command_Id = item.Command_id,
                    Exchange_no = item.Exchange_no,
                    Product_Name = item.Product_Name,
                    StockCode = item.StockCode,
                    StockName = item.StockName,
                    Command_dir = item.Command_dir,
                    Command_qty = (double)item.Command_qty,
                    Limit_price = item.Limit_price,
                    Exch_group_name = item.Exch_group_name,
                    Asset_Acco_name = item.AssetAccoName,
                });
            }

            if (orders.Count() == 0)
            {
                Alert("可撤销指令数为0!");
                return;
            }

            DirectRepaymentVoucherCommandCancelViewModel vmodel = new DirectRepaymentVoucherCommandCancelViewModel();
            vmodel.ShowOrderInfoRsps(orders);
            ShowDialog<DirectRepaymentVoucherCommandCancelView>(vmodel);
        }

        private ICommand refreshCommand;
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(DoRefresh);
                }
                return refreshCommand;
            }
        }

        /// <summary>
        /// Only asks the data center to run a new query; the list itself is changed only by the
        /// subscribed handlers.
        /// </summary>
        public void DoRefresh()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }
        #endregion
    }
}
