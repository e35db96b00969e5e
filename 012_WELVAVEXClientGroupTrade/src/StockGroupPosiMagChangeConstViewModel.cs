/*
 * Shows the group positions that qualify for a manual change, lets the user enter new quantity and
 * cost values on selected rows, and sends one asynchronous change request per edited row. Init
 * loads a filtered snapshot from the trading data center and subscribes to its push events. Every
 * change to the position list is queued through the Dispatcher, and pushes also recompute totals
 * on the grid set by SetRadGridView. DoOkCommand sets a batch count before it sends anything. Each
 * reply callback or failed send goes through ShowResult, which shows a summary alert once the
 * count is reached. UnInit detaches the data center handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using System.Collections.Specialized;

namespace WELVAVEX.Client.GroupTrade
{
    public class StockGroupPosiMagChangeConstViewModel : LDWindowViewModel
    {
        #region 变量
        /// <summary>
        /// Set by SetRadGridView and used for the column layout, the custom-column dialog, export
        /// and aggregate recalculation.
        /// </summary>
        protected Telerik.Windows.Controls.RadGridView gridView;
        /// <summary>
        /// OptCount, OptSuccCount and OptFailCount describe the current OK batch: DoOkCommand
        /// resets them, and ShowResult increments them only while holding resultLock.
        /// </summary>
        private int OptCount;
        private int OptSuccCount;
        private int OptFailCount;
        /// <summary>
        /// Makes ShowResult's count-and-compare step atomic, so two results arriving together
        /// cannot both miss or both trigger the final summary.
        /// </summary>
        private readonly object resultLock = new object();
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        private ICommand refreshCommand;
        private ICommand okCommand;
        #endregion
        #region 数据
        /// <summary>
        /// Replaced as a whole by GetStockGroupPosiInfos, so bindings pick up the new list through
        /// SetProperty's change notification; pushes later edit it in place.
        /// </summary>
        private ObservableCollection<StockGroupPositionModelForTrade> _StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>();
        public ObservableCollection<StockGroupPositionModelForTrade> StockGroupPositionInfos
        {
            get
            {
                return _StockGroupPositionInfos;
            }
            set
            {
                SetProperty(ref _StockGroupPositionInfos, value);
            }
        }

        /// <summary>
        /// Exposed without a setter, so the instance Init subscribes to stays the same for the
        /// lifetime of the view model.
        /// </summary>
        private ObservableCollection<StockGroupPositionModelForTrade> _SelectedStockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>();
        public ObservableCollection<StockGroupPositionModelForTrade> SelectedStockGroupPositionInfos
        {
            get
            {
                return _SelectedStockGroupPositionInfos;
            }
        }


        /// <summary>
        /// Loads positions first, then starts watching the selection so that deselecting a row
        /// discards its edits.
        /// </summary>
        public void Init()
        {
            InitStockGroupPosi();

            SelectedStockGroupPositionInfos.CollectionChanged += SelectedStockGroupPositionInfos_CollectionChanged;
        }

        /// <summary>
        /// Any row that is no longer selected has both edit fields reset to 0. For example, with
        /// rows A and B selected and edited, deselecting B zeroes B's NewPosiQty and NewCost while
        /// A keeps its values.
        /// </summary>
        void SelectedStockGroupPositionInfos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in StockGroupPositionInfos)
                    {
                        if (!SelectedStockGroupPositionInfos.Contains(item))
                        {
                            item.NewPosiQty = 0;
                            item.NewCost = 0;
                        }
                    }
                }), "SelectedStockGroupPositionInfos_CollectionChanged");
        }
        #endregion

        #region 持仓查询
        /// <summary>
        /// Takes the current snapshot, then subscribes so that later query results and single
        /// updates are merged into the list.
        /// </summary>
        public void InitStockGroupPosi()
        {
            GetStockGroupPosiInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied += InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate += InStockTradingDataCenter_OnStockGroupPositionUpdate;
        }

        /// <summary>
        /// Filters and wraps the data center's positions on the calling thread, then swaps the
        /// whole collection on the Dispatcher in descending RowId order. For example, RowIds 3, 7,
        /// 5 are shown as 7, 5, 3. Rows added later by pushes are appended at the end instead.
        /// </summary>
        private void GetStockGroupPosiInfos()
        {
            List<StockGroupPositionModelForTrade> _stockgroupposiInfos = new List<StockGroupPositionModelForTrade>();
            List<StockGroupPositionModel> curstockgroupposiInfos = null;

            curstockgroupposiInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupPosiInfos();
            if (curstockgroupposiInfos != null)
            {
                foreach (StockGroupPositionModel obj in curstockgroupposiInfos)
                {
                    if (!FilterPosiSourceInfo(obj))
                        continue;
                    StockGroupPositionModelForTrade stockgroupposiInfo = new StockGroupPositionModelForTrade(obj);
                    _stockgroupposiInfos.Add(stockgroupposiInfo);
                }
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>(_stockgroupposiInfos.OrderByDescending(p => p.RowId));
            }), "GetStockGroupPosiInfos");
        }

        /// <summary>
        /// Merges one pushed position, then queues a recalculation of the grid's aggregate totals.
        /// </summary>
        void InStockTradingDataCenter_OnStockGroupPositionUpdate(StockGroupPositionModel obj)
        {
            UpDateStockGroupPosiInfo(obj);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                gridView.CalculateAggregates();
            }), "InStockTradingDataCenter_OnStockGroupPositionUpdate");
        }

        /// <summary>
        /// Handles a batch push, such as the result of DoRefreshCommand, by merging each entry in
        /// turn and then recalculating the totals once.
        /// </summary>
        void InStockTradingDataCenter_OnStockGroupPositionRecevied(List<StockGroupPositionModel> obj)
        {
            foreach (StockGroupPositionModel tmpobj in obj)
            {
                UpDateStockGroupPosiInfo(tmpobj);
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                gridView.CalculateAggregates();
            }), "InStockTradingDataCenter_OnStockGroupPositionRecevied");
        }

        /// <summary>
        /// Runs on the UI thread, where DoOkCommand also runs, so a push cannot change the list
        /// while requests are being built. Lookup, update, removal and add all run in one
        /// queued action, so a second push for the same RowId finds the row added by the first
        /// instead of adding a duplicate.
        /// </summary>
        private void UpDateStockGroupPosiInfo(StockGroupPositionModel obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var findinfo = StockGroupPositionInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                if (findinfo != null)
                {
                    if (FilterPosiSourceInfo(obj))
                    {
                        findinfo.UpdateByNewInfo(obj);

                    }
                    else
                    {
                        StockGroupPositionInfos.Remove(findinfo);
                    }
                }
                else
                {
                    if (FilterPosiSourceInfo(obj))
                    {
                        var newInfo = new StockGroupPositionModelForTrade(obj);

                        StockGroupPositionInfos.Add(newInfo);
                    }
                }
            }), "UpDateStockGroupPosiInfo");
        }

        /// <summary>
        /// Decides whether a position may be listed. It rejects positions opened on or after the
        /// operator's InitDate, positions whose IsShow is false, and positions with PosiQty of zero
        /// or less. Because pushes use the same test, a listed row whose quantity drops to 0 is
        /// removed from the list.
        /// </summary>
        private bool FilterPosiSourceInfo(StockGroupPositionModel obj)
        {
            if (obj.OpenPosiDate >= OperatorManager.Instance.GetOperatorInfo().InitDate)// 是否当日建仓持仓
                return false;
            if (!obj.IsShow)
                return false;
            if (obj.PosiQty <= 0)
                return false;
            return true;
        }
        #endregion

        #region 设置GridView的数据源参数
        /// <summary>
        /// Stores the grid and applies the field layout saved under the same key that
        /// DoCustomColumn's dialog edits.
        /// </summary>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("StockGroupPosiMagChangeCost", gridView);

        }
        #endregion

        #region 客户自定义列表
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

        void DoCustomColumn()
        {
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("StockGroupPosiMagChangeCost", gridView);

            ShowDialog<GridParamDlgView>(viewModel);
        }
        #endregion

        #region 导出Excel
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
        void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }


        #endregion

        #region 刷新
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(DoRefreshCommand);
                }
                return refreshCommand;
            }
        }

        /// <summary>
        /// Only asks the data center to query again; the results arrive through
        /// OnStockGroupPositionRecevied and are merged, so any unsent edits on rows that still
        /// exist are kept.
        /// </summary>
        public void DoRefreshCommand()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupPositionInfo();
        }
        #endregion

        #region 确定
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoOkCommand);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Builds one change request from each edited selected row and sends them asynchronously.
        /// The outcome of each request is counted in ShowResult.
        /// </summary>
        public void DoOkCommand()
        {
            if (SelectedStockGroupPositionInfos == null || SelectedStockGroupPositionInfos.Count == 0)
            {
                base.Alert("请选择需要操作的持仓！");
                return;
            }
            // Selected rows whose cost and quantity are both still 0 are left out. If nothing
            // remains, the user is alerted and no request is sent.
            var data = SelectedStockGroupPositionInfos.Where(o => (o.NewCost != 0 || o.NewPosiQty != 0)).ToList();
            if (data == null || data.Count == 0)
            {
                base.Alert("所选信息数据没有改变！");
                return;
            }

            // Stays set until ShowResult has counted a result for every row in the batch.
            base.IsBusy = true;

            OptCount = data.Count;
            OptFailCount = 0;
            OptSuccCount = 0;

            // The operator info is read once: its CommonDTO seeds every request, and its
            // TradeLogic sends them.
            var opInfo = OperatorManager.Instance.GetOperatorInfo();
            foreach (var curinfo in data)
            {
                var newreq = new WELVAVEX.Client.Contract.ReqFunctdsecuL_2_51DTO(opInfo.CommonDTO);
                // The menu number is looked up from the function code that the request type
                // carries in its CommonDTO.
                newreq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(newreq.CommonDTO.func_code);
                newreq.asset_acco_no = curinfo.AssetAccoNo;
                newreq.co_no = curinfo.CoNo;
                newreq.combo_code = curinfo.ComboCode;
                newreq.combo_posi_id = curinfo.RowId;
                newreq.exch_group_no = curinfo.ExchGroupNo;
                newreq.exch_no = curinfo.ExchangeNo;
                newreq.occur_cost_amt = (double)curinfo.NewCost;
                // An empty NewPosiQty is sent as 0, so a row where only the cost was edited
                // can still be sent.
                newreq.occur_qty = curinfo.NewPosiQty.GetValueOrDefault();
                newreq.open_posi_date = curinfo.OpenPosiDate;
                newreq.pd_no = curinfo.ProductNo;
                newreq.stock_acco_no = curinfo.StockAccoNo;
                newreq.stock_code_no = curinfo.StockCodeNo;

                // The count is set to the number of changed rows before any send, so
                // ShowResult reaches the total only after every request has answered.
                string sRequestNo;
                // When AsyncSend returns false, no callback comes for that row, so it is counted
                // as a failure straight away to keep the batch total reachable.
                if(!opInfo.TradeLogic.AsyncSend(newreq, out sRequestNo, req_OnReceviedCallBack, 5000))
                {
                    ShowResult(false);
                }
            }
        }

        /// <summary>
        /// Unhooks itself from the request before counting, so a request cannot record more than
        /// one outcome through this handler.
        /// </summary>
        void req_OnReceviedCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnReceviedCallBack;
            ShowResult(req.IsSuccess);
        }

        /// <summary>
        /// Counts one result and ends the batch when the sum reaches OptCount. For example, with 3
        /// edited rows where 2 succeed and 1 send fails, the third call sees 2 + 1 = 3, clears
        /// IsBusy and queues an alert showing 2 successes and 1 failure.
        /// </summary>
        void ShowResult(bool result)
        {
            lock (resultLock)
            {
            if (result)
                OptSuccCount++;
            else
                OptFailCount++;

            if ((OptFailCount + OptSuccCount) >= OptCount)
            {
                base.IsBusy = false;
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        base.Alert("成本调整完成\n成功：" + OptSuccCount + "\n失败：" + OptFailCount);
                    }), "ShowResult");

            }
            }
        }
        #endregion

        /// <summary>
        /// Detaches only the data center events, so after closing, pushes stop reaching this view
        /// model and its grid.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied -= InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate -= InStockTradingDataCenter_OnStockGroupPositionUpdate;

            base.UnInit();
        }
    }
}
