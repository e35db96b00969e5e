/*
 * Shows document commands in a grid and, for a document-operator client, also submits them in the
 * background. Start launches two endless loops. OnPolledSendCommand takes a snapshot of InfoList
 * every 5 seconds and, batch by batch, sends sell commands, then buy commands, then the strategies
 * or orders under them; each stage is gated on the state of the whole batch and recorded so a
 * batch passes each stage once. Every send first goes through a pre-trade risk check on the
 * dispatcher, and then each item is either sent or has its document command updated with the
 * rejection. Once a minute, OnCheckFailDocCommand takes rows whose remark shows a timed-out
 * request, matches them to commands, strategies and orders that did reach the data centers, writes
 * the found ids back and resends what is missing, using failDocSend timestamps to space out
 * repeats.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Models;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TradeBase.DocumentCommand.EventArg;
using TradeBase.DocumentCommand.Model;

namespace TradeBase.DocumentCommand.ViewModel
{
    /// <summary>
    /// Grid view model over DocumentCommandModel rows built from DocumentCommandData; _clientType
    /// decides both how rows are filtered and whether the send loops run.
    /// </summary>
    public class DocumentCommandInfoViewModel : BaseCommandViewModel<DocumentCommandModel, DocumentCommandData>
    {
        /// <summary>
        /// Document batch numbers chosen through the selection event; null or empty means Filter
        /// lets every batch through.
        /// </summary>
        private List<int> DocCommBatchNos;
        /// <summary>
        /// Set by Start and never cleared, so Start launches the two loops at most once per
        /// instance.
        /// </summary>
        private bool IsRunning;
        private DateTime beginDate;
        private DateTime endDate;
        private ObservableCollection<MultiCbxBaseData> dealFlags;
        /// <summary>
        /// Builds the command, strategy and order requests and their risk inputs from document
        /// command rows.
        /// </summary>
        private TradeBaseModel Model = new TradeBaseModel();
        /// <summary>
        /// Document batch numbers whose sell (Dir 2) commands have been handed to OnSendCommand; a
        /// batch is added before sending, so later polls skip it whatever the outcome.
        /// </summary>
        private List<int> _sendSellPendDocCommandList = new List<int>();
        /// <summary>
        /// Same for buy (Dir 1) commands, which are sent only after every sell command of the batch
        /// has reached a finished or rejected state.
        /// </summary>
        private List<int> _sendBuyPendDocCommandList = new List<int>();
        /// <summary>
        /// Document batches whose sell-side strategies or orders have been passed to
        /// OnSendStrategyOrOrder.
        /// </summary>
        private List<int> _sendSellPendDocOrderList = new List<int>();
        /// <summary>
        /// Document batches whose buy-side strategies or orders have been sent; a batch gets here
        /// only after its sell rows carry strategy or order ids.
        /// </summary>
        private List<int> _sendBuyPendDocOrderList = new List<int>();
        private ObservableCollection<MultiCbxBaseData> checkedDealFlags = new ObservableCollection<MultiCbxBaseData>();
        /// <summary>
        /// Last send time per step, keyed by DocCommandId plus "-1" for a command, "-2" for a
        /// strategy and "-3" for an order. The value is the send time as an HHmmss integer, so
        /// 10:15:00 becomes 101500. The send callbacks on the dispatcher and the recovery loop
        /// thread both write to it, and IsCanSend reads it.
        /// </summary>
        private Dictionary<string, int> failDocSend = new Dictionary<string, int>();

        public DocumentCommandInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {
        }

        public DateTime BeginDate
        {
            get { return beginDate; }
            set { SetProperty(ref beginDate, value, "BeginDate"); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value, "EndDate"); }
        }

        public ObservableCollection<MultiCbxBaseData> DealFlags
        {
            get { return dealFlags; }
            set { SetProperty(ref dealFlags, value, "DealFlags"); }
        }

        public ObservableCollection<MultiCbxBaseData> CheckedDealFlags
        {
            get { return checkedDealFlags; }
            set { SetProperty(ref checkedDealFlags, value, "CheckedDealFlags"); }
        }

        /// <summary>
        /// Only the document operator client starts the background send and recovery loops; other
        /// client types only show and filter rows.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (_clientType == ClientType.DocOpear)
            {
                this.Start();
            }
        }

        /// <summary>
        /// Starts OnPolledSendCommand and OnCheckFailDocCommand on thread-pool tasks; both loop
        /// forever and there is no stop path.
        /// </summary>
        public void Start()
        {
            // Prevents a second call from starting duplicate loops that would walk the same
            // batches twice.
            if (!IsRunning)
            {
                IsRunning = true;
                Task.Run(() => this.OnPolledSendCommand());
                Task.Run(() => this.OnCheckFailDocCommand());
            }
        }

        /// <summary>
        /// Every 5 seconds, once the account, stock position, capital and document command data
        /// centers report Inited, walks the distinct DocBatchNo values of an InfoList snapshot. For
        /// each batch it runs four gated stages: sell commands, buy commands, sell strategies or
        /// orders, and buy strategies or orders. Each stage adds the batch to its list before
        /// sending, so it runs at most once per batch. An exception anywhere in a pass is logged
        /// and the loop carries on with the next pass.
        /// </summary>
        private void OnPolledSendCommand()
        {
            while (true)
            {
                // Until all four data centers have loaded, the pass is skipped and only the sleep
                // runs.
                if (AccountDC.Ins.Inited&&
                    PosiDC.Ins.StockPosi.Inited&&
                    CapitalDC.Secu.Inited &&
                    DocumentCommandDC.Ins.Inited)
                {
                    try
                    {
                        OperatorManager.Instance.GetOperatorInfo();
                        List<DocumentCommandModel> infoList = null;
                        // InfoList belongs to the dispatcher thread and GetInfo replaces it, so a
                        // list copy is taken there; the rest of the pass works on that copy.
                        Dispatcher.Invoke(() => { infoList = InfoList == null ? null : InfoList.ToList(); }, "OnPolledSendCommand");
                        if (infoList != null && infoList.Count > 0)
                        {
                            // Every stage below judges the whole batch, not single rows.
                            foreach (var docBatchNo in infoList.Select(p => p.DocBatchNo).Distinct())
                            {
                                // Deferred query; it is evaluated again each time it is counted or
                                // filtered below.
                                var docCommands = infoList.Where(p => p.DocBatchNo == docBatchNo);
                                // Sell commands go out only when every row of the batch passes the
                                // filter, since equal counts mean no row is left out. Each row
                                // must have this operator as executor, ApprStatus 2, 3 or 4, a
                                // RiskRuleAction other than 4 and CommandStatus 1. For example, a
                                // batch of three rows with one at ApprStatus 1 counts 3 against 2
                                // and waits for a later pass.
                                if (!_sendSellPendDocCommandList.Contains(docBatchNo) && docCommands.Count() == infoList
                                   .Where(p => p.DocBatchNo == docBatchNo && p.CommandExcutor == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no  &&((p.ApprStatus == "2" || p.ApprStatus == "3" || p.ApprStatus == "4") && p.RiskRuleAction != "4") &&p.CommandStatus=="1")
                                   .Count())

                                {
                                    _sendSellPendDocCommandList.Add(docBatchNo);
                                    // From a ready batch, only the Dir 2 rows with ApprStatus 2 or
                                    // 4 and CommandStatus 1 become requests; rows at ApprStatus 3
                                    // count toward readiness but are not sent.
                                    var SendCommandList = Model.GenerationDocCommand(docCommands.Where(p => p.Dir == 2 &&(p.ApprStatus=="2"||p.ApprStatus=="4")&&p.CommandStatus=="1"));
                                    OnSendCommand(SendCommandList);
                                }

                                // Buy commands wait on the sell side. Each inner check compares a
                                // count of batch rows with the same rows after filtering, so it
                                // passes only when no row is filtered out.
                                if (!_sendBuyPendDocCommandList.Contains(docBatchNo))
                                {
                                    // Every Dir 2 row must belong to this operator, be at
                                    // ApprStatus 2, 3 or 4, and be settled for this step: risk
                                    // action 4, CommandStatus 3 or 10, or ApprStatus 3. A batch
                                    // with no Dir 2 rows passes because 0 equals 0.
                                    if (docCommands.Count(p => p.Dir == 2) == infoList.Where(p => p.DocBatchNo == docBatchNo && p.Dir == 2 && p.CommandExcutor == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no).Where(p => (p.ApprStatus == "2" || p.ApprStatus == "3" || p.ApprStatus == "4")
                                           && (p.RiskRuleAction == "4" || p.CommandStatus == "3" || p.CommandStatus == "10" || p.ApprStatus == "3"))
                                        .Count())
                                    {
                                        // Every Dir 1 row must belong to this operator, be
                                        // approved, and either still be at CommandStatus 1 or
                                        // carry risk action 4.
                                        if (docCommands.Count(p => p.Dir == 1) == infoList.Where(p => p.DocBatchNo == docBatchNo && p.Dir == 1 && p.CommandExcutor == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no).Where(p => (p.ApprStatus == "2" || p.ApprStatus == "3" || p.ApprStatus == "4")
                                               && (p.RiskRuleAction == "4" || p.CommandStatus == "1"))
                                            .Count())
                                        {
                                            _sendBuyPendDocCommandList.Add(docBatchNo);
                                            // Sends the Dir 1 rows with ApprStatus 2 or 4 that are
                                            // still at CommandStatus 1.
                                            var SendCommandList = Model.GenerationDocCommand(docCommands.Where(p => p.Dir == 1 && (p.ApprStatus == "2" || p.ApprStatus == "4") && p.CommandStatus == "1"));
                                            OnSendCommand(SendCommandList);
                                        }
                                    }
                                }

                                // Rows that already have both a command batch number and a command
                                // id, meaning their command step came back; strategies and orders
                                // are built only from these.
                                var orderInfos = infoList.Where(p => p.DocBatchNo == docBatchNo && p.CommBatchNo != 0 && p.CommandId != 0);
                                // Dir 2 strategies or orders start once every row of the batch
                                // either has both command numbers or is settled by risk action 4,
                                // CommandStatus 10 or ApprStatus 3, so no command of the batch is
                                // still outstanding.
                                if (!_sendSellPendDocOrderList.Contains(docBatchNo) && infoList.Where(p => p.DocBatchNo == docBatchNo
                                && ((p.CommBatchNo == 0 || p.CommandId == 0) ? (p.RiskRuleAction == "4" || p.CommandStatus == "10" || p.ApprStatus == "3") : true)).Count() == docCommands.Count())
                                {
                                    _sendSellPendDocOrderList.Add(docBatchNo);
                                    // Leaves out rows with risk action 4, CommandStatus 10 or
                                    // ApprStatus 3; OnSendStrategyOrOrder also skips rows that
                                    // already have strategy or order ids.
                                    var strategtyOrOrders = orderInfos.Where(p => p.DocBatchNo == docBatchNo && p.Dir == 2 && p.RiskRuleAction != "4" && p.CommandStatus != "10" && (p.ApprStatus == "2" || p.ApprStatus == "4"));
                                    OnSendStrategyOrOrder(strategtyOrOrders);
                                }

                                // Same batch-wide gate as the sell side, checked again because the
                                // buy side keeps its own list and may pass on a later poll.
                                if (!_sendBuyPendDocOrderList.Contains(docBatchNo) && infoList.Where(p => p.DocBatchNo == docBatchNo
                                   && ((p.CommBatchNo == 0 || p.CommandId == 0) ? (p.RiskRuleAction == "4" || p.CommandStatus == "10" || p.ApprStatus == "3") : true)).Count() == docCommands.Count())
                                {
                                    // In addition, every Dir 2 row with a command must have a
                                    // strategy (StrategyBatchNo and StrategyId) or an order
                                    // (OrderBatchNo and OrderId), or be settled as above, before
                                    // the Dir 1 side goes out.
                                    if (orderInfos.Where(p => p.Dir == 2).Count() == orderInfos.Where(p => p.Dir == 2 && (((p.StrategyBatchNo == 0 || p.StrategyId == 0) && (p.OrderBatchNo == 0 || p.OrderId == 0)) ? (p.RiskRuleAction == "4" || p.CommandStatus == "10" || p.ApprStatus == "3") : true)).Count())
                                    {
                                        _sendBuyPendDocOrderList.Add(docBatchNo);
                                        var strategtyOrOrders = orderInfos.Where(p => p.DocBatchNo == docBatchNo && p.Dir == 1 && p.RiskRuleAction != "4" && p.CommandStatus != "10" && (p.ApprStatus == "2" || p.ApprStatus == "4"));
                                        OnSendStrategyOrOrder(strategtyOrOrders);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.Logger.Error("文件单指令 ——》 指令发送异常" + e.Message);
                    }
                }

                // Poll interval, also applied when the data centers are not ready or a pass threw.
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Turns document command rows into strategies (IsStrategy 1) or split orders, runs one
        /// risk check per kind, and then on the dispatcher sends each item or writes its rejection
        /// back. Rows that already have strategy or order ids are skipped. Batch numbers are drawn
        /// once per call, so all strategies of one call share one pair and all orders share one
        /// order batch number.
        /// </summary>
        public void OnSendStrategyOrOrder(IEnumerable<DocumentCommandModel> docCommands)
        {
            List<StrategyInfo> ConfirmStrategyList = new List<StrategyInfo>();
            List<OrderInfo> ConfirmOrderList = new List<OrderInfo>();
            // A null or empty input returns before any batch number is drawn.
            if (docCommands == null || docCommands.Count() == 0) return;
            // The commbatchNo value is drawn with BizNoType.Strategy, while strategyBatchNo and
            // orderBatchNo are each drawn separately with BizNoType.Order.
            var commbatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Strategy);
            var strategyBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Order);
            var orderBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Order);
            foreach (var docItem in docCommands)
            {
                if (docItem.IsStrategy == 1)
                {
                    if (docItem.StrategyBatchNo == 0 && docItem.StrategyId == 0)
                    {
                        var obj = Model.GenerationDocStrategy(docItem, commbatchNo, strategyBatchNo);
                        ConfirmStrategyList.Add(obj);
                    }
                }
                else
                {
                    // One row may become several OrderInfo objects, because GenerationDocOrder
                    // returns a list that is appended whole.
                    if (docItem.OrderId == 0 && docItem.OrderBatchNo == 0)
                    {
                        var orderInfos = Model.GenerationDocOrder(docItem, orderBatchNo);
                        ConfirmOrderList.AddRange(orderInfos);
                    }
                }
            }

            if (ConfirmStrategyList != null && ConfirmStrategyList.Count() != 0)
            {
                // A further order-type number is drawn to pass to the risk calculation.
                var batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Order);
                // Sorted by Dir descending, so Dir 2 strategies come first in the risk request and
                // in the send loop below.
                List<StrategyInfo> straList = new List<StrategyInfo>(ConfirmStrategyList.OrderByDescending(p => p.Dir));
                // The risk check, its result mapping and the sends all run on the dispatcher
                // thread.
                Dispatcher.Invoke(() =>
                {
                    RiskModel model = new RiskModel(default(ConfigType));
                    // Each result is matched back to an item by stock code, exchange group, asset
                    // account, product, exchange and direction; only the first matching item is
                    // updated.
                    model.CalcRiskBeforeOrder(straList, batchNo, true, (risklist) =>
                    {
                        foreach (var risk in risklist)
                        {
                            var info = straList.FirstOrDefault(p => p.StockCode == risk.StockCode && p.ExchGroupNo == risk.Exch_group_No
                         && p.AssetAccoNo == risk.AssetAccoNo && p.ProductNo == risk.Product_No && p.ExchangeNo == risk.Exchange_no && p.Dir == risk.Direction);
                            if (info != null)
                            {
                                // A failed check blocks sending and forces RiskRuleAction 4; the
                                // remark comes from the first rule with action 4, or is empty if
                                // there is none.
                                if (risk.bRiskStatus == false)
                                {
                                    info.NeedSend = false;
                                    info.ReturnFlag = false;
                                    var res = risk.RiskList.FirstOrDefault(p => p.risk_rule_action == "4");
                                    info.RiskRuleAction = "4";
                                    info.CompliRulesRemark = res == null ? "" : res.compli_rules_remark;
                                    continue;
                                }
                                else
                                {
                                    info.NeedSend = true;
                                    info.ReturnFlag = true;
                                    info.OrderMsg = "";
                                    // A passed check records the first rule's action and remark,
                                    // or "0" and an empty remark when no rule fired.
                                    var res = risk.RiskList.FirstOrDefault();
                                    info.RiskRuleAction = res == null ? "0" : res.risk_rule_action;
                                    info.CompliRulesRemark = res == null ? "" : res.compli_rules_remark;
                                }
                            }
                        }

                        // The "-2" send time is stored before DoDocStrategy, so the recovery
                        // loop's IsCanSend treats the strategy as recently sent.
                        foreach (var item in straList)
                        {
                            if (item.NeedSend == true)
                            {
                                failDocSend.Put(item.DocCommandId + "-2", int.Parse(DateTime.Now.ToString("HHmmss")));
                                item.DoDocStrategy();
                            }
                            else
                            {
                                // Rejected strategies only have their document command updated
                                // with the risk result.
                                item.DoUpdateDocCommand();
                            }
                        }
                        // This callback returns true; the order and command callbacks below return
                        // nothing.
                        return true;
                    }, 4);
                }, "OnSendStrategyOrOrder");
            }

            if (ConfirmOrderList != null && ConfirmOrderList.Count() != 0)
            {
                var batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Order);
                // Sorted by Direction descending, so Dir 2 orders come first.
                List<OrderInfo> ordList = new List<OrderInfo>(ConfirmOrderList.OrderByDescending(p => p.Direction));
                // Risk inputs are built from the sorted list before switching to the dispatcher;
                // CalcRiskBeforeOrder takes them by ref.
                var riskinfos = Model.GetDocOrderRiskInfos(ordList);
                Dispatcher.Invoke(() =>
                {
                    RiskModel model = new RiskModel(default(ConfigType));
                    model.CalcRiskBeforeOrder(ref riskinfos, batchNo, (risklist) =>
                    {
                        foreach (var risk in risklist)
                        {
                            var info = ordList.FirstOrDefault(p => p.Asset_account_No == risk.AssetAccoNo
                             && p.Exch_group_No == risk.Exch_group_No && p.Product_No == risk.Product_No &&
                             p.Exchange_no == risk.Exchange_no && p.StockCode == risk.StockCode && p.Direction == risk.Direction);
                            if (info != null)
                            {
                                // Same pass and fail mapping as the strategy branch, except that a
                                // failed order is also flagged HasError.
                                if (risk.bRiskStatus == true)
                                {
                                    info.NeedSend = true;
                                    info.OrderMsg = "";
                                    var res = risk.RiskList.FirstOrDefault();
                                    info.RiskRuleAction = res == null ? "0" : res.risk_rule_action;
                                    info.CompliRulesRemark = res == null ? "" : res.compli_rules_remark;
                                }
                                else
                                {
                                    info.ReturnFlag = false;
                                    info.NeedSend = false;
                                    info.HasError = true;
                                    info.OrderMsg = "";
                                    var res = risk.RiskList.FirstOrDefault(p => p.risk_rule_action == "4");
                                    info.RiskRuleAction = "4";
                                    info.CompliRulesRemark = res == null ? "" : res.compli_rules_remark;
                                    continue;
                                }
                            }
                        }

                        foreach (var item in ordList)
                        {
                            if (item.NeedSend == true)
                            {
                                // The "-3" send time is stored before the order is placed, so the
                                // recovery loop holds off resending it.
                                failDocSend.Put(item.DocCommandId + "-3", int.Parse(DateTime.Now.ToString("HHmmss")));
                                item.DoDocOrder();
                            }
                            else
                            {
                                item.DoUpdateDocCommand();
                            }
                        }
                    }, 2);
                }, "OnSendStrategyOrOrder");
            }
        }

        /// <summary>
        /// Sends stock commands built from document rows. An empty list is only logged; otherwise
        /// one command batch number is drawn, the risk check runs on the dispatcher, and each item
        /// is then sent or has its document command updated with the rejection.
        /// </summary>
        public void OnSendCommand(List<StockCommandInfoRsp> SendCommandList)
        {
            // For a null or empty list, the error is logged on the dispatcher and nothing is sent.
            if (SendCommandList == null || SendCommandList.Count() == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    LogHelper.Logger.Error("文件单指令没有可下单的指令！");
                }, "OnSendCommand");
                return;
            }

            // Risk inputs are built off the dispatcher and passed by ref into the risk
            // calculation.
            var riskinfos = Model.GetDocCommandRiskInfos(SendCommandList);
            // One command batch number shared by every command of this call.
            var batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Command);

            Dispatcher.Invoke(() =>
            {
                RiskModel model = new RiskModel(default(ConfigType));
                model.CalcRiskBeforeOrder(ref riskinfos, batchNo, (risklist) =>
                {
                    // A null result is treated as no results, so every item goes straight to the
                    // send-or-update loop with its current NeedSend.
                    if (risklist == null) risklist = new List<RiskCalcModel>();
                    foreach (var risk in risklist)
                    {
                        // Matches by asset account, exchange group, product, exchange, stock code
                        // and command direction; the first matching command takes the result.
                        var info = SendCommandList.FirstOrDefault(p => p.AssetAccoNo == risk.AssetAccoNo &&
                         p.Exch_group_No == risk.Exch_group_No && p.Product_No == risk.Product_No && p.Exchange_no == risk.Exchange_no && p.StockCode == risk.StockCode && p.Command_dir == risk.Direction);
                        if (info != null)
                        {
                            if (risk.bRiskStatus == true)
                            {
                                info.NeedSend = true;
                                var res = risk.RiskList.FirstOrDefault();
                                info.CommandMsg = "";
                                info.RiskRuleAction = res == null ? "0" : res.risk_rule_action;
                                info.CompliRulesRemark = res == null ? "" : res.compli_rules_remark;
                            }
                            else
                            {
                                info.ReturnFlag = false;
                                info.NeedSend = false;
                                info.HasError = true;
                                info.CommandMsg = "";
                                // Unlike the strategy and order branches, RiskRuleAction here
                                // comes from the rule with action 4 and falls back to "0" when
                                // there is no such rule.
                                var res = risk.RiskList.FirstOrDefault(p => p.risk_rule_action == "4");
                                info.RiskRuleAction = res == null ? "0" : res.risk_rule_action;
                                info.CompliRulesRemark = res == null ? "" : res.compli_rules_remark;
                            }
                        }
                    }

                    foreach (var item in SendCommandList)
                    {
                        if (item.NeedSend == true)
                        {
                            // The "-1" send time is checked later by IsCanSend before the recovery
                            // loop resends the command.
                            failDocSend.Put(item.DocCommandId + "-1", int.Parse(DateTime.Now.ToString("HHmmss")));
                            item.DoDocCommand();
                        }
                        else
                        {
                            item.DoUpdateDocCommand();
                        }
                    }
                }, 1);
            }, "OnSendCommand");
        }

        /// <summary>
        /// Once a minute, refreshes the document command, strategy, order and command data centers
        /// and waits for all four refreshes. It then picks this operator's rows at ApprStatus 2 or
        /// 4 whose remark shows a timeout or a no-response reply and that have a command batch
        /// number. For each row it looks for the command, strategy or order that did arrive and
        /// writes the ids back; what is missing is resent, with IsCanSend spacing resends per step.
        /// Items without a reusable batch number are collected per document batch and sent at the
        /// end with fresh numbers.
        /// </summary>
        private void OnCheckFailDocCommand()
        {
            while (true)
            {
                // Counts the one-second waits for the refreshes below.
                int index = 0;
                
                try
                {
                // Refresh is started on all four data centers first, and the inner loop then polls
                // their IsRefreshInited flags.
                DocumentCommandDC.Ins.Refresh();
                StrategyDC.Ins.Refresh();
                OrderDC.Secu.Refresh();
                CommandDC.Secu.Refresh();
                while (true)
                {
                    if (DocumentCommandDC.Ins.IsRefreshInited && StrategyDC.Ins.IsRefreshInited && OrderDC.Secu.IsRefreshInited && CommandDC.Secu.IsRefreshInited)
                    {
                        // OperatorAccount is parsed as an int to compare with OperatorNo; a parse
                        // failure throws and is logged by the outer catch. Only rows with
                        // CommBatchNo set and RiskRuleAction other than 4 are taken up. This is a
                        // deferred query, run again for every distinct batch and per-batch filter
                        // below.
                        var cancelCommands = DocumentCommandDC.Ins.AllData().Where(o =>
                        o.OperatorNo == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                        && (o.ApprStatus == "2" || o.ApprStatus == "4")
                        && o.RemarkInfo != null && (o.RemarkInfo.Contains("subcall timed out") || o.RemarkInfo.Contains("请求发送未收到回应"))
                        && o.CommBatchNo != 0
                        && (o.RiskRuleAction != "4")
                        );
                        // Strategies and orders that still need new batch numbers are gathered per
                        // document batch so that they share those numbers.
                        foreach (var cmdbatch in cancelCommands.Select(p => p.DocumentCommBatchNo).Distinct())
                        {
                            // Both lists start empty for each document batch and are drained after
                            // its rows are handled.
                            List<StrategyInfo> straList = new List<StrategyInfo>();
                            List<OrderInfo> ordList = new List<OrderInfo>();
                            foreach (var item in cancelCommands.Where(p => p.DocumentCommBatchNo == cmdbatch))
                            {
                                LogHelper.Logger.Error("文件单指令捡漏记录1-" + item.DocumentCommandId);
                                // CommandId 0 means no command id came back, so the command may or
                                // may not exist.
                                if (item.CommandId == 0)
                                {
                                    LogHelper.Logger.Error("文件单指令捡漏记录2-" + item.DocumentCommandId);
                                    // Looks for a command with the same product, accounts,
                                    // direction, code, exchange and batch number, a quantity equal
                                    // within IsZero, and oper way "88".
                                    var affair = CommandDC.Secu.Find(o =>
                                     o.ProductNo == item.ProductNo &&
                                     o.AssetAccoNo == item.AssetAccoNo &&
                                     o.ExchGroupNo == item.ExchGroupNo &&
                                     o.CommDir == item.CommDir &&
                                     o.StockCode == item.StockCode &&
                                     o.ExchNo == item.ExchNo &&
                                     o.BatchNo == item.CommBatchNo &&
                                     (o.CommandQty - item.CommandQty).IsZero() &&
                                    o.CommOperWay == "88");
                                    // The command exists, so its id is written to the document
                                    // command and the flow continues with the strategy or order
                                    // step.
                                    if (affair != null)
                                    {
                                        LogHelper.Logger.Error("文件单指令捡漏记录3-" + item.DocumentCommandId);
                                        var cmd = GetStockCommandInfoRsp(item);
                                        cmd.Command_id = affair.CommandId;
                                        cmd.DoUpdateDocCommand();
                                        // IsStrategyPre 1 goes to the strategy branch; otherwise
                                        // the row is followed as direct orders.
                                        if (item.IsStrategyPre == 1)
                                        {
                                            LogHelper.Logger.Error("文件单指令捡漏记录4-" + item.DocumentCommandId);
                                            // A strategy counts as a match with oper way "1016",
                                            // the same command batch and a quantity equal within
                                            // IsZero.
                                            var stra = StrategyDC.Ins.Find(o =>
                                             o.ProductNo == item.ProductNo &&
                                             o.AssetAccoNo == item.AssetAccoNo &&
                                             o.ExchGroupNo == item.ExchGroupNo &&
                                             o.StrategyDir == item.CommDir &&
                                             o.StockCode == item.StockCode &&
                                             o.ExchNo == item.ExchNo &&
                                             o.CommBatchNo == item.CommBatchNo &&
                                             (o.StrategyQty - item.CommandQty).IsZero() &&
                                             o.StrategyOperWay == "1016");
                                            if (stra != null)
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录5-" + item.DocumentCommandId);
                                                // The found strategy's batch numbers and row id are
                                                // copied onto a rebuilt request and written back
                                                // instead of being resent.
                                                var stry = GetStrategyInfo(item);
                                                stry.StrategyBatchNo = stra.StrategyBatchNo;
                                                stry.StrategyId = stra.RowId;
                                                stry.BatchNo = stra.OrderBatchNo;
                                                stry.DoUpdateDocCommand();
                                            }
                                            else
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录6-" + item.DocumentCommandId);
                                                var stry = GetStrategyInfo(item);
                                                // GetStrategyInfo fills BatchNo only when a sibling
                                                // strategy in the same command batch exists.
                                                // Non-zero means its numbers are reused and the
                                                // strategy is resent now; zero sends it to straList
                                                // for fresh numbers.
                                                if (stry.BatchNo != 0)
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录7-" + item.DocumentCommandId);
                                                    // Resent only if IsCanSend finds no recent "-2"
                                                    // stamp for this document command.
                                                    if (IsCanSend(item.DocumentCommandId + "-2"))
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录8-" + item.DocumentCommandId);
                                                        stry.DoDocStrategySync();
                                                    }
                                                }
                                                else
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录9-" + item.DocumentCommandId);
                                                    straList.Add(stry);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            LogHelper.Logger.Error("文件单指令捡漏记录10-" + item.DocumentCommandId);
                                            // An order counts as a match with the command batch
                                            // number, oper way "88" and a quantity equal within
                                            // IsZero.
                                            var order = OrderDC.Secu.Find(o =>
                                               o.ProductNo == item.ProductNo &&
                                               o.AssetAccoNo == item.AssetAccoNo &&
                                               o.ExchGroupNo == item.ExchGroupNo &&
                                               o.OrderDir == item.CommDir &&
                                               o.StockCode == item.StockCode &&
                                               o.ExchNo == item.ExchNo &&
                                               o.CommandBatchNo == item.CommBatchNo &&
                                               (o.OrderQty - item.CommandQty).IsZero() &&
                                               o.OrderOperWay == "88");
                                            if (order != null)
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录11-" + item.DocumentCommandId);
                                                // Every split order from GetOrderInfos gets the
                                                // found order's id and batch number before being
                                                // written back.
                                                var orderInfos = GetOrderInfos(item, cmd.Command_id);
                                                foreach (var ordItem in orderInfos)
                                                {
                                                    ordItem.OrderId = order.OrderId;
                                                    ordItem.Batch_no = order.BatchNo;
                                                    ordItem.DoUpdateDocCommand();
                                                }
                                            }
                                            else
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录12-" + item.DocumentCommandId);
                                                // No order found: each split order is resent now
                                                // when a sibling order batch number was found, or
                                                // queued in ordList for a fresh one.
                                                var orderInfos = GetOrderInfos(item, cmd.Command_id);
                                                foreach (var ordItem in orderInfos)
                                                {
                                                    if (ordItem.Batch_no != 0)
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录13-" + item.DocumentCommandId);
                                                        if (IsCanSend(item.DocumentCommandId + "-3"))
                                                        {
                                                            LogHelper.Logger.Error("文件单指令捡漏记录14-" + item.DocumentCommandId);
                                                            ordItem.DoDocOrder();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录15-" + item.DocumentCommandId);
                                                        ordList.Add(ordItem);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.Logger.Error("文件单指令捡漏记录16-" + item.DocumentCommandId);
                                        // No command found: the command is rebuilt and resent
                                        // synchronously, and the strategy or orders follow at once
                                        // when that succeeds.
                                        var cmd = GetStockCommandInfoRsp(item);
                                        if (IsCanSend(item.DocumentCommandId + "-1"))
                                        {
                                            LogHelper.Logger.Error("文件单指令捡漏记录17-" + item.DocumentCommandId);
                                            // The follow-on strategy or orders take
                                            // cmd.Command_id, so they are built only after a
                                            // successful synchronous send.
                                            if (cmd.DoDocCommandSync())
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录18-" + item.DocumentCommandId);
                                                if (item.IsStrategyPre == 1)
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录19-" + item.DocumentCommandId);
                                                    var stry = GetStrategyInfo(item);
                                                    stry.CommandId = cmd.Command_id;
                                                    // Here the strategy goes out right away without
                                                    // IsCanSend, but with its "-2" time stamped first;
                                                    // without reusable numbers it waits in straList.
                                                    if (stry.BatchNo != 0)
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录20-" + item.DocumentCommandId);
                                                        failDocSend.Put(item.DocumentCommandId + "-2", int.Parse(DateTime.Now.ToString("HHmmss")));
                                                        stry.DoDocStrategySync();
                                                    }
                                                    else
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录21-" + item.DocumentCommandId);
                                                        straList.Add(stry);
                                                    }
                                                }
                                                else
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录22-" + item.DocumentCommandId);
                                                    var orderInfos = GetOrderInfos(item, cmd.Command_id);
                                                    foreach (var ordItem in orderInfos)
                                                    {
                                                        if (ordItem.Batch_no != 0)
                                                        {
                                                            LogHelper.Logger.Error("文件单指令捡漏记录23-" + item.DocumentCommandId);
                                                            // Orders here are likewise stamped under "-3" and
                                                            // sent without IsCanSend.
                                                            failDocSend.Put(item.DocumentCommandId + "-3", int.Parse(DateTime.Now.ToString("HHmmss")));
                                                            ordItem.DoDocOrder();
                                                        }
                                                        else
                                                        {
                                                            LogHelper.Logger.Error("文件单指令捡漏记录24-" + item.DocumentCommandId);
                                                            ordList.Add(ordItem);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // CommandId set means the command exists; only the strategy or
                                    // order step is checked.
                                    LogHelper.Logger.Error("文件单指令捡漏记录25-" + item.DocumentCommandId);
                                    if (item.IsStrategyPre == 1)
                                    {
                                        LogHelper.Logger.Error("文件单指令捡漏记录26-" + item.DocumentCommandId);
                                        // A StrategyBatchNo without a StrategyId means the request
                                        // went out but no id came back. With both set nothing is
                                        // done, and with StrategyBatchNo 0 the strategy is looked
                                        // up without a batch number.
                                        if (item.StrategyBatchNo != 0)
                                        {
                                            LogHelper.Logger.Error("文件单指令捡漏记录27-" + item.DocumentCommandId);
                                            if (item.StrategyId == 0)
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录28-" + item.DocumentCommandId);
                                                // This lookup also requires the strategy's BatchNo
                                                // to equal the row's StrategyBatchNo.
                                                var stra = StrategyDC.Ins.Find(o =>
                                               o.ProductNo == item.ProductNo &&
                                               o.AssetAccoNo == item.AssetAccoNo &&
                                               o.ExchGroupNo == item.ExchGroupNo &&
                                               o.StrategyDir == item.CommDir &&
                                               o.StockCode == item.StockCode &&
                                               o.ExchNo == item.ExchNo &&
                                               o.CommBatchNo == item.CommBatchNo &&
                                               o.BatchNo == item.StrategyBatchNo &&
                                               (o.StrategyQty - item.CommandQty).IsZero() &&
                                               o.StrategyOperWay == "1016");
                                                if (stra != null)
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录29-" + item.DocumentCommandId);
                                                    var stry = GetStrategyInfo(item);
                                                    stry.StrategyBatchNo = stra.StrategyBatchNo;
                                                    stry.StrategyId = stra.RowId;
                                                    stry.BatchNo = stra.OrderBatchNo;
                                                    stry.DoUpdateDocCommand();
                                                }
                                                else
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录30-" + item.DocumentCommandId);
                                                    var stry = GetStrategyInfo(item);
                                                    // The row's own StrategyBatchNo replaces the number
                                                    // GetStrategyInfo borrowed.
                                                    stry.StrategyBatchNo = item.StrategyBatchNo;
                                                    if (stry.BatchNo != 0)
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录31-" + item.DocumentCommandId);
                                                        if (IsCanSend(item.DocumentCommandId + "-2"))
                                                        {
                                                            LogHelper.Logger.Error("文件单指令捡漏记录32-" + item.DocumentCommandId);
                                                            stry.DoDocStrategySync();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录33-" + item.DocumentCommandId);
                                                        straList.Add(stry);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            LogHelper.Logger.Error("文件单指令捡漏记录34-" + item.DocumentCommandId);
                                            var stra = StrategyDC.Ins.Find(o =>
                                                 o.ProductNo == item.ProductNo &&
                                                 o.AssetAccoNo == item.AssetAccoNo &&
                                                 o.ExchGroupNo == item.ExchGroupNo &&
                                                 o.StrategyDir == item.CommDir &&
                                                 o.StockCode == item.StockCode &&
                                                 o.ExchNo == item.ExchNo &&
                                                 o.CommBatchNo == item.CommBatchNo &&
                                                 (o.StrategyQty - item.CommandQty).IsZero() &&
                                                 o.StrategyOperWay == "1016");
                                            if (stra != null)
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录35-" + item.DocumentCommandId);
                                                var stry = GetStrategyInfo(item);
                                                stry.StrategyBatchNo = stra.StrategyBatchNo;
                                                stry.StrategyId = stra.RowId;
                                                stry.BatchNo = stra.OrderBatchNo;
                                                stry.DoUpdateDocCommand();
                                            }
                                            else
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录36-" + item.DocumentCommandId);
                                                var stry = GetStrategyInfo(item);
                                                if (stry.BatchNo != 0)
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录37-" + item.DocumentCommandId);
                                                    if (IsCanSend(item.DocumentCommandId + "-2"))
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录38-" + item.DocumentCommandId);
                                                        stry.DoDocStrategySync();
                                                    }
                                                }
                                                else
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录39-" + item.DocumentCommandId);
                                                    straList.Add(stry);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.Logger.Error("文件单指令捡漏记录40-" + item.DocumentCommandId);
                                        // Orders follow the same three cases. OrderBatchNo with
                                        // OrderId set does nothing, OrderId 0 is also matched by
                                        // batch number, and OrderBatchNo 0 is matched without it.
                                        if (item.OrderBatchNo != 0)
                                        {
                                            LogHelper.Logger.Error("文件单指令捡漏记录41-" + item.DocumentCommandId);
                                            if (item.OrderId == 0)
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录42-" + item.DocumentCommandId);
                                                var order = OrderDC.Secu.Find(o =>
                                               o.ProductNo == item.ProductNo &&
                                               o.AssetAccoNo == item.AssetAccoNo &&
                                               o.ExchGroupNo == item.ExchGroupNo &&
                                               o.OrderDir == item.CommDir &&
                                               o.StockCode == item.StockCode &&
                                               o.ExchNo == item.ExchNo &&
                                               o.CommandBatchNo == item.CommBatchNo &&
                                               o.BatchNo == item.OrderBatchNo &&
                                               (o.OrderQty - item.CommandQty).IsZero() &&
                                               o.OrderOperWay == "88");
                                                if (order != null)
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录43-" + item.DocumentCommandId);
                                                    var orderInfos = GetOrderInfos(item, item.CommandId);
                                                    foreach (var ordItem in orderInfos)
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录44-" + item.DocumentCommandId);
                                                        ordItem.OrderId = order.OrderId;
                                                        ordItem.Batch_no = order.BatchNo;
                                                        ordItem.DoUpdateDocCommand();
                                                    }
                                                }
                                                else
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录45-" + item.DocumentCommandId);
                                                    var orderInfos = GetOrderInfos(item, item.CommandId);
                                                    foreach (var ordItem in orderInfos)
                                                    {
                                                        if (ordItem.Batch_no != 0)
                                                        {
                                                            LogHelper.Logger.Error("文件单指令捡漏记录46-" + item.DocumentCommandId);
                                                            if (IsCanSend(item.DocumentCommandId + "-3"))
                                                            {
                                                                LogHelper.Logger.Error("文件单指令捡漏记录47-" + item.DocumentCommandId);
                                                                ordItem.DoDocOrder();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            LogHelper.Logger.Error("文件单指令捡漏记录48-" + item.DocumentCommandId);
                                                            ordList.Add(ordItem);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            LogHelper.Logger.Error("文件单指令捡漏记录49-" + item.DocumentCommandId);
                                            var order = OrderDC.Secu.Find(o =>
                                                 o.ProductNo == item.ProductNo &&
                                                 o.AssetAccoNo == item.AssetAccoNo &&
                                                 o.ExchGroupNo == item.ExchGroupNo &&
                                                 o.OrderDir == item.CommDir &&
                                                 o.StockCode == item.StockCode &&
                                                 o.ExchNo == item.ExchNo &&
                                                 o.CommandBatchNo == item.CommBatchNo &&
                                                 (o.OrderQty - item.CommandQty).IsZero() &&
                                                 o.OrderOperWay == "88");
                                            if (order != null)
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录50-" + item.DocumentCommandId);
                                                var orderInfos = GetOrderInfos(item, item.CommandId);
                                                foreach (var ordItem in orderInfos)
                                                {
                                                    LogHelper.Logger.Error("文件单指令捡漏记录51-" + item.DocumentCommandId);
                                                    ordItem.OrderId = order.OrderId;
                                                    ordItem.Batch_no = order.BatchNo;
                                                    ordItem.DoUpdateDocCommand();
                                                }
                                            }
                                            else
                                            {
                                                LogHelper.Logger.Error("文件单指令捡漏记录52-" + item.DocumentCommandId);
                                                var orderInfos = GetOrderInfos(item, item.CommandId);
                                                foreach (var ordItem in orderInfos)
                                                {
                                                    if (ordItem.Batch_no != 0)
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录53-" + item.DocumentCommandId);
                                                        if (IsCanSend(item.DocumentCommandId + "-3"))
                                                        {
                                                            LogHelper.Logger.Error("文件单指令捡漏记录54-" + item.DocumentCommandId);
                                                            ordItem.DoDocOrder();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        LogHelper.Logger.Error("文件单指令捡漏记录55-" + item.DocumentCommandId);
                                                        ordList.Add(ordItem);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Queued strategies of this document batch share one newly drawn pair
                            // of numbers, and each one still has to pass IsCanSend.
                            if (straList.Count > 0)
                            {
                                // The Strategy-type number goes to StrategyBatchNo and the
                                // Order-type number to BatchNo.
                                var commbatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Strategy);
                                var strategyBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Order);
                                foreach (var stryItem in straList)
                                {
                                    LogHelper.Logger.Error("文件单指令捡漏记录56-" + stryItem.DocCommandId);
                                    if (IsCanSend(stryItem.DocCommandId + "-2"))
                                    {
                                        LogHelper.Logger.Error("文件单指令捡漏记录57-" + stryItem.DocCommandId);
                                        stryItem.BatchNo = strategyBatchNo;
                                        stryItem.StrategyBatchNo = commbatchNo;
                                        stryItem.DoDocStrategySync();
                                    }
                                }
                            }

                            if (ordList.Count > 0)
                            {
                                // One new order batch number for all queued orders of this
                                // document batch.
                                var orderBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.Order);
                                foreach (var ordItem in ordList)
                                {
                                    LogHelper.Logger.Error("文件单指令捡漏记录58-" + ordItem.DocCommandId);
                                    if (IsCanSend(ordItem.DocCommandId + "-3"))
                                    {
                                        LogHelper.Logger.Error("文件单指令捡漏记录59-" + ordItem.DocCommandId);
                                        // Assigned only to orders that pass IsCanSend; a skipped
                                        // order is built again from the data on the next pass if
                                        // its row still matches.
                                        ordItem.Batch_no = orderBatchNo;
                                        ordItem.DoDocOrder();
                                    }
                                }
                            }
                        }
                        // Leaves the wait loop after one full pass over the refreshed data.
                        break;
                    }
                    // After 31 failed one-second waits the pass is dropped until the next minute.
                    if (index > 30)//超时退出
                    {
                        break;
                    }
                    ++index;
                    Thread.Sleep(1000);
                }
                }
                catch (Exception e)
                {
                    LogHelper.Logger.Error("文件单指令捡漏异常" + e.Message);
                }

                // One minute between recovery passes, also after an exception.
                Thread.Sleep(60000);
            }
        }

        /// <summary>
        /// Returns true and restamps the key when the key has no send time or its time is more than
        /// 600 below the current HHmmss value; otherwise returns false. Because the values are
        /// HHmmss digits, at 10:15:00 (101500) the limit is 100900, so a stamp of 100800 allows a
        /// resend and 101000 does not.
        /// </summary>
        private bool IsCanSend(string key)
        {
            if (!failDocSend.ContainsKey(key) || failDocSend[key] < int.Parse(DateTime.Now.ToString("HHmmss")) - 10 * 60)
            {
                // Logs the key, the previous stamp (0 if none) and the current time.
                LogHelper.Logger.Error("文件单指令捡漏记录60-" + key + "-" + (failDocSend.ContainsKey(key) ? failDocSend[key] : 0) + "-" + DateTime.Now.ToString("HHmmss"));
                failDocSend.Put(key, int.Parse(DateTime.Now.ToString("HHmmss")));
                return true;
            }

            return false;
        }
        /// <summary>
        /// Rebuilds a stock command request from a document command row for the recovery loop; the
        /// amount uses the last price when the row has no limit price.
        /// </summary>
        private StockCommandInfoRsp GetStockCommandInfoRsp(DocumentCommandData item)
        {
            // The last price is fetched up front; the third argument is passed to QuotationDC as
            // given.
            double lastPrice = QuotationDC.Instance.GetLastPrice(item.ExchNo, item.StockCode, 5000);
            StockCommandInfoRsp info = new StockCommandInfoRsp();
            info.Product_No = item.ProductNo;
            info.Exch_group_No = item.ExchGroupNo;
            info.AssetAccoNo = item.AssetAccoNo;
            info.Exchange_no = item.ExchNo;
            info.ComboCode = " ";
            info.StockCode = item.StockCode;
            info.Command_dir = item.Dir;
            info.Batch_no = item.CommBatchNo;
            info.Command_qty = (long)item.CommandQty;
            info.Limit_price = item.LimitPrice;
            // A limit price of 0 is replaced by the last price for the amount calculation.
            info.LimitActualPrice = item.LimitPrice == 0 ? lastPrice : item.LimitPrice;
            // Price times quantity, rounded to 2 decimals: 12.345 × 300 gives 3703.5. The quantity
            // is the row's double cast to long, which drops any fraction.
            info.Command_amt = Math.Round(info.LimitActualPrice * info.Command_qty, 2);
            info.Command_executor = item.CommExecutor;
            info.Command_begin_date = item.BeginDate;
            info.Command_begin_time = item.BeginTime;
            info.Command_end_date = item.EndDate;
            info.Command_end_time = item.EndTime;
            info.ProductName = item.ProductName;
            info.ExchGroupName = item.ExchGroupName;
            info.AssetAccoName = item.AssetAccountName;
            info.Command_oper_way = item.CommOperWay;
            info.AccoConcatInfo = "";
            info.Command_operator_name = OperatorManager.Instance.GetOperatorInfo().OperatorName;
            info.Remark_Info = "";
            info.ReturnFlag = true;
            info.RiskRuleAction = "";
            info.OperatorID = item.OperatorNo;
            info.Comm_Remark_Info = "";
            info.DocCommandBatchNo = item.DocumentCommBatchNo;
            info.DocCommandId = item.DocumentCommandId;
            return info;
        }
        /// <summary>
        /// Rebuilds a strategy request from a document command row. Batch numbers are borrowed from
        /// an existing strategy with the same direction and command batch and oper way "1016"; when
        /// none exists both stay 0, which callers read as needing fresh numbers.
        /// </summary>
        private StrategyInfo GetStrategyInfo(DocumentCommandData item)
        {
            int commbatchNo = 0;
            int orderBatchNo = 0;
            // Any strategy with the same direction and command batch qualifies; product, account
            // and code are not compared.
            var ardStra = StrategyDC.Ins.Find(o => o.StrategyDir == item.CommDir && o.CommBatchNo == item.CommBatchNo && o.StrategyBatchNo != 0 && o.OrderBatchNo != 0 && o.StrategyOperWay == "1016");
            if (ardStra != null)
            {
                commbatchNo = ardStra.StrategyBatchNo;
                orderBatchNo = ardStra.OrderBatchNo;
            }
            // PriceType is 1 for a row without a limit price and 2 otherwise; StrategyAmt is
            // quantity times limit price, so it is 0 when there is no limit price.
            StrategyInfo info = new StrategyInfo()
            {
                DocCommandBatchNo = item.DocumentCommBatchNo,
                DocCommandId = item.DocumentCommandId,
                ProductNo = item.ProductNo,
                AssetAccoNo = item.AssetAccoNo,
                ExchGroupNo = item.ExchGroupNo,
                StockCode = item.StockCode,
                ExchangeNo = item.ExchNo,
                CommandBatchNo = item.CommBatchNo,
                CommandId = item.CommandId,
                StrategyBatchNo = commbatchNo,
                StrategyOperWay = "1016",
                StrategyPrice = item.LimitPrice,
                PriceType = (item.LimitPrice == 0 ? 1 : 2),
                StrategyPriceType = item.PriceType,
                Dir = item.CommDir,
                StrategyQty = item.CommandQty,
                StrategyAmt = item.CommandQty * item.LimitPrice,
                TargetStrategyType = item.StrategyType,
                BatchNo = orderBatchNo
            };
            // Both start at the current time; GetStrategySAET fills the window from PlanTime and
            // the exchange, and on failure the message is logged and the build continues.
            DateTime begin, end;
            begin = end = DateTime.Now;
            string msg = "";
            if (!CalculateHelper.GetStrategySAET((double)item.PlanTime,
                   ref begin, ref end, ref msg, item.ExchNo))
            {
                LogHelper.Logger.Error("时间转换错误！" + msg);
            }
            StringBuilder targetStrategyParamSb = new StringBuilder();
            // Each parameter is written as name;value^, so the prefix reads
            // StartTime;…^EndTime;…^ExecutionPeriod;…^ before the row's own TargetStrategyParam is
            // appended.
            string strategyParamItemFormat = "{0};{1}^";
            // Start and end are shifted back eight hours and formatted as yyyyMMdd-HH:mm:ss.
            string StartTime = begin.Subtract(new TimeSpan(8, 0, 0)).ToString("yyyyMMdd\\-HH\\:mm\\:ss");
            targetStrategyParamSb.AppendFormat(strategyParamItemFormat, "StartTime", StartTime);
            string EndTime = end.Subtract(new TimeSpan(8, 0, 0)).ToString("yyyyMMdd\\-HH\\:mm\\:ss");
            targetStrategyParamSb.AppendFormat(strategyParamItemFormat, "EndTime", EndTime);
            targetStrategyParamSb.AppendFormat(strategyParamItemFormat, "ExecutionPeriod", item.PlanTime);
            var targetStrategyParam = targetStrategyParamSb.ToString() + item.TargetStrategyParam;
            info.TargetStrategyParam = targetStrategyParam;
            info.StrategyExecBroker = item.StrategyExecBroker;
            // Minimum strategy order amount from the function switch config, default 0.
            info.MinStrategyOrderAmt = ConfigCenter.Instance.GetConfigDouble(ConfigType.FuncSwitch, "min_strategy_amt", 0);
            info.AccoConcatInfo = "";
            info.RemarkInfo = "";
            return info;
        }
        /// <summary>
        /// Splits a document command row into OrderInfo requests of at most maxQty each, all tagged
        /// with commId. The order batch number is borrowed from an existing order with the same
        /// direction and command batch and oper way "88", otherwise 0.
        /// </summary>
        private List<OrderInfo> GetOrderInfos(DocumentCommandData item, ulong commId)
        {
            int orderBatchNo = 0;
            // Only direction, command batch and oper way are compared.
            var ardOrd = OrderDC.Secu.Find(o => o.OrderDir == item.CommDir && o.CommandBatchNo == item.CommBatchNo && o.OrderOperWay == "88");
            if (ardOrd != null)
            {
                orderBatchNo = ardOrd.BatchNo;
            }
            List<OrderInfo> orderInfos = new List<OrderInfo>();
            // Cap used when the code is not found in CodeDC.
            double maxQty = 100000000;

            var codeData = CodeDC.Ins.FastFindFirst(item.ExchNo, item.StockCode);
            if (codeData != null)
            {
                // Rows without a limit price use MarketPriceMaxQty, rows with one use MaxQty, and
                // PriceType 12 uses AfterMarketMaxQty in either case.
                maxQty = item.LimitPrice == 0 ? codeData.CodeInfo.MarketPriceMaxQty : codeData.CodeInfo.MaxQty;
                if (item.PriceType == 12)
                    maxQty = codeData.CodeInfo.AfterMarketMaxQty;
            }
            // The first order takes the remainder and each later one a full maxQty. For example,
            // 250000 with maxQty 100000 gives 50000, then 100000, then 100000, which leaves 0 and
            // ends the loop. A zero quantity yields a single order of 0.
            double totalQty = item.CommandQty;
            do
            {
                OrderInfo orderInfo = new OrderInfo();
                orderInfo.DocCommandId = item.DocumentCommandId;
                orderInfo.DocCommandBatchNo = item.DocumentCommBatchNo;
                orderInfo.Product_No = item.ProductNo;
                orderInfo.Asset_account_No = item.AssetAccoNo;
                orderInfo.Exch_group_No = item.ExchGroupNo;
                orderInfo.StockCode = item.StockCode;
                orderInfo.Exchange_no = item.ExchNo;

                if (totalQty == 0)
                {
                    orderInfo.VolumeTotalOriginal = 0;
                }
                else
                {
                    // An exact multiple gives a full maxQty rather than 0.
                    orderInfo.VolumeTotalOriginal = totalQty % maxQty == 0 ? (long)maxQty : (long)(totalQty % maxQty);
                }
                QuotationData quo = QuotationDC.Instance.GetQuotationData(orderInfo.Exchange_no, orderInfo.StockCode);
                orderInfo.Command_id = commId;
                orderInfo.Batch_no = orderBatchNo;
                orderInfo.Direction = item.CommDir;
                double differ = 0;
                if (quo != null)
                {
                    // Without a limit price, buys (CommDir 1) take UpPrice and sells take
                    // DownPrice, each divided by PriceUnit; PriceType 12 takes NewPrice instead,
                    // and with no quote the price stays 0.
                    differ = item.CommDir == 1 ? (double)quo.stockData.UpPrice / quo.stockData.PriceUnit : (double)quo.stockData.DownPrice / quo.stockData.PriceUnit;
                    if (item.LimitPrice == 0 && item.PriceType == 12)
                    {
                        differ = (double)quo.stockData.NewPrice / quo.stockData.PriceUnit;
                    }
                }
                orderInfo.LimitPrice = item.LimitPrice == 0 ? differ : item.LimitPrice;
                orderInfo.OrderAmt = orderInfo.LimitPrice * orderInfo.VolumeTotalOriginal;
                orderInfo.Order_oper_way = "88";
                // Rows with a limit price become PriceType 1, except PriceType 12, which is kept
                // as it is for rows without a limit price.
                orderInfo.PriceType = (item.LimitPrice == 0 || item.PriceType == 12 ? item.PriceType : 1);
                orderInfo.ReturnFlag = true;
                orderInfo.Acco_concat_info = "";
                // The loop continues while at least maxQty remains; after the first chunk, what
                // remains is a whole multiple of maxQty.
                totalQty -= orderInfo.VolumeTotalOriginal;

                orderInfos.Add(orderInfo);
            } while (totalQty >= maxQty);

            return orderInfos;
        }
        /// <summary>
        /// Handles the selection event. The batch list is taken only when the event is for this
        /// client type, but the grid reloads either way.
        /// </summary>
        public void DoUpdateBySelected(SelectDocCommandEventArgs args)
        {
            if (args.ClientType == _clientType)
            {
                DocCommBatchNos = args.CommandBatchList;
            }
            GetInfo();
        }
        /// <summary>
        /// Reloads on the work dispatcher. It clears InfoList on the UI thread, filters all
        /// document command data off it, then replaces InfoList sorted by DocBatchNo descending and
        /// publishes the command batch numbers it holds.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID,
                  () =>
                  {
                      // Clearing first empties the grid while the new list is built.
                      Dispatcher.Invoke(() => { InfoList.Clear(); }, "GetInfo");
                      var commandInfo = DocumentCommandDC.Ins.AllData();
                      var tempCommandInfos = new List<DocumentCommandModel>();
                      foreach (var item in commandInfo)
                      {
                          if (Filter(item))
                          {
                              tempCommandInfos.Add(new DocumentCommandModel(item));
                          }
                      }

                      Dispatcher.Invoke(() =>
                      {
                          InfoList = new ObservableCollectionEx<DocumentCommandModel>(tempCommandInfos.OrderByDescending(p => p.DocBatchNo));
                          DocCommandDetailEventArgs args = new DocCommandDetailEventArgs();
                          args.ClientType = this._clientType;
                          // With no batch selection the event goes out with an empty
                          // CommandBatchList; with one, it carries the distinct CommBatchNo values
                          // of the new list.
                          if (DocCommBatchNos != null && DocCommBatchNos.Count() != 0 )
                          {
                              foreach (var batchNo in InfoList.Select(p => p.CommBatchNo).Distinct())
                              {
                                  args.CommandBatchList.Add(batchNo);
                              }
                          }
                          this.EventAggregator.GetEvent<PubSubEvent<DocCommandDetailEventArgs>>().Publish(args);
                      }, "GetInfo");
                  });
        }

        /// <summary>
        /// Whenever data changes, publishes the distinct CommBatchNo values of the current
        /// InfoList; dataList itself is not read.
        /// </summary>
        protected override void OnDataChanged(List<DocumentCommandData> dataList)
        {
            DocCommandDetailEventArgs args = new DocCommandDetailEventArgs();
            args.ClientType = this._clientType;
            foreach (var batchNo in InfoList.Select(p => p.CommBatchNo).Distinct())
            {
                args.CommandBatchList.Add(batchNo);
            }
            this.EventAggregator.GetEvent<PubSubEvent<DocCommandDetailEventArgs>>().Publish(args);
        }
        /// <summary>
        /// Keeps a row only if its oper way is allowed, its batch is selected when a selection
        /// exists, and the current operator holds the role that fits the client type.
        /// </summary>
        protected override bool Filter(DocumentCommandData data)
        {
            // A blank CommOperWay passes; a set one must be in OperWayList.
            if (!string.IsNullOrWhiteSpace(data.CommOperWay) && !OperWayList.Contains(data.CommOperWay))
            {
                return false;
            }
            if (DocCommBatchNos != null && DocCommBatchNos.Count() != 0 && !DocCommBatchNos.Contains(data.DocumentCommBatchNo))
            {
                return false;
            }
            // The document operator client needs the current operator to be both the row's
            // CommOpor and its CommExecutor; any other client needs them to be the row's approver.
            if (_clientType == ClientType.DocOpear)
            {
                if (data.CommOpor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no || data.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    return false;
                }
            }
            else
            {
                if (data.CommApprOper != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the selection event to the base subscriptions; UnSubscribe removes it in the same
        /// way.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            base.Subscribe<SelectDocCommandEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            base.Unsubscribe<SelectDocCommandEventArgs>(DoUpdateBySelected);
        }

        /// <summary>
        /// Also refreshes the document command data center after the base refresh.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            DocumentCommandDC.Ins.Refresh();
        }


    }
}
