using System;
using System.Collections.Generic;
using System.Globalization;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The signed-in operator: the login fields that the login window fills in, the trading
    /// connection (DoConnection) and sign-in (DoLogin), then the operator context that every
    /// request copies (CommonDTO) and the sending path (TradeLogic).
    /// </summary>
    public partial class Operator : IOperator
    {
        public const int ConnectTimeout = 10000;

        public Operator()
        {
            CommonDTO = new CommonDTO();
            TradeConnect = new TradeConnection();
            TradeLogic = new TradeLogic(TradeConnect);
        }

        public dynamic Busi_config_str { get; set; }
        public CommonDTO CommonDTO { get; set; }
        public int InitDate { get; set; }
        public int LastLoginDate { get; set; }
        public string LastLoginIp { get; set; }
        public string LastLoginMac { get; set; }
        public int LastLoginTime { get; set; }
        public string LastOperInfo { get; set; }
        public int LoginDate { get; set; }
        public int LoginTime { get; set; }
        public string OperatorAccount { get; set; }
        public string OperatorName { get; set; }

        /// <summary>
        /// The password as the login window keeps it (PasswordEncryptHelper.EncryptAES).
        /// </summary>
        public string OperatorPwd { get; set; }
        public TradeConnection TradeConnect { get; set; }
        public TradeLogic TradeLogic { get; set; }
        /// <summary>Whether an algorithmic trade's buy is held to the available amount: always (no operator setting turns it off).</summary>
        public bool CheckValidStrategyAmt()
        {
            return true;
        }

        /// <summary>Whether an algorithmic trade's sell is held to the available position: always (no operator setting turns it off).</summary>
        public bool CheckValidStrategyPosi()
        {
            return true;
        }

        /// <summary>
        /// Connects to the trading server of the site configuration (kept open once up).
        /// </summary>
        public bool DoConnection(string clientId, string clientVersion)
        {
            return TradeConnect.Connect(clientId + "trade", ConnectTimeout);
        }

        /// <summary>
        /// Signs OperatorAccount in with OperatorPwd. On success the operator context is this
        /// operator's and the login time and date are today's; on refusal errMsg is the server's
        /// message.
        /// </summary>
        public bool DoLogin(out string errMsg, string clientId, string clientVersion)
        {
            int operatorNo;
            if (!int.TryParse((OperatorAccount ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out operatorNo))
            {
                errMsg = "操作员[" + OperatorAccount + "]不存在";
                return false;
            }
            CommonDTO common = new CommonDTO
            {
                operator_no = operatorNo,
                opor_pwd = PasswordEncryptHelper.DecryptAES(OperatorPwd),
            };
            ReqFuncpubL_1_1DTO req = new ReqFuncpubL_1_1DTO(common)
            {
                client_id = clientId ?? "",
                client_version = clientVersion ?? "",
            };
            LDFastMessageAdapter reply;
            if (!TradeLogic.SyncSend(req, out errMsg, out reply, ConnectTimeout))
            {
                return false;
            }
            reply.FreeMsg();
            common.func_code = "";
            CommonDTO = common;
            DateTime now = DateTime.Now;
            LoginTime = int.Parse(now.ToString("HHmmss", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            InitDate = int.Parse(now.ToString("yyyyMMdd", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return true;
        }

        private readonly object batchLock = new object();
        private int lastBatchNo;

        /// <summary>
        /// A new batch number of the operator's, above every one it handed out before: the time of
        /// day (HHmmss) times 1000 or the last one plus one, whichever is greater, so that a later
        /// sign-in of the same day goes on above the numbers of an earlier one.
        /// </summary>
        private int NextBatchNo()
        {
            int floor = int.Parse(DateTime.Now.ToString("HHmmss", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) * 1000;
            lock (batchLock)
            {
                lastBatchNo = Math.Max(lastBatchNo + 1, floor);
                return lastBatchNo;
            }
        }

        /// <summary>A new command batch number (one batch of commands issued together).</summary>
        public int GetMaxCommandBatchNo()
        {
            return NextBatchNo();
        }

        /// <summary>A new strategy batch number.</summary>
        public int GetMaxStrategyBatchNo()
        {
            return NextBatchNo();
        }

        /// <summary>A new order batch number.</summary>
        public int GetOrderBatchNo()
        {
            return NextBatchNo();
        }

        /// <summary>A new pre-order batch number.</summary>
        public ulong GetPreOrderBatchNo()
        {
            return (ulong)NextBatchNo();
        }

        /// <summary>
        /// The sign-in request (function pubL.1.1): the operator number and password travel in
        /// the operator context; the client's id and version with it.
        /// </summary>
        private sealed class ReqFuncpubL_1_1DTO : ReqBaseDTO
        {
            public ReqFuncpubL_1_1DTO(CommonDTO commonDTO)
                : base(commonDTO)
            {
            }

            public string client_id { get; set; }
            public string client_version { get; set; }
        }
    }
}
