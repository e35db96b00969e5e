/*
 * Shows the individual commands of one basket batch. When a BasketCommandManagementSumViewModel is
 * published, this class takes its CommandSumInfo and reloads that operator's commands for the
 * batch from the stock trading data center. After the load, it follows the data center's received
 * and update events. A static lock serializes the reload and both event handlers. Row changes are
 * posted to the dispatcher, so the bound collection is only touched on the UI thread. Setting
 * CommandInfo publishes this view model to its own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class BasketCommandManagementDetailsViewModel : LDViewModelBase
    {

        #region 构造函数
        public BasketCommandManagementDetailsViewModel()
        {
            // Every instance subscribes at construction, so each published summary selection
            // triggers a reload here.
            EventAggregator.GetEvent<PubSubEvent<BasketCommandManagementSumViewModel>>().Subscribe(SetTradeOfBasketCommandOrderSumViewModel);
        }


        /// <summary>
        /// 委托明细ViewModel
        /// </summary>
        /// <param name="obj"></param>
        private void SetTradeOfBasketCommandOrderSumViewModel(BasketCommandManagementSumViewModel obj)
        {
            // The summary is stored before the reload because UpdateOldOrderInfo filters incoming
            // commands by CommandSumInfo.Batch_no.
            CommandSumInfo = obj.CommandSumInfo;
            GetList(CommandSumInfo);
        }

        #region 获取列表
        private void GetList(StockCommandSumInfo selectedStockCommandSum)
        {
            // Detaching first means no events arrive while the list is rebuilt. Because += only
            // runs after these removals, each handler stays attached at most once per instance,
            // however many selections are made.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= InStockTradingDataCenter_OnStockCommandInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= InStockTradingDataCenter_OnStockCommandInfoUpdate;


            // The list is cleared even for a null summary, so selecting nothing leaves an empty
            // grid with no event handlers attached.
            CommandInfos.Clear();
            if (selectedStockCommandSum != null)
            {
                // The snapshot is taken under the same lock the event handlers use, so an update
                // cannot interleave with the rebuild.
                lock (orderLock)
                {
                    var sotckComList = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(selectedStockCommandSum.OperatorID, (int)selectedStockCommandSum.Batch_no);


                    foreach (StockCommandInfoModel model in sotckComList)
                    {
                        StockCommandInfo commandInfo = new StockCommandInfo(model);
                        CommandInfos.Add(commandInfo);
                    }
                }
                // Handlers are attached only after the snapshot is in, so live messages always
                // apply on top of the loaded rows.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += InStockTradingDataCenter_OnStockCommandInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += InStockTradingDataCenter_OnStockCommandInfoUpdate;
            }
        }
        #endregion


        ObservableCollection<StockCommandInfo> commandInfos = new ObservableCollection<StockCommandInfo>();


        /// <summary>
        /// Static, so every instance of this class shares one lock, and handlers of different
        /// instances also run one at a time.
        /// </summary>
        private static readonly object orderLock = new object();


        /// <summary>
        /// 实时更新
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnStockCommandInfoUpdate(StockCommandInfoModel obj)
        {
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
            }
        }

        void InStockTradingDataCenter_OnStockCommandInfoRecevied(List<StockCommandInfoModel> obj)
        {
            lock (orderLock)
            {
                foreach (StockCommandInfoModel position in obj)
                {
                    UpdateOldOrderInfo(position);
                }
            }
        }

        /// <summary>
        /// 实时更新OrderInfo
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            // Messages that arrive before any summary has been chosen are dropped.
            if (CommandSumInfo == null)
                return;
            try
            {
                // Only models whose Command_oper_way is "12" and whose Batch_no equals the
                // selected batch are applied.
                if (obj.Command_oper_way == "12" && obj.Batch_no == CommandSumInfo.Batch_no)
                {
                    // Lookup, update and insert all run in order on the UI thread, so a later
                    // message for the same Command_id sees the row added by an earlier one.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // Rows are matched by Command_id. For example, the first message for
                            // id 7 inserts a row at index 0 so the newest shows on top, and a
                            // second message for id 7 updates that row in place.
                            var p = CommandInfos.FirstOrDefault(p1 => p1.Command_id == obj.Command_id);
                            if (p != null)
                            {
                                p.Update(obj);
                            }
                            else
                            {
                                CommandInfos.Insert(0, new StockCommandInfo(obj));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged at debug level and swallowed, so one bad message
                            // does not stop the ones queued after it.
                            LogHelper.Logger.Debug("篮子指令" + ex.Message);
                        }
                    }), "UpdateOldOrderInfo");
                }
            }
            catch(Exception ex)
            {
                LogHelper.Logger.Debug("篮子指令" + ex.Message);
            }
           
        }
        #endregion


        #region 属性

        /// <summary>
        /// 委托明细
        /// </summary>
        public ObservableCollection<StockCommandInfo> CommandInfos
        {
            get { return commandInfos; }
            set
            {
                // The handlers always read this property, so they work on whichever collection is
                // current after a replacement.
                SetProperty(ref commandInfos, value, "CommandInfos");
            }
        }

        /// <summary>
        /// Starts as an empty StockCommandInfo rather than null.
        /// </summary>
        private StockCommandInfo commandInfo = new StockCommandInfo();
        /// <summary>
        /// 委托明细
        /// </summary>
        public StockCommandInfo CommandInfo
        {
            get { return commandInfo; }
            set
            {
                SetProperty(ref commandInfo, value, "CommandInfo");
                // Publish is called on every set, after the new value is stored, so subscribers
                // read the current CommandInfo from the published instance.
                Publish();
            }
        }

        private void Publish()
        {
            EventAggregator.GetEvent<PubSubEvent<BasketCommandManagementDetailsViewModel>>().Publish(this);
        }

        private StockCommandSumInfo commandSumInfo;
        public StockCommandSumInfo CommandSumInfo
        {
            get { return commandSumInfo; }
            set
            {
                SetProperty(ref commandSumInfo, value, "CommandSumInfo");
            }
        }


        #endregion
    }
}
