/*
 * Drives a multi-account order window for Hong Kong connect stocks, built on TradeBaseViewModel.
 * Init subscribes to events, reads permissions and saved config, then builds the account grid
 * model, the strategy model and the two split-order models, hooks their events and picks a
 * starting market. Almost every user change (market, price, quantity type, allotment, direction,
 * account selection) ends in DoCalcQty. DoCalcQty refreshes the shared _calcParam through
 * GetCalcParam and GetAggregateData, then computes each account's quantity with TradeBaseModel, or
 * with DoCalcQtyInSqr for ordered allotment. DoOK runs the time, risk and validation gates before
 * DoOrder, which hands off to the strategy model or builds order lists for RiskModel.OrderConfirm.
 * UnInit undoes Init's subscriptions and handlers and saves config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.TradingInfo;
using System.Windows;
using WELVAVEX.Client.DataCenter.HelperExtension;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.Windows.Input;
using System.Data;
using Telerik.Windows.Controls.GridView;

namespace TradeBase
{
    public class MulitOrderHKViewModel : TradeBaseViewModel
    {
        #region 布尔变量

        /// <summary>
        /// The two stock lists are copied out of CodeDC once, when the object is built. The
        /// MarketID setter then swaps HKStockCodeInfos between them, so codes that CodeDC adds
        /// later do not appear here.
        /// </summary>
        private ObservableCollection<CodeInfo> _HKSHStockCodeInfos = new ObservableCollection<CodeInfo>(CodeDC.Ins.SHHKCode);
        private ObservableCollection<CodeInfo> _HKSZStockCodeInfos = new ObservableCollection<CodeInfo>(CodeDC.Ins.SZHKCode);
        /// <summary>
        /// Stays null until the MarketID setter first runs. Init triggers that run through the
        /// market check flags.
        /// </summary>
        private ObservableCollection<CodeInfo> _HKStockCodeInfos;
        public ObservableCollection<CodeInfo> HKStockCodeInfos
        {
            get { return _HKStockCodeInfos; }
            set
            {
                SetProperty(ref _HKStockCodeInfos, value, "HKStockCodeInfos");
            }
        }

        /// <summary>
        /// The index of each entry matches the saved "HKMarketMTInfo" value: 0 to 3. Init turns the
        /// saved index back into one of these names, and SaveConfig writes the index from the four
        /// market check flags in the same order.
        /// </summary>
        private ObservableCollection<string> _OrderMarkets = new ObservableCollection<string>() { "沪港通", "深港通","沪港通算法","深港通算法" };
        public ObservableCollection<string> OrderMarkets
        {
            get { return _OrderMarkets; }
            set
            {
                if (_OrderMarkets != value)
                {
                    SetProperty<ObservableCollection<string>>(ref _OrderMarkets, value, "OrderMarkets");
                }
            }
        }
        private string _OrderMarket;
        public string OrderMarket
        {
            get { return _OrderMarket; }
            set
            {
                if (_OrderMarket != value)
                {
                    SetProperty(ref _OrderMarket, value, "OrderMarket");
                }
            }
        }

        /// <summary>
        /// No equality guard: each assignment of true runs the MarketID setter again, which
        /// refetches rates and limits, and switches the strategy model to arithmetic trading.
        /// Assigning false changes nothing beyond the flag, and this class does not clear the other
        /// market flags.
        /// </summary>
        private bool _SZSFMarketIsChecked = false;
        public bool SZSFMarketIsChecked
        {
            get { return _SZSFMarketIsChecked; }
            set
            {
                SetProperty(ref _SZSFMarketIsChecked, value, "SZSFMarketIsChecked");
                if (value)
                {
                    MarketID = (int)EMarketNo.SZ_C2;
                    if (StrategyParamModel != null)
                        StrategyParamModel.IsArithmeticTrade = true;
                }
            }
        }

        private bool _SHSFMarketIsChecked = false;
        public bool SHSFMarketIsChecked
        {
            get { return _SHSFMarketIsChecked; }
            set
            {
                SetProperty(ref _SHSFMarketIsChecked, value, "SHSFMarketIsChecked");
                if (value)
                {
                    MarketID = (int)EMarketNo.SH_C2;
                    if (StrategyParamModel != null)
                        StrategyParamModel.IsArithmeticTrade = true;
                }
            }
        }

        /// <summary>
        /// Acts only when the value really changes. Setting true selects SH_C2 and puts the
        /// strategy model into normal trading, the counterpart of the algorithmic flags above.
        /// </summary>
        private bool _SHMarketIsChecked;
        public bool SHMarketIsChecked
        {
            get { return _SHMarketIsChecked; }
            set
            {
                if (_SHMarketIsChecked != value)
                {
                    SetProperty<bool>(ref _SHMarketIsChecked, value, "SHMarketIsChecked");
                    if (value)
                    {
                        MarketID = (int)EMarketNo.SH_C2;
                        if (StrategyParamModel != null)
                            StrategyParamModel.IsNomalTrade = true;
                    }
                }
            }
        }

        private bool _SZMarketIsChecked;
        public bool SZMarketIsChecked
        {
            get { return _SZMarketIsChecked; }
            set
            {
                if (_SZMarketIsChecked != value)
                {
                    SetProperty<bool>(ref _SZMarketIsChecked, value, "SZMarketIsChecked");
                    if (value)
                    {
                        MarketID = (int)EMarketNo.SZ_C2;
                        if (StrategyParamModel != null)
                            StrategyParamModel.IsNomalTrade = true;
                    }
                }
            }
        }

        /// <summary>
        /// Filled by GetAggregateData in buy or target mode. In sell mode AvailableSellQtyTotal is
        /// filled instead, so only the total for the current side is fresh.
        /// </summary>
        private double availableBuyQtyTotal;
        public double AvailableBuyQtyTotal
        {
            get { return availableBuyQtyTotal; }
            set
            {
                SetProperty(ref availableBuyQtyTotal, value, "AvailableBuyQtyTotal");
            }
        }

        private double availableSellQtyTotal;
        public double AvailableSellQtyTotal
        {
            get { return availableSellQtyTotal; }
            set
            {
                SetProperty(ref availableSellQtyTotal, value, "AvailableSellQtyTotal");
            }
        }

        /// <summary>
        /// Set in Init to the OR of the Shanghai and Shenzhen algorithmic permissions below, each
        /// read with IsExistMenuNo.
        /// </summary>
        private bool _IsCanDoArithmeticTrade = true;
        public bool IsCanDoArithmeticTrade
        {
            get
            {
                return _IsCanDoArithmeticTrade;
            }
            set
            {
                SetProperty<bool>(ref _IsCanDoArithmeticTrade, value, "IsCanDoArithmeticTrade");
            }
        }

        private bool _IsCanDoArithmeticTradeSH = true;
        public bool IsCanDoArithmeticTradeSH
        {
            get
            {
                return _IsCanDoArithmeticTradeSH;
            }
            set
            {
                SetProperty<bool>(ref _IsCanDoArithmeticTradeSH, value, "IsCanDoArithmeticTradeSH");
            }
        }

        private bool _IsCanDoArithmeticTradeSZ = true;
        public bool IsCanDoArithmeticTradeSZ
        {
            get
            {
                return _IsCanDoArithmeticTradeSZ;
            }
            set
            {
                SetProperty<bool>(ref _IsCanDoArithmeticTradeSZ, value, "IsCanDoArithmeticTradeSZ");
            }
        }

        /// <summary>
        /// Read from menu permissions in Init. If neither market allows the plain multi-account
        /// command, Init falls back to the algorithmic market flags.
        /// </summary>
        private bool _IsCanDoStockMultCommandHKSH = true;
        public bool IsCanDoStockMultCommandHKSH
        {
            get { return _IsCanDoStockMultCommandHKSH; }
            set
            {
                SetProperty(ref _IsCanDoStockMultCommandHKSH, value, "IsCanDoStockMultCommandHKSH");
            }
        }

        private bool _IsCanDoStockMultCommandHKSZ = true;
        public bool IsCanDoStockMultCommandHKSZ
        {
            get { return _IsCanDoStockMultCommandHKSZ; }
            set
            {
                SetProperty(ref _IsCanDoStockMultCommandHKSZ, value, "IsCanDoStockMultCommandHKSZ");
            }
        }

        /// <summary>
        /// Created in Init, so it is null before Init runs. The market flag setters check for that
        /// because Init sets those flags late.
        /// </summary>
        private StrategyParamModel _StrategyParamModel;
        public StrategyParamModel StrategyParamModel
        {
            get { return _StrategyParamModel; }
            set { SetProperty(ref _StrategyParamModel, value, "StrategyParamModel"); }
        }

        private SplitOrderParamModel _SplitOrderParamModel;
        public SplitOrderParamModel SplitOrderParamModel
        {
            get { return _SplitOrderParamModel; }
            set { SetProperty(ref _SplitOrderParamModel, value, "SplitOrderParamModel"); }
        }

        private SplitLevelsOrderParamViewModel _SplitLevelsOrderParamModel;
        public SplitLevelsOrderParamViewModel SplitLevelsOrderParamModel
        {
            get { return _SplitLevelsOrderParamModel; }
            set { SetProperty(ref _SplitLevelsOrderParamModel, value, "SplitLevelsOrderParamModel"); }
        }

        private MultiAccountViewModel _AccountViewModel;
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set
            {
                SetProperty(ref _AccountViewModel, value, "AccountViewModel");
            }
        }

        /// <summary>
        /// Returned by NeedPriceCondition. Both copy handlers set it to false so that copied prices
        /// are not overwritten. No code in this class sets it back to true.
        /// </summary>
        private bool IsAllowLoadPrice = true;

        /// <summary>
        /// Init replaces this instance. GetCalcParam puts a model on _calcParam only when that slot
        /// is empty, so _calcParam keeps the first model it received.
        /// </summary>
        private TradeBaseModel Model = new TradeBaseModel();

        private RiskModel RiskModel = new RiskModel(0);

        private PreOrderViewModel preOrderViewModel = new PreOrderViewModel();
        public PreOrderViewModel PreOrderViewModel
        {
            get { return preOrderViewModel; }
            set { SetProperty(ref preOrderViewModel, value, "PreOrderViewModel"); }
        }

        private ObservableCollection<OrderQtyTypeInfo> declareTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> DeclareTypeInfos
        {
            get { return declareTypeInfos; }
            set
            {
                SetProperty(ref declareTypeInfos, value, "DeclareTypeInfos");
            }
        }

        /// <summary>
        /// Each non-null selection is saved at once under "DeclareType", or "DeclareTypeStrategy"
        /// when _isStrategy is set. Normal and strategy modes therefore remember separate declare
        /// types. A null selection is not saved.
        /// </summary>
        private OrderQtyTypeInfo declareTypeInfo;
        public OrderQtyTypeInfo DeclareTypeInfo
        {
            get { return declareTypeInfo; }
            set
            {
                SetProperty(ref declareTypeInfo, value, "DeclareTypeInfo");
                if (value != null)
                {
                    ConfigCenter.Instance.SetConfigInt(_configType, "DeclareType" + (_isStrategy ? "Strategy" : ""), DeclareTypeInfo.Qty_type);
                    ConfigCenter.Instance.SaveConfig(_configType);
                }
            }
        }

        private Visibility _baseProdVisi;
        public Visibility BaseProdVisi
        {
            get { return _baseProdVisi; }
            set
            {
                SetProperty<Visibility>(ref _baseProdVisi, value, "BaseProdVisi");
            }
        }

        private ObservableCollection<OrderQtyTypeInfo> _baseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
        //基准产品
        public ObservableCollection<OrderQtyTypeInfo> BaseProdInfos
        {
            get
            {
                return _baseProdInfos;
            }
            set
            {
                SetProperty(ref _baseProdInfos, value, "BaseProdInfos");
            }
        }

        /// <summary>
        /// The picked product becomes _calcParam.BaseAcco through the first account whose PdNo
        /// matches. BaseAcco becomes null when nothing is picked or no account matches. The
        /// quantities are recalculated even when _calcParam is null.
        /// </summary>
        private OrderQtyTypeInfo _baseProdInfo;
        public OrderQtyTypeInfo BaseProdInfo
        {
            get
            {
                return _baseProdInfo;
            }
            set
            {
                SetProperty(ref _baseProdInfo, value, "BaseProdInfo");
                if (_calcParam != null)
                {
                    if (BaseProdInfo == null)
                    {
                        _calcParam.BaseAcco = null;
                    }
                    else
                    {
                        var temp = AccountViewModel.Accounts.FirstOrDefault(o => o.PdNo == BaseProdInfo.Qty_type);
                        if (temp != null)
                        {
                            _calcParam.BaseAcco = temp;
                        }
                        else
                        {
                            _calcParam.BaseAcco = null;
                        }
                    }
                }
                DoCalcQty();
            }
        }

        /// <summary>
        /// Read from HKRateDC for the current MarketID by Init, by the MarketID setter and by
        /// OnHKRatioChanged. GetAggregateData multiplies the price by BuyingRate when it turns
        /// available funds into a share count.
        /// </summary>
        private double _buying_rate = 0;
        public double BuyingRate
        {
            get { return _buying_rate; }
            set
            {
                SetProperty(ref _buying_rate, value, "BuyingRate");
            }
        }

        private double _selling_rate = 0;
        public double SellingRate
        {
            get { return _selling_rate; }
            set
            {
                SetProperty(ref _selling_rate, value, "SellingRate");
            }
        }

        private ObservableCollection<HKMinimumPriceModel> _The_minimum_price_List;
        public ObservableCollection<HKMinimumPriceModel> The_minimum_price_List
        {
            get { return _The_minimum_price_List; }
            set
            {
                SetProperty(ref _The_minimum_price_List, value, "The_minimum_price_List");
            }
        }

        HKLimitModel _HKLimitInfo;
        public HKLimitModel HKLimitInfo
        {
            get { return _HKLimitInfo; }
            set
            {
                SetProperty(ref _HKLimitInfo, value, "HKLimitInfo");
            }
        }

        private ObservableCollection<HKLimitModel> hKLimitInfos;
        public ObservableCollection<HKLimitModel> HKLimitInfos
        {
            get { return hKLimitInfos; }
            set
            {
                SetProperty(ref hKLimitInfos, value, "HKLimitInfos");
            }
        }



        /// <summary>
        /// The setter copies the control's value into Price. After Init replaces the control, later
        /// edits reach Price through OrderPrice_OnNumericUpDownValueChanged.
        /// </summary>
        private NumericUpDown _OrderPrice = new NumericUpDown();
        public NumericUpDown OrderPrice
        {
            get { return _OrderPrice; }
            set
            {
                SetProperty(ref _OrderPrice, value, "OrderPrice");
                if (value != null)
                {
                    Price = (double)value.Value.Value;
                }
                else
                {
                    Price = 0;
                }
            }
        }

        private SubscriptionToken CombSubscriToken;
        /// <summary>
        /// Every assignment refetches both rates for the new market, picks the limit row whose
        /// exch_no equals it, and swaps the code list. SH_C2 gives the Shanghai list and any other
        /// value gives the Shenzhen list. The current stock is then looked up again in the new
        /// list.
        /// </summary>
        int _MarketID = (int)EMarketNo.SH_C2;
        public int MarketID
        {
            get
            {
                return _MarketID;
            }
            set
            {

                SetProperty(ref _MarketID, value, "MarketID");
                if (value == (int)EMarketNo.SH_C2)
                {
                    this.BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
                    this.SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
                    if (HKLimitInfos != null)
                    {
                        this.HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == value);
                    }
                    HKStockCodeInfos = _HKSHStockCodeInfos;
                    
                }
                else
                {
                    this.BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
                    this.SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
                    if (HKLimitInfos != null)
                    {
                        this.HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == value);
                    }
                    HKStockCodeInfos = _HKSZStockCodeInfos;
                }
                // With no stock selected, stock stays empty and the selection is left alone.
                // Otherwise the stock is matched on both code and MarketID, so a code missing from
                // the new list sets SelectedContractCode to null.
                string stock = "";

                if (SelectedContractCode != null)
                {
                    stock = SelectedContractCode.StockCode;
                }

                if (stock != "")
                {
                    SelectedContractCode = HKStockCodeInfos.FirstOrDefault(o => o.StockCode == stock && o.ExchangeNo == MarketID);
                }
                
            }
        }

        #endregion

        /// <summary>
        /// Built lazily on first read of OKPreOrderCommand and reused after that.
        /// </summary>
        private ICommand okPreOrderCommand;

        private SubscriptionToken _subsriTokenRate;

        /// <summary>
        /// Offers declare types 9 and 10 and restores the saved one for the current mode,
        /// defaulting to 9. If the saved number matches neither, the first entry is taken. Each
        /// assignment also writes the value back through the DeclareTypeInfo setter.
        /// </summary>
        private void DeclareTypeInfosInit()
        {
            List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
            list.Add(new OrderQtyTypeInfo("增强限价盘", 9));
            list.Add(new OrderQtyTypeInfo("竞价限价盘", 10));
            DeclareTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
            int declareType = ConfigCenter.Instance.GetConfigInt(_configType, "DeclareType" + (_isStrategy ? "Strategy" : ""), 9);
            DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault(p => p.Qty_type == declareType);
            if (DeclareTypeInfo == null)
            {
                DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault();
            }
        }

        /// <summary>
        /// Handles the "指定顺序" allotment. SetSqrAccountsInfo orders the accounts into groups held in
        /// _calcParam.SqrAcco and returns the names of accounts without an order, which are
        /// reported on the UI thread. Every account's calculated fields are then reset, and each
        /// group is computed entry by entry.
        /// </summary>
        private void DoCalcQtyInSqr()
        {
            if (_calcParam == null) return;
            if (AccountViewModel == null) return;

            try
            {
                string[] tiplist = _calcParam.SetSqrAccountsInfo(AccountViewModel.Accounts, Dir);
                if (tiplist != null && tiplist.Length > 0)
                {
                    this.AccountViewModel.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(string.Join(",", tiplist) + "账户未完成分配顺序,请分配后再进行操作");
                    }));
                }

                if (AccountViewModel.Accounts == null || AccountViewModel.Accounts.Count <= 0)
                {
                    return;
                }

                foreach (var item in AccountViewModel.Accounts)
                {
                    item.CalcOrderQty = 0;
                    item.CalcRemarkInfo = string.Empty;
                    item.Direction = _calcParam.Dir == (int)Direction.TARGET ? (int)Direction.BUY : _calcParam.Dir;
                    item.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    item.OtherExchQty = 0;
                    item.m_IsNeedChangeQtyParameter = false;
                    item.QtyParameter = 0;
                    item.m_IsNeedChangeQtyParameter = true;
                    item.OrderPrice = _calcParam.Price;
                    double actualPrice = _calcParam.Price;
                    // This branch runs only for a command with no price entered. Target mode uses
                    // the last price. A buy raises it by the account's ratio and a sell lowers it.
                    // For example, last price 10 and ratio 0.02 give 10.2 to buy and 9.8 to sell.
                    if (_calcParam.IsCommand && _calcParam.Price <= 0)
                    {
                        actualPrice = _calcParam.Dir == Direction.TARGET ? _calcParam.LastPrice : _calcParam.Dir == Direction.BUY ? (1 + item.CommNoLimitPriceRatio) * _calcParam.LastPrice : (1 - item.CommNoLimitPriceRatio) * _calcParam.LastPrice;
                        // The limit clamp applies when there is no code, or when the stock type is
                        // outside 21 to 49 or equals 27. A buy at 10.2 with an upper limit of 10.1
                        // becomes 10.1. A zero limit means no clamp.
                        if (_calcParam.Stockcode == null || _calcParam.Stockcode.StockType < 21 || _calcParam.Stockcode.StockType > 49 || _calcParam.Stockcode.StockType == 27)
                        {
                            if (_calcParam.Dir == Direction.BUY && _calcParam.RealTimeData != null && _calcParam.RealTimeData.UpperLimitPrice != 0)
                            {
                                actualPrice = Math.Min(actualPrice, _calcParam.RealTimeData.UpperLimitPrice);
                            }
                            else if (_calcParam.Dir == Direction.SELL && _calcParam.RealTimeData != null && _calcParam.RealTimeData.LowerLimitPrice != 0)
                            {
                                actualPrice = Math.Max(actualPrice, _calcParam.RealTimeData.LowerLimitPrice);
                            }
                        }
                    }

                    item.CommActualLimitPrice = actualPrice;
                    item.AllAMT = _calcParam.AllAMT;
                    item.OrderAmt = 0;
                    item.OtherExchOrderAmt = 0;
                    item.ExchangeNo = (_calcParam.Stockcode == null) ? (int)EMarketNo.SH_C2 : _calcParam.Stockcode.ExchangeNo;
                    item.OrderOtyMinUnit = _calcParam.MinUnit;
                    item.StrQtyTypeInfo = _calcParam.QtyTypeInfo == null ? "" : _calcParam.QtyTypeInfo.Name_type;
                    item.CalcRemarkInfo = ""; 
                    // A selected account starts with a "quantity is 0" remark. It keeps that
                    // remark unless TradeCalculateQty writes a new one.
                    if (item.IsSelect)
                    {
                        item.CalcRemarkInfo = item.ProductName + "-" + item.ExchGroupName + "计算订单数量为0";
                    }
                }


                if (_calcParam.SqrAcco != null && _calcParam.SqrAcco.Count > 0)
                {

                    foreach (var item in _calcParam.SqrAcco)
                    {
                        var scrlist = item.Value;
                        if (scrlist != null && scrlist.Count() > 0)
                        {
                            int dir;
                            foreach (var account_item in scrlist)
                            {
                                // Entries are processed in list order. Each sum therefore uses the
                                // CalcOrderQty that the other entries hold at that moment: entries
                                // already computed in this pass count with their new values, and
                                // the rest still hold the values they had before.
                                var tempacolist = scrlist.Where(p => (p.AssetAccoNo != account_item.AssetAccoNo || p.ExchGroupNo != account_item.ExchGroupNo));

                                long? otherqty = 0;
                                if (tempacolist != null && tempacolist.Count() > 0)
                                {
                                    // One sign applies to the whole sum, taken from the first
                                    // other entry: +1 if it is a buy, otherwise -1. For example,
                                    // others holding 300 and 200 on a sell side give -500.
                                    dir = tempacolist.FirstOrDefault().dir == (int)Direction.BUY ? 1 : -1;
                                    otherqty = (tempacolist.Sum(o => o.CalcOrderQty)) * dir;
                                }

                                Model.TradeCalculateQty(account_item, _calcParam, otherqty.Value, scrlist);
                            }
                        }
                    }
                }
            }
            catch { }


        }

        /// <summary>
        /// The order matters. The base Init must load _localConfig before the account model is
        /// built from it. The strategy and split models must exist before the market flags touch
        /// them. The account list must be filled before the base products are built from it.
        /// </summary>
        public void Init(RadGridView gridview)
        {
            //订阅其他客户端广播来的消息
            Subscribe();
            gridView = gridview;
            IsCanDoArithmeticTradeSH = SystemFunctionCenter.Instance.IsExistMenuNo(11015021);
            IsCanDoArithmeticTradeSZ = SystemFunctionCenter.Instance.IsExistMenuNo(11015022);
            IsCanDoArithmeticTrade = IsCanDoArithmeticTradeSH | IsCanDoArithmeticTradeSZ;
            IsCanDoStockMultCommandHKSH = SystemFunctionCenter.Instance.IsExistMenuNo(11015011);
            IsCanDoStockMultCommandHKSZ = SystemFunctionCenter.Instance.IsExistMenuNo(11015012);
            SetGridName("MultiOrderHKInputViewAcc");

            _clientType = ClientType.Stock_Mult_HKWindow;

            _viewConfigType = ConfigType.Mult_HKOrder_ViewCenter;
            this._configType = _viewConfigType;
            Init(this._configType, true, false);

            // The Direction given here is only buy or sell, taken from IsSelectBuy. OnDirChanged
            // keeps the account model's Dir in step later.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam()
            {
                Config = this._localConfig,
                ClientType = this._clientType,
                Direction = this.IsSelectBuy ? (int)Direction.BUY : (int)Direction.SELL,
                AccountTypeList = new List<int>() { (int)Account_Type.Asset_All },
                AccountGroupTypeList = new List<int>() { (int)AccountGroup_Type.AccoGroup_All },
                GridName = GridName,
                GridView = this.gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = true,
                SubPd = true,
                IsHK = true,
                DefualtGroupName = this._localConfig == null ? "" : this._localConfig.AccountGroupName
            });

            Model = new TradeBaseModel();
            StrategyParamModel = new StrategyParamModel(_localConfig, true, 11015020, _clientType);

            StrategyParamModel.OnOrderTypeChanged += OnOrderTypeChanged;
            StrategyParamModel.OnPriceTypeChanged += OnStrategyPriceTypeChanged;
            StrategyParamModel.OnLockParamChanged += OnStrategyParamLockChanged;


            SplitOrderParamModel = new SplitOrderParamModel(_localConfig, ButtonStyle);
            SplitLevelsOrderParamModel = new SplitLevelsOrderParamViewModel();


            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;
            AccountViewModel.ControlFocusEvent += NotifyControlFocusHandler;
            AccountViewModel.SetGridName(this.GridName, gridview);
            IsPriceTypeVisiable = false;
            // The split-order panels follow the global show flags only in normal trading. In
            // strategy mode both stay hidden, the same rule that OnOrderTypeChanged and
            // OnSysParamChanged apply.
            if (StrategyParamModel.IsNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = ConfigCenter.Instance.IsShowSplitLevelsOrder;
            }
            else
            {
                SplitOrderParamModel.IsShowSplitParam = false;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = false;
            }
            DeclareTypeInfosInit();
            SetDefaultDir(_localConfig.Dir);


            // Adds one base-product entry per distinct PdNo, named after the first account in that
            // group. Assigning BaseProdInfo then ties _calcParam.BaseAcco to it and recalculates.
            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            foreach (var grp in AccountViewModel.Accounts.GroupBy(o => o.PdNo))
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(grp.First().ProductName, grp.First().PdNo));
            }

            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            // The default tick is the first row's step price, or 0.001 when the list is empty.
            // Nothing is set when the data center returns no list. OnPriceChanged picks a
            // band-specific step later.
            The_minimum_price_List = HKMinimumPriceDataCenter.Instance.InfoDatas;
            if (The_minimum_price_List != null)
            {
                var model = The_minimum_price_List.FirstOrDefault();
                if (model != null)
                {
                    OrderPrice.SmallChange = model.step_price;
                }
                else
                {
                    OrderPrice.SmallChange = 0.001;
                }
            }

            this.BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
            this.SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
            HKLimitInfos = HKLimitDataCenter.Instance.InfoDatas;
            // Picks the limit row for the current market. Later pushes from HKLimitDataCenter are
            // applied only through Instance_OnHKLimitInfoUpdate.
            this.HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == MarketID);
            HKLimitDataCenter.Instance.OnHKLimitInfoUpdate += new Action<HKLimitModel>(Instance_OnHKLimitInfoUpdate);
            OrderPrice = new NumericUpDown(double.MaxValue, 0, "港元", 0, 0, 3);
            OrderPrice.OnNumericUpDownValueChanged += new Action<double?>(OrderPrice_OnNumericUpDownValueChanged);

            // Saved index 1 gives "深港通", 2 gives "沪港通算法" and 3 gives "深港通算法". Index 0 and any
            // other value give "沪港通".
            int marketMtInfo = ConfigCenter.Instance.GetConfigInt(_configType, "HKMarketMTInfo", 0);
            switch (marketMtInfo)
            {
                case 1:
                    OrderMarket = "深港通";
                    break;
                case 2:
                    OrderMarket = "沪港通算法";
                    break;
                case 3:
                    OrderMarket = "深港通算法";
                    break;
                default:
                    OrderMarket = "沪港通";
                    break;
            }

            // Shanghai is checked when the saved MarketID is SH_C2, otherwise Shenzhen. For
            // example, a saved SZ_C2 with only the Shanghai command permission first checks
            // Shenzhen, and the next block then flips it to Shanghai.
            SHMarketIsChecked = _localConfig.MarketID == (int)EMarketNo.SH_C2 ? true : false;
            SZMarketIsChecked = !SHMarketIsChecked;
            if (IsCanDoStockMultCommandHKSZ || IsCanDoStockMultCommandHKSH)
            {
                if (!IsCanDoStockMultCommandHKSZ && SZMarketIsChecked)
                {
                    SHMarketIsChecked = true;
                    SZMarketIsChecked = !SHMarketIsChecked;
                }
                else if (!IsCanDoStockMultCommandHKSH && SHMarketIsChecked)
                {
                    SHMarketIsChecked = false;
                    SZMarketIsChecked = !SHMarketIsChecked;
                }
            }
            else
            {
                // With neither plain permission, Init starts on the Shanghai algorithmic market
                // and moves to Shenzhen when Shanghai algorithmic trading is not allowed.
                SHSFMarketIsChecked = true;
                SZSFMarketIsChecked = false;
                if (!IsCanDoArithmeticTradeSH && SHSFMarketIsChecked)
                {
                    SZSFMarketIsChecked = true;
                    SHSFMarketIsChecked = !SZSFMarketIsChecked;
                }
                else if (!IsCanDoArithmeticTradeSZ && SZSFMarketIsChecked)
                {
                    SZSFMarketIsChecked = false;
                    SHSFMarketIsChecked = !SZSFMarketIsChecked;
                }
            }

            PriceModeChange();

            InitPriceType();
        }

        /// <summary>
        /// Updates for another exchange are ignored here. Switching MarketID picks the stored row
        /// from HKLimitInfos instead.
        /// </summary>
        void Instance_OnHKLimitInfoUpdate(HKLimitModel obj)
        {
            if (obj.exch_no == this.MarketID)
            {
                this.HKLimitInfo = obj;
            }
        }

        /// <summary>
        /// A cleared control gives a price of 0 rather than leaving the previous price.
        /// </summary>
        void OrderPrice_OnNumericUpDownValueChanged(double? _value)
        {
            this.Price = _value.HasValue ? _value.Value : 0;
        }

        /// <summary>
        /// Ignores what changed and simply reads both rates again for the current MarketID.
        /// </summary>
        private void OnHKRatioChanged(DataChangedEventArgs<HKRateData> obj)
        {
            this.BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
            this.SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
        }

        /// <summary>
        /// Target-ratio mode and buy/sell mode offer different lists, in display order. Reserve
        /// amount appears only for buys, and reserve quantity and opening-holding reserve appear
        /// only for sells. The HK net-value entry appears only when _isHK is set. GetVaildList then
        /// filters the list before it is shown.
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            var list = new List<OrderQtyTypeInfo>();
            if (IsAimRatio)
            {
                list.Add(new OrderQtyTypeInfo("交易组昨日净值比例", (int)ORDERQTYTYPE.交易组昨日净值比例));
                list.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", (int)ORDERQTYTYPE.交易组昨日估值净值比例));
                list.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", (int)ORDERQTYTYPE.产品昨日估值净值比例));
                list.Add(new OrderQtyTypeInfo("产品净值比例", (int)ORDERQTYTYPE.产品净值比例));
                list.Add(new OrderQtyTypeInfo("目标市值", (int)ORDERQTYTYPE.目标市值));
                list.Add(new OrderQtyTypeInfo("交易组净值比例", (int)ORDERQTYTYPE.交易组净值比例));
                list.Add(new OrderQtyTypeInfo("绝对数量", (int)ORDERQTYTYPE.绝对数量));
                list.Add(new OrderQtyTypeInfo("绝对金额", (int)ORDERQTYTYPE.绝对金额));
                list.Add(new OrderQtyTypeInfo("期初资产比例", (int)ORDERQTYTYPE.期初资产比例));
                list.Add(new OrderQtyTypeInfo("产品期初资产比例", (int)ORDERQTYTYPE.产品期初资产比例));
                list.Add(new OrderQtyTypeInfo("交易组总资产比例", (int)ORDERQTYTYPE.交易组总资产比例));
                list.Add(new OrderQtyTypeInfo("产品总资产比例", (int)ORDERQTYTYPE.产品总资产比例));
                list.Add(new OrderQtyTypeInfo("产品持仓市值占比", (int)ORDERQTYTYPE.产品持仓市值占比));
                if (_isHK)
                {
                    list.Add(new OrderQtyTypeInfo("产品净值比例（港股通）", (int)ORDERQTYTYPE.产品净值港股通比例));
                }
                list.Add(new OrderQtyTypeInfo("产品调整资产比例", (int)ORDERQTYTYPE.产品调整资产比例));
            }

            else
            {
                list.Add(new OrderQtyTypeInfo("绝对数量", (int)ORDERQTYTYPE.绝对数量));
                list.Add(new OrderQtyTypeInfo("绝对金额", (int)ORDERQTYTYPE.绝对金额));
                list.Add(new OrderQtyTypeInfo("交易组昨日净值比例", (int)ORDERQTYTYPE.交易组昨日净值比例));
                list.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", (int)ORDERQTYTYPE.交易组昨日估值净值比例));
                list.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", (int)ORDERQTYTYPE.产品昨日估值净值比例));
                list.Add(new OrderQtyTypeInfo("持仓比例", (int)ORDERQTYTYPE.持仓比例));
                list.Add(new OrderQtyTypeInfo("可用比例", (int)ORDERQTYTYPE.可用比例));
                if (IsSelectBuy)
                {
                    list.Add(new OrderQtyTypeInfo("预留金额", (int)ORDERQTYTYPE.预留金额));
                }
                if (IsSelectSell)
                {
                    list.Add(new OrderQtyTypeInfo("预留数量", (int)ORDERQTYTYPE.预留数量));
                    list.Add(new OrderQtyTypeInfo("期初持仓预留比例", (int)ORDERQTYTYPE.期初持仓预留比例));
                }
                list.Add(new OrderQtyTypeInfo("期初数量比例", (int)ORDERQTYTYPE.期初数量百分比));
                list.Add(new OrderQtyTypeInfo("交易组净值比例", (int)ORDERQTYTYPE.交易组净值比例));
                list.Add(new OrderQtyTypeInfo("产品净值比例", (int)ORDERQTYTYPE.产品净值比例));
                list.Add(new OrderQtyTypeInfo("期初资产比例", (int)ORDERQTYTYPE.期初资产比例));
                list.Add(new OrderQtyTypeInfo("产品期初资产比例", (int)ORDERQTYTYPE.产品期初资产比例));
                list.Add(new OrderQtyTypeInfo("交易组总资产比例", (int)ORDERQTYTYPE.交易组总资产比例));
                list.Add(new OrderQtyTypeInfo("产品总资产比例", (int)ORDERQTYTYPE.产品总资产比例));
                list.Add(new OrderQtyTypeInfo("期初可用比例", (int)ORDERQTYTYPE.期初可用比例));
                list.Add(new OrderQtyTypeInfo("产品调整资产比例", (int)ORDERQTYTYPE.产品调整资产比例));
                list.Add(new OrderQtyTypeInfo("输入数量按产品净资产向基准产品对齐", (int)ORDERQTYTYPE.数量按资产向基准产品对齐));
                list.Add(new OrderQtyTypeInfo("输入金额按产品净资产向基准产品对齐", (int)ORDERQTYTYPE.金额按资产向基准产品对齐));
            }
            list = SystemFunctionCenter.Instance.GetVaildList(list, true);
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
        }

        /// <summary>
        /// Recomputes only in gear mode, that is with PriceMode false, and only with a quote, a
        /// code and a price type. Otherwise the current Price is returned unchanged.
        /// </summary>
        protected override double GetPriceByGearSelected()
        {
            if (RealTimeData != null && SelectedContractCode != null && !PriceMode && PriceType != null)
            {
                double floatRatio = FloatRatio == null ? 0 : (double)FloatRatio;
                // Reads the quote level named by PriceType.ParamTag and falls back to the last
                // price when that level is 0 or below.
                double price = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);
                foreach (AccountItem item in this.AccountViewModel.Accounts)
                {
                    item.StockPositionInfo.SetLastPrice(RealTimeData.LastPrice);
                }
                if (price <= 0)
                    price = RealTimeData.LastPrice;
                // FloatRatio is a percent. A buy raises the price and anything else, target
                // included, lowers it. For example, 10.00 with 1 gives 10.10 to buy and 9.90
                // otherwise, before SetPriceDecimal rounds it for the code.
                double newPrice = price * (1 + (IsSelectBuy ? 1 : -1) * floatRatio / 100);
                Price = SetPriceDecimal(SelectedContractCode, newPrice);
            }
            return (double)Price;
        }

        public void PriceModeChange()
        {
            // Gear pricing is off unless the saved "price_model" is false, because the default is
            // true.
            PriceMode = ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
        }

        public override void VerifyChangeConfig()
        {
            // Only the 产品调整资产比例 quantity type needs the check. It is queued on the dispatcher with
            // the product numbers of the selected accounts.
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type != (int)ORDERQTYTYPE.产品调整资产比例) return;
            if (AccountViewModel.Accounts == null) return;
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                ProductAssetChangeDC.Ins.VerifyChangeConfig(AccountViewModel.Accounts.Where(o => o.IsSelect).Select(o => o.PdNo)); //源头，账户选中时就检查，减少文件IO
            }));
        }

        /// <summary>
        /// Recalculates and rechecks after the bulk selection, the same steps as
        /// OnAccountsSelectedChanged.
        /// </summary>
        public void SetAllCheck(bool? isChecked)
        {
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
            VerifyChangeConfig();
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            // Saves both configs and removes the child-model handlers. Unlike UnInit, it calls
            // neither UnSubscribe nor base.UnInit.
            AccountViewModel.UnInit();
            SaveConfig(_configType);
            SaveViewConfig(_viewConfigType);
            StrategyParamModel.OnOrderTypeChanged -= OnOrderTypeChanged;
            StrategyParamModel.OnPriceTypeChanged -= OnStrategyPriceTypeChanged;
            StrategyParamModel.OnLockParamChanged -= OnStrategyParamLockChanged;
            AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
        }

        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            // Split-panel visibility follows the system parameters only in normal trading. The
            // strategy options are refreshed in both modes.
            if (StrategyParamModel.IsNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = sysparam.IsShowSplitOrderParam;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = sysparam.IsShowSplitLevelsOrderParam;
            }
            StrategyParamModel.SetOptionStrategy();
            StrategyParamModel.SetFairTradeType();
        }

        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            // Ignores broadcasts meant for other client types.
            if (args == null || args.ClientType != this._clientType) return;
            if (AccountViewModel == null) return;
            AccountViewModel.HoldLinkDisplay();
        }

        private void OnOrderTypeChanged(bool isNomalTrade)
        {
            // _isStrategy selects which saved declare-type key is read, so it has to change before
            // the lookup below.
            _isStrategy = !isNomalTrade;
            SetQtyTypeInfo();

            SetAllotType(AllotTypeInfo.Qty_type);


            // There is no fallback here: if the saved type is missing from DeclareTypeInfos,
            // DeclareTypeInfo becomes null. GetCalcParam then uses 9.
            int declareType = ConfigCenter.Instance.GetConfigInt(_configType, "DeclareType" + (_isStrategy ? "Strategy" : ""), 9);
            DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault(p => p.Qty_type == declareType);

            if (isNomalTrade)
            {
                SplitOrderParamModel.IsShowSplitParam = ConfigCenter.Instance.IsShowSplitOrder;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = ConfigCenter.Instance.IsShowSplitLevelsOrder;
            }
            else
            {
                SplitOrderParamModel.IsShowSplitParam = false;
                SplitLevelsOrderParamModel.IsShowSplitLevelsParam = false;
                // Strategy mode resets the base price type to its first entry and hides both split
                // panels.
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
            }



            DoCalcQty();
        }

        private void OnStrategyPriceTypeChanged(bool IsChanged)
        {
            DoCalcQty();
        }

        private void OnStrategyParamLockChanged(SetupTemplateModel strategyConfig, int menuNo)
        {
            // Takes the strategy template as the local config only for that one menu number.
            // Others are ignored.
            if (menuNo == 11002020)
            {
                _localConfig = strategyConfig;
            }
        }

        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            // A new group means a new account list, so the base products and the allotment list
            // are rebuilt from it.
            GroupID = accountGroup.GroupID;

            BaseProdInfos = new ObservableCollection<OrderQtyTypeInfo>();
            foreach (var grp in AccountViewModel.Accounts.GroupBy(o => o.PdNo))
            {
                BaseProdInfos.Add(new OrderQtyTypeInfo(grp.First().ProductName, grp.First().PdNo));
            }

            BaseProdInfo = BaseProdInfos.FirstOrDefault();

            // The current allotment is captured before AllotTypeInfosInit rebuilds the list, so
            // SetAllotType can restore it when it still exists.
            var qtytype = AllotTypeInfo.Qty_type;
            AllotTypeInfosInit();
            SetAllotType(qtytype);

            DoCalcQty();
        }

        /// <summary>
        /// An account's quantity was edited by hand, so only that account's parameter is worked
        /// back from it. The other accounts are not recalculated.
        /// </summary>
        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            GetCalcParam();
            Model.TradeCalculateParam(account, _calcParam);
        }

        /// <summary>
        /// The reverse of the handler above: the edited parameter gives the account's quantity,
        /// which is then pushed to the view.
        /// </summary>
        private void OnAccountParamChanged(AccountItem account)
        {
            GetCalcParam();
            Model.ParamCalculateQty(account, _calcParam);
            account.SetViewQty();
        }

        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            DoCalcQty();
            VerifyChangeConfig();
        }

        /// <summary>
        /// GetCalcParam ends in GetAggregateData, so the total here reflects the latest positions
        /// and capital.
        /// </summary>
        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();
            this.AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }



        public ICommand OKPreOrderCommand
        {
            get
            {
                // Created on first read and reused after that.
                if (okPreOrderCommand == null)
                    okPreOrderCommand = new DelegateCommand(DoPreOrderOK);

                return okPreOrderCommand;
            }
        }

        private void DoPreOrderOK(object obj)
        {
            GetCalcParam();
            double temp = _calcParam.Price;
            // Puts the current Price on _calcParam for the pre-order and puts the earlier price
            // back at the end.
            _calcParam.Price = Price.Value;
            if (!ConfigDataCenter.IsPreOrder)
            {
                this.Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }
            //单价为空检查
            if (Price < 0.000001 && NeedPrice())
            {
                this.Alert("请输入" + _calcParam.PriceText + "！");
                return;
            }
            //数量为空检查
            if (_calcParam.Volume == 0 && _calcParam.Dir != (int)Direction.TARGET)
            {
                this.Alert("请输入数量参数！");
                return;
            }

            CheckUnSqrAcco();
            if (ValidateControl())
            {
                if (obj != null)
                    (obj as RadWatermarkTextBox).Focus();
                return;
            }

            // Only accounts with a nonzero or null OrderQty are passed on.
            PreOrderViewModel.DoPreOrderOK(obj, _calcParam, AccountViewModel.Accounts.Where(p => p.OrderQty != 0 || p.OrderQty == null).ToList());
            DoAfterOrder();
            _calcParam.Price = temp;
        }

        #region 运算
        public override void DoOK()
        {
            // The order button stays disabled while this runs, and every exit enables it again.
            IsOrderEnable = false;

            if (CheckTimePriceType())
            {
                IsOrderEnable = true;
                return;
            }

            // When risk must run first, DoRiskCalc shows the dialog and, on OK, calls DoOK again
            // with FromRisk set, so this branch is skipped on that second pass.
            if (!FromRisk && _localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }

            CheckUnSqrAcco();

            // ValidateControl returns true when the order must stop.
            if (ValidateControl())
            {
                IsOrderEnable = true;
                return;
            }

            DoOrder();
            IsOrderEnable = true;
        }

        public override void DoOrder()
        {
            base.DoOrder();
            SendList = new List<OrderInfo>();
            long totalQty = 0;
            int orderCount = 0;
            _calcParam.AccoConcatInfo = GetAccoConcatInfo();
            // Arithmetic trading sends through StrategyParamModel.DoStrategy. A failure with a
            // message alerts and returns before DoAfterOrder. A failure without a message still
            // reaches DoAfterOrder.
            if (StrategyParamModel.IsArithmeticTrade)
            {
                string errorMsg = string.Empty;
                if (!StrategyParamModel.DoStrategy(FromRisk, AccountViewModel.Accounts, _calcParam, ref errorMsg, null, 0, 0) && !string.IsNullOrWhiteSpace(errorMsg))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.Alert(errorMsg);
                    });
                    return;
                }
            }
            else
            {
                // Plain split, level split and normal generation are tried in that order, and only
                // the first enabled one runs. totalQty and orderCount accumulate through ref and
                // go to OrderConfirm.
                if (SplitOrderParamModel.IsDoSplitOrder)
                {
                    List<OrderInfo> splitOrders = SplitOrderParamModel.GenerationMulitSplitOrder(ref totalQty, ref orderCount, CommomDC.Ins.GetBizBatchNo(BizNoType.OrderBatchNo), AccountViewModel.Accounts.ToList(), _calcParam);
                    SendList.AddRange(splitOrders);
                }
                else if (SplitLevelsOrderParamModel.IsDoSplitLevelsOrder)
                {
                    List<OrderInfo> splitLevelsOrders = SplitLevelsOrderParamModel.GenerationMulitSplitOrder(ref totalQty, ref orderCount, CommomDC.Ins.GetBizBatchNo(BizNoType.OrderBatchNo), AccountViewModel.Accounts.ToList(), _calcParam);
                    SendList.AddRange(splitLevelsOrders);
                }
                else
                {
                    List<OrderInfo> orders = Model.GenerationMutilOrder(ref totalQty, ref orderCount, CommomDC.Ins.GetBizBatchNo(BizNoType.OrderBatchNo), AccountViewModel.Accounts.ToList(), _calcParam, 0, 0);
                    SendList.AddRange(orders);
                }
                RiskModel.OrderConfirm(SendList, AccountViewModel.Accounts, _calcParam, totalQty, FromRisk, ConfigType.Mult_HKOrder_ViewCenter, false);
            }
            DoAfterOrder();
        }

        /// <summary>
        /// Builds the JSON copy info only for normal trading. Arithmetic orders get an empty
        /// string.
        /// </summary>
        private string GetAccoConcatInfo()
        {
            string concatInfo = "";
            if (!StrategyParamModel.IsArithmeticTrade)
            {
                bool isSHMarket = false;
                if (SHMarketIsChecked)
                {
                    isSHMarket = true;
                }
                // Target mode gives 目标买入, 目标卖出 or plain 目标. Otherwise the name is 买入 when buy is
                // selected, and 卖出 in all other cases.
                string dirName = IsAimRatio ? (IsAimRatioBuy ? "目标买入" : IsAimRatioSell ? "目标卖出" : "目标") : (IsSelectBuy ? "买入" : "卖出");
                concatInfo = JSONHelper.MultiHKOrderParamToJSONStringForCopyCommInfo(AccountViewModel.AccountGroupInfo.GroupID.ToString(), SelectedContractCode.StockCode, DeclareTypeInfo.Name_type, dirName, QtyTypeInfo.Name_type, (double)Volume.Value, AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type, (double)Price.Value, DeclareTypeInfo.Name_type, isSHMarket);
            }
            return concatInfo;
        }

        public override void DoRiskCalc()
        {
            // At least one selected account must have a positive calculated quantity before risk
            // is run.
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Count() <= 0)
            {
                this.Alert("试算数量为0！");
                return;
            }

            int batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.OrderBatchNo);
            List<RiskCalcModel> riskinfos = Model.GetMultiRiskInfos(AccountViewModel.Accounts, batchNo, _calcParam);

            // The order category is the smart one for arithmetic trading and the normal one
            // otherwise.
            RiskModel.ShowCommandInfoRsps(riskinfos, batchNo, StrategyParamModel.IsArithmeticTrade ? (int)ORDER_CATEGORY.OrderCategorySmart : (int)ORDER_CATEGORY.OrderCategoryNom, true, true);

            // FromRisk is set only for the nested DoOK, so the risk-first branch of DoOK is
            // skipped there, and it is cleared after DoOK returns.
            bool? dialogResult = this.ShowDialog<MultiRiskCalcView>(RiskModel);
            if (dialogResult == true)
            {
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }
        }

        public override void DoSetParam()
        {
            base.DoSetParam();
            StockMultOrderHKParamDlgViewModel paramViewModel = new StockMultOrderHKParamDlgViewModel();
            bool? result = ShowDialog<StockMultOrderHKParamDlgView>(paramViewModel);

            // Only an OK result reloads config and tells other windows through the two events. A
            // cancel leaves everything as it was.
            if (result == true)
            {
                LoadConfig(_configType);
                TargetTypeInit();
                PriceModeChange();
                ShortCutKeyInit();
                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs { ClientType = _clientType });
                EventAggregator.GetEvent<PubSubEvent<OnParamForHKOrderChangedEventArg>>().Publish(new OnParamForHKOrderChangedEventArg { isMultiHKOrder = true });
            }
        }

        public override void GetCalcParam()
        {
            base.GetCalcParam();
            _calcParam.ClientType = ClientType.Stock_Mult_HKWindow;
            _calcParam.ConfigType = _configType;
            // Each collaborator is filled in only when its slot on _calcParam is empty, so the
            // first object placed there stays.
            if (_calcParam.RiskModel == null)
            {
                _calcParam.RiskModel = RiskModel;
            }
            if (_calcParam.Model == null)
            {
                _calcParam.Model = Model;
            }
            if (_calcParam.StrategyParamModel == null)
            {
                _calcParam.StrategyParamModel = StrategyParamModel;
            }
            if (_calcParam.SplitOrderParamModel == null)
            {
                _calcParam.SplitOrderParamModel = SplitOrderParamModel;
            }
            if (_calcParam.SplitLevelsOrderParamModel == null)
            {
                _calcParam.SplitLevelsOrderParamModel = SplitLevelsOrderParamModel;
            }
            if (_calcParam.LocalConfig == null)
            {
                _calcParam.LocalConfig = _localConfig;
            }
            // In strategy mode with price type 1, the price comes from the quote: the last price
            // when above 0.001, otherwise the previous close.
            if (_calcParam.StrategyParamModel != null && !_calcParam.StrategyParamModel.IsNomalTrade && _calcParam.StrategyParamModel.PriceType != null && _calcParam.StrategyParamModel.PriceType.Qty_type == 1 && RealTimeData != null)
            {
                _calcParam.Price = RealTimeData.LastPrice > 0.001 ? RealTimeData.LastPrice : RealTimeData.PrevClose;
            }
            _calcParam.IsCommand = false;
            _calcParam.IsHK = true;
            _calcParam.IsArithmeticTrade = StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade;
            _calcParam.IsSplitOrder = SplitOrderParamModel != null && SplitOrderParamModel.IsDoSplitOrder;
            _calcParam.IsSplitLevelsOrder = SplitLevelsOrderParamModel != null && SplitLevelsOrderParamModel.IsDoSplitLevelsOrder;
            _calcParam.NeedPrice = NeedPrice();
            if (OrderPrice != null)
            {
                _calcParam.SmallChange = OrderPrice.SmallChange;
                _calcParam.NumberDecimalDigits = OrderPrice.NumberDecimalDigits;
            }
            // Missing declare types fall back to 9, with an empty name for the price-type info.
            _calcParam.DeclareType = DeclareTypeInfo != null ? DeclareTypeInfo.Qty_type : 9;
            _calcParam.PriceTypeInfo = DeclareTypeInfo == null ? new OrderPriceTypeInfo("", 9) : new OrderPriceTypeInfo(DeclareTypeInfo.Name_type, DeclareTypeInfo.Qty_type);
            if (SHSFMarketIsChecked)
            {
                _calcParam.IsSHSFMarket = true;
            }
            else
            {
                _calcParam.IsSHSFMarket = false;
            }

            // With no account model, an empty list is used, so GetAccountCalcParam still runs.
            IEnumerable<AccountItem> accountList = this.AccountViewModel == null ? new List<AccountItem>() : this.AccountViewModel.Accounts.Where(p => p.IsSelect);

            if (accountList != null)
            {
                GetAccountCalcParam(accountList.ToList());
            }


            if (this.AccountViewModel != null)
            {
                this.AccountViewModel.MaxUseMinAmtVisible = Visibility.Collapsed;
                this.AccountViewModel.MaxUseMinAmtClashStr = "";
            }
            // The minimum-amount warning state is cleared on every refresh. TradeCalculateQty can
            // set it again during DoCalcQty.
            _calcParam.MaxUseMinAmtClashStr = "";
            _calcParam.MaxUseMinAmtVisible = Visibility.Collapsed;
            _calcParam.MaxUseMinAmtWarn = _localConfig.MaxUseMinAmtWarn;
            _calcParam.OrderOperWay = "71";
            _calcParam.StrategyOperWay = "1071";
            _calcParam.PreOrderOperWay = "2071";
            _calcParam.PreStrategyOperWay = "3071";
            _calcParam.PriceText = PriceText;

            GetAggregateData();
        }

        /// <summary>
        /// Creates _calcParam if needed and copies the account model's totals into it. The buy-side
        /// total is capped by funds and the sell-side total is taken from sellable holdings.
        /// </summary>
        public void GetAggregateData()
        {
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }

            if (this.AccountViewModel == null)
            {
                return;
            }

            // The lot size is the code's MinUnit, or 100 when no code is selected or MinUnit is 0,
            // so the division by unit never divides by zero.
            int unit = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
            unit = unit == 0 ? 100 : unit;

            _calcParam.TotalAccountCount = this.AccountViewModel.GetTotalAccountCount();
            _calcParam.TotalWeightRatio = this.AccountViewModel.TotalWeightRatio;
            _calcParam.TotalNAV = this.AccountViewModel.TotalNAV;
            _calcParam.TotalProductNAV = this.AccountViewModel.TotalProductNAV;
            _calcParam.TotalAvailableAmt = this.AccountViewModel.TotalAvailableAmt;
            AvailableAmtTotal = _calcParam.TotalAvailableAmt;
            _calcParam.TotalBeginPosiQty = this.AccountViewModel.TotalBeginPosiQty;
            _calcParam.TotalPosiQty = this.AccountViewModel.TotalPosiQty;
            _calcParam.TotalBeginAmt = this.AccountViewModel.TotalBeginAmt;

            if (IsSelectBuy || IsAimRatio)
            {
                if (NeedPrice())
                {
                    if (Price <= 0)
                    {
                        _calcParam.TotalAvailableQty = 0;
                    }
                    else
                    {
                        // Funds are divided by price times the buying rate. The result is
                        // truncated and then cut down to a whole number of lots. For example,
                        // 100000 / (10 × 0.9) = 11111.1, which becomes 11111, then 11111 / 100 ×
                        // 100 = 11100. Integer division truncates toward zero, so the total never
                        // rounds up past the funds.
                        long temp = (long)(this.AccountViewModel.TotalAvailableAmt / (_calcParam.Price * BuyingRate)) / unit * unit;
                        _calcParam.TotalAvailableQty = temp;
                    }
                }
                else if (RealTimeData != null)
                {
                    // Without an entered price the upper limit price is used. For example, 50000 /
                    // (20 × 0.9) = 2777.7, which truncates to 2777 and then to 2700 at a lot of
                    // 100. With no upper limit the total is 0. With no quote the previous total is
                    // kept.
                    long temp = RealTimeData.UpperLimitPrice > 0 ? (long)(_calcParam.TotalAvailableAmt / (RealTimeData.UpperLimitPrice * BuyingRate)) / unit * unit : 0;
                    _calcParam.TotalAvailableQty = temp;
                }

                AvailableBuyQtyTotal = _calcParam.TotalAvailableQty;
            }
            else if (IsSelectSell)
            {
                // Sell mode takes sellable holdings directly, with no price involved.
                _calcParam.TotalAvailableQty = this.AccountViewModel.TotalAvailableSellQty;
                AvailableSellQtyTotal = _calcParam.TotalAvailableQty;
            }

        }

        protected override void LoadConfig(ConfigType configType)
        {
            base.LoadConfig(configType);
            // Read after the base load so that _localConfig exists. Init reads MarketID to choose
            // the starting market.
            _localConfig.MarketID = ConfigCenter.Instance.GetConfigInt(configType, "MarketID", 1);
        }

        protected override void LoadViewConfig(ConfigType viewConfigType)
        {
            base.LoadViewConfig(viewConfigType);
        }

        public override void F5Refresh()
        {
            // Capital and positions are queried before the base refresh runs.
            Model.QueryCapital();
            Model.QueryPosition();
            base.F5Refresh();
        }

        protected override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            var list = base.AccountsInitAllotTypes();
            if (QtyTypeInfo != null)
            {
                // "指定顺序" is offered only for these quantity types. Choosing it sends DoCalcQty
                // through DoCalcQtyInSqr.
                switch (QtyTypeInfo.Qty_type)
                {
                    case (int)ORDERQTYTYPE.绝对数量:
                    case (int)ORDERQTYTYPE.绝对金额:
                    case (int)ORDERQTYTYPE.产品昨日估值净值比例:
                    case (int)ORDERQTYTYPE.产品净值比例:
                    case (int)ORDERQTYTYPE.产品期初资产比例:
                    case (int)ORDERQTYTYPE.产品总资产比例:
                    case (int)ORDERQTYTYPE.产品净值港股通比例:
                    case (int)ORDERQTYTYPE.产品调整资产比例:
                        list.Add(new OrderQtyTypeInfo("指定顺序", (int)ORDERQTYTYPE.指定顺序));
                        break;
                }
            }
            return list;
        }

        public override void DoCalcQty()
        {
            // _notCalc skips exactly one call and clears itself. _copyNotCalc skips every call
            // until a copy handler clears it.
            if (_notCalc)
            {
                _notCalc = false;
                return;
            }

            if (_copyNotCalc) return;
            // The work is queued on the plugin's work dispatcher, and base.DoCalcQty is called
            // after the work is handed over.
            WELVAVEX.Client.DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, new Action(() =>
            {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                    return;
                AccountViewModel.ReSetAllCheckBox();
                GetCalcParam();

                UpdateTotalAvailable();
                // Ordered allotment needs the per-group pass. Every other allotment computes each
                // account on its own.
                if (_calcParam.AllotTypeInfo != null && _calcParam.AllotTypeInfo.Qty_type == (int)ORDERQTYTYPE.指定顺序)
                {
                    DoCalcQtyInSqr();
                }
                else
                {
                    foreach (AccountItem item in AccountViewModel.Accounts)
                    {
                        Model.TradeCalculateQty(item, _calcParam);
                    }
                }
                this.AccountViewModel.MaxUseMinAmtVisible = _calcParam.MaxUseMinAmtVisible;
                this.AccountViewModel.MaxUseMinAmtClashStr = _calcParam.MaxUseMinAmtClashStr;
                var _totalqty = AccountViewModel.SumOrderQty();

                //裁剪到最小单位
                if (_localConfig.RemainAutoDel)
                {
                    // With RemainAutoDel set, CalcEnable may trim quantities down to whole lots.
                    // When it returns true the totals are summed again.
                    if (Model.CalcEnable(_totalqty, AccountViewModel.Accounts.Where(p => p.IsSelect), _calcParam))
                    {
                        AccountViewModel.SumOrderQty();
                    }
                }

                AccountViewModel.SetViewQty();
                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);
                WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(gridView, this.PluginID, this.AccountViewModel);
            }));
            base.DoCalcQty();
        }

        private void UpdateTotalAvailable()
        {
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);

            // Tick lookup uses a begin-inclusive and end-exclusive price band and the same stock
            // type. It falls back to 0.001 when no row matches, as when no code is selected.
            var tempModel = The_minimum_price_List.FirstOrDefault(o =>
            o.begin_price <= value
            && value < o.end_price
            && SelectedContractCode != null
            && SelectedContractCode.StockType == o.stock_type);

            if (tempModel != null)
            {
                OrderPrice.SmallChange = tempModel.step_price;
            }
            else
            {
                OrderPrice.SmallChange = 0.001;
            }
        }

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            base.OnQtyTypeChanged(isChanged, qtytype);
            if (QtyTypeInfo != null)
            {
                // The base-product picker is shown only for the two "align to base product" types.
                // With no quantity type, the visibility stays as it was.
                if (QtyTypeInfo.Qty_type == (int)ORDERQTYTYPE.数量按资产向基准产品对齐 ||
                    QtyTypeInfo.Qty_type == (int)ORDERQTYTYPE.金额按资产向基准产品对齐)
                {
                    BaseProdVisi = Visibility.Visible;
                }
                else
                {
                    BaseProdVisi = Visibility.Collapsed;
                }
            }

            AccountViewModel.SetCodeInfo(SelectedContractCode == null ? 0 : SelectedContractCode.CodeNo, QtyTypeInfo.Qty_type);
            // Flags asset-change mode only for 产品调整资产比例. A null qtytype gives false.
            AccountViewModel.IsAssetChange = qtytype?.Qty_type == (int)ORDERQTYTYPE.产品调整资产比例;
        }

        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            // The account model and the strategy default time are updated only on a real change,
            // before the base handler runs.
            if (isChanged)
            {
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
                StrategyParamModel.SetStrategyDefaultTime(code);
            }

            base.OnStockCodeChanged(isChanged, code);
            //分天下单
            if (SplitOrderParamModel != null)
            {
                // Runs after the base handler, with the current _calcParam.
                SplitOrderParamModel.SetSplitLimitMaxQty(_calcParam);
            }

            // The level-split model receives the code only when it is non-null and really changed.
            if (SplitLevelsOrderParamModel != null && code != null && isChanged)
            {
                SplitLevelsOrderParamModel.SetStockCode(code);
            }
        }

        protected override void OnTargetTypeChanged()
        {
            base.OnTargetTypeChanged();
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);
            DoCalcQty();
        }

        protected override void OnDirChanged(int dir)
        {
            // The split model gets the new direction before the base handler runs. It gets its
            // button style after the base handler, with ButtonStyle as it stands then.
            if (this.SplitOrderParamModel != null)
            {
                SplitOrderParamModel.SetDir(dir);

            }
            base.OnDirChanged(dir);

            if (AccountViewModel != null)
            {
                AccountViewModel.Dir = dir;
            }
            if (this.SplitOrderParamModel != null)
            {
                SplitOrderParamModel.SetButtonStyle(ButtonStyle);
            }
            SetShowOrderInfos();
        }

        private void SetShowOrderInfos()
        {
            // Publishes 0 as the direction when neither buy nor sell is selected, as in target
            // mode.
            EventAggregator.GetEvent<PubSubEvent<OrderDirChangedEventArgs>>().Publish(new OrderDirChangedEventArgs { OrderDir = IsSelectBuy ? (int)Direction.BUY : (IsSelectSell ? (int)Direction.SELL : 0), ClientType = _clientType });
        }

        public override void OnVolumeChanged(bool isChanged, double value)
        {
            base.OnVolumeChanged(isChanged, value);
        }

        protected override bool NeedPriceCondition()
        {
            return IsAllowLoadPrice;
        }

        /// <summary>
        /// A quote is stored on _calcParam and re-prices through the gear rule. It is also passed
        /// to the split model, and its volumes are passed to the account grid.
        /// </summary>
        public override void OnReceivedQuotation(StockRealTime marketData, String StockCode, int ExchangeNo, bool AutoPrice)
        {
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            if (marketData != null)
            {
                if (_calcParam != null)
                {
                    _calcParam.RealTimeData = marketData;
                }
                Price = GetPriceByGearSelected();
                SplitOrderParamModel.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice, 0);
                AccountViewModel.SetStrikeQty(marketData.Volumes);
            }
        }

        /// <summary>
        /// The body is empty, so no price type list is built through this hook.
        /// </summary>
        protected override void PriceTypeInfosInit() { }

        /// <summary>
        /// Only the price mode is read again. The base handler is not called.
        /// </summary>
        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            PriceModeChange();
        }

        public override void OnSelectComboInfoChanged(bool isChanged, StockGroupUnitModel value)
        {
            base.OnSelectComboInfoChanged(isChanged, value);
            var selectCombinfoData = new SelectHKStockComboInfoEventArgs();
            selectCombinfoData.IsCommand = false;
            // A blank code " " stands for no combo, the same code CombPosiChanged gives its "无"
            // entry.
            selectCombinfoData.ComboCode = value == null ? " " : value.ComboCode;
            EventAggregator.GetEvent<PubSubEvent<SelectHKStockComboInfoEventArgs>>().Publish(selectCombinfoData);
        }
        public override void QuotSetPrice(double value)
        {
            base.QuotSetPrice(value);
            // Keeps the price control in step with a price taken from the quote.
            OrderPrice.Value = value;
        }

        protected override void SaveConfig(ConfigType configType)
        {
            // The first checked flag wins, in the order SH, SZ, SH algorithmic, SZ algorithmic.
            // With none checked the value is 0. Init reads the same numbers back.
            int marketMtInfo = 0;
            if (SHMarketIsChecked)
            {
                marketMtInfo = 0;
            }
            else if (SZMarketIsChecked)
            {
                marketMtInfo = 1;
            }
            else if (SHSFMarketIsChecked)
            {
                marketMtInfo = 2;
            }
            else if (SZSFMarketIsChecked)
            {
                marketMtInfo = 3;
            }
            ConfigCenter.Instance.SetConfigInt(configType, "InputPriceType", PriceType.ParamTag);
            ConfigCenter.Instance.SetConfigInt(configType, "HKMarketMTInfo", marketMtInfo);
            base.SaveConfig(configType);
        }

        protected override void SaveViewConfig(ConfigType viewConfigType)
        {
            base.SaveViewConfig(viewConfigType);
        }

        public override void SetQtyTypeInfo()
        {
            base.SetQtyTypeInfo();
        }

        protected override void SetVolume(double value)
        {
            base.SetVolume(value);
        }

        public override void UnInit()
        {
            // Unsubscribes before saving, then removes the same child handlers that Init added.
            base.UnInit();
            UnSubscribe();
            AccountViewModel.UnInit();
            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
            StrategyParamModel.OnOrderTypeChanged -= OnOrderTypeChanged;
            StrategyParamModel.OnPriceTypeChanged -= OnStrategyPriceTypeChanged;
            StrategyParamModel.OnLockParamChanged -= OnStrategyParamLockChanged;
            AccountViewModel.OnAccountGroupsInfoChanged -= OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged -= OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged -= OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged -= OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged -= OnPosiOrCapitalChanged;
        }

        public override bool ValidateControl()
        {
            // A missing account group or account list blocks the order, because true means stop.
            if (AccountViewModel.AccountGroupInfo == null) return true;
            if (AccountViewModel.Accounts == null) return true;
            return base.ValidateControl();
        }

        /// <summary>
        ///  时间和申报类型验证
        /// </summary>
        /// <returns></returns>
        private bool CheckTimePriceType()
        {
            // Returns true only when the user cancels. The check runs only in normal trading with
            // a declare type set. Type 9 expects the time to be strictly inside 9:30 to 16:00, and
            // type 10 expects it outside. For example, type 10 at 10:00 prompts, while either type
            // at exactly 9:30:00 does not.
            if (!StrategyParamModel.IsArithmeticTrade && DeclareTypeInfo != null)
            {
                bool isAlert = false;

                DateTime timeNow = DateTime.Now;
                DateTime startTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);//开盘时间9:30
                DateTime endStartTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 16, 00, 0);

                if (declareTypeInfo.Qty_type == 9)
                {
                    if (timeNow < startTime || timeNow > endStartTime)
                    {
                        isAlert = true;
                    }
                }
                else if (declareTypeInfo.Qty_type == 10)
                {
                    if (timeNow > startTime && timeNow < endStartTime)
                    {
                        isAlert = true;
                    }
                }

                if (isAlert)
                {
                    bool? res = false;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        res = this.Confirm("所选的申报类型与当前时间段不匹配，请检查机器时间或修改申报类型！", "确认", "继续下单", "取消");
                    }));
                    // Only an explicit false cancels. Any other result lets the order continue.
                    if (res == false)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 接受从股票持仓传递过来的参数
        /// </summary>
        /// <param name="args"></param>
        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            // Ignores broadcasts meant for other client types and does nothing without an account
            // group. When the code is not found, the earlier selection is kept and still used
            // below.
            if (args == null || args.ClientType != this._clientType)
            {
                return;
            }

            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }

            CodeData codeData = CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (codeData != null)
            {
                SelectedContractCode = codeData.CodeInfo;
                switch (codeData.CodeInfo.ExchangeNo)
                {
                    case 3://沪市
                        SHMarketIsChecked = true;
                        break;
                    case 4://深市
                        SZMarketIsChecked = true;
                        break;
                    default://未知市场给联动到深市
                        SZMarketIsChecked = true;
                        break;
                }
            }


            //如果是平仓则设置卖出方向
            if (SelectedContractCode != null)
            {
                // Selects exactly the accounts holding a speculative position in this code,
                // matched on asset account, exchange group and product.
                foreach (var item in AccountViewModel.Accounts)
                {
                    var stkposi = PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p => p.Account != null && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.InvestType == (int)EInvestType.SPECULATE);
                    if (stkposi != null)
                    {
                        item.SetIsSelect(true);
                    }
                    else
                    {
                        item.SetIsSelect(false);
                    }
                }
                // Unless the direction is locked: when sell is already selected, DoCalcQty is
                // called directly; otherwise direction changes to sell.
                if (!IsLockDir)
                {
                    if (IsSelectSell)
                    {
                        DoCalcQty();
                    }
                    else
                    {
                        IsSelectSell = true;
                    }
                }
            }
        }

        /// <summary>
        /// 复制股票持仓
        /// </summary>
        /// <param name="args"></param>
        public void CopyHKOrderSum(CopyStockSumHKOrderToDoHKOrderArgs args)
        {
            // _copyNotCalc holds off recalculation while the many setters below run, and a single
            // DoCalcQty follows once it is cleared. The copied order is always treated as normal
            // trading.
            if (args.ClientType == this._clientType)
            {
                StrategyParamModel.IsNomalTrade = true;
                _copyNotCalc = true;
                if (args.IsSHMarket)
                {
                    SHMarketIsChecked = true;
                }
                else
                {
                    SZMarketIsChecked = true;
                }
                SelectedContractCode = CodeDC.Ins.FastFindFirst(args.IsSHMarket ? (int)EMarketNo.SH_C2 : (int)EMarketNo.SZ_C2, args.StockCode).CodeInfo;

                DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault(o => o.Name_type == args.DeclareTypeInfo);

                IsAllowLoadPrice = false;

                // 1 is buy, 2 is sell, 3 is target buy, 4 is target sell and 5 is plain target.
                // Any other value leaves the direction as it was.
                switch (args.OrderDir)
                {
                    case 1:
                        IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectSell = IsAimRatio = false;
                        IsSelectBuy = true;
                        break;
                    case 2:
                        IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectBuy = IsAimRatio = false;
                        IsSelectSell = true;
                        break;
                    case 3:
                        IsAimRatioSell = false;
                        IsSelectSell = IsSelectBuy = false;
                        IsAimRatio = true;
                        IsAimRatioBuy = true;
                        break;
                    case 4:
                        IsAimRatioBuy = false;
                        IsSelectSell = IsSelectBuy = false;
                        IsAimRatio = true;
                        IsAimRatioSell = true;
                        break;
                    case 5:
                        IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectBuy = IsSelectSell = false;
                        IsAimRatio = true;
                        break;
                }

                // With "is_clear_order_price" the price is cleared. Otherwise it is the copied
                // price or, with "is_five_price_type", the configured quote level, falling back to
                // the copied price when there is no quote.
                if (!ConfigCenter.Instance.GetConfigBool(ConfigType.Mult_HKOrder_ViewCenter, "is_clear_order_price"))
                {
                    if (!ConfigCenter.Instance.GetConfigBool(ConfigType.Mult_HKOrder_ViewCenter, "is_five_price_type"))
                    {
                        Price = args.OrderPrice;
                    }
                    else
                    {
                        QuotationData quotationData = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.CodeNo, SelectedContractCode.ExchangeNo, args.StockCode);
                        if (quotationData != null)
                            Price = ContractCodeCenter.GetQutationPriceByPriceType(int.Parse(ConfigCenter.Instance.GetConfigStr(ConfigType.Mult_HKOrder_ViewCenter, "five_price_type")), quotationData.stockData, SelectedContractCode.ExchangeNo);
                        else
                            Price = args.OrderPrice;
                    }
                }
                else
                {
                    Price = 0;
                }

                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);

                if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() != 0)
                {
                    // An account is selected when any order of the copied batch matches it. Each
                    // miss sets it to false until a match breaks the loop. An empty batch leaves
                    // every selection as it was.
                    var tempOrderDataAll = OrderDC.Secu.FindAll(p => p.BatchNo == args.HKOrderBatchNo);
                    foreach (var stockItem in AccountViewModel.Accounts)
                    {
                        foreach (var data in tempOrderDataAll)
                        {
                            if (data.AssetAccoNo == stockItem.AssetAccoNo && data.ExchGroupNo == stockItem.ExchGroupNo && data.ProductNo == stockItem.PdNo)
                            {
                                stockItem.IsSelect = true;
                                break;
                            }
                            stockItem.IsSelect = false;
                        }
                    }
                }

                // An unknown group falls back to group 0 with every account selected, after an
                // alert.
                if (AccountViewModel.AccountGroupInfo == null)
                {
                    this.Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                    AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == 0);
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.IsSelect = true;
                    }
                }

                QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
                // This second assignment overrides the one made from args.DeclareTypeInfo above.
                DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault(o => o.Name_type == args.OrderPriceTypeInfo);
                if (!ConfigCenter.Instance.GetConfigBool(ConfigType.Mult_HKOrder_ViewCenter, "is_clear_num_parameter"))
                {
                    Volume = args.Voluem;
                }
                else
                {
                    Volume = 0;
                }

                _copyNotCalc = false;
                DoCalcQty();
            }
        }

        /// <summary>
        /// 复制股票策略
        /// </summary>
        /// <param name="args"></param>
        public void CopyHKStratrgySum(CopyStockSumHKStrategyToDoHKOrderArgs args)
        {
            // Copies a strategy. Here _copyNotCalc is cleared before the volume and strategy
            // fields are set, and no DoCalcQty call follows at the end.
            if (args.ClientType == this._clientType)
            {
                _copyNotCalc = true;
                // Only the exact string "true" picks the Shanghai algorithmic market. Anything
                // else picks Shenzhen.
                if (args.SHSFMarketIsChecked == "true")
                {
                    SHSFMarketIsChecked = true;
                }
                else
                {
                    SZSFMarketIsChecked = true;
                }
                SelectedContractCode = CodeDC.Ins.FastFindFirst(SHSFMarketIsChecked ? (int)EMarketNo.SH_C2 : (int)EMarketNo.SZ_C2, args.StockCode).CodeInfo;
                IsAllowLoadPrice = false;

                switch (args.OrderDir)
                {
                    case 1:
                        IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectSell = IsAimRatio = false;
                        IsSelectBuy = true;
                        break;
                    case 2:
                        IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectBuy = IsAimRatio = false;
                        IsSelectSell = true;
                        break;
                    case 3:
                        IsAimRatioSell = false;
                        IsSelectSell = IsSelectBuy = false;
                        IsAimRatio = true;
                        IsAimRatioBuy = true;
                        break;
                    case 4:
                        IsAimRatioBuy = false;
                        IsSelectSell = IsSelectBuy = false;
                        IsAimRatio = true;
                        IsAimRatioSell = true;
                        break;
                    case 5:
                        IsAimRatioBuy = IsAimRatioSell = false;
                        IsSelectBuy = IsSelectSell = false;
                        IsAimRatio = true;
                        break;
                }

                DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault(o => o.Name_type == args.DeclareTypeInfo);

                StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);
                QuotationData tempQuotationData = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.CodeNo, SelectedContractCode.ExchangeNo, args.StockCode);
                // Without five-price mode but with a quote, the price is set only when the
                // strategy price type is 1, and then from quote level 0. Without a quote the
                // copied price is used.
                if (!ConfigCenter.Instance.GetConfigBool(ConfigType.Mult_HKOrder_ViewCenter, "is_clear_order_price"))
                {
                    if (!ConfigCenter.Instance.GetConfigBool(ConfigType.Mult_HKOrder_ViewCenter, "is_five_price_type"))
                    {
                        if (tempQuotationData != null)
                        {
                            if (StrategyParamModel.PriceType.Qty_type == 1)
                            {
                                this.OrderPrice.Value = ContractCodeCenter.GetQutationPriceByPriceType(0, tempQuotationData.stockData, SelectedContractCode.ExchangeNo);
                            }
                        }
                        else
                        {
                            this.OrderPrice.Value = args.OrderPrice;
                        }
                    }
                    else if (tempQuotationData != null)
                    {
                        this.OrderPrice.Value = ContractCodeCenter.GetQutationPriceByPriceType(int.Parse(ConfigCenter.Instance.GetConfigStr(ConfigType.Mult_HKOrder_ViewCenter, "five_price_type")), tempQuotationData.stockData, SelectedContractCode.ExchangeNo);
                    }
                    else
                    {
                        this.OrderPrice.Value = args.OrderPrice;
                    }
                }
                else
                {
                    this.OrderPrice.Value = 0;
                }

                AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == args.GroupId);

                if (AccountViewModel.Accounts != null && AccountViewModel.Accounts.Count() != 0)
                {
                    var tempStrategyDataAll = StrategyDC.Ins.FindAll(p => p.BatchNo == args.HKStrategyBatchNo);
                    foreach (var stockItem in AccountViewModel.Accounts)
                    {
                        foreach (var data in tempStrategyDataAll)
                        {
                            if (data.AssetAccoNo == stockItem.AssetAccoNo && data.ExchGroupNo == stockItem.ExchGroupNo && data.ProductNo == stockItem.PdNo)
                            {
                                stockItem.IsSelect = true;
                                break;
                            }
                            stockItem.IsSelect = false;
                        }
                    }
                }

                if (AccountViewModel.AccountGroupInfo == null)
                {
                    this.Alert("未找到相应的账户组，请确认与订单相关的账户组是否存在！");
                    AccountViewModel.AccountGroupInfo = AccountViewModel.AccountGroupInfos.FirstOrDefault(o => o.GroupID == 0);
                    foreach (var item in AccountViewModel.Accounts)
                    {
                        item.IsSelect = true;
                    }
                }

                QtyTypeInfo = QtyTypeInfos.FirstOrDefault(o => o.Name_type == args.QtyType);
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(o => o.Name_type == args.AllotType);
                _copyNotCalc = false;
                if (!ConfigCenter.Instance.GetConfigBool(ConfigType.Mult_HKOrder_ViewCenter, "is_clear_num_parameter"))
                {
                    Volume = args.Voluem;
                }
                else
                {
                    Volume = 0;
                }
                StrategyParamModel.TimeTypeInfo = StrategyParamModel.TimeTypeInfos.FirstOrDefault(o => o.Name_type == args.TimeTypeInfo);
                StrategyParamModel.MinuteText = args.MinuteText;
                // The times are read as fixed HHmmss text. For example, "093000" becomes 09:30:00,
                // and shorter text would make Substring throw.
                StrategyParamModel.StartTimeSpan = new TimeSpan(int.Parse(args.StartTimeSpan.Substring(0, 2)), int.Parse(args.StartTimeSpan.Substring(2, 2)), int.Parse(args.StartTimeSpan.Substring(4, 2)));
                StrategyParamModel.EndTimeSpan = new TimeSpan(int.Parse(args.EndTimeSpan.Substring(0, 2)), int.Parse(args.EndTimeSpan.Substring(2, 2)), int.Parse(args.EndTimeSpan.Substring(4, 2)));
                // Each name sets its own strategy flag. An unknown name leaves every flag as it
                // was.
                switch (args.StrategyTypeInfo)
                {
                    case "TWAP":
                        StrategyParamModel.TWAP = true;
                        break;
                    case "VWAP":
                        StrategyParamModel.VWAP = true;
                        break;
                    case "PxInline":
                        StrategyParamModel.PxInline = true;
                        break;
                    case "Sniper":
                        StrategyParamModel.Sniper = true;
                        break;
                    case "Percent":
                        StrategyParamModel.Percent = true;
                        break;
                    case "DMA":
                        StrategyParamModel.DMA = true;
                        break;
                    case "vwap+":
                        StrategyParamModel.VWAPPlus = true;
                        break;
                }
                StrategyParamModel.TradingStyleInfo = StrategyParamModel.TradingStyleInfos.FirstOrDefault(p => p.Name_type == args.TradingStyleInfo);
                StrategyParamModel.ParticipationRate = args.ParticipationRate;
                // The price type is set again here, by the same name as before the price logic.
                StrategyParamModel.PriceType = StrategyParamModel.PriceTypes.FirstOrDefault(o => o.Name_type == args.OrdTypeInfo);
                StrategyParamModel.RelativeLimitPriceInfo = StrategyParamModel.RelativeLimitPriceInfos.FirstOrDefault(o => o.Name_type == args.RelativeLimitPriceInfo);
                StrategyParamModel.ChangeTypestringInfo = StrategyParamModel.ChangeTypestringInfos.FirstOrDefault(p => p.Name_type == args.ChangeTypestringInfo);
                // The volume is copied only when a change type matches the copied name.
                if (StrategyParamModel.ChangeTypestringInfo != null)
                    StrategyParamModel.ChangeTypestringInfo.Volume = args.ChangeTypestringInfoVolume;
            }
        }

        private void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
        {
            // Captures the current combo code before the UI-thread update, using " " when nothing
            // is selected.
            string combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            StockGroupUnitModel allmodel = new StockGroupUnitModel();
            allmodel.CombName = "无";
            allmodel.ComboCode = " ";
            allmodel.IsAll = true;
            this.Dispatcher.Invoke(() =>
            {
                // A "无" entry with a blank code is put first, once. The previous selection is
                // kept by code, or else the first entry is taken.
                if (!ComboInfos.Any(o => o.IsAll))
                    ComboInfos.Insert(0, allmodel);
                SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                if (SelectComboInfo == null)
                {
                    SelectComboInfo = ComboInfos.FirstOrDefault();
                }
            });
        }


        #endregion

        #region 事件

        /// <summary>
        /// Init calls this first. The two DataChangedHelper tokens are kept so that UnSubscribe can
        /// release those handlers.
        /// </summary>
        protected override void Subscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);

            EventAggregator.GetEvent<PubSubEvent<CopyStockSumHKOrderToDoHKOrderArgs>>().Subscribe(CopyHKOrderSum);
            EventAggregator.GetEvent<PubSubEvent<CopyStockSumHKStrategyToDoHKOrderArgs>>().Subscribe(CopyHKStratrgySum);
            CombSubscriToken = DataChangedHelper.Subscribe<CombInfoData>(FilterData.All, CombPosiChanged);

            //订阅系统参数修改事件
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

            _subsriTokenRate = DataChangedHelper.Subscribe<HKRateData>(FilterData.All, OnHKRatioChanged);
        }

        protected override void UnSubscribe()
        {
            // Releases all eight subscriptions made in Subscribe, the rate and combo handlers
            // through their saved tokens.
            EventAggregator.GetEvent<PubSubEvent<CopyStockSumHKOrderToDoHKOrderArgs>>().Unsubscribe(CopyHKOrderSum);
            EventAggregator.GetEvent<PubSubEvent<CopyStockSumHKStrategyToDoHKOrderArgs>>().Unsubscribe(CopyHKStratrgySum);
            DataChangedHelper.Unsubscribe<CombInfoData>(CombSubscriToken);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

            DataChangedHelper.Unsubscribe<HKRateData>(_subsriTokenRate);
        }

        #endregion
    }
}
