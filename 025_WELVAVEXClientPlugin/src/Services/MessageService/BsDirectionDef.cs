namespace WELVAVEX.ClientPlugin.Services.MessageService
{
    /// <summary>
    /// The command directions (as the futures command screen numbers them too).
    /// </summary>
    public partial class BsDirectionDef
    {
        public const int BUY = 1;
        public const int SELL = 2;
        /// <summary>融资回购</summary>
        public const int FinanceBuy = 3;
        /// <summary>融券回购</summary>
        public const int SecuritySell = 4;
        /// <summary>质押提交</summary>
        public const int PledgeCommit = 21;
        /// <summary>质押转回</summary>
        public const int PledgeUnCommit = 22;
    }
}
