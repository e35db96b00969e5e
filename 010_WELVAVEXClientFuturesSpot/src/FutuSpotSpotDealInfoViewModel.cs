/*
 * View model for the spot trade list: it shows the current operator's valid kind "36" trade
 * records, either one row per record or summed by a grouping chosen from OrderSumTypeList.
 * Changing SelectedOrderSumType reloads the whole list from InStockTradingDataCenter through
 * GetTraderInfos. Once Init subscribes to the data center's events, single receipts merge through
 * AddNewTraderInfo, bulk loads reload the list, and bulk updates either reload or merge record by
 * record. FiliterInfos is the shared gate for both paths, and the grid handed in through
 * SetRadGridView backs the column dialog and the export.
 */
using WELVAVEX.Client.Commom;

using WELVAVEX.Client.Commom.Enums;

using WELVAVEX.Client.DataCenter;

using WELVAVEX.Client.SetParamDlg;

using WELVAVEX.Client.TradingInfo;

using WELVAVEX.ClientPlugin;

using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.ComponentModel.Composition;

using System.Linq;

using System.Windows;

using System.Windows.Controls;


using System.Windows.Documents;

using System.Windows.Input;





using Telerik.Windows.Controls;



namespace WELVAVEX.Client.FuturesSpot

{
    public class FutuSpotSpotDealInfoViewModel : LDWindowViewModel

    {

        /// <summary>
        /// Building the list here moves the selection from "" to "无", which passes the setter's
        /// inequality check and triggers the first load; no events are subscribed until Init runs.
        /// </summary>
        public FutuSpotSpotDealInfoViewModel()
        { InitOrderSumType(); }

        /// <summary>
        /// Replaced as a whole by GetTraderInfos through the setter's SetProperty, and edited in
        /// place by AddNewTraderInfo.
        /// </summary>
        private ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TraderInfo>();
        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set
            {
                SetProperty(ref traderInfos, value, "TraderInfos");
            }
        }

        /// <summary>
        /// There is no setter; InitOrderSumType assigns the field directly with the four grouping
        /// strings.
        /// </summary>
        private ObservableCollection<string> orderSumTypeList;
        public ObservableCollection<string> OrderSumTypeList
        {
            get
            {
                return orderSumTypeList;
            }
        }

        /// <summary>
        /// Holds the chosen entry's text itself, and both switches compare against these literals.
        /// Text they don't list maps to no grouping in GetTraderInfos and to no change at all in
        /// AddNewTraderInfo.
        /// </summary>
        private string selectedOrderSumType = "";
        public string SelectedOrderSumType
        {
            get { return selectedOrderSumType; }
            set
            {
                // Selecting the current entry again does nothing, so a reselect never reloads.
                if (value != selectedOrderSumType)
                {
                    myDispatachInvoke(() =>
                    {
                        selectedOrderSumType = value;

                        GetTraderInfos();

                    }, "SelectedOrderSumType");
                }
            }
        }


        private void InitOrderSumType()
        {
            orderSumTypeList = new ObservableCollection<string>() { "无", "账户+证券代码", "订单编号", "证券代码" };
            // Picks "无", the first entry, so the list starts ungrouped.
            SelectedOrderSumType = orderSumTypeList.FirstOrDefault();
        }

        /// <summary>
        /// Calling this after the constructor leaves the selection at "无", so the setter sees no
        /// change and does not reload. Live updates arrive only after these three subscriptions
        /// exist.
        /// </summary>
        public void Init()
        {
            InitOrderSumType();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosLoad;
        }

        /// <summary>
        /// A single new record is merged into the current list rather than triggering a reload.
        /// </summary>
        void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                AddNewTraderInfo(obj);
            }, "Instance_OnTraderInfoRecevied");

        }

        /// <summary>
        /// The loaded payload is not read; the list is rebuilt from the data center's own summary
        /// query instead.
        /// </summary>
        void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                GetTraderInfos();

            }, "Instance_OnTraderInfosLoad");


        }

        void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {

                // In ungrouped mode the list is re-read so updated trades replace their rows.
                if (selectedOrderSumType == "无")
                {
                    GetTraderInfos();
                    return;
                }

                // Otherwise updated records go through the same path as single receipts, so each
                // one either refreshes its summary row or inserts a new one.
                foreach (var o in obj.Item2)
                {
                    AddNewTraderInfo(o);

                }

            }, "Instance_OnTraderInfosUpdated");

        }

        /// <summary>
        /// 当接收到新订单信息时
        /// </summary>
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            // Records that fail the gate are dropped before any lookup, so other operators' trades
            // never appear, even in grouped mode.
            if (!FiliterInfos(obj))
            {
                return;
            }

            TradeSumGroupTypeEnum groupTypeEnum = TradeSumGroupTypeEnum.无;
            TraderInfoModel curTraderModel = null;
            TraderInfo curTraderInfo = null;
            switch (selectedOrderSumType)
            {
                case "无":

                    groupTypeEnum = TradeSumGroupTypeEnum.无;

                    // In ungrouped mode each record becomes its own row at index 0, so the newest
                    // appears first; nothing checks for an existing row for the same record.
                    var info = new TraderInfo(obj);
                    Dispatcher.Invoke(() =>
                    {
                        this.TraderInfos.Insert(0, info);
                    }, "AddNewTraderInfo");
                    return;
                case "账户+证券代码":

                    groupTypeEnum = TradeSumGroupTypeEnum.账户_证券代码;
                    // Takes the data center's summary for this grouping and operator whose
                    // OperKind, code, exchange group and direction match the record, and finds the
                    // displayed row with the same key.
                    curTraderModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(groupTypeEnum, "36", obj.Operator_no).FirstOrDefault(p => p.OperKind.Equals(obj.OperKind) && p.StockCodeNo == obj.StockCodeNo && p.Exch_group_No == obj.Exch_group_No && p.Direction == obj.Direction);
                    curTraderInfo = TraderInfos.FirstOrDefault(p => p.OperKind.Equals(obj.OperKind) && p.StockCodeNo == obj.StockCodeNo && p.Exch_group_No == obj.Exch_group_No && p.Direction == obj.Direction);
                    break;
                case "订单编号":
                    groupTypeEnum = TradeSumGroupTypeEnum.内部订单号;
                    // This query passes no operator argument; rows match on OperKind and Order_no
                    // only.
                    curTraderModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(groupTypeEnum, "36").FirstOrDefault(p => p.OperKind.Equals(obj.OperKind) && p.Order_no == obj.Order_no);
                    curTraderInfo = TraderInfos.FirstOrDefault(p => p.OperKind.Equals(obj.OperKind) && p.Order_no == obj.Order_no);
                    break;
                case "证券代码":
                    groupTypeEnum = TradeSumGroupTypeEnum.证券代码;
                    curTraderModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(groupTypeEnum, "36", obj.Operator_no).FirstOrDefault(p => p.OperKind.Equals(obj.OperKind) && p.StockCodeNo == obj.StockCodeNo && p.Direction == obj.Direction);
                    curTraderInfo = TraderInfos.FirstOrDefault(p => p.OperKind.Equals(obj.OperKind) && p.StockCodeNo == obj.StockCodeNo && p.Direction == obj.Direction);

                    break;
            }

            // If the data center has no summary for the key, nothing changes. For example, under
            // 订单编号 the first fill of an order finds a summary but no row, so a row is inserted at
            // the top. A second fill finds that row and updates it, so the row count stays at one.
            if (curTraderModel != null)
            {

                if (curTraderInfo != null)
                {
                    curTraderInfo.Update(curTraderModel);
                }
                else
                {
                    var traderInfo = new TraderInfo(curTraderModel);
                    System.Threading.Thread.Sleep(2);
                    Dispatcher.Invoke(() =>
                    {
                        this.TraderInfos.Insert(0, traderInfo);
                    }, "AddNewTraderInfo");
                }
            }
        }

        /// <summary>
        /// 获取符合条件的数据
        /// </summary>
        private void GetTraderInfos()
        {
            // Text outside the four cases leaves the query ungrouped.
            TradeSumGroupTypeEnum groupTypeEnum = TradeSumGroupTypeEnum.无;
            switch (selectedOrderSumType)
            {
                case "无":
                    groupTypeEnum = TradeSumGroupTypeEnum.无;
                    break;
                case "账户+证券代码":
                    groupTypeEnum = TradeSumGroupTypeEnum.账户_证券代码;
                    break;
                case "订单编号":
                    groupTypeEnum = TradeSumGroupTypeEnum.内部订单号;
                    break;
                case "证券代码":
                    groupTypeEnum = TradeSumGroupTypeEnum.证券代码;
                    break;
            }

            // Rows are built into a plain list first, and the bound collection is swapped once at
            // the end.
            var tempTraderInfos = new List<TraderInfo>();
            // Only this operator's trades are summed; FiliterInfos keeps the kind "36" valid ones.
            foreach (var o in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(groupTypeEnum, "36", OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (!FiliterInfos(o))
                {
                    continue;
                }

                var info = new TraderInfo(o);
                tempTraderInfos.Add(info);
            }


            Dispatcher.Invoke(() =>
            {
                // A new collection replaces the old one instead of being cleared, so rows that
                // AddNewTraderInfo inserted earlier are discarded with it.
                this.TraderInfos = new ObservableCollection<TraderInfo>(tempTraderInfos);
            }, "GetTraderInfos");
        }

        /// <summary>
        /// Accepts a record only if it is not null, belongs to the logged-in operator, has OperKind
        /// "36" and has Record_valid_flag 1. The operator number is read again on each call.
        /// </summary>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }

            if (obj.OperKind != "36")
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
        /// Removes exactly the three handlers that Init added; the grid reference and the
        /// collections are kept.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosLoad;

            base.UnInit();
        }

        RadGridView gridView;
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // Applies the column layout stored under this key; DoCustomColumn opens its dialog
            // with the same key and grid.
            GridFieldManager.InitGridField("FutuSpotSpotDealInfoView", gridView);
        }

        /// <summary>
        /// Created once on first read and reused afterwards.
        /// </summary>
        ICommand _CustomColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (_CustomColumnsCommand == null)
                {
                    _CustomColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return _CustomColumnsCommand;
            }
        }
        void DoCustomColumn()
        {
            // Relies on SetRadGridView having run earlier; otherwise the dialog receives a null
            // grid.
            GridParamDlgViewModel myViewModel = new GridParamDlgViewModel("FutuSpotSpotDealInfoView", gridView, null);

            ShowDialog<GridParamDlgView>(myViewModel);
        }



        ICommand _ExportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_ExportDataCommand == null)
                {
                    _ExportDataCommand = new DelegateCommand(ExportData);
                }
                return _ExportDataCommand;
            }
        }
        /// <summary>
        /// Like the column dialog, this needs SetRadGridView to have supplied the grid, and it
        /// exports whatever gridView currently holds.
        /// </summary>
        void ExportData()
        {
            var expoter = new GridViewExportHelper();
            expoter.Export(gridView, this);
        }
    }
}
