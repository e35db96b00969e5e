/*
 * Shows the current operator's trades with operation kind "19" and direction 3 whose
 * Record_valid_flag is 1. The rows are built from the trading data center's trade snapshot and
 * kept current by pushed single and batch trade events, while a load event rebuilds them. Refresh
 * empties the grid and asks the data center to query again, and the results come back through the
 * events that Init subscribes to. SetRadGridView supplies the grid that the column dialog, export
 * and aggregate updates use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;
using System.Collections.ObjectModel;
using WELVAVEX.Client.SetParamDlg;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.Bond.ViewModel
{
    /// <summary>
    /// 质押委托成交界面数据类
    /// </summary>
    public class RepurchaseTradeDoneInfoViewModel : LDWindowViewModel
    {

        /// <summary>
        /// Replaced by a new collection in Refresh and GetTradeInfos and changed in place by
        /// UpdateInfoList.
        /// </summary>
        private ObservableCollection<TraderInfo> _infolist = new ObservableCollection<TraderInfo>();

        public ObservableCollection<TraderInfo> TraderInfoList
        {
            get { return _infolist; }
            set
            {
                SetProperty(ref _infolist, value);
            }
        }

        private RadGridView gridView;


        private ICommand _refreshCmd;
        public ICommand RefreshCmd
        {
            get
            {
                if (_refreshCmd == null)
                {
                    _refreshCmd = new DelegateCommand(Refresh);
                }
                return _refreshCmd;
            }
        }


        /// <summary>
        /// Empties the grid at once; rows come back only when the data center raises its trade
        /// events after the query.
        /// </summary>
        public void Refresh()
        {
            TraderInfoList = new ObservableCollection<TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }

        /// <summary>
        /// Loads the snapshot before subscribing, so a trade pushed between the two steps is not
        /// applied until a later event or load.
        /// </summary>
        public bool Init()
        {
            bool result = false;
            try
            {
                GetTradeInfos();

                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += InStockTradingDataCenter_OnTraderInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += InStockTradingDataCenter_OnTraderInfosUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += InStockTradingDataCenter_OnTraderInfosLoad;
            }
            catch (Exception ex)
            {
                Alert("初始化成交信息失败" + ex.Message);

            }

            return result;
        }



        /// <summary>
        /// Ignores the payload and rebuilds the whole list from the data center's current trades.
        /// </summary>
        private void InStockTradingDataCenter_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            GetTradeInfos();
        }

        /// <summary>
        /// Applies every trade in the batch within one dispatcher call.
        /// </summary>
        private void InStockTradingDataCenter_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (TraderInfoModel item in obj.Item2)
                {
                    UpdateInfoList(item);
                }
            });
        }

        private void InStockTradingDataCenter_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateInfoList(obj);
            });
        }

        /// <summary>
        /// A row is matched on order number, strike id, execution date, strike number, direction
        /// and product. A matched row is updated in place and the filter is not checked again. A
        /// new trade that passes the filter is appended to the end, not placed by Strike_No order.
        /// </summary>
        private void UpdateInfoList(TraderInfoModel obj)
        {
            if (obj.OperKind == "19"
                    && obj.Direction == 3)
            {
                TraderInfo info = TraderInfoList.FirstOrDefault(o => o.Order_no == obj.Order_no
                && o.Strike_ID == obj.Strike_ID
                && o.Execution_date == obj.Execution_date
                && o.Strike_No == obj.Strike_No
                && o.Direction == obj.Direction
                && o.Product_No == obj.Product_No);
                if (info == null)
                {
                    if (FiliterInfos(obj))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            TraderInfoList.Add(new TraderInfo(obj));
                        });
                    }
                }
                else
                {
                    info.Update(obj);
                    UpdateCalculateAggregates(gridView);
                }
            }
        }

        /// <summary>
        /// Builds the filtered list on the calling thread, then queues a replacement of
        /// TraderInfoList sorted by Strike_No from highest to lowest; a null snapshot gives an
        /// empty grid.
        /// </summary>
        private void GetTradeInfos()
        {
            List<TraderInfo> _tradeInfos = new List<TraderInfo>();

            List<TraderInfoModel> tradeinfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo();

            if (tradeinfos != null)
            {
                foreach (TraderInfoModel obj in tradeinfos)
                {
                    if (obj.OperKind == "19"
                        && obj.Direction == 3)
                    {
                        if (FiliterInfos(obj))
                        {
                            TraderInfo traderInfo = new TraderInfo(obj);
                            _tradeInfos.Add(traderInfo);
                        }
                    }
                }
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                TraderInfoList = new ObservableCollection<TraderInfo>(_tradeInfos.OrderByDescending(p => p.Strike_No));
            }));
        }

        /// <summary>
        /// Returns false for a null trade, for another operator's trade, or when Record_valid_flag
        /// is anything but 1.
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

            if (obj.Record_valid_flag != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The key "RepurchaseTradeDoneInfoView" is also used by the column dialog, so both refer
        /// to the same saved layout.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;

            GridFieldManager.InitGridField("RepurchaseTradeDoneInfoView", gridView);
        }


        #region 自定义列
        private ICommand customColumnsCommand;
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

            GridParamDlgViewModel dlgGridInfoViewModel = new GridParamDlgViewModel("RepurchaseTradeDoneInfoView", gridView);
            ShowDialog<GridParamDlgView>(dlgGridInfoViewModel, null);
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
            GridViewExportHelper export = new GridViewExportHelper();
            export.Export(gridView, this);
        }
        #endregion

        /// <summary>
        /// Detaches all three trade event handlers that Init attached before the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= InStockTradingDataCenter_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= InStockTradingDataCenter_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= InStockTradingDataCenter_OnTraderInfosLoad;
            base.UnInit();
        }
    }
}
