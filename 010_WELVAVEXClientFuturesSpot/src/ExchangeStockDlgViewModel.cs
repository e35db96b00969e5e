/*
 * Backs a stock order dialog: it holds the chosen account, security, side, price and quantity
 * mode, and shows derived figures such as available quantity, NAV and order amount. Each edit to
 * account, security, side, price, volume or quantity type feeds into CalcEnableDatav, which calls
 * CalaOrderVoume, which in turn uses ChangedQtyType and CalcOneQtyv. These read the account and
 * position snapshots held in CalcAccount and CalcPositon. Quote callbacks fill in the price once
 * per subscription. The OK command validates in CheckData, builds the order in DirectOrder, asks
 * for confirmation, sends it asynchronously, and reports the result in
 * Instance_OnReceviedCallBack.
 */
using System;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股票交易界面的VM
    /// </summary>
    public class ExchangeStockDlgViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Set back to true by ReqLastQuotation and cleared by the first quote that copies its
        /// price into Price, so later quotes never overwrite a price the user has typed.
        /// </summary>
        private bool autoPrice = true;//配合下单界面，价格默认显示为最新价
        /// <summary>
        /// Taken from each quote; it falls back to the previous close when the last trade price is
        /// zero.
        /// </summary>
        private double LastPrice;//最新价
        private ClientType clientType = ClientType.eStkClient; //证券客户端
        /// <summary>
        /// Reset at the start of each CheckData; it collects non-blocking warnings that are shown
        /// in the confirmation panel but do not stop the order.
        /// </summary>
        private string ErrorMsg = "";

        /// <summary>
        /// Snapshots read by CalcEnableDatav and CalcOneQtyv. They are refreshed only by the Normal
        /// and AllRequest paths of UpdateData, not by the LastPrice path.
        /// </summary>
        private StockPositionInfoModel calcPositon; //计算后的持仓量
        private AccountModel calcAccount;    //计算好的资金量
        /// <summary>
        /// Private, yet routed through SetProperty, so change notification is still raised.
        /// </summary>
        private StockPositionInfoModel CalcPositon { get { return calcPositon; } set { SetProperty(ref calcPositon, value); } }
        private AccountModel CalcAccount { get { return calcAccount; } set { SetProperty(ref calcAccount, value); } }

        private StockRealTime _realTimeData;
        /// <summary>
        /// 标的行情数据
        /// </summary>
        public StockRealTime RealTimeData { get { return _realTimeData; } set { SetProperty(ref _realTimeData, value); } }
        
        /// <summary>
        /// Swapped between the buy and sell border styles by the side setters.
        /// </summary>
        private Style backgroundBrush;
        public Style BackgroundBrush { get { return backgroundBrush; } set { SetProperty(ref backgroundBrush, value); } }

        /// <summary>
        /// Filled once in the constructor with the accounts that pass the product filter.
        /// </summary>
        private ObservableCollection<AccountInfoModel> accountInfos = new ObservableCollection<AccountInfoModel>();
        public ObservableCollection<AccountInfoModel> AccountInfos { get { return accountInfos; } set { SetProperty(ref accountInfos, value); } }

        private AccountInfoModel accountInfo;
        /// <summary>
        /// There is no equality guard, so assigning even the same account reruns UpdateData with
        /// the current update way.
        /// </summary>
        public AccountInfoModel AccountInfo { get { return accountInfo; } set { SetProperty(ref accountInfo, value); UpdateData(TradeUpdateWayDataCenter.Instance.getUpdateWay()); } }

        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility { get { return crossButtonVisibility; } set { SetProperty(ref crossButtonVisibility, value); } }

        private StockCodeInfo selectedContractCode;

        public StockCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                // The guard stops a re-selection of the same security from resetting the price and
                // re-subscribing to quotes.
                if (selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value);
                    if (value != null)
                        CrossButtonVisibility = Visibility.Visible;
                    else
                        CrossButtonVisibility = Visibility.Hidden;
                    // Runs before UpdateData and sets Price to 0, so buy-side available quantity
                    // keeps its old value until a quote sets a new price.
                    ReqLastQuotation();
                    UpdateData(TradeUpdateWayDataCenter.Instance.getUpdateWay());
                }
            }
        }

        private string codeText;
        public string CodeText { get { return codeText; } set { SetProperty(ref codeText, value); } }

        private bool isSelectBuy;
        public bool IsSelectBuy
        {
            get { return isSelectBuy; }
            set
            {
                // The two side flags exclude each other, but only a transition to true does any
                // work; assigning false directly just stores false and leaves neither side
                // selected.
                if (isSelectBuy != value)
                {
                    SetProperty(ref isSelectBuy, value);
                    if (value)
                    {
                        // This re-enters the sell setter with false, which only stores the value,
                        // so the recursion stops there.
                        IsSelectSell = false;
                        QtyInfosInit();
                        UpdateData(TradeUpdateWayDataCenter.Instance.getUpdateWay());
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        // FindResource throws if the style key is missing from the application
                        // resources.
                        ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                        EnableVolumeName = "可买数量";
                    }
                }
            }
        }

        private bool isSelectSell;
        public bool IsSelectSell
        {
            get { return isSelectSell; }
            set
            {
                if (isSelectSell != value)
                {
                    SetProperty(ref isSelectSell, value);
                    if (value)
                    {
                        IsSelectBuy = false;
                        QtyInfosInit();
                        UpdateData(TradeUpdateWayDataCenter.Instance.getUpdateWay());
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                        EnableVolumeName = "可卖数量";
                    }
                }
            }
        }

        private double? price = 0.00;
        public double? Price
        {
            get { return price; }
            set
            {
                // Null is coerced to 0, which lets CalcOneQtyv read Price.Value without a null
                // check.
                if (!value.HasValue)
                    value = 0;
                SetProperty(ref price, value);
                // Every price edit recomputes available quantity and order amount.
                CalcEnableDatav();
            }
        }
        /// <summary>
        /// Both price step and decimals are overwritten from each incoming quote.
        /// </summary>
        private double priceStepValue = 0.01;
        public double PriceStepValue { get { return priceStepValue; } set { SetProperty(ref priceStepValue, value); } }
        private int priceDecimal = 3;
        public int PriceDecimal { get { return priceDecimal; } set { SetProperty(ref priceDecimal, value); } }
        
        /// <summary>
        /// Rebuilt as a new collection each time the side switches.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos { get { return qtyTypeInfos; } set { SetProperty(ref qtyTypeInfos, value); } }

        private OrderQtyTypeInfo qtyTypeInfo;
        /// <summary>
        /// Picking a type resets the volume units and step, then zeroes Volume, because a figure
        /// entered as shares would mean something else as money or percent; the zeroing itself
        /// triggers a recompute.
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo { get { return qtyTypeInfo; } set { SetProperty(ref qtyTypeInfo, value); if (value != null) { ChangedQtyType(); Volume = 0; } } }

        /// <summary>
        /// Set only in CalcEnableDatav's branch where no security or no account is selected.
        /// </summary>
        private double banlanceValue;
        public double BanlanceValue { get { return banlanceValue; } set { SetProperty(ref banlanceValue, value); } }
        
        private string enableVolumeName = "可买数量";
        /// <summary>
        /// Setting the label also refreshes the unit from the security's Qty_Unit, with a fixed
        /// default when no security is selected.
        /// </summary>
        public string EnableVolumeName { get { return enableVolumeName; } set { SetProperty(ref enableVolumeName, value); EnableVolumeUnit = SelectedContractCode != null ? SelectedContractCode.Qty_Unit : "股"; } }
        private long enableVolumeValue;
        public long EnableVolumeValue { get { return enableVolumeValue; } set { SetProperty(ref enableVolumeValue, value); } }
        private string enableVolumeUnit = "";
        public string EnableVolumeUnit { get { return enableVolumeUnit; } set { SetProperty(ref enableVolumeUnit, value); } }

        private double? volume = 0.0;
        public double? Volume
        {
            get { return volume; }
            set
            {
                if (!value.HasValue) 
                    value = 0;
                // Rounds with the VolumeDecimal in force at that moment: 0 in share mode, 2
                // otherwise. Math.Round rounds midpoints to even, so 150.5 becomes 150 and 151.5
                // becomes 152 in share mode.
                value = Math.Round((double)value, VolumeDecimal);
                SetProperty(ref volume, value);
                CalcEnableDatav();
            }
        }

        private string volumeUnit;
        public string VolumeUnit { get { return volumeUnit; } set { SetProperty(ref volumeUnit, value); } }
        /// <summary>
        /// The default lot of 100 is replaced by the security's MinUnit in share mode and by 1 in
        /// the other modes.
        /// </summary>
        private double volumeStepValue = 100;
        public double VolumeStepValue { get { return volumeStepValue; } set { SetProperty(ref volumeStepValue, value); } }
        private int volumeDecimal = 0;
        public int VolumeDecimal { get { return volumeDecimal; } set { SetProperty(ref volumeDecimal, value); } }


        /// <summary>
        /// In share mode these show the money amount, price times volume; in the other modes they
        /// show the share quantity derived by CalcOneQtyv.
        /// </summary>
        private string orderVoumeName = "订单金额";
        public string OrderVoumeName { get { return orderVoumeName; } set { SetProperty(ref orderVoumeName, value); } }
        private double? orderVoumeValue = 0;
        /// <summary>
        /// Null is coerced to 0, just as in Price and Volume.
        /// </summary>
        public double? OrderVoumeValue { get { return orderVoumeValue; } set { if (!value.HasValue) value = 0; SetProperty(ref orderVoumeValue, value); } }
        private string orderVoumeUnit;
        public string OrderVoumeUnit { get { return orderVoumeUnit; } set { SetProperty(ref orderVoumeUnit, value); } }

        private double navValue;
        public double NavValue { get { return navValue; } set { SetProperty(ref navValue, value); } }

        private Style _ButtonStyle;
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value); }
        }

        /// <summary>
        /// LastPrice only sends queries and does not touch the snapshots. Normal recomputes from
        /// cached data without querying. AllRequest recomputes from the cache and then queries. Any
        /// other update type does nothing.
        /// </summary>
        private void UpdateData(ClientUpdateType UpdateType)
        {
            if (!NeedUpdate)
                return;
            if (UpdateType == ClientUpdateType.LastPrice)
            {
                ///没有订阅，要自己计算
                QueryPositionAndAvailiable();
            }
            else if (ClientUpdateType.Normal == UpdateType)
            {
                //为了使用查到的数据来计算
                CalcPositon = GetHoldData();
                CalcAccount = GetAccountData();
                CalcEnableDatav();
                
            }
            else if (ClientUpdateType.AllRequest == UpdateType)
            {
                CalcPositon = GetHoldData();
                CalcAccount = GetAccountData();
                CalcEnableDatav();
                QueryPositionAndAvailiable();
            }
        }

        /// <summary>
        /// Returns the first position row matching the security number, exchange group and asset
        /// account, or null when either selection is missing or no row matches.
        /// </summary>
        public StockPositionInfoModel GetHoldData()
        {
            if (SelectedContractCode == null || AccountInfo == null)
                return null;
            return TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p =>
            p.StockCodeNo == SelectedContractCode.StockCodeNo && p.Exch_group_No == AccountInfo.Exch_group_No && p.AssetAccoNo == AccountInfo.AccountNo
                );
        }

        /// <summary>
        /// Matches on product, exchange group and asset account; returns null when no account is
        /// selected or nothing matches.
        /// </summary>
        public AccountModel GetAccountData()
        {
            if (AccountInfo == null)
                return null;
            return AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(p =>
                 p.Product_No == AccountInfo.Product_No && p.Exch_group_No == AccountInfo.Exch_group_No && p.AssetAccoNo == AccountInfo.AccountNo
                );
        }

        /// <summary>
        /// Only sends requests; nothing is read back here. SelectedContractCode is passed as is, so
        /// it may be null.
        /// </summary>
        private void QueryPositionAndAvailiable()
        {
            if (AccountInfo == null)
                return;
            //请求账户数据
            AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clientType, AccountInfo.Exch_group_No, AccountInfo.Product_No, AccountInfo.AccountNo);
            //需要分别请求持仓情况 注意先后
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryPositionAndCash(clientType, AccountInfo.Exch_group_No, AccountInfo.Product_No, SelectedContractCode);
        }

        /// <summary>
        /// Clears the price state so that the next quote fills Price again, then replaces the quote
        /// subscription with this object as the receiver. Setting Price to 0 also runs
        /// CalcEnableDatav.
        /// </summary>
        public void ReqLastQuotation()
        {
            //清除价格
            Price = 0;
            autoPrice = true;
            LastPrice = 0;
            RealTimeData = null;
            //清除当前的行情
            if (SelectedContractCode == null) return;
            //订阅行情
            QuotationDataCenter.Instance.ResetSubQuotation(SelectedContractCode.StockCodeNo, SelectedContractCode.Exchange_no, SelectedContractCode.StockCode, this);
        }

        /// <summary>
        /// Offers four quantity types. CalcOneQtyv also handles QTY_PC and FAST_INPUT, which are
        /// not offered in this list.
        /// </summary>
        private void QtyInfosInit()
        {
            List<OrderQtyTypeInfo> Qty_Infos = new List<OrderQtyTypeInfo>();
            Qty_Infos.Add(new OrderQtyTypeInfo("绝对数量", (int)OrderQtyType.QTY_DATE));
            Qty_Infos.Add(new OrderQtyTypeInfo("绝对金额", (int)OrderQtyType.QTY_MONEY));
            Qty_Infos.Add(new OrderQtyTypeInfo("持仓比例", (int)OrderQtyType.QYT_INTEREST_PROPORTION));
            Qty_Infos.Add(new OrderQtyTypeInfo("交易组净值比例", (int)OrderQtyType.QTY_PRO));
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(Qty_Infos);
        }

        /// <summary>
        /// With no security or account selected, it shows the account's available cash and NAV and
        /// zeroes the available quantity. Otherwise, sell uses the position's Order_available_qty
        /// and buy converts cash into whole 100-share lots at the current price.
        /// </summary>
        private void CalcEnableDatav()
        {
            if (!NeedUpdate)
                return;
            if (SelectedContractCode == null || AccountInfo == null)
            {
                AccountModel account = CalcAccount;
                if (account != null)
                {
                    BanlanceValue = account.Available;
                    NavValue = account.NAV;
                    EnableVolumeValue = 0;

                    // CalaOrderVoume is reached here only when a snapshot exists; without one the
                    // order amount is left as it was.
                    CalaOrderVoume();
                }
                return;
            }


            AccountModel accountModel = CalcAccount;
            if (accountModel != null)
            {
                // Buy capacity comes from ReferAvailable rather than Available.
                double enablev = accountModel.ReferAvailable; //可买 ,还需要需要冻结资金
                NavValue = accountModel.NAV;

                if (IsSelectSell)
                {
                    EnableVolumeName = "可卖数量";
                    StockPositionInfoModel holdData = CalcPositon;
                    if (holdData != null)
                        EnableVolumeValue = (long)holdData.Order_available_qty;
                    else
                        EnableVolumeValue = 0;
                }
                else//买方根据价格出来数量
                {
                    EnableVolumeName = "可买数量";

                    // Guards the division below. With no valid price, EnableVolumeValue keeps its
                    // previous value.
                    if (Price > 0.000001)
                    {
                        // Example: 10000 / 12.3 / 100 = 8.13, which is truncated to 8 lots and
                        // gives 800. The lot size here is a fixed 100, not MinUnit.
                        double tempQty = (double)(enablev / Price / 100);
                        EnableVolumeValue = (long)(tempQty) * 100;
                    }
                }
            }
            // Reached even when the account snapshot is null.
            CalaOrderVoume();
        }

        #region 实时更新
        //下单的总金额
        private void CalaOrderVoume()
        {
            // Units are refreshed first so they match the current type and security. In share mode
            // the amount is Price times Volume, for example 12.5 × 800 = 10000 yuan; in other
            // modes the derived share count is shown instead.
            ChangedQtyType();
            if (AccountInfo == null)
            {
                OrderVoumeValue = 0;
                return;
            }
            if (Price > 0.0000001 && QtyTypeInfo != null && SelectedContractCode != null)
            {
                OrderVoumeValue = 0;
                OrderVoumeUnit = "";
                if (QtyTypeInfo.Qty_type == (int)OrderQtyType.QTY_DATE)//股票
                {
                    OrderVoumeValue = Price * Volume;
                    OrderVoumeUnit = "元";
                }
                else
                {
                    double tempQty = CalcOneQtyv();
                    OrderVoumeValue = Math.Abs(tempQty);
                    OrderVoumeUnit = SelectedContractCode != null ? SelectedContractCode.Qty_Unit : "股";
                }
                if (SelectedContractCode == null)
                    OrderVoumeValue = 0;
            }
            else
            {
                OrderVoumeValue = 0;
            }
        }

        //当修改了类型就重新设置相关单位
        private void ChangedQtyType()
        {
            // Share mode uses the security's MinUnit as the step with 0 decimals. Other modes use
            // step 1 with 2 decimals and show ten-thousand-yuan or percent units. Changing
            // VolumeDecimal does not re-round the current Volume.
            if (QtyTypeInfo == null)
                return;
            if ((int)OrderQtyType.QTY_DATE == QtyTypeInfo.Qty_type)
            {
                VolumeStepValue = SelectedContractCode != null ? SelectedContractCode.MinUnit : 100;
                VolumeDecimal = 0;
                VolumeUnit = SelectedContractCode != null ? SelectedContractCode.Qty_Unit : "股";
                this.OrderVoumeName = "订单金额";
                OrderVoumeUnit = "元";
            }
            else
            {
                this.OrderVoumeName = "订单数量";
                VolumeStepValue = 1;
                VolumeDecimal = 2;
                if ((int)OrderQtyType.QTY_MONEY == QtyTypeInfo.Qty_type)
                {
                    VolumeUnit = "万元";
                }
                else
                {
                    VolumeUnit = "%";
                }
                OrderVoumeUnit = SelectedContractCode != null ? SelectedContractCode.Qty_Unit : "股";
            }
        }

        //计算当前下单的数量
        private long CalcOneQtyv()
        {
            // Converts Volume into a share count according to the quantity type, then rounds it to
            // the security's trading unit. It returns 0 when the account, type or account snapshot
            // is missing.
            if (AccountInfo == null || QtyTypeInfo == null)
            {
                return 0;
            }
            double price = Price.Value;
            long qty = 0;
            int minUnit = 100;
            if (SelectedContractCode != null)
            {
                minUnit = SelectedContractCode.MinUnit;
            }
            // A MinUnit of 0 is replaced by 100 so the lot rounding below never divides by zero.
            if (minUnit == 0) minUnit = 100;

            AccountModel acc = CalcAccount;
            if (acc == null)
            {
                return 0;
            }
            switch (QtyTypeInfo.Qty_type)
            {
                case (int)OrderQtyType.QTY_DATE:
                    qty = (long)(Volume.Value);
                    break;
                // Volume is in ten-thousands of yuan: 1.5 at price 12.5 gives 15000 / 12.5 = 1200.
                // The tiny addend keeps a result like 1199.9999 from truncating to 1199.
                case (int)OrderQtyType.QTY_MONEY:
                    if (price > 0.000001)
                    {
                        qty = (long)(Volume * 10000 / price + 0.000001);
                    }
                    break;
                // Volume is a percent of NAV: 10 with NAV 200000 at price 25 gives 0.1 × 200000 /
                // 25 = 800. When neither side is selected, qty stays 0.
                case (int)OrderQtyType.QTY_PRO: //交易组资金的下单比例 = 交易组比例 * 交易组净值 / 股价
                    if (IsSelectBuy && price > 0)
                    {
                        qty = (long)((Volume / 100 * acc.NAV / price)); //手数做股数
                    }
                    else if (IsSelectSell)
                    {
                        if (Price > 0)
                        {
                            double tempQty = (double)(Volume / 100 * acc.NAV / price);
                            qty = (long)((Volume / 100 * acc.NAV / price + 0.000001)); //手数做股数
                        }
                    }
                    break;
                // Volume is a percent of the held quantity: 50 of 1300 gives 650, which lot
                // rounding then usually brings down to 600.
                case (int)OrderQtyType.QYT_INTEREST_PROPORTION: //持仓比列
                    if (CalcPositon != null)
                    {
                        qty = (long)((Volume / 100 * CalcPositon.Current_qty + 0.000001)); //持仓比列与手数交换的比例是 100:1
                    }
                    break;
                // Volume is a percent of ReferAvailable, converted to shares at the current price.
                case (int)OrderQtyType.QTY_PC://查询可卖
                    if (price > 0)
                    {
                        double? tempCanSellQty = (Volume / 100 * acc.ReferAvailable); //持仓比列与手数交换的比例是 100:1
                        qty = (long)((tempCanSellQty / price)); //持仓比列与手数交换的比例是 100:1
                    }
                    break;
                // Volume is subtracted from ReferAvailable and the rest is spent at the price:
                // (10000 − 1000) / 12.5 = 720, which lot rounding makes 700.
                case (int)OrderQtyType.FAST_INPUT://快速买入，直接在三级盘口一次点现价卖几
                    if (Price > 0)
                    {
                        qty = (long)((acc.ReferAvailable - Volume) / price);
                    }
                    break;
            }

            //根据最小单位来取余整
            if (IsSelectBuy)
            {
                // Integer division truncates to whole units: 1250 / 100 × 100 = 1200.
                qty = qty / minUnit * minUnit;
            }
            else if (IsSelectSell)
            {
                // With no position, sells are just floored to whole units. With a position, an
                // excess of less than one unit over the sellable quantity is clamped to that
                // quantity: 1300 against 1250 becomes 1250. An excess of a full unit or more, such
                // as 1400, stays as it is and is later rejected by CheckData against
                // EnableVolumeValue.
                StockPositionInfoModel holdData = CalcPositon;
                if (holdData == null)
                {
                    qty = qty / minUnit * minUnit;
                    return qty;
                }
                if (qty > holdData.Order_available_qty)//卖方不能超过外围卖
                {
                    if (qty - holdData.Order_available_qty < minUnit)
                    {
                        qty = (long)holdData.Order_available_qty;
                    }
                }

                // Selling exactly the whole sellable quantity keeps an odd lot, so 1250 stays
                // 1250; any other amount is floored, so 1230 becomes 1200.
                if (qty != holdData.Order_available_qty)
                {
                    //全部卖出不做取余,除非不足最小交易单位
                    qty = qty / minUnit * minUnit;
                }
                // Sell-side quantities are clamped at zero; a negative value can come from
                // FAST_INPUT when Volume exceeds ReferAvailable.
                if (qty < 0) qty = 0;
            }
            return qty;
        }
        #endregion

        /// <summary>
        /// exchangeGroup and stockCodeNo of 0 mean no preference. The side is set first so that
        /// quantity types and styles exist, then the account (a group match first, else the first
        /// account), and last the security, which starts the quote subscription.
        /// </summary>
        public ExchangeStockDlgViewModel(bool isBuy, int exchangeGroup, int stockCodeNo)
        {
            // Returning here leaves no side, account or quantity types set.
            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() == null)
                return;

            foreach (AccountModel accountModel in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
            {
                // Only accounts whose product passes the order filter are offered.
                if (FilterAccountHelper.filterOrderAccountByPdNo(accountModel.Product_No))
                {
                    AccountInfos.Add(new AccountInfoModel()
                    {
                        OperatorID = accountModel.OperatorID,
                        Product_No = accountModel.Product_No,
                        AccountName = accountModel.AssetAccoName,
                        AccountNo = accountModel.AssetAccoNo,
                        CoNo = accountModel.CoNo,
                        Exch_group_Name = accountModel.ExchGroupName,
                        Exch_group_No = accountModel.Exch_group_No,
                        Product_Name = accountModel.Product_Name
                    });
                }
            }

            // Both flags start false, so either assignment passes the setter's change guard.
            if (isBuy)
                IsSelectBuy = true;
            else
                IsSelectSell = true;
            if (AccountInfos.Count() != 0)
            {
                if (exchangeGroup != 0)
                {
                    AccountInfo = AccountInfos.FirstOrDefault(o => o.Exch_group_No == exchangeGroup);
                }
                if (AccountInfo == null)
                {
                    AccountInfo = AccountInfos.FirstOrDefault();
                }
            }
            if (stockCodeNo != 0)
            {
                SelectedContractCode = ContractCodeCenter.StockCodeInfos.FirstOrDefault(p => p.StockCodeNo == stockCodeNo);
            }
        }

        //下单按钮
        ICommand okCommand;

        public ICommand OKCommand
        {
            // Created lazily and reused for the life of the view model.
            get { return okCommand ?? (okCommand = new DelegateCommand(DoOK)); }
        }

        public void DoOK(object obj)
        {
            // An order goes out only when validation passes.
            if (!CheckData())
            {
                return;
            }
            DirectOrder(false, false);
        }

        //检查下单合法性
        bool CheckData()
        {
            // Hard failures raise an alert and return false at the first one found. A price
            // outside the daily limits only adds a warning. Limit checks are skipped for stock
            // types 21 through 49 and for limits that are 0.
            ErrorMsg = "";
            if (SelectedContractCode == null)
            {
                Alert("请输入证券代码！");
                return false;
            }
            if (Price < 0.000001)
            {
                Alert("请输入订单价格！");
                return false;
            }
            if (Volume <= 0.000001)
            {
                Alert("请输入数量参数！");
                return false;
            }

            // Without a live quote only the limit check is skipped; the quantity checks below
            // still apply.
            if (RealTimeData != null)
            {
                if ((SelectedContractCode.StockType < 21 || SelectedContractCode.StockType > 49))
                    if ((Price < RealTimeData.LowerLimitPrice && RealTimeData.LowerLimitPrice > 0) || (Price > RealTimeData.UpperLimitPrice && RealTimeData.UpperLimitPrice > 0))
                        ErrorMsg = ErrorMsg + "订单价格超过涨跌停限制" + ",";
            }

            // Example: with 800 available and 900 computed, the order is rejected and the alert
            // names the current available-quantity label.
            long tempQtyv = CalcOneQtyv();
            if (Math.Abs(tempQtyv) > EnableVolumeValue && Math.Abs(tempQtyv) > 0)
            {
                string alert = "订单数量超过" + EnableVolumeName;
                Alert(alert);
                return false;
            }

            // When AccountInfo is null, CalcOneQtyv returns 0, so this alert comes before the
            // missing-account check below.
            if (Math.Abs(tempQtyv) <= 0.000001)
            {
                string alert = "数量不足";
                if (IsSelectSell)
                {
                    alert = "订单卖出" + alert;
                }
                else if (IsSelectBuy)
                {
                    alert = "订单买入" + alert;
                }
                Alert(alert);
                return false;
            }


            if (AccountInfo == null)
            {
                Alert("账户不存在，请先添加！");
                return false;
            }

            // The warning gets a closing note but still returns true; the text is shown in the
            // confirmation dialog.
            if (!ErrorMsg.Equals(""))
            {
                ErrorMsg += "委托可能不会成功!";
            }
            return true;
        }

        //直接下单
        private void DirectOrder(bool isComm = false, bool isRisk = true)
        {
            // The quantity is recomputed from current state, and the price is rounded only after
            // this point.
            bool buy = IsSelectBuy;

            long QtyV = CalcOneQtyv();
            int batchNo = 0;
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            if (oper != null)
            {
                batchNo = oper.GetOrderBatchNo();
                // A batch number of 0 from the operator aborts the order with an alert.
                if (batchNo == 0)
                {
                    Alert("获取批号失败");
                    return;
                }
            }

            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_11DTO order = new ReqFunctdsecuL_4_11DTO(operatorInfo.CommonDTO);
            // The menu number is looked up from the function code the DTO already carries.
            order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);
            order.order_oper_way = "11";
            order.exch_group_no = AccountInfo.Exch_group_No;
            order.asset_acco_no = AccountInfo.AccountNo;
            order.exch_no = SelectedContractCode.Exchange_no;
            order.stock_code = SelectedContractCode.StockCode;
            order.order_batch_no = batchNo;
            if (buy)
            {
                order.order_dir = (int)OrderDir.eDir_Buy;
            }
            else
            {
                order.order_dir = (int)OrderDir.eDir_Sell;
            }
            order.order_qty = QtyV;
            // Rounds to the security's precision, for example 12.3456 to 12.35 at precision 2.
            // Writing back through the setter triggers a recompute.
            Price = Math.Round((double)Price, SelectedContractCode.Precision);
            order.order_price = Price != null ? (double)Price : 0;
            // IntTag carries the product number along with the request.
            order.IntTag = AccountInfo.Product_No;

            //确认对话框
            if (OrderConfirm(order,buy) == true)
            {
                string Reason;
                // Only an explicit confirmation (true) sends the order; a false or null result
                // drops it. A send that fails immediately logs its reason, and a sent request is
                // answered through the callback.
                if (!operatorInfo.TradeLogic.AsyncSend(order, out Reason, Instance_OnReceviedCallBack))
                    MessageLogCenter.Instance.AddErrorMessage(Reason, 0);
            }
        }

        /// <summary>
        /// Builds the confirmation text and shows it beside the ErrorMsg warnings. The text is
        /// logged only when the user confirms.
        /// </summary>
        bool? OrderConfirm(ReqFunctdsecuL_4_11DTO order, bool isBuy)
        {
            string orderType = string.Empty;
            if (isBuy)
            {
                orderType = "买入";
            }
            else
            {
                orderType = "卖出";
            }
            string content = AccountInfo.ToString() + "\n" +
                "证券代码：" + order.stock_code + "\n" +
                "买卖方向：" + orderType + "\n" +
                "订单价格：" + order.order_price + "\n" +
                "订单数量：" + order.order_qty;

            // The first value of the enum is chosen by casting 0.
            CreateMessageBoxEventArg.DefaultButtonFocus dbf = 0;

            System.Windows.Controls.StackPanel stackPanel = CreateStackPanel(ErrorMsg, content);

            bool? flag = ConfirmObject(stackPanel, "订单二次确认", dbf);
            if (flag == true)
            {
                LogHelper.Logger.Info(content);
            }
            return flag;
        }

        /// <summary>
        /// The handler unsubscribes itself first, so each request's response is handled once.
        /// Alerts are marshalled to the UI thread with Dispatcher.Invoke; the refresh and order
        /// query run on the callback's thread.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FunctdsecuL_4_11Model> result = TrdSecuTrd.GetFunctdsecuL_4_11Models(req, unpacker);
                Dispatcher.Invoke(() =>
                {
                    // Reads the order id from the first returned row.
                    AlertSucceed("下单成功！\n订单编号：" + result[0].order_id, 13);
                });

                // Refreshes account and position data after a successful order, then queries the
                // new order.
                UpdateData(TradeUpdateWayDataCenter.Instance.getUpdateWay());
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QuerySecuOrder(result.FirstOrDefault());
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    AlertError(req.ErrorInfo, 13);
                });
            }
        }

        #region 行情回报

        /// <summary>
        /// Quotes that arrive while no security is selected are ignored.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null || SelectedContractCode == null)
                return;
            UpdateQuotation(obj.stockData);
        }
        private void UpdateQuotation(StockLevelRealTimeData marketData)
        {
            // Price precision and tick step follow each quote's decimals.
            PriceDecimal = marketData.Decimal;
            PriceStepValue = ContractCodeCenter.GetStockStep(PriceDecimal);

            RealTimeData = new StockRealTime(SelectedContractCode.StockCodeNo, SelectedContractCode.StockName, marketData);

            LastPrice = RealTimeData.LastPrice;
            // Before the first trade the last price is zero, so the previous close is used
            // instead.
            if (LastPrice < 0.000001)
            {
                LastPrice = RealTimeData.PrevClose;
            }

            // Only the first quote after ReqLastQuotation sets Price.
            if (autoPrice)
            {
                Price = LastPrice;
                autoPrice = false;
            }
        }

        #endregion
    }
}
