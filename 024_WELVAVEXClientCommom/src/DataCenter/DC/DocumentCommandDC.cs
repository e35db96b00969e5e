using System;
using System.Collections.Generic;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Http;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The document commands (to-do list), kept under their document command id: loaded after
    /// sign-in (TraderDataCenterManager.Init) and reloaded by the document screens' Refresh
    /// (tdsecuL.3.85). The document screen's sends write what became of a document command (its
    /// command, strategy or order, the risk trial's action) back to the server (SendUpdate,
    /// tdsecuL.3.86, the update the approval screen sends too).
    /// </summary>
    public partial class DocumentCommandDC : KeyedDC<ulong, DocumentCommandData>
    {
        public DocumentCommandDC()
            : base(d => d.DocumentCommandId)
        {
        }

        public static DocumentCommandDC Ins { get; set; } = new DocumentCommandDC();

        /// <summary>Gives the store its loader and loads it once (after sign-in).</summary>
        internal static void Init()
        {
            TradingRecordLoads.Bind(Ins, () => new ReqFunctdsecuL_3_85DTO(DcService.Ins.CommonDTO), (FunctdsecuL_3_85Model r) => ToData(r));
        }

        /// <summary>A document command record from a row of the query, with its names from the kept accounts and codes.</summary>
        internal static DocumentCommandData ToData(FunctdsecuL_3_85Model r)
        {
            return new DocumentCommandData
            {
                DocumentCommandId = r.document_comm_id,
                DocumentCommBatchNo = r.document_comm_batch_no,
                ProductNo = r.pd_no,
                AssetAccoNo = r.asset_acco_no,
                ExchGroupNo = r.exch_group_no,
                ProductName = AccountDC.Ins.GetProductName(r.pd_no),
                AssetAccountName = AccountDC.Ins.GetAssetName(r.asset_acco_no),
                ExchGroupName = AccountDC.Ins.GetExchGroupName(r.exch_group_no),
                ExchNo = r.exch_no,
                StockCode = r.stock_code,
                Code = CodeDC.Ins.FastFindFirst(r.exch_no, r.stock_code),
                Dir = r.comm_dir,
                CommDir = r.comm_dir,
                CommandQty = r.comm_qty,
                LimitPrice = r.comm_limit_price,
                ActulPrice = r.limit_actual_price,
                PriceType = r.price_type,
                IsStrategyPre = r.is_strategy_pre,
                StrategyExecBroker = r.strategy_exec_broker,
                StrategyType = r.target_strategy_type,
                PlanTime = r.plan_time,
                TargetStrategyParam = r.target_strategy_param,
                ApprStatus = r.comm_appr_status,
                CommApprOper = r.comm_appr_oper,
                CommApprOperName = r.comm_appr_oper == 0 ? null : AccountDC.Ins.GetOperName(r.comm_appr_oper),
                CommBatchNo = r.comm_batch_no,
                CommandId = r.comm_id,
                StrategyBatchNo = r.strategy_batch_no,
                StrategyId = r.strategy_id,
                OrderBatchNo = r.order_batch_no,
                OrderId = r.order_id,
                RiskRuleAction = r.risk_rule_action,
                RspInfo = r.rsp_info,
                CommandDate = r.comm_date,
                CommOperWay = r.comm_oper_way,
                CommandStatus = r.comm_status,
                CommOpor = r.comm_opor,
                OperatorNo = r.comm_opor,
                CommExecutor = r.comm_executor,
                BeginDate = r.comm_begin_date,
                BeginTime = r.comm_begin_time,
                EndDate = r.comm_end_date,
                EndTime = r.comm_end_time,
                RemarkInfo = r.remark_info,
            };
        }

        /// <summary>
        /// Writes what became of a document command back to the server (tdsecuL.3.86): the kept
        /// record's values, changed by set (the row's command, strategy or order numbers, risk
        /// action and messages). Once the server took it, the kept record takes the new values
        /// and is published.
        /// </summary>
        internal static void SendUpdate(ulong documentCommandId, Action<RequesttdsecuL_3_86> set)
        {
            DocumentCommandData kept = Ins.FastFindFirst(documentCommandId);
            var req = new RequesttdsecuL_3_86(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
            req.document_comm_id = documentCommandId;
            if (kept != null)
            {
                req.document_comm_batch_no = kept.DocumentCommBatchNo;
                req.comm_appr_status = kept.ApprStatus;
                req.comm_status = kept.CommandStatus;
                req.comm_batch_no = kept.CommBatchNo;
                req.comm_id = kept.CommandId;
                req.strategy_batch_no = kept.StrategyBatchNo;
                req.strategy_id = kept.StrategyId;
                req.order_batch_no = kept.OrderBatchNo;
                req.order_id = kept.OrderId;
                req.risk_rule_action = kept.RiskRuleAction;
                req.rsp_info = kept.RspInfo;
                req.remark_info = kept.RemarkInfo;
            }
            set(req);
            RowRequests.Send(req, (sent, reply) =>
            {
                if (!sent.IsSuccess)
                {
                    global::WELVAVEX.Client.Commom.LogHelper.Logger.Error("文件单指令更新指令失败" + sent.ErrorInfo);
                    return;
                }
                DocumentCommandData now = Ins.FastFindFirst(documentCommandId);
                if (now != null)
                {
                    now.CommBatchNo = req.comm_batch_no;
                    now.CommandId = req.comm_id;
                    now.StrategyBatchNo = req.strategy_batch_no;
                    now.StrategyId = req.strategy_id;
                    now.OrderBatchNo = req.order_batch_no;
                    now.OrderId = req.order_id;
                    now.RiskRuleAction = req.risk_rule_action;
                    now.RspInfo = req.rsp_info;
                    now.RemarkInfo = req.remark_info;
                    Ins.Update(now);
                }
            });
        }
    }
}
