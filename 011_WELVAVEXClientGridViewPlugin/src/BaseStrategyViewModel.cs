/*
 * Turns a grid selection of algorithmic strategies into batch operations: pause, restart, cancel,
 * cancel-and-resupply, resupply, reversal, fill reversal, pause-and-cancel, order resupply, manual
 * intervention and command back-entry. Each operation accepts one of two row shapes. A
 * MotherOrderModel detail row is looked up singly in StrategyDC by strategy id, and a
 * StrategySumInfo summary row is expanded into every StrategyData sharing its StrategyBatchNo.
 * Every path rejects an empty selection, filters rows through CanOperate and a status whitelist,
 * and builds operation models, alerting if none survive. The models go to a confirmation dialog,
 * and only a dialog result of true lets the confirmed rows reach a feedback view model together
 * with the operation type.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Message;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.batchoperatororder;
using WELVAVEX.Client.TradingInfo.NewDialogViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// Generic base for strategy grid view models, where TInfo is a selectable row bound to a TDC
    /// data source. It adds the strategy operation commands on top of BaseGridViewModelEx, and
    /// subclasses can change the permission rule by overriding CanOperate.
    /// </summary>
    public class BaseStrategyViewModel<TInfo, TDC> : BaseGridViewModelEx<TInfo, TDC> where TInfo : BaseSelectBindModel<TDC> where TDC : INotifyDataChanged
    {
        public bool _commandFlag = false;
        /// <summary>
        /// Passes the initialization parameters unchanged to BaseGridViewModelEx; no
        /// strategy-specific state is set up here.
        /// </summary>
        public BaseStrategyViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }
        /// <summary>
        /// Empty by default; a derived view model may override it to push its own messages.
        /// </summary>
        protected virtual void PushMsg() { }
        /// <summary>
        /// Permission check that every operation below applies to each candidate strategy. A null
        /// row is refused, which also covers a FastFindFirst lookup that found nothing. With
        /// ConfigCenter's CanOrderOrther on, the row's OperatorNo must be in the allowed list from
        /// OperatorSupportPdDC. With it off, OperatorNo must equal the logged-in operator's own
        /// number. Example: with the switch off, operator 1001 may act only on rows whose
        /// OperatorNo is 1001.
        /// </summary>
        protected virtual bool CanOperate(StrategyData data)
        {
            if (data == null) return false;
            var list = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // && binds tighter than ||, so this reads as (switch on and number not in the allowed
            // list) or (switch off and not the operator's own row).
            if (ConfigCenter.Instance.CanOrderOrther && !list.Contains(data.OperatorNo) ||
                !ConfigCenter.Instance.CanOrderOrther && data.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                // A refused row is only logged at debug level with the type name and primary key;
                // callers skip it silently, and the user sees an alert only when every row has
                // been refused.
                LogHelper.Logger.Debug(this.GetType().FullName+ "BaseStrategyViewModel不可操作" + data.PrimaryKey);
                return false;
            }
            return true;
        }

        #region 暂停
        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="infos"></param>
        public void Stop(IEnumerable<MotherOrderModel> infos)
        {

            // Count() enumerates the selection once here. A null or empty selection stops with a
            // prompt, and nothing reaches the confirmation dialog.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择记录再操作!");
                return;
            }
           // Pre-check on the grid rows' own string fields. If any selected row is on hengtouPB01
           // with target type TWAP, VWAP, TWAP3 or VWAP3, the whole pause is refused, not just
           // that row.
           var heng = infos.Where(p => p.strategy_exec_broker == "hengtouPB01" && (p.target_strategy_type == "TWAP" || p.target_strategy_type == "VWAP" || p.target_strategy_type == "TWAP3" || p.target_strategy_type == "VWAP3"));
            if (heng != null && heng.Count() != 0)
            {
              Alert("恒投PB的部分算法不能进行暂停操作!");
              return;
            }


            // operateList gathers the StrategyInfo wrappers to pause. hasHntTwap records whether
            // any row was dropped for the quanshang01, quanshang02, ldsmart01 or ldsmart02 flows,
            // so a notice can be shown afterwards.
            var operateList = new List<StrategyInfo>();
            bool hasHntTwap = false;
            foreach (var item in infos)
            {
                // The strategy is fetched from the StrategyDC data center by strategy_id, so
                // status, broker and operator checks use the data-center record rather than the
                // grid row's copies.
                var t = StrategyDC.Ins.FastFindFirst(item.strategy_id);

                if (t == null) continue;
                // Only running strategies can be paused; any other status is skipped before
                // permission is checked.
                if (t.StrategyStatus != TradeStrategyStatus.STATUS_RUN) continue;
                if (!CanOperate(t)) continue;
                //恒投PB策略暂停或恢复处理
                if (t.StrategyExecBroker == AccountFlowType.hengtouPB01 && (t.TargetStrategyType == TradeStrategyTypes.TYPE_TWAP || t.TargetStrategyType == TradeStrategyTypes.TYPE_VWAP || t.TargetStrategyType == TradeStrategyTypes.TYPE_TWAP3 || t.TargetStrategyType == TradeStrategyTypes.TYPE_VWAP3))

                {
                    // Rows on hengtouPB01 with a TWAP or VWAP family type are dropped silently.
                    // This is the same rule as the pre-check, tested on the data-center record's
                    // typed fields instead of the grid strings.
                    continue;
                }
                //券商PB策略暂停或恢复处理
                if (t.StrategyExecBroker == AccountFlowType.quanshang01 || t.StrategyExecBroker == AccountFlowType.quanshang02 || t.StrategyExecBroker == AccountFlowType.ldsmart01 || t.StrategyExecBroker == AccountFlowType.ldsmart02)
                {
                    // These flows are filtered per row instead of refusing the whole batch. The
                    // flag only drives the notice shown after the loop.
                    hasHntTwap = true;
                    continue;
                }
                
                // StrategyInfo wraps the data with an OrderMsg reading "pause sending…", which is
                // what the confirmation and feedback grids receive.
                var strategy = new StrategyInfo(t);
                strategy.OrderMsg = "暂停发送中...";
                operateList.Add(strategy);
            }
            // The filtered-rows notice appears only when something is left to pause. If every row
            // was filtered out, the user gets DoStrategyOperate's empty-list alert instead.
            if (operateList != null && operateList.Count != 0)
            {
                if (hasHntTwap)
                {
                    Alert("星海智能算法不支持暂停操作，已过滤相应记录");
                }
            }
            // Hands the list to the shared confirm-and-feedback flow, which also handles an empty
            // list.
            DoStrategyOperate(operateList, StrategyOperType.STOP);

        }
        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="infos"></param>
        public void Stop(IEnumerable<StrategySumInfo> infos)
        {

            // Summary overload. Each selected row stands for a whole batch, so one selected line
            // can expand into many strategies.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择记录再操作!");
                return;
            }
            // The same all-or-nothing hengtouPB01 pre-check, applied to the summary rows' string
            // fields.
            var heng = infos.Where(p => p.strategy_exec_broker == "hengtouPB01" && (p.target_strategy_type == "TWAP" || p.target_strategy_type == "VWAP" || p.target_strategy_type == "TWAP3" || p.target_strategy_type == "VWAP3"));
            if (heng != null && heng.Count() != 0)
            {
                Alert("恒投PB的部分算法不能进行暂停操作!");
                return;
            }
            
            var operateList = new List<StrategyInfo>();
            bool hasHntTwap = false;
            foreach (var strategy in infos)
            {
                // This loop matches batch members on StrategyBatchNo, like the other summary
                // overloads.
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    // Permission is checked first here, and the broker filters come before the
                    // status test. As a result, hasHntTwap is set for a matching flow in the batch
                    // even when that strategy is not running, unlike the detail overload, which
                    // checks status first.
                    if (!CanOperate(item)) continue;
                    //恒投PB策略暂停或恢复处理
                    if (item.StrategyExecBroker == AccountFlowType.hengtouPB01 && (item.TargetStrategyType == TradeStrategyTypes.TYPE_TWAP || item.TargetStrategyType == TradeStrategyTypes.TYPE_VWAP || item.TargetStrategyType == TradeStrategyTypes.TYPE_TWAP3 || item.TargetStrategyType == TradeStrategyTypes.TYPE_VWAP3))
                    {
                        continue;
                    }

                    //券商PB策略暂停或恢复处理
                    if (item.StrategyExecBroker == AccountFlowType.quanshang01 || item.StrategyExecBroker == AccountFlowType.quanshang02 || item.StrategyExecBroker == AccountFlowType.ldsmart01 || item.StrategyExecBroker == AccountFlowType.ldsmart02)
                    {
                        hasHntTwap = true;
                        continue;
                    }
                    // Of the rows that pass the broker filters, only running ones are queued for
                    // pause.
                    if (item.StrategyStatus == TradeStrategyStatus.STATUS_RUN)
                    {
                        var t = new StrategyInfo(item);
                        t.OrderMsg = "暂停发送中...";
                        operateList.Add(t);
                    }
                }
            }
            // The notice about filtered flows appears only when at least one row remains to pause.
            if (operateList != null && operateList.Count != 0)
            {
                if (hasHntTwap)
                {
                    Alert("星海智能算法不支持暂停操作，已过滤相应记录");
                }
            }
            DoStrategyOperate(operateList, StrategyOperType.STOP);

        }
        #endregion

        #region 重启
        /// <summary>
        /// 重启
        /// </summary>
        /// <param name="infos"></param>
        public void Start(IEnumerable<MotherOrderModel> infos)
        {

            // Restart mirrors pause but accepts only paused strategies. There is no per-row broker
            // filtering beyond the all-or-nothing hengtouPB01 pre-check.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            // Any hengtouPB01 TWAP/VWAP family row in the selection refuses the whole restart with
            // an alert.
            var heng = infos.Where(p => p.strategy_exec_broker == "hengtouPB01" && (p.target_strategy_type == "TWAP" || p.target_strategy_type == "VWAP" || p.target_strategy_type == "TWAP3" || p.target_strategy_type == "VWAP3"));
            if (heng != null && heng.Count() != 0)
            {
                Alert("恒投PB的部分算法不能进行重启操作!");
                return;
            }
            var operateList = new List<StrategyInfo>();
            foreach (var item1 in infos)
            {
                // Looks up the live record by strategy_id; an id missing from StrategyDC is
                // skipped.
                var item = StrategyDC.Ins.FastFindFirst(item1.strategy_id);
                if (item == null) continue;
                // Only paused strategies can be restarted; running, stopped or finished rows are
                // passed over without an alert.
                if (item.StrategyStatus != TradeStrategyStatus.STATUS_PAUSE) continue;
                if (!CanOperate(item)) continue;
                var info = new StrategyInfo(item);
                info.OrderMsg = "重启发送中...";
                operateList.Add(info);
            }
            // The shared flow titles its dialogs with the restart label from
            // GetStrategyOperateName.
            DoStrategyOperate(operateList, StrategyOperType.RESTART);
        }
        /// <summary>
        /// 重启
        /// </summary>
        /// <param name="infos"></param>
        public void Start(IEnumerable<StrategySumInfo> infos)
        {

            // Summary overload of restart; every strategy in each selected batch is considered.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            var heng = infos.Where(p => p.strategy_exec_broker == "hengtouPB01" && (p.target_strategy_type == "TWAP" || p.target_strategy_type == "VWAP" || p.target_strategy_type == "TWAP3" || p.target_strategy_type == "VWAP3"));
            if (heng != null && heng.Count() != 0)
            {
                Alert("恒投PB的部分算法不能进行重启操作!");
                return;
            }
            var operateList = new List<StrategyInfo>();
            foreach (var strategy in infos)
            {
                // Expands the batch from the full StrategyDC data set on each pass, so the whole
                // set is scanned once per selected summary row.
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    if (!CanOperate(item)) continue;
                    // Permission has already been checked above; only paused members of the batch
                    // are queued.
                    if (item.StrategyStatus == TradeStrategyStatus.STATUS_PAUSE)
                    {
                        var t = new StrategyInfo(item);
                        t.OrderMsg = "重启发送中...";
                        operateList.Add(t);
                    }
                }
            }
            DoStrategyOperate(operateList, StrategyOperType.RESTART);
        }
        #endregion
        #region 撤销

        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="infos"></param>
        public void Cancel(IEnumerable<MotherOrderModel> infos)
        {
            // Cancel has no hengtouPB01 pre-check and no broker filter; the status whitelist and
            // permission are the only gates.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择记录再操作!");
                return;
            }

            var operateList = new List<StrategyInfo>();
            foreach (var item1 in infos)
            {
                // This overload looks up the record by the grid row's StrategyId property.
                var item = StrategyDC.Ins.FastFindFirst(item1.StrategyId);
                if (item == null) continue;
                // Cancellable states are stopped, approving, running and paused. Any other status
                // is skipped before CanOperate is consulted.
                if (item.StrategyStatus == TradeStrategyStatus.STATUS_STOP
                || item.StrategyStatus == TradeStrategyStatus.STATUS_APPROVING
                || item.StrategyStatus == TradeStrategyStatus.STATUS_RUN
                || item.StrategyStatus == TradeStrategyStatus.STATUS_PAUSE)
                {

                    if (!CanOperate(item)) continue;

                    var info = new StrategyInfo(item);
                    info.OrderMsg = "撤销发送中...";
                    operateList.Add(info);
                }
            }
            // Sends the list through the shared flow with CANCEL.
            DoStrategyOperate(operateList, StrategyOperType.CANCEL);
        }
        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="infos"></param>
        public void Cancel(IEnumerable<StrategySumInfo> infos)
        {
            // Summary overload of cancel; one selection can cancel every eligible member of
            // several batches.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择记录再操作!");
                return;
            }

            var operateList = new List<StrategyInfo>();
            foreach (var strategy in infos)
            {
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    // Permission is tested before status here; both only skip, so the same rows
                    // end up queued either way.
                    if (!CanOperate(item)) continue;

                    // Same four cancellable states as the detail overload.
                    if (item.StrategyStatus == TradeStrategyStatus.STATUS_STOP
                    || item.StrategyStatus == TradeStrategyStatus.STATUS_APPROVING
                    || item.StrategyStatus == TradeStrategyStatus.STATUS_RUN
                    || item.StrategyStatus == TradeStrategyStatus.STATUS_PAUSE)
                    {
                        var t = new StrategyInfo(item);
                        t.OrderMsg = "撤销发送中...";
                        operateList.Add(t);
                    }
                }
            }

            DoStrategyOperate(operateList, StrategyOperType.CANCEL);
        }
        #endregion
        #region 撤补
        /// <summary>
        /// 撤补
        /// </summary>
        /// <param name="infos"></param>
        public void CancelAndSupplement(IEnumerable<MotherOrderModel> infos, int ishk = 0)
        {
            // Cancel-and-resupply builds editable ModifyStrategyModel rows (constructor flag true)
            // instead of StrategyInfo. The user edits them in StrategyModifyViewModel, and the
            // confirmed rows go to the feedback view with CANCELANDSUPPLEMENT. ishk is forwarded
            // unchanged to the modify view model.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<ModifyStrategyModel>();
            foreach (var detail in infos)
            {
                // The logged count is the literal 1, because each detail row is a single strategy.
                LogHelper.Logger.Debug("策略撤补，批号：" + detail.StrategyBatchNo + "，条数："+1);
                var item = StrategyDC.Ins.FastFindFirst(detail.StrategyId);

                if (item == null) continue;
                // Eligible states are stopped, approving, running and paused, matching plain
                // cancel.
                if (item.StrategyStatus == TradeStrategyStatus.STATUS_STOP
                     || item.StrategyStatus == TradeStrategyStatus.STATUS_APPROVING
                     || item.StrategyStatus == TradeStrategyStatus.STATUS_RUN
                     || item.StrategyStatus == TradeStrategyStatus.STATUS_PAUSE)
                {

                    LogHelper.Logger.Debug("策略撤补，序号：" + item.RowId + "，状态：" + item.StrategyStatus + "OperatorNo:" + item.OperatorNo);

                    if (!CanOperate(item)) continue;

                    LogHelper.Logger.Debug("策略撤补条件，序号：" + item.RowId + "，状态：" + item.StrategyStatus + "id:" + item.CommId + "OperatorNo:" + item.OperatorNo);

                    // The second constructor argument is true here. Plain resupply and reversal
                    // pass false.
                    var operate = new ModifyStrategyModel(item,true);
                    // A CommId above zero links the strategy to a command. If that command's
                    // CommandDC.Secu entry has a LimitPrice above 0.0001, the price type is
                    // locked: IsPriceTypeEnable is turned off, price_type becomes
                    // OrderPriceLimited, and PriceType is the PriceTypes entry with Qty_type 2. A
                    // price of 0 or 0.00005 leaves the type editable.
                    if (item.CommId > 0)
                    {
                        var url = CommandDC.Secu.FastFindFirst(item.CommId);
                       
                        if (url != null && url.LimitPrice > 0.0001)
                        {
                            operate.IsPriceTypeEnable = false;
                            operate.price_type = OrderPriceType.OrderPriceLimited;
                            // FirstOrDefault leaves PriceType null if no entry has Qty_type 2.
                            operate.PriceType = operate.PriceTypes.FirstOrDefault(p => p.Qty_type == 2);

                        }

                    }
                    // The broker name is read from the grid row, not the data-center record, and
                    // Contains matches any broker string that embeds huachuang01 or citic. Those
                    // flows get the Qty_type 2 time-type entry preset, BANDE shown and the time
                    // type locked.
                    if (detail.strategy_exec_broker.Contains(AccountFlowType.huachuang01) || detail.strategy_exec_broker.Contains(AccountFlowType.citic))
                    {
                        operate.TimeTypeInfo = operate.TimeTypeInfos.FirstOrDefault(p => p.Qty_type == 2);
                        operate.IsShowBANDE = true;
                        operate.IsTimeTypeEnable = false;
                    }
                    else if (detail.strategy_exec_broker == AccountFlowType.ldpassive01)
                    {
                        // ldpassive01 requires an exact match. Its time type stays editable, while
                        // change rate and price type are locked, overriding any price lock set
                        // above.
                        operate.IsTimeTypeEnable = true;
                        operate.IsEnableChangeRate = false;
                        operate.IsPriceTypeEnable = false;
                    }
                    else
                    {
                        // Every other flow simply has the time type made editable.
                        operate.IsTimeTypeEnable = true;
                    }
                    operate.OrderMsg = "撤补发送中...";
                    // The account text is copied from the selected grid row, so every model built
                    // from one detail row carries that row's account text.
                    operate.Acco_concat_info = detail.Acco_concat_info;
                    operateList.Add(operate);
                }
                LogHelper.Logger.Debug("策略撤补生成，批号：" + detail.StrategyBatchNo + "，条数：" + 1);
            }
            // The alert is raised through Dispatcher.Invoke with a method label, and nothing is
            // shown for confirmation.
            if (operateList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可撤补的策略明细！请检查是否有操作权限或符合操作要求的记录"); }, "CancelAndSupplement", 354);
                return;
            }
            // AutoTrade strategies must be cancel-and-resupplied on their own. With 2 AutoTrade
            // rows among 5 the operation is refused; 5 of 5 or 0 of 5 passes. Rows with a null
            // StrategyType count as non-AutoTrade.
            var autotrade = (operateList.Where(p => p.StrategyType != null && p.StrategyType.Name_type == "AutoTrade"));
            if (autotrade.Count() != 0 && operateList.Count() != autotrade.Count())
            {
                Dispatcher.Invoke(() => { Alert("自动交易策略请不要与其他策略一起撤补。"); }, "CancelAndSupplement", 363);
                return;
            }
            // The modify view model is built with the ishk flag and true, and filled with the
            // prepared rows. Only a dialog result of exactly true continues; closing or cancelling
            // (false or null) ends the operation.
            var view = new StrategyModifyViewModel(ishk, true);
            view.Header = "策略撤补二次确认框";
            view.ShowOrderInfoRsps(operateList, false,false, true);
        
                if (ShowDialog<StrategyModifyView>(view, null) != true)
                {
                    return;
                }


                // The full list and the selected items are logged separately, so their counts and
                // ids can be compared after the fact.
                LogHelper.Logger.Debug("策略撤补确认完整,数量：" + view.Infos.Count + "，序号：" + string.Join(",", view.Infos.Select(o => o.StrategyId)));
            LogHelper.Logger.Debug("策略撤补确认完整,数量：" + view.SelectedItems.Count + "，序号：" + string.Join(",", view.SelectedItems.Select(o => o.StrategyId)));

            var strategyInfos = new List<StrategyInfo>();
            // GetNewOrderInfo yields the rows to send after the user's edits; each is converted
            // back into a StrategyInfo for the feedback view.
            foreach (var operate in view.GetNewOrderInfo())
            {
                LogHelper.Logger.Debug("策略撤补确认，序号：" + operate.StrategyId + "，状态：" + operate.strategy_status);
                var item = new StrategyInfo(operate);

                strategyInfos.Add(item);
            }

            // The feedback dialog receives the converted rows with CANCELANDSUPPLEMENT and a
            // cancel-and-resupply header.
            var hintViewModel = new LDStrategyOptHintViewModel();
            hintViewModel.HeadText = "策略撤补反馈";
            hintViewModel.ShowOrderInfoRsps(strategyInfos, StrategyOperType.CANCELANDSUPPLEMENT);
            ShowDialog<StrategyOptHintView>(hintViewModel, null);

        }
        /// <summary>
        /// 撤补
        /// </summary>
        /// <param name="infos"></param>
        public void CancelAndSupplement(IEnumerable<StrategySumInfo> infos, int ishk = 0)
        {
            // Summary overload of cancel-and-resupply; the per-row preparation follows the detail
            // overload except where noted below.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<ModifyStrategyModel>();
            foreach (var strategy in infos)
            {
                // sub is a lazy LINQ query, so the Count() in the log and the foreach each scan
                // StrategyDC again.
                var sub = StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo);
                LogHelper.Logger.Debug("策略撤补，批号：" + strategy.StrategyBatchNo+ "，条数："+sub.Count());
                foreach (var item in sub)
                {

                    LogHelper.Logger.Debug("策略撤补，序号：" + item.RowId + "，状态：" + item.StrategyStatus + "OperatorNo:" + item.OperatorNo);

                    // Permission is checked before the status whitelist in this overload. Both
                    // only skip, so the queued set is unaffected.
                    if (!CanOperate(item)) continue;

                    LogHelper.Logger.Debug("策略撤补条件，序号：" + item.RowId + "，状态：" + item.StrategyStatus + "id:" + item.CommId + "OperatorNo:" + item.OperatorNo);

                    // Same four eligible states as the detail overload, listed in a different
                    // order.
                    if (item.StrategyStatus == TradeStrategyStatus.STATUS_STOP
                        || item.StrategyStatus == TradeStrategyStatus.STATUS_RUN
                        || item.StrategyStatus == TradeStrategyStatus.STATUS_APPROVING
                        || item.StrategyStatus == TradeStrategyStatus.STATUS_PAUSE)
                    {
                        LogHelper.Logger.Debug("策略撤补，序号：" + item.RowId + "，状态：" + item.StrategyStatus + "OperatorNo:" + item.OperatorNo);

                        // true is passed as in the detail overload, giving the same editable
                        // cancel-and-resupply model.
                        var operate = new ModifyStrategyModel(item, true);
                        if (item.CommId > 0)
                        {
                            var url = CommandDC.Secu.FastFindFirst(item.CommId);
                            if (url != null && url.LimitPrice > 0.0001)
                            {
                                operate.IsPriceTypeEnable = false;
                                operate.price_type = OrderPriceType.OrderPriceLimited;
                                operate.PriceType = operate.PriceTypes.FirstOrDefault(p => p.Qty_type == 2);
                                // After the limited-price lock, hengtouPB01 rows whose target type
                                // is AutoTrade switch to price type 10 and the PriceTypes entry
                                // with Qty_type 10. This test reads the model's own broker and
                                // type fields.
                                if (operate.strategy_exec_broker == AccountFlowType.hengtouPB01 && operate.target_strategy_type == "AutoTrade")
                                {
                                    operate.price_type = 10;
                                    operate.PriceType = operate.PriceTypes.FirstOrDefault(p => p.Qty_type == 10);
                                }


                            }
                          
                        }
                        // This overload has no ldpassive01 branch, so such batches take the plain
                        // else path, with the time type editable and price type left as set above.
                        if (strategy.strategy_exec_broker.Contains(AccountFlowType.huachuang01) || strategy.strategy_exec_broker.Contains(AccountFlowType.citic))
                        {
                            operate.TimeTypeInfo = operate.TimeTypeInfos.FirstOrDefault(p => p.Qty_type == 2);
                            operate.IsShowBANDE = true;
                            operate.IsTimeTypeEnable = false;
                        }
                        else
                        {
                            operate.IsTimeTypeEnable = true;
                        }
                        operate.OrderMsg = "撤补发送中...";
                        // The account text comes from the summary row, so all members of a batch
                        // share it.
                        operate.Acco_concat_info = strategy.Acco_concat_info;
                        operateList.Add(operate);
                    }
                }
                // operateList accumulates across batches, so this logs the running total so far,
                // not the count for this batch alone.
                LogHelper.Logger.Debug("策略撤补生成，批号：" + strategy.StrategyBatchNo+ "，条数："+operateList.Count());
            }
            // Same empty-result alert path as the detail overload.
            if (operateList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可撤补的策略明细！请检查是否有操作权限或符合操作要求的记录"); }, "CancelAndSupplement", 457);
                return;
            }
            // Same AutoTrade-only rule: a mix of AutoTrade and other strategies is refused as a
            // whole.
            var autotrade = (operateList.Where(p =>p.StrategyType!=null&&p.StrategyType.Name_type == "AutoTrade"));
            if (autotrade.Count() != 0 && operateList.Count() != autotrade.Count())
            {
                Dispatcher.Invoke(() => { Alert("自动交易策略请不要与其他策略一起撤补。"); }, "CancelAndSupplement", 466);
                return;
            }
            var view = new StrategyModifyViewModel(ishk, true);
            view.Header = "策略撤补二次确认框";
            view.ShowOrderInfoRsps(operateList, false,false, true);
      
            // Anything but a true dialog result ends the operation with nothing handed to
            // feedback.
            if (ShowDialog<StrategyModifyView>(view, null) != true)
            {
                return;
            }

            LogHelper.Logger.Debug("策略撤补确认完整,数量：" + view.Infos.Count + "，序号：" + string.Join(",", view.Infos.Select(o => o.StrategyId)));
            LogHelper.Logger.Debug("策略撤补确认完整,数量：" + view.SelectedItems.Count + "，序号：" + string.Join(",", view.SelectedItems.Select(o => o.StrategyId)));


            var strategyInfos = new List<StrategyInfo>();
            // Confirmed rows are rebuilt as StrategyInfo objects for the CANCELANDSUPPLEMENT
            // feedback view.
            foreach (var operate in view.GetNewOrderInfo())
            {
                LogHelper.Logger.Debug("策略撤补确认，序号：" + operate.StrategyId + "，状态：" + operate.strategy_status);
                var item = new StrategyInfo(operate);

                strategyInfos.Add(item);
            }

            var hintViewModel = new LDStrategyOptHintViewModel();
            hintViewModel.HeadText = "策略撤补反馈";
            hintViewModel.ShowOrderInfoRsps(strategyInfos, StrategyOperType.CANCELANDSUPPLEMENT);
            ShowDialog<StrategyOptHintView>(hintViewModel, null);
        }
        #endregion
        #region 补单
        /// <summary>
        /// 补单
        /// </summary>
        /// <param name="infos"></param>
        public void Supplement(IEnumerable<MotherOrderModel> infos)
        {
            // Resupply targets strategies left with unfilled quantity: partly succeeded, partly
            // succeeded with withdrawal, cancelled, or withdrawn.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<ModifyStrategyModel>();
            foreach (var detail in infos)
            {
                // Looked up by strategy_id; a row missing from StrategyDC is skipped.
                var item = StrategyDC.Ins.FastFindFirst(detail.strategy_id);
                if (item == null) continue;

                if (item.StrategyStatus == TradeStrategyStatus.STATUS_PARTSUC
               || item.StrategyStatus == TradeStrategyStatus.STATUS_PARTSUCWD
                || item.StrategyStatus == TradeStrategyStatus.STATUS_CANCELED
                || item.StrategyStatus == TradeStrategyStatus.STATUS_WITHDRAWED)
                {
                    if (!CanOperate(item)) continue;

                    // The flag false builds a plain resupply model rather than the
                    // cancel-and-resupply variant.
                    var operate = new ModifyStrategyModel(item, false);
                    // The quantity to resupply is what was withdrawn plus what failed. For
                    // example, 300 withdrawn and 200 failed gives a StrategyQty of 500.
                    operate.StrategyQty = item.StrategyWtdrawQty + item.StrategyFaildQty;
                    operate.OrderMsg = "补单发送中...";
                    operateList.Add(operate);
                    operate.Acco_concat_info = detail.Acco_concat_info;
                }
            }
            // SendSupplement reports an empty list itself, so nothing is checked here.
            SendSupplement(operateList);
        }
        /// <summary>
        /// 补单
        /// </summary>
        /// <param name="infos"></param>
        public void Supplement(IEnumerable<StrategySumInfo> infos, int ishk = 0)
        {
            // Summary overload of resupply. Within each batch only one strategy per account,
            // exchange group and security is considered.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<ModifyStrategyModel>();
            foreach (var strategy in infos)
            {
                // The batch query runs twice, once for the logged count and once for grouping.
                var subs = StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo);
                LogHelper.Logger.Debug("策略补单确认，原始数据条数：" + subs.Count() + " " + strategy.StrategyBatchNo);
                // Groups by asset account, exchange group and security code, using the
                // null-conditional operators so a missing Code or CodeInfo gives a null code key
                // instead of throwing.
                var res = subs.GroupBy(x => new { a = x.AssetAccoNo, b = x.ExchGroupNo, c = x.Code?.CodeInfo?.CodeNo }).ToList();
                var passed = new List<StrategyData>();
                foreach (var g in res)
                {
                   // Keeps the member with the highest RowId in each group. For example, rows 3
                   // and 7 for the same account and security keep only row 7, so repeated entries
                   // are not resupplied twice.
                   var item = g.OrderBy(x => x.RowId).Last();
                    passed.Add(item);
                }
                LogHelper.Logger.Debug("策略补单确认，Group后数据条数：" + passed.Count() + " " + strategy.StrategyBatchNo);

                foreach (var item in passed)
                {
                    LogHelper.Logger.Debug("策略补单确认，策略序号：" + item.RowId);
                    // Permission is checked on the surviving group representative only. If that
                    // row is refused, the group contributes nothing, even if an earlier row was
                    // permitted.
                    if (!CanOperate(item)) continue;

                    LogHelper.Logger.Debug("策略补单确认，策略序号：" + item.RowId + "，策略状态：" + item.StrategyStatus);

                    // The representative must also be in one of the four resupply states;
                    // otherwise the group is dropped.
                    if (item.StrategyStatus == TradeStrategyStatus.STATUS_PARTSUC
                  || item.StrategyStatus == TradeStrategyStatus.STATUS_PARTSUCWD
                   || item.StrategyStatus == TradeStrategyStatus.STATUS_CANCELED
                   || item.StrategyStatus == TradeStrategyStatus.STATUS_WITHDRAWED)
                    {
                        var operate = new ModifyStrategyModel(item, false);
                        // Same quantity rule as the detail overload: withdrawn plus failed
                        // quantity.
                        operate.StrategyQty = item.StrategyWtdrawQty + item.StrategyFaildQty;
                        operate.OrderMsg = "补单发送中...";
                        operateList.Add(operate);
                        operate.Acco_concat_info = strategy.Acco_concat_info;
                    }
                }
                // operateList spans all batches, so this logs a running total.
                LogHelper.Logger.Debug("策略补单确认，确认数据条数：" + operateList.Count() + " " + strategy.StrategyBatchNo);
            }

            SendSupplement(operateList, ishk);
        }
        /// <summary>
        /// Second half of both resupply overloads, also callable directly with a prepared list. It
        /// expects a non-null list. An empty list alerts through Dispatcher.Invoke; otherwise the
        /// rows go to StrategyModifyViewModel with isHis forwarded. After confirmation, each row
        /// gets a recomputed amount before the SUPPLEMENT feedback dialog.
        /// </summary>
        public void SendSupplement(List<ModifyStrategyModel> sendStrategyOptInfos, int ishk = 0, bool isHis = false)
        {
            if (sendStrategyOptInfos.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可补单的策略明细！！请检查是否有操作权限或符合操作要求的记录"); }, "SendSupplement", 582);
                return;
            }
            // Only a true result from the modify dialog proceeds; any other result returns without
            // feedback.
            var view = new StrategyModifyViewModel(ishk, true);
            view.Header = "策略补单二次确认框";
            view.ShowOrderInfoRsps(sendStrategyOptInfos,false,isHis);
         

            if (ShowDialog<StrategyModifyView>(view, null) != true)
            {
                return;
            }

            var infos = new List<StrategyInfo>();
            foreach (var operate in view.GetNewOrderInfo())
            {
                var item = new StrategyInfo(operate);
                // Rows with the BMK price type carry a zero amount. Otherwise the amount is price
                // times quantity, so 10.50 × 500 gives 5250.
                if (item.PriceType == OrderPriceType.OrderPriceBMK)
                {
                    item.StrategyAmt = 0;
                }
                else
                {
                    item.StrategyAmt = item.StrategyPrice * item.StrategyQty;
                }

                infos.Add(item);
            }

            var hintViewModel = new LDStrategyOptHintViewModel();
            hintViewModel.HeadText = "策略补单反馈";
            hintViewModel.ShowOrderInfoRsps(infos, StrategyOperType.SUPPLEMENT);
            ShowDialog<StrategyOptHintView>(hintViewModel, null);
        }


        #endregion
        #region 策略反向
        /// <summary>
        /// 策略反向
        /// </summary>
        /// <param name="infos"></param>
        public void OppositeSumStrategy(IEnumerable<StrategySumInfo> infos, int ishk = 0)
        {
            // Reversal works only on summary rows and applies no status filter, so every permitted
            // strategy in each selected batch is offered.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<ModifyStrategyModel>();
            foreach (var strategy in infos)
            {
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    if (!CanOperate(item)) continue;

                    // A plain model (false) is built for each permitted member, with the same
                    // limited-price lock as cancel-and-resupply.
                    var operate = new ModifyStrategyModel(item, false);
                    if (item.CommId > 0)
                    {
                        var url = CommandDC.Secu.FastFindFirst(item.CommId);
                        if (url != null && url.LimitPrice > 0.0001)
                        {
                            operate.IsPriceTypeEnable = false;
                            operate.price_type = OrderPriceType.OrderPriceLimited;
                            operate.PriceType = operate.PriceTypes.FirstOrDefault(p => p.Qty_type == 2);
                        }
                    }
                    // Only huachuang01 gets the locked time type and BANDE here; citic flows take
                    // the editable path.
                    if (strategy.strategy_exec_broker.Contains(AccountFlowType.huachuang01))
                    {
                        operate.TimeTypeInfo = operate.TimeTypeInfos.FirstOrDefault(p => p.Qty_type == 2);
                        operate.IsShowBANDE = true;
                        operate.IsTimeTypeEnable = false;
                    }
                    else
                    {
                        operate.IsTimeTypeEnable = true;
                    }
                    operate.OrderMsg = "策略反向发送中...";
                    operate.Acco_concat_info = strategy.Acco_concat_info;
                    operateList.Add(operate);
                }
            }

            if (operateList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可反向的策略明细！请检查是否有操作权限或符合操作要求的记录"); }, "OppositeSumStrategy", 666);
                return;
            }

            // StrategyOppositeViewModel is built with ishk only. The fill-reversal variant passes
            // a second argument true.
            var view = new StrategyOppositeViewModel(ishk);
            view.Header = "策略反向二次确认框";
            view.ShowOrderInfoRsps(operateList);
            // GetNewOrderInfo is checked before the dialog opens. If the view model yields no
            // reversible rows, the user is told and no dialog appears.
            if (view.GetNewOrderInfo().Count() == 0)
            {
                Alert("可执行订单反向的订单数量为0！");
                return;
            }
           
            // The dialog must return true to continue; otherwise nothing is sent.
            if (ShowDialog<StrategyOppositeView>(view, null) != true)
            {
                return;
            }


            var strategyInfos = new List<StrategyInfo>();
            foreach (var operate in view.GetNewOrderInfo())
            {
                var item = new StrategyInfo(operate);


                // BMK-priced rows again get a zero amount.
                if (item.PriceType == OrderPriceType.OrderPriceBMK)
                {
                    item.StrategyAmt =0;
                }
                else
                {
                    // The amount is computed from NewOrderVolume, the same quantity assigned to
                    // StrategyQty on the next line.
                    item.StrategyAmt = item.StrategyPrice * operate.NewOrderVolume;
                }
                // The reversed quantity replaces the strategy's original quantity in the outgoing
                // StrategyInfo.
                item.StrategyQty = operate.NewOrderVolume;
                strategyInfos.Add(item);
            }
            // A second empty check after the dialog: if nothing came back, a different alert is
            // shown and no feedback dialog opens.
            if (strategyInfos.Count()==0)
            {
                Alert("可执行的策略反向数量为0！");
                return;
            }
            var hintViewModel = new LDStrategyOptHintViewModel();
            hintViewModel.HeadText = "策略反向反馈";
            hintViewModel.ShowOrderInfoRsps(strategyInfos, StrategyOperType.OPPOSITE);
            ShowDialog<StrategyOptHintView>(hintViewModel, null);

        }
        #endregion
        #region 策略成交反向
        /// <summary>
        /// 策略成交反向
        /// </summary>
        /// <param name="infos"></param>
        public void OppositeSumStrike(IEnumerable<StrategySumInfo> infos, int ishk = 0)
        {
            // Fill reversal follows reversal but skips strategies with zero ExecutionQty, so only
            // strategies with fills are offered.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<ModifyStrategyModel>();
            foreach (var strategy in infos)
            {
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    if (!CanOperate(item)) continue;
                    // A strategy with nothing executed has no fill to reverse and is skipped
                    // before any model is built.
                    if (item.ExecutionQty == 0) continue;

                    var operate = new ModifyStrategyModel(item, false);
                    if (item.CommId > 0)
                    {
                        var url = CommandDC.Secu.FastFindFirst(item.CommId);
                        if (url != null && url.LimitPrice > 0.0001)
                        {
                            operate.IsPriceTypeEnable = false;
                            operate.price_type = OrderPriceType.OrderPriceLimited;
                            operate.PriceType = operate.PriceTypes.FirstOrDefault(p => p.Qty_type == 2);
                        }
                    }
                    if (strategy.strategy_exec_broker.Contains(AccountFlowType.huachuang01))
                    {
                        operate.TimeTypeInfo = operate.TimeTypeInfos.FirstOrDefault(p => p.Qty_type == 2);
                        operate.IsShowBANDE = true;
                        operate.IsTimeTypeEnable = false;
                    }
                    else
                    {
                        operate.IsTimeTypeEnable = true;
                    }
                    operate.OrderMsg = "策略成交反向发送中...";
                    operate.Acco_concat_info = strategy.Acco_concat_info;
                    operateList.Add(operate);
                }
            }

            if (operateList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可成交反向的策略明细！请检查是否有操作权限或符合操作要求的记录"); }, "OppositeSumStrike", 764);
                return;
            }

            // The second argument true sets up the opposite view model for fill reversal.
            var view = new StrategyOppositeViewModel(ishk,true);
            view.Header = "策略成交反向二次确认框";
            view.ShowOrderInfoRsps(operateList);
            // As in reversal, an empty preview stops before the dialog is shown.
            if (view.GetNewOrderInfo().Count() == 0)
            {
                Alert("可执行订单反向的订单数量为0！");
                return;
            }

            if (ShowDialog<StrategyOppositeView>(view, null) != true)
            {
                return;
            }


            var strategyInfos = new List<StrategyInfo>();
            foreach (var operate in view.GetNewOrderInfo())
            {
                var item = new StrategyInfo(operate);
                if (item.PriceType== OrderPriceType.OrderPriceBMK)
                {
                    item.StrategyAmt = 0;
                }
                else
                {
                    // Amount equals price times the reversed volume, so 8 × 300 gives 2400; BMK
                    // rows stay at 0.
                    item.StrategyAmt = item.StrategyPrice * operate.NewOrderVolume;
                }
                item.StrategyQty = operate.NewOrderVolume;
                strategyInfos.Add(item);
            }

            // A separate empty-result alert for fill reversal, shown if the dialog returned no
            // rows.
            if (strategyInfos.Count() == 0)
            {
                Alert("可执行的策略成交反向数量为0！");
                return;
            }
            var hintViewModel = new LDStrategyOptHintViewModel();
            hintViewModel.HeadText = "策略成交反向反馈";
            // Feedback is labelled STRIKEOPPOSITE so it is kept apart from plain reversal.
            hintViewModel.ShowOrderInfoRsps(strategyInfos, StrategyOperType.STRIKEOPPOSITE);
            ShowDialog<StrategyOptHintView>(hintViewModel, null);

        }
        #endregion
        #region 暂停并撤单
        /// <summary>
        /// 暂停并撤单
        /// </summary>
        /// <param name="infos"></param>
        public void StopAndCancel(IEnumerable<MotherOrderModel> infos)
        {

            // Pause-and-cancel applies the same selection rules as pause: the all-or-nothing
            // hengtouPB01 pre-check, running strategies only, and the per-row flow filter with
            // notice. The result is sent as STOPANDCANCEL.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            // Any hengtouPB01 TWAP/VWAP family row in the selection refuses the whole operation.
            var heng = infos.Where(p => p.strategy_exec_broker == "hengtouPB01" && (p.target_strategy_type == "TWAP" || p.target_strategy_type == "VWAP" || p.target_strategy_type == "TWAP3" || p.target_strategy_type == "VWAP3"));
            if (heng != null && heng.Count() != 0)
            {
                Alert("恒投PB的部分算法不能进行暂停并撤单操作!");
                return;
            }
            var operateList = new List<StrategyInfo>();
            bool hasHntTwap = false;
            foreach (var item1 in infos)
            {
                var item = StrategyDC.Ins.FastFindFirst(item1.strategy_id);
                if (item == null) continue;
                // Only running strategies qualify; status is checked before permission in this
                // overload.
                if (item.StrategyStatus != TradeStrategyStatus.STATUS_RUN) continue;
                if (!CanOperate(item)) continue;
                //恒投PB策略暂停并撤单处理
                if (item.StrategyExecBroker == AccountFlowType.hengtouPB01 && (item.TargetStrategyType == TradeStrategyTypes.TYPE_TWAP || item.TargetStrategyType == TradeStrategyTypes.TYPE_VWAP || item.TargetStrategyType == TradeStrategyTypes.TYPE_TWAP3 || item.TargetStrategyType == TradeStrategyTypes.TYPE_VWAP3))
                {
                    continue;
                }
                //券商PB策略暂停并撤单处理
                if (item.StrategyExecBroker == AccountFlowType.quanshang01 || item.StrategyExecBroker == AccountFlowType.quanshang02 || item.StrategyExecBroker == AccountFlowType.ldsmart01 || item.StrategyExecBroker == AccountFlowType.ldsmart02)
                {
                    // Flows filtered here set the same flag as pause, and the same notice text is
                    // reused after the loop.
                    hasHntTwap = true;
                    continue;
                }
                var strategy = new StrategyInfo(item);
                strategy.OrderMsg = "暂停并撤单发送中...";
                operateList.Add(strategy);
            }
            // The notice appears only when at least one strategy remains to send.
            if (operateList != null && operateList.Count != 0)
            {
                if (hasHntTwap)
                {
                    Alert("星海智能算法不支持暂停操作，已过滤相应记录");
                }
            }
            DoStrategyOperate(operateList, StrategyOperType.STOPANDCANCEL);

        }
        /// <summary>
        /// 暂停并撤单
        /// </summary>
        /// <param name="infos"></param>
        public void StopAndCancel(IEnumerable<StrategySumInfo> infos)
        {

            // Summary overload of pause-and-cancel.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            var heng = infos.Where(p => p.strategy_exec_broker == "hengtouPB01" && (p.target_strategy_type == "TWAP" || p.target_strategy_type == "VWAP" || p.target_strategy_type == "TWAP3" || p.target_strategy_type == "VWAP3"));
            if (heng != null && heng.Count() != 0)
            {
                Alert("恒投PB的部分算法不能进行暂停并撤单操作!");
                return;
            }
            var operateList = new List<StrategyInfo>();
            bool hasHntTwap = false;
            foreach (var strategy in infos)
            {
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    // Permission and the broker filters run before the status test, so the notice
                    // flag can be set by non-running members of the batch.
                    if (!CanOperate(item)) continue;
                    //恒投PB策略暂停并撤单处理
                    if (item.StrategyExecBroker == AccountFlowType.hengtouPB01 && ( item.TargetStrategyType == TradeStrategyTypes.TYPE_TWAP || item.TargetStrategyType == TradeStrategyTypes.TYPE_VWAP || item.TargetStrategyType == TradeStrategyTypes.TYPE_TWAP3 || item.TargetStrategyType == TradeStrategyTypes.TYPE_VWAP3))
                    {
                        continue;
                    }                  

                    //券商PB策略暂停并撤单处理
                    if (item.StrategyExecBroker == AccountFlowType.quanshang01 || item.StrategyExecBroker == AccountFlowType.quanshang02 || item.StrategyExecBroker == AccountFlowType.ldsmart01 || item.StrategyExecBroker == AccountFlowType.ldsmart02)
                    {
                        hasHntTwap = true;
                        continue;
                    }


                    // Only running batch members are queued after the filters.
                    if (item.StrategyStatus == TradeStrategyStatus.STATUS_RUN)
                    {
                        var t = new StrategyInfo(item);
                        t.OrderMsg = "暂停并撤单发送中...";
                        operateList.Add(t);
                    }
                }
            }
            if (operateList != null && operateList.Count != 0)
            {
                if (hasHntTwap)
                {
                    Alert("星海智能算法不支持暂停操作，已过滤相应记录");
                }
            }
            DoStrategyOperate(operateList, StrategyOperType.STOPANDCANCEL);
        }
        #endregion
        #region 订单补单
        /// <summary>
        /// Order-level resupply turns qualifying strategies into OrderInfo rows. Their Oper_Kind
        /// and Order_oper_way come from GetOrderOperWay for the client type. The rows then pass
        /// through the stock additional-order confirm and hint dialogs instead of the strategy
        /// dialogs.
        /// </summary>
        public void OrderSupplement(IEnumerable<StrategySumInfo> infos, ClientType clientType)
        {
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<OrderInfo>();
            foreach (var strategy in infos)
            {
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    if (!CanOperate(item)) continue;
                    // Same four resupply states as strategy resupply; permission is checked first.
                    if (item.StrategyStatus == TradeStrategyStatus.STATUS_PARTSUC
              || item.StrategyStatus == TradeStrategyStatus.STATUS_PARTSUCWD
               || item.StrategyStatus == TradeStrategyStatus.STATUS_CANCELED
               || item.StrategyStatus == TradeStrategyStatus.STATUS_WITHDRAWED)
                    {
                        var operate = new OrderInfo(item);
                        // If the client type has no mapping, the whole operation stops at the
                        // first qualifying row with an alert, and rows already collected are
                        // discarded.
                        if (GetOrderOperWay(clientType, item.StrategyOperWay) == null)
                        {
                            Alert("未识别出策略补订单的页面信息！");
                            return;
                        }
                        // GetOrderOperWay is called once more for each field; it has no side
                        // effects, so both fields get the same code.
                        operate.Oper_Kind = GetOrderOperWay(clientType, item.StrategyOperWay);
                        operate.Order_oper_way = GetOrderOperWay(clientType, item.StrategyOperWay);
                        operate.OrderMsg = "补单发送中...";
                        operateList.Add(operate);
                        operate.Acco_concat_info = strategy.Acco_concat_info;
                        LogHelper.Logger.Debug("策略补订单发送，策略序号为：" + item.RowId);
                    }
                }
            }
            if (operateList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可补订单的策略明细！！请检查是否有操作权限或符合操作要求的记录"); }, "OrderSupplement", 963);
                return;
            }
            // The confirm view model is created with false; the manual-intervention path passes
            // true.
            var view = new LDStockAdditionalConfirmViewModel(false);
            view.ShowOrderId = false;
            view.ShowOrderInfoRsps(operateList, operateList.Count());
            var dialogResult = ShowDialog<StockAdditionalConfirmView>(view, null);
            // UnInit runs as soon as the dialog closes, before the result is checked, so it runs
            // on both confirm and cancel. GetNewOrderInfo is still read from the view model
            // afterwards.
            view.UnInit();
            if (dialogResult != true)
            {
                return;
            }

            // The confirmed rows go to the hint view model, which shows the feedback dialog.
            var tempGroup = view.GetNewOrderInfo();

            var hintViewModel = new LDStockAdditionalHintViewModel();
            hintViewModel.ShowOrderInfoRsps(tempGroup);
            ShowDialog<StockAdditionalHintView>(hintViewModel, null);
        }

        public void OrderSupplement(IEnumerable<MotherOrderModel> infos, ClientType clientType)
        {
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<OrderInfo>();
            foreach (var detail in infos)
            {
                // FastFindFirst may return null; CanOperate returns false for null, so such a row
                // is skipped before its status is read.
                var item = StrategyDC.Ins.FastFindFirst(detail.StrategyId);
                if (!CanOperate(item)) continue;
                if (item.StrategyStatus == TradeStrategyStatus.STATUS_PARTSUC
          || item.StrategyStatus == TradeStrategyStatus.STATUS_PARTSUCWD
           || item.StrategyStatus == TradeStrategyStatus.STATUS_CANCELED
           || item.StrategyStatus == TradeStrategyStatus.STATUS_WITHDRAWED)
                {
                    var operate = new OrderInfo(item);
                    // An unmapped client type aborts the whole operation, as in the summary
                    // overload.
                    if (GetOrderOperWay(clientType, item.StrategyOperWay) == null)
                    {
                        Alert("未识别出策略补订单的页面信息！");
                        return;
                    }
                    operate.Oper_Kind = GetOrderOperWay(clientType, item.StrategyOperWay);
                    operate.Order_oper_way = GetOrderOperWay(clientType, item.StrategyOperWay);
                    operate.OrderMsg = "补单发送中...";
                    operateList.Add(operate);
                    operate.Acco_concat_info = detail.Acco_concat_info;
                    LogHelper.Logger.Debug("策略补订单发送，策略序号为：" + detail.StrategyId);
                }
            }
            if (operateList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可补订单的策略明细！！请检查是否有操作权限或符合操作要求的记录"); }, "OrderSupplement", 1028);
                return;
            }
            var view = new LDStockAdditionalConfirmViewModel(false);
            view.ShowOrderId = false;
            view.ShowOrderInfoRsps(operateList, operateList.Count());
            var dialogResult = ShowDialog<StockAdditionalConfirmView>(view, null);
            view.UnInit();
            if (dialogResult != true)
            {
                return;
            }

            var tempGroup = view.GetNewOrderInfo();

            var hintViewModel = new LDStockAdditionalHintViewModel();
            hintViewModel.ShowOrderInfoRsps(tempGroup);
            ShowDialog<StockAdditionalHintView>(hintViewModel, null);
        }
        /// <summary>
        /// Maps the client type to a fixed operation-way code string for order resupply. Unmapped
        /// types return null, which both callers treat as fatal. For OP, the code is derived from
        /// the strategy's own StrategyOperWay.
        /// </summary>
        private string GetOrderOperWay(ClientType clientType, string oldStrategyOperWay = null)
        {
            switch (clientType)
            {
                case ClientType.SUBA9:
                    return "4120";
                case ClientType.SUBO3:
                    return "4121";
                case ClientType.OPT:
                    return "4011";
                case ClientType.OptA421:
                    return "4013";
                case ClientType.STGT:
                    return "4081";
                case ClientType.NRM:
                    return "4071";
                case ClientType.ZGT:
                    return "4064";
                case ClientType.QDII:
                    return "4075";
                case ClientType.NRMA421:
                    return "4076";
                case ClientType.QDIIA421:
                    return "4015";
                case ClientType.InvestAdviser:
                    return "4025";
                case ClientType.SND:
                    return "4082";
                case ClientType.HK:
                    return "4016";
                case ClientType.OP:
                    // OP keeps the last two digits of the old code after the prefix "40", with no
                    // zero padding: "4021" gives 21 and "4021", but "4105" gives 5 and "405".
                    // int.Parse throws FormatException on a non-numeric code, and a null old code
                    // returns null.
                    if (oldStrategyOperWay == null)
                        return null;
                    else
                        return "40" + (int.Parse(oldStrategyOperWay) % 100).ToString();
                // Any client type not listed yields null, which stops the calling operation with
                // an alert.
                default:
                    return null;
            }
        }
        #endregion
        #region 人工干预
        /// <summary>
        /// 人工干预
        /// </summary>
        /// <param name="infos"></param>
        public void ManualOrderSupplement(IEnumerable<StrategySumInfo> infos, ClientType clientType)
        {
            // Manual intervention covers only strategies on the jn01, luoding01 or huachuang01
            // flows that are running or paused. Codes come from GetManualOrderOperWay, the confirm
            // view model is created with true, and it is shown as StockManualOrderConfirmView with
            // a title.
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<OrderInfo>();
            foreach (var strategy in infos)
            {
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    if (!CanOperate(item)) continue;
                    // Exact broker matches; any other flow is passed over without an alert.
                    if (item.StrategyExecBroker == AccountFlowType.jn01 || item.StrategyExecBroker == AccountFlowType.luoding01 || item.StrategyExecBroker == AccountFlowType.huachuang01)
                    {
                        if (item.StrategyStatus == TradeStrategyStatus.STATUS_RUN
                        || item.StrategyStatus == TradeStrategyStatus.STATUS_PAUSE)
                        {
                            var operate = new OrderInfo(item);
                            // An unmapped client type aborts the whole operation at the first
                            // qualifying row.
                            if (GetManualOrderOperWay(clientType, item.StrategyOperWay) == null)
                            {
                                Alert("未识别出人工干预订单的页面信息！");
                                return;
                            }
                            operate.Oper_Kind = GetManualOrderOperWay(clientType, item.StrategyOperWay);
                            operate.Order_oper_way = GetManualOrderOperWay(clientType, item.StrategyOperWay);
                            operate.OrderMsg = "人工干预订单发送中...";
                            operateList.Add(operate);
                            operate.Acco_concat_info = strategy.Acco_concat_info;
                            LogHelper.Logger.Debug("人工干预订单发送，策略序号为：" + item.RowId);
                        }
                    }
                }
            }
            if (operateList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可人工干预订单的策略明细！！请检查是否有操作权限或符合操作要求的记录"); }, "ManualOrderSupplement", 1140);
                return;
            }
            // The true flag and Title configure the shared confirm view model for manual
            // intervention rather than order resupply.
            var view = new LDStockAdditionalConfirmViewModel(true);
            view.Title = "人工干预";
            view.ShowOrderId = false;
            view.ShowOrderInfoRsps(operateList, operateList.Count());
            var dialogResult = ShowDialog<StockManualOrderConfirmView>(view, null);
            // As in order resupply, UnInit runs whether or not the user confirmed.
            view.UnInit();
            if (dialogResult != true)
            {
                return;
            }

            var tempGroup = view.GetNewOrderInfo();

            var hintViewModel = new LDStockAdditionalHintViewModel();
            // The hint view model gets extra arguments 0, 0, false, true, whereas order resupply
            // passes only the rows.
            hintViewModel.ShowOrderInfoRsps(tempGroup, 0, 0, false, true);
            ShowDialog<StockAdditionalHintView>(hintViewModel, null);
        }

        public void ManualOrderSupplement(IEnumerable<MotherOrderModel> infos, ClientType clientType)
        {
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<OrderInfo>();
            foreach (var detail in infos)
            {
                // A missing record yields null, which CanOperate rejects before the broker test
                // dereferences it.
                var item = StrategyDC.Ins.FastFindFirst(detail.StrategyId);
                if (!CanOperate(item)) continue;
                // Same three eligible flows and the same running-or-paused rule as the summary
                // overload.
                if (item.StrategyExecBroker == AccountFlowType.jn01 || item.StrategyExecBroker == AccountFlowType.luoding01 || item.StrategyExecBroker == AccountFlowType.huachuang01)
                {
                    if (item.StrategyStatus == TradeStrategyStatus.STATUS_RUN
                    || item.StrategyStatus == TradeStrategyStatus.STATUS_PAUSE)
                    {
                        var operate = new OrderInfo(item);
                        if (GetManualOrderOperWay(clientType, item.StrategyOperWay) == null)
                        {
                            Alert("未识别出人工干预订单的页面信息！");
                            return;
                        }
                        operate.Oper_Kind = GetManualOrderOperWay(clientType, item.StrategyOperWay);
                        operate.Order_oper_way = GetManualOrderOperWay(clientType, item.StrategyOperWay);
                        operate.OrderMsg = "人工干预订单发送中...";
                        operateList.Add(operate);
                        operate.Acco_concat_info = detail.Acco_concat_info;
                        LogHelper.Logger.Debug("人工干预订单发送，策略序号为：" + detail.StrategyId);
                    }
                }
            }
            if (operateList.Count == 0)
            {
                // The empty-result alert text here matches the one used by order resupply.
                Dispatcher.Invoke(() => { Alert("没有可补订单的策略明细！！请检查是否有操作权限或符合操作要求的记录"); }, "ManualOrderSupplement", 1208);
                return;
            }
            var view = new LDStockAdditionalConfirmViewModel(true);
            view.Title = "人工干预";
            view.ShowOrderId = false;
            view.ShowOrderInfoRsps(operateList, operateList.Count());
            var dialogResult = ShowDialog<StockManualOrderConfirmView>(view, null);
            view.UnInit();
            if (dialogResult != true)
            {
                return;
            }

            var tempGroup = view.GetNewOrderInfo();

            var hintViewModel = new LDStockAdditionalHintViewModel();
            hintViewModel.ShowOrderInfoRsps(tempGroup, 0, 0, false, true);
            ShowDialog<StockAdditionalHintView>(hintViewModel, null);
        }
        /// <summary>
        /// Parallel table to GetOrderOperWay for manual intervention, with its own code for each
        /// client type. Null for unmapped types aborts the caller.
        /// </summary>
        private string GetManualOrderOperWay(ClientType clientType, string oldStrategyOperWay = null)
        {
            switch (clientType)
            {
                case ClientType.SUBA9:
                    return "5120";
                case ClientType.SUBO3:
                    return "5121";
                case ClientType.OPT:
                    return "5011";
                case ClientType.OptA421:
                    return "5013";
                case ClientType.STGT:
                    return "5081";
                case ClientType.NRM:
                    return "5071";
                case ClientType.ZGT:
                    return "5064";
                case ClientType.QDII:
                    return "5075";
                case ClientType.NRMA421:
                    return "5076";
                case ClientType.QDIIA421:
                    return "5015";
                case ClientType.InvestAdviser:
                    return "5025";
                case ClientType.SND:
                    return "5082";
                case ClientType.HK:
                    return "5016";
                // OP keeps the last two digits after the prefix "50": "4021" gives "5021", and
                // "4105" gives "505". A non-numeric code throws from int.Parse.
                case ClientType.OP:
                    if (oldStrategyOperWay == null)
                        return null;
                    else
                        return "50" + (int.Parse(oldStrategyOperWay) % 100).ToString();
                default:
                    return null;
            }
        }
        #endregion ManualOrderSupplement

        #region 指令补录
        /// <summary>
        /// Command back-entry turns eligible strategies into OrderInfo rows carrying total,
        /// executed and withdrawn quantities, and shows OrderConvertCommandViewModel and then its
        /// hint view. A strategy already linked to a command batch is excluded.
        /// </summary>
        public void Strategy2ConvertCommand(IEnumerable<StrategySumInfo> infos)
        {
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<OrderInfo>();
            bool showStatusTips = false;
            foreach (var strategy in infos)
            {
                // Summary rows need StrategySumStatus "3", "5", "6" or "7". Others are skipped
                // with a warning and flagged, so the empty-result alert gives the status message
                // instead of the generic one.
                if(strategy.StrategySumStatus != "3"
              && strategy.StrategySumStatus != "5"
              && strategy.StrategySumStatus != "6"
              && strategy.StrategySumStatus != "7")
                {
                    showStatusTips = true;
                    LogHelper.Logger.Warn("未完成的策略无法补录，策略序号为：" + strategy.StrategyId+"，策略汇总状态为："+strategy.StrategySumStatus);
                    continue;
                }
                foreach (var item in StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo))
                {
                    if (!CanOperate(item)) continue;
                    // A row with a nonzero CommBatchNo is logged as already back-entered and
                    // skipped.
                    if(item.CommBatchNo != 0)
                    {
                        LogHelper.Logger.Warn("已经补录的策略无法补录，策略序号为：" + strategy.StrategyId);
                        continue;
                    }
                    {
                        OrderInfo operateData = new OrderInfo(item);
                        // VolumeRemain receives ExecutionQty and CancelAmount receives
                        // StrategyWtdrawQty. The explicit long casts drop any fractional part, so
                        // 1500.0 becomes 1500.
                        operateData.VolumeTotalOriginal = (long)item.StrategyQty;
                        operateData.VolumeRemain = (long)item.ExecutionQty;
                        operateData.CancelAmount = (long)item.StrategyWtdrawQty;
                        operateData.OrderMsg = "指令补录准备发送";
                        operateList.Add(operateData);
                        operateData.Acco_concat_info = strategy.Acco_concat_info;
                        LogHelper.Logger.Debug("指令补录准备发送，策略序号为：" + strategy.StrategyId);
                        
                    }
                }
            }
            if (operateList.Count == 0)
            {
                Dispatcher.Invoke(() => {
                    // If any selection failed the status test, the status alert is shown;
                    // otherwise the generic no-eligible-rows alert.
                    if (showStatusTips)
                        Alert("补录指令的策略需为终态，请检查！"); else Alert("没有可补指令的策略明细！！请检查是否有操作权限或符合操作要求的记录");
                }, "Strategy2ConvertCommand", 1320);
                return;
            }
            var view = new OrderConvertCommandViewModel();
            view.Header = "指令补录二次确认";
            view.ShowMultSelecte = true;
            // The confirmation shows multi-select and a visible column per the Visibility
            // argument; continuing requires a true dialog result.
            view.ShowOrderInfoRsps(operateList, 0, 0, Visibility.Visible, true);
            if (ShowDialog<OrderConvertCommandView>(view, null) != true)
            {
                return;
            }
            // GetSumOrderInfos supplies the confirmed, summarised records that the hint view
            // displays.
            var operaRecords = view.GetSumOrderInfos();
            var sumHintViewModel = new LDOrderConvertCommandHintViewModel();
            sumHintViewModel.ShowOrderInfoRsps(operaRecords, 0, 0);
            ShowDialog<OrderConvertCommandHintView>(sumHintViewModel, null);
        }

        public void Strategy2ConvertCommand(IEnumerable<MotherOrderModel> infos)
        {
            if (infos == null || infos.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            var operateList = new List<OrderInfo>();
            bool showStatusTips = false;
            foreach (var detail in infos)
            {
                // Detail rows are tested on strategy_status with the codes "7", "8", "9", "b" and
                // "c". The warning logs StrategySumStatus.
                if (detail.strategy_status != "7"
              && detail.strategy_status != "8"
              && detail.strategy_status != "9"
              && detail.strategy_status != "b"
              && detail.strategy_status != "c")
                {
                    showStatusTips = true;
                    LogHelper.Logger.Warn("未完成的策略无法补录，策略序号为：" + detail.StrategyId + "，策略汇总状态为：" + detail.StrategySumStatus);
                    continue;
                }
                // Looked up by strategy_id. A null result is rejected by CanOperate before
                // CommBatchNo is read.
                var item = StrategyDC.Ins.FastFindFirst(detail.strategy_id);
                if (!CanOperate(item)) continue;
                if (item.CommBatchNo != 0)
                {
                    LogHelper.Logger.Warn("已经补录的策略无法补录，策略序号为：" + detail.StrategyId);
                    continue;
                }
                {
                    // Quantities are filled from the data-center record exactly as in the summary
                    // overload.
                    OrderInfo operateData = new OrderInfo(item);
                    operateData.VolumeTotalOriginal = (long)item.StrategyQty;
                    operateData.VolumeRemain = (long)item.ExecutionQty;
                    operateData.CancelAmount = (long)item.StrategyWtdrawQty;
                    operateData.OrderMsg = "指令补录准备发送";
                    operateList.Add(operateData);
                    operateData.Acco_concat_info = detail.Acco_concat_info;
                    LogHelper.Logger.Debug("指令补录准备发送，策略序号为：" + detail.StrategyId);
                }
            }
            if (operateList.Count == 0)
            {
                // The alert choice follows the status flag, as in the summary overload.
                Dispatcher.Invoke(() => { 
                    if (showStatusTips)
                        Alert("补录指令的策略需为终态，请检查！");
                    else
                        Alert("没有可补指令的策略明细！！请检查是否有操作权限或符合操作要求的记录");
                }, "Strategy2ConvertCommand", 1389);
                return;
            }
            var view = new OrderConvertCommandViewModel();
            view.Header = "指令补录二次确认";
            view.ShowMultSelecte = true;
            view.ShowOrderInfoRsps(operateList, 0, 0, Visibility.Visible, true);
            if (ShowDialog<OrderConvertCommandView>(view, null) != true)
            {
                return;
            }
            var operaRecords = view.GetSumOrderInfos();
            var sumHintViewModel = new LDOrderConvertCommandHintViewModel();
            sumHintViewModel.ShowOrderInfoRsps(operaRecords, 0, 0);
            ShowDialog<OrderConvertCommandHintView>(sumHintViewModel, null);
        }
        #endregion

        #region 通用处理
        //所有的修正接口
        private void DoStrategyOperate(List<StrategyInfo> operateList, StrategyOperType strategyOperate)
        {
            // Shared flow for pause, restart, cancel and pause-and-cancel. An empty or null list
            // alerts with the operation's name. Otherwise LDStrategyOptConfirmViewModel shows the
            // rows, and the flow continues only on a true result with at least one selected row.
            // The selected rows (SelectedStockOrderHints), not the whole list, go to the feedback
            // view with the operation type.
            if (operateList == null || operateList.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert(string.Format("没有可{0}的策略明细！请检查是否有操作权限或符合操作要求的记录或符合操作要求的数据。", GetStrategyOperateName(strategyOperate))); }, "DoStrategyOperate", 1423);
                return;
            }
            var confirmViewModel = new LDStrategyOptConfirmViewModel(false);
            // Titles are built from the operation name, so pause gives the pause confirmation
            // header, and any unnamed operation type leaves a gap in the title.
            confirmViewModel.HeadText = string.Format("策略{0}二次确认框", GetStrategyOperateName(strategyOperate));
            confirmViewModel.ShowOrderInfoRsps(operateList);
            // A true result alone is not enough: an empty or null selection also returns quietly,
            // with no feedback dialog.
            if (ShowDialog<StrategyOptConfirmView>(confirmViewModel, null) != true || confirmViewModel.SelectedStockOrderHints == null || confirmViewModel.SelectedStockOrderHints.Count == 0) return;
            var hintViewModel = new LDStrategyOptHintViewModel();
            hintViewModel.HeadText = string.Format("策略{0}反馈", GetStrategyOperateName(strategyOperate));
            hintViewModel.ShowOrderInfoRsps(confirmViewModel.SelectedStockOrderHints, strategyOperate);
            ShowDialog<StrategyOptHintView>(hintViewModel, null);
        }

        /// <summary>
        /// Display names for the four operations routed through DoStrategyOperate; any other type
        /// returns an empty string.
        /// </summary>
        private string GetStrategyOperateName(StrategyOperType strategyOperate)
        {
            switch (strategyOperate)
            {
                case StrategyOperType.CANCEL:
                    return "撤销";
                case StrategyOperType.STOP:
                    return "暂停";
                case StrategyOperType.STOPANDCANCEL:
                    return "暂停并撤单";
                case StrategyOperType.RESTART:
                    return "重启";

                default:
                    return "";
            }
        }
        #endregion
    }
}
