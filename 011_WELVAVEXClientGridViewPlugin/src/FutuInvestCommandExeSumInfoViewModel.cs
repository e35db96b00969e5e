/*
 * Keeps a grid list of command-summary rows built from SumCommandData. GetInfo first loads it
 * whole from DC.SumCommandDC.Futu, and SumCommandChanged then keeps it current from pushed
 * changes. Each record passes Filter before it becomes a row, so the status check options,
 * approval state, quantity and executor decide what is shown, and the same checks can later remove
 * a row. After the list changes, PushMsg publishes the selected row's batch number. Subscribe and
 * UnSubscribe must be paired, since the data subscription is removed only through the token kept
 * in _subsriToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuInvestCommandExeSumInfoViewModel : BaseGridViewModel
    {
        #region 属性字段

        /// <summary>
        /// Bound to the grid; GetInfo swaps in a whole new instance, and SetProperty raises the
        /// change notice that lets the binding pick it up.
        /// </summary>
        private ObservableCollectionEx<StockCommandSumInfo> _infoList = new ObservableCollectionEx<StockCommandSumInfo>();
        public ObservableCollectionEx<StockCommandSumInfo> InfoList
        {
            get { return _infoList; }
            set { SetProperty(ref _infoList, value); }
        }

        /// <summary>
        /// Starts as an empty row rather than null, so PushMsg publishes even before the user has
        /// selected anything.
        /// </summary>
        private StockCommandSumInfo _selectedInfo = new StockCommandSumInfo();
        public StockCommandSumInfo SelectedInfo
        {
            get { return _selectedInfo; }
            set { SetProperty(ref _selectedInfo, value); }
        }

        #endregion

        #region 构造函数

        public FutuInvestCommandExeSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }
        /// <summary>
        /// After the grid applies a filter, rows still marked selected but no longer among the
        /// grid's visible Items are deselected, and then the selection is republished; nothing is
        /// deselected while _gridView or its Items is null.
        /// </summary>
        public void gridViewFiltered()
        {
            foreach (var tmp in InfoList)
            {
                if (tmp.IsSelected && _gridView != null && _gridView.Items != null)
                {
                    if (_gridView.Items.Contains(tmp) == false)
                    {
                        tmp.MultiChangeIsSelected(false);
                    }
                }
            }

            PushMsg();
        }
        #endregion

        #region 交易服务信息处理相关

        /// <summary>
        /// The push subscription is limited to FilterData.Operator, and its token is kept for
        /// UnSubscribe.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();

            //收到停止服务后回存配置文件
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            //配置发送变化通知
            Subscribe<OnParamChangedEventArgs>(DoUpdateParam);
            //指令汇总主推
            _subsriToken = DataChangedHelper.Subscribe<SumCommandData>(FilterData.Operator,SumCommandChanged);
        }

        /// <summary>
        /// Runs queued on the plugin's work dispatcher. Each pushed record is matched to a row by
        /// batch number, executor and date, which gives four cases. A match that now fails Filter
        /// is removed on the UI dispatcher and the selection is republished. A match that passes is
        /// updated in place and the totals are recomputed. A new record that passes is added, and a
        /// new one that fails is ignored.
        /// </summary>
        private void SumCommandChanged(DataChangedEventArgs<SumCommandData> obj)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var item in obj.Datas)
                {
                    LogHelper.Logger.Debug("收到指令汇总主推处理：" + item.BatchNo + "- " + item.CommExecutor + "-" + item.CommandDate + " -" + DateTime.Now.ToString());

                    var commandInfo = InfoList.FirstOrDefault(p => p.Batch_no == item.BatchNo && p.Command_executor == item.CommExecutor && p.Command_date == item.CommandDate);
                    if (commandInfo != null)
                    {
                        if (!Filter(item))
                        {
                            Dispatcher.Invoke(() => InfoList.Remove(commandInfo), "SumCommandChanged");

                            PushMsg();
                        }
                        else
                        {
                            commandInfo.Update(item);

                            //更新总数
                            UpdateAggregates(_gridView, PluginID, this);

                            LogHelper.Logger.Debug("指令汇总主推处理：" + item.BatchNo + "-" + item.CommandQty + "-" + item.CancelQty + "-" + item.ExecutionQty + "-" + DateTime.Now.ToString());
                        }
                    }
                    else
                    {
                        // Inserted at index 0 so the newest pushed row sits at the top.
                        if (Filter(item))
                        {
                            commandInfo = new StockCommandSumInfo(item);
                            InfoList.Insert(0, commandInfo);
                        }
                    }
                }
            });
        }

        private void DoUpdateParam(OnParamChangedEventArgs args)
        {
            GetInfo();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            Unsubscribe<OnParamChangedEventArgs>(DoUpdateParam);
            DataChangedHelper.Unsubscribe<SumCommandData>(_subsriToken);
        }

        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        /// <summary>
        /// Filter reads IsTradCancelCheck, IsTradExeCheck and IsTradDoneCheck, so the list is
        /// rebuilt after the status check command to apply them.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();

            GetInfo();
        }

        /// <summary>
        /// Clears the grid first and filters every record from the data center into a temporary
        /// list. It then replaces InfoList on the UI dispatcher with that list sorted by Batch_no
        /// descending, and republishes the selection. A null result from AllData leaves an empty
        /// list.
        /// </summary>
        public override void GetInfo()
        {
            base.GetInfo();
            Dispatcher.Invoke(() => InfoList.Clear(), "GetInfo");

            List<StockCommandSumInfo> tmpList = new List<StockCommandSumInfo>();
            IList<SumCommandData> lsitemp = null;
            lsitemp = DC.SumCommandDC.Futu.AllData();
            if (lsitemp != null)
            {
                foreach (var item in lsitemp)
                {
                    if (Filter(item))
                    {
                        var info = new StockCommandSumInfo(item);
                        tmpList.Add(info);
                    }
                }
            }
            //添加新指令汇总信息
            Dispatcher.Invoke(() => InfoList = new ObservableCollectionEx<StockCommandSumInfo>(tmpList.OrderByDescending(p => p.Batch_no)), "GetInfo");
            PushMsg();
        }
        /// <summary>
        /// Only asks the data center to reload; this method does not rebuild InfoList.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            DC.SumCommandDC.Futu.Refresh();
        }
        #endregion

        #region 数据处理

        /// <summary>
        /// Sends the client type and the selected row's batch number; when SelectedInfo is null,
        /// nothing is published.
        /// </summary>
        private void PushMsg()
        {
            if (SelectedInfo != null)
            {
                var nosendArgs = new ExeFutuInvestCommandSumSelectionChangedEventArgs() { ClientType = _clientType };
                nosendArgs.CommandBatchNo = SelectedInfo.Batch_no;
                EventAggregator.GetEvent<PubSubEvent<ExeFutuInvestCommandSumSelectionChangedEventArgs>>().Publish(nosendArgs);
            }
        }

        /// <summary>
        /// Returns true only when a record passes every check in turn: operation way in
        /// OperWayList, ExterCommFlag equal to 1, each status check whose option is off, approval,
        /// a positive CommandQty, and the executor rule.
        /// </summary>
        protected bool Filter(SumCommandData orderInfo)
        {
            //非当前操作单据
            if (!OperWayList.Contains(orderInfo.CommOperWay))
            {
                return false;
            }
            if (orderInfo.ExterCommFlag != 1)
            {
                return false;
            }
            if (!this.IsTradCancelCheck)
            {
            // With the cancel check off, status "6" is hidden, and so is status "5" when execution
            // plus cancel covers the whole quantity. For example, CommandQty 100 with ExecutionQty
            // 60 and CancelQty 40 gives 100 == 100 and is hidden, while CancelQty 30 gives 90 and
            // is kept.
            if (orderInfo.CommandStatus == "6" || (orderInfo.CommandStatus == "5" && orderInfo.CommandQty == orderInfo.ExecutionQty + orderInfo.CancelQty))
            {
                return false;
            }
            }
            if (!this.IsTradExeCheck)
            {                
            if ((orderInfo.CommandStatus == "3" && orderInfo.ExecutionStatus == "1"))//未执行和部分执行
            {
                return false;
            }
            }
            if (!this.IsTradDoneCheck)
            {
            if ((orderInfo.ExecutionStatus == "3"))//执行完成
            {
                return false;
            }
            }
            // Looks up the command records of the same batch; when there are none, Count() is zero
            // and the all-"3" test cannot hide the row.
            var lst = DC.CommandDC.Futu.AllData().Where(o => o.BatchNo == orderInfo.BatchNo);
            if (orderInfo.ApprStatus == "1" || (lst.Count() > 0 && lst.All(o => o.ApprStatus == "3")))//（未审批状态）|| (已有指令数据 && 所有指令数据全为废弃状态)
            {
                return false;
            }
            if (orderInfo.CommandQty <= 0)//不显示子批量为0的指令
            {
                return false;
            }
            //当其成交后便允许撤单，但如果操作员选择查看所有指令，则委托类的交易要求审批，
            //所以如果指令状态为指令全部成交，那么预估指令数量一定大于0，那么在设置选项为查看所有指令时，不显示别人的单据正常
            if (orderInfo.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                && !ConfigCenter.Instance.IsShowOtherCommand)
            {
                // A record executed by another operator is hidden unless the configuration allows
                // showing other operators' commands.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ignores a null argument; otherwise it publishes the same event as PushMsg, using
        /// SelectedInfo rather than the clicked object.
        /// </summary>
        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }
            var nosendArgs = new ExeFutuInvestCommandSumSelectionChangedEventArgs() { ClientType = _clientType };
            nosendArgs.CommandBatchNo = SelectedInfo.Batch_no;
            EventAggregator.GetEvent<PubSubEvent<ExeFutuInvestCommandSumSelectionChangedEventArgs>>().Publish(nosendArgs);
        }
        #endregion
    }
}
