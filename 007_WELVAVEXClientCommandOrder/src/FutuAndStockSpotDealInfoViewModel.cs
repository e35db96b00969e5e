/*
 * Shows the current operator's deal records in a grid, either one row per deal or combined into
 * groups by a chosen key. Init subscribes to three data-center events. A full load rebuilds the
 * list through GetTraderInfos. Single and batch updates go through AddNewTraderInfo, which inserts
 * new rows or updates existing ones in place. Changing SelectedOrderSumType reloads the whole list
 * under the new grouping. SetRadGridView must run before the column and export commands, because
 * both use the stored grid.
 */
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
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuAndStockSpotDealInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Rows bound to the grid; GetTraderInfos replaces the whole collection, while
        /// AddNewTraderInfo inserts at index 0 (newest first) or updates an existing row.
        /// </summary>
        ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TraderInfo>();
        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set { SetProperty(ref traderInfos, value); }
        }


        ObservableCollection<string> orderSumTypeList = null;
        public ObservableCollection<string> OrderSumTypeList
        {
            get { return orderSumTypeList; }
        }

        /// <summary>
        /// Starts empty, so the first assignment from InitOrderSumType differs from it and triggers
        /// the initial load.
        /// </summary>
        string selectedOrderSumType = "";
        public string SelectedOrderSumType
        {
            get { return selectedOrderSumType; }
            set
            {
                // An unchanged value is ignored, so picking the same grouping again does not
                // reload. Otherwise the field is set and the list is rebuilt inside the same
                // dispatcher call, so GetTraderInfos always reads the new grouping.
                if (value != selectedOrderSumType)
                {
                    myDispatachInvoke(() =>
                    {
                        selectedOrderSumType = value;
                        GetTraderInfos();

                    });
                }
            }
        }

        public FutuAndStockSpotDealInfoViewModel()
        {
            InitOrderSumType();
        }

        /// <summary>
        /// 初始化订单汇总类型
        /// </summary>
        private void InitOrderSumType()
        {
            // The switch statements in AddNewTraderInfo and GetTraderInfos match these labels
            // literally, in the order None, TraderAccountStockCode, IntrOrderNo, StockCode. A
            // label with no matching case makes live updates add nothing and makes reloads use no
            // grouping.
            orderSumTypeList = new ObservableCollection<string>()  
            {
                "无","账户+证券代码","订单编号","证券代码"
            };
            SelectedOrderSumType = OrderSumTypeList.FirstOrDefault();
        }

        public void Init()
        {
            // If the selection is still the first label, the setter sees no change and does not
            // reload a second time.
            InitOrderSumType();
            // UnInit removes these three handlers. Each Init call adds another subscription, so
            // Init and UnInit calls are expected to come in pairs.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosLoad;

        }

        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(delegate
            {
                AddNewTraderInfo(obj);
            });
        }

        /// <summary>
        /// The payload is ignored and the data center is queried again, so the list follows the
        /// current grouping.
        /// </summary>
        private void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            GetTraderInfos();
        }

        /// <summary>
        /// Each record in the batch is applied in order on the dispatcher; Item1 of the tuple is
        /// not read.
        /// </summary>
        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(delegate
            {
                foreach (var item in obj.Item2)
                {
                    AddNewTraderInfo(item);
                }
            });
        }

        /// <summary>
        /// 添加新的成交
        /// </summary>
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            // Records that fail the operator, kind or validity checks are dropped before any
            // grouping.
            if (!FiliterInfos(obj)) { return; }
            TradeSumGroupTypeEnum groupType = TradeSumGroupTypeEnum.None;

            TraderInfoModel traderInfoModel = null;
            TraderInfo traderInfo = null;
            switch (selectedOrderSumType)
            {
                // With no grouping, each accepted record becomes its own new top row, so a record
                // that arrives twice is shown twice.
                case "无":
                    groupType = TradeSumGroupTypeEnum.None;
                    var traderInfoNew = new TraderInfo(obj);
                    Dispatcher.Invoke(() => { TraderInfos.Insert(0, traderInfoNew); });                   
                    break;
                case "账户+证券代码":
                    groupType = TradeSumGroupTypeEnum.TraderAccountStockCode;
                    // In grouped modes the incoming record only picks out its group. The aggregate
                    // row comes from the data center summary for that grouping, and the displayed
                    // row is found with the same key.
                    traderInfoModel = TraderDataCenterManager.Instance.InStockTradingDataCenter
                                        .GetTradeSumInfos(groupType, "36", 0, 0, null).FirstOrDefault(
                                         p => p.OperKind.Equals(obj.OperKind) && p.StockCodeNo == obj.StockCodeNo && p.Exch_group_No == obj.Exch_group_No && p.Direction == obj.Direction);
                    traderInfo = TraderInfos.FirstOrDefault(
                        p => p.OperKind.Equals(obj.OperKind) && p.StockCodeNo == obj.StockCodeNo && p.Exch_group_No == obj.Exch_group_No && p.Direction == obj.Direction);
                    break;
                case "订单编号":
                    groupType = TradeSumGroupTypeEnum.IntrOrderNo;
                    traderInfoModel = TraderDataCenterManager.Instance.InStockTradingDataCenter
                                        .GetTradeSumInfos(groupType, "36", 0, 0, null).FirstOrDefault(
p => p.OperKind.Equals(obj.OperKind) && p.Order_no == obj.Order_no);
                    traderInfo = TraderInfos.FirstOrDefault(
                        p => p.OperKind.Equals(obj.OperKind) && p.Order_no == obj.Order_no);
                    break;
                case "证券代码":
                    groupType = TradeSumGroupTypeEnum.StockCode;
                    traderInfoModel = TraderDataCenterManager.Instance.InStockTradingDataCenter
                                        .GetTradeSumInfos(groupType, "36", 0, 0, null).FirstOrDefault(
                                         p => p.OperKind.Equals(obj.OperKind) && p.StockCodeNo == obj.StockCodeNo && p.Direction == obj.Direction);
                    traderInfo = TraderInfos.FirstOrDefault(
                        p => p.OperKind.Equals(obj.OperKind) && p.StockCodeNo == obj.StockCodeNo && p.Direction == obj.Direction);
                    break;
            }
            // If the summary has no matching group, nothing changes. Otherwise the existing row is
            // refreshed from the aggregate, or a new row is inserted at the top. For example, a
            // second deal in the same stock and direction under the stock-code grouping updates
            // the one existing row.
            if (traderInfoModel != null)
            {
                if (traderInfo != null)
                {
                    traderInfo.Update(traderInfoModel);
                }
                else
                {
                    var newTraderInfo = new TraderInfo(traderInfoModel);
                    System.Threading.Thread.Sleep(2);
                    Dispatcher.Invoke(() => {
                        TraderInfos.Insert(0, newTraderInfo);
                    });
                }
            }
        }

        /// <summary>
        /// 获取成交查询
        /// </summary>
        private void GetTraderInfos()
        {
            // Any label not listed here falls back to None.
            TradeSumGroupTypeEnum groupType = TradeSumGroupTypeEnum.None;
            switch (selectedOrderSumType)
            {
                case "无":
                    groupType = TradeSumGroupTypeEnum.None;
                    break;
                case "账户+证券代码":
                    groupType = TradeSumGroupTypeEnum.TraderAccountStockCode;
                    break;
                case "订单编号":
                    groupType = TradeSumGroupTypeEnum.IntrOrderNo;
                    break;
                case "证券代码":
                    groupType = TradeSumGroupTypeEnum.StockCode;
                    break;
            }

            // All rows are built first and then swapped in with a single property assignment. The
            // grid therefore sees one replacement instead of many inserts.
            var tempInfos = new List<TraderInfo>();
            var orderinfos = TraderDataCenterManager.Instance.InStockTradingDataCenter
                             .GetTradeSumInfos(groupType, "36", 0, 0, null);
            foreach (var item in orderinfos)
            {
                if (FiliterInfos(item))
                {
                    TraderInfo obj = new TraderInfo(item);
                    tempInfos.Add(obj);
                }
            }
            Dispatcher.Invoke(new Action(() =>
            {
                TraderInfos = new ObservableCollection<TraderInfo>(tempInfos);
            }));
        }

        /// <summary>
        /// 筛选显示的记录
        /// </summary>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            // A record passes only if it is non-null, belongs to the logged-in operator, has
            // operation kind "36" and has a valid-record flag of 1. The same kind value is passed
            // to GetTradeSumInfos.
            if (obj == null) { return false; }
            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no) { return false; }
            if (obj.OperKind != "36") { return false; }
            if (obj.Record_valid_flag != 1) { return false; }
            return true;
        }

        /// <summary>
        /// Removes the three handlers that Init added, then runs the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosLoad;
            base.UnInit();
        }

        RadGridView gridView;

        /// <summary>
        /// Uses the same layout key as DoCustomColumn, so the column dialog works on the layout
        /// registered here.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuSpotSpotDealInfoView", gridView);
        }

        ICommand _CustomColumnsCommand = null;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first access and reused on every later call.
                if (_CustomColumnsCommand == null)
                {
                    _CustomColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return _CustomColumnsCommand;
            }
        }


        void DoCustomColumn()
        {
            var vm = new GridParamDlgViewModel("FutuSpotSpotDealInfoView", gridView, null);
            ShowDialog<GridParamDlgView>(vm, null);
        }

        ICommand _ExportDataCommand = null;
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
        void ExportData()
        {
            // Exports the stored grid; gridView stays null until SetRadGridView has run.
            GridViewExportHelper exp = new GridViewExportHelper();
            exp.Export(gridView, this);
        }
    }
}
