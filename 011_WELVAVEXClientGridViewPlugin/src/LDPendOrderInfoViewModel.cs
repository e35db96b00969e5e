/*
 * Grid view model for pending orders. GetInfo builds PendOrderInfo rows from PendOrderDC data and
 * merges each row with execution state from ExecPendOrder. The class also offers per-row and bulk
 * cancel and resend commands. Init starts ExecPendOrder for this view's operation ways and UnInit
 * stops it for the same list, so the two calls pair. Work runs through WorkDispatcher under the
 * plugin ID, while the rebuilt collection is assigned on the UI Dispatcher. Execution-info events
 * update matching rows in place, and selection changes publish the external numbers of the
 * selected rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Resources;
using WELVAVEX.Client.Commom.SendOrder;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDPendOrderInfoViewModel : BaseGridViewModelEx<PendOrderInfo, PendOrderData>
    {
        public LDPendOrderInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        public override void Init()
        {
            base.Init();
            // Runs after base.Init, so tracking starts only once the base view model is set up.
            ExecPendOrder.Ins.Start(this.OperWayList);
        }

        public override void UnInit()
        {
            base.UnInit();
            // Stops tracking with the same OperWayList that Init passed to Start.
            ExecPendOrder.Ins.Stop(this.OperWayList);
        }

        protected override void Subscribe()
        {
            base.Subscribe();

            // Paired with the Unsubscribe in UnSubscribe. Without it, events would keep reaching a
            // torn-down view model.
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<PendOrderInfoExecInfoEventArgs>>().Subscribe(this.PendOrderInfoChanged);
        }

        private void PendOrderInfoChanged(PendOrderInfoExecInfoEventArgs args)
        {
            // Only rows already in InfoList whose external_no matches are updated, and every match
            // is updated. An event for an order not yet listed adds no row; it appears only after
            // the next GetInfo.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                foreach (var i in InfoList)
                {
                    if (i.FunctdsecuL_4_111Model.external_no == args.PendOrderInfo.ExternalNo)
                    {
                        i.Update(args.PendOrderInfo);
                    }    
                }
            });
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<PendOrderInfoExecInfoEventArgs>>().Unsubscribe(this.PendOrderInfoChanged);
        }

        protected override void SelectionChanged(object obj)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
                            {
                                // The base handler runs inside the dispatched work, before the
                                // event arguments are built.
                                base.SelectionChanged(obj);
                                WELVAVEX.Client.Commom.LogHelper.PendOrderInfoSelectionChangedEventArgs args = new WELVAVEX.Client.Commom.LogHelper.PendOrderInfoSelectionChangedEventArgs();
                                args.ClientType = this._clientType;
                                // Each selected row adds its external number. An empty selection
                                // publishes an empty list.
                                foreach (var i in this.SelectedInfoList)
                                {
                                    args.ExternalNoList.Add(i.FunctdsecuL_4_111Model.external_no);
                                }
                                EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.LogHelper.PendOrderInfoSelectionChangedEventArgs>>().Publish(args);
                            });
        }

        protected override void DoCheckStatusCommand()
        {
            // A full rebuild is needed because Filter reads IsTradDoneCheck and IsTradCancelCheck.
            // Changed flags take effect only when rows are filtered again.
            this.GetInfo();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                // Filter is virtual, so a derived view model's rules decide which of these records
                // become rows.
                IList<PendOrderData> datas = DataCenter.DC.PendOrderDC.Ins.AllData();

                List<PendOrderInfo> tmpList = new List<PendOrderInfo>();
                foreach (PendOrderData t in datas)
                {
                    if (Filter(t))
                    {
                        PendOrderInfo info = new PendOrderInfo();
                        info.Create(t);
                        // Execution state is looked up by the order's ExternalNo and merged into
                        // the new row before the row is listed.
                        NewPendOrderInfo pendOrder = ExecPendOrder.Ins.GetPendOrderInfo(t.ExternalNo);
                        info.Update(pendOrder);
                        tmpList.Add(info);
                    }
                }
                // The whole collection is replaced in one assignment on the UI thread, rather than
                // edited item by item from the worker.
                base.Dispatcher.Invoke(() => { this.InfoList = new WELVAVEX.Client.Commom.ObservableCollectionEx<PendOrderInfo>(tmpList); });
            });
        }

        /// <summary>
        /// Rules apply in order. The operation way must be in OperWayList, status "5" is always
        /// hidden, and "4" and "2" show only while their check flags are set. Example: a row with
        /// status "2" and IsTradCancelCheck false is hidden.
        /// </summary>
        protected override bool Filter(PendOrderData data)
        {
            // 只显示本席的指令
            if (!this.OperWayList.Contains(data.OrderOperWay))
            {
                return false;
            }

            if (data.PendOrderStatus == "5")
            {
                return false;
            }

            if (!IsTradDoneCheck && data.PendOrderStatus == "4")
            {
                return false;
            }

            if (!IsTradCancelCheck && data.PendOrderStatus == "2")
            {
                return false;
            }

            return true;
        }

        #region Commands
        /// <summary>
        /// Created lazily on first access, and the same instance is returned after that.
        /// </summary>
        private ICommand _cancelOrderCommand;
        public ICommand CancelOrderCommand
        {
            get
            {
                if (_cancelOrderCommand == null)
                {
                    _cancelOrderCommand = new DelegateCommand<PendOrderInfo>(this.DoCancelOrder);
                }
                return _cancelOrderCommand;
            }
        }

        /// <summary>
        /// Null rows and rows whose Order_status is neither "1" nor "2" are ignored. If the owning
        /// command exists, another operator's order is blocked unless ConfigCenter allows it. If no
        /// command is found, the check is skipped and the cancel goes ahead.
        /// </summary>
        private void DoCancelOrder(PendOrderInfo order)
        {
            if (order == null)
            {
                return;
            }

            if (order.Order_status != "1" &&
                order.Order_status != "2")
            {
                return;
            }

            // The command is looked up by the row's comm_id to learn which operator executes it.
            CommandData comm = DataCenter.DC.CommandDC.Secu.FastFindFirst(order.FunctdsecuL_4_111Model.comm_id);
            if (comm != null)
            {
                if (comm.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no &&
                    !ConfigCenter.Instance.CanOrderOrther)
                {
                    Alert("非操作员下达订单，无法进行操作！");
                    return;
                }
            }

            ExecPendOrder.Ins.CancelPendOrder(order.FunctdsecuL_4_111Model.external_no);
        }

        private ICommand _againSendOrderCommand;
        public ICommand AgainSendOrderCommand
        {
            get
            {
                if (_againSendOrderCommand == null)
                {
                    _againSendOrderCommand = new DelegateCommand<PendOrderInfo>(this.DoAgainSendOrder);
                }
                return _againSendOrderCommand;
            }
        }

        /// <summary>
        /// Uses the same status and operator gate as DoCancelOrder, then resends by external
        /// number.
        /// </summary>
        private void DoAgainSendOrder(PendOrderInfo pendOrder)
        {
            if (pendOrder == null)
            {
                return;
            }

            if (pendOrder.Order_status != "2" &&
                pendOrder.Order_status != "1")
            {
                return;
            }

            CommandData comm = DataCenter.DC.CommandDC.Secu.FastFindFirst(pendOrder.FunctdsecuL_4_111Model.comm_id);
            if (comm != null)
            {
                if (comm.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no &&
                    !ConfigCenter.Instance.CanOrderOrther)
                {
                    Alert("非操作员下达订单，无法进行操作！");
                    return;
                }
            }

            ExecPendOrder.Ins.AgainSendPendOrder(pendOrder.FunctdsecuL_4_111Model.external_no);
        }

        private ICommand _totalAgainSendOrderCommand;
        public ICommand TotalAgainSendOrderCommand
        {
            get
            {
                if (_totalAgainSendOrderCommand == null)
                {
                    _totalAgainSendOrderCommand = new DelegateCommand(this.DoTotalAgainSendOrder);
                }
                return _totalAgainSendOrderCommand;
            }
        }

        /// <summary>
        /// Resends across all of this view's operation ways. No per-row status or operator check
        /// happens here.
        /// </summary>
        private void DoTotalAgainSendOrder()
        {
            ExecPendOrder.Ins.AgainSendPendOrder(this.OperWayList);
        }

        private ICommand totalCancelOrderCommand;
        public ICommand TotalCancelOrderCommand
        {
            get
            {
                if (totalCancelOrderCommand == null)
                {
                    totalCancelOrderCommand = new DelegateCommand(this.DoTotalCancelOrder);
                }
                return totalCancelOrderCommand;
            }
        }

        /// <summary>
        /// Cancels across all of this view's operation ways, again with no per-row status or
        /// operator check.
        /// </summary>
        private void DoTotalCancelOrder()
        {
            ExecPendOrder.Ins.CancelPendOrder(this.OperWayList);
        }
        #endregion
    }
}
