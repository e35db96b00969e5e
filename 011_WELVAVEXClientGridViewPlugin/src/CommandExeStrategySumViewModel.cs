/*
 * Filters and gates a grid of summed strategy rows by the command batches picked in a command
 * summary view. A selection event stores the picked batch numbers in _commandBatchNos, switches
 * the refresh mode to update and calls GetInfo. Filter then keeps only rows from the operator's
 * current init date whose own or linked command numbers overlap that selection.
 * DealCommandSelectionChanged ticks matching rows and sets the tri-state select-all flag.
 * CanOperate separately decides, per strategy, whether the current operator may act on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract.Interface;
using WELVAVEX.Client.DataCenter.Enums;
using WELVAVEX.Client.Commom.Helper;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class CommandExeStrategySumViewModel : LDStrategySumInfoViewModel
    {
        /// <summary>
        /// Null means no command is selected, and Filter then rejects every row.
        /// </summary>
        List<int> _commandBatchNos;
        public CommandExeStrategySumViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }

        /// <summary>
        /// Rejects a row when the completed-toggle is off and its status is a listed code, when its
        /// date differs from the operator's init date, or when it shares no command batch with the
        /// selection.
        /// </summary>
        protected override bool Filter(SumStrategyData data)
        {
            if (!IsTradDoneCheck)
            {
                if (data.StrategyStatus == "3" || data.StrategyStatus == "5" || data.StrategyStatus == "6" || data.StrategyStatus == "7")
                {
                    LogHelper.Logger.Warn("未勾选已完成按钮，已完成的策略将会被过滤！策略批号为：" + data.StrategyBatchNo);
                    return false;
                }
            }
            if (OperatorManager.Instance.GetOperatorInfo().InitDate != data.StrategyDate)
                return false;

            if (_commandBatchNos == null)
                return false;
            if (_commandBatchNos != null)
            {
                // The row's own batch plus any numbers in the "CommandNos" JSON value, e.g.
                // CommBatchNo 10 with "12|15" gives {10, 12, 15}.
                var exeAcOrlist = new List<int>() { data.CommBatchNo };
                var commNosStr = "";
                if (!string.IsNullOrWhiteSpace(data.AcooConcatInfo))
                {
                    if (JSONHelper.TryReadValueFromJSON<string>("CommandNos", data.AcooConcatInfo, ref commNosStr, ""))
                    {
                        if (!string.IsNullOrWhiteSpace(commNosStr))
                        {
                            var commNos = commNosStr.Split('|');
                            if (commNos != null)
                            {
                                for (var i = 0; i < commNos.Length; i++)
                                {
                                    int commNoInt = 0;
                                    // Blank or non-numeric pieces are skipped instead of failing
                                    // the row.
                                    if (!string.IsNullOrWhiteSpace(commNos[i]) && int.TryParse(commNos[i], out commNoInt))
                                    {
                                        exeAcOrlist.Add(commNoInt);
                                    }
                                }
                            }
                        }
                    }
                }

                // Any shared number keeps the row; with selection {15} the example above passes.
                if (_commandBatchNos.Intersect(exeAcOrlist).Count() <= 0 && exeAcOrlist.Intersect(_commandBatchNos).Count() <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A strategy whose command executor is another operator is allowed only if that executor
        /// is in the allowed operator list; the logged error is still written.
        /// </summary>
        protected override bool CanOperate(StrategyData data)
        {
            if (data == null)
            {
                return false;
            }

            var comm = DC.CommandDC.Secu.FastFindFirst(data.CommId);
            if (comm != null && comm.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                LogHelper.Logger.Error("commId为" + data.CommId + ",非指令执行人操作");
                if (!AccountDC.Ins.OperatorSupportPdDC.GetAllowOporNoList().Contains(comm.CommExecutor))
                {
                    return false;
                }

            }
            var operNos = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With CanOrderOrther on, the strategy's operator must be in the allowed list; with it
            // off, it must be the current operator.
            if ((ConfigCenter.Instance.CanOrderOrther && !operNos.Contains(data.OperatorNo)) || (!ConfigCenter.Instance.CanOrderOrther && data.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                LogHelper.Logger.Debug(this.GetType().FullName + "BaseStrategyViewModel不可操作" + data.PrimaryKey);
                return false;
            }
            return true;
        }

        protected override void Subscribe()
        {
            // Registered before the base subscriptions and removed after them in UnSubscribe.
            Subscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);

            base.Subscribe();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }
        void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            // An empty list is stored as null, so Filter treats it the same as no selection.
            if (args.CommandBatchNos == null || args.CommandBatchNos.Count == 0)
            {
                _commandBatchNos = null;
            }
            else
            {
                _commandBatchNos = args.CommandBatchNos;
            }
            // Set before GetInfo so that call runs in update mode.
            this._currentFresh = FreshEnum.Update;
            GetInfo();
        }

        protected override void DealCommandSelectionChanged()
        {
            // Only sets matching rows to selected; rows already selected are never cleared here.
            foreach (var item in InfoList)
            {
                var strategy = DC.SumStrategyDC.Ins.FastFindFirst(item.StrategyBatchNo);
                if (strategy != null)
                {
                    if (_commandBatchNos != null)
                    {
                        if (_commandBatchNos.Contains(strategy.CommBatchNo))
                        {
                            item.MultiChangeIsSelected(true);
                        }
                    }
                }

            }
            // Tri-state result: none selected gives false, some gives null, all gives true, e.g. 2
            // of 3 selected gives null.
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
        }
    }
}
