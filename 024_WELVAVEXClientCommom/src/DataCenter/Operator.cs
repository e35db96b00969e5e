// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class Operator
    {
        public dynamic Busi_config_str { get; set; }
        public dynamic CommonDTO { get; set; }
        public int InitDate { get; set; }
        public dynamic LastLoginDate { get; set; }
        public dynamic LastLoginIp { get; set; }
        public dynamic LastLoginMac { get; set; }
        public int LastLoginTime { get; set; }
        public dynamic LastOperInfo { get; set; }
        public int LoginTime { get; set; }
        public string OperatorAccount { get; set; }
        public dynamic OperatorName { get; set; }
        public dynamic OperatorPwd { get; set; }
        public bool TradeConnect { get; set; }
        public dynamic TradeLogic { get; set; }
        public bool CheckValidStrategyAmt() { return default; }
        public bool CheckValidStrategyPosi() { return default; }
        public bool DoLogin(out string errMsg, string arg1, string arg2) { errMsg = default; return default; }
        public int GetMaxCommandBatchNo() { return default; }
        public int GetMaxStrategyBatchNo() { return default; }
        public int GetOrderBatchNo() { return default; }
        public ulong GetPreOrderBatchNo() { return default; }
    }
}
