using System;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Connection;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// The base of every request to the trading server (ReqFunc…DTO). The request's public
    /// fields and properties are its body; the function id comes from the class name (see
    /// Connection.MessageMapping). TradeLogic sends it and, when the reply comes (or the wait
    /// times out), sets IsSuccess and the error members and calls the callback that the sender
    /// subscribed to OnReceviedCallBack.
    /// </summary>
    public partial class ReqBaseDTO
    {
        public ReqBaseDTO()
            : this(null)
        {
        }

        /// <summary>
        /// Takes a copy of the operator's context with this request's function code.
        /// </summary>
        public ReqBaseDTO(CommonDTO commonDTO)
        {
            CommonDTO = commonDTO == null ? new CommonDTO() : commonDTO.Copy();
            CommonDTO.func_code = MessageMapping.FunctionIdOf(GetType());
        }

        public CommonDTO CommonDTO { get; set; }

        public bool IsSuccess { get; set; }

        /// <summary>
        /// The server's error number (0 on success), or the channel's result when no reply came.
        /// </summary>
        public int ErrorCode { get; set; }

        public string ErrorInfo { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// What the server advises on an error (reply tag 1361).
        /// </summary>
        public string ErrorDeal { get; set; }

        public object HintViewModel { get; set; }

        /// <summary>
        /// Free for the sender, to know its request again in the callback. The members of this
        /// class are never sent.
        /// </summary>
        public int IntTag { get; set; }

        public string StrTag { get; set; }

        public int OperatorID { get; set; }

        /// <summary>
        /// The page size a paged query asked for, to tell whether more rows may follow.
        /// </summary>
        public int ReqCount { get; set; }

        public object begInvokeContext { get; set; }

        public event Action<ReqBaseDTO, LDFastMessageAdapter> OnReceviedCallBack;

        internal bool IsSubscribed(Action<ReqBaseDTO, LDFastMessageAdapter> callback)
        {
            Action<ReqBaseDTO, LDFastMessageAdapter> handlers = OnReceviedCallBack;
            return handlers != null && handlers.GetInvocationList().Contains(callback);
        }

        internal void RaiseReceived(LDFastMessageAdapter reply)
        {
            OnReceviedCallBack?.Invoke(this, reply);
        }
    }
}
