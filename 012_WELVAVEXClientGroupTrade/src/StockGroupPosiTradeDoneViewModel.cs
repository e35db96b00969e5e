/*
 * Keeps a grid-bound list of trade records for one window in step with the shared stock trading
 * data center. Init subscribes to the data center's three events and then loads its current
 * records. Every path keeps only records whose OperKind is "28" and whose Record_valid_flag is 1,
 * and the event handlers also skip records already listed. Rows are built on the calling thread
 * but inserted at index 0 on the UI thread, so the newest appear first. SetRadGridView must run
 * before Init, because the handlers, the export and the column dialog all use the stored grid;
 * UnInit removes the subscriptions.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.GroupTrade
{
    public class StockGroupPosiTradeDoneViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// Static, so every instance of this view model shares one lock: the reloads and event
        /// handlers of all open windows of this type run one at a time, not only those of this
        /// window.
        /// </summary>
        private static readonly object traderLock = new object();
        private RadGridView gridView;

        private ObservableCollection<TraderInfo> traderInfos =
            new ObservableCollection<TraderInfo>();

        public StockGroupPosiTradeDoneViewModel() : base()
        {

        }
        public ObservableCollection<TraderInfo> TraderInfos
        {
            set
            {
                // DoRefreshCommand swaps in a new, empty list through this setter, and later adds
                // go to that new list because every path reads the property rather than the field.
                SetProperty(ref traderInfos, value);
            }
            get
            {
                return traderInfos;
            }
        }

        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // DoCustomColumn passes the same key string and grid to GridParamDlgViewModel.
            GridFieldManager.InitGridField("StockTraderInfoView", gridView);
        }

        #region 自定义列

        private ICommand customColumnsCommand;

        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first read and then reused, so bindings always get the same command
                // object.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }

                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel(
                                                "StockTraderInfoView", gridView);
            ShowDialog<GridParamDlgView>(viewModel);
        }
        #endregion

        #region 导出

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
        private void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }
        #endregion

        public void Init()
        {
            // Subscribing before the load means records raised during it are not lost: a handler
            // called meanwhile waits on traderLock until GetTraderInfos finishes, and the
            // duplicate check then drops any record the snapshot already added.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied
         += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated
                += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad
                += Instance_OnTraderInfosLoad;
            GetTraderInfos();
        }

        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            lock (traderLock)
            {
                if(obj.OperKind != "28")
                {
                    return;
                }

                if(obj.Record_valid_flag != 1)
                {
                    return;
                }
                // Duplicate key: a record matching an existing row on Order_no, Strike_ID,
                // Execution_date, Strike_No, Direction and Product_No is not added again, so a
                // repeated push leaves the list unchanged. The search scans every row.
                if (TraderInfos.FirstOrDefault(
                   o => o.Order_no == obj.Order_no &&
                    o.Strike_ID == obj.Strike_ID &&
                    o.Execution_date == obj.Execution_date &&
                    o.Strike_No == obj.Strike_No &&
                    o.Direction == obj.Direction &&
                    o.Product_No == obj.Product_No) == null)
                {
                    AddNewTraderInfo(obj);
                }
                // Queued after the synchronous insert, so the recalculated totals include the new
                // row; this also runs for a duplicate, but not for a record rejected by the two
                // filters above.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    gridView.CalculateAggregates();
                }));
            }
        }

        /// <summary>
        /// The payload is ignored: a load event triggers a full reload from the data center's
        /// current records.
        /// </summary>
        private void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            GetTraderInfos();
        }

        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            lock (traderLock)
            {
                // Each record in the batch goes through the same filters and duplicate check as a
                // single record, and the aggregates are recalculated once for the whole batch.
                // Example: a batch of three valid records, one of them already listed, adds two
                // rows.
                foreach (var item in obj.Item2)
                {
                    if(item.OperKind != "28")
                    {
                        continue;
                    }

                    if(item.Record_valid_flag != 1)
                    {
                        continue;
                    }
                    if (TraderInfos.FirstOrDefault(
                        o => o.Order_no == item.Order_no &&
                        o.Strike_ID == item.Strike_ID &&
                        o.Execution_date == item.Execution_date &&
                        o.Strike_No == item.Strike_No &&
                        o.Direction == item.Direction &&
                        o.Product_No == item.Product_No) == null)
                    {
                        AddNewTraderInfo(item);
                    }
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    gridView.CalculateAggregates();
                }));
            }
        }
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            // The row object is built on the calling thread and only the insert is marshalled;
            // Dispatcher.Invoke blocks until the UI thread has run it, while every caller still
            // holds traderLock.
            TraderInfo traderInfo = new TraderInfo(obj);
            Dispatcher.Invoke(() =>
            {
                TraderInfos.Insert(0, traderInfo);
            });
        }
        /// <summary>
        /// Clears the list and refills it from GetTraderInfo with the same two filters but no
        /// duplicate check. It does not recalculate the grid's aggregates.
        /// </summary>
        private void GetTraderInfos()
        {
            lock (traderLock)
            {
                Dispatcher.Invoke(() =>
                {
                    TraderInfos.Clear();
                });
                foreach (var obj in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo())
                {
                    if (obj.OperKind != "28")
                    {
                        continue;
                    }

                    if (obj.Record_valid_flag != 1)
                    {
                        continue;
                    }
                    // AddNewTraderInfo uses Invoke rather than BeginInvoke, so each insert finishes
                    // before the next one and the order stays fixed. Inserting at 0 reverses the
                    // snapshot order.
                    AddNewTraderInfo(obj);
                }
            }
        }

        private ICommand refreshCommand;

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

            // Empties the grid by binding a new list instead of clearing the old one. This method
            // adds no rows itself; new rows arrive only through the handlers subscribed in Init.
            TraderInfos = new ObservableCollection<TraderInfo>();
            DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }


        public override void UnInit()
        {
            // Removes the same three handlers Init added, so the data center stops calling into
            // this instance.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied
                -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated
                -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad
                -= Instance_OnTraderInfosLoad;
            base.UnInit();
        }
    }
}
