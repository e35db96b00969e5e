/*
 * Keeps the futures deal grid in step with the trading data center. The constructor loads a
 * filtered snapshot, then subscribes to single-record and batch events that either update the row
 * matched by Strike_No or insert a new row at the top. FiliterInfos admits only valid records of
 * the current operator with OperKind "36", and it runs at load and before each insert.
 * SetRadGridView must run before the column and export commands are used, and UnInit detaches the
 * handlers that the constructor attached.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuAndStockFutuDealInfoViewModel : LDWindowViewModel
    {
        #region 客户端表格
        /// <summary>
        /// This is set only by SetRadGridView and stays null until the view hands over its grid.
        /// </summary>
        private RadGridView gridView;
        #endregion

        private ObservableCollection<FutuAndStockFutuDealInfoModel> _TraderInfos = new ObservableCollection<FutuAndStockFutuDealInfoModel>();

        public ObservableCollection<FutuAndStockFutuDealInfoModel> TraderInfos
        {
            get { return _TraderInfos; }
            set
            {
                // GetTraderInfos replaces the whole collection, and this notification makes the
                // grid rebind to the new instance.
                SetProperty(ref _TraderInfos, value);
            }
        }

        #region SetRadGridView
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The key names the stored column settings; DoCustomColumn passes the same key, so
            // both strings must stay identical.
            GridFieldManager.InitGridField("FutuSpotFutuDealInfoView", gridView);
        }

        #endregion

        #region CustomColumnsCommand 表格列自定义
        private ICommand _CustomColumnsCommand;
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

        /// <summary>
        /// 自定义列
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel model = new GridParamDlgViewModel("FutuSpotFutuDealInfoView", gridView, null);
            ShowDialog<GridParamDlgView>(model, null);
        }
        #endregion

        #region ExportDataCommand 将数据导出
        private ICommand _ExportDataCommand;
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
        /// 数据导出
        /// </summary>
        private void ExportData()
        {
            // Exports whatever the grid currently holds, so gridView must already be set.
            new WELVAVEX.ClientPlugin.GridViewExportHelper().Export(gridView, this);
        }
        #endregion

        public FutuAndStockFutuDealInfoViewModel()
        {
            GetTraderInfos();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
        }

        public override void UnInit()
        {
            // TraderDataCenterManager.Instance holds references to these handlers; without
            // removing them, it would keep this view model reachable and updating after the window
            // closes.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            base.UnInit();
        }

        private void GetTraderInfos()
        {
            List<FutuAndStockFutuDealInfoModel> infos = new List<FutuAndStockFutuDealInfoModel>();
            List<TraderInfoModel> traderInfos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetTraderInfo();
            foreach (var traderInfo in traderInfos)
            {
                // Skips records that FiliterInfos rejects: null records, other operators, other
                // OperKind values and records that are not valid.
                if (!FiliterInfos(traderInfo))
                {
                    continue;
                }
                // This path takes ContractCode from InstrumentId and leaves ContractName unset,
                // whereas AddNewTraderInfo uses StockCode and StockName.
                FutuAndStockFutuDealInfoModel model = new FutuAndStockFutuDealInfoModel()
                {
                    Product = traderInfo.Product_Name,
                    Account = traderInfo.Asset_account_name,
                    ExchangeGroup = traderInfo.Exch_group_name,
                    ContractCode = traderInfo.InstrumentId,
                    Strike_No = traderInfo.Strike_No,
                    OrderNo = traderInfo.Order_no,
                    Direction = traderInfo.Direction,
                    OpenClose = traderInfo.CombOffsetFlag,
                    ExecutionTime = traderInfo.Execution_time,
                    DealPrice = traderInfo.Execution_price,
                    DealVolume = traderInfo.Execution_qty,
                    StrikeFare = traderInfo.Strike_fare,
                    CombHedgeFlag = traderInfo.CombHedgeFlag,
                };
                infos.Add(model);
            }

            Dispatcher.BeginInvoke((Action)(() =>
            {
                // The sort uses the default string ordering, in descending order, so for example
                // "9" comes before "10".
                TraderInfos = new ObservableCollection<FutuAndStockFutuDealInfoModel>(infos.OrderByDescending(p => p.Strike_No));
            }));
        }

        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                // An existing row only gets its price and volume refreshed; its other fields keep
                // their first values.
                var userOrder = TraderInfos.FirstOrDefault(p => p.Strike_No == obj.Strike_No);
                if (userOrder == null)
                {
                    // An unmatched record still has to pass FiliterInfos inside AddNewTraderInfo
                    // before it becomes a row.
                    AddNewTraderInfo(obj);
                }
                else
                {
                    userOrder.DealPrice = obj.Execution_price;
                    userOrder.DealVolume = obj.Execution_qty;
                }
            });
        }

        /// <summary>
        /// Only Item2, the list of changed records, is read; Item1 is ignored.
        /// </summary>
        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj.Item2)
                {
                    // Each item scans TraderInfos linearly, so m records against n rows cost about
                    // n×m comparisons.
                    var userOrder = TraderInfos.FirstOrDefault(p => p.Strike_No == item.Strike_No);
                    if (userOrder == null)
                    {
                        AddNewTraderInfo(item);
                    }
                    else
                    {
                        userOrder.DealPrice = item.Execution_price;
                        userOrder.DealVolume = item.Execution_qty;
                    }
                }
            });
        }

        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            if (!FiliterInfos(obj))
            {
                return;
            }

            var traderInfo = new FutuAndStockFutuDealInfoModel()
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

            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Inserts at index 0 so the newest deal shows first; the insert is queued with
                // BeginInvoke, so it is not immediate.
                TraderInfos.Insert(0, traderInfo);
            }));
        }

        /// <summary>
        /// Returns true only when every check passes. The null test must come first because the
        /// later tests dereference obj. For example, a valid OperKind "36" record from another
        /// operator fails at the second test.
        /// </summary>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The operator info is fetched again for every record checked.
            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }

            // An exact string match.
            if (obj.OperKind != "36")
            {
                return false;
            }

            // Only a flag of exactly 1 is kept.
            if (obj.Record_valid_flag != 1)
            {
                return false;
            }

            return true;
        }
    }
}
