/*
 * Holds one account choice (operator, product, exchange group, company and account numbers, with
 * their names) and formats it as display text. The exchange group name is left out of that text
 * when the shared config flag says to hide it.
 */
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.Mvvm;


namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 账根实体
    /// </summary>
    public class AccountInfoModel : BindableBase
    {
        public int OperatorID { get; set; }
        public int Product_No { get; set; }
        public string Product_Name { get; set; }
        public int Exch_group_No { get; set; }
        public string Exch_group_Name { get; set; }
        public int CoNo { get; set; }
        public int AccountNo { get; set; }

        public string AccountName { get; set; }

        /// <summary>
        /// 用来缓存分级基金套利带出来的限价，现要写死在查询账户的时候（一次性）
        /// </summary>
        public double LimitActualPrice { get; set; }

        /// <summary>
        /// For example, product "P1", group "G1" and account "A1" show as "P1-G1-A1", or as "P1-A1"
        /// when ConfigDataCenter.IsNotShowExchangeGroup is true. The flag is read on every call, so
        /// a change shows up at the next display.
        /// </summary>
        public override string ToString()
        {
            if (ConfigDataCenter.IsNotShowExchangeGroup)
            {
                return string.Format("{0}-{1}", Product_Name, AccountName);
            }
            else
            {
                return string.Format("{0}-{1}-{2}", Product_Name, Exch_group_Name, AccountName);
            }
        }
    }
}
