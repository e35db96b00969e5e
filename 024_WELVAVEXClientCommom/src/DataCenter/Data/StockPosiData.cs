using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class StockPosiData
    {
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
        public double BeginQty { get; set; }
        public dynamic Code { get; set; }
        public int codeNo { get; set; }
        public double CommAvailableQty { get; set; }
        public double CommBeginAvailableQty { get; set; }
        public dynamic CostAmt { get; set; }
        public double CurQty { get; set; }
        public int ExchangeNo { get; set; }
        public dynamic ExchNo { get; set; }
        public double HoldQty { get; set; }
        public int InvestType { get; set; }
        public bool IsShow { get; set; }
        public double MarketValue { get; set; }
        public dynamic OfferCloseAlgo { get; set; }
        public double OrderAvailableQty { get; set; }
        public double OrderBeginAvailableQty { get; set; }
        public double RMBMarketValue { get; set; }
        public string StockCode { get; set; }
        public dynamic StrikeCaptQty { get; set; }
        public dynamic StrikeReleasQty { get; set; }
        public dynamic TodayCostAmt { get; set; }
        /// <summary>The position's code (Code), else the code table's entry of its code number.</summary>
        public CodeData GetCode()
        {
            return (Code as CodeData) ?? global::WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.FastFindFirst(codeNo);
        }
        public double BeginHoldQty { get; set; }

        /// <summary>The position's account (Account).</summary>
        public global::WELVAVEX.Client.DataCenter.Data.AccountData GetAccount()
        {
            return Account;
        }

        /// <summary>The position's account's product, asset account and exchange group (null without an account).</summary>
        public ProductData Product
        {
            get { return Account == null ? null : Account.Product; }
        }

        public AssetAccountData AssetAccount
        {
            get { return Account == null ? null : Account.AssetAccount; }
        }

        public ExchGroupData ExchGroup
        {
            get { return Account == null ? null : Account.ExchGroup; }
        }

        /// <summary>The product and asset account numbers of the position's account (0 without an account).</summary>
        public int PdNo
        {
            get { return Account == null ? 0 : (int)Account.Product.No; }
        }

        public int AssetAccoNo
        {
            get { return Account == null ? 0 : (int)Account.AssetAccount.No; }
        }

        /// <summary>The position's seat, asset and fund account, direction (long/short) and contract, as the holding records carry them.</summary>
        public string PartNo { get; set; }
        public string AssetNo { get; set; }
        public string FundAccounts { get; set; }
        public int BSPL { get; set; }
        public string Contrct { get; set; }

        /// <summary>The position's key in PosiDC.StockPosi: its account's product, asset account and exchange group, code and invest type.</summary>
        public global::WELVAVEX.Client.DataCenter.Data.Key.StockPosiKey Key
        {
            get
            {
                return Account == null
                    ? new global::WELVAVEX.Client.DataCenter.Data.Key.StockPosiKey(0, 0, 0, codeNo, InvestType)
                    : new global::WELVAVEX.Client.DataCenter.Data.Key.StockPosiKey((int)Account.Product.No, (int)Account.AssetAccount.No, (int)Account.ExchGroup.No, codeNo, InvestType);
            }
        }
    }
}
