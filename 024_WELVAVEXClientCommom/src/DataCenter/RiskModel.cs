using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LDsdkDefineEx;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.MessageManager;

namespace WELVAVEX.Client.DataCenter
{
    public partial class RiskModel
    {
        public RiskModel() { }
        public RiskModel(object pB_WithdrawTheman) { }
        public dynamic CbxAccount { get; set; }
        public bool IsStock { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RiskResultData> ResultDataList { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> StockOrderHints { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>();
        /// <summary>
        /// The risk trial of the strategies: one check a strategy (its code, account, direction,
        /// quantity and price), then the callback gets the results.
        /// </summary>
        public void CalcRiskBeforeOrder(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StrategyInfo> confirmList, int jobNumber, bool arg2, global::System.Func<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>, bool> arg3, int kind = 0)
        {
            List<RiskCalcModel> riskList = (confirmList ?? new List<StrategyInfo>()).Select(s => new RiskCalcModel
            {
                Context = s,
                StockCode = s.StockCode,
                Exch_group_No = s.ExchGroupNo,
                AssetAccoNo = s.AssetAccoNo,
                Product_No = s.ProductNo,
                Exchange_no = s.ExchangeNo,
                Direction = s.Dir,
                OrderQty = s.StrategyQty != 0 ? s.StrategyQty : s.OrderQty,
                LimitPrice = s.StrategyPrice != 0 ? s.StrategyPrice : s.Price,
            }).ToList();
            CalcRisk(riskList);
            arg3?.Invoke(riskList);
        }

        /// <summary>
        /// The risk trial of the orders or commands: each row is checked (rksecuL.4.7), its
        /// RiskList gets the rules it breaks, then the callback gets the rows.
        /// </summary>
        public void CalcRiskBeforeOrder(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskList, int batchNo, global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>> callback, int kind = 0)
        {
            CalcRisk(riskList);
            callback?.Invoke(riskList);
        }

        /// <summary>The switch screen's trial: the results become riskModel's StockOrderHints, which the action shows.</summary>
        public void CalcRiskBeforeOrder(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskList, int temBatchNo, global::System.Action<global::WELVAVEX.Client.DataCenter.RiskModel> doSwitchCommand, global::WELVAVEX.Client.DataCenter.RiskModel riskModel)
        {
            CalcRisk(riskList);
            RiskModel target = riskModel ?? this;
            target.StockOrderHints = new global::System.Collections.ObjectModel.ObservableCollection<RiskCalcModel>(riskList ?? new List<RiskCalcModel>());
            doSwitchCommand?.Invoke(target);
        }

        public void CalcRiskBeforeOrder(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskList, object tempBatchNo, global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>> doCommand, int arg3, object arg4)
        {
            CalcRisk(riskList);
            doCommand?.Invoke(riskList);
        }

        /// <summary>
        /// Sends the risk check (rksecuL.4.7) of each row; the rules the row breaks go into its
        /// RiskList. A row passes (bRiskStatus) unless a rule forbids it (action "4") or the check
        /// itself failed; RiskStatus and RiskDetailMsg say why.
        /// </summary>
        private static void CalcRisk(List<RiskCalcModel> riskList)
        {
            if (riskList == null)
                return;
            var opr = OperatorManager.Instance.GetOperatorInfo();
            foreach (RiskCalcModel risk in riskList)
            {
                var request = new RequestrksecuL_4_7(opr.CommonDTO);
                request.pd_no = risk.Product_No;
                request.asset_acco_no = risk.AssetAccoNo;
                request.exch_group_no = risk.Exch_group_No;
                request.exch_no = risk.Exchange_no;
                request.stock_code = risk.StockCode;
                request.order_dir = risk.Direction;
                request.order_qty = risk.OrderQty;
                request.order_price = risk.LimitPrice;
                request.trig_stage_type = risk.Trig_Stage_Type;
                ResponserksecuL_4_7 response = CommServiceHelper.Ins[Channel.trade].SyncExecute(request);
                if (!response.IsSuccess)
                {
                    risk.RiskList = new List<FuncrksecuL_4_7Model>();
                    risk.bRiskStatus = false;
                    risk.RiskStatus = "风险试算失败";
                    risk.RiskDetailMsg = "风险试算失败" + response.ErrorInfo;
                    continue;
                }
                risk.RiskList = response.DataList ?? new List<FuncrksecuL_4_7Model>();
                List<FuncrksecuL_4_7Model> forbidden = risk.RiskList.Where(r => r.risk_rule_action == "4").ToList();
                risk.bRiskStatus = forbidden.Count == 0;
                risk.RiskStatus = risk.bRiskStatus ? "风险试算通过" : "风险试算未通过";
                risk.RiskDetailMsg = string.Join(";", (risk.bRiskStatus ? risk.RiskList : forbidden).Select(r => r.remark_info ?? r.compli_rules_remark));
            }
        }
        /// <summary>
        /// The switch screen's trial before its strategies: each row is checked, and the callback
        /// gets the rows that passed (their Context is the order).
        /// </summary>
        public void CalcRiskBeforeRisk(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskCalcModels, int batchno, global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>> arg2)
        {
            CalcRisk(riskCalcModels);
            arg2?.Invoke((riskCalcModels ?? new List<RiskCalcModel>()).Where(r => r.bRiskStatus).ToList());
        }
        /// <summary>
        /// Issues the command screens' securities commands (tdsecuL.3.1), after the confirmation
        /// the screen's settings ask for ("befor_confirm"; none when they come from the risk
        /// trial, which the trader already confirmed). Each reply sets the command's number
        /// (Command_id) and ReturnFlag or, when refused, its message (IsError), which goes to the
        /// message log.
        /// </summary>
        public void CommandrConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> infos, object accounts, object calcParam, long batchNo1, bool fromRisk, object configType)
        {
            if (!fromRisk && !ConfirmBeforeCommand(infos, configType as ConfigType?))
                return;
            SendCommands(infos);
        }

        public void CommandrConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> errorRsps, object accounts, object calcParam, long nErrBatch, bool fromRisk, object multiCommandInputParams, bool arg6)
        {
            CommandrConfirm(errorRsps, accounts, calcParam, nErrBatch, fromRisk, multiCommandInputParams);
        }

        /// <summary>
        /// Issues the futures command screen's commands (tdfutuL.3.1), after the confirmation its
        /// settings ask for, as CommandrConfirm does the securities ones.
        /// </summary>
        public void FutuInvestCommandConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> list, object accountGroups, global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> arg2, object calcParam, long totalOrderQty, bool fromRisk, object configType, bool arg7)
        {
            if (!fromRisk && !ConfirmBeforeCommand(list, configType as ConfigType?))
                return;
            var opr = OperatorManager.Instance.GetOperatorInfo();
            foreach (StockCommandInfoRsp info in list)
            {
                var dto = new ReqFunctdfutuL_3_1DTO(opr.CommonDTO);
                dto.co_no = dto.CommonDTO.opor_co_no;
                dto.pd_no = info.Product_No;
                dto.exch_group_no = ToInt(info.Exch_group_No);
                dto.asset_acco_no = ToInt(info.AssetAccoNo);
                dto.exch_no = info.Exchange_no;
                dto.contrc_code = info.StockCode;
                dto.contrc_name = info.StockName;
                dto.contrc_dir = info.ContrcDir;
                dto.hedge_type = info.HedgeType;
                dto.comm_dir = info.Command_dir;
                dto.comm_qty = info.Command_qty;
                dto.comm_limit_price = info.Limit_price;
                dto.limit_actual_price = info.LimitActualPrice;
                dto.comm_batch_no = (int)info.Batch_no;
                dto.comm_executor = info.Command_executor;
                dto.comm_begin_date = info.Command_begin_date;
                dto.comm_begin_time = info.Command_begin_time;
                dto.comm_end_date = info.Command_end_date;
                dto.comm_end_time = info.Command_end_time;
                dto.comm_oper_way = info.Command_oper_way;
                dto.remark_info = info.Comm_Remark_Info;
                SendCommand(opr, dto, info, null);
            }
        }

        /// <summary>
        /// Sends securities commands (tdsecuL.3.1) without asking; replied, when given, gets each
        /// command once its reply (or a failed send) has set its outcome.
        /// </summary>
        internal static void SendCommands(List<StockCommandInfoRsp> infos, Action<StockCommandInfoRsp> replied = null)
        {
            var opr = OperatorManager.Instance.GetOperatorInfo();
            foreach (StockCommandInfoRsp info in infos)
            {
                SendCommand(opr, SecuCommandRequest(opr, info), info, replied);
            }
        }

        /// <summary>Sends one securities command and waits for the reply; true when the server took it.</summary>
        internal static bool SendCommandSync(StockCommandInfoRsp info)
        {
            var opr = OperatorManager.Instance.GetOperatorInfo();
            var dto = SecuCommandRequest(opr, info);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
            string errorMsg = null;
            LDFastMessageAdapter reply = null;
            if (!opr.TradeLogic.SyncSend(dto, ref errorMsg, ref reply))
            {
                CommandFailed(info, errorMsg);
            }
            else
            {
                OnCommandReplied(dto, reply, info);
            }
            reply?.FreeMsg();
            return dto.IsSuccess;
        }

        private static ReqFunctdsecuL_3_1DTO SecuCommandRequest(Operator opr, StockCommandInfoRsp info)
        {
            var dto = new ReqFunctdsecuL_3_1DTO(opr.CommonDTO);
            dto.co_no = dto.CommonDTO.opor_co_no;
            dto.pd_no = info.Product_No;
            dto.exch_group_no = ToInt(info.Exch_group_No);
            dto.asset_acco_no = ToInt(info.AssetAccoNo);
            dto.exch_no = info.Exchange_no;
            dto.stock_code = info.StockCode;
            dto.comm_dir = info.Command_dir;
            dto.comm_qty = info.Command_qty;
            dto.comm_limit_price = info.Limit_price;
            dto.comm_batch_no = (int)info.Batch_no;
            dto.comm_executor = info.Command_executor;
            dto.comm_end_date = info.Command_end_date;
            dto.comm_end_time = info.Command_end_time;
            dto.comm_oper_way = info.Command_oper_way;
            // The command's parameters (account group, quantity type, …) as the screens wrote them.
            dto.remark_info = info.Comm_Remark_Info;
            return dto;
        }

        private static void SendCommand(Operator opr, ReqBaseDTO dto, StockCommandInfoRsp info, Action<StockCommandInfoRsp> replied)
        {
            RowRequests.Send(opr, dto, (req, reply) =>
            {
                OnCommandReplied(req, reply, info);
                replied?.Invoke(info);
            });
        }

        private static void OnCommandReplied(ReqBaseDTO req, LDFastMessageAdapter reply, StockCommandInfoRsp info)
        {
            if (!req.IsSuccess)
            {
                CommandFailed(info, req.ErrorInfo);
                return;
            }
            info.Command_id = (ulong)reply.GetInt64(MessageMapping.TagOf("comm_id"));
            info.ReturnFlag = true;
            info.IsError = false;
            info.OrderMsg = "指令下达成功";
        }

        private static void CommandFailed(StockCommandInfoRsp info, string error)
        {
            info.ReturnFlag = false;
            info.IsError = true;
            info.HasError = true;
            info.OrderMsg = "指令下达失败" + error;
            MessageLogCenter.Instance.AddErrorMessage(info.OrderMsg);
        }

        // Some command row members are untyped (dynamic); unset they are null.
        private static int ToInt(object value)
        {
            return value == null ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// Sends the futures orders (tdfutuL.4.11), after the confirmation the screen's settings ask
        /// for (none when they come from the risk trial, which the trader already confirmed).
        /// </summary>
        public void FutuOrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> testInfos, object arg1, object calcParam, long batchNo_, bool fromRisk, object configType)
        {
            if (!fromRisk && !ConfirmBeforeOrder(testInfos, configType as ConfigType?, batchNo_))
                return;
            var opr = OperatorManager.Instance.GetOperatorInfo();
            foreach (OrderInfo order in testInfos)
            {
                var dto = new ReqFunctdfutuL_4_11DTO(opr.CommonDTO);
                dto.order_oper_way = string.IsNullOrEmpty(order.Order_oper_way) ? OrderOperWay : order.Order_oper_way;
                dto.exch_group_no = order.Exch_group_No;
                dto.asset_acco_no = order.Asset_account_No;
                dto.exch_no = order.Exchange_no;
                dto.contrc_code = order.StockCode;
                dto.contrc_name = order.StockName;
                dto.contrc_dir = order.ContrcDir;
                dto.hedge_type = order.HedgeType;
                dto.order_dir = order.Direction;
                dto.order_qty = order.VolumeTotalOriginal;
                dto.order_price = order.LimitPrice;
                dto.order_batch_no = order.Batch_no;
                Send(opr, dto, order);
            }
        }
        /// <summary>An order's row for the risk trial: its account, code, direction, quantity and price, with the order as Context.</summary>
        public global::WELVAVEX.Client.TradingInfo.RiskCalcModel GetRiskInfo(global::WELVAVEX.Client.DataCenter.OrderInfo item)
        {
            return new RiskCalcModel
            {
                Context = item,
                Product_No = item.Product_No,
                Exch_group_No = item.Exch_group_No,
                AssetAccoNo = item.Asset_account_No,
                Exchange_no = item.Exchange_no,
                StockCode = item.StockCode,
                StockName = item.StockName,
                Direction = item.Direction,
                PriceType = item.PriceType,
                OrderQty = item.VolumeTotalOriginal,
                LimitPrice = item.LimitPrice,
                OrderAmt = item.VolumeTotalOriginal * item.LimitPrice,
            };
        }
        /// <summary>
        /// Sends the securities orders (tdsecuL.4.138), after the confirmation the screen's
        /// settings ask for ("befor_confirm"; none when they come from the risk trial, which the
        /// trader already confirmed). Each reply sets the order's number or, when rejected, its
        /// message, which goes to the message log.
        /// </summary>
        public void OrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> res, object accounts, object calcParam, long opBillNo, bool fromRisk, object configType)
        {
            if (!fromRisk && !ConfirmBeforeOrder(res, configType as ConfigType?, opBillNo))
                return;
            SendSecuOrders(res);
        }

        /// <summary>
        /// Sends securities orders without asking: each as an order (tdsecuL.4.138) or, where
        /// isRepayment says so, as a margin repayment order (tdsecuL.4.130; the margin command
        /// screen's repay and sell-to-repay orders). Each reply sets the order's number or its
        /// message, as OrderConfirm's do.
        /// </summary>
        public static void SendSecuOrders(List<OrderInfo> res, Func<OrderInfo, bool> isRepayment = null)
        {
            var opr = OperatorManager.Instance.GetOperatorInfo();
            foreach (OrderInfo order in res)
            {
                // The two requests carry the same order fields (the repayment one no combination code).
                dynamic dto;
                if (isRepayment != null && isRepayment(order))
                    dto = new ReqFunctdsecuL_4_130DTO(opr.CommonDTO);
                else
                    dto = new ReqFunctdsecuL_4_138DTO(opr.CommonDTO) { combo_code = order.ComboCode, comm_id = order.Command_id };
                dto.order_oper_way = string.IsNullOrEmpty(order.Order_oper_way) ? OrderOperWay : order.Order_oper_way;
                dto.exch_group_no = order.Exch_group_No;
                dto.asset_acco_no = order.Asset_account_No;
                dto.exch_no = order.Exchange_no;
                dto.stock_code = order.StockCode;
                dto.order_dir = order.Direction;
                dto.order_qty = order.VolumeTotalOriginal;
                dto.price_type = order.PriceType;
                dto.order_price = order.LimitPrice;
                dto.order_batch_no = order.Batch_no;
                dto.acco_concat_info = order.Acco_concat_info;
                Send(opr, (ReqBaseDTO)dto, order);
            }
        }

        public void OrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> sendList, object accounts, object calcParam, long totalQty, bool fromRisk, object mult_HKOrder_ViewCenter, bool arg6)
        {
            OrderConfirm(sendList, accounts, calcParam, totalQty, fromRisk, mult_HKOrder_ViewCenter);
        }

        /// <summary>The way of an order that carries none (the screens set their own on the rows), as the margin command screen sends its own.</summary>
        private const string OrderOperWay = "81";

        /// <summary>
        /// Asks the trader to confirm the orders (the plugin base sets this to its message box: the
        /// core can't show one). It gets the question and returns true to send.
        /// </summary>
        public static Func<string, bool?> ConfirmOrders { get; set; }

        /// <summary>
        /// True when the orders may go: the screen's "befor_confirm" is off, or the trader
        /// confirmed them. With confirmation on and no one to ask, nothing is sent.
        /// </summary>
        private static bool ConfirmBeforeOrder(List<OrderInfo> orders, ConfigType? configType, long totalQty)
        {
            if (orders == null || orders.Count == 0)
                return false;
            return ConfirmBeforeSend(configType, "订单", orders.Count, totalQty,
                orders.Select(order => (order.Asset_Account_Name ?? order.Asset_account_No.ToString()) + "  " + order.StockCode
                    + "  方向 " + order.Direction + "  价格 " + order.LimitPrice + "  数量 " + order.VolumeTotalOriginal.ToString("N0")),
                "订单未下达：无法进行下单确认");
        }

        /// <summary>As ConfirmBeforeOrder, for commands: their count, total quantity and rows.</summary>
        private static bool ConfirmBeforeCommand(List<StockCommandInfoRsp> infos, ConfigType? configType)
        {
            if (infos == null || infos.Count == 0)
                return false;
            return ConfirmBeforeSend(configType, "指令", infos.Count, infos.Sum(i => i.Command_qty),
                infos.Select(i => (i.Product_Name ?? i.Product_No.ToString()) + "  " + i.StockCode
                    + "  方向 " + i.Command_dir + "  价格 " + i.Limit_price + "  数量 " + i.Command_qty.ToString("N0")),
                "指令未下达：无法进行指令确认");
        }

        private static bool ConfirmBeforeSend(ConfigType? configType, string what, int count, long totalQty, IEnumerable<string> rows, string noOneToAsk)
        {
            if (configType == null || !ConfigCenter.Instance.GetConfigBool(configType.Value, "befor_confirm", true))
                return true;
            var text = new StringBuilder();
            text.Append(what).Append("笔数：").Append(count).Append("\n").Append(what).Append("总数量：").Append(totalQty.ToString("N0"));
            foreach (string row in rows.Take(20))
                text.Append("\n").Append(row);
            var confirm = ConfirmOrders;
            if (confirm == null)
            {
                MessageLogCenter.Instance.AddErrorMessage(noOneToAsk);
                return false;
            }
            return confirm(text.ToString()) == true;
        }

        /// <summary>
        /// Sends one order; the reply sets its number, or its message when rejected, which goes
        /// to the message log, as does a send that did not go (its request carries the error).
        /// </summary>
        private static void Send(Operator opr, ReqBaseDTO dto, OrderInfo order)
        {
            RowRequests.Send(opr, dto, (req, reply) => OnOrderReplied(req, reply, order));
        }

        private static void OnOrderReplied(ReqBaseDTO req, LDFastMessageAdapter reply, OrderInfo order)
        {
            if (req.IsSuccess)
            {
                order.OrderId = (ulong)reply.GetInt64(MessageMapping.TagOf("order_id"));
                order.OrderMsg = "订单下达成功";
                return;
            }
            OrderFailed(order, req.ErrorInfo);
        }

        private static void OrderFailed(OrderInfo order, string error)
        {
            order.HasError = true;
            order.OrderMsg = "订单下达失败" + error;
            MessageLogCenter.Instance.AddErrorMessage(order.OrderMsg);
        }

        /// <summary>
        /// The risk trial that the screens show before they send: each row is checked (as
        /// CalcRiskBeforeOrder does) and the rows become StockOrderHints, which the risk dialog
        /// (MultiRiskCalcView over this model) lists; its OK sends.
        /// </summary>
        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> infos, int batchNo, int arg2)
        {
            CalcRisk(infos);
            StockOrderHints = new global::System.Collections.ObjectModel.ObservableCollection<RiskCalcModel>(infos ?? new List<RiskCalcModel>());
        }

        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskCalcModels, int nBatch, int arg2, bool arg3, bool arg4, bool arg5)
        {
            ShowCommandInfoRsps(riskCalcModels, nBatch, arg2);
        }

        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> infos, int batchNo, int arg2, bool showOrderTypeMsg, bool showErrInfo)
        {
            ShowCommandInfoRsps(infos, batchNo, arg2);
        }

        /// <summary>The futures screens' trial, as ShowCommandInfoRsps.</summary>
        public void ShowFutuCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> calclateInfos, int batchNo, int arg2, bool arg3)
        {
            ShowCommandInfoRsps(calclateInfos, batchNo, arg2);
        }
        /// <summary>
        /// The switch screen's orders (the sells and buys of one switch), sent as the other order
        /// screens send theirs, after the confirmation its "befor_confirm" (arg3) asks for. True
        /// when they were sent.
        /// </summary>
        public bool SwitchOrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> orderinfolist, global::WELVAVEX.Client.DataCenter.ConfigType configType, int dir, object arg3, object arg4)
        {
            if (orderinfolist == null || orderinfolist.Count == 0)
                return false;
            if (true.Equals(arg3) && !ConfirmBeforeOrder(orderinfolist, configType, orderinfolist.Sum(o => o.VolumeTotalOriginal)))
                return false;
            SendSecuOrders(orderinfolist);
            return true;
        }
    }
}
