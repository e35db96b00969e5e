using System;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The order and strategy rows' own requests (OrderInfo, StrategyInfo: send, cancel), sent on
    /// the operator's trading connection as RiskModel sends the order screens' orders.
    /// </summary>
    internal static class RowRequests
    {
        /// <summary>
        /// Sends the request; replied gets it (IsSuccess, ErrorInfo) and the reply when it comes,
        /// or at once, without a reply, when it could not be sent.
        /// </summary>
        public static void Send(ReqBaseDTO dto, Action<ReqBaseDTO, LDFastMessageAdapter> replied)
        {
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
            string errorMsg;
            if (!OperatorManager.Instance.GetOperatorInfo().TradeLogic.AsyncSend(dto, out errorMsg, replied))
            {
                replied(dto, null);
            }
        }
    }
}
