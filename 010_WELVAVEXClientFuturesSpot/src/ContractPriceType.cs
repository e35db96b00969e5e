/*
 * Bindable pair of an order price-type number and its display name; each setter raises change
 * notification only when the value differs. ToString returns the name, so a list or combo box
 * bound to these objects shows the name directly.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.Mvvm;


namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 合约报单类型模型
    /// </summary>
    public class ContractPriceType : BindableBase
    {
        int _PriceTypeNo;
        /// <summary>
        /// 报单类型编号
        /// </summary>
        public int PriceTypeNo
        {
            get { return _PriceTypeNo; }
            set
            {
                if (_PriceTypeNo != value)
                {
                    SetProperty(ref _PriceTypeNo, value);
                }
            }
        }

        string _PriceTypeName;
        /// <summary>
        /// 报单类型名称
        /// </summary>
        public string PriceTypeName
        {
            get { return _PriceTypeName; }
            set
            {
                if (_PriceTypeName != value)
                {
                    SetProperty(ref _PriceTypeName, value);
                }
            }
        }

        /// <summary>
        /// Returns PriceTypeName as is, so the text is null until a name has been set.
        /// </summary>
        public override string ToString()
        {
            return PriceTypeName;
        }
    }
}
