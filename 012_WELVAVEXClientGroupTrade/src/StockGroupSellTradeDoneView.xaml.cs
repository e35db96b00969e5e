/*
 * Pairs a plugin window with a view model that lists trade records whose OperKind is "27" and
 * whose Record_valid_flag is 1. The window is exported to MEF as a non-shared PluginBase. It
 * creates the view model, binds it, hands it the grid, then runs Init on a thread-pool task, and
 * forwards F5Refresh and UnInit to it. Init subscribes to three data-center events and then
 * reloads the current records. The event handlers skip records already listed under a six-field
 * key and insert new rows at index 0 through the UI Dispatcher, so the newest appear first.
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
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// 成交增格
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupSellTradeDoneView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupSellTradeDoneView : PluginBase
    {
        /// <summary>
        /// A field initializer, so the view model exists before InitializeComponent runs and before
        /// the DataContext is set.
        /// </summary>
        StockGroupSellTradeDoneViewModel viewModel = new StockGroupSellTradeDoneViewModel();
        public StockGroupSellTradeDoneView()
        {
            InitializeComponent();
            this.Title = "成交信息";
            this.DataContext = viewModel;
            // The grid must be handed over before Init starts, because the handlers recalculate
            // its aggregates.
            viewModel.SetRadGridView(stockTraderDataGrid);

            Commom.LogHelper.Logger.Debug("StockTraderInfoView");
            // The snapshot load runs on a thread-pool thread so it does not block the UI thread;
            // its list changes go back through the Dispatcher, and the constructor returns before
            // loading is done.
            System.Threading.Tasks.Task.Run(() =>
            {
                Commom.LogHelper.Logger.Debug("viewModel init");
                viewModel.Init();
            });
        }

        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }

        public override bool UnInit()
        {
            // The view model drops its data-center subscriptions before the base teardown runs.
            viewModel.UnInit();
            return base.UnInit();
        }
    }

    public class StockGroupSellTradeDoneViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// Static, so all instances of this view model share one lock and their reloads and event
        /// handlers run one at a time.
        /// </summary>
        private static readonly object traderLock = new object();
        private RadGridView gridView;

        private ObservableCollection<TraderInfo> traderInfos =
            new ObservableCollection<TraderInfo>();

        public StockGroupSellTradeDoneViewModel() : base()
        {

        }
        public ObservableCollection<TraderInfo> TraderInfos
        {
            set
            {
                // DoRefreshCommand swaps in an empty list through this setter; every path reads
                // the property, so later adds go to the new list.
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
            // DoCustomColumn opens its dialog with the same key string and grid.
            GridFieldManager.InitGridField("StockTraderInfoView", gridView);
        }

        #region 自定义列

        private ICommand customColumnsCommand;

        public ICommand CustomColumnsCommand
        {
            get
            {
                // Built on first read and reused afterwards.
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
            // Subscribing before the load keeps records raised during it: their handler waits on
            // traderLock until GetTraderInfos ends, and the duplicate check drops any record the
            // snapshot already added.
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
                if(obj.OperKind != "27")
                {
                    return;
                }

                if(obj.Record_valid_flag != 1)
                {
                    return;
                }
                // A record equal to an existing row on all six fields is skipped, so a repeated
                // push changes nothing.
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
                // Queued after the synchronous insert, so the totals include the new row; it runs
                // for duplicates too, but not for filtered-out records.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    gridView.CalculateAggregates();
                }));
            }
        }

        /// <summary>
        /// The payload is ignored; any load event reloads everything from the data center.
        /// </summary>
        private void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            GetTraderInfos();
        }

        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            lock (traderLock)
            {
                // Same filters and duplicate check per record, with one aggregate recalculation
                // per batch. Example: four records, one with another OperKind and one already
                // listed, add two rows.
                foreach (var item in obj.Item2)
                {
                    if(item.OperKind != "27")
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
            // Built on the calling thread; Invoke blocks until the UI thread has inserted the row,
            // while every caller still holds traderLock.
            TraderInfo traderInfo = new TraderInfo(obj);
            Dispatcher.Invoke(() =>
            {
                TraderInfos.Insert(0, traderInfo);
            });
        }
        /// <summary>
        /// Clears the list, then refills it with the two filters but no duplicate check; it does
        /// not recalculate aggregates.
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
                    if (obj.OperKind != "27")
                    {
                        continue;
                    }

                    if (obj.Record_valid_flag != 1)
                    {
                        continue;
                    }
                    // AddNewTraderInfo's synchronous Invoke keeps the inserts in sequence. Because
                    // each row goes to index 0, the final order is the reverse of the snapshot.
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

            // Binding a new empty list clears the grid; this method adds no rows, so rows return
            // only through the handlers subscribed in Init.
            TraderInfos = new ObservableCollection<TraderInfo>();
            DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }


        public override void UnInit()
        {
            // Removes exactly the handlers Init added, so the data center stops calling this
            // instance.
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
