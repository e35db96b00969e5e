/*
 * Lists the stock combo positions that can still be split as odd lots, lets the user edit a new
 * quantity and cost, pick a target row and target account, and sends one asynchronous request per
 * changed row. Init loads a snapshot from the trading data center and then subscribes to its push
 * events; each push is applied on the UI thread by UpDateStockGroupPosiInfo. SetRadGridView must
 * run before any push arrives, because the push handlers recompute the grid's aggregates.
 * DoOkCommand starts a batch and resets the shared counters; each send failure or reply passes
 * through ShowResult, which closes the batch once every row is counted. UnInit detaches the
 * data-center handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Input;

using WELVAVEX.ClientPlugin;

using WELVAVEX.Client.Contract;

using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;

using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

using WELVAVEX.Client.Commom;
using System.Windows;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// 股票组合划分零股
    /// </summary>
    public class StockGroupPosiMagChangeLGViewModel : LDWindowViewModel
    {
        #region 字段和属性
        /// <summary>
        /// Set only by SetRadGridView; the push handlers, the export and the column dialog all use
        /// it, so they need it to be set first.
        /// </summary>
        protected Telerik.Windows.Controls.RadGridView gridView;

        /// <summary>
        /// GetStockGroupPosiInfos replaces this whole collection rather than filling it, so the
        /// setter goes through SetProperty to let bindings pick up the new instance.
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
        /// Has no setter, so the CollectionChanged handler attached in Init stays on the instance
        /// that is read later by DoOkCommand.
        /// </summary>
        private ObservableCollection<StockGroupPositionModelForTrade> _SelectedStockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>();
        public ObservableCollection<StockGroupPositionModelForTrade> SelectedStockGroupPositionInfos
        {
            get
            {
                return _SelectedStockGroupPositionInfos;
            }
        }

        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        private ICommand refreshCommand;
        private ICommand okCommand;

        /// <summary>
        /// Per-batch tallies: OptCount is the number of rows in the batch, and the two others are
        /// incremented by ShowResult under resultLock.
        /// </summary>
        private int OptCount;
        private int OptSuccCount;
        private int OptFailCount;
        private readonly object resultLock = new object();
        #endregion

        public void Init()
        {
            // Loading runs before the selection handler is attached, and InitStockGroupPosi queues
            // the row replacement before it subscribes to pushes. Queued actions of the same
            // priority run in order, so each push is applied to the replaced collection.
            InitStockGroupPosi();
            SelectedStockGroupPositionInfos.CollectionChanged += SelectedStockGroupPositionInfos_CollectionChanged;
        }

        /// <summary>
        /// 当选择项发生改变时，要把之前已设置数据项清除掉
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedStockGroupPositionInfos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The reset is queued on the UI thread so that it reads both collections there. Any
            // row that has dropped out of the selection gets its edited quantity and cost set back
            // to 0.
            Dispatcher.BeginInvoke(new Action(() => 
                {
                    foreach (StockGroupPositionModelForTrade stock in StockGroupPositionInfos)
                    {
                        if (!SelectedStockGroupPositionInfos.Contains(stock))
                        {
                            stock.NewPosiQty = 0;
                            stock.NewCost = 0;
                        }
                    }
                })
            );
        }

        #region 绑定组合持仓
        /// <summary>
        /// 初始化组合持仓,注册数据中心的相关事件
        /// </summary>
        public void InitStockGroupPosi()
        {
            // The snapshot is taken before the handlers are attached.
            GetStockGroupPosiInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied += InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate += InStockTradingDataCenter_OnStockGroupPositionUpdate;
        }

        /// <summary>
        /// 获取当前可以划分的股票组合信息
        /// </summary>
        private void GetStockGroupPosiInfos()
        {
            // Rows are collected here off the bound collection and published in a single step at
            // the end.
            List<StockGroupPositionModelForTrade> RangeStockGroupPosiInfos = new List<StockGroupPositionModelForTrade>();

            List<StockGroupPositionModel> source = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupPosiInfos();
            if (source != null)
            {
                foreach (StockGroupPositionModel posi in source)
                {
                    if (FilterPosiSourceInfo(posi))
                    { 
                        // A row is created only for a position that passes FilterPosiSourceInfo.
                        StockGroupPositionModelForTrade stockgroup = new StockGroupPositionModelForTrade(posi);

                        //目标行号
                        IEnumerable<StockGroupPositionModel> targetrowids = source.Where(o => o.AssetAccoNo == posi.AssetAccoNo && o.StockCodeNo == posi.StockCodeNo
                            && o.RowId != posi.RowId && o.OpenPosiDate < OperatorManager.Instance.GetOperatorInfo().InitDate && o.PosiQty > 0);

                        // The blank entry always comes first, so it is the default target. Its
                        // empty id later fails ulong.TryParse, and the request then carries
                        // target_combo_posi_id 0 and target_date 0.
                        stockgroup.TargetRowIds.Add(new TargetRowIdModel() { TartegRowId = "", AssetAccoNo = 0, ExchGroupNo = 0, ProductNo = 0, OpenDate = 0, ComboCode = "" });

                        // Target accounts are those whose AssetAccoNo matches the position's. The
                        // display text joins the product, exchange group and asset account names
                        // with dashes.
                        List<AccountModel> accounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
                        stockgroup.TargetAccounts = new ObservableCollection<TargetAccountModel>();
                        foreach (AccountModel account in accounts)
                        {
                            if (posi.AssetAccoNo == account.AssetAccoNo)
                            {
                                TargetAccountModel target = new TargetAccountModel()
                                {
                                    TartegAccount = account.Product_Name + "-" + account.ExchGroupName + "-" + account.AssetAccoName,
                                    AssetAccoNo = account.AssetAccoNo,
                                    ExchGroupNo = account.Exch_group_No,
                                    ProductNo = account.Product_No
                                };
                                stockgroup.TargetAccounts.Add(target);
                            }
                        }
                        // This is null when no account shares this asset account number.
                        // DoOkCommand counts such a row as failed and sends nothing for it.
                        stockgroup.SelectedTargetAccount = stockgroup.TargetAccounts.FirstOrDefault();

                        // targetrowids is a deferred query, so Count() and the foreach below each
                        // run it over source again.
                        if (targetrowids != null && targetrowids.Count() > 0)
                        {
                            foreach (StockGroupPositionModel target in targetrowids)
                            {
                                stockgroup.TargetRowIds.Add(new TargetRowIdModel(){ TartegRowId = target.RowId.ToString(),AssetAccoNo = target.AssetAccoNo,ExchGroupNo = target.ExchGroupNo,ProductNo = target.ProductNo,OpenDate = target.OpenPosiDate,ComboCode = target.ComboCode});
                            }
                        }

                        // Because the blank entry was added first, this picks the blank entry.
                        stockgroup.SelectedTargetRowId = stockgroup.TargetRowIds.FirstOrDefault();

                        RangeStockGroupPosiInfos.Add(stockgroup);
                    }
                }
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The new collection is ordered by RowId, highest first, and it replaces the old
                // one on the UI thread.
                StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>(
                    RangeStockGroupPosiInfos.OrderByDescending(p => p.RowId));
            })
            );
        }


        /// <summary>
        /// A single pushed position is applied through the queued update. The aggregate refresh is
        /// queued after it, so it runs once the row has changed.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupPositionUpdate(StockGroupPositionModel obj)
        {
            // 更新 
            UpDateStockGroupPosiInfo(obj);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                gridView.CalculateAggregates();
            })
            );
        }

        /// <summary>
        /// A pushed list is applied one position at a time, with one aggregate refresh queued after
        /// all of them.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupPositionRecevied(List<StockGroupPositionModel> obj)
        {
            foreach (StockGroupPositionModel posi in obj)
            {
                UpDateStockGroupPosiInfo(posi);
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                gridView.CalculateAggregates();
            })
            );
        }

        private void UpDateStockGroupPosiInfo(StockGroupPositionModel obj)
        {
            // Lookup and change run together in one queued action on the UI thread, where
            // DoOkCommand also runs, so a push never changes the rows while DoOkCommand builds its
            // requests, and a second push for the same row id finds the row the first added.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StockGroupPositionModelForTrade findinfo = StockGroupPositionInfos.FirstOrDefault(o => o.RowId == obj.RowId);

                // A row already shown is refreshed in place while it still passes the filter;
                // otherwise it is removed.
                if (findinfo != null)
                {
                    if (FilterPosiSourceInfo(obj))
                    {
                        findinfo.UpdateByNewInfo(obj);
                    }
                    else
                    {
                        // Removal also drops this row id from the target lists of sibling rows
                        // with the same account and stock, so nobody can pick it any more. Entries
                        // are matched by the string form of the RowId.
                        StockGroupPositionInfos.Remove(findinfo);
                        // 有可能当前这个行号为某个行号的目标
                        IEnumerable<StockGroupPositionModelForTrade> list = StockGroupPositionInfos.Where(o=>o.AssetAccoNo == findinfo.AssetAccoNo && o.StockCodeNo == findinfo.StockCodeNo 
                            && o.RowId != findinfo.RowId && o.OpenPosiDate < OperatorManager.Instance.GetOperatorInfo().InitDate && o.PosiQty > 0);
                        // Count() runs the query once, and the foreach runs it again over the
                        // collection after the removal.
                        if (list != null && list.Count() > 0)
                        { 
                            foreach(StockGroupPositionModelForTrade item in list)
                            {
                                TargetRowIdModel target = item.TargetRowIds.FirstOrDefault(o => o.TartegRowId == findinfo.RowId.ToString());
                                if (target != null)
                                {
                                    item.TargetRowIds.Remove(target);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A position not yet shown is added only if it passes the filter; one that
                    // fails is ignored.
                    if (FilterPosiSourceInfo(obj))
                    {
                        // Unlike the rows built in GetStockGroupPosiInfos, this row gets no blank
                        // entry and no target rows of its own here.
                        StockGroupPositionModelForTrade newInfo = new StockGroupPositionModelForTrade(obj);

                        StockGroupPositionInfos.Add(newInfo);

                        List<AccountModel> accounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
                        newInfo.TargetAccounts = new ObservableCollection<TargetAccountModel>();
                        foreach (AccountModel account in accounts)
                        {
                            if (newInfo.AssetAccoNo == account.AssetAccoNo)
                            {
                                TargetAccountModel target = new TargetAccountModel()
                                {
                                    TartegAccount = account.Product_Name + "-" + account.ExchGroupName + "-" + account.AssetAccoName,
                                    AssetAccoNo = account.AssetAccoNo,
                                    ExchGroupNo = account.Exch_group_No,
                                    ProductNo = account.Product_No
                                };
                                newInfo.TargetAccounts.Add(target);
                            }
                        }
                        newInfo.SelectedTargetAccount = newInfo.TargetAccounts.FirstOrDefault();
                        // The new row is offered as a target to its existing siblings. The
                        // duplicate check keeps each row id once per list. Its open date and
                        // combo code are stored as in entries built in GetStockGroupPosiInfos.
                        IEnumerable<StockGroupPositionModelForTrade> list = StockGroupPositionInfos.Where(o => o.AssetAccoNo == newInfo.AssetAccoNo && o.StockCodeNo == newInfo.StockCodeNo
                            && o.RowId != newInfo.RowId && o.OpenPosiDate < OperatorManager.Instance.GetOperatorInfo().InitDate && o.PosiQty > 0);
                        if (list != null && list.Count() > 0)
                        {
                            foreach (StockGroupPositionModelForTrade item in list)
                            {
                                
                                TargetRowIdModel target = item.TargetRowIds.FirstOrDefault(o => o.TartegRowId == newInfo.RowId.ToString());
                                if (target == null)
                                {
                                    item.TargetRowIds.Add(new TargetRowIdModel() { TartegRowId = newInfo.RowId.ToString(), AssetAccoNo = newInfo.AssetAccoNo, ExchGroupNo = newInfo.ExchGroupNo, ProductNo = newInfo.ProductNo, OpenDate = newInfo.OpenPosiDate, ComboCode = newInfo.ComboCode });
                                }
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// 对持仓进行过滤
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>TRUE 表示为可以显示的持仓信息</returns>
        private bool FilterPosiSourceInfo(StockGroupPositionModel obj)
        {
            // A position is excluded if it opened on or after the operator's init date; one opened
            // exactly on the init date is excluded too.
            if (obj.OpenPosiDate >= OperatorManager.Instance.GetOperatorInfo().InitDate)
            {
                return false;
            }
            // Positions flagged as not shown are excluded.
            if (!obj.IsShow)
            {
                return false;
            }
            // Positions with zero or negative quantity are excluded.
            if (obj.PosiQty <= 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 界面表格变量相关设置
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            gridView = grid;
            // The grid is registered under the same key that DoCustomColumn passes to the column
            // dialog, so both work on the same stored column setup.
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("StockGroupPosiMagChangeCost", gridView);
        }
        #region 列选择
        /// <summary>
        /// 自定义列显示命令
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                // The command is built on first access and reused after that.
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }
                return this.customColumnsCommand;
            }
        }

        /// <summary>
        /// 自定义列显示
        /// </summary>
        private void DoCustomColumn()
        {
            // Opens the column settings dialog for this grid under the shared key.
            WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel pakeypricerm = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel("StockGroupPosiMagChangeCost", this.gridView, null);
            ShowDialog<WELVAVEX.Client.SetParamDlg.GridParamDlgView>(pakeypricerm);
        }
        #endregion

        #region 导出Excel表格
        /// <summary>
        /// 导出表格
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (this._exportDataCommand == null)
                {
                    this._exportDataCommand = new DelegateCommand(this.ExportData);
                }
                return this._exportDataCommand;
            }
        }

        /// <summary>
        /// 导出表格
        /// </summary>
        private void ExportData()
        {
            // Exports whatever the bound grid currently holds.
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(this.gridView, this);
        }
        #endregion

        #region 组合查询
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
        public void DoRefreshCommand()
        {
            // Only asks the data center to query again; rows here change only through the
            // subscribed data-center events.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupPositionInfo();
        }
        #endregion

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
        public void DoOkCommand()
        {
            // The user must have selected at least one row.
            if (SelectedStockGroupPositionInfos == null || SelectedStockGroupPositionInfos.Count == 0)
            {
                Alert("请选择需要操作的持仓！");
                return;
            }

            // Pushed position changes are applied on the UI thread too, so they do not alter the
            // rows while requests are being built.
            // A row is in the batch if its cost or quantity was edited, or if it has neither a
            // target row (the blank entry) nor a target account; such a row counts as failed
            // below and is not sent. The rows are filtered once into a list,
            // so the check, the count and the sends below all see the same rows.
            List<StockGroupPositionModelForTrade> optrowids = SelectedStockGroupPositionInfos.Where(o => o.NewCost != o.CostAmt || o.NewPosiQty != o.PosiQty || (o.SelectedTargetRowId.TartegRowId.Trim().Length == 0 && o.SelectedTargetAccount == null)).ToList();
            // With rows selected but none changed, the user is warned and nothing is sent.
            if (optrowids == null || optrowids.Count == 0)
            {
                Alert("所选信息数据没有改变！");
                return;
            }

            // Counters are reset before the loop because replies can reach ShowResult while later
            // rows are still being sent. For example, with three rows where one has no target
            // account, the first failure makes the tally 1 of 3, and the batch closes only when
            // both replies have been counted.
            IsBusy = true;
            OptCount = optrowids.Count;
            OptFailCount = 0;
            OptSuccCount = 0;

            // Every request is built from the same operator's common fields.
            Operator optInfo = OperatorManager.Instance.GetOperatorInfo();
            foreach (StockGroupPositionModelForTrade item in optrowids)
            {
                if (item.SelectedTargetAccount == null)
                {
                    this.ShowResult(false);
                    continue;
                }
                ReqFunctdsecuL_2_52DTO req = new ReqFunctdsecuL_2_52DTO(optInfo.CommonDTO);

                // The menu number is looked up from the request's function code.
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.asset_acco_no = item.AssetAccoNo;
                req.co_no = item.CoNo;
                req.combo_code = item.ComboCode;
                // The request uses the row's own id as the source combo position and the row's
                // open date as the source date.
                req.combo_posi_id = item.RowId;
                req.exch_group_no = item.ExchGroupNo;
                req.exch_no = item.ExchangeNo;
                req.source_date = item.OpenPosiDate;
                // A failed parse leaves targetrowid at 0, which is what the blank entry sends.
                ulong.TryParse(item.SelectedTargetRowId.TartegRowId, out ulong targetrowid);
                req.target_combo_posi_id = targetrowid;
                // NewCost is read with .Value; an empty NewPosiQty is sent as 0, so a row where
                // only the cost was edited can still be sent.
                req.occur_cost_amt = (double)item.NewCost.Value;
                req.occur_qty = item.NewPosiQty.GetValueOrDefault(); ;
                req.pd_no = item.ProductNo;
                req.stock_acco_no = item.StockAccoNo;
                req.stock_code_no = item.StockCodeNo;
                // The target exchange group comes from the chosen account, while the target combo
                // code and the target date come from the chosen target row entry.
                req.target_exch_group_no = item.SelectedTargetAccount.ExchGroupNo;
                req.target_combo_code = item.SelectedTargetRowId.ComboCode;
                req.target_date = item.SelectedTargetRowId.OpenDate;

                // OptCount is set to the number of rows before any send, so ShowResult ends
                // the batch only after every request has answered.
                string errinfo;
                // A send that fails at once is counted as a failure here; a send that succeeds is
                // counted later, when its reply reaches req_OnReceviedCallBack.
                bool sendresult = optInfo.TradeLogic.AsyncSend(req, out errinfo, req_OnReceviedCallBack, 5000);
                if (!sendresult)
                {
                    this.ShowResult(false);
                }
            }
        }

        /// <summary>
        /// Removes this handler from the request's callback event and then counts the reply as a
        /// success or a failure by its IsSuccess.
        /// </summary>
        private void req_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnReceviedCallBack;
            ShowResult(req.IsSuccess);
        }

        private void ShowResult(bool result)
        {
            // The lock keeps an increment and the completion check together, since send failures
            // on the UI thread and replies can reach this method from different threads.
            lock (resultLock)
            {
            if (result)
                OptSuccCount++;
            else
                OptFailCount++;

            // OptCount is the number of rows in the batch; >= rather than == still closes the batch
            // should more results than that ever be counted.
            if (OptFailCount + OptSuccCount >= OptCount)
            {
                // IsBusy is cleared when the last row of the batch is counted. The summary alert
                // is posted to the UI thread and shows the success and failure counts.
                IsBusy = false;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("零股划转完成\n成功："+OptSuccCount.ToString() + "\n失败：" + OptFailCount.ToString());
                }));
            }
            }
        }
        #endregion

        #region 反初始化
        /// <summary>
        /// 反初始化
        /// </summary>
        public override void UnInit()
        {
            // Both push handlers are detached, so later data-center events no longer update the
            // rows or touch the grid.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied -= InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate -= InStockTradingDataCenter_OnStockGroupPositionUpdate;

            base.UnInit();
        }
        #endregion
    }
}
