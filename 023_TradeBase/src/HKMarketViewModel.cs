/*
 * Holds the selected Hong Kong connect market (ExchType.沪港通 or ExchType.深港通) for a trade view,
 * with that market's buying and selling rates and its limit record. Two check flags and MarketID
 * drive each other: checking a flag sets MarketID, and the MarketID setter refreshes rates, limit
 * info and MarketIDArray, then reports the change through the callbacks given to Register. Init
 * must run before UnInit: it stores the config, starts the rate subscription and limit listener,
 * and restores the saved market within the user's permissions. UnInit writes the market back and
 * detaches both sources.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TradeBase
{
    public class HKMarketViewModel: ViewModelBase
    {
        /// <summary>
        /// Starts at ExchType.沪港通 so MarketID already names a market before Init restores the saved
        /// one.
        /// </summary>
        private int _MarketID = (int)ExchType.沪港通;
        /// <summary>
        /// 市场
        /// </summary>
        public int MarketID
        {
            get { return _MarketID; }
            set
            {
                SetProperty<int>(ref _MarketID, value, nameof(MarketID));

                // Only ExchType.沪港通 takes this branch; any other value, not just ExchType.深港通,
                // goes to the else branch and checks the second flag.
                if (value== (int)ExchType.沪港通)
                {
                    // Setting each rate invokes actionRateChanged, so a market switch reports
                    // twice: first the new buying rate with the old selling rate, then both new
                    // rates.
                    BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
                    SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
                    // HKLimitInfos is still null if the market changes before InitHKLimitInfo
                    // runs; the lookup is skipped then and HKLimitInfo keeps its value.
                    if (HKLimitInfos != null)
                    {
                        HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == value);
                    }
                    MarketIDArray = new int[] { (int)ExchType.沪港通 };
                    // When this setter was reached from the SHMarketIsChecked setter, the flag is
                    // already true and its equality guard stops the call from looping back here.
                    SHMarketIsChecked = true;

                    actionMarketChanged?.Invoke(value);
                }
                else
                {
                    BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
                    SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
                    if (HKLimitInfos != null)
                    {
                        HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == value);
                    }
                    MarketIDArray = new int[] { (int)ExchType.深港通 };
                    SZMarketIsChecked = true;

                    actionMarketChanged?.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Always a single-element array, replaced as a whole by the MarketID setter.
        /// </summary>
        private int[] _MarketIDArray = new int[] { (int)ExchType.沪港通 };
        /// <summary>
        /// 市场
        /// </summary>
        public int[] MarketIDArray
        {
            get { return _MarketIDArray; }
            set
            {
                SetProperty<int[]>(ref _MarketIDArray, value, nameof(MarketIDArray));
            }
        }

        #region 是否选中
        /// <summary>
        /// The two check flags are not cleared by each other's setters; callers set both, giving
        /// the second the complement of the first.
        /// </summary>
        bool _SHMarketIsChecked;
        public bool SHMarketIsChecked
        {
            get { return _SHMarketIsChecked; }
            set
            {
                if (_SHMarketIsChecked != value)
                {
                    SetProperty<bool>(ref _SHMarketIsChecked, value, nameof(SHMarketIsChecked));
                    // Unchecking never changes MarketID; only a flag turning true selects a
                    // market.
                    if (value)
                        MarketID = (int)ExchType.沪港通;
                }
            }
        }
        bool _SZMarketIsChecked;
        public bool SZMarketIsChecked
        {
            get { return _SZMarketIsChecked; }
            set
            {
                if (_SZMarketIsChecked != value)
                {
                    SetProperty<bool>(ref _SZMarketIsChecked, value, nameof(SZMarketIsChecked));
                    if (value)
                        MarketID = (int)ExchType.深港通;
                }
            }
        }
        #endregion

        #region 是否能下某种市场
        bool _IsCanDoStockMultCommandHKSH = true;
        public bool IsCanDoStockMultCommandHKSH
        {
            get { return _IsCanDoStockMultCommandHKSH; }
            set
            {
                SetProperty<bool>(ref _IsCanDoStockMultCommandHKSH, value, nameof(IsCanDoStockMultCommandHKSH));
            }
        }

        bool _IsCanDoStockMultCommandHKSZ = true;
        public bool IsCanDoStockMultCommandHKSZ
        {
            get { return _IsCanDoStockMultCommandHKSZ; }
            set
            {
                SetProperty<bool>(ref _IsCanDoStockMultCommandHKSZ, value, nameof(IsCanDoStockMultCommandHKSZ));
            }
        }
        #endregion


        #region 是否能切换市场
        /// <summary>
        /// Set to true by the constructor, then overwritten by Init from the stored configuration.
        /// </summary>
        bool _IsLockMarket;
        /// <summary>
        /// 是否能切换市场
        /// </summary>
        public bool IsLockMarket
        {
            get { return _IsLockMarket; }
            set
            {
                if (_IsLockMarket != value)
                {
                    SetProperty<bool>(ref _IsLockMarket, value, nameof(IsLockMarket));
                }
            }
        }
        
        /// <summary>
        /// 下单市场
        /// </summary>
        ObservableCollection<string> _OrderMarkets;
        /// <summary>
        /// 下单市场
        /// </summary>
        public ObservableCollection<string> OrderMarkets
        {
            get { return _OrderMarkets; }
            set
            {
                if (_OrderMarkets != value)
                {
                    SetProperty<ObservableCollection<string>>(ref _OrderMarkets, value, nameof(OrderMarkets));
                }
            }
        }
        /// <summary>
        /// Set only in Init from the saved market id; the MarketID setter does not update it.
        /// </summary>
        string _OrderMarket;
        public string OrderMarket
        {
            get { return _OrderMarket; }
            set
            {
                if (_OrderMarket != value)
                {
                    SetProperty<string>(ref _OrderMarket, value, nameof(OrderMarket));
                }
            }
        }
        #endregion

        #region 汇率
        double _buying_rate;
        /// <summary>
        /// 买入汇率
        /// </summary>
        public double BuyingRate
        {
            get { return _buying_rate; }
            set {
                SetProperty<double>(ref _buying_rate, value, nameof(BuyingRate));
                // Passes both stored fields, so the callback sees the selling rate as it is before
                // SellingRate is set.
                actionRateChanged?.Invoke(_buying_rate, _selling_rate);
            }
        }
        double _selling_rate;
        /// <summary>
        /// 卖出汇率
        /// </summary>
        public double SellingRate
        {
            get { return _selling_rate; }
            set
            {
                SetProperty<double>(ref _selling_rate, value, nameof(SellingRate));
                actionRateChanged?.Invoke(_buying_rate, _selling_rate);
            }
        }
        #endregion

        #region 总额度
        ObservableCollection<HKLimitModel> hKLimitInfos;
        public ObservableCollection<HKLimitModel> HKLimitInfos
        {
            get { return hKLimitInfos; }
            set { SetProperty(ref hKLimitInfos, value, nameof(HKLimitInfos)); }
        }

        HKLimitModel _HKLimitInfo;
        public HKLimitModel HKLimitInfo
        {
            get { return _HKLimitInfo; }
            set {
                SetProperty<HKLimitModel>(ref _HKLimitInfo, value, nameof(HKLimitInfo));
            }
        }
        #endregion

        #region 数据订阅
        /// <summary>
        /// Kept so UnInit can end the rate subscription started in Subscribe.
        /// </summary>
        SubscriptionToken _subsriTokenRate;

        protected void Subscribe()
        {
            LogHelper.Logger.Debug($"{this.GetType().FullName}订阅:{typeof(HKRateData).Name}");

            _subsriTokenRate = DataChangedHelper.Subscribe<HKRateData>(FilterData.HKRatio, OnHKRatioChanged);
        }
        #endregion
        WELVAVEX.Client.DataCenter.SetupTemplateModel _localConfig;

        public HKMarketViewModel() 
        {
            IsLockMarket = true;
            OrderMarkets = new ObservableCollection<string> { "沪港通", "深港通" };
        }

        public HKMarketViewModel Init(WELVAVEX.Client.DataCenter.SetupTemplateModel localConfig)
        {
            _localConfig = localConfig;

            // Each permission flag depends on whether the function center has the given menu
            // number; Init uses them below to move a restored selection off a market the user
            // cannot trade.
            IsCanDoStockMultCommandHKSH = SystemFunctionCenter.Instance.IsExistMenuNo(10011010);
            IsCanDoStockMultCommandHKSZ = SystemFunctionCenter.Instance.IsExistMenuNo(10011020);
            // Subscribing and loading limit info come before the flags are set, so the MarketID
            // setter triggered below finds HKLimitInfos filled.
            Subscribe();
            InitHKLimitInfo();

            // The saved id defaults to 1 when absent; 0 or ExchType.沪港通 restores the first market,
            // anything else the second.
            int savedMarketId = ConfigCenter.Instance.GetConfigInt(localConfig.configtype, "MarketID", 1);
            OrderMarket = ((savedMarketId == (int)ExchType.沪港通 || savedMarketId == 0) ? "沪港通" : "深港通");
            // Setting this flag to true calls the MarketID setter; setting it to false does
            // nothing while it is still false, and the next line's true for the second flag then
            // selects ExchType.深港通.
            SHMarketIsChecked = (((savedMarketId == (int)ExchType.沪港通 || savedMarketId == 0) ? 1 : 0) != 0);
            SZMarketIsChecked = !SHMarketIsChecked;

            IsLockMarket = _localConfig.IsLockMarket;

            // With both markets barred, only a restored second market is moved; a restored first
            // market stays selected.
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

            return this;
        }

        public override void UnInit()
        {
            // Stores the enum value of the checked market, so a later Init restores it through the
            // saved-id test.
            ConfigCenter.Instance.SetConfigInt(_localConfig.configtype, "MarketID", SHMarketIsChecked ? (int)ExchType.沪港通 : (int)ExchType.深港通);
            ConfigCenter.Instance.SaveConfig(_localConfig.configtype);

            base.UnInit();

            // Unsubscribing and removing the handler stop the rate and limit sources from updating
            // this instance after teardown.
            DataChangedHelper.Unsubscribe<HKRateData>(_subsriTokenRate);
            HKLimitDataCenter.Instance.OnHKLimitInfoUpdate -= Instance_OnHKLimitInfoUpdate;
        }

        private void InitHKLimitInfo()
        {
            // Shares the data center's collection itself, so HKLimitInfos and the MarketID
            // setter's lookups see later changes to it.
            HKLimitInfos = HKLimitDataCenter.Instance.InfoDatas;
            HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == MarketID);
            HKLimitDataCenter.Instance.OnHKLimitInfoUpdate += Instance_OnHKLimitInfoUpdate;
        }

        private void Instance_OnHKLimitInfoUpdate(HKLimitModel obj)
        {
            // Updates for the market not currently selected are ignored here; a later market
            // switch reads that market from HKLimitInfos.
            if (obj.exch_no == MarketID)
            {
                HKLimitInfo = obj;
            }
        }

        private void OnHKRatioChanged(DataChangedEventArgs<HKRateData> obj)
        {
            // The event payload is not used; both rates are read again for the current MarketID.
            BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
            SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
        }

        Action<int> actionMarketChanged;
        Action<double, double> actionRateChanged;
        /// <summary>
        /// Replaces any earlier callbacks, so one listener of each kind is kept; market and rate
        /// changes made before this call are not reported.
        /// </summary>
        public void Register(Action<int> actionMarketChanged, Action<double, double> actionRateChanged)
        {
            this.actionMarketChanged = actionMarketChanged;
            this.actionRateChanged = actionRateChanged;
        }

        /// <summary>
        /// 通过市场Id设置市场
        /// </summary>
        /// <param name="MarketId"></param>
        public void SetMarketByMarketId(int MarketId)
        {
            // The second flag is set first: switching to ExchType.深港通 checks it and sets MarketID,
            // then unchecking the first flag changes nothing; switching back, unchecking the
            // second does nothing and checking the first sets MarketID. Any id other than
            // ExchType.深港通 selects the first market.
            SZMarketIsChecked = MarketId == (int)ExchType.深港通;
            SHMarketIsChecked = !SZMarketIsChecked;
        }
    }
}
