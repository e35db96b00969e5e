using System;
using System.Collections.Generic;
using System.Reflection;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewResponse;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    /// <summary>
    /// Sends a screen's request (a ReqBaseDTO that is an IRequest of its reply type) on the
    /// signed-in operator's trading connection and hands the reply back as that type: the
    /// outcome (IsSuccess, ErrorCode, ErrorInfo) and, where the reply type has a DataList,
    /// its rows read by the tag rule. Ins[channel] and Ins[number] give the same sender.
    /// </summary>
    public partial class CommServiceHelper
    {
        public static CommServiceHelper Ins { get; set; } = new CommServiceHelper();

        public CommServiceHelper this[Channel channel]
        {
            get { return this; }
        }

        public CommServiceHelper this[int channel]
        {
            get { return this; }
        }

        private static TradeLogic Logic
        {
            get { return OperatorManager.Instance.GetOperatorInfo().TradeLogic; }
        }

        /// <summary>
        /// Sends and returns at once; the callback gets the reply (or the failure) once.
        /// </summary>
        public ExecuteResult AsyncExecute<T>(IRequest<T> request, Action<BaseResponse> callback, int timeout = TradeLogic.DefaultTimeout)
            where T : BaseResponse, new()
        {
            ReqBaseDTO req = (ReqBaseDTO)request;
            string errorMsg;
            bool sent = Logic.AsyncSend(req, out errorMsg, (r, reply) => callback?.Invoke(ToResponse<T>(r, reply)), timeout);
            return new ExecuteResult { IsSuccess = sent, ErrorCode = req.ErrorCode.ToString(), ErrorInfo = errorMsg };
        }

        /// <summary>
        /// Sends and waits for the reply.
        /// </summary>
        public T SyncExecute<T>(IRequest<T> request, int timeout = TradeLogic.DefaultTimeout)
            where T : BaseResponse, new()
        {
            ReqBaseDTO req = (ReqBaseDTO)request;
            string errorMsg = "";
            LDFastMessageAdapter reply = null;
            Logic.SyncSend(req, ref errorMsg, ref reply, timeout);
            T response = ToResponse<T>(req, req.IsSuccess ? reply : null);
            reply?.FreeMsg();
            return response;
        }

        private static T ToResponse<T>(ReqBaseDTO req, LDFastMessageAdapter reply)
            where T : BaseResponse, new()
        {
            T response = new T { IsSuccess = req.IsSuccess, ErrorCode = req.ErrorCode, ErrorInfo = req.ErrorInfo };
            PropertyInfo attached = req.GetType().GetProperty("OrigAttachObj");
            if (attached != null)
            {
                response.OrigAttachObj = attached.GetValue(req);
            }
            PropertyInfo rows = typeof(T).GetProperty("DataList");
            if (rows != null && rows.PropertyType.IsGenericType && rows.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
            {
                MethodInfo parse = typeof(MessageMapping).GetMethod("Parse").MakeGenericMethod(rows.PropertyType.GetGenericArguments()[0]);
                rows.SetValue(response, parse.Invoke(null, new object[] { reply }));
            }
            return response;
        }
    }
}
