/*
 * Holds the settings of an order-parameter dialog as bindable state: default price choices for
 * buying and selling, a price-change step, auto-order time bounds, and a set of boolean switches
 * for order direction, confirmations and what to clear or show after an order. Every property goes
 * through Prism's SetProperty, so a bound view is notified only when a value actually changes. The
 * constructor fills the buy and sell price lists from two parallel arrays. DefPriceType is the
 * item type of those lists and of the selected buy and sell prices. On set, null for a nullable
 * numeric property becomes 0, and the selected-price getters rebuild a blank item when their field
 * is null.
 */
using System.Linq;

using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.Bond.ParamDialog.Model
{
    /// <summary>
    /// Each property setter passes its own name as a string to SetProperty. Renaming a property
    /// without changing that string leaves bindings listening for a name that is never raised.
    /// </summary>
    public class DlgParamModel : BindableBase
    {

        #region 成员
        /// <summary>
        /// 定价key
        /// </summary>
        private string[] PriceKey = new string[] { "最新价", "买1", "买2", "买3", "买4", "买5", "卖1", "卖2", "卖3", "卖4", "卖5" };
        /// <summary>
        /// 定价value
        /// </summary>
        private string[] PriceValue = new string[] { "0", "11", "12", "13", "14", "15", "21", "22", "23", "24", "25" };
        /// <summary>
        /// 卖的默认价格
        /// </summary>
        private ObservableCollection<DefPriceType> _defPriceForSales = new ObservableCollection<DefPriceType>();
        /// <summary>
        /// 改价单位
        /// </summary>
        private double? _changePriceUint=0;
        /// <summary>
        /// 自动下单时间设置上限
        /// </summary>
        private int? _autodotimemax=10;
        /// <summary>
        /// 自动下单时间设置下限
        /// </summary>
        private int? _autodotimemin = 10;
        /// <summary>
        /// 买默认价格列表
        /// </summary>
        private ObservableCollection<DefPriceType> _defPriceForBuys = new ObservableCollection<DefPriceType>();

        /// <summary>
        /// Starts as a blank item whose PriceKey and PriceValue are null, not as one of the
        /// DefPriceForBuys entries. It stays blank until something assigns a selection.
        /// </summary>
        private DefPriceType _defPriceForBuy = new DefPriceType();

        /// <summary>
        /// Like the buy selection, this is a blank item with null key and value until something
        /// assigns it.
        /// </summary>
        private DefPriceType _defPriceForSale = new DefPriceType();

        /// <summary>
        /// These three direction flags are independent fields. Nothing in this class keeps them
        /// mutually exclusive, so any exclusivity has to come from the view or the caller.
        /// </summary>
        private bool _orderDirBuy;
        private bool _orderDirSale;
        private bool _orderDirLast;
        private bool _isBuyStock;
        private bool _isSaleStock;

        private bool _beforOrderDoRisk;
        private bool _doOrderReCnf;//ORDER_STOCK_FAST_CONFIRM  不可自定义
        private bool isBeforCancelConfirm;
        private bool _doOrderReAffAndFouseAff;//如果是警告错误，则ORDER_STOCK_FAST_AFFIRM，否则确认，不可自定义
        private bool _doOrderReAffAndFouseCancel;//FORCE_CANCEL_ORDER 强制撤单。 8998模块下不可自定义；如果是警告错误，则FORCE_CANCEL_ORDER，否则取消
        private bool _afterorderTips;

        private bool _affterOrderEmpOrder;
        private bool _affterOrderEmpCode;
        private bool _affterOrderEmpPrice;

        private bool _showAllTypeWY;
        private bool _showAllTypeY;

        private bool _avalableQTYWY;
        private bool _avalableQTYZ;
        private bool _inputQTYWY;
        private bool _inputQTYZ;
        #endregion

        #region 属性
        /// <summary>
        /// 卖的默认价格
        /// </summary>
        public ObservableCollection<DefPriceType> DefPriceForSales
        {
            get { return _defPriceForSales; }
            set { SetProperty(ref _defPriceForSales, value, "DefPriceForSales"); }
        }
        /// <summary>
        /// 买的方向
        /// </summary>
        public bool OrderDirBuy
        {
            get { return _orderDirBuy; }
            set { SetProperty(ref _orderDirBuy, value, "OrderDirBuy"); }
        }
        /// <summary>
        /// 卖的方向
        /// </summary>
        public bool OrderDirSale
        {
            get { return _orderDirSale; }
            set { SetProperty(ref _orderDirSale, value, "OrderDirSale"); }
        }
        /// <summary>
        /// 默认上次的方向
        /// </summary>
        public bool OrderDirLast
        {
            get { return _orderDirLast; }
            set { SetProperty(ref _orderDirLast, value, "OrderDirLast"); }
        }

        /// <summary>
        /// 买刷新盘口
        /// </summary>
        public bool IsBuyStock
        {
            get { return _isBuyStock; }
            set { SetProperty(ref _isBuyStock, value, "IsBuyStock"); }
        }

        /// <summary>
        /// 改价单位
        /// </summary>
        public double? ChangePriceUint
        {
            get { return _changePriceUint; }
            // A null from the binding, such as a cleared numeric box, is stored as 0, so the
            // property never returns null after a set. It also starts at 0.
            set { if (!value.HasValue) { value = 0; } SetProperty(ref _changePriceUint, value, "ChangePriceUint"); }
        }

        /// <summary>
        /// 自动下单时间设置上限
        /// </summary>
        public int? AutoDoTimeMax
        {
            get { return _autodotimemax; }
            // Null becomes 0 on set. Both bounds start at 10, and neither setter compares them, so
            // setting AutoDoTimeMax to 5 while AutoDoTimeMin is 10 is stored unchanged.
            set { if (!value.HasValue) { value = 0; } SetProperty(ref _autodotimemax, value, "AutoDoTimeMax"); }
        }
        /// <summary>
        /// 自动下单时间设置下限
        /// </summary>
        public int? AutoDoTimeMin
        {
            get { return _autodotimemin; }
            set { if (!value.HasValue) { value = 0; } SetProperty(ref _autodotimemin, value, "AutoDoTimeMin"); }
        }

        /// <summary>
        /// 卖刷新盘口
        /// </summary>
        public bool IsSaleStock
        {
            get { return _isSaleStock; }
            set { SetProperty(ref _isSaleStock, value, "IsSaleStock"); }
        }

        /// <summary>
        /// 买的默认价格
        /// </summary>
        public ObservableCollection<DefPriceType> DefPriceForBuys
        {
            get { return _defPriceForBuys; }
            set { SetProperty(ref _defPriceForBuys, value, "DefPriceForBuys"); }
        }

        /// <summary>
        /// 买的默认价格
        /// </summary>
        public DefPriceType DefPriceForBuy
        {
            get 
            {
                // A null field is replaced with a blank item on read, so bindings reading
                // DefPriceForBuy.PriceKey never go through a null reference. The replacement
                // raises no change notification.
                if (_defPriceForBuy == null)
                {
                    _defPriceForBuy = new DefPriceType();
                }
                return _defPriceForBuy;
            }
            set { SetProperty(ref _defPriceForBuy, value, "DefPriceForBuy"); }
        }
        /// <summary>
        /// 卖的默认价格
        /// </summary>
        public DefPriceType DefPriceForSale
        {
            get 
            {

                // This uses the same null guard as the buy selection: after DefPriceForSale is set
                // to null, the next read returns a new blank item.
                if (_defPriceForSale == null)
                {
                    _defPriceForSale = new DefPriceType();
                }
                return _defPriceForSale; 
            }
            set { SetProperty(ref _defPriceForSale, value, "DefPriceForSale"); }
        }

        /// <summary>
        /// 下单之前先风控校验
        /// </summary>
        public bool BeforOrderDoRisk
        {
            get { return _beforOrderDoRisk; }
            set { SetProperty(ref _beforOrderDoRisk, value, "BeforOrderDoRisk"); }
        }
        /// <summary>
        /// 须再次确认 ORDER_STOCK_FAST_CONFIRM  不可自定义
        /// </summary>
        public bool DoOrderReAff
        {
            // DoOrderReAff reads and writes _doOrderReCnf. The field name differs from the
            // property, but the notification name matches the property.
            get { return _doOrderReCnf; }
            set { SetProperty(ref _doOrderReCnf, value, "DoOrderReAff"); }
        }
        /// <summary>
        /// 下单之前先询问用户是否取消类似的单子
        /// </summary>
        /// <remarks>来源1.x菜单“首页>>参数设置>>交易设置>>提醒选项”中的“下单时，如果此标的有同向未成委托，提醒是否先已取消”</remarks>
        public bool IsBeforCancelConfirm
        {
            get { return isBeforCancelConfirm; }
            set { SetProperty(ref isBeforCancelConfirm, value, "IsBeforCancelConfirm"); }
        }

        /// <summary>
        /// ORDER_STOCK_FAST_AFFIRM,ORDER_STOCK_FAST_CONFIRM 如果是警告错误，则ORDER_STOCK_FAST_AFFIRM，否则确认，不可自定义
        /// </summary>
        public bool DoOrderReAffAndFouseAff
        {
            get { return _doOrderReAffAndFouseAff; }
            set { SetProperty(ref _doOrderReAffAndFouseAff, value, "DoOrderReAffAndFouseAff"); }
        }

        /// <summary>
        /// //FORCE_CANCEL_ORDER 强制撤单。 FORCE_CANCEL_ORDER, CANCEL_ORDER 如果是警告错误，则FORCE_CANCEL_ORDER，否则取消
        /// </summary>
        public bool DoOrderReAffAndFouseCancel
        {
            get { return _doOrderReAffAndFouseCancel; }
            set { SetProperty(ref _doOrderReAffAndFouseCancel, value, "DoOrderReAffAndFouseCancel"); }
        }

        /// <summary>
        /// 弹回申报结果
        /// </summary>
        public bool AffterOrderTips
        {
            get { return _afterorderTips; }
            set { SetProperty(ref _afterorderTips, value, "AffterOrderTips"); }
        }

        /// <summary>
        /// 成功下单后清空代码
        /// </summary>
        public bool AffterOrderEmpOrder
        {
            get { return _affterOrderEmpOrder; }
            set { SetProperty(ref _affterOrderEmpOrder, value, "AffterOrderEmpOrder"); }
        }
        /// <summary>
        /// 成功下单后清空代码
        /// </summary>
        public bool AffterOrderEmpCode
        {
            get { return _affterOrderEmpCode; }
            set { SetProperty(ref _affterOrderEmpCode, value, "AffterOrderEmpCode"); }
        }
        /// <summary>
        /// 成功下单后清空代码
        /// </summary>
        public bool AffterOrderEmpPrice
        {
            get { return _affterOrderEmpPrice; }
            set { SetProperty(ref _affterOrderEmpPrice, value, "AffterOrderEmpPrice"); }
        }

        /// <summary>
        /// 金额显示记录 委托下单未成
        /// </summary>
        public bool ShowAllTypeWY
        {
            get { return _showAllTypeWY; }
            set { SetProperty(ref _showAllTypeWY, value, "ShowAllTypeWY"); }
        }

        /// <summary>
        /// 金额显示记录 其他
        /// </summary>
        public bool ShowAllTypeY
        {
            get { return _showAllTypeY; }
            set { SetProperty(ref _showAllTypeY, value, "ShowAllTypeY"); }
        }

        /// <summary>
        /// 数量显示记录 委托下单未成
        /// </summary>
        public bool AvalableQTYWY
        {
            get { return _avalableQTYWY; }
            set { SetProperty(ref _avalableQTYWY, value, "AvalableQTYWY"); }
        }
        /// <summary>
        /// 数量显示记录 其他
        /// </summary>
        public bool AvalableQTYZ
        {
            get { return _avalableQTYZ; }
            set { SetProperty(ref _avalableQTYZ, value, "AvalableQTYZ"); }
        }

        /// <summary>
        /// 输入数量 委托下单未成
        /// </summary>
        public bool InputQTYWY
        {
            get { return _inputQTYWY; }
            set { SetProperty(ref _inputQTYWY, value, "InputQTYWY"); }
        }
        /// <summary>
        /// 输入数量 其他
        /// </summary>
        public bool InputQTYZ
        {
            get { return _inputQTYZ; }
            set { SetProperty(ref _inputQTYZ, value, "InputQTYZ"); }
        }
        #endregion

        /// <summary>
        /// Builds the two default-price lists from the PriceKey and PriceValue arrays, pairing
        /// entries by index, so both arrays must keep the same length and order.
        /// </summary>
        public DlgParamModel()
        {
            for (int i = 0; i < PriceKey.Length; i++)
            {
                // The lookup only skips a label already added earlier in this loop. With the
                // eleven distinct labels, every one is added, giving eleven items in array order.
                // A repeated label would keep its first value.
                if (this._defPriceForSales.FirstOrDefault(o => o.PriceKey == PriceKey[i]) == null)
                {
                    _defPriceForSales.Add(new DefPriceType() { PriceKey = PriceKey[i], PriceValue = PriceValue[i] });
                }
            }

            // The buy list gets its own DefPriceType instances, so editing an item in one list
            // does not change the matching item in the other.
            for (int i = 0; i < PriceKey.Length; i++)
            {
                if (this._defPriceForBuys.FirstOrDefault(o => o.PriceKey == PriceKey[i]) == null)
                {
                    _defPriceForBuys.Add(new DefPriceType() { PriceKey = PriceKey[i], PriceValue = PriceValue[i] });
                }

            }

        }
    }

    /// <summary>
    /// 默认价格类型
    /// </summary>
    public class DefPriceType : BindableBase
    {
        private string _pricekey;

        public string PriceKey
        {
            get { return _pricekey; }
            set { SetProperty(ref _pricekey, value, "PriceKey"); }
        }

        private string _pricevalue;

        public string PriceValue
        {
            get { return _pricevalue; }
            set { SetProperty(ref _pricevalue, value, "PriceValue"); }
        }

        /// <summary>
        /// Lists and combo boxes that show the item without a template display its PriceKey label
        /// rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return this.PriceKey;
        }
    }
}
