/*
 * Models one row of a three-level product-switch tree: a level-1 account or product row, level-2
 * basket rows beneath it, and level-3 stock rows that hold the actual position and order figures.
 * At levels 1 and 2, quantity and amount properties are computed on every read by summing the
 * children's getters. At levels 2 and 3, asset, NAV and capital properties are read from the
 * parent, so holdings flow upward and capital flows downward. The Update methods fill a row from
 * account, capital, position, quote and basket data; UpdateBasket and UpdateOrther build child
 * rows and link each one back through _parentNode. Setters push change notifications up or down
 * the tree, and flag fields keep the selection and quantity/parameter handlers from feeding back
 * into each other, while GetCommands collects detached copies of selected leaves with positive
 * quantity and GetPosi collects the leaf rows themselves.
 */
namespace TradeBase.BaseInfo
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using WELVAVEX.Client.Contract.Symbol;
    using WELVAVEX.Client.Util;
    using WELVAVEX.Client.DataCenter;
    using System.Windows;
    using WELVAVEX.Client.DataCenter.Data.Basket;
    using WELVAVEX.Client.DataCenter.Data;
    using DC = WELVAVEX.Client.DataCenter.DC;
    using WELVAVEX.Client.DataCenter.DC;
    using TradeBase.ProductSwitchTrade.Center;
    using WELVAVEX.Client.DataCenter.Data.Key;

    /// <summary>
    /// 产品切换界面信息类
    /// </summary>
    public class ProductSwitchInfo : BaseTradeInfo, ISelectedChanged
    {
        #region 构造函数

        /// <summary>
        /// The flag selects command-based or ordinary capital and available-quantity figures:
        /// UpdateCapital, UpdateAccountPosition and UpdateAccountCodeInfo read the command variants
        /// when it is true, and at leaf level AvailableQty and BeginAvailableQty then report the
        /// CommAvailableQty pair. It defaults to true, and GetCommands passes each row's own value
        /// into the copies it makes.
        /// </summary>
        public ProductSwitchInfo(bool iscommand = true)
        {
            IsCommand = iscommand;
        }
        #endregion

        #region 属性

        private int _accountDimension;
        /// <summary>
        /// Written only by the constructor and by Update(CalcChangePosiInfo, int), which forces it
        /// to true.
        /// </summary>
        public bool IsCommand { get; private set; }
        /// <summary>
        /// 帐户维度
        /// </summary>
        public int MyAccountDimension
        {
            // Any row with a linked parent defers to it, so the whole tree reports the root's
            // dimension; with viewLevel at 1 or above the test reduces to whether _parentNode is
            // set. UpdateCapital branches on this value: 2 reads product-wide capital, and any
            // other value reads the single asset account and exchange group.
            get
            {
                if ((this.viewLevel >= 1) && (this._parentNode != null))
                {
                    return _parentNode.MyAccountDimension;
                }
                return _accountDimension;
            }
            set
            {
                _accountDimension = value;
            }
        }

        /// <summary>
        /// 计算价格
        /// </summary>
        public double CalcPrice { get; set; }

        public int ShareDimension;

        private string _reMarkInfo;
        /// <summary>
        /// 备注字段
        /// </summary>
        public Action<string> OnReMarkInfoChanged;
        /// <summary>
        /// Stores the remark and raises the ReMarkInfo notification without calling
        /// OnReMarkInfoChanged, so loading a remark refreshes the view without triggering the
        /// callback that the property setter fires.
        /// </summary>
        public void SetReMarkInfo(string value)
        {
            _reMarkInfo = value;
            base.OnPropertyChanged("ReMarkInfo");
        }
        public string ReMarkInfo
        {
            get { return _reMarkInfo; }
            // The callback sits outside the SetProperty result, so it runs on every assignment,
            // including one that repeats the current value; Update(ProductSwitchInfo) goes through
            // this setter and so calls any subscriber attached to the copy.
            set
            {
                SetProperty(ref _reMarkInfo, value, "ReMarkInfo");
                if (OnReMarkInfoChanged != null)
                {
                    OnReMarkInfoChanged(value);
                }
            }
        }

        private string _isOpen;
        public string IsOpen
        {
            get { return _isOpen; }
            set
            {
                SetProperty(ref _isOpen, value, "IsOpen");
            }
        }

        private string _sendStatus;
        public string SendStatus
        {
            get { return _sendStatus; }
            set
            {
                SetProperty(ref _sendStatus, value, "SendStatus");
            }
        }
        
        #region 股票信息

        /// <summary>
        /// Three-state flag: true or false for a row that is fully on or off, and null for a parent
        /// whose children are mixed (see UpSetIsSelect). Starts false.
        /// </summary>
        private bool? _isSelected = false;
        /// <summary>
        /// 选择标识
        /// </summary>
        public bool? IsSelected
        {
            get
            {
                return _isSelected;
            }
            // Only a real change does anything. SelectChangedHandler is skipped while SetIsSelect
            // holds isMultiChangedSelected up, but the propagation through the tree in
            // OnisSelectedChnaged still runs in both cases.
            set
            {
                if (this.SetProperty(ref this._isSelected, value, "IsSelected"))
                {
                    if (!isMultiChangedSelected)
                    {
                        if (SelectChangedHandler != null)
                        {
                            SelectChangedHandler(this, true);
                        }
                    }
                    OnisSelectedChnaged(value);
                }
            }
        }

        private double _beginQty;
        /// <summary>
        /// 期初数量
        /// </summary>
        public double BeginQty
        {
            // Levels 1 and 2 are aggregates: they ignore their own field and sum the children's
            // getters on every read, so an account row sums its baskets and each basket sums its
            // stock rows. Without SubItems the total is 0. The setter still stores into the field
            // at those levels, but this getter does not return it there.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.BeginQty);
                    }
                    return 0;
                }
                else
                {
                    return this._beginQty;
                }
            }
            set
            {
                SetProperty(ref _beginQty, value, "BeginQty");
            }
        }
        /// <summary>
        /// 卖方向期初数量
        /// </summary>
        public double SellBeginQty
        {
            // At levels 1 and 2 only children whose Dir is SELL are counted. A basket row carries
            // the Dir that UpdateBasket gave it, so an account row's sell total adds whole sell
            // baskets. A leaf returns its own BeginQty whatever its Dir, so the direction filter
            // applies only from the level above.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Where(p => p.Dir == Direction.SELL).Sum(p => p.BeginQty);
                    }
                    return 0;
                }
                else
                {
                    return this._beginQty;
                }
            }
        }
        /// <summary>
        /// 买方向期初数量
        /// </summary>
        public double BuyBeginQty
        {
            // Mirror of SellBeginQty with Direction.BUY: children with BUY totals of 300 and 200
            // plus one SELL child of 100 give 500 here and 100 in SellBeginQty.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Where(p => p.Dir == Direction.BUY).Sum(p => p.BeginQty);
                    }
                    return 0;
                }
                else
                {
                    return this._beginQty;
                }
            }
        }

        private double _currQty;
        /// <summary>
        /// 当前数量
        /// </summary>
        public double CurrQty
        {
            // Same aggregate rule as BeginQty: summed from the children at levels 1 and 2, the
            // stored field at a leaf.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.CurrQty);
                    }
                    return 0;
                }
                else
                {
                    return this._currQty;
                }

            }
            // After storing, the holding value is recomputed from LastPrice and the CurrQty
            // getter, so a leaf with LastPrice 10.5 and a new quantity of 400 gets HoldingAmt
            // 4200. NaN and infinite quantities skip the recompute and leave HoldingAmt as it was.
            // HoldingRatio derives from HoldingAmt, so its binding is told to re-read.
            set
            {
                SetProperty(ref _currQty, value, "CurrQty");
                //——HoldingAmt
                if (!Double.IsNaN(value) && !Double.IsInfinity(value))
                {
                    HoldingAmt = LastPrice * CurrQty;
                    OnPropertyChanged("HoldingRatio");
                }
            }
        }
        /// <summary>
        /// 卖方向当前数量
        /// </summary>
        public double SellCurrQty
        {
            // Direction-filtered sum of CurrQty at levels 1 and 2; a leaf returns its own quantity
            // with no direction check.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Where(p => p.Dir == Direction.SELL).Sum(p => p.CurrQty);
                    }
                    return 0;
                }
                else
                {
                    return this._currQty;
                }
            }
        }
        /// <summary>
        /// 买方向当前数量
        /// </summary>
        public double BuyCurrQty
        {
            // Buy-side counterpart of SellCurrQty under the same rules.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Where(p => p.Dir == Direction.BUY).Sum(p => p.CurrQty);
                    }
                    return 0;
                }
                else
                {
                    return this._currQty;
                }
            }
        }

        private double _holdingAmt;
        /// <summary>
        /// 持仓市值
        /// </summary>
        public double HoldingAmt
        {
            // At a leaf this returns the value last computed by the CurrQty or LastPrice setter,
            // or last assigned directly. At levels 1 and 2 those stored values are ignored in
            // favour of the children's sum.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.HoldingAmt);
                    }
                    return 0;
                }
                else
                {
                    return _holdingAmt;
                }
            }
            set { SetProperty(ref _holdingAmt, value, "HoldingAmt"); }
        }
        //RMB持仓市值
        public double RMBHoldingAmt
        {
            // A leaf converts its holding value with Rate, which UpdateCodeInfo fetches for the
            // row's account, exchange and currency and which starts at 1; 5000 at Rate 0.9 gives
            // 4500. Levels 1 and 2 add up their children's converted values, so mixed currencies
            // are summed only after conversion.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.RMBHoldingAmt);
                    }
                    return 0;
                }
                else
                {
                    return HoldingAmt * Rate;
                }
            }
        }

        private double _holdingRatio;
        /// <summary>
        /// 持仓市值占比
        /// </summary>
        public double HoldingRatio
        {
            // Computed on every read as the converted holding value over ReferNav, which levels 2
            // and 3 take from the parent: 4500 against a ReferNav of 1,000,000 gives 0.0045. A
            // ReferNav of 0 gives an infinite or NaN result from the double division, not an
            // exception. The setter stores a field that this getter does not read.
            get
            {
                return RMBHoldingAmt / ReferNav;
            }
            set
            {
                SetProperty(ref _holdingRatio, value, "HoldingRatio");
            }    
        }



        private double _commAvailableQty;
        /// <summary>
        /// 传统可用数量
        /// </summary>
        public double CommAvailableQty
        {
            // The sum reads the children's getters, so an account row sums its baskets, which in
            // turn sum the leaves that own the values.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.CommAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    return _commAvailableQty;
                }
            }
            set
            {
                SetProperty(ref _commAvailableQty, value, "CommAvailableQty");
            }
        }

        private double _commBeginAvailableQty;
        /// <summary>
        /// 传统可用起初数量
        /// </summary>
        public double CommBeginAvailableQty
        {
            get
            {

                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.CommBeginAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    return _commBeginAvailableQty;
                }
            }
            set
            {
                SetProperty(ref _commBeginAvailableQty, value, "CommBeginAvailableQty");
            }
        }

        /// <summary>
        /// 传统买方向可用数量
        /// </summary>
        public double CommBuyAvailableQty
        {
            // Direction-filtered sum of CommAvailableQty at levels 1 and 2; a leaf returns its own
            // stored value with no direction check, like the other buy/sell split properties.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Where(p => p.Dir == Direction.BUY).Sum(p => p.CommAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    return _commAvailableQty;
                }
            }
        }

        /// <summary>
        /// 传统卖方向可用数量
        /// </summary>
        public double CommSellAvailableQty
        {
            // Sell-side counterpart of CommBuyAvailableQty under the same rules.
            get
            {

                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Where(p => p.Dir == Direction.SELL).Sum(p => p.CommAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    return _commAvailableQty;
                }
            }
        }


        /// <summary>
        /// Dynamic available quantity, filled from position data by the UpdatePosition overloads
        /// and UpdateAccountPosition.
        /// </summary>
        private double _orderAvailableQty;
        /// <summary>
        /// 动态可用数量
        /// </summary>
        public double OrderAvailableQty
        {
            get
            {
                // Dynamic available quantity, summed from the children's getters at levels 1 and 2.
                // AvailableQty uses it only indirectly; the IsCommand path switches to
                // CommAvailableQty.
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.OrderAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    return _orderAvailableQty;
                }
            }
            set
            {
                SetProperty(ref _orderAvailableQty, value, "OrderAvailableQty");
            }
        }

        private double _orderBeginAvailableQty;
        /// <summary>
        /// 动态可用起初数量
        /// </summary>
        public double OrderBeginAvailableQty
        {
            get
            {

                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.OrderBeginAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    return _orderBeginAvailableQty;
                }
            }
            set
            {
                SetProperty(ref _orderBeginAvailableQty, value, "OrderBeginAvailableQty");
            }
        }

        /// <summary>
        /// 动态买方向可用数量
        /// </summary>
        public double OrderBuyAvailableQty
        {
            // Buy/sell split of OrderAvailableQty under the same rule as the other directional
            // properties: filtered by child Dir at levels 1 and 2, the unfiltered own value at a
            // leaf.
            get
            {

                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Where(p => p.Dir == Direction.BUY).Sum(p => p.OrderAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    return _orderAvailableQty;
                }
            }
        }

        /// <summary>
        /// 动态卖方向可用数量
        /// </summary>
        public double OrderSellAvailableQty
        {
            get
            {

                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Where(p => p.Dir == Direction.SELL).Sum(p => p.OrderAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    return _orderAvailableQty;
                }
            }
        }

        private double _availableQty; 
        /// <summary>
        /// 可用数量
        /// </summary>
        public double AvailableQty
        {
            // At a leaf the source depends on IsCommand: true returns CommAvailableQty, false
            // returns the field written by this setter. Levels 1 and 2 sum the children's
            // AvailableQty, so the total respects each leaf's own choice.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.AvailableQty);
                    }
                    return 0;
                }
                else
                {
                    if (IsCommand)
                    {
                        return CommAvailableQty;
                    }
                    return _availableQty;
                }

            }
            set
            {
                SetProperty(ref _availableQty, value, "AvailableQty");
            }
        }

        private double _beginavailableQty;
        /// <summary>
        /// 期初可用
        /// </summary>
        public double BeginAvailableQty
        {
            // Same structure as AvailableQty, paired with CommBeginAvailableQty for command rows.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.BeginAvailableQty);
                    }
                    return 0;
                }
                else
                {
                    if (IsCommand)
                    {
                        return CommBeginAvailableQty;
                    }
                    return _beginavailableQty;
                }

            }
            set
            {
                SetProperty(ref _beginavailableQty, value, "BeginAvailableQty");
            }
        }

        /// <summary>
        /// Basket identifiers, set by UpdateBasket from the basket record; UpdateOrther sets only
        /// the name, to 其他.
        /// </summary>
        private ulong _basketNo;
        /// <summary>
        /// 篮子编号
        /// </summary>
        public ulong BasketNo
        {
            get { return _basketNo; }
            set
            {
                SetProperty(ref _basketNo, value, "BasketNo");
            }
        }

        private string _basketName;
        /// <summary>
        /// 篮子名称
        /// </summary>
        public string BasketName
        {
            get { return _basketName; }
            set
            {
                SetProperty(ref _basketName, value, "BasketName");
            }
        }

        private double _composQty;
        /// <summary>
        /// 篮子数量
        /// </summary>
        public double ComposQty
        {
            // Only a basket row (level 2) with SubItems sums its components; a level-1 row and a
            // leaf return their stored field. Leaves get this value from UpdateBasket, which uses
            // the replacement quantity when the replacement code was taken.
            get
            {
                if ((this.viewLevel == 2) && (this.SubItems != null))
                {
                    return this.SubItems.Sum(p => p.ComposQty);
                }
                else
                {
                    return this._composQty;
                }
            }
            set { SetProperty(ref _composQty, value, "ComposQty"); }
        }

        private double _composRatio;
        /// <summary>
        /// 篮子权重
        /// </summary>
        public double ComposRatio
        {
            // Summed only at level 2, like ComposQty. Leaves always receive the component's own
            // ComposRatio, even when the replacement code was used.
            get
            {
                if ((this.viewLevel == 2) && (this.SubItems != null))
                {
                    return this.SubItems.Sum(p => p.ComposRatio);
                }
                else
                {
                    return this._composRatio;
                }
            }
            set { SetProperty(ref _composRatio, value, "ComposRatio"); }
        }

        /// <summary>
        /// 权重类型
        /// </summary>
        public int WeightType { get; set; }

        /// <summary>
        /// 篮子总权重，权重方式的分母
        /// </summary>
        public double TotalBaksketRatio { get; private set; }

        private double _lastPrice;
        /// <summary>
        /// 昨日收盘价
        /// </summary>
        public double LastPrice
        {
            get { return _lastPrice; }
            // When the new price is a finite number, HoldingAmt is recomputed with the CurrQty
            // getter: price 12 with 300 held gives 3600. This setter does not announce
            // HoldingRatio.
            set {
                SetProperty(ref _lastPrice, value, "LastPrice");
                if (!Double.IsNaN(value) && !Double.IsInfinity(value))
                {
                    HoldingAmt = LastPrice * CurrQty;
                }
            }
        }

        /// <summary>
        /// 篮子的总市值，篮子的
        /// </summary>
        public double BasketNav { get; private set; }

        /// <summary>
        /// 当前权重市值，总资产
        /// </summary>
        public double UnitBasketNav
        {
            // Value of one unit of basket weight: BasketNav 1,000,000 with TotalBaksketRatio 200
            // gives 5000. A basket whose weights total 0 or less, including one with no usable
            // components, returns 0 instead of dividing. BasketNav is set on the basket row only,
            // so a leaf reads 0 here.
            get
            {
                if (TotalBaksketRatio > 0)
                    return BasketNav / TotalBaksketRatio;
                return 0;
            }
        }

        /// <summary>
        /// 篮子成份股的市值
        /// </summary>
        public double BasketSecurityNav
        {
            // Per-component market value in converted units. With WeightType 1 the component
            // quantity is multiplied by LastPrice and Rate; otherwise the component ratio is.
            // ComposQty 500, LastPrice 20 and Rate 1 give 10,000. UpdateBasket sums this over the
            // children into BasketNav, so LastPrice and Rate must already be loaded.
            get
            {
                if (WeightType == 1)
                    return ComposQty * LastPrice * Rate;
                else
                    return ComposRatio * LastPrice * Rate;
            }
        }

        private double _referNav;
        /// <summary>
        /// 参考期份额,总资产允许信用或者资金多少
        /// </summary>
        public double ReferNav
        {
            // Levels 2 and 3 read through to the parent, recursively up to the root, and return 0
            // when no parent is linked; only other levels use their own field.
            // UpdateAccountInfo(AccountItem, int) picks the product or exchange group NAV as this
            // value.
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.ReferNav;
                    }
                    return 0;
                }
                else
                {
                    return _referNav;
                }
            }
            // The notifications reach this row and every descendant, so baskets and leaves, whose
            // getters read through to this value, refresh both their ReferNav and HoldingRatio
            // bindings.
            set
            {
                SetProperty(ref _referNav, value, "ReferNav");
                NotifyChildNode("ReferNav");
                NotifyChildNode("HoldingRatio");
            }
        }

        private double _nav;
        /// <summary>
        /// 参考期份额
        /// </summary>
        public double Nav
        {
            // Nav and the asset and NAV figures below follow the same read-through rule: only a
            // row not at level 2 or 3 keeps its own copy, and an unlinked lower row reads 0.
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.Nav;
                    }
                    return 0;
                }
                else
                {
                    return _nav;
                }
            }
            set
            {
                SetProperty(ref _nav, value, "Nav");
            }
        }

        private double _prodNav;
        /// <summary>
        /// 产品起初份额
        /// </summary>
        public double ProdNav
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.ProdNav;
                    }
                    return 0;
                }
                else
                {
                    return _prodNav;
                }
            }
            set
            {
                SetProperty(ref _prodNav, value, "ProdNav");
            }
        }

        private double _beginNav; 
        /// <summary>
        /// 期初份额
        /// </summary>
        public double BeginNav
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.BeginNav;
                    }
                    return 0;
                }
                else
                {
                    return _beginNav;
                }
            }
            // This setter and the other plain asset setters below store the field without raising
            // a change notification, so a bound view sees the new value only when something else
            // notifies or rebinds.
            set { _beginNav = value; }
        }

        private double _firstAsset;
        /// <summary>
        /// 组合初始资产
        /// </summary>
        public double FirstAsset
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.FirstAsset;
                    }
                    return 0;
                }
                else
                {
                    return _firstAsset;
                }
            }
            set { _firstAsset = value; }
        }

        private double _prodFirstAsset;
        /// <summary>
        /// 产品初始资产
        /// </summary>
        public double ProdFirstAsset
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.ProdFirstAsset;
                    }
                    return 0;
                }
                else
                {
                    return _prodFirstAsset;
                }
            }
            set { _prodFirstAsset = value; }
        }

        private double _allAsset;
        /// <summary>
        /// 总资产（净资产+借券资产+融资资产）
        /// </summary>
        public double AllAsset
        {
            // The update methods build the stored value as exchange group NAV plus total financing
            // debt plus total loan debt; 800 + 150 + 50 gives 1000.
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.AllAsset;
                    }
                    return 0;
                }
                else
                {
                    return _allAsset;
                }
            }
            set { _allAsset = value; }
        }

        private double _prodBeginNav;
        /// <summary>
        /// 产品期初份额
        /// </summary>
        public double ProdBeginNav
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.ProdBeginNav;
                    }
                    return 0;
                }
                else
                {
                    return _prodBeginNav;
                }
            }
            set { _prodBeginNav = value; }
        }

        private double _evaNav;
        /// <summary>
        /// 评估净资产
        /// </summary>
        public double EvaNav
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.EvaNav;
                    }
                    return 0;
                }
                else
                {
                    return _evaNav;
                }
            }
            set { _evaNav = value; }
        }

        private double _beginEvaNav;
        /// <summary>
        /// 期初评估净资产
        /// </summary>
        public double BeginEvaNav
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.BeginEvaNav;
                    }
                    return 0;
                }
                else
                {
                    return _beginEvaNav;
                }
            }
            set { _beginEvaNav = value; }
        }

        private double _evaProdNav;
        /// <summary>
        /// 产品评估净资产
        /// </summary>
        public double EvaProdNav
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.EvaProdNav;
                    }
                    return 0;
                }
                else
                {
                    return _evaProdNav;
                }
            }
            set { _evaProdNav = value; }
        }

        private double _beginEvaProdNav;
        /// <summary>
        /// 产品期初评估净资产
        /// </summary>
        public double BeginEvaProdNav
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.BeginEvaProdNav;
                    }
                    return 0;
                }
                else
                {
                    return _beginEvaProdNav;
                }
            }
            set { _beginEvaProdNav = value; }
        }

        private double available;
        /// <summary>
        /// 可用金额
        /// </summary>
        public double Available
        {
            // Capital figures follow the same read-through rule, so lower rows see the root's
            // value. The private setter raises a notification only on the row it runs on, and
            // UpdateCapital then calls NotifyChildNode so descendants refresh too.
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.Available;
                    }
                    return 0;
                }
                else
                {
                    return available;
                }
            }
            private set
            {
                SetProperty(ref available, value, "Available");
            }
        }

        /// <summary>
        /// 参考可用余额（扣除预估费用）
        /// </summary>
        public double ReferAvailable
        {
            // Divides out an estimated fee rate that is read from configuration on every access
            // and expressed per thousand: with a setting of 3, an Available of 100,500 becomes
            // 100,500 / 1.003, about 100,199.4. With the setting at 0 the value is unchanged.
            get
            {
                return Available / (1 + ConfigCenter.Instance.GetConfigDouble(ConfigType.CSharp, "estimated_rate", 0) / 1000);
            }
        }

        private double beginavailable;
        /// <summary>
        /// 期初金额
        /// </summary>
        public double BeginAvailable
        {
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.BeginAvailable;
                    }
                    return 0;
                }
                else
                {
                    return beginavailable;
                }
            }
            private set
            {
                SetProperty(ref beginavailable, value, "BeginAvailable");
            }
        }

        /// <summary>
        /// 参考期初金额（扣除预估费用）
        /// </summary>
        public double ReferBeginAvailable
        {
            get
            {
                // Applies the same per-thousand fee adjustment as ReferAvailable to
                // BeginAvailable.
                return BeginAvailable / (1 + ConfigCenter.Instance.GetConfigDouble(ConfigType.CSharp, "estimated_rate", 0) / 1000);
            }
        }

        /// <summary>
        /// 权重比率，决定权重计算出来的是金额还是数量
        /// </summary>
        public double WeightRatio { get; set; }
        #endregion

        #region 交易数量信息

        /// <summary>
        /// 组合单位，目标市值的时候是否禁用输入框
        /// </summary>
        private bool isNumEnabled;
        public bool IsNumEnabled
        {
            get { return isNumEnabled; }
            // Written only by the StrQtyTypeInfo and QtyParameter switches: false for the 绝对数量 and
            // 预留金额 types, true for all others.
            private set
            {
                SetProperty(ref isNumEnabled, value, "IsNumEnabled");
            }
        }

        /// <summary>
        /// 目标市值时，是否允许输入参数
        /// </summary>
        private Visibility isParameterEdit = Visibility.Visible;
        public Visibility IsParameterEdit
        {
            get { return isParameterEdit; }
            set
            {
                SetProperty(ref isParameterEdit, value, "IsParameterEdit");
            }
        }

        /// <summary>
        /// Starts at 1 and is replaced with the code record's MinUnit by UpdateCodeInfo and
        /// Update(CalcChangePosiInfo, int).
        /// </summary>
        private int _qtyMinUnit = 1;
        /// <summary>
        /// 委托最小单位
        /// </summary>
        public int QtyMinUnit
        {
            get { return _qtyMinUnit; }
            set
            {
                SetProperty(ref _qtyMinUnit, value, "QtyMinUnit");
            }
        }
        /// <summary>
        /// 可交易的最小数量
        /// </summary>
        public double MinQty { get; set; }

        private double _amt;
        /// <summary>
        /// 下单金额
        /// </summary>
        public double Amt
        {
            // Same aggregate rule as the quantities: summed from the children at levels 1 and 2,
            // the stored order amount at a leaf.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.Amt);
                    }
                    return 0;
                }
                else
                {
                    return _amt;
                }
            }
            set
            {
                SetProperty(ref _amt, value, "Amt");
            }
        }
        /// <summary>
        /// 卖出金额
        /// </summary>
        public double SellAmt
        {
            // At a leaf the order amount counts only when the row's Dir is SELL; otherwise the
            // result is 0. Levels 1 and 2 sum the children's SellAmt rather than filtering by the
            // children's Dir, so the direction test always happens at the leaves, and a SELL
            // basket holding BUY leaves contributes 0 here.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.SellAmt);
                    }
                    return 0;
                }
                else
                {
                    if (this.Dir == Direction.SELL)
                    {
                        return _amt;
                    }
                    return 0;
                }
            }
        }
        /// <summary>
        /// 买入金额
        /// </summary>
        public double BuyAmt
        {
            // Mirror of SellAmt: a leaf counts its amount only when Dir is BUY, and aggregate rows
            // sum the children's BuyAmt.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.BuyAmt);
                    }
                    return 0;
                }
                else
                {
                    if (this.Dir == Direction.BUY)
                    {
                        return _amt;
                    }
                    return 0;
                }
            }
        }

        private double _beginAmt;
        /// <summary>
        /// 可开仓金额
        /// </summary>
        public double BeginAmt
        {
            // Unlike Amt, this is a capital figure and follows the parent read-through rule of
            // levels 2 and 3; UpdateCapital fills it on the root and notifies descendants.
            get
            {
                if ((this.viewLevel == 3) || (this.viewLevel == 2))
                {
                    if (this._parentNode != null)
                    {
                        return this._parentNode.BeginAmt;
                    }
                    return 0;
                }
                else
                {
                    return _beginAmt;
                }
            }
            set
            {
                SetProperty(ref _beginAmt, value, "BeginAmt");
            }
        }

        /// <summary>
        /// 是否需要由委托数量变化引起下单参数变化
        /// </summary>
        public bool IsNeedChangeQtyParameter = true;

        /// <summary>
        /// 委托数量变化时是否需要通知
        /// </summary>
        public bool IsNeedNotifyChangeOrderQty = true;

        /// <summary>
        /// 安静地设置值，主要用作四舍五入后，避免当前委托表格多条记录循环重算
        /// </summary>
        /// <param name="value"></param>
        public void QuietSetQty(long value)
        {
            // With the flag down, the Qty setter still stores the value, recomputes Amt and raises
            // QtyChangedHandler, but it skips the parent Qty/Amt notifications and
            // QtyChangeParameterHandler, so a rounded quantity does not start another round of
            // parameter and quantity recalculation. The flag is set back to true afterwards
            // regardless of its earlier value.
            IsNeedNotifyChangeOrderQty = false; //关闭四舍势必引起交易数量变化，此时不运行通知
            Qty = value;
            IsNeedNotifyChangeOrderQty = true;
        }

        /// <summary>
        /// 交易数量是否可编辑
        /// </summary>
        private bool _isQtyInputEnable;
        public bool IsQtyInputEnable
        {
            // Computed from viewLevel alone: aggregate rows at levels 1 and 2 are read-only
            // because their Qty is a sum, and any other level is editable. The setter only raises
            // a notification.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set { SetProperty(ref _isQtyInputEnable, value, "IsQtyInputEnable"); }
        }

        /// <summary>
        /// Leaf quantity; read directly by GetSumSubItemQty, GetCommands and QtyChanged, and
        /// written directly by Update(CalcChangePosiInfo, int) without going through the setter.
        /// </summary>
        private long qty;
        /// <summary>
        /// 交易数量
        /// </summary>
        public long Qty
        {
            // Aggregate rows return the long sum of their children's Qty getters; a leaf returns
            // its own field.
            get
            {
                if ((this.viewLevel == 1) || (this.viewLevel == 2))
                {
                    if (this.SubItems != null)
                    {
                        return this.SubItems.Sum(p => p.Qty);
                    }
                    return 0;
                }
                else
                {
                    return qty;
                }
            }
            // Steps run only on a real change. Amt becomes value times CalcPrice (300 at 10.5
            // gives 3150), and QtyChangedHandler then always fires. When notification is enabled,
            // Qty and Amt are announced on this row and every ancestor so aggregate totals
            // refresh. QtyChangeParameterHandler runs with IsNeedChangeQtyParameter lowered, so a
            // QtyParameter it writes back does not fire ParamChangedHandler and recompute the
            // quantity again.
            set
            {
                if (this.SetProperty(ref qty, value, "Qty"))
                {
                    Amt = value * CalcPrice;
                    if (QtyChangedHandler != null)
                    {
                        QtyChangedHandler(this, true);
                    }
                    //IsNeedNotifyChangeOrderQty决定委托数量变化是否需要重算组合份额和触发ParamChangedHandler
                    if (IsNeedNotifyChangeOrderQty)
                    {
                        NotifyParentNode("Qty");
                        NotifyParentNode("Amt");
                    }
                    if (IsNeedNotifyChangeOrderQty && QtyChangeParameterHandler != null)
                    {
                        IsNeedChangeQtyParameter = false;
                        QtyChangeParameterHandler(this, true);
                        IsNeedChangeQtyParameter = true;
                    }
                }
            }
        }

        /// <summary>
        /// Source quantity recorded by Update(ProductSwitchInfo) before the copy's Qty is set.
        /// </summary>
        public long OldQty=0;

        /// <summary>
        /// 是否由用户修改了下单数量。非程序计算
        /// </summary>
        private bool _qtyChanged;
        public bool QtyChanged
        {
            // True whenever qty differs from OldQty, for example OldQty 300 and qty 400; the
            // setter only raises a notification and does not affect this result.
            get { return qty != OldQty; }
            set { SetProperty(ref _qtyChanged, value, "QtyChanged"); }
        }

        /// <summary>
        /// Starts at 0, and the setter turns null back into 0, so it never holds null in practice.
        /// </summary>
        private double? qtyParameter=0;
        /// <summary>
        /// 交易参数
        /// </summary>
        public double? QtyParameter
        {
            get
            {
                return qtyParameter;
            }
            // Null becomes 0 first. NaN and infinity are turned into 0 before the decimal cast,
            // which would throw on them. Rounding to two places goes through decimal, whose
            // Math.Round rounds halves to even, so 12.345 is stored as 12.34 and 12.355 as 12.36.
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                // The comparison with the stored value happens before rounding, so 7.001 against a
                // stored 7 passes, is rounded back to 7 and leaves SetProperty reporting no
                // change, yet the display switch and ParamChangedHandler below still run.
                if (value != this.qtyParameter)
                {
                    if (Double.IsNaN((double)value.Value))
                    {
                        value = 0;
                    }
                    if (Double.IsInfinity((double)value.Value))
                    {
                        value = 0;
                    }
                    value = (double)Math.Round((decimal)value.Value, 2);
                    SetProperty(ref qtyParameter, value, "QtyParameter");

                    // Same display mapping as in the StrQtyTypeInfo setter, repeated so the text
                    // shows the new number. The 绝对金额 and 目标市值 types show the value with 万, such as
                    // 12.5万. The 绝对数量 and 预留金额 types show "/" and hide the parameter. Any other
                    // type shows a percentage, such as 12.5%.
                    switch (StrQtyTypeInfo)
                    {
                        case "绝对金额":
                        case "目标市值":
                            IsNumEnabled = true;
                            IsParameterEdit = Visibility.Visible;
                            StrQtyParameter = qtyParameter.ToString() + "万";
                            break;
                        case "绝对数量":
                        case "预留金额":
                            IsNumEnabled = false;
                            IsParameterEdit = Visibility.Hidden;
                            StrQtyParameter = "/";
                            break;
                        default:
                            IsNumEnabled = true;
                            IsParameterEdit = Visibility.Visible;
                            StrQtyParameter = qtyParameter.ToString() + "%";
                            break;
                    }
                    
                    //IsNeedChangeQtyParameter决定是否需要由实体变化自动引起下单参数变化，有些场景下需要关闭这个
                    if (IsNeedChangeQtyParameter)
                    {
                        // ParamChangedHandler runs only when the change did not come from inside a
                        // QtyChangeParameterHandler call. IsNeedNotifyChangeOrderQty is lowered
                        // around it, so a Qty the handler sets neither notifies parents nor calls
                        // QtyChangeParameterHandler, which would otherwise feed a new parameter
                        // back here.
                        if (this.ParamChangedHandler != null)
                        {
                            this.IsNeedNotifyChangeOrderQty = false;
                            this.ParamChangedHandler(this, true);
                            this.IsNeedNotifyChangeOrderQty = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Display text of the parameter; starts as "/" and is rebuilt only by the two switches.
        /// </summary>
        private string strQtyParameter = "/";
        /// <summary>
        /// 参数字符串表示
        /// </summary>
        public string StrQtyParameter
        {
            get { return strQtyParameter; }
            private set
            {
                SetProperty(ref strQtyParameter, value, "StrQtyParameter");
            }
        }

        /// <summary>
        /// Order-quantity type label; starts as "/", which falls into the percentage branch of the
        /// switches.
        /// </summary>
        private string strQtyTypeInfo = "/";
        /// <summary>
        /// 下单类型
        /// </summary>
        public string StrQtyTypeInfo
        {
            get { return strQtyTypeInfo; }
            set
            {
                SetProperty(ref strQtyTypeInfo, value, "StrQtyTypeInfo");
                // Only a row at neither level 2 nor level 3 pushes the type down, through each
                // child's setter. Its children are level-2 baskets, which do not push further, so
                // leaves receive it here only when they sit directly under the root.
                // UpdatePosition and UpdateBasket copy the parent's raw field instead and never
                // run this setter.
                if ((this.viewLevel != 3) && (this.SubItems != null) && (this.viewLevel != 2))
                {
                    foreach (ProductSwitchInfo child in this.SubItems)
                    {
                        child.StrQtyTypeInfo = value;
                    }
                }

                // Runs on every assignment, changed or not, and rebuilds the parameter text from
                // the current qtyParameter; with qtyParameter 0 and type 绝对金额 the text becomes 0万.
                switch (StrQtyTypeInfo)
                {
                    case "绝对金额":
                    case "目标市值":
                        IsNumEnabled = true;
                        IsParameterEdit = Visibility.Visible;
                        StrQtyParameter = qtyParameter.ToString() + "万";
                        break;
                    case "绝对数量":
                    case "预留金额":
                        IsNumEnabled = false;
                        IsParameterEdit = Visibility.Hidden;
                        StrQtyParameter = "/";
                        break;
                    default:
                        IsNumEnabled = true;
                        IsParameterEdit = Visibility.Visible;
                        StrQtyParameter = qtyParameter.ToString() + "%";
                        break;
                }
            }
        }

        /// <summary>
        /// 权重股组合权重
        /// </summary>
        public double BasketCompos
        {
            // WeightType 1 means quantity weights and any other value means ratio weights, the
            // same split used by BasketSecurityNav and TotalBaksketRatio.
            get
            {
                if (this.WeightType == 1)
                {
                    return this.ComposQty;
                }
                return this.ComposRatio;
            }
        }
        #endregion
        #endregion
        #region 数据变量
        /// <summary>
        /// Link to the containing row, set by UpdateBasket, UpdateOrther and
        /// UpdateAccountCodeInfo(CodeInfo, ProductSwitchInfo); null for a root and for the detached
        /// copies built in GetCommands.
        /// </summary>
        public ProductSwitchInfo _parentNode { get; private set; }
        /// <summary>
        /// 1 for the top row, 2 for a basket row, 3 for a stock row; every aggregating or
        /// read-through getter branches on it. It starts at 1 and is changed only by the builders
        /// and the Update methods, and UpdateOrther leaves it unchanged.
        /// </summary>
        public int viewLevel = 1;
        public int StockType;
        public string CurrencyType;
        internal int InvestType;
        /// <summary>
        /// Conversion factor used in RMBHoldingAmt and BasketSecurityNav; stays 1 until
        /// UpdateCodeInfo looks it up or Update copies it.
        /// </summary>
        public double Rate = 1;
        #endregion

        #region 事件
        /// <summary>
        /// All four are raised with true as the argument in this class. QtyChangedHandler fires on
        /// every real Qty change; the other three are gated by isMultiChangedSelected,
        /// IsNeedChangeQtyParameter and IsNeedNotifyChangeOrderQty respectively.
        /// </summary>
        public event EventHandler<bool> QtyChangedHandler;
        public event EventHandler<bool> SelectChangedHandler;
        public event EventHandler<bool> ParamChangedHandler;
        public event EventHandler<bool> QtyChangeParameterHandler;
        #endregion

        /// <summary>
        /// Public wrapper that raises a notification on this row only, with no propagation up or
        /// down the tree.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Changes the selection with SelectChangedHandler suppressed; tree propagation still runs,
        /// so selecting a root this way also selects all of its descendants.
        /// </summary>
        public void SetIsSelect(bool isSelect)
        {
            isMultiChangedSelected = true;
            this.IsSelected = isSelect;
            isMultiChangedSelected = false;
        }

        /// <summary>
        /// Pushes the new state down to every child unless NotifyChild is off, then asks the parent
        /// to recompute unless NotifyParent is off. DownSetIsSelect turns NotifyParent off on each
        /// child so the children do not report back upward one by one. UpSetIsSelect turns
        /// NotifyChild off on the parent so its recomputed state does not overwrite the siblings,
        /// yet the parent's own change still travels on to the grandparent.
        /// </summary>
        private void OnisSelectedChnaged(bool? value)
        {
            if ((this.SubItems != null) && NotifyChild)
            {
                foreach (ProductSwitchInfo info in this.SubItems)
                {
                    info.DownSetIsSelect(value);
                }
            }
            if (this._parentNode != null && NotifyParent)
            {
                this._parentNode.UpSetIsSelect(value);
            }
        }

        /// <summary>
        /// Recounts the children instead of using the value passed in: all true gives true, all
        /// false gives false, and anything else gives null. Two selected leaves and one unselected
        /// leaf make their basket null. A row without SubItems falls back to false.
        /// </summary>
        public void UpSetIsSelect(bool? isSelected)
        {
            NotifyChild = false;
            if (this.SubItems == null)
            {
                this.IsSelected = false;
                NotifyChild = true;
                return;
            }
            int count = this.SubItems.Count<ProductSwitchInfo>();
            // A child with a null state counts as neither selected nor unselected, so it makes the
            // parent null. An empty, non-null SubItems gives count equal to selectedCount at 0, and
            // the row becomes selected.
            int selectedCount = this.SubItems.Count<ProductSwitchInfo>(p => p.IsSelected == true);
            int unselectedCount = this.SubItems.Count<ProductSwitchInfo>(p => p.IsSelected == false);
            if (count == selectedCount)
            {
                this.IsSelected = true;
            }
            else if (count == unselectedCount)
            {
                this.IsSelected = false;
            }
            else
            {
                this.IsSelected = null;
            }
            NotifyChild = true;
        }
        /// <summary>
        /// Recurses to the root before raising on this row, so ancestors announce first; each
        /// aggregate getter then re-sums its children when the view reads it.
        /// </summary>
        private void NotifyParentNode(string name)
        {
            if (this._parentNode != null)
            {
                this._parentNode.NotifyParentNode(name);
            }
            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Walks the whole subtree depth-first, raising on each descendant before this row; used
        /// for values that lower rows read from their ancestors.
        /// </summary>
        private void NotifyChildNode(string name)
        {
            if (SubItems != null)
            {
                foreach (var child in SubItems)
                {
                    child.NotifyChildNode(name);
                }
            }
            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Sets the state without reporting back to the parent, though the row still pushes it on
        /// to its own children.
        /// </summary>
        public void DownSetIsSelect(bool? isSelected)
        {
            NotifyParent = false;
            this.IsSelected = isSelected;
            NotifyParent = true;
        }

        /// <summary>
        /// Sums the children's raw qty fields, not their Qty getters, so a child basket contributes
        /// its stored field rather than the total of its leaves; null or empty SubItems give 0.
        /// </summary>
        public long GetSumSubItemQty()
        {
            if ((this.SubItems == null) || (this.SubItems.Count == 0))
            {
                return 0;
            }
            return this.SubItems.Sum<ProductSwitchInfo>(p => p.qty);
        }

        /// <summary>
        /// Uses the Amt getter, so child baskets contribute the sum of their leaves; null or empty
        /// SubItems give 0.
        /// </summary>
        public double GetSumSubItemAmt()
        {
            if ((this.SubItems == null) || (this.SubItems.Count == 0))
            {
                return 0;
            }
            return this.SubItems.Sum<ProductSwitchInfo>(p => p.Amt);
        }

        /// <summary>
        /// Guards for selection propagation; each is true except during a DownSetIsSelect or
        /// UpSetIsSelect call on this row.
        /// </summary>
        private bool NotifyParent = true;
        private bool NotifyChild = true;

        #region 子集
        /// <summary>
        /// 是否被修改
        /// </summary>
        public bool isMultiChangedSelected;

        private ObservableCollection<ProductSwitchInfo> _subItems;
        /// <summary>
        /// Replaced wholesale by UpdateBasket and UpdateOrther; null on a leaf, which is what the
        /// aggregate getters test before summing.
        /// </summary>
        public ObservableCollection<ProductSwitchInfo> SubItems
        {
            get { return _subItems; }
            set
            {
                SetProperty(ref _subItems, value, "SubItems");
            }
        }
        #endregion

        #region 更新
        /// <summary>
        /// 更新账户信息
        /// </summary>
        /// <param name="account"></param>
        public void UpdateAccountInfo(AccountItem account, int accountDimension)
        {
            // Fills a top row from an account item and the matching AccountDC entry, found by
            // product, asset account and exchange group; when no entry is found, the NAV and asset
            // fields keep their earlier values. ReferNav is chosen by dimension: 2 takes the
            // product NAV, and any other value takes the exchange group NAV. Only the latter
            // branch records the asset account and exchange group, and UpdateCapital runs last
            // because it reads those identifiers.
            MyAccountDimension = accountDimension;
            ProductNo = account.PdNo;
            ProductName = account.ProductName;
            CoNo = account.CoNo;
            WeightRatio = account.WeightRatio;
            var a = DC.AccountDC.Ins.FastFindFirst(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchGroupNo));
            
            if (a != null)
            {
                Nav = a.ExchGroup.Nav.nav_asset;
                BeginNav = a.ExchGroup.Nav.begin_NAV;
                ProdNav = a.Product.Nav.nav_asset;
                ProdBeginNav = a.Product.Nav.begin_NAV;
                EvaNav = a.ExchGroup.Nav.evalu_nav_asset;
                BeginEvaNav = a.ExchGroup.Nav.begin_evalu_nav_asset;
                EvaProdNav = a.Product.Nav.evalu_nav_asset;
                BeginEvaProdNav = a.Product.Nav.begin_evalu_nav_asset;
                AllAsset = a.ExchGroup.Nav.nav_asset + a.ExchGroup.Nav.total_fina_debt + a.ExchGroup.Nav.total_loan_debt;
                FirstAsset = a.ExchGroup.FirstAsset;
                ProdFirstAsset = a.Product.FirstAsset;
            }
            if (accountDimension == 2)
            {
                ReferNav = ProdNav;
            }
            else
            {
                ReferNav = Nav;
                ExchGroupNo = account.ExchGroupNo;
                AssetAccoNo = account.AssetAccoNo;
                ExchGroupName = account.ExchGroupName;
                AssetAccoName = account.AssetAccountName;
            }
            UpdateCapital();
        }

        /// <summary>
        /// 更新资金信息
        /// </summary>
        public void UpdateCapital()
        {
            // Dimension 2 asks for product-wide capital and adds up BeginAmt over every capital
            // record returned for the product; any other dimension asks for the one record keyed
            // by product, asset account and exchange group. A null capital result gives BeginAmt
            // 0. IsCommand is passed to both the Available and BeginAvailable lookups.
            if (MyAccountDimension == 2)
            {
                Available = DC.CapitalDC.Secu.GetAvailable(ProductNo, IsCommand);
                var capital = DC.CapitalDC.Secu.GetCapital(ProductNo);
                BeginAmt = capital == null ? 0 : capital.Sum(p => p.BeginAmt);
                BeginAvailable = DC.CapitalDC.Secu.GetBeginAvailable(ProductNo, IsCommand);
            }
            else
            {
                Available = DC.CapitalDC.Secu.GetAvailable(ProductNo, AssetAccoNo, ExchGroupNo, IsCommand);
                var capital = DC.CapitalDC.Secu.GetCapital(ProductNo, AssetAccoNo, ExchGroupNo);
                BeginAmt = capital == null ? 0 : capital.BeginAmt;
                BeginAvailable = DC.CapitalDC.Secu.GetBeginAvailable(ProductNo, AssetAccoNo, ExchGroupNo, IsCommand);
            }
            NotifyCapitalChanged();
        }

        /// <summary>
        /// Descendants read capital through their parent, so the whole subtree is told to refresh
        /// after the root's values change.
        /// </summary>
        private void NotifyCapitalChanged()
        {
            NotifyChildNode("Available");
            NotifyChildNode("BeginAmt");
        }

        /// <summary>
        /// 更新产品信息
        /// </summary>
        public void Update(ProductSwitchInfo info)
        {
            // Copies a source row into this one, as GetCommands does for each selected leaf.
            // OldQty takes the source quantity first, so the copy's QtyChanged is false once Qty
            // has been copied. Read-through values such as MyAccountDimension and ReferNav come
            // from the source's getters, so a leaf's copy receives the root's figures as plain
            // fields. The Qty setter computes Amt from CalcPrice, and the later Amt assignment
            // replaces that with the source amount.
            OldQty = info.qty;
            ReMarkInfo = info.ReMarkInfo;
            MyAccountDimension = info.MyAccountDimension;
            CurrencyType = info.CurrencyType;
            InvestType = info.InvestType;
            Rate = info.Rate;
            viewLevel = info.viewLevel;
            IsSelected = info.IsSelected;
            CalcPrice = info.CalcPrice;
            CodeNo = info.CodeNo;
            StockCode = info.StockCode;
            StockName = info.StockName;
            StockType = info.StockType;
            Dir = info.Dir;
            ProductNo = info.ProductNo;
            ExchangeNo = info.ExchangeNo;
            ExchGroupNo = info.ExchGroupNo;
            AssetAccoNo = info.AssetAccoNo;
            ReferNav = info.ReferNav;
            Nav = info.Nav;
            BeginNav = info.BeginNav;
            ProdNav = info.ProdNav;
            ProdBeginNav = info.ProdBeginNav;
            EvaNav = info.EvaNav;
            BeginEvaNav = info.BeginEvaNav;
            EvaProdNav = info.EvaProdNav;
            BeginEvaProdNav = info.BeginEvaProdNav;
            Available = info.Available;
            BeginAvailable = info.BeginAvailable;
            CommAvailableQty = info.CommAvailableQty;
            CommBeginAvailableQty = info.CommBeginAvailableQty;
            OrderAvailableQty = info.OrderAvailableQty;
            AllAsset = info.AllAsset;
            ProdFirstAsset = info.ProdFirstAsset;
            FirstAsset = info.FirstAsset;
            BeginAmt = info.BeginAmt;
            ProductName = info.ProductName;
            ExchGroupName = info.ExchGroupName;
            AssetAccoName = info.AssetAccoName;
            CurrQty = info.CurrQty;
            QtyMinUnit = info.QtyMinUnit;
            MinQty = info.MinQty;
            BeginQty = info.BeginQty;
            Qty = info.Qty;
            Price = info.Price;
            Amt = info.Amt;
            CalcPrice = info.CalcPrice;
            // The copy has no parent link, so the display names come from the source's ancestors:
            // a basket parent is skipped in favour of its own parent, which holds the account
            // names.
            if (info._parentNode != null)
            {
                var parent = info._parentNode;
                if (parent.viewLevel == 2 && parent._parentNode != null)
                {
                    parent = parent._parentNode;
                }
                ProductName = parent.ProductName;
                ExchGroupName = parent.ExchGroupName;
                AssetAccoName = parent.AssetAccoName;
            }
        }

        /// <summary>
        /// 下单建议数据信息
        /// </summary>
        /// <param name="info"></param>
        public void Update(CalcChangePosiInfo info, int dir)
        {
            // Builds a stock row from a suggested-order record. With dir 1, price, amount and code
            // come from the first BuyInfos entry, and those fields stay unchanged when the list is
            // null or empty; any other dir uses the record's Calc fields with Dir 2. The quantity
            // goes straight into the qty field, skipping the Qty setter's Amt computation and
            // notifications, because Amt comes from the record. viewLevel 3 is set last.
            InvestType = info.Invest_type;
            AssetAccoName = info.Asset_account_name;
            ExchGroupName = info.Exch_group_name;
            ProductName = info.Product_Name;
            AssetAccoNo = info.AssetAccoNo;
            ExchGroupNo = info.Exch_group_No;
            ProductNo = info.Product_No;
            IsCommand = true;
            IsSelected = info.IsSelect;
            AvailableQty = info.Order_available_qty;
            if (dir == 1)
            {
                Dir = 1;
                qty = Convert.ToInt64(info.BuyQty);
                if ((info.BuyInfos != null) && (info.BuyInfos.Count > 0))
                {
                    LastPrice = info.BuyInfos.FirstOrDefault().BuyLastPrice;
                    Price = info.BuyInfos.FirstOrDefault().BuyLastPrice;
                    Amt = info.BuyInfos.FirstOrDefault().BuyAmt;
                    ExchangeNo = info.BuyInfos.FirstOrDefault().BuyStockCodeInfo.Exchange_no;
                    StockCode = info.BuyInfos.FirstOrDefault().BuyStockCodeInfo.StockCode;
                    CodeNo = info.BuyInfos.FirstOrDefault().BuyStockCodeInfo.StockCodeNo;
                    StockType = info.BuyInfos.FirstOrDefault().BuyStockCodeInfo.StockType;
                    StockName = info.BuyInfos.FirstOrDefault().BuyStockCodeInfo.StockName;
                }
            }
            else
            {
                Dir = 2;
                qty = Convert.ToInt64(info.CalcQty);
                Price = info.Calc_Price;
                Amt = info.CalcAmt;
                StockCode = info.StockCode;
                CodeNo = info.StockCodeNo; ;
                ExchangeNo = info.Exchange_no;
                StockType = info.Stock_type;
                StockName = info.StockName;
                LastPrice = info.Last_price;
            }

            // The code lookup refreshes the currency and minimum unit when the code is known;
            // CalcPrice then follows whichever Price was set above.
            var code = DC.CodeDC.Ins.FastFindFirst(CodeNo);
            if (code != null)
            {
                CurrencyType = code.CodeInfo.CurrencyType;
                QtyMinUnit = code.CodeInfo.MinUnit;
            }
            CalcPrice = Price;
            viewLevel = 3;
        }         
        
        /// <summary>
        /// 更新账户信息
        /// </summary>
        /// <param name="account"></param>
        public void UpdateAccountInfo(ProductSwitchInfo account)
        {
            // Copies the account identifiers and every capital and NAV figure from another row,
            // reading that row's getters so a lower row passes on its root's values; UpdateBasket
            // and UpdateAccountCodeInfo use it before building leaves.
            ProductNo = account.ProductNo;
            ExchGroupNo = account.ExchGroupNo;
            AssetAccoNo = account.AssetAccoNo;
            ReferNav = account.ReferNav;
            Nav = account.Nav;
            BeginNav = account.BeginNav;
            ProdNav = account.ProdNav;
            ProdBeginNav = account.ProdBeginNav;
            EvaNav = account.EvaNav;
            BeginEvaNav = account.BeginEvaNav;
            EvaProdNav = account.EvaProdNav;
            AllAsset = account.AllAsset;
            ProdFirstAsset = account.ProdFirstAsset;
            FirstAsset = account.FirstAsset;
            BeginEvaProdNav = account.BeginEvaProdNav;
            Available = account.Available;
            BeginAvailable = account.BeginAvailable;
            BeginAmt = account.BeginAmt;
        }

        /// <summary>
        /// 更新持仓信息
        /// </summary>
        /// <param name="posi"></param>
        public void UpdatePosition(ProductPosiData posi,ProductSwitchInfo parentNode)
        {
            // Makes this row a leaf under the given row, then loads product-level position
            // figures. UpdateAccountCodeInfo runs first and looks up Rate with the parent's
            // identifiers before ProductNo is replaced from the position. The quantity type is
            // copied as the raw field, so the StrQtyTypeInfo display switch does not run here.
            UpdateAccountCodeInfo(posi.Code.CodeInfo, parentNode);
            WeightRatio = parentNode.WeightRatio;
            strQtyTypeInfo = parentNode.strQtyTypeInfo;
            ProductNo = posi.ProductNo;      
            InvestType = posi.InvestType;
            UpdatePosition(posi);          
        }

        /// <summary>
        /// 更新持仓信息
        /// </summary>
        /// <param name="posi"></param>
        public void UpdatePosition(StockPosiData posi, ProductSwitchInfo parentNode)
        {
            // Same as the product overload, except that the identifiers all stay as taken from the
            // parent row.
            UpdateAccountCodeInfo(posi.Code.CodeInfo, parentNode);
            WeightRatio = parentNode.WeightRatio;
            strQtyTypeInfo = parentNode.strQtyTypeInfo; 
            InvestType = posi.InvestType; 
            UpdatePosition(posi);
        }

        /// <summary>
        /// 处理持仓信息
        /// </summary>
        /// <param name="posi"></param>
        public void UpdatePosition(StockPosiData posi)
        {            
            // HoldingAmt is recomputed by the CurrQty setter from whatever LastPrice is already
            // present; in the parented overloads UpdateAccountCodeInfo has set the price just
            // before.
            CommAvailableQty = posi.CommAvailableQty;
            CommBeginAvailableQty = posi.CommBeginAvailableQty;
            OrderAvailableQty = posi.OrderAvailableQty;
            BeginQty = posi.BeginQty;
            CurrQty = posi.HoldQty;     
            NotifyPosiChanged();
        }

        /// <summary>
        /// 更新持仓信息
        /// </summary>
        /// <param name="posi"></param>
        public void UpdatePosition(ProductPosiData posi)
        {            
            // Same field mapping as the StockPosiData overload, from product-level position data.
            CommAvailableQty = posi.CommAvailableQty;
            CommBeginAvailableQty = posi.CommBeginAvailableQty;
            OrderAvailableQty = posi.OrderAvailableQty;
            BeginQty = posi.BeginQty;
            CurrQty = posi.HoldQty;            
            NotifyPosiChanged(); 
        }

        /// <summary>
        /// AvailableQty is raised on this row, and then again along with BeginQty and CurrQty
        /// through NotifyParentNode, which reaches every ancestor and this row, so the aggregate
        /// rows refresh their totals.
        /// </summary>
        private void NotifyPosiChanged()
        {
            OnPropertyChanged("AvailableQty");
            NotifyParentNode("AvailableQty");
            NotifyParentNode("BeginQty");
            NotifyParentNode("CurrQty");
        }

        /// <summary>
        /// 更新账户持仓信息
        /// </summary>
        /// <param name="posi"></param>
        public void UpdateAccountPosition(StockPosiData posi, AccountData account)
        {
            // Fills a standalone stock row from a position and its account in one step, and
            // returns without change when any of the three inputs is null. The capital fields are
            // written directly, so Available and BeginAvailable raise no notification here, and
            // IsCommand picks the command or the ordinary capital. Position figures go through
            // their setters before UpdateCodeInfo sets the price, so HoldingAmt is computed first
            // with the earlier LastPrice and then again by the LastPrice setter.
            if ((posi == null) ||
                (posi.Code == null) ||
                (account == null))
            {
                return;
            }

            AssetAccoName = account.AssetAccount.Name;
            ExchGroupName = account.ExchGroup.Name;
            ProductName = account.Product.Name;
            ExchGroupNo = account.ExchGroup.No;
            ProductNo = account.Product.No;
            AssetAccoNo = account.AssetAccount.No;
            Nav = account.ExchGroup.Nav.nav_asset;
            BeginEvaNav = account.ExchGroup.Nav.begin_evalu_nav_asset;
            BeginEvaProdNav = account.Product.Nav.begin_evalu_nav_asset;
            ProdNav = account.Product.Nav.nav_asset;
            this.AllAsset = account.ExchGroup.Nav.nav_asset + account.ExchGroup.Nav.total_fina_debt + account.ExchGroup.Nav.total_loan_debt;
            this.FirstAsset = account.ExchGroup.FirstAsset;
            this.ProdFirstAsset = account.Product.FirstAsset;
            if (IsCommand)
            {
                available = account.Capital.AvailableCommand;
                beginavailable = account.Capital.BeginAvailableCommand;
            }
            else
            {
                available = account.Capital.Available;
                beginavailable = account.Capital.BeginAvailable;
            }
            BeginAmt = account.Capital.BeginAmt;
            CommAvailableQty = posi.CommAvailableQty;
            CommBeginAvailableQty = posi.CommBeginAvailableQty;
            OrderAvailableQty = posi.OrderAvailableQty;
            BeginQty = posi.BeginQty;
            CurrQty = posi.CurQty;
            InvestType = posi.InvestType;
            UpdateCodeInfo(posi.Code.CodeInfo);
        }

        /// <summary>
        /// 更新账户持仓信息
        /// </summary>
        /// <param name="codeInfo"></param>
        public void UpdateAccountCodeInfo(CodeInfo codeInfo, AccountData account)
        {
            // Account-and-code counterpart of UpdateAccountPosition that leaves quantities
            // untouched; a null code or account returns without change.
            if ((codeInfo == null) || (account == null))
            {
                return;
            }

            ExchGroupNo = account.ExchGroup.No;
            ExchGroupName = account.ExchGroup.Name;
            ProductNo = account.Product.No;
            ProductName = account.Product.Name;
            AssetAccoNo = account.AssetAccount.No;
            AssetAccoName = account.AssetAccount.Name;
            Nav = account.ExchGroup.Nav.nav_asset;
            BeginEvaNav = account.ExchGroup.Nav.begin_evalu_nav_asset;
            BeginEvaProdNav = account.Product.Nav.begin_evalu_nav_asset;
            ProdNav = account.Product.Nav.nav_asset;
            AllAsset = account.ExchGroup.Nav.nav_asset + account.ExchGroup.Nav.total_fina_debt + account.ExchGroup.Nav.total_loan_debt;
            FirstAsset = account.ExchGroup.FirstAsset;
            ProdFirstAsset = account.Product.FirstAsset;
            if (IsCommand)
            {
                available = account.Capital.AvailableCommand;
                beginavailable = account.Capital.BeginAvailableCommand;
            }
            else
            {
                available = account.Capital.Available;
                beginavailable = account.Capital.BeginAvailable;
            }
            BeginAmt = account.Capital.BeginAmt;
            UpdateCodeInfo(codeInfo);
        }        

        /// <summary>
        /// 更新篮子信息
        /// </summary>
        /// <param name="basket"></param>
        public void UpdateBasket(BasketData basket, ProductSwitchInfo parentNode,PolicyParam param, int dir = 0)
        {
            // Turns this row into a level-2 basket under parentNode and builds one leaf per usable
            // component. Direction comes from dir when it is nonzero and from the parent
            // otherwise. Account figures are copied from the parent before the loop because each
            // leaf copies them from this basket.
            if(basket==null)
            {
                return;
            }

            Dir = dir == 0 ? parentNode.Dir : dir;            
            WeightRatio = parentNode.WeightRatio;
            strQtyTypeInfo = parentNode.strQtyTypeInfo;
            _parentNode = parentNode;
            BasketName = basket.Name;
            BasketNo = basket.Id;
            WeightType = basket.WeightType;
            viewLevel = 2;
            UpdateAccountInfo(parentNode);
            List<BasketComponent> comList = basket.GetComs();
            this.SubItems = new ObservableCollection<ProductSwitchInfo>();
            foreach (BasketComponent com in comList)
            {
                // A component whose code is missing or has StopStatus "2" is swapped for its
                // replacement code, and the component is dropped when the replacement fails the
                // same test.
                CodeData codeInfo = DC.CodeDC.Ins.FastFindFirst(com.StockCodeNo);
                bool isRepl = false;
                if (codeInfo == null || codeInfo.CodeInfo == null || codeInfo.CodeInfo.StopStatus == "2")
                {
                    codeInfo = DC.CodeDC.Ins.FastFindFirst(com.ReplStockCodeNo);
                    isRepl = true;
                }

                if ((codeInfo != null) && (codeInfo.CodeInfo != null) && (codeInfo.CodeInfo.StopStatus != "2"))
                {
                    ProductSwitchInfo productInfo = new ProductSwitchInfo();
                    productInfo.WeightType = this.WeightType;
                    productInfo.WeightRatio = parentNode.WeightRatio;
                    if (dir == 0)
                    {
                        productInfo.Dir = parentNode.Dir;
                    }
                    else
                    {
                        productInfo.Dir = dir;
                    }
                    // When the replacement code was taken, the quantity switches to ReplQty, but
                    // the ratio stays the component's own.
                    productInfo.ComposQty = isRepl ? com.ReplQty : com.ComposQty;
                    productInfo.ComposRatio = com.ComposRatio;
                    productInfo.strQtyTypeInfo = parentNode.strQtyTypeInfo;
                    // Dimension 1 takes the first visible stock position for this account and code
                    // with investment type T1 or XY; any other dimension searches product
                    // positions by product. A found position fills quantities and code info;
                    // otherwise the leaf gets code and account info with quantities left at 0.
                    if (param.AccountDimension == 1)
                    {
                        ProductSwitchInfo commandInfo = new ProductSwitchInfo();
                        var position = DC.PosiDC.Ins.StockPosi.Find(p => p.Account.ExchGroup.No == parentNode.ExchGroupNo && p.Account.Product.No == parentNode.ProductNo && p.Account.AssetAccount.No == parentNode.AssetAccoNo && p.IsShow && p.codeNo == codeInfo.CodeInfo.CodeNo && (p.InvestType == (int)Posi.InvestTypeData.InvestType.T1 || p.InvestType == (int)Posi.InvestTypeData.InvestType.XY));//取第一个;
                        if (position != null)
                            productInfo.UpdatePosition(position, this);
                        else
                            productInfo.UpdateAccountCodeInfo(codeInfo.CodeInfo, this);
                    }
                    else
                    {
                        var position = DC.ProductPosiDC.Ins.Find(p => p.ProductNo == parentNode.ProductNo && p.IsShow && p.codeNo == codeInfo.CodeInfo.CodeNo && (p.InvestType == (int)Posi.InvestTypeData.InvestType.T1 || p.InvestType == (int)Posi.InvestTypeData.InvestType.XY));//取第一个;
                        if (position != null)
                            productInfo.UpdatePosition(position, this);
                        else
                            productInfo.UpdateAccountCodeInfo(codeInfo.CodeInfo, this);
                    }


                    #region 权重类型
                    this.SubItems.Add(productInfo);
                    #endregion
                }
            }
            // Totals cover only the leaves actually added: with WeightType 1 and leaves of 100 and
            // 200 shares, TotalBaksketRatio is 300. BasketNav sums each leaf's BasketSecurityNav,
            // which uses the LastPrice and Rate loaded above.
            TotalBaksketRatio = basket.WeightType == 1 ? this.SubItems.Sum(p => p.ComposQty) : this.SubItems.Sum(p => p.ComposRatio);
            BasketNav = this.SubItems.Sum(p => p.BasketSecurityNav);

            // Each leaf receives the total so that its own weight calculations have the same
            // denominator as the basket.
            foreach (var child in this.SubItems)
            {
                child.TotalBaksketRatio = this.TotalBaksketRatio;
            }
        }

        /// <summary>
        /// 更新其他
        /// </summary>
        /// <param name="basket"></param>
        public void UpdateOrther(BasketData basket, ProductSwitchInfo parentNode, PolicyParam param)
        {
            // Builds the 其他 group from positions whose code matches neither a component code nor a
            // replacement code of the basket. Dimension 2 searches product positions by product;
            // any other value searches stock positions by product, exchange group and asset
            // account. Both keep only investment type T1. This row's viewLevel is left as it is,
            // and each leaf becomes level 3 through UpdatePosition.
            if (basket == null)
            {
                return;
            }

            WeightRatio = parentNode.WeightRatio;
            strQtyTypeInfo = parentNode.strQtyTypeInfo;
            _parentNode = parentNode;
            BasketName = "其他";
            this.SubItems = new ObservableCollection<ProductSwitchInfo>();
            if (param.AccountDimension == 2)
            {
                var positions = ProductPosiDC.Ins.FindAll(p => p.Account.Product.No == parentNode.ProductNo && p.InvestType == (int)Posi.InvestTypeData.InvestType.T1);
                foreach (var position in positions)
                {
                    if (basket.GetComs().FirstOrDefault(p => p.ReplStockCodeNo == position.codeNo || p.StockCodeNo == position.codeNo) == null)
                    {
                        ProductSwitchInfo productInfo = new ProductSwitchInfo();
                        productInfo.UpdatePosition(position, this);
                        this.SubItems.Add(productInfo);
                    }
                }
            }
            else
            {
                var positions = DC.PosiDC.Ins.StockPosi.FindAll(p => p.Account.Product.No == parentNode.ProductNo && p.Account.ExchGroup.No == parentNode.ExchGroupNo && p.Account.AssetAccount.No == parentNode.AssetAccoNo && p.InvestType == (int)Posi.InvestTypeData.InvestType.T1);
                foreach (var position in positions)
                {
                    if (basket.GetComs().FirstOrDefault(p => p.ReplStockCodeNo == position.codeNo || p.StockCodeNo == position.codeNo) == null)
                    {
                        ProductSwitchInfo productInfo = new ProductSwitchInfo();
                        productInfo.UpdatePosition(position, this);
                        this.SubItems.Add(productInfo);
                    }
                }
            }
        }
        /// <summary>
        /// 更新账户代码信息
        /// </summary>
        /// <param name="Code"></param>
        /// <param name="parent"></param>
        public void UpdateAccountCodeInfo(CodeInfo Code, ProductSwitchInfo parent)
        {
            // Links this row as a leaf of parent. Account figures are copied first so that
            // UpdateCodeInfo's rate lookup uses the parent's product, asset account and exchange
            // group.
            UpdateAccountInfo(parent);
            viewLevel = 3;
            _parentNode = parent;
            WeightRatio = parent.WeightRatio;
            strQtyTypeInfo = parent.strQtyTypeInfo;
            UpdateCodeInfo(Code);
        }

        /// <summary>
        /// Loads the code attributes, then the conversion rate for this row's account, exchange and
        /// currency, then the last price; the LastPrice setter then recomputes HoldingAmt with the
        /// current quantity.
        /// </summary>
        private void UpdateCodeInfo(CodeInfo Code)
        {
            StockCode = Code.Code;
            CodeNo = Code.CodeNo;
            StockName = Code.Name;
            ExchangeNo = Code.ExchangeNo;
            StockType = Code.StockType;
            CurrencyType = Code.CurrencyType;
            QtyMinUnit = Code.MinUnit;
            MinQty = Code.MinQty;
            Rate = DC.HKRateDC.Ins.GetRate(new AccountKey(ProductNo, AssetAccoNo, ExchGroupNo), ExchangeNo, 0, CurrencyType);
            LastPrice = DC.QuotationDC.Instance.GetLastPrice(ExchangeNo, StockCode, 30);
        }
        #endregion

        /// <summary>
        /// Maps a BasketType value to the matching base figure, read through the getters so lower
        /// rows return the root's values. An unlisted type falls back by dimension: ExchGroup gives
        /// the product NAV, and any other value gives the exchange group NAV.
        /// </summary>
        public double GetNavByType(int policyType, int accountype)
        {
            double nav = 0;
            switch (policyType)
            {
                case (int)BasketType.Nav:
                    nav = Nav;
                    break;
                case (int)BasketType.BeginNav:
                    nav = BeginNav;
                    break;
                case (int)BasketType.BeginEvaNav://策略净资产
                    nav = BeginEvaNav;
                    break;
                case (int)BasketType.BeginPdEvaNav://产品净资产
                    nav = BeginEvaProdNav;
                    break;
                case (int)BasketType.PdNav:
                    nav = ProdNav;
                    break;
                case (int)BasketType.FirstAsset:
                    nav = FirstAsset;
                    break;
                case (int)BasketType.FirstPdAsset:
                    nav = ProdFirstAsset;
                    break;
                case (int)BasketType.AllAsset:
                    nav = AllAsset;
                    break;
                case (int)BasketType.BeginPdNav:
                    nav = ProdBeginNav;
                    break;
                default:
                    if (accountype == (int)AccountDimension.ExchGroup)
                        nav = ProdNav;
                    else
                        nav = Nav;
                    break;
            }
            return nav;
        }
        
        /// <summary>
        /// Recurses through rows below level 3 and returns detached copies, never the leaves
        /// themselves. A leaf contributes only when it is selected and its copied quantity is
        /// positive, so zero and negative quantities are skipped. Each copy keeps this row's
        /// IsCommand and is filled through Update, so it carries plain values instead of reading
        /// through a parent.
        /// </summary>
        public List<ProductSwitchInfo> GetCommands()
        {
            List<ProductSwitchInfo> ordInfos = new List<ProductSwitchInfo>();
            if (viewLevel < 3)
            {
                if (SubItems != null)
                {
                    foreach (var child in SubItems)
                    {
                        var temp = child.GetCommands();
                        if (temp != null && temp.Count > 0)
                        {
                            ordInfos.AddRange(temp);
                        }
                    }
                }
            }
            else
            {
                ProductSwitchInfo productInfo = new ProductSwitchInfo(IsCommand);
                
                if (IsSelected == true)
                {
                    productInfo.Update(this);
                    if (productInfo.qty > 0)
                    {
                        if (productInfo.IsSelected == true)
                        {
                            ordInfos.Add(productInfo);
                        }
                    }
                }
            }
            return ordInfos;
        }

        /// <summary>
        /// 获取总持仓（去重）
        /// </summary>
        /// <returns></returns>
        public List<ProductSwitchInfo> GetPosi()
        {
            // Returns the leaf rows themselves rather than copies, so changes to the returned
            // items show up in the tree. A level-1 or level-2 row without SubItems returns an
            // empty list, and any other level returns just this row.
            List<ProductSwitchInfo> ordInfos = new List<ProductSwitchInfo>();
            if (viewLevel == 1 || viewLevel == 2)
            {
                if (SubItems == null)
                    return ordInfos;

                foreach (var child in SubItems)
                {
                    ordInfos.AddRange(child.GetPosi());
                }
            }
            else
            {
                ordInfos.Add(this);
            }
            return ordInfos;
        }
    }
}
