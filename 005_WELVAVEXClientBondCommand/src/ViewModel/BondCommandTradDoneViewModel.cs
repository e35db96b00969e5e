/*
 * Keeps a grid-bound list of trade reports whose OperKind is "17" for the logged-in operator,
 * taken from the in-stock trading data center. Init loads the current snapshot and then subscribes
 * to three data-center events. Single reports and batch updates both go through UpdateInfoList,
 * which queues an add or replace on the UI dispatcher. A load event rebuilds the whole list from
 * the snapshot. SetRadGridView must run before the column dialog, export or aggregate refresh can
 * use the grid, and UnInit detaches the handlers.
 */
using WELVAVEX.Client.BondCommand.View;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.SetParamDlg;
using Helper = WELVAVEX.Client.SetParamDlg.GridFieldManager;
using Telerik.Windows.Controls;
namespace WELVAVEX.Client.BondCommand.ViewModel
{
    public class BondCommandTradDoneViewModel : LDWindowViewModel
    {
        /// <summary>
        /// The list is replaced whole by GetTradeInfos and RefreshInfos, and SetProperty announces
        /// the new instance. Incremental reports change the current instance in place.
        /// </summary>
        private ObservableCollection<TraderInfo> _infolist = new ObservableCollection<TraderInfo>();
        public ObservableCollection<TraderInfo> TraderInfoList
        {
            get { return _infolist; }
            set { SetProperty(ref _infolist, value, "TraderInfoList"); }
        }

        
         /// <summary>
         /// Static, so this lock is shared by every instance of the view model.
         /// </summary>
         static readonly object _dataLock = new object();
        /// <summary>
        /// Null until SetRadGridView is called.
        /// </summary>
        RadGridView gridView;
        #region Init
        /// <summary>
        /// The snapshot is loaded before subscribing. Any exception is caught and shown through
        /// Alert, so a failure while loading leaves all three events unsubscribed.
        /// </summary>
        public bool Init()
        {
            var result = false;
            try
            {
                //订阅成交回报事件
                GetTradeInfos();
                // The data center is reached through a shared instance, so these handlers keep
                // this view model referenced until UnInit removes them.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += InStockTradingDataCenter_OnTraderInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated +=InStockTradingDataCenter_OnTraderInfosUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += InStockTradingDataCenter_OnTraderInfosLoad;
            }
            catch (Exception ex)
            {
                Alert("初始化成交信息失败" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Only Item2 is read. Each model takes the same path as a single report, and the grid
        /// aggregates are recalculated once, after the loop and outside the lock.
        /// </summary>
        private void InStockTradingDataCenter_OnTraderInfosUpdated(Tuple<int, List<DataCenter.TraderInfoModel>> obj)
        {
            lock (_dataLock)
            {
                foreach (var model in obj.Item2)
                {
                    UpdateInfoList(model);
                }
            }
            UpdateCalculateAggregates(gridView);
        }

        /// <summary>
        /// The payload is ignored; the full list is rebuilt from the data center's current
        /// snapshot.
        /// </summary>
        private void InStockTradingDataCenter_OnTraderInfosLoad(Tuple<int, List<DataCenter.TraderInfoModel>> obj)
        {

            GetTradeInfos();
        }


        private void InStockTradingDataCenter_OnTraderInfoRecevied(DataCenter.TraderInfoModel obj)
        {
            lock (_dataLock)
            {
                UpdateInfoList(obj);
            }
        }

        /// <summary>
        /// Called under _dataLock. The match check and the add or replace both run together on
        /// the dispatcher, so reports for the same key are applied one after another.
        /// </summary>
        private void UpdateInfoList(DataCenter.TraderInfoModel obj)
        {

                // Reports with any other OperKind never touch the list.
                if (obj.OperKind == "17")
                {
                    var model = new TraderInfo(obj);

                    // The bound collection is changed on the UI thread. BeginInvoke queues the
                    // work and returns at once, so the match search below sees the list as it is
                    // when the queued action runs.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                    // A row matches only when all six fields are equal. Two reports that share
                    // order, strike ID, date, strike number and product but differ in direction
                    // give two separate rows.
                    var trderinfo = TraderInfoList.FirstOrDefault(o => o.Order_no == obj.Order_no &&
                        o.Strike_ID == obj.Strike_ID && o.Execution_date == obj.Execution_date &&
                        o.Strike_No == obj.Strike_No && o.Direction == obj.Direction &&
                        o.Product_No == obj.Product_No);

                    if (trderinfo == null)
                    {
                        // The filter applies to new rows and to replacements; an existing row whose
                        // incoming report fails FiliterInfos is removed.
                        if (FiliterInfos(obj))
                        {
                                TraderInfoList.Add(new TraderInfo(obj));
                        }
                    }
                    else
                    {
                            // The replacement is appended after the removal, so an updated row
                            // moves to the end. It does not return to its earlier place in the
                            // descending Strike_No order.
                            TraderInfoList.Remove(trderinfo);
                            if (FiliterInfos(obj))
                                TraderInfoList.Add(new TraderInfo(obj));
                    }
                    }));

                }
        }

        /// <summary>
        /// Applies the same OperKind and FiliterInfos checks as the live path. A null snapshot
        /// gives an empty list.
        /// </summary>
        void GetTradeInfos()
        {
            List<TraderInfo> list = new List<TraderInfo>();
            var HardwareDCM = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo();
            if (HardwareDCM != null)
            {
                foreach (TraderInfoModel model in HardwareDCM)
                {
                    if (model.OperKind == "17" && FiliterInfos(model))
                    {
                        TraderInfo tr = new TraderInfo(model);
                        list.Add(tr);
                    }
                }
            }
            TraderInfoList = new ObservableCollection<TraderInfo>(list.OrderByDescending(p => p.Strike_No));
        }

        /// <summary>
        /// The list is emptied at once, and rows come back only through the event handlers above.
        /// </summary>
        public void RefreshInfos()
        {
            TraderInfoList = new ObservableCollection<TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }

        /// <summary>
        /// All three checks must pass: the report is not null, it belongs to the current operator,
        /// and Record_valid_flag equals 1. For example, a report with flag 0 is skipped on load,
        /// and on the replace path it removes the existing row.
        /// </summary>
        bool FiliterInfos(DataCenter.TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }

            if (obj.Record_valid_flag != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the stored column layout under "BondCommandTradDoneView", the same key that the
        /// column dialog uses.
        /// </summary>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        { gridView = grid; 
            Helper.InitGridField("BondCommandTradDoneView", gridView);
        }


        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    // Created on first access; every later access returns this same instance.
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);

                }
                return customColumnsCommand;
            }
        }
        /// <summary>
        /// 自定义表格栏显示
        /// </summary>
        private void DoCustomColumn()
        {
            // The dialog works on the stored grid, which is null if SetRadGridView has not run.
            var viewModel = new GridParamDlgViewModel("BondCommandTradDoneView", gridView, null);
            ShowDialog<GridParamDlgView>(viewModel);

        }


        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new DelegateCommand(ExportData);

                return _exportDataCommand;
            }
        }

        /// <summary>
        /// 导出表格
        /// </summary>
        private void ExportData()
        {
            // A new helper is created for each export and given this view model along with the
            // grid.
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);

        }
        #endregion

        /// <summary>
        /// Detaches the same three handlers that Init attached before running the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= InStockTradingDataCenter_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= InStockTradingDataCenter_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= InStockTradingDataCenter_OnTraderInfosLoad;
            base.UnInit();
        }
    }
}
