/*
 * Holds the settings behind a parameter dialog as bindable properties, most of which raise a
 * change notification through Prism's SetProperty, and only when the new value differs. The
 * constructor fills two separate choice lists, one for buying and one for selling, from a pair of
 * arrays matched by index. DefPriceType is the label-and-value pair held by those lists and by the
 * two selected-entry properties. Its ToString returns the label, so a list shown without a
 * template displays that text. The boolean flags are separate fields, and nothing here keeps any
 * group of them mutually exclusive.
 */
#region Using directives

using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;

#endregion Using directives

namespace WELVAVEX.Client.BondCommand.ParamDialog.Model
{
    public class DlgParamModel : BindableBase
    {
        /// <summary>
        /// PriceKey and PriceValue are paired by position and both hold eleven entries. The
        /// constructor reads PriceValue[i] for every i below PriceKey.Length, so a shorter
        /// PriceValue array would throw IndexOutOfRangeException and a longer one would have its
        /// extra entries ignored.
        /// </summary>
        readonly string[] PriceKey = new string[] { "最新价", "买1", "买2", "买3", "买4", "买5", "卖1", "卖2", "卖3", "卖4", "卖5" };
        readonly string[] PriceValue = new string[] { "0", "11", "12", "13", "14", "15", "21", "22", "23", "24", "25" };

        /// <summary>
        /// Field initializers run before this body, so _defPriceForSales and _defPriceForBuys
        /// already exist here even though they are declared further down.
        /// </summary>
        public DlgParamModel()
        {
            for (int i = 0; i < PriceKey.Length; i++)
            {
                // The lookup skips any label already present, so a repeated label in PriceKey
                // would keep only its first value. With the current distinct labels each list ends
                // with all eleven entries; for example, index 6 yields label "卖1" with value "21".
                if (_defPriceForSales.FirstOrDefault(o => o.PriceKey == PriceKey[i]) == null)
                    _defPriceForSales.Add(new DefPriceType { PriceKey = PriceKey[i], PriceValue = PriceValue[i] });

            }
            // Each loop creates its own DefPriceType objects, so the buy list and the sell list
            // never share an entry, and editing one does not change the other.
            for (int i = 0; i < PriceKey.Length; i++)
            {
                if (_defPriceForBuys.FirstOrDefault(o => o.PriceKey == PriceKey[i]) == null)
                    _defPriceForBuys.Add(new DefPriceType { PriceKey = PriceKey[i], PriceValue = PriceValue[i] });
            }
        }
        private ObservableCollection<DefPriceType> _defPriceForSales = new ObservableCollection<DefPriceType>();

        /// <summary>
        /// Assigning a new collection here raises a change notification, but the constructor's
        /// loops only filled the original collection, so a caller that replaces it must supply the
        /// entries itself.
        /// </summary>
        public ObservableCollection<DefPriceType> DefPriceForSales
        {
            get { return _defPriceForSales; }
            set { SetProperty(ref _defPriceForSales, value, nameof(DefPriceForSales)); }
        }

        /// <summary>
        /// These two auto-properties raise no change notification, so a view bound to them picks up
        /// values set from code only when it reads them again.
        /// </summary>
        public bool CancelCmdAndCancelOrder { get; set; }
        public bool ModCmdAndCancelOrder { get; set; }

        private bool _orderDirBuy;
        public bool OrderDirBuy
        {
            get { return _orderDirBuy; }
            set { SetProperty(ref _orderDirBuy, value, nameof(OrderDirBuy)); }
        }

        private bool _orderDirSale;

        public bool OrderDirSale
        {
            get { return _orderDirSale; }
            set { SetProperty(ref _orderDirSale, value, nameof(OrderDirSale)); }
        }

        private bool _orderDirLast;
        public bool OrderDirLast
        {
            get { return _orderDirLast; }
            set { SetProperty(ref _orderDirLast, value, nameof(OrderDirLast)); }
        }


        private bool _isBuyStock;
        public bool IsBuyStock
        {
            get { return _isBuyStock; }
            set { SetProperty(ref _isBuyStock, value, nameof(IsBuyStock)); }
        }

        private double? _changePriceUint = 0.00;
        public double? ChangePriceUint
        {
            get { return _changePriceUint; }
            // A null input, such as a cleared numeric field, is stored as 0, so once set the
            // property never returns null; the field also starts at 0.
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref _changePriceUint, value, "ChangePriceUint");
            }
        }

        private bool _isSaleStock;
        public bool IsSaleStock
        {
            get { return _isSaleStock; }
            set { SetProperty(ref _isSaleStock, value, nameof(IsSaleStock)); }
        }

        private ObservableCollection<DefPriceType> _defPriceForBuys = new ObservableCollection<DefPriceType>();
        public ObservableCollection<DefPriceType> DefPriceForBuys
        {
            get { return _defPriceForBuys; }
            set { SetProperty(ref _defPriceForBuys, value, nameof(DefPriceForBuys)); }
        }
        private DefPriceType _defPriceForBuy = new DefPriceType();
        public DefPriceType DefPriceForBuy
        {
            // A null field is replaced with a new empty DefPriceType on read, so callers never get
            // null. That replacement raises no change notification, and the default instance has
            // null PriceKey and PriceValue and is not one of the DefPriceForBuys entries.
            get
            {
                if (_defPriceForBuy == null) { _defPriceForBuy = new DefPriceType(); } return _defPriceForBuy;
            }
            set { SetProperty(ref _defPriceForBuy, value, nameof(DefPriceForBuy)); }
        }
        private DefPriceType _defPriceForSale = new DefPriceType();
        public DefPriceType DefPriceForSale
        {
            get
            {
                // Same lazy replacement as DefPriceForBuy, applied to the selling choice, so it
                // has the same silent, notification-free behaviour.
                if (_defPriceForSale == null) { _defPriceForSale = new DefPriceType(); } return _defPriceForSale;
            }
            set { SetProperty(ref _defPriceForSale, value, nameof(DefPriceForSale)); }
        }

        #region 交易前风控参数

        private bool _beforOrderDoRisk;
        public bool BeforOrderDoRisk
        {
            get { return _beforOrderDoRisk; }
            set { SetProperty(ref _beforOrderDoRisk, value, nameof(BeforOrderDoRisk)); }
        }

        #endregion

        #region 交易后风控参数

        private bool _doOrderReCnf;
        public bool DoOrderReAff
        {
            get { return _doOrderReCnf; }
            set { SetProperty(ref _doOrderReCnf, value, nameof(DoOrderReAff)); }
        }

        private bool _doOrderReAffAndFouseAff;
        public bool DoOrderReAffAndFouseAff
        {
            get { return _doOrderReAffAndFouseAff; }
            set { SetProperty(ref _doOrderReAffAndFouseAff, value, nameof(DoOrderReAffAndFouseAff)); }
        }

        private bool _doOrderReAffAndFouseCancel;
        public bool DoOrderReAffAndFouseCancel
        {
            get { return _doOrderReAffAndFouseCancel; }
            set { SetProperty(ref _doOrderReAffAndFouseCancel, value, nameof(DoOrderReAffAndFouseCancel)); }
        }

        #endregion

        #region 委托后风控参数

        private bool _afterorderTips;
        public bool AffterOrderTips
        {
            get { return _afterorderTips; }
            set { SetProperty(ref _afterorderTips, value, nameof(AffterOrderTips)); }
        }

        private bool _affterOrderEmpOrder;
        public bool AffterOrderEmpOrder
        {
            get { return _affterOrderEmpOrder; }
            set { SetProperty(ref _affterOrderEmpOrder, value, nameof(AffterOrderEmpOrder)); }
        }

        private bool _affterOrderEmpCode;
        public bool AffterOrderEmpCode
        {
            get { return _affterOrderEmpCode; }
            set { SetProperty(ref _affterOrderEmpCode, value, nameof(AffterOrderEmpCode)); }
        }

        private bool _affterOrderEmpPrice;
        public bool AffterOrderEmpPrice
        {
            get { return _affterOrderEmpPrice; }
            set { SetProperty(ref _affterOrderEmpPrice, value, nameof(AffterOrderEmpPrice)); }
        }
        #endregion

        #region 展示价格
        private bool _showAllTypeWY;
        public bool ShowAllTypeWY
        {
            get { return _showAllTypeWY; }
            set { SetProperty(ref _showAllTypeWY, value, nameof(ShowAllTypeWY)); }
        }
        private bool _showAllTypeY;
        public bool ShowAllTypeY
        {
            get { return _showAllTypeY; }
            set { SetProperty(ref _showAllTypeY, value, nameof(ShowAllTypeY)); }
        }
        #endregion

        #region 可交易数量
        private bool _avalableQTYWY;
        public bool AvalableQTYWY
        {
            get { return _avalableQTYWY; }
            set { SetProperty(ref _avalableQTYWY, value, nameof(AvalableQTYWY)); }
        }
        private bool _avalableQTYZ;
        public bool AvalableQTYZ
        {
            get { return _avalableQTYZ; }
            set { SetProperty(ref _avalableQTYZ, value, nameof(AvalableQTYZ)); }
        }
        #endregion

        #region 输入数量
        private bool _inputQTYWY;
        public bool InputQTYWY
        {
            get { return _inputQTYWY; }
            set { SetProperty(ref _inputQTYWY, value, nameof(InputQTYWY)); }
        }
        private bool _inputQTYZ;
        public bool InputQTYZ
        {
            get { return _inputQTYZ; }
            set { SetProperty(ref _inputQTYZ, value, nameof(InputQTYZ)); }
        }
        #endregion
    }

    /// <summary>
    /// One selectable entry: PriceKey is the text shown and the text the constructor matches
    /// against, and PriceValue is the string paired with it. Both properties notify on change.
    /// </summary>
    public class DefPriceType : BindableBase
    {
        public DefPriceType()
        {
        }

        private string _pricekey;
        public string PriceKey
        {
            get { return _pricekey; }
            set { SetProperty(ref _pricekey, value, nameof(PriceKey)); }
        }

        private string _pricevalue;
        public string PriceValue
        {
            get { return _pricevalue; }
            set { SetProperty(ref _pricevalue, value, nameof(PriceValue)); }
        }
        public override string ToString()
        {
            return PriceKey;
        }
    }
}
