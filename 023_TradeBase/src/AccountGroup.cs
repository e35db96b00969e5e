/*
 * Models a custom account group as an AccountItem that holds a weight ratio and an observable
 * collection of member accounts, with both values assigned through the inherited SetProperty under
 * their property names.
 */
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using System.Collections.ObjectModel;

namespace TradeBase
{
    /// <summary>
    /// 自定义组类
    /// </summary>
    public class AccountGroup : AccountItem
    {
        /// <summary>
        ///  权重系数
        /// </summary>
        private double _weightRatio;
        public double WeightRatio
        {
            get
            {
                return _weightRatio;
            }
            set
            {
                SetProperty(ref _weightRatio, value, "WeightRatio");
            }
        }
        /// <summary>
        /// 属于这个组的账户
        /// </summary>
        private ObservableCollection<AccountItem> _accountInfos = new ObservableCollection<AccountItem>();

        public ObservableCollection<AccountItem> AccountInfos
        {
            get
            {
                return _accountInfos;
            }
            set
            {
                // Assigning replaces the whole collection instance, so items held in the previous
                // collection are not carried into the new one.
                SetProperty(ref _accountInfos, value, "AccountInfos");
            }
        }
    }
}
