using System;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The core's requests of the screens' sends and the rows' own (RiskModel's orders and commands,
    /// OrderInfo, StrategyInfo, the dialogs), sent on the operator's trading connection.
    /// </summary>
    internal static class RowRequests
    {
        /// <summary>
        /// Sends the request; replied gets it (IsSuccess, ErrorInfo) and the reply when it comes,
        /// or at once, without a reply, when it could not be sent.
        /// </summary>
        public static void Send(ReqBaseDTO dto, Action<ReqBaseDTO, LDFastMessageAdapter> replied)
        {
            Send(OperatorManager.Instance.GetOperatorInfo(), dto, replied);
        }

        /// <summary>As Send, on this operator's connection (a caller sending many fetches it once).</summary>
        public static void Send(Operator opr, ReqBaseDTO dto, Action<ReqBaseDTO, LDFastMessageAdapter> replied)
        {
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
            string errorMsg;
            if (!opr.TradeLogic.AsyncSend(dto, out errorMsg, replied))
            {
                replied(dto, null);
            }
        }

        /// <summary>Sends the request and waits; then replied gets it and the reply, if one came.</summary>
        public static void SendAndWait(ReqBaseDTO dto, Action<ReqBaseDTO, LDFastMessageAdapter> replied)
        {
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
            string errorMsg = null;
            LDFastMessageAdapter reply = null;
            OperatorManager.Instance.GetOperatorInfo().TradeLogic.SyncSend(dto, ref errorMsg, ref reply);
            replied(dto, reply);
            if (reply != null)
            {
                reply.FreeMsg();
            }
        }
    }
}
