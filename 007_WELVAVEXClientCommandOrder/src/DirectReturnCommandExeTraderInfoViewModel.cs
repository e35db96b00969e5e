/*
 * Keeps a grid of trade records for the selected command batch numbers, limited to the current
 * operator's records whose valid flag is 1. Init builds the list and subscribes to single-trade,
 * batch-update and load events from the data center and to batch-list events. A batch-list event
 * replaces CommandBatchNos and rebuilds the collection, while trade events update a matching row
 * or insert a new one at the top. RefreshInfos empties the grid and asks the data center to query
 * trade details again, and UnInit removes every subscription made in Init.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;

namespace WELVAVEX.Client.CommandOrder
{
    public class DirectReturnCommandExeTraderInfoViewModel : LDWindowViewModel
    {
        public DirectReturnCommandExeTraderInfoViewModel()
        {
        }

        ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TraderInfo>();
        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set
            {
                SetProperty(ref traderInfos, value);
            }
        }

        RadGridView gridView;
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
        }

        /// <summary>
        /// Empty until the first batch-list event, so every trade is rejected and the initial load
        /// shows nothing.
        /// </summary>
        List<int> CommandBatchNos = new List<int>();

        public void Init()
        {
            GetTraderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            // Load and update events carry the same tuple type, so one handler serves both.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosUpdated;
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Subscribe(SetCommandInputInfoByArgs);
        }

        public void SetCommandInputInfoByArgs(DirectReturnCommandBatchNoListEventArg args)
        {
            // A null argument leaves the batch list and rows unchanged.
            if (args != null)
            {
                ClearGridViewFilters();
                CommandBatchNos.Clear();
                CommandBatchNos = args.BatchNoList;
                GetTraderInfos();
            }
        }

        /// <summary>
        /// Discards trades of other batches early; AddNewTraderInfo checks the batch again because
        /// it is also reached from the update handler.
        /// </summary>
        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            if (!CommandBatchNos.Contains(obj.Command_batch_no))
            {
                return;
            }

            AddNewTraderInfo(obj);
        }

        /// <summary>
        /// Only the list in Item2 is used; each trade is checked by AddNewTraderInfo.
        /// </summary>
        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            foreach (TraderInfoModel traderInfo in obj.Item2)
            {
                AddNewTraderInfo(traderInfo);
            }
        }

        /// <summary>
        /// A row matches when order number, strike ID, execution date, strike number, direction and
        /// product number are all equal. A matching row is updated from the freshly queried summary
        /// record with the same key, not from the incoming trade, and it stays unchanged if no
        /// summary matches. A trade with no matching row is inserted at the top, built from the
        /// incoming trade.
        /// </summary>
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            if (!CommandBatchNos.Contains(obj.Command_batch_no))
            {
                return;
            }
            if (!FiliterInfos(obj))
            {
                return;
            }
            // Both summary sets are queried on every accepted trade, so a batch update costs two
            // queries per trade.
            List<TraderInfoModel> trademodels = new List<TraderInfoModel>();
            List<TraderInfoModel> _ChinaTradeModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(
                        TradeSumGroupTypeEnum.CommandBatchNo, "84", 0, CommandBatchNos);
            List<TraderInfoModel> _StockTradeModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(
                       TradeSumGroupTypeEnum.CommandBatchNo, "40", 0, CommandBatchNos);
            trademodels.AddRange(_ChinaTradeModels);
            trademodels.AddRange(_StockTradeModels);
            if (trademodels != null)
            {
                myDispatachInvoke(() =>
                {
                    TraderInfo odalbeVik = TraderInfos.FirstOrDefault(o => o.Order_no == obj.Order_no
                    && o.Strike_ID == obj.Strike_ID
                    && o.Execution_date == obj.Execution_date
                    && o.Strike_No == obj.Strike_No
                    && o.Direction == obj.Direction
                    && o.Product_No == obj.Product_No);
                    if (odalbeVik != null)
                    {
                        TraderInfoModel newTrade = trademodels.FirstOrDefault(o => o.Order_no == obj.Order_no
                        && o.Strike_ID == obj.Strike_ID
                        && o.Execution_date == obj.Execution_date
                        && o.Strike_No == obj.Strike_No
                        && o.Direction == obj.Direction
                        && o.Product_No == obj.Product_No);
                        if (newTrade != null)
                        {
                            odalbeVik.Update(newTrade);
                        }
                    }
                    else
                    {
                        TraderInfo traderInfo = new TraderInfo(obj);
                        Dispatcher.Invoke(() =>
                        {
                            TraderInfos.Insert(0, traderInfo);
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Unlike the order summary list, these rows are not sorted: "84" rows come first, then
        /// "40" rows, in the data center's order.
        /// </summary>
        private void GetTraderInfos()
        {
            List<TraderInfo> _tmpList = new List<TraderInfo>();
            List<TraderInfoModel> _ChinaTradeModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(
                       TradeSumGroupTypeEnum.CommandBatchNo, "84", 0, CommandBatchNos);
            List<TraderInfoModel> _StockTradeModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(
                       TradeSumGroupTypeEnum.CommandBatchNo, "40", 0, CommandBatchNos);
            foreach (TraderInfoModel traderInfoModel in _ChinaTradeModels)
            {
                if (FiliterInfos(traderInfoModel))
                {
                    TraderInfo traderInfo = new TraderInfo(traderInfoModel);
                    _tmpList.Add(traderInfo);
                }
            }
            foreach (TraderInfoModel traderInfoModel in _StockTradeModels)
            {
                if (FiliterInfos(traderInfoModel))
                {
                    TraderInfo traderInfo = new TraderInfo(traderInfoModel);
                    _tmpList.Add(traderInfo);
                }
            }

            // Replacing the collection makes the grid rebind rather than receive item changes.
            Dispatcher.Invoke(() =>
            {
                TraderInfos = new ObservableCollection<TraderInfo>(_tmpList);
            });
        }

        /// <summary>
        /// Rejects null trades, trades of other operators and trades whose Record_valid_flag is not
        /// 1, for example a record with flag 0.
        /// </summary>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The current operator is read on every call, so the filter follows whichever operator
            // is logged in at that moment.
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
        /// The grid is emptied first; rows return only through the trade event handlers or a later
        /// GetTraderInfos.
        /// </summary>
        public void RefreshInfos()
        {
            TraderInfos = new ObservableCollection<TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }

        /// <summary>
        /// Column filters are cleared on queued dispatcher calls, and only once a grid has been
        /// set.
        /// </summary>
        private void ClearGridViewFilters()
        {
            if (gridView != null)
            {
                foreach (GridViewColumn col in gridView.Columns)
                {
                    Dispatcher.BeginInvoke(new Action(() => { col.ClearFilters(); }));
                }
            }
        }

        /// <summary>
        /// Removes exactly the handlers added in Init, including the one registered for both update
        /// and load events.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosUpdated;
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Unsubscribe(SetCommandInputInfoByArgs);
            base.UnInit();
        }
    }
}
