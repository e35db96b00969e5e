/*
 * Models one node of a three-level tree for distributing product switch commands. Level 1 is a
 * product, level 2 is an asset account plus exchange group built from AccountData, and level 3 is
 * a single security line. Leaves store quantity, amount, position and value differences, while
 * every other level returns sums over SubItems, so leaf setters push PropertyChanged up the
 * ParentNode chain to refresh those totals. Setting Command_Qty recomputes the signed position
 * change, its market value and NAV share, and the amount from the price. Selection is tri-state
 * and spreads down to children and up to parents, with two flags stopping the echo back.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TradeBase.ProductSwitchNewTrade.Center;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.ProductSwitchNewTrade.Model
{
    /// <summary>
    /// BindableBase supplies SetProperty, which raises PropertyChanged and returns true only when
    /// the stored value actually changes; several setters below rely on that return value.
    /// </summary>
    public class ProductSwitchDistributeModel : BindableBase, ISelectedProductSwitchChanged
    {
        private int command_Batch_No = 0;
        /// <summary>
        /// 指令批号
        /// </summary>
        public int Command_Batch_No
        {
            get
            {
                return this.command_Batch_No;
            }
            set
            {
                this.SetProperty<int>(ref command_Batch_No, value, "Command_Batch_No");
            }
        }

        private int switch_Command_No = 0;
        /// <summary>
        ///  产品调仓指令序号
        /// </summary>
        public int Switch_Command_No
        {
            get
            {
                return this.switch_Command_No;
            }
            set
            {
                this.SetProperty<int>(ref switch_Command_No, value, "Switch_Command_No");
            }
        }

        /// <summary>
        /// 用来标记节点层级
        /// </summary>
        public int level = 1;

        private int command_Model = 0;

        public int Command_Model
        {
            get
            {
                return this.command_Model;
            }
            set
            {
                this.SetProperty<int>(ref command_Model, value, "Command_Model");
            }
        }
        /// <summary>
        /// Product identity read by UpdateParam for the product number; the first constructor can
        /// replace this default instance with null when the product lookup fails, and UpdateParam
        /// then falls back to AccountDetailData.
        /// </summary>
        public AccountInfoViewModel AccountInfo = new AccountInfoViewModel();
        /// <summary>
        /// Account behind a level 2 or level 3 node built from AccountData; Filter and UpdateParam
        /// read its Product, AssetAccount and ExchGroup.
        /// </summary>
        public AccountData AccountDetailData = new AccountData();

        /// <summary>The account's available funds for commands (its capital's AvailableCommand).</summary>
        public double CommAvailable
        {
            // Returns 0 when either the account data or its capital is missing, otherwise the
            // capital value converted to double.
            get { return AccountDetailData == null || AccountDetailData.Capital == null ? 0 : (double)AccountDetailData.Capital.AvailableCommand; }
        }
        /// <summary>
        /// Filled only by the level 2 constructors with the positions that pass Filter; other nodes
        /// keep an empty list.
        /// </summary>
        public List<StockPosiData> PosiInfo = new List<StockPosiData>();
        /// <summary>
        /// Set by the position-based level 3 constructor to the position the leaf was built from.
        /// </summary>
        public StockPosiData PosiDetail = new StockPosiData();

        /// <summary>
        /// 名称
        /// </summary>			
        private string stock_Name;
        public string Stock_Name
        {
            get
            {
                return this.stock_Name;
            }
            set
            {
                this.SetProperty<string>(ref stock_Name, value, "Stock_Name");
            }
        }

        private int stock_Code_No = 0;
        /// <summary>
        /// 代码编号
        /// </summary>
        public int Stock_Code_No
        {
            get
            {
                return this.stock_Code_No;
            }
            set
            {
                this.SetProperty<int>(ref stock_Code_No, value, "Stock_Code_No");
            }
        }

        private string stock_Code;
        /// <summary>
        /// 股票代码
        /// </summary>			
        public string Stock_Code
        {
            get
            {
                return this.stock_Code;
            }
            set
            {
                this.SetProperty<string>(ref stock_Code, value, "Stock_Code");
            }
        }

        private int exchange_No;
        /// <summary>
        /// 市场编号
        /// </summary>			
        public int Exchange_No
        {
            get
            {
                return this.exchange_No;
            }
            set
            {
                this.SetProperty<int>(ref exchange_No, value, "Exchange_No");
            }
        }

        private int command_Dir = 0;
        /// <summary>
        /// 委托方向
        /// </summary>
        public int Command_Dir
        {
            get
            {
                return this.command_Dir;
            }
            set
            {
                this.SetProperty<int>(ref command_Dir, value, "Command_Dir");
            }
        }

        private double temp_Command_Qty;
        /// <summary>
        /// 委托数量（用于数量驱动并进行货币转换）
        /// </summary>
        public double Temp_Command_Qty
        {
            get
            {
                return this.temp_Command_Qty;
            }
            set
            {
                this.SetProperty<double>(ref temp_Command_Qty, value, "Temp_Command_Qty");
            }
        }

        private double temp_Margin_Command_Qty;
        /// <summary>
        /// 净值驱动委托数量（用于数量驱动并进行货币转换）
        /// </summary>
        public double Temp_Margin_Command_Qty
        {
            get
            {
                return this.temp_Margin_Command_Qty;
            }
            set
            {
                this.SetProperty<double>(ref temp_Margin_Command_Qty, value, "Temp_Margin_Command_Qty");
            }
        }

        private double command_Qty;
        /// <summary>
        /// 委托数量
        /// </summary>
        public double Command_Qty
        {
            get
            {
                // Only level 3 leaves return their stored quantity; level 1 and 2 nodes return the
                // sum of their children, which recurses down to the leaves, or 0 when they have no
                // child list, so a value set on a group node is stored but never read back.
                if (this.level != 3)
                {
                    if (this.SubItems == null)
                        return 0;
                    else
                    {
                        return SubItems.Sum(p => p.Command_Qty);
                    }
                }
                else
                    return this.command_Qty;
            }
            set
            {
                this.SetProperty<double>(ref command_Qty, value, "Command_Qty");
                // Leaves and level 2 nodes pass the change up so every ancestor's summed total is
                // read again; level 1 nodes have no parent to tell.
                if (this.level != 1)
                {
                    this.NotifyParentNode("Command_Qty");
                }
                // Recomputes the signed position difference and its value figures from the new
                // quantity, so Command_Dir, Exchange_No and Rate must already be set, which is why
                // the constructors assign them first.
                UpdateParam(value);

                // Recomputes the amount from the current price; while the price is still 0, as
                // during construction before Command_Price is assigned, the amount is left as it
                // is.
                UpdateAmt();
            }
        }

        private double command_Amt;
        /// <summary>
        /// 委托金额
        /// </summary>			
        public double Command_Amt
        {
            get
            {
                // Summed the same way as Command_Qty; UpdateAmt overwrites the leaf value with
                // price times quantity whenever the price is positive.
                if (this.level != 3)
                {
                    if (this.SubItems == null)
                        return 0;
                    else
                    {
                        return SubItems.Sum(p => p.Command_Amt);
                    }
                }
                else
                    return this.command_Amt;
            }
            set
            {
                this.SetProperty<double>(ref command_Amt, value, "Command_Amt");
                if (this.level != 1)
                {
                    this.NotifyParentNode("Command_Amt");
                }
            }
        }

        private double command_Price;
        /// <summary>
        /// 委托价格
        /// </summary>			
        public double Command_Price
        {
            get
            {
                return this.command_Price;
            }
            set
            {
                this.SetProperty<double>(ref command_Price, value, "Command_Price");
                if (this.level != 1)
                {
                    this.NotifyParentNode("Command_Price");
                }
                // A new price recomputes the amount from the current quantity, e.g. 12.5 times 400
                // gives 5000.
                UpdateAmt();


                // The constructors turn this flag on only after their initial Command_Price and
                // Limit_Price assignments, so those keep their own values; any later price edit
                // also replaces Limit_Price and writes a warning log with the price, product
                // number and stock code.
                if (isChangeLimitPrice)
                {
                    Limit_Price = value;
                    LogHelper.Logger.Warn("产品调仓指令生成清单后，市价指令改为限价，限价为 ：" + value + ",产品编号：" + AccountInfo.Product_No + ",股票代码：" + this.Stock_Code);
                }
            }
        }




        /// <summary>
        /// 限价（获取标志，导出委托用）
        /// </summary>
        public bool isChangeLimitPrice = false;



        private double limit_Price;
        /// <summary>
        /// 限价（用于保存）
        /// </summary>
        public double Limit_Price
        {
            get
            {
                return this.limit_Price;
            }
            set
            {
                this.SetProperty<double>(ref limit_Price, value, "Limit_Price");
            }

        }

        private double posi_Qty;
        /// <summary>
        /// 持仓数量
        /// </summary>			
        public double Posi_Qty
        {
            get
            {
                return this.posi_Qty;
            }
            set
            {
                this.SetProperty<double>(ref posi_Qty, value, "Posi_Qty");
            }
        }

        private double posi_Qty_Diff;
        /// <summary>
        /// 实际差异
        /// </summary>			
        public double Posi_Qty_Diff
        {
            get
            {
                // Leaf value is the quantity times the direction sign, set by UpdateParam; groups
                // sum their children.
                if (this.level != 3)
                {
                    if (this.SubItems == null)
                        return 0;
                    else
                    {
                        return SubItems.Sum(p => p.Posi_Qty_Diff);
                    }
                }
                else
                    return this.posi_Qty_Diff;
            }
            set
            {
                this.SetProperty<double>(ref posi_Qty_Diff, value, "Posi_Qty_Diff");
                if (this.level != 1)
                {
                    this.NotifyParentNode("Posi_Qty_Diff");
                }
            }
        }

        private double last_Price;
        /// <summary>
        /// 证券最新价
        /// </summary>			
        public double Last_Price
        {
            get
            {
                return this.last_Price;
            }
            set
            {
                this.SetProperty<double>(ref last_Price, value, "Last_Price");
            }
        }

        private double rate;
        /// <summary>
        ///  与人民币汇率（行情给出的是港币。RMB/HKD）
        /// </summary>			
        public double Rate
        {
            get
            {
                return this.rate;
            }
            set
            {
                this.SetProperty<double>(ref rate, value, "Rate");
            }
        }

        private double market_Value_Diff;
        /// <summary>
        /// 市值差异（获取 持仓变化*最新价*汇率）
        /// </summary>			
        public double Market_Value_Diff
        {
            get
            {
                // Leaf value is Last_Price times Rate times Posi_Qty_Diff, set by UpdateParam;
                // groups add up their children.
                if (this.level != 3)
                {
                    if (this.SubItems == null)
                        return 0;
                    else
                    {
                        return SubItems.Sum(p => p.Market_Value_Diff);
                    }
                }
                else
                    return this.market_Value_Diff;
            }
            set
            {
                this.SetProperty<double>(ref market_Value_Diff, value, "Market_Value_Diff");
                if (this.level != 1)
                {
                    this.NotifyParentNode("Market_Value_Diff");
                }
            }
        }

        private double posi_Nav_Diff;
        /// <summary>
        /// 持仓净值差异
        /// </summary>			
        public double Posi_Nav_Diff
        {
            get
            {
                // Leaf value is the market value difference divided by the product NAV, set by
                // UpdateParam; groups add up their children.
                if (this.level != 3)
                {
                    if (this.SubItems == null)
                        return 0;
                    else
                    {
                        return SubItems.Sum(p => p.Posi_Nav_Diff);
                    }
                }
                else
                    return this.posi_Nav_Diff;
            }
            set
            {
                this.SetProperty<double>(ref posi_Nav_Diff, value, "Posi_Nav_Diff");
                if (this.level != 1)
                {
                    this.NotifyParentNode("Posi_Nav_Diff");
                }
            }
        }

        private double sellAmt = 0;
        /// <summary>
        /// 卖资金
        /// </summary>
        public double SellAmt
        {
            get
            {
                // Group nodes total the sell amounts of their children; leaves hold what UpdateAmt
                // stored for a direction other than Direction.BUY.
                if (level != 3)
                {
                    if (SubItems == null)
                        return 0;
                    else
                    {
                        return SubItems.Sum(p => p.SellAmt);
                    }
                }
                else
                    return this.sellAmt;
            }
            set
            {
                this.SetProperty<double>(ref sellAmt, value, "SellAmt");
            }
        }

        private double buyAmt = 0;
        /// <summary>
        /// 买资金
        /// </summary>
        public double BuyAmt
        {
            get
            {
                // Group nodes total the buy amounts of their children; leaves hold what UpdateAmt
                // stored when the direction equals Direction.BUY.
                if (level != 3)
                {
                    if (SubItems == null)
                        return 0;
                    else
                    {
                        return SubItems.Sum(p => p.BuyAmt);
                    }
                }
                else
                    return this.buyAmt;
            }
            set
            {
                this.SetProperty<double>(ref buyAmt, value, "BuyAmt");
            }
        }



        private double weight;
        /// <summary>
        /// 权重
        /// </summary>
        public double Weight
        {
            get
            {
                return this.weight;
            }
            set
            {
                this.SetProperty<double>(ref weight, value, "Weight");
            }
        }


        public string remark_Info;
        /// <summary>
        /// 交易流程信息
        /// </summary>			
        public string Remark_Info
        {
            get
            {
                return this.remark_Info;
            }
            set
            {
                this.SetProperty<string>(ref remark_Info, value, "Remark_Info");
            }
        }


        private bool isAddMargin = false;
        /// <summary>
        /// 是否添加自由仓位
        /// </summary>
        public bool IsAddFreeMargin
        {
            get
            {
                return this.isAddMargin;
            }
            set
            {
                this.SetProperty<bool>(ref isAddMargin, value, "IsAddFreeMargin");
            }
        }



        //行政交易员可用的列表
        private ObservableCollection<OperatorInfoModel> commandOperatorInfos = new ObservableCollection<OperatorInfoModel>();

        private OperatorInfoModel commandOperator;
        /// <summary>
        /// 指令交易员
        /// </summary>
        public OperatorInfoModel CommandOperator
        {
            get
            {

                return this.commandOperator;
            }
            set
            {
                // SetProperty returns false when the same operator is assigned again, which ends
                // the recursion between this setter and UpdateOperators.
                if (this.SetProperty<OperatorInfoModel>(ref commandOperator, value, "CommandOperator"))
                {
                    UpdateOperators(value);
                }
            }
        }

        public ObservableCollection<OperatorInfoModel> CommandOperatorInfos
        {
            get
            {
                return this.commandOperatorInfos;
            }
            set
            {
                this.SetProperty<ObservableCollection<OperatorInfoModel>>(ref commandOperatorInfos, value, "CommandOperatorInfos");
            }
        }

        /// <summary>
        /// The constructors set this false on level 1 and 2 rows and true on leaves.
        /// </summary>
        private bool canModify;
        /// <summary>
        /// 标记是否可以修改委托数量
        /// </summary>
        public bool CanModify
        {
            get
            {
                return this.canModify;
            }
            set
            {
                this.SetProperty<bool>(ref canModify, value, "CanModify");
            }
        }


        /// <summary>
        /// Children of a level 1 or level 2 node; left null on leaves, which the summing getters
        /// and the selection code treat as having no children.
        /// </summary>
        private ObservableCollection<ProductSwitchDistributeModel> subItems;
        /// <summary>
        /// 子节点信息
        /// </summary>
        public ObservableCollection<ProductSwitchDistributeModel> SubItems
        {
            get
            {
                return subItems;
            }
            set
            {
                this.SetProperty<ObservableCollection<ProductSwitchDistributeModel>>(ref subItems, value, "SubItems");
            }

        }

        /// <summary>
        /// Raised with true on every actual change of IsSelected, before the change spreads to
        /// children and parent.
        /// </summary>
        public event EventHandler<bool> SelectChangedHandler;
        /// <summary>
        ///  所有的节点都得有个选中状态值 用于表示本身是否被选中
        /// </summary>
        private bool? isSelected = false;
        public bool? IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Only a real change goes on, which also ends the up and down propagation once the
                // values settle.
                if (this.SetProperty<bool?>(ref isSelected, value, "IsSelected"))
                {
                    if (SelectChangedHandler != null)
                    {
                        SelectChangedHandler(this, true);
                    }
                    // Spreads the new state down to the children and up to the parent, subject to
                    // the NotifyChild and NotifyParent flags.
                    OnisSelectedChnaged(value);

                }
            }
        }


        /// <summary>
        /// 所有的节点 都会有个父节点引用，用于取得更新的信号
        /// </summary>
        private ProductSwitchDistributeModel parentNode;
        /// <summary>
        /// Used by NotifyParentNode to walk up to the root and by OnisSelectedChnaged to recompute
        /// the parent's state; a null parent marks the top of the tree.
        /// </summary>
        public ProductSwitchDistributeModel ParentNode
        {
            get
            {
                return parentNode;
            }
            set
            {
                this.SetProperty<ProductSwitchDistributeModel>(ref parentNode, value, "ParentNode");
            }
        }



        /// <summary>
        /// 当最外层节点
        /// 初始化值
        /// </summary>
        /// <param name="Item"></param>
        /// <param name="levelOut"></param>
        /// <param name="posiInfo"></param>
        public ProductSwitchDistributeModel(ProductSwitchCommandData Item, int levelOut, ProductPosiData posiInfo = null)
        {
            // Looks up the product by number among all accounts; when none matches, info stays
            // null and the level 3 branch stores a null AccountInfo.
            var product = DC.AccountDC.Ins.AllData().FirstOrDefault(p => p.Product.No == Item.ProductNo);
            AccountInfoViewModel info = null;
            if (product != null)
            {
                info = new AccountInfoViewModel();
                info.Product_No = product.Product.No;
                info.Product_Name = product.Product.Name;
            }
            // Level 1 builds the product row and level 3 a leaf; any other level sets nothing and
            // leaves level at its default of 1.
            if (levelOut == 1)
            {
                this.level = 1;
                this.AccountInfo = info;
                if (info != null)
                {
                    this.Stock_Name = info.Product_Name;
                }
                else
                {
                    // Without a matching product the error goes to the message center and
                    // construction stops, leaving CanModify, batch number and remark at their
                    // defaults.
                    MessageLogCenter.Instance.AddErrorMessage("没有找到" + Item.ProductNo + "的账户，请检查！");
                    return;
                }
                this.CanModify = false;
                this.Command_Batch_No = Item.BatchNo;
                this.Remark_Info = Item.RemarkInfo;

            }
            else if (levelOut == 3)
            {
                this.level = 3;
                this.CanModify = true;
                if (posiInfo != null)
                {
                    this.Posi_Qty = posiInfo.HoldQty;
                }
                // The new node has no children, parent or handler yet, so this selection notifies
                // nothing else.
                this.IsSelected = true;
                this.AccountInfo = info;
                this.Stock_Code = Item.Code.CodeInfo.StockCode;
                this.Stock_Name = Item.Code.CodeInfo.StockName;
                this.Stock_Code_No = Item.Code.CodeInfo.CodeNo;
                this.Exchange_No = Item.Code.CodeInfo.ExchangeNo;
                this.Last_Price = QuotationDC.Instance.GetLastPrice(Exchange_No, Stock_Code);
                // Leaves built from a stored command weigh 1 each; Rate stays 1 unless the code is
                // a Hong Kong security, in which case the exchange's average rate is used.
                Weight = 1;
                Rate = 1;
                CodeData code = CodeDC.Ins.FastFindFirst(Exchange_No, Stock_Code);
                if (code != null && code.CodeInfo.IsHK)
                {
                    Rate = HKRateDC.Ins.GetAvgRate(Exchange_No);
                }
                // Direction 31 is stored as 2 and 5 as 1, before Command_Qty is set, so the sign
                // UpdateParam computes uses the mapped value.
                this.Command_Dir = Item.CommDir;
                if (Command_Dir == 31)
                {
                    Command_Dir = 2;
                }
                if(Command_Dir == 5)
                {
                    Command_Dir = 1;
                }
                // Only the part not yet distributed goes on the leaf, e.g. 1000 commanded with 300
                // distributed gives 700; the setter then computes the differences from it.
                this.Command_Qty = Item.CommandQty - Item.DistributeQty;
                // Assigned after the quantity; the Command_Price assignment below then replaces it
                // with price times quantity if the price is positive.
                this.Command_Amt = Item.CommandAmt;
                this.Command_Price = Item.ActulLimitPrice;
                this.Limit_Price = Item.LimitPrice;

                // Turned on last, so only later edits of Command_Price copy into Limit_Price.
                this.isChangeLimitPrice = true;
                this.Command_Batch_No = Item.BatchNo;
                this.Switch_Command_No = Item.ProductSwitchCommandNo;
                this.Command_Model = Item.CommModel;
                this.Remark_Info = Item.RemarkInfo;

            }
        }

        /// <summary>
        /// 当数据是从导入数据时使用改构造函数
        /// </summary>
        /// <param name="listItem"></param>
        /// <param name="levelOut"></param>
        /// <param name="posiInfo"></param>
        public ProductSwitchDistributeModel(ProductSwitchNewListModel listItem, int levelOut, ProductPosiData posiInfo = null)
        {
            // Remark text comes from the shared switch parameters rather than from the imported
            // row.
            var param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            if (levelOut == 1)
            {
                this.level = 1;
                // Level 1 reads the product name straight from listItem.AccountInfo, so that must
                // be set.
                this.AccountInfo = listItem.AccountInfo;
                this.Stock_Name = listItem.AccountInfo.Product_Name;
                this.CanModify = false;
                this.Remark_Info = param.RemarkInfo;
            }
            else if (levelOut == 3)
            {
                this.level = 3;
                this.CanModify = true;
                if (posiInfo != null)
                {
                    this.Posi_Qty = posiInfo.HoldQty;
                }
                this.IsSelected = true;
                this.AccountInfo = listItem.AccountInfo;
                this.Stock_Code = listItem.Stock_Code;
                this.Stock_Name = listItem.Stock_Name;
                this.Stock_Code_No = listItem.Stock_Code_No;
                this.Exchange_No = listItem.Exchange_No;
                this.Last_Price = QuotationDC.Instance.GetLastPrice(Exchange_No, Stock_Code);

                // Weight comes from the basket component with the same code number; if none
                // matches, Weight stays 0.
                var basketInfo = ProductSwitchParamNewCenter.GetInstance().GetParam().BasketInfo;

                var com = basketInfo.GetComs().FirstOrDefault(p => p.StockCodeNo == Stock_Code_No);
                //1金额；2占比
                if (basketInfo.WeightType == 1)
                {
                    if (com != null)
                    {
                        // Amount weighting uses quantity times latest price, e.g. 500 shares at
                        // 8.2 give 4100.
                        Weight = com.ComposQty * Last_Price;
                    }

                }
                else
                {
                    if (com != null)
                    {
                        Weight = com.ComposRatio;
                    }
                }
                Rate = 1;
                CodeData code = CodeDC.Ins.FastFindFirst(Exchange_No, Stock_Code);
                if (code != null && code.CodeInfo.IsHK)
                {
                    Rate = HKRateDC.Ins.GetAvgRate(Exchange_No);
                }
                this.Command_Dir = listItem.Command_Dir;
                // The imported quantity is absolute; its sign comes from Command_Dir through
                // UpdateParam.
                this.Command_Qty = listItem.AbsQty;
                this.Command_Amt = listItem.Amt_RMB;
                this.Command_Price = listItem.Price;
                this.Limit_Price = listItem.LimitPrice;
                this.Remark_Info = param.RemarkInfo;
                this.isChangeLimitPrice = true;
            }
        }

        /// <summary>
        /// Builds an empty, selected product row to which level 2 children are added; with any
        /// other level nothing is set.
        /// </summary>
        public ProductSwitchDistributeModel(AccountInfoViewModel accountInfo, int levelOut)
        {
            if (levelOut == 1)
            {
                this.level = 1;
                this.CanModify = false;
                this.AccountInfo = accountInfo;
                this.Stock_Name = accountInfo.Product_Name;
                // The list exists from the start so children can be added and UpSetIsSelect can
                // count them.
                this.SubItems = new ObservableCollection<ProductSwitchDistributeModel>();
                this.IsSelected = true;

            }
        }

        /// <summary>
        /// Builds either a level 2 account and exchange group row or a level 3 leaf from an
        /// existing position; other levels set nothing.
        /// </summary>
        public ProductSwitchDistributeModel(AccountData accountInfo, int levelOut, StockPosiData posiInfo = null)
        {

            if (levelOut == 2)
            {
                this.level = 2;
                this.CanModify = false;
                // Assigned before PosiInfo is built because Filter compares each position with
                // this account and rejects all of them when it is null.
                this.AccountDetailData = accountInfo;

                // The display name joins the asset account and exchange group names with a hyphen.
                this.Stock_Name = accountInfo.AssetAccount.Name + "-" + accountInfo.ExchGroup.Name;
                this.PosiInfo = new List<StockPosiData>(DC.PosiDC.Ins.StockPosi.FindAll(p => Filter(p)));
            }
            else if (levelOut == 3)
            {
                this.level = 3;
                this.AccountDetailData = accountInfo;
                this.CanModify = true;
                // A null position leaves the leaf without code, price or quantity; IsSelected
                // keeps its default false in this constructor.
                if (posiInfo != null)
                {
                    this.PosiDetail = posiInfo;
                    this.Posi_Qty = posiInfo.HoldQty;
                    this.Stock_Code = posiInfo.Code.CodeInfo.Code;
                    this.Stock_Name = posiInfo.Code.CodeInfo.StockName;
                    this.Stock_Code_No = posiInfo.codeNo;
                    this.Exchange_No = posiInfo.Code.CodeInfo.ExchangeNo;
                    this.Last_Price = QuotationDC.Instance.GetLastPrice(Exchange_No, Stock_Code);
                    Rate = 1;
                    CodeData code = CodeDC.Ins.FastFindFirst(Exchange_No, Stock_Code);
                    if (code != null && code.CodeInfo.IsHK)
                    {
                        Rate = HKRateDC.Ins.GetAvgRate(Exchange_No);
                    }
                }

            }
        }

        /// <summary>
        /// 生成没有对应持仓的品种对应的子节点
        /// </summary>
        /// <param name="accountInfo"></param>
        /// <param name="levelOut"></param>
        /// <param name="undealSubitem"></param>
        public ProductSwitchDistributeModel(AccountData accountInfo, int levelOut, ProductSwitchDistributeModel undealSubitem)
        {
            // The level 2 branch matches the position-based constructor and ignores undealSubitem.
            if (levelOut == 2)
            {
                this.level = 2;
                this.CanModify = false;
                this.AccountDetailData = accountInfo;

                this.Stock_Name = accountInfo.AssetAccount.Name + "-" + accountInfo.ExchGroup.Name;
                this.PosiInfo = new List<StockPosiData>(DC.PosiDC.Ins.StockPosi.FindAll(p => Filter(p)));
            }
            else if (levelOut == 3)
            {
                // Level 3 makes a leaf for a security the account holds none of: held quantity 0,
                // identity copied from undealSubitem, price and rate looked up again.
                this.level = 3;
                this.CanModify = true;
                this.AccountDetailData = accountInfo;
                this.Posi_Qty = 0;
                this.Stock_Code = undealSubitem.Stock_Code;
                this.Stock_Name = undealSubitem.Stock_Name;
                this.Stock_Code_No = undealSubitem.Stock_Code_No;
                this.Exchange_No = undealSubitem.Exchange_No;
                this.Last_Price = QuotationDC.Instance.GetLastPrice(Exchange_No, Stock_Code);
                Rate = 1;
                CodeData code = CodeDC.Ins.FastFindFirst(Exchange_No, Stock_Code);
                if (code != null && code.CodeInfo.IsHK)
                {
                    Rate = HKRateDC.Ins.GetAvgRate(Exchange_No);
                }
            }
        }

        /// <summary>
        /// 根据条件修改结果中相关值
        /// </summary>
        /// <param name="commandQty"></param>
        private void UpdateParam(double commandQty)
        {
            // The product number comes from AccountInfo, or from AccountDetailData when
            // AccountInfo is missing or holds 0; the first stock account of that product with
            // normal status supplies the NAV.
            int productNo = this.AccountInfo == null ? 0 : this.AccountInfo.Product_No;
            if (AccountInfo == null || productNo == 0)
            {
                productNo = AccountDetailData.Product.No;
            }
            AccountInfo accountInfo = new AccountInfo(DC.AccountDC.Ins.AllStockAccount().FirstOrDefault(p => p.Product.No == productNo && p.StatusNormal));
            // Directions 1 and 5 count as increasing the position and any other as decreasing it,
            // e.g. quantity 1000 in direction 2 gives Posi_Qty_Diff of -1000.
            double dir = (Command_Dir == 1 || Command_Dir == 5) ? 1 : -1;
            Posi_Qty_Diff = commandQty * dir;

            //如果节点 是证券节点则 计算持仓的变化
            if (Exchange_No != 0)
            {
                // Exchange_No is 0 on group rows, so only security leaves refresh the latest price
                // and compute values; e.g. -1000 times 10 times rate 1 gives a market value
                // difference of -10000, and with a NAV of 1,000,000 a NAV difference of -0.01.
                this.Last_Price = QuotationDC.Instance.GetLastPrice(Exchange_No, Stock_Code);
                Posi_Nav_Diff = Posi_Qty_Diff * Last_Price * Rate / accountInfo.ProductNAV;

                Market_Value_Diff = Last_Price * Rate * Posi_Qty_Diff;
            }
        }

        /// <summary>
        /// 根据价格 计算对应的资金
        /// </summary>
        private void UpdateAmt()
        {
            // Nothing happens at a price of 0 or below, so an amount assigned elsewhere is kept.
            if (Command_Price > 0)
            {
                Command_Amt = Command_Price * Command_Qty;
                // Only the side matching the direction is written; the other side keeps any
                // earlier value.
                if (Command_Dir == Direction.BUY)
                {
                    BuyAmt = Command_Amt;
                }
                else
                {
                    SellAmt = Command_Amt;
                }
            }
        }

        /// <summary>
        /// 通知父节点 做更新
        /// </summary>
        /// <param name="name"></param>
        private void NotifyParentNode(string name)
        {
            // The recursion climbs first, so PropertyChanged for the name is raised at the top
            // node first and then at each node back down to this one, making every summed getter
            // on the path be read again.
            if (this.ParentNode != null)
            {
                this.ParentNode.NotifyParentNode(name);
            }

            this.OnPropertyChanged(name);
        }



        /// <summary>
        /// Cleared by DownSetIsSelect while a parent pushes its state down, so the child does not
        /// recompute the parent in return.
        /// </summary>
        private bool NotifyParent = true;
        /// <summary>
        /// Cleared by UpSetIsSelect while a child recomputes this node, so the result is not pushed
        /// back down over the children.
        /// </summary>
        private bool NotifyChild = true;


        /// <summary>
        /// CheckBox选中状态发生改变时，更新父节点 。
        /// </summary>
        /// <param name="value"></param>
        private void OnisSelectedChnaged(bool? value)
        {
            // Children are set through DownSetIsSelect, which still lets each child pass the value
            // on to its own children.
            if (this.SubItems != null && NotifyChild)
            {
                foreach (ProductSwitchDistributeModel item in this.SubItems)
                {
                    item.DownSetIsSelect(value);
                }
            }
            // The parent recomputes its state from all of its children after this one changed.
            if (this.ParentNode != null && NotifyParent)
            {
                //只有顶级节点是null
                ParentNode.UpSetIsSelect(value);
            }
        }


        /// <summary>
        /// Sets this node's selection from its parent with upward propagation off; the flag is
        /// restored afterwards so later changes made on this node reach the parent again.
        /// </summary>
        public void DownSetIsSelect(bool? isSelected)
        {
            NotifyParent = false;
            this.IsSelected = isSelected;
            NotifyParent = true;
        }


        /// <summary>
        /// Recomputes the tri-state selection from the children: all true gives true, all false
        /// gives false, and any mix or any null child gives null, e.g. two selected and one
        /// unselected child give null. An empty child list gives true, since both counts are 0.
        /// Downward propagation is off meanwhile, but the change still moves on to this node's own
        /// parent.
        /// </summary>
        public void UpSetIsSelect(bool? isSelected)
        {
            NotifyChild = false;

            if (SubItems == null) { this.IsSelected = false; }
            var count = SubItems.Count();
            var selectItemCount = SubItems.Count(p => p.IsSelected == true);
            var unSelectItemCount = SubItems.Count(p => p.IsSelected == false);

            if (count == selectItemCount)
            {
                this.IsSelected = true;
            }
            else if (count == unSelectItemCount)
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
        /// 只更改选中状态，请是状态值 不会影响到子节点的选中状态
        /// </summary>
        /// <param name="isSelect"></param>
        public void SetIsSelect(bool isSelect)
        {
            // Assigns through IsSelected, so a change still raises SelectChangedHandler and runs
            // the usual propagation to children and parent.
            this.IsSelected = isSelect;
        }


        /// <summary>
        /// 所有 交易员地方 都会绑定这个交易员
        /// </summary>
        /// <param name="oper"></param>
        public void UpdateOperators(OperatorInfoModel oper)
        {
            // A node adopts the operator only if its own list has one with the same number, then
            // forwards it to every child either way, so the choice reaches all descendants that
            // know that operator.
            if (CommandOperatorInfos.FirstOrDefault(p => p.OperatorNo == oper.OperatorNo) != null)
            {
                // A new value makes the setter call back into this method; that second pass
                // assigns the same operator, SetProperty returns false, and the recursion stops.
                CommandOperator = oper;
            }
            if (this.SubItems != null)
            {
                foreach (ProductSwitchDistributeModel item in this.SubItems)
                {
                    item.UpdateOperators(oper);
                }
            }



        }

        private bool Filter(StockPosiData data)
        {

            // Keeps only positions that have a code, are marked to be shown, have stock type 1 and
            // invest type 1, and belong to an account whose asset account status is "1" and whose
            // product, exchange group and asset account none have status "2".
            if (data.Code == null) return false;
            if (data.IsShow == false) return false;//持仓状态为不展示的证券，不展示在此
            if (data.Code.CodeInfo.StockType != 1 || data.InvestType != 1) return false;//过滤品种
            if (data.Account == null || AccountDetailData == null) return false;
            if (data.Account.AssetAccount.Status != "1") return false;
            if (data.Account.Product.Status == "2" || data.Account.ExchGroup.Status == "2" || data.Account.AssetAccount.Status == "2") return false;
            // The position must also carry the same product, asset account and exchange group
            // numbers as this node's AccountDetailData.
            if (data.Account.Product.No != AccountDetailData.Product.No || data.Account.AssetAccount.No != AccountDetailData.AssetAccount.No || data.Account.ExchGroup.No != AccountDetailData.ExchGroup.No) return false;

            return true;
        }
    }



}
