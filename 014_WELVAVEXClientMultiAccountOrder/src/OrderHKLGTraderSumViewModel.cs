/*
 * Keeps a grid-bound list of summarised trade rows for the logged-in operator in step with a
 * trading data center. Init loads the current summaries first and then subscribes to three
 * data-center events. Every handler routes records through AddNewTraderInfo, which finds the
 * matching summary and either updates the row already shown or inserts a new one at the top.
 * FiliterInfos is the shared gate for both the initial load and the events. DoRefurbish empties
 * the rows and asks for a new query, and UnInit removes the subscriptions.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Data;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public class OrderHKLGTraderSumViewModel : LDWindowViewModel
    {
        private RadGridView gridview;
        /// <summary>
        /// The list is replaced whole by GetTraderInfos and DoRefurbish and changed in place
        /// otherwise. The setter's SetProperty notification is what makes the grid pick up a new
        /// instance.
        /// </summary>
        private ObservableCollection<TraderInfo> traderInfos = new ObservableCollection<TradingInfo.TraderInfo>();

        public OrderHKLGTraderSumViewModel()
        {
        }

        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set { SetProperty(ref traderInfos, value, "TraderInfos"); }
        }

        public void SetGridView(RadGridView gridview)
        {
            this.gridview = gridview;
        }

        public void Init()
        {
            // Runs before the subscriptions, so the first rows come from the summaries the data
            // center holds at this moment.
            GetTraderInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosLoad;
        }

        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                AddNewTraderInfo(obj);
            }, "Instance_OnTraderInfoRecevied");
        }

        /// <summary>
        /// Only the records in Item2 are used, and the int in Item1 is ignored here.
        /// </summary>
        private void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var i in obj.Item2)
                {
                    AddNewTraderInfo(i);
                }
            }, "Instance_OnTraderInfosLoad");
        }

        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var i in obj.Item2)
                {
                    AddNewTraderInfo(i);
                }
            }, "Instance_OnTraderInfosUpdated");
        }

        /// <summary>
        /// The incoming record only picks which row to touch, and the row's values come from the
        /// summary matched on order number, strike ID, execution date, strike number, direction and
        /// product number. For example, take a valid record with OperKind "72" whose key matches an
        /// existing row: that row is updated in place and NeedUpdate is set. If no row matches, a
        /// row built from the summary goes in at index 0. If there is no matching summary, nothing
        /// changes.
        /// </summary>
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            if (!FiliterInfos(obj))
            {
                return;
            }

            if (obj.OperKind != "72")
            {
                return;
            }

            if (obj.Record_valid_flag != 1)
            {
                return;
            }

            // The full summary list is fetched again for every record, so each event record costs
            // a linear search over all summaries.
            TraderInfoModel sumRecord = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(TradeSumGroupTypeEnum.SpecialFlag, "72", 0, 0)
               .FirstOrDefault(o => o.Order_no == obj.Order_no  && o.Strike_ID == obj.Strike_ID 
                   && o.Execution_date == obj.Execution_date && o.Strike_No == obj.Strike_No 
                   && o.Direction == obj.Direction && o.Product_No == obj.Product_No);

            TraderInfo traderInfo = TraderInfos.FirstOrDefault(o => o.Order_no == obj.Order_no
                   && o.Strike_ID == obj.Strike_ID
                   && o.Execution_date == obj.Execution_date && o.Strike_No == obj.Strike_No
                   && o.Direction == obj.Direction && o.Product_No == obj.Product_No);

            if (sumRecord != null)
            {
                if (traderInfo != null)
                {
                    traderInfo.Update(sumRecord);
                    // The row object changes in place, so the ObservableCollection raises no
                    // change of its own, and the NeedUpdate flag is set instead.
                    NeedUpdate = true;
                }
                else//总汇总信息增加
                {
                    TraderInfo info = new TraderInfo(sumRecord);
                    Dispatcher.Invoke(() =>
                    {
                        TraderInfos.Insert(0, info);
                    });
                }
            }
        }

        /// <summary>
        /// The rows are built off the dispatcher, and then the new collection is assigned with
        /// BeginInvoke. That call queues the assignment and returns without waiting for it to run.
        /// </summary>
        private void GetTraderInfos()
        {
            List<TraderInfo> infos = new List<TradingInfo.TraderInfo>();

            List<TraderInfoModel> traderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTradeSumInfos(TradeSumGroupTypeEnum.SpecialFlag, "72", 0, 0);

            foreach (var i in traderInfos)
            {
                if (FiliterInfos(i))
                {
                    TraderInfo info = new TradingInfo.TraderInfo(i);
                    infos.Add(info);
                }
            }

            Dispatcher.BeginInvoke(new Action(() => {TraderInfos = new ObservableCollection<TradingInfo.TraderInfo>(infos); }));
        }

        /// <summary>
        /// 过滤所需交易数据
        /// </summary>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            // A record passes only if it is non-null, belongs to the logged-in operator and has
            // valid flag 1. It must also not be on HKsz without menu 11016010 or on SHsz without
            // menu 11016020. Records on any other exchange skip both menu checks.
            if (obj == null)
                return false;
            //过滤操作者
            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                return false;

            if (obj.Record_valid_flag != 1)
                return false;

            if ((!SystemFunctionCenter.Instance.IsExistMenuNo(11016010)) && obj.Exchange_no == (int)ExchangeEnum.HKsz)
                return false;
            if ((!SystemFunctionCenter.Instance.IsExistMenuNo(11016020)) && obj.Exchange_no == (int)ExchangeEnum.SHsz)
                return false;
            return true;
        }

        ICommand refurbishCommand = null;

        public ICommand RefurbishCommand
        {
            get
            {
                // The command is created once on first access and reused after that, so bindings
                // always get the same instance.
                if (refurbishCommand == null)
                {
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                }
                return refurbishCommand;
            }
        }

        public void DoRefurbish()
        {
            // Nothing here refills the list, so any new rows depend on the subscribed event
            // handlers.
            TraderInfos = new ObservableCollection<TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }

        public override void UnInit()
        {
            // Removes exactly the three handlers Init added, so the data center stops calling into
            // this view model after the view closes.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosLoad;

            base.UnInit();
        }
    }
}
