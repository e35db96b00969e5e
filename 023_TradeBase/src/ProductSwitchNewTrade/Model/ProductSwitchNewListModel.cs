/*
 * Rows of a two-level order list: a product row (level 1) groups detail rows (level 2), one for
 * each security to trade. Detail rows keep quantity, amount, available quantity and market value
 * in their own fields. A product row's getters sum those fields over SubItems, so a product total
 * is only as current as its children. Edits on a detail row raise PropertyChanged up through
 * ParentNode and fire ChangedHandler. Check-box state flows down to children and is recounted
 * upward into true, false or null. Callers must link ParentNode and SubItems themselves, since no
 * constructor sets ParentNode. ProductSwitchStockAddModel is a separate entry row filled from a
 * chosen CodeInfo.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Linq;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchNewTrade.Center;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.ProductSwitchNewTrade.Model
{
    /// <summary>
    /// 成交清单
    /// </summary>
    public class ProductSwitchNewListModel : BindableBase, ISelectedProductSwitchChanged
    {
        /// <summary>
        /// Builds a row from a position line, and the order of steps matters. level is set to 2 and
        /// Command_Dir is assigned before Qty, because the Qty and AbsQty setters branch on both.
        /// Price is assigned after Qty, so the amount computed inside the Qty setter uses a price
        /// of 0 and is redone when Price is set. isChangeLimitPrice is turned on last, so the
        /// starting price is not copied into LimitPrice; only later price edits are.
        /// </summary>
        public ProductSwitchNewListModel(ProductSwitchNewPosiInfo subItem, bool detailLevel)
        {
            CanModify = false;
            AccountInfo = subItem.AccountInfo;
            if (detailLevel)
            {
                this.level = 2;//代表账户末级,成交明细数据
                this.Stock_Code_No = subItem.Stock_Code_No;
                // Reads the shared page parameter, so GetParam() and its AccountDimension must be
                // non-null here. When Qty_type is 3, code and name come from the code lookup by
                // Stock_Code_No and stay null if nothing is found.
                if (ProductSwitchParamNewCenter.GetInstance().GetParam().AccountDimension.Qty_type == 3)
                {
                    var codeInfo = DC.CodeDC.Ins.FastFindFirst(this.Stock_Code_No);
                    if (codeInfo != null)
                    {
                        this.Stock_Code = codeInfo.CodeInfo.StockCode;
                        this.Stock_Name = codeInfo.CodeInfo.StockName;
                    }
                }
                else
                {
                    this.Stock_Code = subItem.Stock_Code;
                    this.Stock_Name = subItem.Stock_Name;
                }
                this.Exchange_No = subItem.Exchange_No;
                this.Command_Dir = subItem.Dir;//买卖方向 1=买。2=卖
                //当前选择维度数量=标的可下单数量
                this.Qty = subItem.Posi_Qty_Diff;
                this.Price = subItem.CalcPrice;
                //金额=交易数量*下单价格
                this.Amt_RMB = this.Price * this.Qty;
                this.Available_Qty = subItem.Posi_Qty_Before;
                this.Hold_Amting = subItem.Posi_Market_Value_Before;
                this.CanModify = true;
                this.isChangeLimitPrice = true;
            }
            else
            {
                // Not a detail row: level keeps its default of 1 and SubItems stays null, so every
                // summed getter returns 0 until the caller assigns SubItems.
                this.Stock_Name = AccountInfo.Product_Name;//显示产品名称
            }
        }

        /// <summary>
        /// Level 1 with no SubItems, so the sums read 0 until children are attached.
        /// </summary>
        public ProductSwitchNewListModel()
        {
            this.CanModify = true;
        }

        public ProductSwitchNewListModel(AccountInfoViewModel account)
        {
            level = 1;//产品级
            AccountInfo = account;
            Stock_Name = account.Product_Name;
            // Runs the selection change logic at once. With empty SubItems and no ParentNode
            // nothing propagates, and no handler can be subscribed yet.
            IsSelected = true;
            SubItems = new System.Collections.ObjectModel.ObservableCollection<ProductSwitchNewListModel>();
            this.CanModify = false;

        }

        private string stock_Name;
        /// <summary>
        /// 代码名称
        /// </summary>
        public string Stock_Name
        {
            get { return stock_Name; }
            set { SetProperty(ref stock_Name, value); }
        }

        private int stock_Code_No;
        /// <summary>
        /// 合约编号
        /// </summary>
        public int Stock_Code_No
        {
            get { return stock_Code_No; }
            set { SetProperty(ref stock_Code_No, value); }
        }

        private string stock_Code;
        /// <summary>
        /// 代码
        /// </summary>
        public string Stock_Code
        {
            get { return stock_Code; }
            set
            {
                SetProperty(ref stock_Code, value);
            }
        }

        private int exchange_No;
        /// <summary>
        /// 市场编号
        /// </summary>
        public int Exchange_No
        {
            get { return exchange_No; }
            set { SetProperty(ref exchange_No, value); }
        }

        private int command_Dir;
        /// <summary>
        /// 买卖方向 1=委托买入。2=委托卖出
        /// </summary>
        public int Command_Dir
        {
            get { return command_Dir; }
            set { SetProperty(ref command_Dir, value); }
        }

        /// <summary>
        /// 下单数量
        /// </summary>
        public double Qty
        {
            get
            {
                if (level == 2)
                {
                    return qty;
                }
                else
                {
                    // Sums the children's backing field rather than their Qty property, so only
                    // the level directly below is added up.
                    return this.SubItems == null ? 0 : SubItems.Sum(p => p.qty);
                }
            }
            set
            {
                // Order of effects: store the signed value, refresh ancestors, mirror the value
                // into AbsQty (whose setter may write Qty back), then recompute the amount.
                SetProperty(ref qty, value);
                if (level == 2)
                {
                    NotifyParentNode("Qty");
                }
                AbsQty = Math.Abs(value);
                UpdateCalcParam();
            }
        }
        private double qty;

        public double AbsQty
        {
            get
            {
                if (level == 2)
                {
                    return Math.Abs(absQty);
                }
                else
                {
                    return this.SubItems == null ? 0 : Math.Abs(SubItems.Sum(p => p.absQty));
                }
            }
            set
            {
                // On sell rows an edited absolute size is stored in Qty as a negative number. On
                // buy detail rows it is stored in Qty as is.
                if (this.Command_Dir == Direction.SELL && this.Qty != value * -1)
                {
                    // Setting Qty re-enters this setter through the Qty setter's AbsQty
                    // assignment. Example on a sell row with Qty -100 when 50 is entered: Qty
                    // becomes -50 and the Qty setter sets AbsQty to 50. The inner call finds Qty
                    // already at -50, so it only stores and recalculates, and then the outer call
                    // finishes. ChangedHandler therefore fires several times for one edit.
                    this.Qty = value * -1;
                }
                else if (this.level == 2 && this.Command_Dir == Direction.BUY && this.Qty != value)
                {
                    this.Qty = value;
                }
                SetProperty(ref absQty, value);
                if (level == 2)
                {
                    NotifyParentNode("AbsQty");
                }
                UpdateCalcParam();
                if (ChangedHandler != null)
                {
                    ChangedHandler(this, this);
                }
            }
        }
        private double absQty;

        private double price;
        /// <summary>
        /// 下单价格
        /// </summary>
        public double Price
        {
            get { return this.price; }
            set
            {
                SetProperty(ref this.price, value);
                UpdateCalcParam();
                // Once the detail constructor has finished, a price change also overwrites
                // LimitPrice, whose setter logs a warning naming AccountInfo.Product_No and
                // Stock_Code.
                if (isChangeLimitPrice)
                {
                    LimitPrice = value;
                }
            }
        }
        /// <summary>
        /// A public switch that is false by default, so rows built by the other constructors never
        /// copy Price into LimitPrice unless a caller turns it on.
        /// </summary>
        public bool isChangeLimitPrice = false;
        private double limitPrice;
        /// <summary>
        /// 限价
        /// </summary>
        public double LimitPrice
        {
            get
            {
                return limitPrice;
            }
            set
            {
                SetProperty<double>(ref limitPrice, value);
                WELVAVEX.Client.Commom.LogHelper.Logger.Warn("产品调仓指令生成清单后，市价指令改为限价，限价为 ：" + value + ",产品编号：" + AccountInfo.Product_No + ",股票代码：" + Stock_Code);
            }
        }

        private double amt_RMB;
        /// <summary>
        /// 金额
        /// </summary>
        public double Amt_RMB
        {
            get
            {
                if (level == 2)
                {
                    return amt_RMB;
                }
                else
                {
                    // Product rows add the children's signed amounts, so with mixed signs this
                    // total can differ from the summed Abs_Amt_RMB.
                    return this.SubItems == null ? 0 : SubItems.Sum(p => p.amt_RMB);
                }
            }
            set
            {
                SetProperty(ref amt_RMB, value);
                // Keeps the absolute amount in step on every write.
                Abs_Amt_RMB = Math.Abs(value);
                if (level == 2)
                {
                    NotifyParentNode("Amt_RMB");
                }
            }
        }

        private double abs_Amt_RMB;
        /// <summary>
        /// 金额
        /// </summary>
        public double Abs_Amt_RMB
        {
            get
            {
                if (level == 2)
                {
                    return Math.Abs(abs_Amt_RMB);
                }
                else
                {
                    return this.SubItems == null ? 0 : SubItems.Sum(p => Math.Abs(p.abs_Amt_RMB));
                }
            }
            set
            {
                // The stored value is made non-negative here, and the getter applies Math.Abs
                // again.
                SetProperty(ref abs_Amt_RMB, Math.Abs(value));
                if (level == 2)
                {
                    NotifyParentNode("Abs_Amt_RMB");
                }
            }
        }

        private double available_Qty;
        /// <summary>
        /// 可用数量
        /// </summary>
        public double Available_Qty
        {
            get
            {
                if (level == 2)
                {
                    return available_Qty;
                }
                else
                {
                    return this.SubItems == null ? 0 : SubItems.Sum(p => p.available_Qty);
                }
            }
            set
            {
                SetProperty(ref available_Qty, value);
                if (level == 2)
                {
                    NotifyParentNode("Available_Qty");
                }
            }
        }

        private double hold_Amting;
        /// <summary>
        /// 市值
        /// </summary>
        public double Hold_Amting
        {
            get
            {
                if (level == 2)
                {
                    return hold_Amting;
                }
                else
                {
                    return this.SubItems == null ? 0 : SubItems.Sum(p => p.hold_Amting);
                }
            }
            set
            {
                SetProperty(ref hold_Amting, value);
                if (level == 2)
                {
                    NotifyParentNode("Hold_Amting");
                }
            }
        }

        private bool canModify;
        /// <summary>
        /// 是否显示修改
        /// </summary>
        public bool CanModify
        {
            get
            {
                return this.canModify;
            }
            set
            {
                SetProperty(ref this.canModify, value);
            }
        }

        public event EventHandler<ProductSwitchNewListModel> ChangedHandler = null;
        public event EventHandler<bool> SelectChangedHandler = null;

        private bool? isSelected = false;
        /// <summary>
        /// 账户是否选中
        /// </summary>
        public bool? IsSelected
        {
            get { return isSelected; }
            set
            {
                // SetProperty returns false when the value is unchanged, so setting the same value
                // again raises no handler and causes no propagation. SelectChangedHandler always
                // receives true, whatever the new value.
                if (SetProperty<bool?>(ref isSelected, value))
                {
                    if (SelectChangedHandler != null)
                    {
                        SelectChangedHandler(this, true);
                    }
                    OnisSelectedChnaged(value);
                }
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<ProductSwitchNewListModel> subItems;
        public System.Collections.ObjectModel.ObservableCollection<ProductSwitchNewListModel> SubItems
        {
            get { return subItems; }
            set
            {
                SetProperty(ref subItems, value);
            }
        }

        /// <summary>
        /// Public, and read by every summing getter and most setters. A detail row must have it set
        /// to 2 before any values are written, or they are handled as product-row values.
        /// </summary>
        public int level = 1;//1代表汇总层次， 2 代表账户明细层次

        private ProductSwitchNewListModel parentNode;
        public ProductSwitchNewListModel ParentNode
        {
            get { return parentNode; }
            set
            {
                SetProperty(ref parentNode, value);
            }
        }
        /// <summary>
        /// Starts as an empty instance rather than null; the LimitPrice setter reads Product_No
        /// from it.
        /// </summary>
        public AccountInfoViewModel AccountInfo = new AccountInfoViewModel();//账户信息

        /// <summary>
        /// 更新计算参数（重新计算金额等）
        /// </summary>
        private void UpdateCalcParam()
        {
            // Uses AbsQty, so the amount is never negative after an edit; for example, AbsQty 200
            // at Price 5.5 gives 1100. On a product row the result lands in its own field, which
            // the summing getter never reads.
            Amt_RMB = AbsQty * Price;
            if (ChangedHandler != null)
            {
                ChangedHandler(this, this);
            }
        }

        /// <summary>
        /// Recurses to the root first, so PropertyChanged for the same name is raised on each
        /// ancestor before this row, letting product totals refresh when a child value changes.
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
        /// Re-entry guards. Each is turned off for the length of one programmatic change, so a push
        /// down is not echoed back up and a recount from below is not pushed back down.
        /// </summary>
        bool NotifyParent = true;//是否告知上级节点
        bool NotifyChild = true;//是否告知子节点
        private void OnisSelectedChnaged(bool? value)
        {
            if (SubItems != null && NotifyChild)
            {
                foreach (var item in SubItems)
                {
                    // Each child keeps pushing to its own children but not back to this row.
                    item.DownSetIsSelect(value);
                }
            }
            if (ParentNode != null && NotifyParent)
            {
                ParentNode.UpSetIsSelect(value);
            }
        }
        /// <summary>
        /// 父级设置子级
        /// </summary>
        /// <param name="isSelected"></param>
        public void DownSetIsSelect(bool? isSelected)
        {
            NotifyParent = false;
            IsSelected = isSelected;
            NotifyParent = true;
        }
        /// <summary>
        /// 子级设置父级
        /// </summary>
        /// <param name="isSelected"></param>
        public void UpSetIsSelect(bool? isSelected)
        {
            NotifyChild = false;
            if (SubItems == null)
            {
                // A row without children cannot be partly selected, so it is set to false.
                IsSelected = false;
                NotifyChild = true;
                return;
            }
            // The argument is ignored and the state is recounted from all children. Example with
            // three children: all true gives true, all false gives false, and two true with one
            // false gives null. A child whose own value is null also leads to null.
            int count = SubItems.Count();
            int selectAll = SubItems.Where(p => p.IsSelected == true).Count();
            int selectNo = SubItems.Where(p => p.IsSelected == false).Count();
            if (count == selectAll)
            {
                IsSelected = true;
            }
            else if (count == selectNo)
            {
                IsSelected = false;
            }
            else
            {
                IsSelected = null;
            }
            NotifyChild = true;
        }

        public void SetIsSelect(bool isSelect)
        {
            IsSelected = isSelect;
        }

        /// <summary>
        /// 更改当前显示的所有属性绑定
        /// </summary>
        public void UpdateProperty()
        {
            // Raises PropertyChanged for every public property, found by reflection, so bindings
            // reread all values including the summed totals; ChangedHandler is not raised.
            System.Reflection.PropertyInfo[] pro = typeof(ProductSwitchNewListModel).GetProperties();
            foreach (var item in pro)
            {
                OnPropertyChanged(item.Name);
            }
        }
    }

    /// <summary>
    /// 方案页成分证券录入类
    /// </summary>
    public class ProductSwitchStockAddModel : BindableBase
    {
        public ProductSwitchStockAddModel()
        {
            // The command is created once and its setter is private, so it never changes after
            // construction.
            this.ClearSelectionCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
        }
        /// <summary>
        /// 下拉框选择代码
        /// </summary>
        private CodeInfo selectedContractCode;

        public CodeInfo SelectedContractCode
        {
            get { return this.selectedContractCode; }
            set
            {
                // Only a different value reaches SetStockCodeInfo, and a null selection leaves the
                // code fields as they were; this is why clearing resets them one by one.
                if (this.selectedContractCode != value)
                {
                    this.SetProperty(ref this.selectedContractCode, value);
                    this.SetStockCodeInfo(value);
                }
            }
        }

        /// <summary>
        /// 代码
        /// </summary>
        private string stockCode;

        public string StockCode
        {
            get { return this.stockCode; }
            set
            {
                this.SetProperty(ref this.stockCode, value);
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string stockName;

        public string StockName
        {
            get { return this.stockName; }
            set { this.SetProperty(ref this.stockName, value); }
        }

        /// <summary>
        /// 市场编号
        /// </summary>
        private int exchangeNo;

        public int ExchangeNo
        {
            get { return this.exchangeNo; }
            set
            {
                this.SetProperty(ref this.exchangeNo, value);
            }
        }
        /// <summary>
        /// 权重
        /// </summary>
        private int weight;

        public int Weight
        {
            get { return this.weight; }
            set { this.SetProperty(ref this.weight, value); }
        }


        /// <summary>
        /// 任意文字1
        /// </summary>
        private string codeText;

        public string CodeText
        {
            get { return this.codeText; }
            set
            {
                this.SetProperty(ref this.codeText, value);
            }
        }

        /// <summary>
        /// 清除选择命令
        /// </summary>
        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// Weight is not reset, so it keeps its last value after a clear.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            this.SelectedContractCode = null;
            this.CodeText = "";
            this.StockCode = "";
            this.StockName = "";
            this.ExchangeNo = 0;
        }
        /// <summary>
        /// 通过证券配置的下拉选项设置标的的相关信息
        /// </summary>
        /// <param name="codeInfo"></param>
        private void SetStockCodeInfo(CodeInfo codeInfo)
        {
            if (codeInfo != null)
            {
                this.StockCode = codeInfo.StockCode;
                this.StockName = codeInfo.StockName;
                this.ExchangeNo = codeInfo.ExchangeNo;
            }
        }
    }
}
