/*
 * Bindable model of a hedging combination that pairs a futures side with a spot side. Each side
 * has an exchange group, a product and an account, and each of these is stored as a numeric code
 * with a separate display name. Code and name are independent properties, and nothing here keeps
 * them matched. Every setter raises a change notification through BindableBase, and ToString joins
 * the combination number and name.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.CommandOrder
{
    public class HedgingCombinationModel : BindableBase
    {
        /// <summary>
        /// Unsigned 64-bit number of the combination; it starts at 0 until it is set.
        /// </summary>
        private UInt64 _HedgingCombinationNo;
        public UInt64 HedgingCombinationNo
        {
            get { return _HedgingCombinationNo; }
            set
            {
                // Equal values skip SetProperty, so no change notification is raised. The same
                // guard is used in every setter below.
                if (_HedgingCombinationNo != value)
                {
                    this.SetProperty(ref _HedgingCombinationNo, value);
                }
            }
        }
        /// <summary>
        /// Display name of the combination; it is null until set, and != compares the text by
        /// value, not by reference.
        /// </summary>
        private string _HedgingCombinationName;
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
        /// Exchange group code for the futures side; FutuExchangeGroupName holds its display text
        /// separately.
        /// </summary>
        private int _FutuExchangeGroup;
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
        private string _FutuExchangeGroupName;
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
        /// Exchange group code for the spot side, the counterpart of FutuExchangeGroup.
        /// </summary>
        private int _SpotExchangeGroup;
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
        /// Product code and name for the futures side; setting one does not update the other.
        /// </summary>
        private int _FutuProduct;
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
        /// <summary>
        /// Product code and name for the spot side, kept in the same way as the futures pair.
        /// </summary>
        private int _SpotProduct;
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
        /// Account code for the futures side; FutuAccountName carries the text to display.
        /// </summary>
        private int _FutuAccount;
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
        /// Account code and name for the spot side, which pairs with the futures account.
        /// </summary>
        private int _SpotAccount;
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
        /// Returns "number-name": combination 12 with name "Hedge A" gives "12-Hedge A". A null
        /// name becomes empty, so 12 with no name gives "12-".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1}",HedgingCombinationNo,HedgingCombinationName);
        }
    }
}
