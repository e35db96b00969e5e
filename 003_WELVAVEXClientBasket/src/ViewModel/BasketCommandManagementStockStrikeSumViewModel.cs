/*
 * Shows the trade records of one basket command batch, the one picked in the command sum list, and
 * keeps that list current as new trades arrive. When a TradeOfBasketCommandOrderSumViewModelArgs
 * is published, DoSelectCommand records the batch and operator, reads the batch's trades from the
 * stock trading data center and swaps in a new TraderInfos collection holding only those that pass
 * FiliterInfos. After Init has subscribed, single and bulk trade pushes are moved to the UI thread
 * and added at the top, unless a row with the same exchange and strike number is already there.
 * The grid reference passed to SetRadGridView is used by the column dialog and the export command.
 */
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.SetParamDlg;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class BasketCommandManagementStockStrikeSumViewModel : LDWindowViewModel
    {
        /// <summary>
        /// -1 means no batch has been chosen yet, so FiliterInfos rejects every trade until
        /// DoSelectCommand runs.
        /// </summary>
        int selectOperatorID = -1;
        /// <summary>
        /// Batch number of the chosen command; it is compared with each trade's Command_batch_no.
        /// </summary>
        int selectBatch_no = 0;
        private ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TraderInfo>();
        private Visibility crossButtonVisibility;
        private ObservableCollection<StockCodeInfo> _SelectedStockInfos;
        private StockCodeInfo _SelectedStockInfo;
        private ObservableCollection<ParamNameValue> directionInfos = new ObservableCollection<ParamNameValue>();
        private ParamNameValue directionInfo = new ParamNameValue();
        /// <summary>
        /// Static, so it is one lock shared by every instance of this view model.
        /// </summary>
        private static readonly object traderLock = new object();
        private RadGridView gridView;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;

        public BasketCommandManagementStockStrikeSumViewModel()
        {
            // The three direction choices are all, buy and sell; the first one, all, becomes the
            // default selection.
            DirectionInfos.Add(new ParamNameValue("全部", "1", 0));
            DirectionInfos.Add(new ParamNameValue("买入", "2", 0));
            DirectionInfos.Add(new ParamNameValue("卖出", "3", 0));
            DirectionInfo = DirectionInfos.FirstOrDefault();
        }

        /// <summary>
        /// 选择一个委托批次后，查询此批次的成交数据
        /// </summary>
        /// <param name="obj"></param>
        private void DoSelectCommand(TradeOfBasketCommandOrderSumViewModelArgs obj)
        {
            // Both fields must be set before the loop below, because FiliterInfos reads them to
            // decide which trades to keep.
            selectOperatorID = obj.SelectedStockCommandSum.OperatorID;
            // Batch_no is cast to int here, so the batch number must fit in an int.
            selectBatch_no = (int)obj.SelectedStockCommandSum.Batch_no;
            List<DataCenter.TraderInfoModel> traders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfoByCommandBatchNo(selectBatch_no);
            List<TraderInfo> tmpInfos = new List<TradingInfo.TraderInfo>();
            foreach (var item in traders)
            {
                // The data center result is filtered again, so only trades of the logged-in
                // operator with a valid flag of 1 are shown.
                if (FiliterInfos(item))
                {
                    tmpInfos.Add(new TraderInfo(item));
                }
            }
            // A new collection replaces the old one instead of being cleared, so rows from the
            // previously chosen batch are dropped all at once.
            TraderInfos = new ObservableCollection<TradingInfo.TraderInfo>(tmpInfos);
        }

        /// <summary>
        /// Fires for one pushed trade; it is attached in Init.
        /// </summary>
        void Instance_OnTraderInfoRecevied(DataCenter.TraderInfoModel obj)
        {
            // The duplicate check and the insert both run on the UI thread, one push at a time.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (traderLock)
                {
                    // Exchange number plus strike number identify a trade, so a trade that the
                    // batch query already loaded is not added a second time.
                    var trader = TraderInfos.FirstOrDefault(p => p.Exchange_no == obj.Exchange_no && p.Strike_No == obj.Strike_No);
                    if (trader == null && FiliterInfos(obj))
                    {
                        AddNewTraderInfo(obj);
                    }
                }
            }), "OnTraderInfoRecevied");
        }

        /// <summary>
        /// Bulk push; Item1 of the tuple is not read, only the list in Item2.
        /// </summary>
        void Instance_OnTraderInfosUpdated(Tuple<int, List<DataCenter.TraderInfoModel>> obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (traderLock)
                {
                    foreach (var item in obj.Item2)
                    {
                        // Each item is looked up on its own, so rows added earlier in the same
                        // loop also count as duplicates; existing rows are not updated.
                        var target = TraderInfos.FirstOrDefault(p => p.Exchange_no == item.Exchange_no && p.Strike_No == item.Strike_No);

                        if (target == null && FiliterInfos(item))
                        {
                            AddNewTraderInfo(item);
                        }
                    }
                }
            }), "OnTraderInfosUpdated");
            
        }

        /// <summary>
        /// The collection is bound to the grid, so callers run this on the UI thread, inside their
        /// lock; index 0 keeps the newest trade at the top.
        /// </summary>
        private void AddNewTraderInfo(DataCenter.TraderInfoModel obj)
        {
            TraderInfo info = new TraderInfo(obj);
            TraderInfos.Insert(0, info);
        }

        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set { this.SetProperty(ref traderInfos, value, "TraderInfos"); }
        }

        /// <summary>
        /// Shown when a stock is selected and collapsed when the selection is cleared; the setter
        /// below on SelectedStockInfo drives it.
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                if (crossButtonVisibility != value)
                {
                    SetProperty(ref crossButtonVisibility, value, "CrossButtonVisibility");
                }
            }
        }

        public ObservableCollection<StockCodeInfo> SelectedStockInfos
        {
            get
            {
                // Created lazily, so bindings never read a null collection.
                if (_SelectedStockInfos == null)
                {
                    _SelectedStockInfos = new ObservableCollection<StockCodeInfo>();
                }
                return _SelectedStockInfos;
            }
            set
            {
                if (_SelectedStockInfos != value)
                    SetProperty(ref _SelectedStockInfos, value, "SelectedStockInfos");
            }
        }

        public StockCodeInfo SelectedStockInfo
        {
            get
            {
                // The getter never returns null: after a null set, the next read creates and keeps
                // a new empty StockCodeInfo.
                if (_SelectedStockInfo == null)
                {
                    _SelectedStockInfo = new StockCodeInfo();
                }

                return _SelectedStockInfo;
            }
            set
            {
                if (_SelectedStockInfo != value)
                {
                    SetProperty(ref _SelectedStockInfo, value, "SelectedStockInfo");
                    // The visibility follows the value that was set, not the getter's result; for
                    // example, ClearSelectionCommand sets null and hides the button, even though a
                    // later read returns an empty StockCodeInfo.
                    if (value != null)
                    {
                        CrossButtonVisibility = Visibility.Visible;
                    }
                        
                    else
                    {
                        CrossButtonVisibility = Visibility.Collapsed;
                    }
                        
                }
            }
        }

        /// <summary>
        /// Created in Init, so it stays null until Init runs.
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedStockInfo = null;
        }

        private bool CanClearSelection(object arg)
        {
            // The command can always run.
            return true;
        }

        /// <summary>
        /// Must be called once after construction: the command and all three subscriptions are made
        /// here, not in the constructor.
        /// </summary>
        public void Init()
        {
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted, CanClearSelection);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;

            // Connects this view to the command sum view, which publishes this event whenever its
            // selected row changes.
            EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandOrderSumViewModelArgs>>().Subscribe(DoSelectCommand);
        }

        public ObservableCollection<ParamNameValue> DirectionInfos
        {
            get { return directionInfos; }
            set { this.SetProperty(ref directionInfos, value, "DirectionInfos"); }
        }

        public ParamNameValue DirectionInfo
        {
            get { return directionInfo; }
            set
            {
                this.SetProperty(ref directionInfo, value, "DirectionInfo");
            }
        }

        /// <summary>
        /// The grid must be set before the column dialog or export command runs, since both use
        /// gridView.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The key "BasketCommandManagementStockStrikeSumView" names the saved column layout,
            // and DoCustomColumn uses the same key.
            GridFieldManager.InitGridField("BasketCommandManagementStockStrikeSumView", gridView);
        }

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
            GridParamDlgViewModel viewMode = new GridParamDlgViewModel("BasketCommandManagementStockStrikeSumView", gridView, null);
            ShowDialog<GridParamDlgView>(viewMode);
        }

        /// <summary>
        /// A trade is kept only when a batch is chosen and the trade belongs to it and to the
        /// logged-in operator and has a valid flag of 1; null gives false.
        /// </summary>
        private bool FiliterInfos(DataCenter.TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Only the -1 marker is read from selectOperatorID; the operator match below uses the
            // logged-in operator, not the chosen one.
            if (selectOperatorID == -1 || obj.Command_batch_no != selectBatch_no)
            {
                return false;
            }

            // The operator is fetched again for every trade checked, so a login change takes
            // effect on the next check.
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
            GridViewExportHelper helper = new GridViewExportHelper();
            // The export reads the grid's current rows and columns.
            helper.Export(gridView, this);
        }
    }
}
