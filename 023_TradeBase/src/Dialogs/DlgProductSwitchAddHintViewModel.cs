/*
 * Builds buy or sell entries for one security across several product accounts and writes them
 * straight into the parent list view model's BuyPositions or SellPositions trees. The constructor
 * takes the accounts, the parent view model, the side and a refresh callback, and marks every
 * account as checked. Choosing SelectedContractCode loads the tick size, precision, lot size and a
 * last price, which is converted by the exchange rate for HK codes. DoOk then walks the checked
 * accounts and checks for a clash with the opposite list and for available quantity or funds. It
 * updates an existing sub-item or creates one. New sub-items are wired to Posi_ChangeHandler,
 * which publishes a quantity change event and then calls the refresh callback.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Commdity;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.EventArg;
using TradeBase.ProductSwitchNewTrade.Model;
using TradeBase.ProductSwitchNewTrade.View;
using TradeBase.ProductSwitchNewTrade.ViewModel;
using Helper = WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.MessageManager;

namespace TradeBase.Dialogs
{
    /// <summary> 
    /// 新增产品转换信号提示ViewModel
    /// </summary>
    public class DlgProductSwitchAddHintViewModel : LDWindowViewModel
    {
        #region 私有属性

        /// <summary>
        /// Parent list view model whose BuyPositions and SellPositions are read by GetPdAvaliable
        /// and changed in place by DoOk. Each top node is one product account, and its SubItems
        /// hold one entry per security.
        /// </summary>
        private ProductSwitchListNewViewModel BaseListViewModel;

        /// <summary>
        /// Chooses the side for the whole dialog. True runs the buy branch of DoOk and picks the
        /// buy exchange rate for HK codes; false runs the sell branch.
        /// </summary>
        private bool IsBuy;

        /// <summary>
        /// Account view models from the caller. AccountInit builds the selectable items from them,
        /// and DoOk looks up the one matching Product_No when it creates a new top node or entry.
        /// </summary>
        private ObservableCollection<AccountInfoViewModel> Accounts;

        /// <summary>
        /// 数量类型
        /// </summary>
        OrderQtyTypeInfo dimension;

        private ObservableCollection<MultiCbxBaseData> accountInfos;

        /// <summary>
        /// Accounts picked in the multi combo box. DoOk processes each one in order and uses IDs[0]
        /// as the product number.
        /// </summary>
        private ObservableCollection<MultiCbxBaseData> checkedAccountInfos;

        private float _priceStepValue;

        private int _priceDecimal;

        private int _volumeStepValue;

        private CodeInfo selectedContractCode;

        private string volumeUnit;

        private double actul_Limit_Price;

        private double command_price;

        private double command_Qty;

        /// <summary>
        /// Replaced with an empty collection on every DoOk run; the entries themselves are written
        /// to the parent's lists.
        /// </summary>
        private ObservableCollection<ProductSwitchNewListModel> infoListCommands; //报单

        #endregion

        #region 构造函数

        /// <summary> 
        /// 构造函数
        /// </summary>
        public DlgProductSwitchAddHintViewModel(ObservableCollection<AccountInfoViewModel> accounts,
            ProductSwitchListNewViewModel vm, bool isBuy, Action updateDiff)
        {
            BaseListViewModel = vm;
            IsBuy = isBuy;
            // The quantity type is taken from the parent, so the dialog uses the same dimension as
            // the list it fills.
            Dimension = vm.Dimension;
            Accounts = accounts;
            // AccountInit reads Accounts, so the assignment above must come before this call.
            AccountInit();
            // Kept for Posi_ChangeHandler, which calls it only when it is not null.
            this.updateDiff = updateDiff;
        }
        #endregion

        #region 属性

        /// <summary>
        /// 数量类型
        /// </summary>
        public OrderQtyTypeInfo Dimension
        {
            get { return dimension; }
            set { SetProperty(ref dimension, value, "Dimension"); }
        }

        /// <summary>
        /// 产品账户数据集集合
        /// </summary>
        public ObservableCollection<MultiCbxBaseData> AccountInfos
        {
            get
            {
                return accountInfos;
            }
            set
            {
                SetProperty(ref accountInfos, value, "AccountInfos");
            }
        }

        /// <summary>
        /// 选中产品账户数据集集合
        /// </summary> 
        public ObservableCollection<MultiCbxBaseData> CheckedAccountInfos
        {
            get
            {
                return checkedAccountInfos;
            }
            set
            {
                SetProperty(ref checkedAccountInfos, value, "CheckedAccountInfos");
            }
        }

        /// <summary>
        /// 价格步骤
        /// </summary>
        public float PriceStepValue
        {
            get
            {
                return _priceStepValue;
            }
            set
            {
                SetProperty(ref _priceStepValue, value, "PriceStepValue");
            }
        }

        /// <summary>
        /// 价格小数位数
        /// </summary>
        public int PriceDecimal
        {
            get
            {
                return _priceDecimal;
            }
            set
            {
                SetProperty(ref _priceDecimal, value, "PriceDecimal");
            }
        }

        /// <summary>
        /// 数量步骤
        /// </summary>
        public int VolumeStepValue
        {
            get
            {
                return _volumeStepValue;
            }
            set
            {
                SetProperty(ref _volumeStepValue, value, "VolumeStepValue");
            }
        }


        /// <summary>
        /// 选中的合约代码
        /// </summary>
        public CodeInfo SelectedContractCode
        {
            get
            {
                return selectedContractCode;
            }
            set
            {
                // Assigning the same code again does nothing, so tick size, lot size and last
                // price are only recalculated on a real change.
                if (selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value, "SelectedContractCode");

                    if (value != null)
                    {
                        // Rate into CNY. It stays 1 for non-HK codes, so Actul_Limit_Price is then
                        // the raw last price.
                        double rmbrate = 1;
                        if (value.IsHK)
                        {
                            rmbrate = WELVAVEX.Client.DataCenter.DC.HKRateDC.Ins.GetRate(value.ExchangeNo, "CNY", 0, IsBuy ? (int)TransSide_Type.Buy : (int)TransSide_Type.Sell);
                        }
                        VolumeUnit = value.StockUnit;
                        OnPropertyChanged("PriceUnit");
                        if (SelectedContractCode.IsHK)
                        {
                            // The HK tick size comes from a price band table: the band whose
                            // begin_price is at most Command_Price and whose end_price is above
                            // it, for the code's stock type. The price used is the one in effect
                            // when the code is chosen, and the Command_Price setter does not redo
                            // this lookup.
                            var model = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o =>
                                        o.begin_price <= Command_Price && Command_Price < o.end_price &&
                                    SelectedContractCode.StockType == o.stock_type);
                            if (model != null)
                            {
                                PriceStepValue = (float)model.step_price;
                            }
                            else
                            {
                                // If no band matches, the tick falls back to 0.001.
                                PriceStepValue = 0.001f;
                            }
                            PriceDecimal = CalculateHelper.GetPrecision(PriceStepValue);
                        }
                        else
                        {
                            // Non-HK codes take their tick size and precision directly from the
                            // code info.
                            PriceStepValue = SelectedContractCode.StepPrice;
                            PriceDecimal = SelectedContractCode.Precision;

                        }
                        // Lot size. DoOk rounds a capped buy quantity down to a multiple of it.
                        VolumeStepValue = SelectedContractCode.MinUnit;

                        // Last price times the rate, rounded to two decimals. For example, a last
                        // price of 50 at rate 0.92 gives 46.00. DoOk uses this value as the price
                        // whenever Command_Price is 0.
                        Actul_Limit_Price = Math.Round(WELVAVEX.Client.DataCenter.DC.QuotationDC.Instance.GetLastPrice(value.ExchangeNo,
                            value.StockCode) * rmbrate, 2);
                    }
                }
            }
        }

        /// <summary>
        /// 数量单位
        /// </summary>
        public string VolumeUnit
        {
            get
            {
                return volumeUnit;
            }
            set
            {
                SetProperty(ref volumeUnit, value, "VolumeUnit");
            }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double Actul_Limit_Price
        {
            get
            {
                return actul_Limit_Price;
            }
            set
            {
                SetProperty(ref actul_Limit_Price, value, "Actul_Limit_Price");
            }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double Command_Price
        {
            get
            {
                return command_price;
            }
            set
            {
                if (command_price != value)
                {
                    SetProperty(ref command_price, value, "Command_Price");
                }
            }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public double Command_Qty
        {
            get
            {
                return command_Qty;
            }
            set
            {
                SetProperty(ref command_Qty, value, "Command_Qty");
            }
        }

        /// <summary>
        /// 交易列表
        /// </summary>
        public ObservableCollection<ProductSwitchNewListModel> InfoListCommands
        {
            get
            {
                return infoListCommands;
            }
            set
            {
                SetProperty(ref infoListCommands, value, "InfoListCommands");
            }
        }
        #endregion

        #region 命令
        #region OKCmd 生成清单
        private ICommand okCmd = null;
        public ICommand OKCmd
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (okCmd == null)
                {
                    okCmd = new DelegateCommand(DoOk);
                }
                return okCmd;
            }
        }

        /// <summary>
        /// 生成清单
        /// </summary>
        public void DoOk()
        {
            // The checks run in this order and stop at the first failure; the dialog stays open so
            // the input can be corrected.
            if (SelectedContractCode == null)
            {
                Alert("请选择正确的证券代码");
                return;
            }
            if (Command_Qty == 0)
            {
                Alert("数量不能为0");
                return;
            }

            if (CheckedAccountInfos == null || CheckedAccountInfos.Count == 0)
            {
                Alert("请先选择交易账户");
                return;
            }


            // Reset on each run; nothing below adds to it.
            InfoListCommands = new ObservableCollection<ProductSwitchNewListModel>();
            // The overwrite prompt appears at most once per run. Once it is accepted, every later
            // account that already holds the code is overwritten without asking.
            bool first = true;
            // The shortage prompt is also asked once. Its answer is reused for every later account
            // that falls short.
            bool lackMoneyFirst = true;
            // Confirm returns a nullable result. Both null and false count as a refusal, which
            // ends DoOk at that point without closing the dialog. Accounts handled earlier in the
            // loop keep their changes.
            bool? LackMoney = false;                                //资金是否允许
            //执行买入还是卖出的逻辑
            if (!IsBuy)
            {
                foreach (var checkAccount in CheckedAccountInfos)
                {
                    var qty = Command_Qty;

                    // Top sell node for this product, found by matching IDs[0] against Product_No.
                    // It is null when the product has no sell entries yet.
                    var SellNode = BaseListViewModel.SellPositions
                       .FirstOrDefault(p => p.AccountInfo.Product_No == checkAccount.IDs[0]);

                    ProductSwitchNewListModel node = null;
                    if (SellNode != null && SellNode.SubItems != null && SellNode.SubItems.Count() != 0)
                        node = SellNode.SubItems.FirstOrDefault(p => p.Stock_Code_No == SelectedContractCode.CodeNo);

                    var OtherNode = BaseListViewModel.BuyPositions.FirstOrDefault(p => p.AccountInfo.Product_No == checkAccount.IDs[0]);
                    // If the same product's buy list already holds this code, CheckOtherList shows
                    // an alert and the dialog closes. Accounts handled earlier in this loop stay
                    // as they were changed.
                    if (!CheckOtherList(OtherNode))   //判断所添加的是否跟那边有冲突
                    {
                        Close(true);
                        return;
                    }

                    if (node != null && first)
                    {
                        first = false;
                        var result = Confirm("卖出清单中已存在该证券代码，请确认是否都覆盖？");
                        if (result == null || result == false)
                            return;
                    }


                    // Defaults to true, so the quantity cap applies when the product is not found.
                    bool IsCheckValidCommandPosi = true;
                    //检查是否勾选允许交易持仓
                    ProductData productData = AccountDC.Ins.Prodc.FastFindFirst(checkAccount.IDs[0]);
                    if (productData != null)
                        IsCheckValidCommandPosi = productData.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);

                    //检查可用数量
                    var maxQty = ProductPosiDC.Ins.FastFindFirst(checkAccount.IDs[0], SelectedContractCode.CodeNo, 1);
                    // Sellable quantity from the positions. It stays 0 when no position record
                    // exists.
                    var availableQty = 0d;
                    if (maxQty != null)
                    {
                        availableQty = maxQty.CommAvailableQty;

                    }
                    // The quantity is cut to what is available only when the product takes part in
                    // the position check; otherwise the request is kept even above it. Example: a
                    // request of 1000 with 600 available becomes 600 after the user accepts.
                    if (qty > availableQty && IsCheckValidCommandPosi)
                    {
                        if (lackMoneyFirst)
                        {
                            lackMoneyFirst = false;
                            LackMoney = Confirm("卖出数量超过最大可用数量，请确认是否用最大可用数量下达");
                        }
                        if (LackMoney == null || LackMoney == false)
                            return;
                        qty = availableQty;

                    }
                    // With nothing to sell, the account is skipped with a warning, and no entry is
                    // created or changed.
                    if (qty <= 0)
                    {
                        LogHelper.Logger.Warn("产品" + checkAccount.ViewName + "，可用数量为0，不进入卖出清单");
                    }
                    else
                    {
                        // Sell quantities are stored as negative numbers, so Amt_RMB below is
                        // negative too. This is why GetPdAvaliable takes Math.Abs of sell amounts.
                        qty = -qty;
                        if (node != null)
                        {
                            // An existing entry keeps its other fields; only the limit price,
                            // price and quantity are replaced. The price falls back to the last
                            // price when no limit price was entered.
                            node.LimitPrice = Command_Price;
                            node.Price = Command_Price == 0 ? Actul_Limit_Price : Command_Price;
                            node.Qty = qty;
                        }
                        else
                        {
                            var account =
                                Accounts.FirstOrDefault(p => p.Product_No == checkAccount.IDs[0]);

                            var lastPrcie = QuotationDC.Instance.GetLastPrice(SelectedContractCode.ExchangeNo,
                                      SelectedContractCode.StockCode);
                           // A product without a sell node first gets a new top node, which is
                           // added to the parent list.
                           if (SellNode == null)
                            {
                                  SellNode = new ProductSwitchNewListModel(account);
                                   BaseListViewModel.SellPositions.Add(SellNode);
                               }

                            ProductSwitchNewListModel prvm = new ProductSwitchNewListModel();
                            SellNode.SubItems.Add(prvm);

                            // The change handler links later edits of this entry to the event
                            // publication and the parent's refresh callback.
                            prvm.ChangedHandler += Posi_ChangeHandler;
                            prvm.AccountInfo = account;
                            prvm.Command_Dir = (int)TransSide_Type.Sell;
                            prvm.Exchange_No = SelectedContractCode.ExchangeNo;
                            prvm.IsSelected = true;
                            prvm.level = 2;
                            prvm.ParentNode = SellNode;
                            prvm.LimitPrice = Command_Price;
                            prvm.Price = Command_Price == 0 ? Actul_Limit_Price : Command_Price;
                            prvm.Stock_Code = SelectedContractCode.StockCode;
                            prvm.Stock_Code_No = SelectedContractCode.CodeNo;
                            prvm.Stock_Name = SelectedContractCode.StockName;
                            prvm.Available_Qty = availableQty;
                            // Hold_Amting is the raw last price times the available quantity,
                            // without the HK rate that is used for Actul_Limit_Price.
                            prvm.Hold_Amting = lastPrcie * availableQty;
                            prvm.Qty = qty;
                            prvm.Amt_RMB = (Command_Price == 0 ? Actul_Limit_Price : Command_Price) * qty;
                            prvm.isChangeLimitPrice = true;
                        }
                    }
                }



            }
            else
            {
                foreach (var checkAccount in CheckedAccountInfos)
                {
                    var qty = Command_Qty;

                    // Same lookup as on the sell side, but against the buy list. The conflict
                    // check below then looks at the sell list.
                    var BuyNode = BaseListViewModel.BuyPositions
                         .FirstOrDefault(p => p.AccountInfo.Product_No == checkAccount.IDs[0]);

                    ProductSwitchNewListModel node = null;
                    if (BuyNode != null && BuyNode.SubItems != null && BuyNode.SubItems.Count() != 0)
                        node = BuyNode.SubItems.FirstOrDefault(p => p.Stock_Code_No == SelectedContractCode.CodeNo);

                    var OtherNode = BaseListViewModel.SellPositions.FirstOrDefault(p => p.AccountInfo.Product_No == checkAccount.IDs[0]);
                    if (!CheckOtherList(OtherNode))   //判断所添加的是否跟那边有冲突
                    {
                        Close(true);
                        return;
                    }

                    if (node != null && first)
                    {
                        first = false;
                        var result = Confirm("买入清单中已存在该证券代码，请确认是否都覆盖？");
                        if (result == null || result == false)
                            return;
                    }


                    // Defaults to true, so funds are checked when the product is not found.
                    bool IsCheckValidCommandCapitl = true;

                    //检查是否勾选参与资金压力计算
                    ProductData productData = AccountDC.Ins.Prodc.FastFindFirst(checkAccount.IDs[0]);
                    if (productData != null)
                        IsCheckValidCommandCapitl = productData.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);

                    var allMoney = 0d;
                    if (IsCheckValidCommandCapitl)
                    {
                        // Available funds for this product, already netted against both current
                        // lists by GetPdAvaliable.
                        allMoney = GetPdAvaliable(checkAccount.IDs[0]);

                        //检查可用余额是否超过可用
                        if (qty * (Command_Price == 0 ? Actul_Limit_Price : Command_Price) > allMoney)
                        {
                            if (lackMoneyFirst)
                            {
                                lackMoneyFirst = false;
                                LackMoney = Confirm("买入金额超过可用金额，请确认是否用最大可用下达");
                            }
                            if (LackMoney == null || LackMoney == false)
                                return;
                            // An existing entry's amount is added back, because GetPdAvaliable has
                            // already deducted it as part of the buy list and this entry is about
                            // to be replaced.
                            if (node != null)
                                allMoney += node.Price * node.Qty;


                            // The quantity becomes the affordable amount rounded down to whole
                            // lots, never above the request. Example: allMoney 10,500 at price 10
                            // with MinUnit 100 gives 1050, then 1050 / 100 * 100 = 1000, so qty =
                            // min(requested, 1000).
                            qty = Math.Min(qty, ((long)(allMoney / (Command_Price == 0 ? Actul_Limit_Price : Command_Price)) / (long)SelectedContractCode.MinUnit * (long)SelectedContractCode.MinUnit));

                        }
                    }

                    // Below the minimum quantity the account is skipped with an error message. An
                    // existing entry for the code is also removed from the buy list, so an
                    // accepted overwrite can end in deletion.
                    if (qty < SelectedContractCode.MinQty)
                    {
                        MessageLogCenter.Instance.AddErrorMessage("产品"+checkAccount.ViewName+"买入证券：" +
                            SelectedContractCode.StockName + "，可用不足买一手，不进入买入清单");
                        if (node != null)
                        {
                            //清除
                            BaseListViewModel.BuyPositions.FirstOrDefault(p => p.AccountInfo.Product_No == checkAccount.IDs[0])
                                .SubItems.Remove(node);
                        }
                        continue;
                    }
                    if (node != null)
                    {
                        node.Qty = qty;
                        node.LimitPrice = Command_Price;
                        node.Price = Command_Price == 0 ? Actul_Limit_Price : Command_Price;
                    }
                    else
                    {
                        // The held quantity is read only to fill Available_Qty and Hold_Amting for
                        // the new entry; buys are not limited by it.
                        var maxQty = ProductPosiDC.Ins.FastFindFirst(checkAccount.IDs[0], SelectedContractCode.CodeNo, 1);
                        var availableQty = 0d;
                        if (maxQty != null)
                        {
                            availableQty = maxQty.CommAvailableQty;
                        }
                        var account =
                            Accounts.FirstOrDefault(p => p.Product_No == checkAccount.IDs[0]);

                        var closeprice = QuotationDC.Instance.GetLastPrice(SelectedContractCode.ExchangeNo,
                                  SelectedContractCode.StockCode);
                        // A product without a buy node first gets a new top node, which is added
                        // to the parent list.
                        if (BuyNode == null)
                        {
                            BuyNode = new ProductSwitchNewListModel(account);
                            BaseListViewModel.BuyPositions.Add(BuyNode);
                        }

                        ProductSwitchNewListModel prvm = new ProductSwitchNewListModel();
                        BuyNode.SubItems.Add(prvm);
                        prvm.ChangedHandler += Posi_ChangeHandler;
                        prvm.AccountInfo = account;
                        prvm.Available_Qty = availableQty;
                        prvm.Command_Dir = (int)TransSide_Type.Buy;
                        prvm.Exchange_No = SelectedContractCode.ExchangeNo;
                        prvm.IsSelected = true;
                        prvm.level = 2;
                        prvm.ParentNode = BuyNode;
                        prvm.LimitPrice = Command_Price;
                        prvm.Price = Command_Price == 0 ? Actul_Limit_Price : Command_Price;
                        prvm.Amt_RMB = (Command_Price == 0 ? Actul_Limit_Price : Command_Price) * qty;
                        prvm.Stock_Code = SelectedContractCode.StockCode;
                        prvm.Stock_Code_No = SelectedContractCode.CodeNo;
                        prvm.Stock_Name = SelectedContractCode.StockName;
                        prvm.Qty = qty;
                        prvm.Hold_Amting = closeprice * availableQty;
                        prvm.isChangeLimitPrice = true;
                    }
                }
            }




            // Reached after every checked account has been handled, including the ones that were
            // skipped.
            Close(true);
        }

        //获取可用资金
        private double GetPdAvaliable(int pdNo)
        {
            double totalMoney = 0;
            // Only accounts of this product that are in normal status and are of stock or
            // commodity type count toward the funds.
            var AllAccount = AccountDC.Ins.AllStockAccount().Where(p => p.Product.No == pdNo && p.StatusNormal && (p.AssetAccount.Type == (int)AccountType.STOCK || p.AssetAccount.Type == (int)AccountType.COMMODITY));
            double hkallVaildComand = AllAccount.Sum(p => p.Capital.HkAvailableCommand);
            double allVaildComand = AllAccount.Sum(p => p.Capital.AvailableCommand);
            // When IsAddFreeMargin is set, margin available funds are added to the non-HK pool
            // only.
            var param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            if (param.IsAddFreeMargin)
            {
                var allMarginVaildComand = AllAccount.Sum(p => p.Capital.MarginAvailableCommand);
                allVaildComand += allMarginVaildComand;
            }
            //取卖出清单对应账户剩余市值
            double curSellMarketValue = 0;
            double curSellHKMarketValue = 0;
            //取买入清单对应账户剩余市值
            double curBuySellMarketValue = 0;
            double curbuyHKMarketValue = 0;


            // Sell amounts are credited only when IsAddDiffBalance is set. The buy amounts below
            // are always deducted.
            if (param.IsAddDiffBalance)
            {
                if (BaseListViewModel.SellPositions != null && BaseListViewModel.SellPositions.Count() != 0)
                {
                    var node = BaseListViewModel.SellPositions.FirstOrDefault(p => p.AccountInfo.Product_No == pdNo);
                    if (node != null && node.SubItems.Count() != 0)
                    {
                        ObservableCollection<ProductSwitchNewListModel> subitems = node.SubItems;
                        if (subitems != null && subitems.Count() != 0)
                        {
                            // HK and HRA exchanges make up the HK pool; every other exchange goes
                            // to the non-HK pool.
                            curSellMarketValue = subitems.Where(q => q.Exchange_No != (int)Exchange_Type.HK && q.Exchange_No != (int)Exchange_Type.HRA).Sum(o => o.Amt_RMB);
                            curSellHKMarketValue = subitems.Where(q =>
                            (q.Exchange_No == (int)Exchange_Type.HK || q.Exchange_No == (int)Exchange_Type.HRA)).Sum(o => o.Amt_RMB);
                        }
                    }
                }
            }


            if (BaseListViewModel.BuyPositions != null && BaseListViewModel.BuyPositions.Count() != 0)
            {
                var node = BaseListViewModel.BuyPositions.FirstOrDefault(p => p.AccountInfo.Product_No == pdNo);
                if (node != null)
                {
                    ObservableCollection<ProductSwitchNewListModel> subitems = node.SubItems;
                    if (subitems != null && subitems.Count() != 0)
                    {
                        curBuySellMarketValue = subitems.Where(q => q.Exchange_No != (int)Exchange_Type.HK && q.Exchange_No != (int)Exchange_Type.HRA).Sum(o => o.Amt_RMB);
                        curbuyHKMarketValue = subitems.Where(q => (q.Exchange_No == (int)Exchange_Type.HK || q.Exchange_No == (int)Exchange_Type.HRA)).Sum(o => o.Amt_RMB);
                    }
                }
            }

            //买入是否允许超出压力，可以通过市值得出
            double comboalHkPressMiliSec = Math.Abs(curSellHKMarketValue) - curbuyHKMarketValue;
            // The non-HK pool gains non-HK sell value minus non-HK buy value. The HK net is added
            // only when HK buys exceed HK sells. Example: non-HK sell -5000 and buy 3000, HK sell
            // -2000 and buy 2500. The HK net is -500, so 5000 - 3000 - 500 = 1500 is added.
            allVaildComand += (Math.Abs(curSellMarketValue) - curBuySellMarketValue + (comboalHkPressMiliSec > 0 ? 0 : comboalHkPressMiliSec));

            // The HK pool is credited with the net of both markets. With the same numbers that is
            // 2000 - 2500 - 3000 + 5000 = 1500.
            hkallVaildComand += Math.Abs(curSellHKMarketValue) - curbuyHKMarketValue - curBuySellMarketValue + Math.Abs(curSellMarketValue);

            // Which pool is returned depends on the selected code, so SelectedContractCode must be
            // set before this is called.
            if (SelectedContractCode.IsHK)   //是港股
                totalMoney = hkallVaildComand;
            else
                totalMoney = allVaildComand;

            return totalMoney;
        }

        //判断另一清单是否已经有该代码
        private bool CheckOtherList(ProductSwitchNewListModel otherList)
        {
            bool continueHandle = true;
            // Returns false after an alert when the opposite side's node for the same product
            // already holds the selected code. A null or empty node passes.
            if (otherList != null && otherList.SubItems != null &&
                           otherList.SubItems.Count != 0 && otherList.SubItems.FirstOrDefault(p => p.Stock_Code_No == SelectedContractCode.CodeNo) != null)
            {
                Alert("另一清单中存在该支票，请删除后再添加！");
                return false;
            }
            return continueHandle;
        }

        #endregion


        #region 加载账户
        private void AccountInit()
        {
            List<MultiCbxBaseData> accinfo = new List<MultiCbxBaseData>();
            foreach (var item in Accounts)
            {
                // Every account starts checked, so CheckedAccountInfos initially matches
                // AccountInfos. IDs holds just the product number, which DoOk reads as IDs[0].
                accinfo.Add(new MultiCbxBaseData()
                {
                    IDs = new List<int>() { item.Product_No },
                    ViewName = item.Product_Name,
                    IsCheck = true,
                });
            }

            AccountInfos = new ObservableCollection<MultiCbxBaseData>(accinfo);

            CheckedAccountInfos = new ObservableCollection<MultiCbxBaseData>(accinfo.Where(p => p.IsCheck == true));

        }
        #endregion

        private Action updateDiff;

        //QtyChange事件
        private void Posi_ChangeHandler(object sender, ProductSwitchNewListModel e)
        {
            if (e != null)
            {
                // Publishes the changed entry to subscribers of the quantity change event; a null
                // entry publishes nothing.
                EventAggregator.GetEvent<PubSubEvent<SwitchProductListAbsQtyChangeEventArg>>().Publish(new SwitchProductListAbsQtyChangeEventArg() { Info = e });
            }

            // Runs even when the entry is null, so the owner recomputes its differences after any
            // change.
            updateDiff?.Invoke();
        }
    }
    #endregion

}
