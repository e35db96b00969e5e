/*
 * Wraps an account model as a selectable, bindable row for order entry. The constructor copies the
 * net value and scales the available amount down by 10000; order amount and quantity are filled in
 * later and notify the view through SetProperty. Equality and hashing use only ID, so two rows
 * with the same ID count as one in sets, dictionaries and list lookups. ToString builds the
 * display label from the account's names, and a config flag decides whether the exchange group
 * name appears.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;

namespace WELVAVEX.Client.T0Order
{
  public  class AccountExpand : LDViewModelBase
    {
        /// <summary>
        /// id
        /// </summary>
        private int id;
        /// <summary>
        /// 帐户信息
        /// </summary>
        private AccountModel accountInfo;
        /// <summary>
        /// 净值
        /// </summary>
        private double nav;
        /// <summary>
        /// 订单金额
        /// </summary>
        private double orderAmt;
        /// <summary>
        /// 可用额度
        /// </summary>
        private double availableAmtW;
        /// <summary>
        /// 订单数量
        /// </summary>
        private int orderQty;
        private bool isSelected;

        /// <summary>
        /// newaccountInfo must be non-null, because NAV and Available are read from it at once.
        /// Every new row starts selected.
        /// </summary>
        public AccountExpand(AccountModel newaccountInfo, int id)
        {
            AccountInfo = newaccountInfo;
            ID = id;
            IsSelected = true;

            NAV = AccountInfo.NAV;
            // Available is divided by 10000, so an Available of 250000 gives an AvailableAmtW of
            // 25.
            AvailableAmtW = newaccountInfo.Available / 10000;
        }

        public int ID { get => id; set => id = value; }
        public double NAV { get => nav; set { SetProperty(ref nav, value); } }
        public double OrderAmt { get => orderAmt; set { SetProperty(ref orderAmt, value); } }
        public double AvailableAmtW { get => availableAmtW; set {SetProperty( ref availableAmtW, value); } }
        public int OrderQty { get => orderQty; set { SetProperty(ref orderQty, value); } }
        public AccountModel AccountInfo { get => accountInfo; set => accountInfo = value; }
        public bool IsSelected { get => isSelected; set { SetProperty(ref isSelected, value); } }
       


        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }
        /// <summary>
        /// Matches any AccountExpand with the same ID, even if its account info differs. This keeps
        /// Equals consistent with GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            return  obj is AccountExpand && (obj as AccountExpand).ID == this.ID;
        }

        public override string ToString()
        {
            // When the flag is set, the label is product-account. Otherwise it is product-exchange
            // group-account.
            if (ConfigDataCenter.IsNotShowExchangeGroup)
            {
                return string.Format("{0}-{1}", this.AccountInfo.Product_Name, this.AccountInfo.AssetAccoName);
            }
            else
            {
                return string.Format("{0}-{1}-{2}", this.AccountInfo.Product_Name, this.AccountInfo.ExchGroupName, this.AccountInfo.AssetAccoName);
            }
        }

    }
}
