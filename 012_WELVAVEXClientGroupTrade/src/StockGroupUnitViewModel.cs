/*
 * Keeps a filtered, grid-bound list of stock combination units in step with the trading data
 * center. Init loads a snapshot under a static lock and then subscribes to the data center's bulk
 * and single-row push events. Each push is applied to StockGroupInfos on the UI thread and is
 * followed by a recalculation of the grid's aggregates. Selection changes and confirmed edits are
 * broadcast through the event aggregator with this view model as payload. Deletes send one
 * asynchronous request per selected row and count the callbacks so that one summary can be shown,
 * and UnInit detaches the push handlers.
 */
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.ComposeTrade;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.EventArgs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using WELVAVEX.Client.TradingInfo;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Enums;

namespace WELVAVEX.Client.GroupTrade
{
    public class StockGroupUnitViewModel:LDViewModelBase
    {
        /// <summary>
        /// Static, so every instance of this view model serialises its loads against the same
        /// lock; updates run on the UI thread instead.
        /// </summary>
        private static readonly object infoLock = new object();
        /// <summary>
        /// Set through SetViewGridView. Both push handlers call CalculateAggregates on it, so it
        /// must be assigned before Init subscribes them.
        /// </summary>
        RadGridView gridview;

        private ObservableCollection<StockGroupUnitModel> _StockGroupInfos = new ObservableCollection<StockGroupUnitModel>();

        public ObservableCollection<StockGroupUnitModel> StockGroupInfos
        {
            get { return _StockGroupInfos; }
            set
            {
                // GetStockGroupUnitInfos uses this setter to swap in a whole new sorted collection
                // rather than editing the current one.
                SetProperty(ref _StockGroupInfos, value);
            }
        }


        private StockGroupUnitModel _SelectedItem;
        /// <summary>
        /// 选择项
        /// </summary>
        public StockGroupUnitModel SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                this.SetProperty(ref this._SelectedItem, value);
                // The event is published on every assignment, even when SetProperty finds the
                // value unchanged, so subscribers can be notified repeatedly for the same row.
                this.EventAggregator.GetEvent<PubSubEvent<StockGroupUnitViewModel>>().Publish(this);
            }
        }

        private ObservableCollection<StockGroupUnitModel> _selectedItems = new ObservableCollection<StockGroupUnitModel>();

        /// <summary>
        /// 多选项
        /// </summary>
        public ObservableCollection<StockGroupUnitModel> SelectedItems
        {
            // This class never fills it; DelStockGroupUnit reads it as the set of rows to delete.
            get { return _selectedItems; }
        }

        public void SetViewGridView(RadGridView gridview)
        {
            this.gridview = gridview;
        }

        /// <summary>
        /// The data is loaded before the handlers are subscribed. The snapshot swap is already
        /// queued on the UI thread, so any push handled after subscribing is queued behind it and
        /// edits the new collection.
        /// </summary>
        public void Init()
        {
            GetStockGroupUnitInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitRecevied += InStockTradingDataCenter_OnStockGroupUnitRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate += InStockTradingDataCenter_OnStockGroupUnitUpdate;
        }

        private void GetStockGroupUnitInfos()
        {
            lock (infoLock)
            {
                try
                {
                    List<StockGroupUnitModel> _stockgroupunitInfos = new List<StockGroupUnitModel>();

                    List<StockGroupUnitModel> retinfos = null;

                    retinfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos();

                    if (retinfos != null)
                    {
                        foreach (var retinfo in retinfos)
                        {
                            // Each row that passes FilterSourceInfo is copied into a new
                            // StockGroupUnitModel, so the grid does not hold the objects the data
                            // center returned.
                            if (FilterSourceInfo(retinfo))
                            {
                                StockGroupUnitModel newone = new StockGroupUnitModel();
                                ClassHelper<StockGroupUnitModel>.CopyTProperty(retinfo, ref newone);
                                _stockgroupunitInfos.Add(newone);
                            }
                        }
                    }

                    // The list is built on the calling thread, and only the swap is posted to the
                    // UI thread. Rows are ordered newest RowId first, so RowIds 3, 7, 5 become 7,
                    // 5, 3; rows added later by pushes are appended at the end.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        StockGroupInfos = new ObservableCollection<StockGroupUnitModel>(_stockgroupunitInfos.OrderByDescending(p => p.RowId));
                    }));
                }
                catch (Exception ex)
                {
                    // Any failure during the load is logged, and the current collection is left as
                    // it was.
                    LogHelper.Logger.Error(ex.ToString());
                }

            }
        }

        private void InStockTradingDataCenter_OnStockGroupUnitUpdate(StockGroupUnitModel obj)
        {
            UpDateStockGroupUnitInfo(obj);

            // The row change is queued before the aggregate recalculation, so with in-order
            // dispatch the totals include the change.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    gridview.CalculateAggregates();
                }));
        }

        private void InStockTradingDataCenter_OnStockGroupUnitRecevied(List<StockGroupUnitModel> obj)
        {
            // A bulk push is applied row by row through the same path as a single update, with one
            // aggregate recalculation after all rows.
            foreach (var item in obj)
            {
                UpDateStockGroupUnitInfo(item);
            }

            Dispatcher.BeginInvoke(new Action(() =>
                {
                    gridview.CalculateAggregates();
                }));
        }

        private void UpDateStockGroupUnitInfo(StockGroupUnitModel obj)
        {
            // Lookup and change run together in one queued action on the UI thread, where the
            // collection is changed, so the lookup never reads it while it changes, and a push
            // never waits for the UI thread; queued in push
            // order, a second push for the same RowId finds the row the first added.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var findinfo = StockGroupInfos.FirstOrDefault(o => o.RowId == obj.RowId);

                if (findinfo != null)
                {
                    // An existing row that still passes the filter is overwritten in place. A row
                    // that now fails, for example because IsDelete has been set, is removed.
                    if (FilterSourceInfo(obj))
                    {
                        ClassHelper<StockGroupUnitModel>.CopyTProperty(obj, ref findinfo);
                    }
                    else
                    {
                        StockGroupInfos.Remove(findinfo);
                    }
                }
                else
                {
                    // An unknown RowId is added only if it passes the filter, so a push for a
                    // deleted unit, or for another operator's non-public unit, never adds a row.
                    if (FilterSourceInfo(obj))
                    {
                        StockGroupUnitModel newInfo = new StockGroupUnitModel();
                        ClassHelper<StockGroupUnitModel>.CopyTProperty(obj, ref newInfo);
                        StockGroupInfos.Add(newInfo);
                    }
                }
            }));
        }

        /// <summary>
        /// 数据过滤
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterSourceInfo(StockGroupUnitModel obj)
        {
            if (obj.IsDelete)
                return false;

            // Any IsPublic value other than 1 keeps the row only for its owner. With OporNo 1001,
            // the row is kept only when the current operator's account string is "1001".
            if (obj.IsPublic != 1)
            {
                if (obj.OporNo.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                    return false;
            }

            return true;
        }

        private ICommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                    _refreshCommand = new DelegateCommand(RefreshInfo);

                return _refreshCommand;
            }
        }

        private void RefreshInfo()
        {
            // This only asks the data center to query again; StockGroupInfos is not changed here.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupUnitInfo();
        }

        private ICommand _addCommand;
        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                    _addCommand = new DelegateCommand(AddStockGroupUnit);

                return _addCommand;
            }
        }

        private void AddStockGroupUnit()
        {
            // Opens the edit dialog on a blank model in add mode, and the dialog result is not
            // used.
            EditComposeDlgViewModel viewmodel = new EditComposeDlgViewModel(new StockGroupUnitModel(), OperType.Add);
            ShowDialog<EditComposeDlgView>(viewmodel);
        }

        /// <summary>
        /// 修改命令
        /// </summary>
        private ICommand _modCommand;
        /// <summary>
        /// 修改命令
        /// </summary>
        public ICommand ModCommand
        {
            get
            {
                if (_modCommand == null)
                    _modCommand = new DelegateCommand(ModStockGroupUnit);

                return _modCommand;
            }
        }

        private void ModStockGroupUnit()
        {
            if(SelectedItem != null)
            {
                // The selected row object itself is passed to the dialog's view model.
                EditComposeDlgViewModel viewmodel = new EditComposeDlgViewModel(SelectedItem, OperType.Modify);
                var ret = ShowDialog<EditComposeDlgView>(viewmodel);
                // Only a true dialog result republishes the event that the SelectedItem setter
                // raises; a false or null result publishes nothing.
                if (ret == true)
                {
                    this.EventAggregator.GetEvent<PubSubEvent<StockGroupUnitViewModel>>().Publish(this);
                }
            }
        }

        /// <summary>
        /// These are the delete tallies. totalcount counts the requests that were sent, and the
        /// callbacks add to the success and failure counts until their sum reaches it.
        /// </summary>
        private int seccussedcount;
        private int failedcount;
        private int totalcount;

        /// <summary>
        /// 删除命令
        /// </summary>
        private ICommand _delCommand;
        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DelCommand
        {
            get
            {
                if (_delCommand == null)
                    _delCommand = new DelegateCommand(DelStockGroupUnit);

                return _delCommand;
            }
        }

        private void DelStockGroupUnit()
        {
            if (SelectedItems.Count == 0)
            {
                base.Alert("请选择要删除的项!");
                return;
            }

            var ret = base.Confirm("是否要删除!");
            if (ret == true)
            {
                seccussedcount = 0;
                failedcount = 0;
                totalcount = 0;

                // ToList takes a snapshot, so the loop is unaffected if the selection changes
                // while requests go out.
                foreach (StockGroupUnitModel reqinfo in SelectedItems.ToList())
                {
                    Operator dt = OperatorManager.Instance.GetOperatorInfo();
                    var fun = new ReqFunctdsecuL_1_33DTO(dt.CommonDTO);
                    fun.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(fun.CommonDTO.func_code);
                    // The unit's RowId is sent as the combination id to delete and is also used as
                    // the request's string tag.
                    fun.combo_id = reqinfo.RowId;
                    fun.StrTag = fun.combo_id.ToString();
                    string strErrInfo;

                    // Only requests that AsyncSend accepts are counted. A rejected request is
                    // neither counted nor reported as failed, and its error text is not used.
                    if (dt.TradeLogic.AsyncSend(fun, out strErrInfo, req_OnDelReceviedCallBack, 5000))
                    {
                        totalcount++;
                    }
                }
            }
        }

        private void req_OnDelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaching here means a later raise of this request's callback event no longer
            // reaches the handler.
            req.OnReceviedCallBack -= req_OnDelReceviedCallBack;

            if (req.IsSuccess)
                seccussedcount++;
            else
                failedcount++;

            // Once the tallies reach the number sent, one summary is shown. With 3 sent, 2
            // succeeding and 1 failing, it reports 2 successes and 1 failure; with no failures it
            // reports that all succeeded.
            if (failedcount + seccussedcount >= totalcount)
            {
                if (failedcount == 0)
                {
                    // Invoke blocks the callback's thread until the alert call returns on the UI
                    // thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        base.Alert("全部执行成功！");
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        base.Alert("[" + seccussedcount + "]条执行成功；\n[" + failedcount + "]条执行失败！");
                    }));
                }
            }
        }

        public override void UnInit()
        {
            base.UnInit();
            // Detaching both handlers means later pushes no longer reach this view model or its
            // grid.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitRecevied -= InStockTradingDataCenter_OnStockGroupUnitRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate -= InStockTradingDataCenter_OnStockGroupUnitUpdate;
        }
    }
}
