/*
 * Keeps a grid-bound list of T0 stock order rows that is filled from the shared in-stock trading
 * data center and kept current through that data center's events. Init subscribes three handlers
 * and loads the list, and UnInit removes the same handlers. Every record must pass FilterOrder
 * before it becomes a row. IsCheckByCode switches between one row per Strike_ID and rows summed
 * per stock code and direction, built by GetTradeSumInfos_QueryData. Changes to the rows are made
 * inside myDispatachInvoke, and the grid given to SetRadGridView is used for column layout, export
 * and aggregate refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.ClientPlugin;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// T0库存委托
    /// </summary>
    public class T0StockTraderInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Builds the list of operation-way codes that is passed to every aggregation query. The
        /// class never changes this list after construction.
        /// </summary>
        public T0StockTraderInfoViewModel()
        {
            this.QueryOrderWaysList = new List<OrderOperType>();
            this.QueryOrderWaysList.Add(new OrderOperType() { OrderOperWay = @"14"});//申购买入
            this.QueryOrderWaysList.Add(new OrderOperType() { OrderOperWay = @"51" });//申购卖出
        }

        /// <summary>
        /// GetTraderInfos and RefreshInfos replace this collection rather than only clearing it, so
        /// the setter's change notification is what lets the bound grid pick up the new instance.
        /// </summary>
        private ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TraderInfo>();
        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set { this.SetProperty(ref this.traderInfos, value, "TraderInfos"); }
        }

        #region 属性
        private RadGridView gridView;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        /// <summary>
        /// 通过筛选
        /// </summary>
        private List<OrderOperType> QueryOrderWaysList;

        /// <summary>
        /// Stores the grid and applies the saved field layout under the key "StockTraderInfoView",
        /// the same key the custom-column dialog uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("StockTraderInfoView", this.gridView);
        }

        /// <summary>
        /// 自定义列命令
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }
                return this.customColumnsCommand;
            }
        }
        /// <summary>
        /// 执行自定义列处理
        /// </summary>
        private void DoCustomColumn()
        {
            var vm = new GridParamDlgViewModel("StockTraderInfoView", this.gridView);
            this.ShowDialog<GridParamDlgView>(vm);
        }

        /// <summary>
        /// 导出到Excel命令
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (this._exportDataCommand == null)
                {
                    this._exportDataCommand = new DelegateCommand(this.ExportData);
                }
                return this._exportDataCommand;
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        private void ExportData()
        {
            var util = new GridViewExportHelper();
            util.Export(gridView, this);
        }

        /// <summary>
        /// Setting this flag does not regroup the rows by itself. CollectCmd runs GetTraderInfos to
        /// rebuild the list in the chosen mode.
        /// </summary>
        private bool isCheckByCode;
        public bool IsCheckByCode
        {
            get
            {
                return isCheckByCode;
            }
            set
            {
                base.SetProperty(ref  isCheckByCode , value , "IsCheckByCode");
            }
        }

        private ICommand collectCmd;
        public ICommand CollectCmd
        {
            get
            {
                if (collectCmd == null)
                {
                    collectCmd = new DelegateCommand(this.CollectStockCodeCmd);
                }

                return collectCmd;
            }
        }

        private void CollectStockCodeCmd()
        {
           GetTraderInfos();
        }
        #endregion

        /// <summary>
        /// The handlers are attached before the first load, so records raised after subscription
        /// reach UpdateTradeInfo or trigger a reload.
        /// </summary>
        public void Init()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += new Action<TraderInfoModel>(Instance_OnTraderInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosLoad;
            GetTraderInfos();
        }

        /// <summary>
        /// Empties the rows and asks the data center to query again. Rows only return through the
        /// event handlers or a later GetTraderInfos call.
        /// </summary>
        public void RefreshInfos()
        {  
            this.TraderInfos = new ObservableCollection<TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }

        /// <summary>
        /// Runs the update through the dispatcher because it changes TraderInfos, which is bound to
        /// the grid.
        /// </summary>
        void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateTradeInfo(obj);
            });
        }

        /// <summary>
        /// In grouped mode, a record with no matching code and direction row is added as a
        /// single-record row. Otherwise the matching row's sum is recomputed and the grid
        /// aggregates are refreshed. For example, if two buy orders for one code already form a
        /// row, a third one is summed together with the other two. In ungrouped mode only unseen
        /// Strike_IDs are added, and rows that already exist are not changed.
        /// </summary>
        void UpdateTradeInfo(TraderInfoModel obj)
        {
            if (FilterOrder(obj))
            {
                if (IsCheckByCode)
                {

                    var data = TraderInfos.FirstOrDefault(p => p.Direction == obj.Direction && p.StockCode == obj.StockCode);
                    //更新委托合计信息并更新
                    if (data == null)
                    {
                        AddNewTraderInfo(obj);
                    }
                    else
                    {
                        var trImodels = new List<TraderInfoModel>();
                        // The sum is rebuilt from all filtered records the data center holds for
                        // that code and direction, not only from the incoming record, so the row
                        // reflects the full total.
                        foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo().Where(p =>  p.StockCode == obj.StockCode  && p.Direction == obj.Direction))
                        {
                            if (FilterOrder(item))
                            {
                                trImodels.Add(item);
                            }
                        }

                        foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos_QueryData(TradeSumGroupTypeEnum.StockDetail, @"1", 0, 0, trImodels, QueryOrderWaysList, false))
                        {
                            data.UpdateSum(item);
                            base.UpdateCalculateAggregates(gridView);
                        }
                    }

                }
                else
                {
                    if (TraderInfos.FirstOrDefault(o => o.Strike_ID == obj.Strike_ID ) == null)
                    {
                        AddNewTraderInfo(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores the payload and rebuilds the whole list from the data center.
        /// </summary>
        void Instance_OnTraderInfosLoad( Tuple<int, List<TraderInfoModel>> obj)
        {
            GetTraderInfos();
        }

        /// <summary>
        /// Processes the whole batch in a single dispatcher call, sending each record through the
        /// same path as a single received record.
        /// </summary>
        void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj.Item2)
                {
                    UpdateTradeInfo(item);
                }
            });
        }

        /// <summary>
        /// Skips the record if a row with the same Strike_ID already exists. Otherwise it inserts
        /// the new row at index 0, so the newest row appears at the top.
        /// </summary>
        void AddNewTraderInfo(TraderInfoModel obj)
        {
            if (TraderInfos.FirstOrDefault(p => p.Strike_ID == obj.Strike_ID) == null)
            {
                TraderInfo trInfo = new TraderInfo(obj);
                TraderInfos.Insert(0, trInfo);
            }
        }


        /// <summary>
        /// Clears the rows, filters every record from the data center, and builds a new collection.
        /// Because each row is inserted at index 0, the data center's order is reversed. In
        /// ungrouped mode, when Strike_IDs repeat, the first record in data center order is the one
        /// kept.
        /// </summary>
        void GetTraderInfos()
        {
            myDispatachInvoke(() =>
            {
                this.TraderInfos.Clear();
                var trList = new List<TraderInfoModel>();
                foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo())
                {
                    if (FilterOrder(item))
                    {
                        trList.Add(item);
                    }
                }
                var traderSums = new List<TraderInfo>();
                if (IsCheckByCode)//按代码 聚合
                {
                    foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos_QueryData(TradeSumGroupTypeEnum.StockDetail, @"1", 0, 0, trList, QueryOrderWaysList, false))
                    {
                        traderSums.Insert(0, new TraderInfo(item));
                    }
                }
                else
                {
                    foreach (var item in trList)
                    {
                        if (traderSums.FirstOrDefault(p => p.Strike_ID == item.Strike_ID) == null)
                        {
                            traderSums.Insert(0, new TraderInfo(item));
                        }
                    }
                }
               
                TraderInfos = new ObservableCollection<TraderInfo>(traderSums);
            });
        }

        /// <summary>
        /// Accepts a record only when its OperKind is in T0OrderView and Record_valid_flag equals
        /// 1. When operator info is available, its operator number must also match the current
        /// operator. When no operator info exists, the operator check is skipped.
        /// </summary>
        bool FilterOrder(TraderInfoModel _order)
        {
            if (!OrderOperKindConstType.T0OrderView.Contains(_order.OperKind))
                return false;
            if (_order.Record_valid_flag != 1)
                return false;
            if (OperatorManager.Instance.GetOperatorInfo() != null)
            {
                if (_order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Removing a freshly created Action works because delegate equality compares the target
        /// and the method, so the handler added in Init is the one removed.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied-=new Action<TraderInfoModel>(Instance_OnTraderInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosLoad;
            base.UnInit();
        }
    }

}
