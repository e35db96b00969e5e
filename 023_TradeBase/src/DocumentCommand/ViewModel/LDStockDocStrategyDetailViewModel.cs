/*
 * Shows the mother-order strategies that pass the operator, operation-way, batch and
 * exchange-permission checks in Filter, and can also resubmit strategies automatically. When the
 * IsAdditionalOrder setting is on, a timed task with a five-second span calls StartAddStrategy.
 * Each call finds strategies with status "9" and sends each one once as an additional strategy,
 * with a freshly built start/end window. A failed send is forgotten in AfterStrategySend, so a
 * later tick retries it. The constructor, the config event, the tick itself and UnInit all share
 * IsRunning and TaskId, so each checks IsRunning before adding or removing the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Utility;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.TimerTick;
using TradeBase.DocumentCommand.EventArg;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.DocumentCommand.ViewModel
{
    public class LDStockDocStrategyDetailViewModel : LDStrategyInfoViewModel
    {
        /// <summary>
        /// Id returned by LdTimer.Timer.AddTimeingTask; it identifies the task to remove and only
        /// means something while IsRunning is true.
        /// </summary>
        private int taskId;
        public int TaskId
        {
            get { return taskId; }
            set { SetProperty(ref taskId, value, () => TaskId); }
        }
        private bool isRunning;
        /// <summary>
        /// True while the timed task is registered; every AddTimeingTask and RemoveTimeingTask call
        /// in this class is guarded by this flag.
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
            set { SetProperty(ref isRunning, value, () => IsRunning); }
        }
        /// <summary>
        /// Ids of strategies already sent as additional strategies, so a strategy is not resent on
        /// every tick; ids are removed only when a send fails.
        /// </summary>
        private List<UInt64> sendStrategyId = new List<UInt64>();
        public LDStockDocStrategyDetailViewModel(BaseGridViewModelInitParam param) : base(param) 
        {
            IsRunning = false;
            sendStrategyId = new List<ulong>();
            // The setting defaults to true, so the timer starts at construction unless the key is
            // explicitly false.
            if(ConfigCenter.Instance.GetConfigBool(ConfigType.VolumeChartSAETParams, "IsAdditionalOrder", true))
            {
                IsRunning = true;
                TimeingTask task = new TimeingTask(new TimeSpan(0,0,5),StartAddStrategy);
                TaskId = LdTimer.Timer.AddTimeingTask(task);
            }
        }

        /// <summary>
        /// Timer callback; it scans InfoList and rewrites each eligible strategy's target
        /// parameters before sending it.
        /// </summary>
        private void StartAddStrategy(object sender,object args)
        {
            // Only the upper bound is checked: after 15:00 on the current day the task removes
            // itself and logs a warning, while at 14:59:59 the scan still runs.
            if (DateTime.Now > new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 15, 0, 0))
            {
                IsRunning = false;
                LdTimer.Timer.RemoveTimeingTask(TaskId);
                LogHelper.Logger.Warn("非交易时间，追单不启用");
                return;
            }
            // Holds the InfoList lock for the whole scan; this only excludes other code that locks
            // the same object.
            lock (InfoList)
            {
                foreach (MotherOrderModel info in InfoList)
                {
                    if (info.strategy_status == "9")
                    {
                        // Skips strategies already sent, or still waiting for the callback to
                        // report a failure.
                        if (!sendStrategyId.Contains(info.strategy_id))
                        {
                            LogHelper.Logger.Debug("追单的策略ID为：" + info.strategy_id);
                            //发送追撤策略
                            sendStrategyId.Add(info.strategy_id);
                            StrategyInfo newInfo = new StrategyInfo(info);
                            string targetParam = newInfo.TargetStrategyParam;
                            string execStrategyParam = "";
                            string paramTemp = "{0};{1}^";
                            StringBuilder execStrategyBuilder = new StringBuilder();
                            // Params look like "Key;Value^Key;Value". The old StartTime, EndTime
                            // and ExecutionPeriod are dropped so they can be rebuilt below; a
                            // param with no ';' is skipped.
                            foreach(string param in targetParam.Split('^'))
                            {
                                if (param.IndexOf(';') < 0)
                                    continue;
                                string sourceKey = param.Split(';')[0];
                                if(sourceKey != "StartTime" && sourceKey != "EndTime" && sourceKey != "ExecutionPeriod")
                                {
                                    // Only the text between the first and second ';' is kept as
                                    // the value, so a value that itself contains ';' is cut short.
                                    execStrategyBuilder.AppendFormat(paramTemp,sourceKey,param.Split(';')[1]);
                                }
                            }
                            // Removes the trailing '^' so the kept params can follow the rebuilt
                            // time params; for example "A;1^B;2^StartTime;x" becomes "A;1^B;2".
                            execStrategyParam = execStrategyBuilder.ToString().TrimEnd('^');
                            // Configured length in seconds, default 30; it is passed to
                            // GetStrategySAET and also written as ExecutionPeriod.
                            int sec = ConfigCenter.Instance.GetConfigInt(ConfigType.VolumeChartSAETParams, "AdditionalOrderTime", 30);
                            DateTime sTime, eTime;
                            string err = "";
                            sTime = eTime = DateTime.Now;
                            // Fills sTime and eTime from the length and the exchange; on failure
                            // the error is logged and both keep the current time set just above.
                            if (!CalculateHelper.GetStrategySAET(sec, ref sTime, ref eTime, ref err, newInfo.ExchangeNo))
                            {
                                LogHelper.Logger.Error("时间转换错误！" + err);
                            }
                            StringBuilder paramBuilder = new StringBuilder();
                            // Both times are moved back eight hours and formatted as
                            // yyyyMMdd-HH:mm:ss, so a local 10:30:00 is written as 02:30:00.
                            var time = sTime.Subtract(new TimeSpan(8, 0, 0)).ToString("yyyyMMdd\\-HH\\:mm\\:ss");
                            paramBuilder.AppendFormat(paramTemp, "StartTime", time);
                            time = eTime.Subtract(new TimeSpan(8, 0, 0)).ToString("yyyyMMdd\\-HH\\:mm\\:ss");
                            paramBuilder.AppendFormat(paramTemp, "EndTime", time);
                            paramBuilder.AppendFormat(paramTemp, "ExecutionPeriod", sec);
                            // Yields "StartTime;..^EndTime;..^ExecutionPeriod;30^" followed by the
                            // kept params; with no kept params the string ends in '^'.
                            string param_single = paramBuilder.ToString() + execStrategyParam;
                            newInfo.TargetStrategyParam = param_single;
                            // Sends asynchronously; AfterStrategySend receives the outcome and
                            // newInfo.
                            newInfo.DoAdditionalStrategy(info, AfterStrategySend);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On failure the id is dropped from sendStrategyId so the next tick can resend it; on
        /// success it stays, so the strategy is never sent again by this instance.
        /// </summary>
        private void AfterStrategySend(bool isSucess, object obj)
        {
            StrategyInfo info = obj as StrategyInfo;
            if (!isSucess)
            {
                sendStrategyId.Remove(info.StrategyId);
            }
        }

        /// <summary>
        /// Adds this view's two handlers and then the base subscriptions; UnSubscribe mirrors it.
        /// </summary>
        protected override void Subscribe()
        {
            Subscribe<CommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Subscribe<AdditionalModelEventArgs>(DoUpdateAddtionalStrategy);
            base.Subscribe();
        }

        protected override void UnSubscribe()
        {
            Unsubscribe<CommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Unsubscribe<AdditionalModelEventArgs>(DoUpdateAddtionalStrategy);
            base.UnSubscribe();
        }

        /// <summary>
        /// Re-reads IsAdditionalOrder on each event and starts or stops the timer to match;
        /// IsRunning keeps the task from being added twice or removed when none is registered.
        /// </summary>
        private void DoUpdateAddtionalStrategy(AdditionalModelEventArgs args)
        {
            //20150623 判断追单是否启用
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.VolumeChartSAETParams, "IsAdditionalOrder", true))
            {
                if (!IsRunning)
                {
                    IsRunning = true;
                    TimeingTask task = new TimeingTask(new TimeSpan(0, 0, 5), StartAddStrategy);
                    TaskId = LdTimer.Timer.AddTimeingTask(task);
                }
            }
            else
            {
                if (IsRunning)
                {
                    IsRunning = false;
                    LdTimer.Timer.RemoveTimeingTask(TaskId);
                }
            }
        }

        /// <summary>
        /// Ignores other client types; it clears the strategy-batch filter and takes command
        /// batches from the selection, keeping the previous list when CommandInfos is null, then
        /// reloads.
        /// </summary>
        private void DoUpdateBySelected(CommandSumSelectionChangedEventArgs args)
        {
            if (this._clientType != args.ClientType)
                return;
            _strategyBatchNos = null;
            if (args.CommandInfos != null)
                _commandBatchNos = args.CommandInfos.Select(p => (int)p.Comm_Batch_No).ToList();
            GetInfo();
        }

        /// <summary>
        /// Returns true only for strategies this grid should show; each check below can reject on
        /// its own.
        /// </summary>
        protected override bool Filter(StrategyData data)
        {
            var allOperNos = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With IsShowOrther the operator must be in the allowed list, otherwise it must be the
            // current operator; system operator numbers skip this check.
            if ((ConfigCenter.Instance.IsShowOrther && (!allOperNos.Contains(data.OperatorNo)))
                 || (!ConfigCenter.Instance.IsShowOrther && data.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (!SystemOperateNo.isSystemOpNo(data.OperatorNo))
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-" + string.Join(",", allOperNos));
                    return false;
                }

            }

            //只显示母指令下的策略
            if (data.OrigStrategyId != 0)
                return false;
            // A null command or strategy batch list disables that batch check.
            if (!OperWayList.Contains(data.StrategyOperWay))
                return false;

            if (_commandBatchNos != null && (!_commandBatchNos.Contains(data.CommBatchNo)))
                return false;

            if (_strategyBatchNos != null && (!_strategyBatchNos.Contains(data.StrategyBatchNo)))
                return false;

            //电子交易窗口
            if (this._clientType == ClientType.EWindow)
            {
                //海外-香港
                if (data.Code.CodeInfo.ExchangeNo == 3 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015021))
                    return false;
                //海外-美国
                if (data.Code.CodeInfo.ExchangeNo == 4 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015022))
                    return false;
            }
            //临时单不显示其他会员的
            if (!SystemOperateNo.isSystemOpNo(data.OperatorNo)
                && OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                != data.OperatorNo)
            {
                // Even when IsShowOrther let another operator through above, a strategy from a
                // non-system operator is rejected here unless it belongs to the current operator.
                LogHelper.Logger.Debug(this.GetType().FullName + "策略明细显示操作员过滤 Filter" + data.PrimaryKey);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops the timed task before base cleanup so no tick runs against a torn-down view.
        /// </summary>
        public override void UnInit()
        {
            if (IsRunning)
            {
                IsRunning = false;
                LdTimer.Timer.RemoveTimeingTask(TaskId);
            }
            base.UnInit();
        }
    }
}
