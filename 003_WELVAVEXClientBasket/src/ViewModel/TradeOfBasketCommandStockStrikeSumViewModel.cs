/*
 * Shows the trades (strikes) of the basket command batch chosen in the command summary view. Init
 * wires everything together: it creates the clear-selection command, attaches to the single-trade
 * and batch-trade events of the in-stock trading data center, and subscribes to the selection
 * event. Selecting a batch replaces the trade list with that batch's existing trades. Live pushes
 * are deduplicated by exchange number and strike number, filtered the same way, and inserted at
 * the top on the UI thread. Until a batch is selected the filter rejects every trade. Column
 * layout and export both use the grid handed in by SetRadGridView.
 */
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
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
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class TradeOfBasketCommandStockStrikeSumViewModel : LDWindowViewModel
    {
        /// <summary>
        /// -1 means no command has been selected yet. FiliterInfos rejects every trade while it
        /// holds this value.
        /// </summary>
        private int selectOperatorID = -1;
        private int selectBatch_no = 0;  // 根据批次 编号查询 

        /// <summary>
        /// Static, so one lock object is shared by every instance of this view model.
        /// </summary>
        private static readonly object traderLock = new object();

        private ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TraderInfo>();
        private ObservableCollection<ParamNameValue> directionInfos = new ObservableCollection<ParamNameValue>();
        private ParamNameValue directionInfo = new ParamNameValue();

        /// <summary>
        /// Visibility's default value is Visible, so the cross button starts visible until a
        /// selection is cleared.
        /// </summary>
        private Visibility crossButtonVisibility;
        public TradeOfBasketCommandStockStrikeSumViewModel()
            : base()
        {
            //买卖方向类型初始化
            this.DirectionInfos.Add(new ParamNameValue("全部", "1", 0));
            this.DirectionInfos.Add(new ParamNameValue("买入", "2", 0));
            this.DirectionInfos.Add(new ParamNameValue("卖出", "3", 0));
            // Selects the first entry, "全部".
            this.DirectionInfo = this.DirectionInfos.FirstOrDefault();
        }

        /// <summary>
        /// 接受来自篮子指令汇总视图中的 选择篮子委托明细事件
        /// </summary>
        /// <param name="obj"></param>
        private void DoSelectCommand(TradeOfBasketCommandOrderSumViewModelArgs obj)
        {
            // Subscribe is called without a ThreadOption, so this runs on the thread that
            // publishes the selection event.
            selectOperatorID = obj.SelectedStockCommandSum.OperatorID;
            selectBatch_no = (int)obj.SelectedStockCommandSum.Batch_no;

            // The batch's existing trades are reloaded and passed through the same filter as live
            // pushes. The result replaces the collection as a whole, which raises the TraderInfos
            // change so the grid rebinds.
            List<TraderInfoModel> tempList = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfoByCommandBatchNo(selectBatch_no);

            List<TraderInfo> tempTradeInfoList = new List<TraderInfo>();
            foreach (TraderInfoModel traderInfoModel in tempList)
            {
                if (this.FiliterInfos(traderInfoModel))
                {
                    tempTradeInfoList.Add(new TraderInfo(traderInfoModel));
                }
            }

            this.TraderInfos = new ObservableCollection<TraderInfo>(tempTradeInfoList);
        }

        /// <summary>
        /// 收到新的 成交信息
        /// </summary>
        /// <param name="item"></param>
        private void Instance_OnTraderInfoRecevied(TraderInfoModel item)
        {
            // The duplicate check and the insert both run on the UI thread, one push at a time.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (traderLock)
                {
                    /// 过滤
                    TraderInfo find = TraderInfos.FirstOrDefault(p => p.Exchange_no == item.Exchange_no && p.Strike_No == item.Strike_No);

                    // A trade already in the list is ignored, and the existing row is not updated
                    // with the pushed values.
                    if (find == null)
                    {
                        if (this.FiliterInfos(item))
                        {
                            // FiliterInfos keeps the new row to the selected batch, the operator
                            // and the valid flag.
                            this.AddNewTraderInfo(item);
                        }
                    }
                }
            }), "OnTraderInfoRecevied");
        }

        /// <summary>
        /// 批量收到新的 成交信息
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            // The whole batch runs on the UI thread in one go, so a single push cannot slip in
            // between two items of the batch.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (traderLock)
                {
                    // Only Item2 of the tuple is read.
                    foreach (TraderInfoModel item in obj.Item2)
                    {
                        /// 过滤
                        TraderInfo find = TraderInfos.FirstOrDefault(p => p.Exchange_no == item.Exchange_no && p.Strike_No == item.Strike_No);

                        // Each insert is made before the next item is checked, so two equal items
                        // in one batch give one row.
                        if (find == null)
                        {
                            if (this.FiliterInfos(item))
                            {
                                this.AddNewTraderInfo(item);
                            }
                        }
                    }
                }
            }), "OnTraderInfosUpdated");
        }

        /// <summary>
        /// 把新的成交播放到界面
        /// </summary>
        /// <param name="obj"></param>
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            // The ObservableCollection is bound to the grid and must only be changed on the UI
            // thread, where both callers run this.
            TraderInfo newInfo = new TraderInfo(obj);

            // Inserting at index 0 keeps the newest trade at the top of the grid.
            this.TraderInfos.Insert(0, newInfo);
        }

        public ObservableCollection<TraderInfo> TraderInfos
        {
            get
            {
                return this.traderInfos;
            }
            set
            {
                this.SetProperty(ref this.traderInfos, value, "TraderInfos");
            }
        }

        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                if (crossButtonVisibility != value)
                {
                    this.SetProperty(ref this.crossButtonVisibility, value, "CrossButtonVisibility");
                }
            }
        }

        private ObservableCollection<StockCodeInfo> _SelectedStockInfos;
        public ObservableCollection<StockCodeInfo> SelectedStockInfos
        {
            get
            {
                // Created lazily, so the getter never returns null.
                if (_SelectedStockInfos == null)
                {
                    _SelectedStockInfos = new ObservableCollection<StockCodeInfo>();
                }
                return _SelectedStockInfos;
            }

            set
            {
                if (_SelectedStockInfos != value)
                {
                    this.SetProperty(ref this._SelectedStockInfos, value, "SelectedStockInfos");
                }
            }
        }

        private StockCodeInfo _SelectedStockInfo;
        public StockCodeInfo SelectedStockInfo
        {
            get
            {
                // The getter also never returns null. After the selection is set to null, the next
                // read creates an empty StockCodeInfo without raising any notification.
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
                    this.SetProperty(ref this._SelectedStockInfo, value, "SelectedStockInfo");
                    // The visibility follows only the assigned value: null collapses the cross
                    // button and anything else shows it.
                    if (value != null)
                    {
                        this.CrossButtonVisibility = Visibility.Visible;
                    }
                    else
                    {
                        this.CrossButtonVisibility = Visibility.Collapsed;
                    }
                }
            }
        }

        // Clear Selection (Tag)

        /// <summary>
        /// Gets the ClearSelection (Tag) Command.
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// Called when ClearSelection (Tag) Command is executed.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Goes through the setter above, so the cross button collapses as well.
            this.SelectedStockInfo = null;
        }

        /// <summary>
        /// Returns whether the ClearSelection (Tag) Command can be executed.
        /// </summary>
        private bool CanClearSelection(object arg)
        {
            return true;
        }

        /// <summary>
        /// ClearSelectionCommand stays null until this runs, so Init must be called before the view
        /// binds to or invokes the command.
        /// </summary>
        public void Init()
        {
            // 初始化命令
            this.ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted, this.CanClearSelection);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;

            // 确保消息注册之后再进行设置页面状态数据显示
            this.EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandOrderSumViewModelArgs>>().Subscribe(DoSelectCommand);
        }

        public ObservableCollection<ParamNameValue> DirectionInfos
        {
            get
            {
                return this.directionInfos;
            }
            set
            {
                this.SetProperty(ref directionInfos, value, "DirectionInfos");
            }
        }

        public ParamNameValue DirectionInfo
        {
            get
            {
                return this.directionInfo;
            }
            set
            {
                this.SetProperty(ref directionInfo, value, "DirectionInfo");
            }
        }

        /// <summary>
        /// 过滤 委托
        /// </summary>
        /// <returns></returns>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            // Accepts a trade only if it is not null, a batch is chosen and the trade belongs to
            // it and to the logged-in operator and has record_valid_flag 1.
            if (obj == null)
            {
                return false;
            }

            // Example: with batch 12 selected, a trade from batch 12 by the logged-in operator
            // with flag 1 passes; the same trade with flag 0, or from batch 13, does not.
            if (selectOperatorID == -1 || obj.Command_batch_no != selectBatch_no)
            {
                return false;
            }

            // The current operator is looked up again for every trade that is checked.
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

        RadGridView gridView;
        /// <summary>
        /// Must be called before the column dialog or export runs, because both use gridView. The
        /// same key is passed here and to GridParamDlgViewModel so both refer to one saved layout.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("TradeOfBasketCommandStockStrikeSumView", this.gridView);
        }

        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance.
                if (this.customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(() =>
                    {
                        this.DoCustomColumn();

                    });
                }
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            //列设置对话框
            GridParamDlgViewModel layoutView = new GridParamDlgViewModel("TradeOfBasketCommandStockStrikeSumView", this.gridView, null);
            base.ShowDialog<GridParamDlgView>(layoutView);
        }

        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(() =>
                    {
                        this.ExportData();

                    });
                }
                return _exportDataCommand;
            }
        }
        /// <summary>
        /// Exports the grid that SetRadGridView supplied, and passes this view model along to the
        /// helper.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }
    }
}
