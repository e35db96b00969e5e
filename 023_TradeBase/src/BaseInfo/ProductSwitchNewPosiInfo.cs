/*
 * Models one row in a tree of product-switch positions as a Prism bindable view model. Leaf rows
 * (level 3) store their own quantities, market values and holding-to-NAV ratios. Higher rows
 * compute the same figures each time they are read, by summing or dividing across SubItems.
 * Setting Qty recalculates the leaf's current quantity, market value and ratio from the shared
 * parameters in ProductSwitchParamNewCenter, and leaf setters raise PropertyChanged up the
 * ParentNode chain so parent totals refresh. Selection is a three-state flag pushed down to
 * children and rolled up to parents; guard flags stop the echo, and each change is also published
 * through the event aggregator.
 */
using System;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Data.Key;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using TradeBase.ProductSwitchNewTrade.EventArg;
using TradeBase.ProductSwitchNewTrade.Center;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Model;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.BaseInfo
{
    /// <summary>
    /// A node in the position tree. The constructors never set ParentNode or SubItems, so whoever
    /// builds the tree must link them. Until that is done, aggregate getters on non-leaf rows
    /// return 0, and notifications stay on the row itself.
    /// </summary>
    public class ProductSwitchNewPosiInfo : BindableBase, ISelectedProductSwitchChanged
    {
        private bool isCalc;
        private int weight;
        /// <summary>
        /// Keeps the source position only when the row is built from a ProductPosiData; it is set
        /// to null explicitly in the code-number constructor.
        /// </summary>
        public ProductPosiData PosiInfo;
        private bool isHaveNotBasket;
        private bool isBasket;
        private string stock_Name;
        private int stock_Code_No;
        private string stock_Code;
        private int exchange_No;
        private double begin_Qty;
        private double posi_Qty_Before;
        private double posi_Qty_Now;
        private double posi_Qty_Diff;
        private double hold_Nav_Ratio_Before;
        private double hold_Nav_Ratio_Now;
        private double posi_Ratio_Diff;
        private double posi_Market_Value_Before;
        private double posi_Market_Value_Now;
        private double posi_Market_Value_Diff;
        private int stock_Type;
        private double last_Price;
        private double rate;
        private double calcPrice;
        private double product_Nav;
        private double product_Total_Nav;
        /// <summary>
        /// Children of a non-leaf row. The summed getters read from here, and it stays null for
        /// leaves created by these constructors.
        /// </summary>
        private ObservableCollection<ProductSwitchNewPosiInfo> subItems;
        private ProductSwitchNewPosiInfo parentNode;
        private double calcQty;
        private double qty;
        private double calcQtyBefore;
        private bool isCreateList;
        private OrderQtyTypeInfo qtyTypeInfo;
        private string volumeText;
        private bool notCalc;
        private int distributeRatio;
        private bool showDistributeRatio;
        /// <summary>
        /// Guard flags used during selection propagation. NotifyParent and NotifyChild stop a
        /// change from bouncing back toward the node that caused it. notifyAllCheck decides whether
        /// SelectChangedHandler fires.
        /// </summary>
        private bool isShowSelect = true;
        private bool NotifyParent = true;
        private bool NotifyChild = true;
        private bool notifyAllCheck = true;
        /// <summary>
        /// Only the value 3 makes the getters return this row's own fields; any other value makes
        /// them aggregate over SubItems.
        /// </summary>
        public int level = 1;
        /// <summary>
        /// Three-state flag: true or false when all children agree, null when children are mixed
        /// (see UpSetIsSelect).
        /// </summary>
        private bool? isSelected = false;
        private int dir = -1;
        private bool showNotHKTips = true;

        /// <summary>
        /// Raised with true only by the row whose IsSelected was changed directly; rows updated by
        /// propagation have NotifyAllCheck turned off while they change.
        /// </summary>
        public event EventHandler<bool> SelectChangedHandler;
        public event EventHandler<bool> ChangedDistributeRatioHandler;

        /// <summary>
        /// Public wrapper so outside code can refresh computed or aggregated properties, whose
        /// values change without any setter running here.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public ProductSwitchNewPosiInfo()
        { }

        //begin 选择代码构造一个记录
        public ProductSwitchNewPosiInfo(CodeInfo codeInfo, AccountInfoViewModel product, int way)
        {
            // IsSelected is assigned before Stock_Code_No. The code number is therefore still 0,
            // so the setter publishes no event, and with no parent or children yet, nothing
            // propagates.
            this.IsSelected = true;
            this.level = 3;
            this.Exchange_No = codeInfo.ExchangeNo;
            this.Stock_Code_No = codeInfo.CodeNo;
            this.Stock_Type = codeInfo.StockType;
            this.Last_Price = DC.QuotationDC.Instance.GetLastPrice(Exchange_No, codeInfo.StockCode, 5000);
            this.ShowDistributeRatio = false;
            // A way of 1 labels the row with the product's name and number and copies the code's
            // weight. A way of 2 labels it with the security itself and enables a distribute ratio
            // of 1. Any other value leaves the labels unset.
            if(way == 1)
            {
                this.Stock_Name = product.Product_Name;
                this.Stock_Code = product.Product_No.ToString();
                this.Weight = codeInfo.Weight;
            }
            else if (way == 2)
            {
                ShowDistributeRatio = true;
                this.Stock_Name = codeInfo.StockName;
                this.Stock_Code = codeInfo.StockCode;
                DistributeRatio = 1;
            }
            this.AccountInfo = product;
            // Looks up this product's position in the chosen code, limited to entries whose
            // CodeInfo has StockType 1; the first match wins.
            ProductPosiData posi = DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == product.Product_No && p.Code != null && p.Code.CodeInfo != null && p.Code.CodeInfo.StockType == 1 && p.Code.CodeInfo.CodeNo == Stock_Code_No).FirstOrDefault();
            // Resets the figures first so a code the product does not hold shows zero quantities
            // and values.
            Begin_Qty = 0;
            Posi_Qty_Before = 0;
            Posi_Qty_Now = 0;
            Posi_Market_Value_Before = 0;
            Posi_Market_Value_Now = 0;
            if (posi != null)
            {
                Begin_Qty = posi.BeginQty;
                Posi_Qty_Before = posi.CommAvailableQty;
                Posi_Qty_Now = posi.CommAvailableQty;
                Posi_Market_Value_Before = posi.CommandRMBMarketValue;
                Posi_Market_Value_Now = posi.CommandRMBMarketValue;
            }

            // Takes the first normal stock account of the product. If none exists, both NAV fields
            // and both ratios keep their default of 0.
            var acco = DC.AccountDC.Ins.AllStockAccount().Where(p => p.Product.No == product.Product_No && p.StatusNormal).FirstOrDefault();
            if (acco != null)
            {
                var accoInfo = new AccountInfo(acco);
                Product_Nav = accoInfo.ProductNAV;
                Product_Total_Nav = accoInfo.PdAllAsset;
                Hold_Nav_Ratio_Before = 0;
                Hold_Nav_Ratio_Now = 0;
                // Guards the division. For example, a market value of 50000 over a NAV of 200000
                // gives a ratio of 0.25; a NAV of 0 leaves both ratios at 0.
                if (Product_Nav != 0)
                {
                    Hold_Nav_Ratio_Before = Posi_Market_Value_Before / Product_Nav;
                    Hold_Nav_Ratio_Now = Posi_Market_Value_Now / Product_Nav;
                }
            }
        }

        public ProductSwitchNewPosiInfo(CodeInfo codeInfo, OrderQtyTypeInfo Dimension)
        {
            this.level = 1;
            this.IsSelected = true;
            // Only when Qty_type is 3 does this fill in the code data; otherwise the row carries
            // nothing beyond level and selection.
            if (Dimension.Qty_type == 3)
            {
                this.Stock_Name = codeInfo.StockName;
                this.Exchange_No = codeInfo.ExchangeNo;
                this.Stock_Code = codeInfo.StockCode;
                this.Weight = codeInfo.Weight;
                this.Stock_Code_No = codeInfo.CodeNo;
                this.Stock_Type = codeInfo.StockType;
                this.Last_Price = DC.QuotationDC.Instance.GetLastPrice(Exchange_No, this.Stock_Code, 5000);
            }
        }
        //end 选择代码构造一个记录

        //begin 加载持仓来构造一个记录
        public ProductSwitchNewPosiInfo(int stockCodeNo, AccountInfoViewModel accountInfo)
        {
            this.level = 3;
            this.AccountInfo = accountInfo;
            this.PosiInfo = null;
            // The code number is expected to resolve in CodeDC, because code.CodeInfo is read
            // below without a check.
            var code = DC.CodeDC.Ins.FastFindFirst(stockCodeNo);

            // The shared parameter decides the label. Qty_type 3 labels the row with the product;
            // any other value labels it with the security and shows the distribute ratio.
            if (ProductSwitchParamNewCenter.GetInstance().GetParam().AccountDimension.Qty_type == 3)
            {
                this.Stock_Name = accountInfo.Product_Name;
                this.Stock_Code = accountInfo.Product_No.ToString();
            }
            else
            {
                this.ShowDistributeRatio = true;
                this.Stock_Name = code.CodeInfo.StockName;
                this.Stock_Code = code.CodeInfo.Code;
            }
            this.Exchange_No = code.CodeInfo.ExchangeNo;
            this.Stock_Code_No = stockCodeNo;
            this.Begin_Qty = 0;
            this.Posi_Qty_Before = 0;
            this.Posi_Qty_Now = 0;
            this.Stock_Type = code.CodeInfo.StockType;
            this.Last_Price = DC.QuotationDC.Instance.GetLastPrice(Exchange_No, code.CodeInfo.StockCode, 5000);
            this.Posi_Market_Value_Before = 0;
            this.Posi_Market_Value_Now = 0;

            // AccountInfo in the lambda is the field assigned above. The position values here are
            // zero, so the ratios computed below also come out as 0 whenever the NAV is nonzero.
            var acco = new AccountInfo(DC.AccountDC.Ins.AllStockAccount().Where(p => p.Product.No == AccountInfo.Product_No && p.StatusNormal).FirstOrDefault());
            this.Product_Nav = acco.ProductNAV;
            this.Product_Total_Nav = acco.PdAllAsset;
            Hold_Nav_Ratio_Before = 0;
            Hold_Nav_Ratio_Now = 0;
            if (Product_Nav != 0)
            {
                Hold_Nav_Ratio_Before = Posi_Market_Value_Before / Product_Nav;
                Hold_Nav_Ratio_Now = Posi_Market_Value_Now / Product_Nav;
            }
        }

        /// <summary>
        /// Builds a leaf from an existing position. Quantities start from CommAvailableQty and
        /// market values from CommandRMBMarketValue, with before and now equal until Qty is set.
        /// </summary>
        public ProductSwitchNewPosiInfo(ProductPosiData posiInfo, AccountInfoViewModel accountInfo)
        {
            this.level = 3;
            this.ShowDistributeRatio = true;
            this.AccountInfo = accountInfo;
            this.PosiInfo = posiInfo;
            this.Stock_Name = posiInfo.Code.CodeInfo.StockName;
            this.Stock_Code = posiInfo.Code.CodeInfo.Code;
            this.Exchange_No = posiInfo.Code.CodeInfo.ExchangeNo;
            this.Stock_Code_No = posiInfo.codeNo;
            this.Begin_Qty = posiInfo.BeginQty;
            this.Posi_Qty_Before = posiInfo.CommAvailableQty;
            this.Posi_Qty_Now = posiInfo.CommAvailableQty;
            this.Stock_Type = posiInfo.Code.CodeInfo.StockType;
            this.Last_Price = DC.QuotationDC.Instance.GetLastPrice(Exchange_No, this.Stock_Code, 5000);
            this.Posi_Market_Value_Before = posiInfo.CommandRMBMarketValue;
            this.Posi_Market_Value_Now = posiInfo.CommandRMBMarketValue;
            var acco = new AccountInfo(DC.AccountDC.Ins.AllStockAccount().Where(p => p.Product.No == AccountInfo.Product_No && p.StatusNormal).FirstOrDefault());
            this.Product_Nav = acco.ProductNAV;
            this.Product_Total_Nav = acco.PdAllAsset;
            Hold_Nav_Ratio_Before = 0;
            Hold_Nav_Ratio_Now = 0;
            if (Product_Nav != 0)
            {
                Hold_Nav_Ratio_Before = Posi_Market_Value_Before / Product_Nav;
                Hold_Nav_Ratio_Now = Posi_Market_Value_Now / Product_Nav;
            }
            // Assigning this runs the DistributeRatio setter, but no handler can be subscribed yet
            // during construction, so no event fires.
            DistributeRatio = 1;
        }

        /// <summary>
        /// Account-level row. level already starts at 1 from its initializer, so the row aggregates
        /// over SubItems whatever Qty_type is.
        /// </summary>
        public ProductSwitchNewPosiInfo(AccountInfoViewModel accountInfo, OrderQtyTypeInfo Dimension)
        {
            if (Dimension.Qty_type ==1)
            {
                this.level = 1;
            }
            this.AccountInfo = accountInfo;
            this.Stock_Name = AccountInfo.Product_Name;
            var acco = new AccountInfo(DC.AccountDC.Ins.AllStockAccount().Where(p => p.Product.No == AccountInfo.Product_No && p.StatusNormal).FirstOrDefault());
            this.Product_Nav = acco.ProductNAV;
            this.Product_Total_Nav = acco.PdAllAsset;
        }
        //end 加载持仓来构造一个记录

        public bool IsCalc
        {
            get { return isCalc; }
            set { SetProperty(ref isCalc, value, "IsCalc"); }
        }

        public int Weight
        {
            get { return weight; }
            set { SetProperty(ref weight, value, "Weight"); }
        }

        public bool IsShowSelect
        {
            get { return isShowSelect; }
            set { SetProperty(ref isShowSelect, value, "IsShowSelect"); }
        }

        public bool IsHaveNotBasket
        {
            get { return isHaveNotBasket; }
            set { SetProperty(ref isHaveNotBasket, value, "IsHaveNotBasket"); }
        }

        public bool IsBasket
        {
            get { return isBasket; }
            set { SetProperty(ref isBasket, value, "IsBasket"); }
        }

        public bool NotifyAllCheck
        {
            get { return notifyAllCheck; }
            set { SetProperty(ref notifyAllCheck, value, "NotifyAllCheck"); }
        }

        /// <summary>
        /// Selection entry point. A change pushes the value down to children and asks the parent to
        /// recompute its own state. It also raises SelectChangedHandler unless NotifyAllCheck is
        /// off, and publishes a SwitchChangeDirInfoEventArg for rows that carry a code number.
        /// </summary>
        public bool? IsSelected
        {
            get { return isSelected; }
            set
            {
                // SetProperty returns false when the value is unchanged, which is what ends the
                // up-and-down propagation instead of looping.
                if (SetProperty(ref isSelected, value, "IsSelected"))
                {
                    OnisSelectedChnaged(value);
                    if (SelectChangedHandler != null && NotifyAllCheck)
                    {
                        SelectChangedHandler(this, true);
                    }
                    // Rows with a code number of 0, such as those built from an account only,
                    // publish nothing.
                    if(Stock_Code_No != 0)
                    {
                        WELVAVEX.Client.Commom.EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<SwitchChangeDirInfoEventArg>>().Publish(new SwitchChangeDirInfoEventArg() { StockCodeNo = this.Stock_Code_No, IsSelect = value });
                    }
                }
            }
        }

        /// <summary>
        /// 股票名字
        /// </summary>
        public string Stock_Name
        {
            get { return stock_Name; }
            set { SetProperty(ref stock_Name, value, "Stock_Name"); }
        }

        /// <summary>
        /// 代码编号
        /// </summary>
        public int Stock_Code_No
        {
            get { return stock_Code_No; }
            set { SetProperty(ref stock_Code_No, value, "Stock_Code_No"); }
        }

        /// <summary>
        /// 代码
        /// </summary>
        public string Stock_Code
        {
            get { return stock_Code; }
            set { SetProperty(ref stock_Code, value, "Stock_Code"); }
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public int Exchange_No
        {
            get { return exchange_No; }
            set { SetProperty(ref exchange_No, value, "Exchange_No"); }
        }

        /// <summary>
        /// 期初数量
        /// </summary>
        public double Begin_Qty
        {
            // Leaves return the stored value. Other rows sum their children on every read, or
            // return 0 when SubItems is null; the stored field is ignored for them.
            get
            {
                if (level == 3)
                    return begin_Qty;
                else
                {
                    if (SubItems != null)
                        return SubItems.Sum(p => p.Begin_Qty);
                    return 0;
                }
            }
            set { SetProperty(ref begin_Qty, value, "Begin_Qty"); }
        }

        /// <summary>
        /// 交易前数量
        /// </summary>
        public double Posi_Qty_Before
        {
            get
            {
                if (level == 3)
                    return posi_Qty_Before;
                else
                {
                    if (SubItems != null)
                        return SubItems.Sum(p => p.Posi_Qty_Before);
                    return 0;
                }
            }
            set { SetProperty(ref posi_Qty_Before, value, "Posi_Qty_Before"); }
        }

        /// <summary>
        /// 现持仓量
        /// </summary>
        public double Posi_Qty_Now
        {
            get
            {
                if (level == 3)
                    return posi_Qty_Now;
                else
                {
                    if (SubItems != null)
                        return SubItems.Sum(p => p.Posi_Qty_Now);
                    return 0;
                }
            }
            // A leaf raises the change on itself and every ancestor, both for this property and
            // for Posi_Qty_Diff, which is derived from it and has no notification of its own.
            set
            {
                SetProperty(ref posi_Qty_Now, value, "Posi_Qty_Now");
                if (level == 3)
                {
                    NotifyParentNode("Posi_Qty_Now");
                    NotifyParentNode("Posi_Qty_Diff");
                }
            }
        }

        /// <summary>
        /// 交易增减
        /// </summary>
        public double Posi_Qty_Diff
        {
            // Always computed on read, so for a parent it is the sum of now minus the sum of
            // before. For example, now 1300 and before 1000 give 300.
            get { return Posi_Qty_Now - Posi_Qty_Before; }
            set { SetProperty(ref posi_Qty_Diff, value, "Posi_Qty_Diff"); }
        }
       
        /// <summary>
        /// 持仓/净值前
        /// </summary>
        public double Hold_Nav_Ratio_Before
        {
            // For non-leaf rows the shared AccountDimension decides the method. Qty_type 3 divides
            // summed market value by summed NAV. Any other value adds the children's own ratios
            // together.
            get
            {
                if (level == 3)
                    return hold_Nav_Ratio_Before;
                else 
                {
                    var param = ProductSwitchParamNewCenter.GetInstance().GetParam();
                    if (param.AccountDimension.Qty_type == 3)
                    {
                        if (this.QtyTypeInfo != null)
                        {
                            switch (QtyTypeInfo.Qty_type)
                            {
                                // Qty_type 19 divides by the summed Product_Total_Nav; 11 and
                                // every other type divide by the summed Product_Nav. For example,
                                // children with 30000 and 20000 over NAVs of 200000 and 300000
                                // give 50000 / 500000 = 0.1. If SubItems is empty, both sums are 0
                                // and the double division yields NaN.
                                case 11:
                                    if (SubItems != null)
                                        return SubItems.Sum(p => p.Posi_Market_Value_Before) / SubItems.Sum(p => p.Product_Nav);
                                    return 0;

                                case 19:
                                    if (SubItems != null)
                                        return SubItems.Sum(p => p.Posi_Market_Value_Before) / SubItems.Sum(p => p.Product_Total_Nav);
                                    return 0;
                                default:
                                    if (SubItems != null)
                                        return SubItems.Sum(p => p.Posi_Market_Value_Before) / SubItems.Sum(p => p.Product_Nav);
                                    return 0;
                            }
                        }
                        else
                        {
                            if (SubItems != null)
                                return SubItems.Sum(p => p.Posi_Market_Value_Before) / SubItems.Sum(p => p.Product_Nav);
                            return 0;
                        }
                        
                    }
                    else
                    {
                        // Adds the children's ratios rather than dividing totals. The same two
                        // children give 0.15 + 0.0667 ≈ 0.2167.
                        if (SubItems != null)
                            return SubItems.Sum(p => p.Hold_Nav_Ratio_Before);
                        return 0;
                    }
                }
            }
            // Only leaves push the change up the tree; a parent's own stored value is never read
            // by its getter.
            set
            {
                SetProperty(ref hold_Nav_Ratio_Before, value, "Hold_Nav_Ratio_Before");
                if (level == 3)
                {
                    NotifyParentNode("Hold_Nav_Ratio_Before");
                }
            }
        }

        /// <summary>
        /// 持仓/净值现
        /// </summary>
        public double Hold_Nav_Ratio_Now
        {
            // Mirrors Hold_Nav_Ratio_Before, using the current market values instead of the
            // pre-trade ones.
            get 
            {
                if (level == 3)
                    return hold_Nav_Ratio_Now;
                else
                {
                    var param = ProductSwitchParamNewCenter.GetInstance().GetParam();
                    if (param.AccountDimension.Qty_type == 3)
                    {
                        if (this.QtyTypeInfo != null)
                        {
                            switch(QtyTypeInfo.Qty_type)
                            {
                                case 11:
                                    if (SubItems != null)
                                        return SubItems.Sum(p => p.Posi_Market_Value_Now) / SubItems.Sum(p => p.Product_Nav);
                                    return 0;

                                case 19:
                                    if (SubItems != null)
                                        return SubItems.Sum(p => p.Posi_Market_Value_Now) / SubItems.Sum(p => p.Product_Total_Nav);
                                    return 0;
                                default:
                                    if (SubItems != null)
                                        return SubItems.Sum(p => p.Posi_Market_Value_Now) / SubItems.Sum(p => p.Product_Nav);
                                    return 0;
                            }
                        }
                        else
                        {
                            if (SubItems != null)
                                return SubItems.Sum(p => p.Posi_Market_Value_Now) / SubItems.Sum(p => p.Product_Nav);
                            return 0;
                        }
                        
                    }
                    else
                    {
                        if (SubItems != null)
                            return SubItems.Sum(p => p.Hold_Nav_Ratio_Now);
                        return 0;
                    }
                }
            }
            set
            {
                // Notifies ancestors of Posi_Ratio_Diff as well, because that difference is
                // computed from this value on read.
                SetProperty(ref hold_Nav_Ratio_Now, value, "Hold_Nav_Ratio_Now");
                if (level == 3)
                {
                    NotifyParentNode("Hold_Nav_Ratio_Now");
                    NotifyParentNode("Posi_Ratio_Diff");
                }
            }
        }

        /// <summary>
        /// 持仓/净值增减
        /// </summary>
        public double Posi_Ratio_Diff
        {
            // Computed on read from the two ratio getters, so on a parent it follows whichever
            // aggregation those getters choose.
            get { return Hold_Nav_Ratio_Now - Hold_Nav_Ratio_Before; }
            set { SetProperty(ref posi_Ratio_Diff, value, "Posi_Ratio_Diff"); }
        }

        /// <summary>
        /// 现市值前
        /// </summary>
        public double Posi_Market_Value_Before
        {
            get
            {
                if (level == 3)
                    return posi_Market_Value_Before;
                else
                {
                    if (SubItems != null)
                        return SubItems.Sum(p => p.Posi_Market_Value_Before);
                    return 0;
                }
            }
            set { SetProperty(ref posi_Market_Value_Before, value, "Posi_Market_Value_Before"); }
        }

        /// <summary>
        /// 现市值现
        /// </summary>
        public double Posi_Market_Value_Now
        {
            get
            {
                if (level == 3)
                    return posi_Market_Value_Now;
                else
                {
                    if (SubItems != null)
                        return SubItems.Sum(p => p.Posi_Market_Value_Now);
                    return 0;
                }
                
            }
            // A leaf also notifies ancestors of Posi_Market_Value_Diff, which is derived from this
            // value.
            set 
            {
                SetProperty(ref posi_Market_Value_Now, value, "Posi_Market_Value_Now");
                if (level == 3)
                {
                    NotifyParentNode("Posi_Market_Value_Now");
                    NotifyParentNode("Posi_Market_Value_Diff");
                }
            }
        }

        /// <summary>
        /// 现市值增减
        /// </summary>
        public double Posi_Market_Value_Diff
        {
            // Computed on read. For example, a now value of 13650 and a before value of 10500 give
            // 3150.
            get { return Posi_Market_Value_Now - Posi_Market_Value_Before; }
            set { SetProperty(ref posi_Market_Value_Diff, value, "Posi_Market_Value_Diff"); }
        }

        /// <summary>
        /// 代码类型
        /// </summary>
        public int Stock_Type
        {
            get { return stock_Type; }
            set { SetProperty(ref stock_Type, value, "Stock_Type"); }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double Last_Price
        {
            get { return last_Price; }
            set { SetProperty(ref last_Price, value, "Last_Price"); }
        }

        /// <summary>
        /// 汇率
        /// </summary>
        public double Rate
        {
            get { return rate; }
            set { SetProperty(ref rate, value, "Rate"); }
        }

        /// <summary>
        /// 折算价
        /// </summary>
        public double CalcPrice
        {
            get { return calcPrice; }
            set { SetProperty(ref calcPrice, value, "CalcPrice"); }
        }

        /// <summary>
        /// Stored as-is on every level and never aggregated. The ratio getters of a parent sum the
        /// children's values of this property.
        /// </summary>
        public double Product_Nav
        {
            get { return product_Nav; }
            set { SetProperty(ref product_Nav, value, "Product_Nav"); }
        }

        public double Product_Total_Nav
        {
            get { return product_Total_Nav; }
            set { SetProperty(ref product_Total_Nav, value, "Product_Total_Nav"); }
        }


        public ObservableCollection<ProductSwitchNewPosiInfo> SubItems
        {
            get { return subItems; }
            set { SetProperty(ref subItems, value, "SubItems"); }
        }

        public ProductSwitchNewPosiInfo ParentNode
        {
            get { return parentNode; }
            set { SetProperty(ref parentNode, value, "ParentNode"); }
        }

        public double CalcQty
        {
            get { return calcQty; }
            set { SetProperty(ref calcQty, value, "CalcQty"); }
        }

        /// <summary>
        /// ActulQty is raised by hand because it is computed from Qty. UpdateParam then rewrites
        /// the current quantity, market value and ratio for this entered quantity.
        /// </summary>
        public double Qty
        {
            get { return qty; }
            set 
            { 
                SetProperty(ref qty, value,"Qty");
                this.OnPropertyChanged("ActulQty");
                UpdateParam(value);
            }
        }

        /// <summary>
        /// Absolute value of Qty, so a quantity of -300 displays as 300.
        /// </summary>
        public double ActulQty
        {
            get
            {
                return Math.Abs(Qty);
            }
        }

        /// <summary>
        /// Added on top of the pre-trade quantity in the non-target and non-basket cases of
        /// UpdateParam.
        /// </summary>
        public double CalcQtyBefore
        {
            get { return calcQtyBefore; }
            set { SetProperty(ref calcQtyBefore, value, "CalcQtyBefore"); }
        }

        public bool IsCreateList
        {
            get { return isCreateList; }
            set { SetProperty(ref isCreateList, value, "IsCreateList"); }
        }

        /// <summary>
        /// On a non-leaf row, SubItems must be set before this assignment, since it is enumerated
        /// directly. The value is copied to each selected child, and each child's pre-trade ratio
        /// is recomputed with the matching denominator.
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return qtyTypeInfo; }
            set 
            { 
                SetProperty(ref qtyTypeInfo, value, "QtyTypeInfo");
                if (level != 3)
                {
                    // Unselected children keep their previous type and ratio. If value is null,
                    // selected children get null but their ratios stay as they were.
                    foreach (var i in SubItems.Where(p => p.IsSelected == true))
                    {
                        i.QtyTypeInfo = value;
                        if (value != null)
                        {
                            switch (value.Qty_type)
                            {
                                case 11:
                                    if(i.Product_Nav != 0)
                                        i.Hold_Nav_Ratio_Before = i.Posi_Market_Value_Before / i.Product_Nav;
                                    // continue here advances the foreach loop to the next child,
                                    // not just out of the switch. A zero denominator leaves the
                                    // child's ratio unchanged.
                                    continue;

                                case 19:
                                    if (i.Product_Total_Nav != 0)
                                        i.Hold_Nav_Ratio_Before = i.Posi_Market_Value_Before / i.Product_Total_Nav;
                                    continue;
                                default:
                                    if(i.Product_Nav != 0)
                                        i.Hold_Nav_Ratio_Before = i.Posi_Market_Value_Before / i.Product_Nav;
                                    continue;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every assignment recalculates the converted price, because the rate lookup depends on
        /// direction.
        /// </summary>
        public int Dir
        {
            get { return dir; }
            set
            {
                SetProperty(ref dir, value, "Dir");
                UpdateCalcPrice();
            }
        }

        /// <summary>
        /// Starts as an empty instance; the constructors that take an account replace it.
        /// </summary>
        public AccountInfoViewModel AccountInfo = new AccountInfoViewModel();

        public string VolumeText
        {
            get { return volumeText; }
            set { SetProperty(ref volumeText, value, "VolumeText"); }
        }

        public bool NotCalc
        {
            get { return notCalc; }
            set { SetProperty(ref notCalc, value, "NotCalc"); }
        }

        /// <summary>
        /// SetProperty's result is not checked, so the handler fires on every assignment, even one
        /// with the same value. Setting NotCalc to true suppresses it.
        /// </summary>
        public int DistributeRatio
        {
            get { return distributeRatio; }
            set { SetProperty(ref distributeRatio, value, "DistributeRatio");
            if (ChangedDistributeRatioHandler != null && !NotCalc)
            {
                ChangedDistributeRatioHandler(this, true);
            }
            }
        }

        public bool ShowDistributeRatio
        {
            get { return showDistributeRatio; }
            set { SetProperty(ref showDistributeRatio, value, "ShowDistributeRatio"); }
        }

        public bool ShowNotHKTips
        {
            get { return showNotHKTips; }
            set { SetProperty(ref showNotHKTips, value, "ShowNotHKTips"); }
        }

        /// <summary>
        /// Recurses to the root before raising. The root's PropertyChanged fires first, then each
        /// level down to this row.
        /// </summary>
        private void NotifyParentNode(string name)
        {
            if (ParentNode != null)
            {
                ParentNode.NotifyParentNode(name);
            }
            OnPropertyChanged(name);
        }
        
        /// <summary>
        /// Only for Exchange_No 3 or 4, the rate comes from DC.HKRateDC, keyed by product number,
        /// asset account number and 0, plus exchange and Dir. CalcPrice is then rounded to 2
        /// decimals, e.g. 10.00 × 0.9123 = 9.12. Other exchanges leave Rate and CalcPrice
        /// untouched.
        /// </summary>
        private void UpdateCalcPrice()
        {
            if (Exchange_No == 3 || Exchange_No == 4)
            {
                Rate = DC.HKRateDC.Ins.GetRate(new AccountKey(this.AccountInfo.Product_No, this.AccountInfo.AssetAccoNo, 0), Exchange_No, Dir);

                CalcPrice = Math.Round(Last_Price * Rate,2);
            }
        }

        /// <summary>
        /// Recomputes the current quantity from the entered change, then the market value from it,
        /// then the ratio from that. Each step relies on the previous result, so the order matters.
        /// </summary>
        private void UpdateParam(double qty)
        {
            var param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            if(param.AccountDimension.Qty_type == 3)
            {
                // With a TARGET direction the entered quantity is added only to the pre-trade
                // quantity. Otherwise CalcQtyBefore is added too. For example, 300 + 1000 gives
                // 1300, or 1500 with a CalcQtyBefore of 200.
                if (param.Dir == Direction.TARGET)
                {
                    Posi_Qty_Now = qty + Posi_Qty_Before;
                }
                else
                {
                    Posi_Qty_Now = qty + Posi_Qty_Before + CalcQtyBefore;
                }                
            }
            else
            {
                // With SharesDimension 1, a non-target basket row adds CalcQtyBefore. A code found
                // among the basket components does not. Every other case, including other
                // SharesDimension values, adds it.
                if (param.SharesDimension == 1)
                {
                    if (param.Dir != Direction.TARGET && IsBasket)
                    {
                        Posi_Qty_Now = qty + Posi_Qty_Before + CalcQtyBefore;
                    }
                    else if (param.BasketInfo.GetComs().FirstOrDefault(p => p.StockCodeNo == Stock_Code_No) != null)
                    {
                        Posi_Qty_Now = qty + Posi_Qty_Before;
                    }
                    else
                    {
                        Posi_Qty_Now = qty + Posi_Qty_Before + CalcQtyBefore;
                    }
                }
                else
                {
                    Posi_Qty_Now = qty + Posi_Qty_Before + CalcQtyBefore;
                }
            }
            
            
            // Rate is reset to 1 and replaced only for codes whose CodeInfo reports IsHK. This
            // overwrites any rate UpdateCalcPrice stored earlier.
            Rate = 1;

            var code = DC.CodeDC.Ins.FindLast(p => p.CodeInfo.CodeNo == Stock_Code_No);

            if(code != null && code.CodeInfo.IsHK)
                Rate = DC.HKRateDC.Ins.GetAvgRate(Exchange_No);

            // For example, 1300 shares × 10.5 × a rate of 1 gives 13650. The setter then notifies
            // the ancestors.
            Posi_Market_Value_Now = (Posi_Qty_Now) * Last_Price * Rate;

            // A leaf without its own type borrows the shared parameter's type. Because the row is
            // a leaf, the setter does not walk any children.
            if(this.QtyTypeInfo == null)
                this.QtyTypeInfo = param.QtyTypeInfo;

            // Qty_type 19 measures against Product_Total_Nav; 11 and any other type use
            // Product_Nav. With no type at all, the current ratio is not updated.
            if (this.QtyTypeInfo != null)
            {
                switch (this.QtyTypeInfo.Qty_type)
                {
                    case 11:
                        Set_Hold_nav_ratio(this.Product_Nav);
                        break;
                    case 19:
                        Set_Hold_nav_ratio(this.Product_Total_Nav);
                        break;
                    default:
                        Set_Hold_nav_ratio(this.Product_Nav);
                        break;

                }
            }

        }

        /// <summary>
        /// Pushes the new value to each child with NotifyAllCheck off, so children do not raise
        /// SelectChangedHandler, and with ShowNotHKTips off during the update. It then has the
        /// parent recount its children, with the parent's NotifyAllCheck off for the same reason.
        /// </summary>
        private void OnisSelectedChnaged(bool? value)
        {
            if (SubItems != null && NotifyChild)
            {
                foreach (var i in SubItems)
                {
                    i.NotifyAllCheck = false;
                    i.ShowNotHKTips = false;
                    i.DownSetIsSelect(value);
                    i.ShowNotHKTips = true;
                    i.NotifyAllCheck = true;
                }
            }
            if (ParentNode != null && NotifyParent)
            {
                ParentNode.NotifyAllCheck = false;
                ParentNode.UpSetIsSelect(value);
                ParentNode.NotifyAllCheck = true;
            }
        }

        /// <summary>
        /// Turns off upward notification so the child's own change does not make the parent recount
        /// mid-loop. The child still pushes the value further down to its own children.
        /// </summary>
        public void DownSetIsSelect(bool? isSelected)
        {
            NotifyParent = false;
            IsSelected = isSelected;
            NotifyParent = true;
        }

        /// <summary>
        /// Recomputes this row's state from its children and stops the result from being pushed
        /// back down. Its own change can still travel further up to its parent.
        /// </summary>
        public void UpSetIsSelect(bool? isSelected)
        {
            NotifyChild = false;

            // A row with no children is simply marked unselected.
            if (this.SubItems == null)
            {
                this.IsSelected = false;
                NotifyChild = true;
                return;
            }

            var count = this.SubItems.Count();
            // Children whose value is null count in neither total, so any such child makes the
            // parent null.
            var selectCount = this.SubItems.Count(p => p.IsSelected == true);
            var noSelectCount = this.SubItems.Count(p => p.IsSelected == false);
            // An empty collection has count 0 equal to selectCount 0, so it becomes selected.
            if (count == selectCount)
            {
                IsSelected = true;
            }
            else if (count == noSelectCount)
            {
                IsSelected = false;
            }
            else
            {
                IsSelected = null;
            }
            NotifyChild = true;
        }

        /// <summary>
        /// Changes selection, with full propagation and event publishing, but without raising
        /// SelectChangedHandler on this row.
        /// </summary>
        public void SetIsSelect(bool? isSelect)
        {
            NotifyAllCheck = false;
            IsSelected = isSelect;
            NotifyAllCheck = true;
        }

        /// <summary>
        /// A NAV of zero or below gives 0 rather than dividing. For example, 13650 / 200000 gives
        /// about 0.068.
        /// </summary>
        public void Set_Hold_nav_ratio(double NAV)
        {
            if(NAV > 0)
            {
                Hold_Nav_Ratio_Now = this.Posi_Market_Value_Now / NAV;
            }
            else
            {
                Hold_Nav_Ratio_Now = 0;
            }
        }

        /// <summary>
        /// Uses reflection to raise PropertyChanged for every public property, refreshing all
        /// bindings at once, including the aggregated and computed ones.
        /// </summary>
        public void UpdateProperty()
        {
            foreach (var i in typeof(ProductSwitchNewPosiInfo).GetProperties())
            {
                this.OnPropertyChanged(i.Name);
            }
        }
    }
}
