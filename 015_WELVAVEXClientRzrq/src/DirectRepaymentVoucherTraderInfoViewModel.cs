/*
 * Keeps a list of trade records that belong to the logged-in operator, have operation kind "83"
 * and carry valid flag 1, taken from the in-stock trading data center. Init subscribes to three
 * data center events and loads the full list, and UnInit detaches the same handlers. Single
 * records and batched updates are merged by the Strike_No plus Strike_ID pair, while a load event
 * rebuilds the whole collection. DoRefurbish empties the list and asks the data center to query
 * again, so the rows come back through those events.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 直接还款凭证委托查询界面Model
    ///  直接还款凭证单独的一个委托查询界面
    /// </summary>
    public class DirectRepaymentVoucherTraderInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Grid set by SetGridView; it is used only to recompute aggregates after a single record
        /// arrives, so it must be set before one does.
        /// </summary>
        private RadGridView gridview;

        /// <summary>
        /// 委托信息
        /// </summary>
        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return _traderInfos; }
            set
            {
                SetProperty(ref _traderInfos, value);
            }
        }
        /// <summary>
        /// Starts empty so bindings and lookups work before the first load; GetTraderInfos and
        /// DoRefurbish replace it whole, and SetProperty notifies the view so the grid rebinds.
        /// </summary>
        private ObservableCollection<TraderInfo> _traderInfos = new ObservableCollection<TraderInfo>();


        public DirectRepaymentVoucherTraderInfoViewModel()
            : base()
        {


        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // The data center is a shared singleton, so these subscriptions keep this view model
            // alive until UnInit removes them.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosLoad;
            GetTraderInfos();
        }

        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosLoad;
            base.UnInit();
        }



        /// <summary>
        /// Merges one record on the UI thread, then queues the aggregate recalculation with
        /// BeginInvoke so it runs after the current dispatcher work rather than inline.
        /// </summary>
        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                AddNewTraderInfo(obj);
                // 目前来说，只有"互通业务单元代码"字段，可能会因为我们延迟返回，导致汇总字段不统一，所以我们采用延迟刷新的方式
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    gridview.CalculateAggregates();
                }));
            });
        }

        /// <summary>
        /// The payload is ignored; the list is rebuilt from the data center's current snapshot
        /// instead.
        /// </summary>
        private void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                GetTraderInfos();
            });
        }

        /// <summary>
        /// Batched records are merged one at a time; unlike the single-record path, no aggregate
        /// recalculation is queued here.
        /// </summary>
        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj.Item2)
                {
                    AddNewTraderInfo(item);
                }
            });
        }

        /// <summary>
        /// A record is matched only when both Strike_No and Strike_ID are equal, so the same
        /// Strike_No with another Strike_ID becomes a new row; new rows go to index 0 and appear at
        /// the top.
        /// </summary>
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            if (!FiliterInfos(obj))
            {
                return;
            }
            this.Dispatcher.Invoke(() =>
            {
                TraderInfo odalbeVikInfo = TraderInfos.FirstOrDefault(o => o.Strike_No == obj.Strike_No && o.Strike_ID == obj.Strike_ID);
                if (odalbeVikInfo == null)
                {
                    TraderInfo traderinfo = new TraderInfo(obj);
                    if (traderinfo.Direction == 14) //还资金,通常情况下为T+0，也有情况下为T+1.不能把资金名称显示到证券名称和代码字段上
                    {
                        traderinfo.StockCode = null;
                        traderinfo.StockName = null;
                    }
                    TraderInfos.Insert(0, traderinfo);
                }
                else
                {
                    odalbeVikInfo.Update(obj);
                }
            });
        }

        /// <summary>
        /// Builds the full list off the bound collection from trade sums grouped by order number
        /// for kind "83", then swaps it in with one assignment so the grid sees a single reset
        /// instead of many inserts.
        /// </summary>
        private void GetTraderInfos()
        {
            var operGroup = TradeSumGroupTypeEnum.Order_No;
            List<TraderInfo> traderinfos = new List<TraderInfo>();

            var ProcessingInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(operGroup, "83", 0, 0, null);

            foreach (TraderInfoModel obj in ProcessingInfo)
            {
                if (FiliterInfos(obj))
                {
                    TraderInfo traderinfo = new TraderInfo(obj);
                    if (traderinfo.Direction == 14) //还资金,通常情况下为T+0，也有情况下为T+1.不能把资金名称显示到证券名称和代码字段上
                    {
                        traderinfo.StockCode = null;
                        traderinfo.StockName = null;
                    }
                    traderinfos.Add(traderinfo);
                }
            }
            this.Dispatcher.Invoke(() =>
            {
                TraderInfos = new ObservableCollection<TraderInfo>(traderinfos);
            });
        }

        /// <summary>
        /// A record passes only when it is non-null, its Operator_no equals the operator account
        /// parsed as an int, OperKind is "83" and Record_valid_flag is 1; int.Parse throws if the
        /// account is not numeric.
        /// </summary>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
                return false;

            if (obj.Operator_no != int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
                return false;
            if (obj.OperKind != "83")
                return false;
            if (obj.Record_valid_flag != 1)
            {
                return false;
            }
            return true;
        }
        public void SetGridView(RadGridView gridview)
        {
            this.gridview = gridview;
        }

        /// <summary>
        /// Clears the view at once; this method does not refill it, which happens when the data
        /// center raises its events.
        /// </summary>
        public void DoRefurbish()
        {
            TraderInfos = new ObservableCollection<TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }
    }
}
