/*
 * Grid view model for the strategy orders that belong to commands being executed. CanOperate
 * decides whether a row may be acted on by comparing the command's executor and the row's operator
 * with the current operator and with allow lists. A command-summary selection event stores the
 * chosen command batch numbers and switches the refresh mode before GetInfo is called. Filter
 * reads the inherited batch lists and refresh mode to keep only today's add-position rows that
 * match that mode, plus exchange-specific menu rights. PushMsg republishes the selected strategy
 * IDs, except in the modes driven by the command summary.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using System;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Models;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Threading;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 用于显示指令执行单的VM父类
    /// </summary>
    public class CommandExeStrategyInfoViewModel : LDStrategyInfoViewModel
    {
        public CommandExeStrategyInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        /// <summary>
        /// Returns false for null data; otherwise the row must pass two separate checks: one on who
        /// executes the command and one on who placed the order.
        /// </summary>
        protected override bool CanOperate(StrategyData data)
        {
            if (data == null)
                return false;

            // Looks up the command by CommId; if no command is found, the executor check is
            // skipped and only the operator check below applies.
            var cmdData = DC.CommandDC.Secu.FastFindFirst(data.CommId);
            if (cmdData != null)
            {
                // A mismatch is logged as an error, but it is still allowed when the command's
                // executor is in the allowed operator list.
                if (cmdData.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    LogHelper.Logger.Error("commId为" + data.CommId + ",非指令执行人操作");
                    if (!DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOporNoList().Contains(cmdData.CommExecutor))
                    {
                        return false;
                    }
                }
            }

            var allowUserNo = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // && binds tighter than ||, so there are two cases. With CanOrderOrther on, the row's
            // operator must be in the allow list. With it off, the row's operator must be the
            // current operator. For example, with the option off and the row placed by another
            // operator, the row cannot be operated.
            if (ConfigCenter.Instance.CanOrderOrther && !allowUserNo.Contains(data.OperatorNo) ||
                !ConfigCenter.Instance.CanOrderOrther && data.OperatorNo !=
                OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                LogHelper.Logger.Debug(this.GetType().FullName + "BaseStrategyViewModel不可操作" + data.PrimaryKey);
                return false;
            }

            return true;
        }



        /// <summary>
        /// Subscribes this handler before the base subscriptions; UnSubscribe below removes it in
        /// the same order.
        /// </summary>
        protected override void Subscribe()
        {
            this.Subscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            base.Subscribe();
        }

        protected override void UnSubscribe()
        {
            this.Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            base.UnSubscribe();
        }

        /// <summary>
        /// Events raised for another client type are ignored.
        /// </summary>
        private void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            if (this._clientType != args.ClientType)
                return;

            // Drops any strategy batch selection so that an earlier strategy filter does not
            // narrow the new command selection.
            _strategyBatchNos = null;
            // A null or empty list becomes null, which makes Filter hide every row in CommandSum
            // mode.
            if (args.CommandBatchNos == null || args.CommandBatchNos.Count == 0)
            {
                _commandBatchNos = null;
            }
            else
            {
                _commandBatchNos = args.CommandBatchNos;
            }
            _currentFresh = FreshEnum.CommandSum;

            GetInfo();
        }

        /// <summary>
        /// Rows from a date other than the operator's init date are hidden, and so are rows with a
        /// nonzero OrigStrategyId.
        /// </summary>
        protected override bool Filter(StrategyData data)
        {
            if (OperatorManager.Instance.GetOperatorInfo().InitDate != data.StrategyDate)
                return false;

            // 过滤被减仓策略，只显示增仓单
            if (data.OrigStrategyId != 0)
            {
                return false;
            }

            // In CommandSum mode, nothing shows until command batch numbers are set; after that,
            // only rows whose CommBatchNo is in that list are kept.
            if (_currentFresh == FreshEnum.CommandSum)
            {
                //计算中心  汇总选中指令  系统初始化时
                if (_commandBatchNos == null)
                {
                    return false;
                }
                if (_commandBatchNos != null
                    && !_commandBatchNos.Contains(data.CommBatchNo))
                {
                    return false;
                }
            }
            else if (_currentFresh == FreshEnum.ChildSum || _currentFresh == FreshEnum.StrategySum)
            {
                if (_strategyBatchNos != null && _strategyBatchNos.Count > 0 && !_strategyBatchNos.Contains(data.StrategyBatchNo))
                {
                    return false;
                }
                if ((_strategyBatchNos == null || _strategyBatchNos.Count == 0) && (_allStrategyBatchNos != null && !_allStrategyBatchNos.Contains(data.StrategyBatchNo)))
                {
                    return false;
                }
            }
            else if (_currentFresh == FreshEnum.Combine)
            {
                if (_commandBatchNos != null && !_commandBatchNos.Contains(data.CommBatchNo))
                {
                    return false;
                }
                if (_strategyBatchNos != null && _strategyBatchNos.Count > 0 && !_strategyBatchNos.Contains(data.StrategyBatchNo))
                {
                    return false;
                }
                if (_commandBatchNos == null)
                {
                    return false;
                }
            }
            else if (_currentFresh == FreshEnum.Initialize)
            {
                if (_commandBatchNos == null)
                {
                    return false;
                }

                if (_commandBatchNos != null
                    && !_commandBatchNos.Contains(data.CommBatchNo))
                {
                    return false;
                }

                if (_strategyBatchNos != null && _strategyBatchNos.Count > 0 && !_strategyBatchNos.Contains(data.StrategyBatchNo))
                {
                    return false;
                }
                if (_strategyBatchNos == null || _strategyBatchNos.Count == 0)
                {
                    if (_allStrategyBatchNos != null && !_allStrategyBatchNos.Contains(data.StrategyBatchNo))
                    {
                        return false;
                    }
                }

            }

            // In the execution-detail client, rows on exchange numbers 3 and 4 each need their own
            // menu right to be shown.
            if (_clientType == ClientType.StrategyExcutionDetail)
            {
                if (data.Code.CodeInfo.ExchangeNo == 3 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015021))
                    return false;
                if (data.Code.CodeInfo.ExchangeNo == 4 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015022))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// No selection event is sent in Combine or CommandSum mode.
        /// </summary>
        protected override void PushMsg()
        {
            if (_currentFresh == FreshEnum.Combine || _currentFresh == FreshEnum.CommandSum)
                return;

            // The event is published even when nothing is selected, with no IDs added to
            // StrategyIds.
            StrategySelectionChangedEventArgs argsOrder = new StrategySelectionChangedEventArgs();
            argsOrder.ClientType = this._clientType;
            if (SelectedInfoListEx != null && SelectedInfoListEx.Count > 0)
            {
                foreach (MotherOrderModel info in this.SelectedInfoListEx)
                {
                    argsOrder.StrategyIds.Add(info.strategy_id);
                }
            }
            // Publishing is queued on the work dispatcher under this plugin's ID instead of
            // running inline.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                base.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StrategySelectionChangedEventArgs>>().Publish(argsOrder);
            });
        }
    }
}
