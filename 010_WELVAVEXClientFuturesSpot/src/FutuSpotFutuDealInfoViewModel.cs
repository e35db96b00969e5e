/*
 * Shows execution records from the futures trading data center. Only records for the logged-in
 * operator with OperKind "36" and Record_valid_flag 1 are kept. On construction, a snapshot is
 * read and sorted by Strike_No descending. A single-record event and a batch event are then merged
 * by Strike_No: a matching row gets a new price and volume, and an unmatched record is inserted at
 * the top. A grid reference set through SetRadGridView is shared by the column-settings and export
 * commands, so it must be set before either runs. UnInit detaches both data-center handlers and
 * then calls the base cleanup.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotFutuDealInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// GetTraderInfos replaces this collection whole, while the event handlers change it in
        /// place.
        /// </summary>
        private ObservableCollection<FutuSpotFutuDealInfoModel> _TraderInfos = new ObservableCollection<FutuSpotFutuDealInfoModel>();
        public ObservableCollection<FutuSpotFutuDealInfoModel> TraderInfos { get { return _TraderInfos; } set { SetProperty(ref _TraderInfos, value); } }

        /// <summary>
        /// This field stays null until SetRadGridView is called. Both commands pass it along
        /// unchecked.
        /// </summary>
        RadGridView gridView;
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;

            // The key "FutuSpotFutuDealInfoView" is also used in DoCustomColumn, so both calls
            // work on the same grid field setup.
            GridFieldManager.InitGridField("FutuSpotFutuDealInfoView", gridView);
        }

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
            var vm = new GridParamDlgViewModel("FutuSpotFutuDealInfoView", gridView);
            ShowDialog<GridParamDlgView>(vm);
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

        void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            // Export uses the grid that SetRadGridView supplied, not the TraderInfos collection.
            helper.Export(gridView, this);
        }

        public FutuSpotFutuDealInfoViewModel()
        { 
            // The snapshot is taken before the events are subscribed.
            GetTraderInfos();

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnTraderInfoRecevied += new Action<TraderInfoModel>(Instance_OnTraderInfoRecevied);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnTraderInfosUpdated += new Action<Tuple<int, List<TraderInfoModel>>>(Instance_OnTraderInfosUpdated);
        }


        public override void UnInit()
        {
            // A method group and a new delegate for the same method compare equal, so both
            // removals detach their handlers.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnTraderInfosUpdated -= new Action<Tuple<int, List<TraderInfoModel>>>(Instance_OnTraderInfosUpdated);


            base.UnInit();
        }

        private void GetTraderInfos()
        {
            myDispatachInvoke(() =>
            {
                List<FutuSpotFutuDealInfoModel> tmplist = new List<FutuSpotFutuDealInfoModel>();
                // The Where clause already narrows to OperKind "36". FiliterInfos repeats that
                // test and adds the operator and valid-flag checks.
                foreach (var item in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetTraderInfo().Where(p => p.OperKind == "36").ToList())
                {
                    if (!FiliterInfos(item)) continue;
                    // Snapshot rows take ContractCode from InstrumentId and leave ContractName
                    // unset. Rows added by AddNewTraderInfo take StockCode and StockName instead.
                    var viewInfo = new FutuSpotFutuDealInfoModel()
                    {
                        Product = item.Product_Name,
                        Account = item.Asset_account_name,
                        ExchangeGroup = item.Exch_group_name,
                        ContractCode = item.InstrumentId,
                        Strike_No = item.Strike_No,
                        OrderNo = item.Order_no,
                        Direction = item.Direction,
                        OpenClose = item.CombOffsetFlag,
                        ExecutionTime = item.Execution_time,
                        DealPrice = item.Execution_price,
                        DealVolume = item.Execution_qty,
                        StrikeFare = item.Strike_fare,
                        CombHedgeFlag = item.CombHedgeFlag,
                    };

                    tmplist.Add(viewInfo);
                }

                // The descending sort applies only to the snapshot. Later inserts go to index 0
                // without re-sorting. For example, a push with a lower Strike_No than the first
                // row still lands above it.
                TraderInfos = new ObservableCollection<FutuSpotFutuDealInfoModel>(from p in tmplist orderby p.Strike_No descending select p);

            });
        }

        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                // The update is filtered first and then matched on Strike_No, so records from
                // other operators or kinds never touch the visible rows.
                if (!FiliterInfos(obj)) return;
                // Only DealPrice and DealVolume change on a match. Product, account, time and the
                // other fields stay as first loaded.
                FutuSpotFutuDealInfoModel updateobj = TraderInfos.FirstOrDefault(p => p.Strike_No == obj.Strike_No);
                if (updateobj == null)
                { 
                    AddNewTraderInfo(obj);
                }
                else
                {
                    updateobj.DealPrice = obj.Execution_price; 
                    updateobj.DealVolume = obj.Execution_qty;
                }
            });
        }

        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                // Item1 of the tuple is not read. Each record in Item2 goes through the same
                // filter and merge as a single-record event.
                foreach (var item in obj.Item2)
                {
                    if (!FiliterInfos(item)) continue;
                    FutuSpotFutuDealInfoModel updateobj = TraderInfos.FirstOrDefault(p => p.Strike_No == item.Strike_No);
                    if (updateobj == null)
                    {
                        AddNewTraderInfo(item);
                    }
                    else
                    {
                        updateobj.DealPrice = item.Execution_price;
                        updateobj.DealVolume = item.Execution_qty;
                    }
                }
            });
        }


        private void AddNewTraderInfo(TraderInfoModel obj)
        {

            // The filter is applied again here, so this method enforces the rule even when a
            // caller skipped the check.
            if (!FiliterInfos(obj)) return;
            var traderInfo = new FutuSpotFutuDealInfoModel()
            {
                Product = obj.Product_Name,
                Account = obj.Asset_account_name,
                ExchangeGroup = obj.Exch_group_name,
                ContractCode = obj.StockCode,
                ContractName = obj.StockName,
                Strike_No = obj.Strike_No,         
                OrderNo = obj.Order_no,
                Direction = obj.Direction,
                OpenClose = obj.CombOffsetFlag,
                ExecutionTime = obj.Execution_time,
                DealPrice = obj.Execution_price,
                DealVolume = obj.Execution_qty,
                StrikeFare = obj.Strike_fare,
                CombHedgeFlag = obj.CombHedgeFlag,
            };

            myDispatachInvoke(() =>
            { 
                Dispatcher.Invoke((Action)(() =>
                {
                    // The new row goes to the top, matching the insert order of the other view.
                    TraderInfos.Insert(0, traderInfo);
                }), "AddNewTraderInfo");

            });
        }

        /// <summary>
        /// A record is rejected if it is null, belongs to another operator_no, has an OperKind
        /// other than "36", or has Record_valid_flag other than 1. For example, a valid-flag 0
        /// record for the current operator is neither inserted nor used to update a row. The
        /// operator is looked up again for every record checked.
        /// </summary>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null) return false;
            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no) return false;
            if (obj.OperKind != "36") return false;
            if (obj.Record_valid_flag != 1) return false;
            return true;
        }
    }
}
