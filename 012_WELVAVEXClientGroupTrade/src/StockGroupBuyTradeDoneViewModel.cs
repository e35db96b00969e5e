/*
 * Keeps an observable list of trade records for the grid, filled from the stock trading data
 * center. Init subscribes three handlers and loads a snapshot. The single-record and batch
 * callbacks keep only records with OperKind "26" and Record_valid_flag 1, update a record matched
 * on six fields or insert a new one at the top, and then recalculate the grid aggregates. The load
 * event rebuilds the list from the data center's snapshot, while DoRefreshCommand swaps in an
 * empty list and asks the data center to query again. List changes made by the handlers and the
 * snapshot load run under one static lock and are marshalled to the UI thread.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.GroupTrade
{
    using ClientPlugin;
    /// <summary>
    /// 成交回单视图模型
    /// </summary>
    public class StockGroupBuyTradeDoneViewModel : LDWindowViewModel
    {
        #region 成员

        /// <summary>
        /// 列表对象
        /// </summary>
        private RadGridView gridView;

        /// <summary>
        /// Because the lock is static, every instance of this view model serializes its list
        /// updates on this same lock, not one lock per window.
        /// </summary>
        private static readonly Object traderLock = new object();
        private ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TraderInfo>();

        #endregion 成员

        #region 构造

        public StockGroupBuyTradeDoneViewModel()
        {
        }

        #endregion 构造

        #region 属性

        /// <summary>
        /// 成交信息
        /// </summary>
        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set { SetProperty(ref traderInfos, value); }
        }

        #endregion 属性
        /// <summary>
        /// Also applies the grid field setup kept under the StockTraderInfoView key, the same key
        /// DoCustomColumn passes to the column dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("StockTraderInfoView", gridView);
        }

        #region 命令

        /// <summary>
        /// 自定义表格列
        /// </summary>
        private ICommand customColumnsCommand;

        /// <summary>
        /// 自定义表格列
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                customColumnsCommand = customColumnsCommand ?? new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            var gridParamDlgViewModel = new GridParamDlgViewModel("StockTraderInfoView", gridView);
            ShowDialog<GridParamDlgView>(gridParamDlgViewModel);
        }

        /// <summary>
        /// 导出数据文件
        /// </summary>
        private ICommand _exportDataCommand;

        /// <summary>
        /// 导出数据文件
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                _exportDataCommand = _exportDataCommand ?? new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            GridViewExportHelper exporthelper = new GridViewExportHelper();
            exporthelper.Export(gridView, this);
        }
        #endregion

        #region function

        /// <summary>
        /// Expects SetRadGridView to have run first, since every handler passes gridView to
        /// UpdateCalculateAggregates; the view calls them in that order.
        /// </summary>
        public void Init()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosLoad;
            GetTraderInfos();
        }
  
        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            lock (traderLock)
            {
                //一日成交
                if (obj.OperKind != "26")
                {
                    return;
                }
                if (obj.Record_valid_flag != 1)
                {
                    return;
                }

                // A record counts as the same trade only if order number, strike ID, execution
                // date, strike number, direction and product number all match. A match is updated
                // in place, so repeated deliveries of one trade do not add rows.
                TraderInfo info = TraderInfos.FirstOrDefault(o => o.Order_no == obj.Order_no && o.Strike_ID == obj.Strike_ID && o.Execution_date == obj.Execution_date && o.Strike_No == obj.Strike_No && o.Direction == obj.Direction && o.Product_No == obj.Product_No);
                if (info == null)
                {
                    AddNewTraderInfo(obj);
                }
                else
                {
                    info.Update(obj);
                }
                UpdateCalculateAggregates(gridView);
            }
        }

        /// <summary>
        /// Ignores the payload and rebuilds the whole list from the data center's current snapshot.
        /// </summary>
        private void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            GetTraderInfos();
        }


        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            lock (traderLock)
            {
                // Unlike the single-record handler, this one recalculates aggregates once, after
                // the whole batch rather than per item.
                foreach (var item in obj.Item2)
                {
                    //一日成交
                    if (item.OperKind != "26")
                    {
                        continue;
                    }

                    if (item.Record_valid_flag != 1)
                    {
                        continue;
                    }
                    TraderInfo info = TraderInfos.FirstOrDefault(o => o.Order_no == item.Order_no && o.Strike_ID == item.Strike_ID && o.Execution_date == item.Execution_date && o.Strike_No == item.Strike_No && o.Direction == item.Direction && o.Product_No == item.Product_No);
                    if (info == null)
                    {
                        // AddNewTraderInfo blocks until the insert has run on the UI thread, so
                        // the next lookup in the same batch already sees this record.
                        AddNewTraderInfo(item);
                    }
                    else
                    {
                        info.Update(item);
                    }
                }
                UpdateCalculateAggregates(gridView);
            }
        }

        /// <summary>
        /// Inserting at index 0 keeps the newest record at the top of the list.
        /// </summary>
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            TraderInfo traderInfo = new TraderInfo(obj);
            Dispatcher.Invoke(() =>
            {
                TraderInfos.Insert(0,traderInfo);
            });
        }

        private void GetTraderInfos()
        {
            lock (traderLock)
            {
                // The clear runs synchronously on the UI thread before the refill. Because the
                // handlers take the same lock, no feed record is inserted between the clear and
                // the reload.
                Dispatcher.Invoke(() =>
                {
                    TraderInfos.Clear();
                });
                //一日成交
                foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo())
                {
                    if (item.OperKind != "26")
                    {
                        continue;
                    }

                    if (item.Record_valid_flag != 1)
                    {
                        continue;
                    }
                    // AddNewTraderInfo marshals each insert to the UI thread because this runs
                    // from Init's background task and from feed callbacks.
                    AddNewTraderInfo(item);
                }
            }
        }



        private ICommand refreshCommand;
        /// <summary>
        /// 成交信息刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                refreshCommand = refreshCommand ?? new DelegateCommand(DoRefreshCommand);
                return refreshCommand;
            }
        }
        /// <summary>
        /// Assigns a new empty collection through SetProperty instead of clearing the old one, so
        /// the grid rebinds. Rows come back only as the handlers or a snapshot load add them.
        /// </summary>
        public void DoRefreshCommand()
        {
            TraderInfos=new ObservableCollection<TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }

        /// <summary>
        /// Detaches the same three handlers Init attached, so the data center stops calling into
        /// this instance once the view calls UnInit.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosLoad;

            base.UnInit();
        }
        #endregion
    }
}
