/*
 * Backs a dialog that adds one security to a buy or a sell list for several accounts at once; the
 * isBuy flag given to the constructor picks the side. The constructor snapshots the parent view
 * model's existing buy and sell positions, then builds the direction choices, the account picker
 * and the default input steps, in that order. Choosing a code through SelectedContractCode sets
 * units and price and volume steps, and may request the direction selector, which the checked
 * accounts' types also gate through isAccountShowDir. DoOk validates the input and fetches a
 * reference price, then builds one SellCommandInfo or BuyCommandInfo per checked account into
 * SellCommandInfos or BuyCommandInfos. It closes the window with true only after the loop finishes
 * and any limit-price warning is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter.Data;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Helper;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.Extensions;
using DC = WELVAVEX.Client.DataCenter.DC;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
namespace TradeBase
{
    /// <summary>
    /// Holds the dialog state; the instruction-or-order mode comes from the parent view model and
    /// switches every label between 指令 (instruction) and 订单 (order) wording.
    /// </summary>
    public class SwitchListAddBaseViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Parent view model; it supplies the mode, the account rows and the existing positions,
        /// and this class only reads from it.
        /// </summary>
        private SwitchAccountViewModel Vm;
        /// <summary>
        /// Fixed for the window's lifetime: it picks the direction entries, which snapshot the
        /// duplicate check uses, and whether DoOk builds buy or sell rows.
        /// </summary>
        private bool isBuy;
        private bool IsCommand;
        /// <summary>
        /// Positions are copied with ToList before Init, so the duplicate check in DoOk compares
        /// against the lists as they were when the dialog opened. IsCommand must be set before Init
        /// because DirInit and ViewParamInit choose their labels from it.
        /// </summary>
        public SwitchListAddBaseViewModel(bool isbuy, SwitchAccountViewModel vm)
            : base()
        {
            this.Vm = vm;
            IsCommand = vm.IsCommand;
            this.isBuy = isbuy;
            oldSellCommandInfos =vm.SellPositions.ToList();
            oldBuyCommandInfos =vm.BuyPositions.ToList();
            Init();
        }
        /// <summary>
        /// DirInit must run before AccountsInit because the visibility rule reached from the
        /// checkedAccountInfos setter resets DirType to the first entry of DicDirTypes; with an
        /// empty list DirType would become null. The clear button starts hidden and appears once a
        /// code is chosen.
        /// </summary>
        private void Init()
        {
            this.ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            this.crossButtonVisibility = Visibility.Hidden;
            DirInit();
            AccountsInit();
            ViewParamInit();
        }

        private void DirInit()
        {
            // Both sides get a plain, a margin and a repay entry. The first entry added becomes
            // the default DirType, so plain buy (value 1) or plain sell (value 2) is what a
            // request uses while the selector is hidden.
            DicDirTypes.Add(new DataDictionaryModel()
            {
                Dictionary_Field = "dir",
                Dictionary_id = 0,
                Dictionary_name = IsCommand?"指令方向":"订单方向",
                Item_name = isBuy ? "买入":"卖出",
                Item_value = isBuy ? "1" : "2"
            });
            DicDirTypes.Add(new DataDictionaryModel()
            {
                Dictionary_Field = "dir",
                Dictionary_id = 0,
                Dictionary_name = IsCommand ? "指令方向" : "订单方向",
                Item_name = isBuy ? "融资买入" : "融券卖出",
                Item_value =  isBuy ? "5" : "6"
            });
            DicDirTypes.Add(new DataDictionaryModel()
            {
                Dictionary_Field = "dir",
                Dictionary_id = 0,
                Dictionary_name = IsCommand ? "指令方向" : "订单方向",
                Item_name = isBuy ? "买券还券" : "卖券还款",
                Item_value = isBuy ? "8" : "7"
            });
            // Only the buy side gets a fourth entry, value 25, so a sell window offers three
            // directions and a buy window four.
            if (isBuy)
            {
                DicDirTypes.Add(new DataDictionaryModel()
                {
                    Dictionary_Field = "dir",
                    Dictionary_id = 0,
                    Dictionary_name = IsCommand ? "指令方向" : "订单方向",
                    Item_name = "专项买还",
                    Item_value = "25"
                });
            }
            DirType = DicDirTypes.FirstOrDefault();
        }

        /// <summary>
        /// Groups the parent's account rows so repeated rows collapse into one picker item. Each
        /// item's IDs hold product, exchange group and asset account numbers in that order, which
        /// DoOk relies on when matching positions and building keys. CoNo is part of the grouping
        /// key but not of IDs, so rows differing only in CoNo still give separate items with equal
        /// IDs.
        /// </summary>
        private void AccountsInit()
        {
            if (Vm == null)
            {
                return;
            }
            var ios = Vm.Accounts.GroupBy(l => new { l.CoNo, l.PdNo, l.ExchGroupNo, l.AssetAccoNo, l.AccountInfo.StringName, l.IsSelect, l.AssetAccoType })
                .Select(g => new { Product_No = g.Key.PdNo, Exch_group_No = g.Key.ExchGroupNo, AssetAccoNo = g.Key.AssetAccoNo, AccountString = g.Key.StringName, IsSelect = g.Key.IsSelect, AssetAccoType = g.Key.AssetAccoType });
            List<MultiCbxBaseData> items= new List<MultiCbxBaseData>();
            foreach (var item in ios)
            {
                // StrRemark carries the asset account type as text, and SetDirVisible reads it to
                // decide whether the direction selector may show. IsCheck keeps the parent's
                // selection as the initial checked state.
                items.Add(new MultiCbxBaseData()
                {
                    IDs = new List<int>() { item.Product_No, item.Exch_group_No, item.AssetAccoNo },
                    ViewName = item.AccountString,
                    IsCheck = item.IsSelect,
                    StrRemark = item.AssetAccoType.ToString()
                });
            }
            accountInfos = new ObservableCollection<MultiCbxBaseData>(items);
            // Assigned through the property, so its setter already applies the visibility rule,
            // and SetDirVisible then applies it again. The handler is attached to this collection
            // instance only and is detached in DoOk before closing.
            checkedAccountInfos = new ObservableCollection<MultiCbxBaseData>(items.Where(p => p.IsCheck));
            SetDirVisible();
            checkedAccountInfos.CollectionChanged += CheckedAccountInfos_CollectionChanged;
        }

        private void CheckedAccountInfos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetDirVisible();
        }

        /// <summary>
        /// The selector may show only when at least one checked account has a type in 5, 6, 7, 8 or
        /// 25 and none has type 1 or 2. For example, checked types {5, 7} give Visible with DirType
        /// reset to the first entry, while {5, 1} or an empty selection give Collapsed.
        /// isAccountShowDir is set before IsShowDir because that setter reads it.
        /// </summary>
        private void SetDirVisible()
        {
            if (checkedAccountInfos != null)
            {
                if (checkedAccountInfos.FirstOrDefault(p => new[] { "5", "6", "7", "8","25" }.Contains(p.StrRemark)) != null)
                {
                    if (checkedAccountInfos.FirstOrDefault(p => new[] { "1", "2" }.Contains(p.StrRemark)) == null)
                    {
                        isAccountShowDir = true;
                        this.IsShowDir = Visibility.Visible;
                        DirType = DicDirTypes.FirstOrDefault();
                        return;
                    }
                }
            }
            // Clearing the flag first makes the IsShowDir setter collapse the selector, which in
            // turn resets DirType to the default entry.
            isAccountShowDir = false;
            this.IsShowDir = Visibility.Collapsed;
        }

        /// <summary>
        /// Defaults used until a code is chosen: price step 0.01 with 2 decimals and volume step
        /// 100. SelectedContractCode replaces them with the chosen code's own values.
        /// </summary>
        private void ViewParamInit()
        {
            PriceStepValue = 0.01f;
            PriceDecimal = 2;
            VolumeStepValue = 100;
            if (IsCommand)
            {
                _InputTetxName1 = "指令数量";
                InputTetxName2 = "指令价格";
                DirName = "指令方向";
            }
            else
            {
                _InputTetxName1 = "订单数量";
                InputTetxName2 = "订单价格";
                DirName = "订单方向";
            }
        }

        private string _dirName;
        public string DirName
        {
            get
            {
                return _dirName;
            }
            set
            {
                SetProperty(ref _dirName, value);
            }
        }
        private string _InputTetxName1;
        public string InputTetxName1
        {
            get
            {
                return _InputTetxName1;
            }
            set
            {
                SetProperty(ref _InputTetxName1, value);
            }
        }
        private string _InputTetxName2;
        public string InputTetxName2
        {
            get
            {
                return _InputTetxName2;
            }
            set
            {
                SetProperty(ref _InputTetxName2, value);
            }
        }
        /// <summary>
        /// Snapshots taken in the constructor; only the duplicate check in DoOk reads them.
        /// </summary>
        private List<SellCommandInfo> oldSellCommandInfos { get; set; }
        private List<BuyCommandInfo> oldBuyCommandInfos { get; set; }
        /// <summary>
        /// Outputs of DoOk, recreated at the start of every call and filled with one row per
        /// account that passes validation.
        /// </summary>
        public List<SellCommandInfo> SellCommandInfos { get; set; }
        public List<BuyCommandInfo> BuyCommandInfos { get; set; }
        /// <summary>
        /// Scratch rows for the account being processed in DoOk's loop; each is added to its list
        /// once it is built.
        /// </summary>
        private SellCommandInfo SellCommandInfo { get; set; }
        private BuyCommandInfo BuyCommandInfo { get; set; } 
        /// <summary>
        /// Set from a found position in DoOk and read for the Last_price, Hold_amting, UpPrice and
        /// DownPrice fields of the rows.
        /// </summary>
        public CalcPositionInfo AddedPosition { get; set; }
        /// <summary>
        /// 账户信息
        /// </summary>
        private ObservableCollection<MultiCbxBaseData> _accountInfos;
        /// <summary>
        /// 获取或设置账户信息
        /// </summary>
        public ObservableCollection<MultiCbxBaseData> accountInfos
        {
            get
            {
                return _accountInfos;
            }
            set
            {
                SetProperty(ref _accountInfos, value);
            }
        }
        private ObservableCollection<MultiCbxBaseData> _checkedAccountInfos = new ObservableCollection<MultiCbxBaseData>();
        public ObservableCollection<MultiCbxBaseData> checkedAccountInfos
        {
            get
            {
                return _checkedAccountInfos;
            }
            // Assigning a new collection applies the same visibility rule as SetDirVisible. Item
            // changes inside the collection created by AccountsInit reach that rule through the
            // CollectionChanged handler instead.
            set
            {
                SetProperty(ref _checkedAccountInfos, value);
                if (checkedAccountInfos != null)
                {
                    if (checkedAccountInfos.FirstOrDefault(p => new[] { "5", "6", "7", "8", "25" }.Contains(p.StrRemark)) != null)
                    {
                        if (checkedAccountInfos.FirstOrDefault(p => new[] { "1", "2" }.Contains(p.StrRemark)) == null)
                        {
                            isAccountShowDir = true;
                            this.IsShowDir = Visibility.Visible;
                            DirType = DicDirTypes.FirstOrDefault();
                            return;
                        }
                    }
                }
                isAccountShowDir = false;
                this.IsShowDir = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 价格单位
        /// </summary>
        private string priceUnit;
        /// <summary>
        /// The getter ignores priceUnit and derives the unit from the chosen code: 港元 (HK dollars)
        /// when IsHK, otherwise 元, including when no code is chosen. Because the value is computed,
        /// the SelectedContractCode setter raises the PriceUnit change itself.
        /// </summary>
        public string PriceUnit
        {
            get
            {
                if(this.SelectedContractCode!=null)
                {
                    if (this.SelectedContractCode.IsHK)
                        return "港元";
                    else
                        return "元";
                }
                else
                {
                    return "元";
                }
            }
            set
            {
                SetProperty(ref priceUnit, value);
            }
        }

        private string volumeUnit;
        public string VolumeUnit
        {
            get
            {
                return volumeUnit;
            }
            set
            {
                SetProperty(ref volumeUnit, value);
            }
        }
        private string codeText;
        public string CodeText
        {
            get
            {
                return codeText;
            }
            set
            {
                SetProperty(ref codeText, value);
            }
        }

        /// <summary>
        /// Setting the code to null hides the cross button through the SelectedContractCode setter;
        /// the typed text is emptied separately.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            this.SelectedContractCode = null;
            this.CodeText = "";
        }
     
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }
        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get
            {
                return crossButtonVisibility;
            }
            set
            {
                SetProperty(ref crossButtonVisibility, value);
            }
        }
        /// <summary>
        /// 价格步长
        /// </summary>
        private float _priceStepValue;
        /// <summary>
        /// 获取或设置价格步长
        /// </summary>
        public float PriceStepValue
        {
            get
            {
                return _priceStepValue;
            }
            set
            {
                SetProperty(ref _priceStepValue, value);
            }
        }
        /// <summary>
        /// 价格小数位
        /// </summary>
        private int _priceDecimal;
        /// <summary>
        /// 获取或设置价格小数位
        /// </summary>
        public int PriceDecimal
        {
            get
            {
                return _priceDecimal;
            }
            set
            {
                SetProperty(ref _priceDecimal, value);
            }
        }
        /// <summary>
        /// 量步长
        /// </summary>
        private int _volumeStepValue;
        /// <summary>
        /// 获取或设置量步长
        /// </summary>
        public int VolumeStepValue
        {
            get
            {
                return _volumeStepValue;
            }
            set
            {
                SetProperty(ref _volumeStepValue, value);
            }
        }
        /// <summary>
        /// 当前被选择的合约代码
        /// </summary>
        private CodeInfo selectedContractCode;
        /// <summary>
        /// 获取或设置当前被选择的合约代码
        /// </summary>
        public CodeInfo SelectedContractCode
        {
            get
            {
                return selectedContractCode;
            }
            set
            {
                // Reassigning the same code does nothing, so the steps, units and direction state
                // are not recomputed.
                if (selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value);
                    if (value != null)
                    {
                        VolumeUnit = value.StockUnit;
                        // Stock type 1 on exchange 1 or 2 asks for the direction selector, but the
                        // IsShowDir setter still collapses it unless the checked accounts allowed
                        // it through isAccountShowDir. Showing it also resets DirType to the
                        // default entry.
                        if (this.selectedContractCode.StockType == 1)
                        {
                            if ( this.selectedContractCode.ExchangeNo == 1 || this.selectedContractCode.ExchangeNo == 2)
                            {
                                this.IsShowDir = Visibility.Visible;
                                this.DirType = DicDirTypes.FirstOrDefault();
                            }
                            else
                            {
                                this.IsShowDir = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            this.IsShowDir = Visibility.Collapsed;
                        }
                        OnPropertyChanged("PriceUnit");
                        CrossButtonVisibility = Visibility.Visible;
                        // For HK codes the step comes from the minimum price table row whose
                        // half-open range [begin_price, end_price) holds the current Command_Price
                        // and whose stock type matches, falling back to 0.001. The decimal count
                        // is then derived from that step. Other codes take StepPrice and Precision
                        // directly from the code.
                        if (this.SelectedContractCode.IsHK)
                        {
                            var model = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(
                                        o =>
                                            o.begin_price <= this.Command_Price &&
                                            this.Command_Price < o.end_price &&
                                            this.SelectedContractCode.StockType == o.stock_type);
                            if (model != null)
                                this.PriceStepValue = (float) model.step_price;
                            else
                            {
                                this.PriceStepValue = 0.001f;
                            }
                            this.PriceDecimal = CalculateHelper.GetPrecision(PriceStepValue);
                        }
                        else
                        {
                            this.PriceStepValue = SelectedContractCode.StepPrice;
                            this.PriceDecimal = SelectedContractCode.Precision;
                        }

                        // The quantity step follows the code's minimum trading unit, the same
                        // MinUnit that DoOk uses for its multiple check.
                        this.VolumeStepValue = SelectedContractCode.MinUnit;
                    }
                    else
                    {
                        // With no code the cross button hides; the steps and units keep their last
                        // values.
                        CrossButtonVisibility = Visibility.Hidden;
                    }
                }

            }
        }
        /// <summary>
        /// 指令个数
        /// </summary>
        private double command_qty;
        /// <summary>
        /// 获取设置指令个数
        /// </summary>
        public double Command_qty
        {
            get
            {
                return command_qty;
            }
            set
            {
                SetProperty(ref command_qty, value);
            }
        }
        /// <summary>
        /// 指令价格
        /// </summary>
        private double command_price;
        /// <summary>
        /// 获取或设置指令价格
        /// </summary>
        public double Command_Price
        {
            get
            {
                return command_price;
            }
            set
            {
                // For HK codes the price band is looked up with the new value rounded to 3
                // decimals. The band's step replaces PriceStepValue (0.001 when no band matches),
                // and GetHKPrice adjusts the value to that step using the current PriceDecimal
                // before it is stored. For other codes the value is stored as typed.
                if (command_price != value)
                {
                    if (this.SelectedContractCode != null && this.SelectedContractCode.IsHK)
                    {
                        
                        var model = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= Math.Round(value,3) && Math.Round(value, 3) < o.end_price && this.SelectedContractCode.StockType == o.stock_type);
                        double stepPrice = 0.001;
                        if (model!=null)
                            stepPrice = model.step_price;
                        PriceStepValue = (float) stepPrice;
                        
                        value = WELVAVEX.Client.Commom.Helper.CalculateHelper.GetHKPrice(value, PriceStepValue, PriceDecimal);
                    }

                   
                  SetProperty(ref command_price, value);
                }
                
            }
        }
        /// <summary>
        /// Gate set by the account rule in SetDirVisible and in the checkedAccountInfos setter;
        /// while it is false, IsShowDir cannot become Visible.
        /// </summary>
        private bool isAccountShowDir = false;

        private Visibility _IsShowDir = Visibility.Collapsed;
        public Visibility IsShowDir
        {
            get { return _IsShowDir; }
            // A requested Visible becomes Collapsed when the accounts did not allow it, and
            // collapsing resets DirType to the first entry, so a hidden selector never leaves a
            // margin or repay direction chosen. Example: a code with stock type 1 on exchange 1
            // requests Visible, but with only type 1 accounts checked the result is Collapsed with
            // plain buy or sell selected.
            set
            {
                if (!isAccountShowDir)
                    value = Visibility.Collapsed;
                SetProperty(ref _IsShowDir, value);
                if (value == Visibility.Collapsed)
                {
                    this.DirType = DicDirTypes.FirstOrDefault();
                }
            }
        }
        private ObservableCollection<DataDictionaryModel> _DicDirTypes = new ObservableCollection<DataDictionaryModel>();
        public ObservableCollection<DataDictionaryModel> DicDirTypes
        {
            get { return _DicDirTypes; }
            set
            {
                SetProperty(ref _DicDirTypes, value);
            }
        }

        private DataDictionaryModel _DirType = new DataDictionaryModel();
        public DataDictionaryModel DirType
        {
            get { return _DirType; }
            set
            {
                SetProperty(ref _DirType, value);
            }
        }

        ICommand okCmd;
        /// <summary>
        /// Created on first read and reused after that, so bindings always get the same command
        /// instance.
        /// </summary>
        public ICommand OKCmd
        {
            get
            {
                if (okCmd == null)
                {
                    okCmd = new DelegateCommand(DoOk);
                }
                return okCmd;
            }
        }

        /// <summary>
        /// Failures that apply to the whole request show an Alert and return without closing.
        /// Failures for a single account go to the message log, and that account is skipped with
        /// continue. The window can therefore close with rows for fewer accounts than were checked,
        /// or with none.
        /// </summary>
        public void DoOk()
        {
            string message = "";
            SellCommandInfos = new List<SellCommandInfo>();
            BuyCommandInfos = new List<BuyCommandInfo>();
            if (this.SelectedContractCode == null)
            {
                this.Alert("请选择正确的证券代码");
                return;
            }
            if (Command_qty == 0)
            {
                this.Alert("数量不能为0");
                return;
            }
            if (checkedAccountInfos == null || checkedAccountInfos.Count == 0)
            {
                this.Alert("请先选择交易账户");
                return;
            }

            // A duplicate is an existing row with the same stock code and exchange whose product,
            // exchange group and asset account numbers match any checked account. One such match
            // blocks the whole add, not just that account.
            if (isBuy)//买入清单去重复
            {
                var buy = oldBuyCommandInfos.FirstOrDefault(o => o.StockCode == SelectedContractCode.StockCode && o.Exchange_no == SelectedContractCode.ExchangeNo && checkedAccountInfos.FirstOrDefault(p => p.IDs[0] == o.Product_No && p.IDs[1] == o.Exch_group_No && p.IDs[2] == o.AssetAccoNo) != null);
                if (buy != null)
                {
                    this.Alert("买入清单中已存在该证券代码");
                    return;
                }
            }
            else //卖出清单去重复
            {
                var sell = oldSellCommandInfos.FirstOrDefault(o => o.StockCode == SelectedContractCode.StockCode && o.Exchange_no == SelectedContractCode.ExchangeNo && checkedAccountInfos.FirstOrDefault(p => p.IDs[0] == o.Product_No && p.IDs[1] == o.Exch_group_No && p.IDs[2] == o.AssetAccoNo) != null);
                if (sell != null)
                {
                    this.Alert("卖出清单中已存在该证券代码");
                    return;
                }
            }
            // floatPrice is the reference price: the latest cached quotation is used if there is
            // one, otherwise a synchronous request, and the raw fields are divided by PriceUnit. A
            // zero NewPrice falls back to PrevClose; for example PrevClose 10500 with PriceUnit
            // 1000 gives 10.5. Without any quotation it stays 0.
            double floatPrice = 0.0;
            var quotation = QuotationDataCenter.Instance.GetLastQuotation(selectedContractCode.CodeNo, selectedContractCode.ExchangeNo, selectedContractCode.StockCode);
            if (floatPrice < 0.000001)
            {
                if (quotation == null)
                {
                    quotation = QuotationDataCenter.Instance.SyncRequestStockQuotation(this.selectedContractCode.ExchangeNo, this.selectedContractCode.StockCode);
                }
                if (quotation != null)
                {
                    floatPrice = quotation.stockData.NewPrice == 0 ? (double)quotation.stockData.PrevClose / quotation.stockData.PriceUnit : (double)quotation.stockData.NewPrice / quotation.stockData.PriceUnit;
                }
            }

            // Each checked item's IDs are reordered into the key order product, asset account,
            // exchange group; an account that cannot be found is logged and skipped.
            foreach (var item in checkedAccountInfos)
            {
                AccountData accountData = DC.AccountDC.Ins.FastFindFirst(new AccountKey(item.IDs[0], item.IDs[2], item.IDs[1]));
                if (accountData == null)
                {
                    MessageLogCenter.Instance.AddErrorMessage(item.ViewName + "账户信息不存在");
                    continue;
                }
                // canUseQty is the instruction-available quantity in instruction mode and the
                // order-available quantity otherwise. It stays 0 when the account holds no
                // position in the code.
                double canUseQty = 0.0;
                var pos = DC.PosiDC.Ins.StockPosi.FastFindFirst(new WELVAVEX.Client.DataCenter.Data.Key.StockPosiKey(accountData.Product.No, accountData.AssetAccount.No, accountData.ExchGroup.No, this.selectedContractCode.CodeNo));
                if (pos != null)
                {
                    canUseQty = IsCommand ? pos.CommAvailableQty : pos.OrderAvailableQty;
                    AddedPosition = new CalcPositionInfo(pos);
                }

                double price = 0.0;
                price = floatPrice;

                // Outside stock types 21 to 45 the reference price is clamped into the day's
                // limits, and a limit of 0 counts as absent. For example, a reference of 12.0 with
                // UpPrice 11000 and PriceUnit 1000 becomes 11.0.
                if (quotation != null)
                {
                    if (SelectedContractCode.StockType < 21 || SelectedContractCode.StockType > 45)
                    {
                        if (price > (double)quotation.stockData.UpPrice / quotation.stockData.PriceUnit && quotation.stockData.UpPrice > 0)
                            price = (double)quotation.stockData.UpPrice / quotation.stockData.PriceUnit;

                        if (price < (double)quotation.stockData.DownPrice / quotation.stockData.PriceUnit && quotation.stockData.DownPrice > 0)
                            price = (double)quotation.stockData.DownPrice / quotation.stockData.PriceUnit;
                    }
                }

                // floatprice becomes the row's FloatPrice. HK codes adjust it to the tick step of
                // its own price band (0.001 when no band matches), while other codes round price
                // to the code's precision.
                var floatprice = price;
                if (SelectedContractCode.IsHK)
                {
                    var model = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= floatprice && floatprice < o.end_price && SelectedContractCode.StockType == o.stock_type);
                    float step_price = 0;
                    if (model != null)
                        step_price = (float)model.step_price;
                    else
                    {
                        step_price = 0.001f;
                    }
                    int decimalPrecisionLocal = WELVAVEX.Client.Commom.Helper.CalculateHelper.GetPrecision(step_price);
                    floatprice = WELVAVEX.Client.Commom.Helper.CalculateHelper.GetHKPrice(floatprice, step_price, decimalPrecisionLocal);
                }
                else
                {
                    price = Math.Round(price, this.selectedContractCode.Precision);
                }
                // The typed price is checked against the limits only for non-HK codes with a
                // non-zero price. Being out of range does not block the add; it sets the warning
                // confirmed after the loop. message is overwritten, not appended, so one warning
                // covers all accounts.
                if (SelectedContractCode.StockType < 21 || SelectedContractCode.StockType > 45)
                {
                    if (Command_Price > 0.000001 && !SelectedContractCode.IsHK)
                    {
                        if (quotation != null)
                        {
                            if (Command_Price > (double)quotation.stockData.UpPrice / quotation.stockData.PriceUnit ||
                                Command_Price < (double)quotation.stockData.DownPrice / quotation.stockData.PriceUnit)
                            {
                                message = "价格超过涨跌停，有可能导致下达失败\n";
                            }
                        }
                    }
                }
                int miniQty = SelectedContractCode.MinUnit;
                if (SelectedContractCode != null)
                {
                    // A STAR market buy below MinQty aborts the whole add. A sell skips the
                    // account when it has no position, or when nothing is order-available and the
                    // direction is not value 6. When the holding is below MinQty only selling the
                    // full holding passes: MinQty 200 with HoldQty 150 accepts 150 and skips 100.
                    // Otherwise a quantity below MinQty aborts the whole add.
                    if (SelectedContractCode.ISSTARMarket)
                    {
                        if (isBuy)
                        {
                            if (Command_qty < SelectedContractCode.MinQty)
                            {
                                this.Alert("买入数量不符合科创板交易规则！");
                                return;
                            }
                        }
                        else
                        {
                            if (pos == null || (pos.OrderAvailableQty == 0 && this.DirType.Item_value != "6"))
                            {
                                MessageLogCenter.Instance.AddErrorMessage(accountData.ToString() + "卖出可用数量不足");
                                continue;
                            }
                            else
                            {
                                if (pos.HoldQty < SelectedContractCode.MinQty)
                                {
                                    if (this.Command_qty == pos.HoldQty)
                                    {
                                    }
                                    else
                                    {
                                        MessageLogCenter.Instance.AddErrorMessage(accountData.ToString() + "卖出数量不符合科创板交易规则");
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (Command_qty < SelectedContractCode.MinQty)
                                    {
                                        this.Alert("卖出数量不符合科创板交易规则！");
                                        return;
                                    }
                                }

                            }
                        }
                    }
                }

                // The quantity must be a multiple of MinUnit. A sell against an existing position
                // may instead leave the same remainder as the available quantity, so an odd lot
                // can be sold. With MinUnit 100, 250 fails for a buy but passes a sell with
                // canUseQty 1250, since both leave 50. A MinUnit of 0 makes the double remainder
                // NaN, which fails every comparison, so each account is skipped.
                bool isQtyValid = false;
                if (pos != null && !isBuy)
                {
                    if (Command_qty % miniQty == 0)
                    {
                        isQtyValid = true;
                    }
                    else
                    {
                        isQtyValid = Math.Abs(Command_qty % miniQty) == Math.Abs(canUseQty % miniQty);
                    }
                }
                else
                {
                    isQtyValid = Command_qty % miniQty == 0;
                }
                if (!isQtyValid)
                {
                    MessageLogCenter.Instance.AddErrorMessage(accountData.ToString() + "数量必须是证券最小买卖单位整数倍");
                    continue;
                }
                if (!isBuy)
                {
                    accountData.Product.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
                    // Direction value 6 is exempt from the available-quantity limit; any other
                    // sell above canUseQty skips the account. For example, canUseQty 500 with a
                    // quantity of 600 is logged and the loop continues.
                    if (this.DirType.Item_value != "6" && canUseQty < Command_qty)
                    {
                        MessageLogCenter.Instance.AddErrorMessage(accountData.ToString() + "卖出数量大于可卖数量,请重新输入数量");
                        continue;
                    }

                    SellCommandInfo = new SellCommandInfo()
                    {
                        Product_No = accountData.Product.No,
                        Product_Name = accountData.Product.Name,
                        AssetAccoNo = accountData.AssetAccount.No,
                        AssetAccoName = accountData.AssetAccount.Name,
                        Exch_group_No = accountData.ExchGroup.No,
                        ExchGroupName = accountData.ExchGroup.Name,
                        StockCodeNo = SelectedContractCode.CodeNo,
                        StockType = SelectedContractCode.StockType,
                        Available_qty = pos != null ? pos.OrderAvailableQty : 0,
                        Current_qty = pos != null ? pos.HoldQty : 0,
                        Exchange_no = SelectedContractCode.ExchangeNo,
                        Last_price = AddedPosition != null ? AddedPosition.Last_price : 0,
                        Amt = Command_Price * Command_qty,
                        Hold_amting = AddedPosition != null ? AddedPosition.Holding_amt : 0,
                        Qty = Command_qty,
                        OrderDir = DirType != null ? Convert.ToInt32(DirType.Item_value) : 2,
                        StockCode = SelectedContractCode.StockCode,
                        StockName = SelectedContractCode.StockName,
                        Min_Qty = SelectedContractCode.MinUnit,
                        step_price = selectedContractCode.StepPrice,
                        FloatPrice = floatprice,
                        Price = Math.Round(Command_Price, this.SelectedContractCode.Precision),
                        QtyTypeName = "绝对数量",
                        QtyTypeValue = Command_qty.ToString(),
                        QtyTypeUnit = "股"
                    };
                    // With a zero price, Amt computed from Command_Price is 0, so it is recomputed
                    // from FloatPrice instead. For example, FloatPrice 10.5 and Qty 300 give an
                    // Amt of 3150.
                    if (this.SellCommandInfo.Price < 0.000001)
                    {
                        this.SellCommandInfo.Amt = this.SellCommandInfo.FloatPrice * this.SellCommandInfo.Qty;
                    }
                    // On exchanges 3 and 4, step_price is replaced by the step of the band
                    // containing the row's own Price in the HK table (0.001 when none matches).
                    // This overrides the code's StepPrice set in the initializer.
                    if (this.SellCommandInfo.Exchange_no == 3 || this.SellCommandInfo.Exchange_no == 4)
                    {
                        var model = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(
                                    o =>
                                        o.begin_price <= this.SellCommandInfo.Price &&
                                        this.SellCommandInfo.Price < o.end_price &&
                                        this.SellCommandInfo.StockType == o.stock_type);
                        this.SellCommandInfo.step_price = 0.001f;
                        if (model != null)
                            this.SellCommandInfo.step_price = (float)model.step_price;
                    }
                    SellCommandInfos.Add(this.SellCommandInfo);
                }
                else
                {
                    BuyCommandInfo = new BuyCommandInfo()
                    {
                        Product_No = accountData.Product.No,
                        Product_Name = accountData.Product.Name,
                        AssetAccoNo = accountData.AssetAccount.No,
                        AssetAccoName = accountData.AssetAccount.Name,
                        Exch_group_No = accountData.ExchGroup.No,
                        ExchGroupName = accountData.ExchGroup.Name,
                        StockCodeNo = SelectedContractCode.CodeNo,
                        StockType = SelectedContractCode.StockType,
                        Current_qty = pos != null ? pos.HoldQty : 0,
                        Exchange_no = SelectedContractCode.ExchangeNo,
                        Qty = Command_qty,
                        OrderDir = DirType != null ? Convert.ToInt32(DirType.Item_value) : 2,
                        Last_price = AddedPosition != null ? AddedPosition.Last_price : floatPrice,
                        UpPrice = AddedPosition != null ? AddedPosition.Up_price : 0,
                        DownPrice = AddedPosition != null ? AddedPosition.Down_price : 0,
                        Amt = Command_Price * Command_qty,
                        StockCode = SelectedContractCode.StockCode,
                        StockName = SelectedContractCode.StockName,
                        Min_Qty = SelectedContractCode.MinUnit,
                        step_price = selectedContractCode.StepPrice,
                        FloatPrice = floatprice,
                        Price = Math.Round(Command_Price, this.SelectedContractCode.Precision),
                        QtyTypeName = "绝对数量",
                        QtyTypeValue = Command_qty.ToString(),
                        QtyTypeUnit = "股"
                    };
                    // NAVRatio is the reference price times the holding after the add, divided by
                    // the exchange group's net asset value. With floatPrice 10, Qty 1000,
                    // Current_qty 500 and NavAsset 1,000,000 the result is 0.015. The division is
                    // in double, so a zero NavAsset gives infinity or NaN instead of an exception.
                    this.BuyCommandInfo.NAVRatio = floatPrice * (BuyCommandInfo.Qty + BuyCommandInfo.Current_qty) / accountData.ExchGroup.NavAsset;
                    if (this.BuyCommandInfo.Price < 0.000001)
                    {
                        this.BuyCommandInfo.Amt = this.BuyCommandInfo.FloatPrice * this.BuyCommandInfo.Qty;
                    }
                    if (this.BuyCommandInfo.Exchange_no == 3 || this.BuyCommandInfo.Exchange_no == 4)
                    {
                        var model = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(
                                    o =>
                                        o.begin_price <= this.BuyCommandInfo.Price &&
                                        this.BuyCommandInfo.Price < o.end_price &&
                                        this.BuyCommandInfo.StockType == o.stock_type);
                        this.BuyCommandInfo.step_price = 0.001f;
                        if (model != null)
                            this.BuyCommandInfo.step_price = (float)model.step_price;
                    }
                    BuyCommandInfos.Add(this.BuyCommandInfo);
                }
            }
            // The limit warning is asked once, after all rows are built. Declining returns without
            // closing, and the built lists stay in place.
            if ("" != message) 
            {
                var a = Confirm(message, "确认增加该证券代码吗？");
                if (a != true) return;
            }
            // The handler is detached before closing, so later changes to the collection no longer
            // run SetDirVisible on this view model.
            checkedAccountInfos.CollectionChanged -= CheckedAccountInfos_CollectionChanged;
            Close(true);
        }
    }
}
