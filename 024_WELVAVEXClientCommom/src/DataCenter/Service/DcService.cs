using System;
using System.Collections.Generic;
using LDsdkDefineEx;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.DataCenter.Service
{
    /// <summary>
    /// The data centers' sending path: Init (after sign-in) takes the signed-in operator's
    /// context and connection, Start (before the loads) forgets the accounts kept from an earlier
    /// sign-in (the loads then keep the new ones), and Query sends a center's query and hands its
    /// rows back.
    /// </summary>
    public partial class DcService
    {
        private Operator signedIn;

        public static global::WELVAVEX.Client.DataCenter.Service.DcService Ins { get; } = new global::WELVAVEX.Client.DataCenter.Service.DcService();

        /// <summary>The signed-in operator's context, which every query copies.</summary>
        public CommonDTO CommonDTO
        {
            get { return Current.CommonDTO; }
        }

        private Operator Current
        {
            get { return signedIn ?? OperatorManager.Instance.GetOperatorInfo(); }
        }

        public void Init()
        {
            signedIn = OperatorManager.Instance.GetOperatorInfo();
        }

        public void Start()
        {
            AccountDC.Ins.Clear();
        }

        /// <summary>
        /// Sends the query and returns at once; done gets (success, error text, rows) once: the
        /// rows of the reply (by MessageMapping), or no rows with the server's error text, the
        /// timeout or the lost connection.
        /// </summary>
        public void Query<T>(ReqBaseDTO req, Action<bool, string, List<T>> done) where T : new()
        {
            string errorMsg;
            Action<ReqBaseDTO, LDFastMessageAdapter> callback = null;
            callback = (r, reply) =>
            {
                r.OnReceviedCallBack -= callback;
                List<T> rows = r.IsSuccess ? MessageMapping.Parse<T>(reply) : new List<T>();
                done(r.IsSuccess, r.IsSuccess ? "" : r.ErrorMessage, rows);
            };
            if (!Current.TradeLogic.AsyncSend(req, out errorMsg, callback))
            {
                done(false, errorMsg, new List<T>());
            }
        }

        /// <summary>
        /// Sends the query and waits: the rows of the reply, or null when it failed (a center's
        /// loader then keeps its rows).
        /// </summary>
        public List<T> QueryNow<T>(ReqBaseDTO req) where T : new()
        {
            string errorMsg = "";
            LDFastMessageAdapter reply = null;
            List<T> rows = Current.TradeLogic.SyncSend(req, ref errorMsg, ref reply) ? MessageMapping.Parse<T>(reply) : null;
            reply?.FreeMsg();
            return rows;
        }
    }
}
