/*
 * Describes one hedging combination as a bindable object. It holds a UInt64 number and a name,
 * plus a futures side and a spot side, each with an exchange group, a product and an account. Each
 * of those is an int identifier stored next to a separate display name. Every property uses the
 * same setter: equal values are skipped, otherwise SetProperty stores the value and raises
 * PropertyChanged. Nothing links an identifier to its name, so whoever fills the object must set
 * both. ToString joins the number and name for any display that falls back on the object's text.
 */
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.FuturesSpot
{
    public class HedgingCombinationModel : BindableBase
    {
        /// <summary>
        /// UInt64, the type of the HedgingCombination property in both monitor models, so a monitor
        /// row can be matched to this combination by value.
        /// </summary>
        private UInt64 _HedgingCombinationNo;
        /// <summary>
        /// 组合序号
        /// </summary>
        public UInt64 HedgingCombinationNo
        {
            get { return _HedgingCombinationNo; }
            set
            {
                // Unchanged values skip SetProperty, so bound views get no notification for them;
                // the same holds for every setter below.
                if (_HedgingCombinationNo != value)
                {
                    this.SetProperty(ref _HedgingCombinationNo, value);
                }
            }
        }

        /// <summary>
        /// Read by ToString, so a change here alters the displayed text. ToString is not a
        /// property, however, so no notification is raised for it.
        /// </summary>
        private string _HedgingCombinationName;
        /// <summary>
        /// 组合名称
        /// </summary>
        public string HedgingCombinationName
        {
            get { return _HedgingCombinationName; }
            set
            {
                if (_HedgingCombinationName != value)
                {
                    this.SetProperty(ref _HedgingCombinationName, value);
                }
            }
        }

        /// <summary>
        /// The futures and spot members mirror each other: group, product and account, each an int
        /// plus a name.
        /// </summary>
        private int _FutuExchangeGroup;
        /// <summary>
        /// 期指交易组
        /// </summary>
        public int FutuExchangeGroup
        {
            get { return _FutuExchangeGroup; }
            set
            {
                if (_FutuExchangeGroup != value)
                {
                    this.SetProperty(ref _FutuExchangeGroup, value);
                }
            }
        }

        /// <summary>
        /// Stored independently of FutuExchangeGroup; setting the number does not fill this name.
        /// </summary>
        private string _FutuExchangeGroupName;

        /// <summary>
        /// 期指交易组名称
        /// </summary>
        public string FutuExchangeGroupName
        {
            get { return _FutuExchangeGroupName; }
            set
            {
                if (_FutuExchangeGroupName != value)
                {
                    this.SetProperty(ref _FutuExchangeGroupName, value);
                }
            }
        }

        /// <summary>
        /// Spot-side counterpart of FutuExchangeGroup, with the same int-plus-name layout.
        /// </summary>
        private int _SpotExchangeGroup;
        /// <summary>
        /// 现货交易组
        /// </summary>
        public int SpotExchangeGroup
        {
            get { return _SpotExchangeGroup; }
            set
            {
                if (_SpotExchangeGroup != value)
                {
                    this.SetProperty(ref _SpotExchangeGroup, value);
                }
            }
        }
        private string _SpotExchangeGroupName;
        /// <summary>
        /// 现货交易组名称
        /// </summary>
        public string SpotExchangeGroupName
        {
            get { return _SpotExchangeGroupName; }
            set
            {
                if (_SpotExchangeGroupName != value)
                {
                    this.SetProperty(ref _SpotExchangeGroupName, value);
                }
            }
        }
        /// <summary>
        /// Product identifiers are ints, and their names are kept in the paired string properties.
        /// </summary>
        private int _FutuProduct;
        /// <summary>
        ///  期指产品
        /// </summary>
        public int FutuProduct
        {
            get { return _FutuProduct; }
            set
            {
                if (_FutuProduct != value)
                {
                    this.SetProperty(ref _FutuProduct, value);
                }
            }
        }

        private string _FutuProductName;
        /// <summary>
        /// 期指产品 名称
        /// </summary>
        public string FutuProductName
        {
            get { return _FutuProductName; }
            set
            {
                if (_FutuProductName != value)
                {
                    this.SetProperty(ref _FutuProductName, value);
                }
            }
        }

        private int _SpotProduct;
        /// <summary>
        /// 现货产品
        /// </summary>
        public int SpotProduct
        {
            get { return _SpotProduct; }
            set
            {
                if (_SpotProduct != value)
                {
                    this.SetProperty(ref _SpotProduct, value);
                }
            }
        }

        private string _SpotProductName;
        /// <summary>
        /// 现货产品 名称
        /// </summary>
        public string SpotProductName
        {
            get { return _SpotProductName; }
            set
            {
                if (_SpotProductName != value)
                {
                    this.SetProperty(ref _SpotProductName, value);
                }
            }
        }

        /// <summary>
        /// Account identifiers are ints, unlike the UInt64 combination number.
        /// </summary>
        private int _FutuAccount;
        /// <summary>
        /// 期指交易账户
        /// </summary>
        public int FutuAccount
        {
            get { return _FutuAccount; }
            set
            {
                if (_FutuAccount != value)
                {
                    this.SetProperty(ref _FutuAccount, value);
                }
            }
        }

        private string _FutuAccountName;
        /// <summary>
        /// 期指交易账户名称
        /// </summary>
        public string FutuAccountName
        {
            get { return _FutuAccountName; }
            set
            {
                if (_FutuAccountName != value)
                {
                    this.SetProperty(ref _FutuAccountName, value);
                }
            }
        }

        /// <summary>
        /// Spot-side account, set independently of FutuAccount; nothing here checks that the two
        /// differ.
        /// </summary>
        private int _SpotAccount;
        /// <summary>
        /// 现货交易账户
        /// </summary>
        public int SpotAccount
        {
            get { return _SpotAccount; }
            set
            {
                if (_SpotAccount != value)
                {
                    this.SetProperty(ref _SpotAccount, value);
                }
            }
        }

        private string _SpotAccountName;
        /// <summary>
        /// 现货交易账户名称
        /// </summary>
        public string SpotAccountName
        {
            get { return _SpotAccountName; }
            set
            {
                if (_SpotAccountName != value)
                {
                    this.SetProperty(ref _SpotAccountName, value);
                }
            }
        }

        /// <summary>
        /// Overrides object.ToString, so item lists that show objects as text display the number
        /// and name together.
        /// </summary>
        public override string ToString()
        {
            // For number 12 and name "Alpha" this returns "12-Alpha". A null name gives "12-"
            // because string.Format writes a null argument as empty text, and a new instance gives
            // "0-".
            return string.Format("{0}-{1}", HedgingCombinationNo, HedgingCombinationName);
        }

    }
}
