using System;
using System.Collections.Generic;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Connection
{
    /// <summary>
    /// Sends requests on the operator's trading connection. AsyncSend returns at once: the
    /// callback is subscribed to the request's OnReceviedCallBack and is called once for this
    /// send, on the channel's thread, when the reply comes (IsSuccess from the server's error
    /// number, the error text from the reply) or when the wait times out or the connection is
    /// lost (IsSuccess false, the error text says which, the reply is null); a callback that the
    /// caller unsubscribed in the meantime is not called (without a callback, the request's own
    /// OnReceviedCallBack handlers are raised). SyncSend waits for the reply.
    /// Both return false, with the error text, when the request could not be sent or failed.
    /// Senders pass the error text with out or with ref; both forms are here.
    /// </summary>
    public class TradeLogic
    {
        public const int DefaultTimeout = 10000;

        private const int TimedOut = -2;

        private sealed class Pending
        {
            public ReqBaseDTO Request;
            public Action<ReqBaseDTO, LDFastMessageAdapter> Callback;
        }

        private readonly ConnectionManager connection;
        private readonly object sync = new object();
        private readonly Dictionary<int, Pending> pending = new Dictionary<int, Pending>();

        public TradeLogic(ConnectionManager connection)
        {
            this.connection = connection;
            connection.Adapter.OnReceivedEx += OnReceived;
        }

        public bool AsyncSend(ReqBaseDTO req, out string errorMsg, Action<ReqBaseDTO, LDFastMessageAdapter> callback = null, int timeout = DefaultTimeout)
        {
            string funcId = MessageMapping.FunctionIdOf(req.GetType());
            LDFastMessageAdapter message = MessageMapping.Pack(req);
            if (callback != null)
            {
                req.OnReceviedCallBack += callback;
            }
            int handle;
            lock (sync)
            {
                // The reply can come before AsyncSend returns; OnReceived waits for this lock.
                handle = connection.Adapter.AsyncSend(funcId, message, timeout);
                if (handle > 0)
                {
                    pending[handle] = new Pending { Request = req, Callback = callback };
                }
            }
            message.FreeMsg();
            if (handle > 0)
            {
                errorMsg = "";
                return true;
            }
            if (callback != null)
            {
                req.OnReceviedCallBack -= callback;
            }
            SetResult(req, null, handle, funcId);
            errorMsg = req.ErrorMessage;
            return false;
        }

        public bool AsyncSend<TReq>(TReq req, ref string errorMsg, Action<ReqBaseDTO, LDFastMessageAdapter> callback = null, int timeout = DefaultTimeout)
            where TReq : ReqBaseDTO
        {
            return AsyncSend(req, out errorMsg, callback, timeout);
        }

        /// <summary>
        /// Sends and waits; reply holds the server's answer (the caller frees it) when one came.
        /// </summary>
        public bool SyncSend(ReqBaseDTO req, ref string errorMsg, ref LDFastMessageAdapter reply, int timeout = DefaultTimeout)
        {
            string funcId = MessageMapping.FunctionIdOf(req.GetType());
            LDFastMessageAdapter message = MessageMapping.Pack(req);
            int result = connection.Adapter.SendAndReceive(funcId, message, ref reply, timeout);
            message.FreeMsg();
            SetResult(req, result == 0 ? reply : null, result, funcId);
            errorMsg = req.IsSuccess ? "" : req.ErrorMessage;
            return req.IsSuccess;
        }

        public bool SyncSend<TReq>(TReq req, out string errorMsg, out LDFastMessageAdapter reply, int timeout = DefaultTimeout)
            where TReq : ReqBaseDTO
        {
            errorMsg = "";
            reply = null;
            return SyncSend(req, ref errorMsg, ref reply, timeout);
        }

        private void OnReceived(int hSend, LDFastMessageAdapter reply, int result)
        {
            Pending p;
            lock (sync)
            {
                if (!pending.TryGetValue(hSend, out p))
                {
                    return;
                }
                pending.Remove(hSend);
            }
            SetResult(p.Request, reply, result, MessageMapping.FunctionIdOf(p.Request.GetType()));
            if (p.Callback == null)
            {
                p.Request.RaiseReceived(reply);
            }
            else if (p.Request.IsSubscribed(p.Callback))
            {
                p.Callback(p.Request, reply);
            }
        }

        /// <summary>
        /// The outcome on the request: the server's error number and text when a reply came,
        /// else the channel's result (-2 timed out, -3 not connected or lost, -1 failed).
        /// </summary>
        private static void SetResult(ReqBaseDTO req, LDFastMessageAdapter reply, int result, string funcId)
        {
            if (result == 0 && reply != null)
            {
                req.ErrorCode = reply.GetInt32(MessageMapping.ErrorNoTag);
                req.ErrorInfo = reply.GetString(MessageMapping.ErrorInfoTag);
                req.ErrorDeal = reply.GetString(MessageMapping.ErrorDealTag);
            }
            else
            {
                req.ErrorCode = result;
                req.ErrorInfo = result == TimedOut
                    ? "功能[" + funcId + "]应答超时"
                    : "功能[" + funcId + "]发送失败，与交易服务器的连接已断开";
                req.ErrorDeal = "";
            }
            req.IsSuccess = result == 0 && reply != null && req.ErrorCode == 0;
            req.ErrorMessage = req.ErrorInfo;
        }
    }
}
