/*
 * Builds the order grid for commands that belong to the signed-in operator. It collects the batch
 * numbers of commands whose operation way is in CommandOperWayList and whose operator matches the
 * current operator account. These come from a snapshot at Init and later from the stock trading
 * data center's received and updated events. GetInfo then rebuilds InfoList from every securities
 * order whose CommandBatchNo is in that set, further filtered by the cancelled and done status
 * switches and, for the HK client type, by menu permissions per exchange. Changes to the batch set
 * and the rebuild are both queued on WorkDispatcher under this plugin's ID. The constructor starts
 * CommandAvgPriceDC and UnInit stops it.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    using WELVAVEX.Client.Commom.Enums;
    using WELVAVEX.Client.DataCenter.Data;

    public class LDStockCommandOrderInfoViewModel : BaseCommandViewModel<OrderInfo, OrderData>
    {
        /// <summary>
        /// Set when a removed row was among the selected rows, and cleared on the next
        /// OnDataChanged.
        /// </summary>
        private bool _needPublish;
        /// <summary>
        /// Batch numbers of qualifying commands, and the only gate for which orders Filter admits.
        /// FilterCommandInfo refuses numbers already present, so each batch number is stored once.
        /// </summary>
        private List<long> _commandBatchNos = new List<long>();
        private SubscriptionToken _avgPriceSubsriToken;

        /// <summary>
        /// commandOperWayList feeds FilterCommandInfo, while the two status arrays feed Filter's
        /// cancelled and done checks. The average-price data center started here is stopped in
        /// UnInit.
        /// </summary>
        public LDStockCommandOrderInfoViewModel(BaseGridViewModelInitParam param, string[] commandOperWayList, string[] tradCancelCheckStatus, string[] tradDoneCheckStatus)
            :base(param)
        {
            CommandOperWayList = commandOperWayList;
            TradCancelCheckStatus = tradCancelCheckStatus;
            TradDoneCheckStatus = tradDoneCheckStatus;

            //更改保本价
            DC.CommandAvgPriceDC.Ins.Run();
        }

        protected string[] CommandOperWayList { get; set; }
        protected string[] TradCancelCheckStatus { get; set; }
        protected string[] TradDoneCheckStatus { get; set; }

        /// <summary>
        /// Rebuilds the batch set from scratch from the data center's current commands. A null
        /// command list leaves the set empty, so Filter then rejects every order.
        /// </summary>
        private void GetCommandInfos()
        {
            _commandBatchNos.Clear();

            var opList = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
            if (opList == null)
            {
                return;
            }

            foreach (var op in opList)
            {
                // Each batch number is checked against the set as it is built, so a command listed
                // twice adds its batch number only once.
                if (FilterCommandInfo(op))
                {
                    _commandBatchNos.Add(op.Batch_no);
                }
            }
        }

        /// <summary>
        /// Admits a command only if all three checks pass. Its operation way must be listed, its
        /// Command_operator rendered with ToString must equal the current OperatorAccount string,
        /// and its batch number must not be stored yet. For example, with the list {"71"}, a
        /// command with way "71", the current operator and a new batch number returns true, and the
        /// same command seen again returns false.
        /// </summary>
        private bool FilterCommandInfo(StockCommandInfoModel commandInfo)
        {
            if (!CommandOperWayList.Contains(commandInfo.Command_oper_way))
            {
                return false;
            }

            if (OperatorManager.Instance.GetOperatorInfo().OperatorAccount != commandInfo.Command_operator.ToString())
            {
                return false;
            }

            if (_commandBatchNos != null && _commandBatchNos.Contains(commandInfo.Batch_no))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only adds batch numbers, queued on the plugin's work dispatcher. This handler does not
        /// rebuild InfoList itself.
        /// </summary>
        private void Instance_OnCommandInfosRecevied(List<StockCommandInfoModel> objs)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
                {
                    foreach (var op in objs)
                    {
                        if (FilterCommandInfo(op))
                        {
                            _commandBatchNos.Add(op.Batch_no);
                        }
                    }
                });
        }

        /// <summary>
        /// Same as the received handler but for a single command. An update to an already-known
        /// batch is ignored because of the duplicate check.
        /// </summary>
        private void Instance_OnCommandInfosUpdated(StockCommandInfoModel obj)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                if (FilterCommandInfo(obj))
                {
                    _commandBatchNos.Add(obj.Batch_no);
                }
            });
        }

        #region impl
        public override void Init()
        {
            base.Init();
            // Runs after base.Init, so the batch set is filled only once the base initialisation
            // has finished.
            GetCommandInfos();
        }

        public override void UnInit()
        {
            // Stops the average-price data center started in the constructor before the base
            // releases its own resources.
            DC.CommandAvgPriceDC.Ins.StopRun();
            base.UnInit();
        }

        protected override void Subscribe()
        {
            base.Subscribe();

            // SaveConfig is hooked to the stop-work event. UnSubscribe removes it together with
            // both data-center handlers, mirroring this method.
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += Instance_OnCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += Instance_OnCommandInfosUpdated;
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= Instance_OnCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= Instance_OnCommandInfosUpdated;
        }

        protected override void OnRemovedInfoEx(OrderInfo info)
        {
            // Only records the removal when the removed row was among the current selection.
            if (SelectedInfoList.Contains(info))
            {
                _needPublish = true;
            }
        }

        protected override void OnDataChanged(List<OrderData> dataList)
        {
            if (_needPublish)
            {
                _needPublish = false;
            }
        }

        protected override void SelectionChanged(object obj)
        {
            base.SelectionChanged(obj);
        }

        public override void Refresh()
        {
            // The base refresh runs first, then the securities order data center refreshes its own
            // data.
            base.Refresh();
            DC.OrderDC.Secu.Refresh();
        }

        #region 运算状态相关
        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            // GetInfo runs after the base status handling, so Filter is applied again with the
            // current IsTradCancelCheck and IsTradDoneCheck values.
            GetInfo();
        }

        public override void GetInfo()
        {
            // The whole rebuild, including base.GetInfo, is queued under the plugin ID rather than
            // run in the caller.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID,
                () =>
                {
                    base.GetInfo();

                    List<OrderInfo> infos = new List<OrderInfo>();
                    var tmp = DC.OrderDC.Secu.AllData();
                    if (tmp != null)
                    {
                        foreach (var it in tmp)
                        {
                            if (Filter(it))
                            {
                                var oInfo = new OrderInfo(it);
                                infos.Add(oInfo);
                            }
                        }
                    }

                    // InfoList is replaced by a new collection rather than edited in place, sorted
                    // by OrderId newest first. For example, orders with ids 5, 12 and 9 appear as
                    // 12, 9, 5.
                    InfoList = new ObservableCollectionEx<OrderInfo>(infos.OrderByDescending(p => p.OrderId));
                });
        }
        #endregion

        /// <summary>
        /// Checks run in order and the first failing one hides the order. An order passes only if
        /// its command batch is known and it is not excluded by the status switches. For the HK
        /// client type it also needs the menu permission for exchange 3 or 4.
        /// </summary>
        protected override bool Filter(OrderData data)
        {
            //判断指令是否存在
            if (_commandBatchNos == null || !_commandBatchNos.Contains(data.CommandBatchNo))
            {
                return false;
            }

            //判断是否需要显示已撤订单
            if (!IsTradCancelCheck)
            {
                // With the MultiHK settings, an order with status "4", "8" or "7" is hidden while
                // the cancelled switch is off.
                if (TradCancelCheckStatus.Contains(data.Status))
                {
                    return false;
                }
            }

            //判断是否要显示已成订单
            if (!IsTradDoneCheck)
            {
                if (TradDoneCheckStatus.Contains(data.Status))
                {
                    return false;
                }
            }

            //判断是否需要显示港股通订单 港股专用订单号33XXXXXXXXXX
            if (_clientType == ClientType.StockCommandHKInfo &&
                data.Code.CodeInfo.ExchangeNo == 3)
            {
                // Orders on exchange 3 need menu number 10011010 to be present.
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10011010))
                {
                    return false;
                }
            }

            //判断是否需要显示沪港通订单 港股专用订单号44XXXXXXXXXX
            if (_clientType == ClientType.StockCommandHKInfo &&
                data.Code.CodeInfo.ExchangeNo == 4)
            {
                // Orders on exchange 4 need menu number 10011020 to be present.
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(10011020))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
