/*
 * Holds the settings behind the T0 trading parameter dialog: four order-price choices, each picked
 * from its own list, a merge-and-allot flag, a profit/loss reminder flag with two reminder
 * amounts, and buy and sell commission rates and minimum costs. The constructor fills the price
 * lists and selects the saved choices. It then loads and filters the user's source configuration,
 * and reads every other setting from ConfigCenter under one config type. The OK command runs
 * DoSave, which writes each setting back under the same keys, persists them, resets financing buy,
 * publishes this view model on the event aggregator and closes the window. A key must be spelled
 * the same in the read and the write, or the saved value is never read back.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// 交易参数设置视图模型
    /// </summary>
    public class T0AlgorithmSetParmViewModel : ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// 保持挂单价
        /// </summary>
        private bool keepPrice=false;
        /// <summary>
        /// 买券源配置
        /// </summary>
        List<ConfigForToSource> SourceConfigInfos = new List<ConfigForToSource>();

        #region 委托价格

        /// <summary>
        /// Starts as a blank entry that is in none of the lists. InitDefPriceSource replaces it
        /// only when it finds the saved code, so a stored code that no list holds (say "7") leaves
        /// this blank entry selected.
        /// </summary>
        private ParamNameValue buyPriceType = new ParamNameValue();
       /// <summary>
        /// 买委托价格
       /// </summary>
        private ObservableCollection<ParamNameValue> buyPriceTypes = new ObservableCollection<ParamNameValue>();

        /// <summary>
        /// Same blank-start rule as buyPriceType; it is filled from the sell_price_type key.
        /// </summary>
        private ParamNameValue sellPriceType = new ParamNameValue();
       /// <summary>
        /// 卖委托价格
       /// </summary>
        private ObservableCollection<ParamNameValue> sellPriceTypes = new ObservableCollection<ParamNameValue>();

        /// <summary>
        /// Backs BuyPingPriceType and is filled from the key of that same name, with the same
        /// blank-start rule.
        /// </summary>
        private ParamNameValue buyAllPriceType = new ParamNameValue();
        /// <summary>
        /// 买平委托价格
        /// </summary>
        private ObservableCollection<ParamNameValue> buyAllPriceTypes = new ObservableCollection<ParamNameValue>();

        /// <summary>
        /// Backs SellPingPriceType and is filled from the key of that same name, with the same
        /// blank-start rule.
        /// </summary>
        private ParamNameValue sellAllPriceType = new ParamNameValue();
        /// <summary>
        /// 卖平委托价格
        /// </summary>
        private ObservableCollection<ParamNameValue> sellAllPriceTypes = new ObservableCollection<ParamNameValue>();

        #endregion

        /// <summary>
        /// Backs MergeSourceAutoAllot; the constructor overwrites this start value with the one
        /// read under "msaa", passing false as the default.
        /// </summary>
        private bool _MergeSourceAutoAllot = false;

        private bool _showNotCleanHoldProfitTips;

        public T0AlgorithmSetParmViewModel()
        {
            // Must run first: it fills the four price lists and then selects the saved entries
            // from them.
            InitDefPriceSource();
            LoadTSourceConfigInfos();
           // The remaining reads pass a default value to ConfigCenter: true for the reminder flag,
           // false for msaa, 500 for both reminder amounts.
           this.ShowNotCleanHoldProfitTips = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(this.GetConfigType(), "open_posi_pro_and_loss_reminder", true);
           this.MergeSourceAutoAllot = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(this.GetConfigType(), "msaa", false);
           this.TipsYingNum = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(GetConfigType(), "tips_ying_num", 500);
           this.TipsKuiNum = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(GetConfigType(), "tips_kui_num", 500);

            // These go through the setters, not the fields, so their null-to-0 rule applies; 1 is
            // passed as the default for each commission rate and 5 for each minimum cost.
            BuyCommissionRate = DataCenter.ConfigCenter.Instance.GetConfigDouble(GetConfigType(), "buy_brokerage_rate", 1);
            BuySmallestExpense = DataCenter.ConfigCenter.Instance.GetConfigDouble(GetConfigType(), "min_buy_cost", 5);
            SellCommissionRate = DataCenter.ConfigCenter.Instance.GetConfigDouble(GetConfigType(), "sell_brokerage_rate", 1);
            SellSmallestExpense = DataCenter.ConfigCenter.Instance.GetConfigDouble(GetConfigType(), "min_sell_cost", 5);
        }
        /// <summary>
        /// Every read and write in this class uses this one config type, so all of its keys share
        /// the T0TBUY group.
        /// </summary>
        private DataCenter.ConfigType GetConfigType()
        {
            return DataCenter.ConfigType.T0TBUY;
        }

        /// <summary>
        /// 保持挂单价
        /// </summary>
        public bool KeepPrice
        {
            get { return keepPrice; }
            set
            {
                SetProperty(ref keepPrice, value);
            }
        }

        /// <summary>
        /// 买委托价格
        /// </summary>
        public ParamNameValue BuyPriceType
        {
            get { return buyPriceType; }
            set { SetProperty(ref buyPriceType, value); }
        }
 
        /// <summary>
        /// 买委托价格
        /// </summary>
        public ObservableCollection<ParamNameValue> BuyPriceTypes
        {
            get { return buyPriceTypes; }
            set { SetProperty(ref buyPriceTypes, value); }
        }

        /// <summary>
        /// 卖委托价格
        /// </summary>
        public ParamNameValue SellPriceType
        {
            get { return sellPriceType; }
            set { SetProperty(ref sellPriceType, value); }
        }

        /// <summary>
        /// 卖委托价格
        /// </summary>
        public ObservableCollection<ParamNameValue> SellPriceTypes
        {
            get { return sellPriceTypes; }
            set { SetProperty(ref sellPriceTypes, value); }
        }  
        /// <summary>
        /// 买平委托价格
        /// </summary>
        public ParamNameValue BuyPingPriceType
        {
            get { return buyAllPriceType; }
            set { SetProperty(ref buyAllPriceType, value); }
        }

        /// <summary>
        ///买平委托价格
        /// </summary>
        public ObservableCollection<ParamNameValue> BuyPingPriceTypes
        {
            get { return buyAllPriceTypes; }
            set { SetProperty(ref buyAllPriceTypes, value); }
        }

        /// <summary>
        /// 卖平委托价格
        /// </summary>
        public ParamNameValue SellPingPriceType
        {
            get { return sellAllPriceType; }
            set { SetProperty(ref sellAllPriceType, value); }
        }

        /// <summary>
        /// 卖平委托价格
        /// </summary>
        public ObservableCollection<ParamNameValue> SellPingPriceTypes
        {
            get { return sellAllPriceTypes; }
            set { SetProperty(ref sellAllPriceTypes, value); }
        }
        /// <summary>
        /// 自动合并券源自动分配扫券卖出单
        /// </summary>
        public bool MergeSourceAutoAllot
        {
            get { return _MergeSourceAutoAllot; }
            set { SetProperty(ref _MergeSourceAutoAllot, value); }
        }
        /// <summary>
        /// 是否显示未平持仓盈亏金额提醒
        /// </summary>
        public bool ShowNotCleanHoldProfitTips
        {
            get { return _showNotCleanHoldProfitTips; }
            set { SetProperty(ref _showNotCleanHoldProfitTips, value); }
        }

        private int? _TipsYingNum;
        /// <summary>
        /// 盈利提醒金额
        /// </summary>
        public int? TipsYingNum
        {
            get { return _TipsYingNum; }
            set 
            {
                // Null is stored as 0, so after any assignment the field holds a value; setting
                // null and then saving writes 0 under tips_ying_num.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref _TipsYingNum, value); 
            }
        }
        private int? _TipsKuiNum;
        /// <summary>
        /// 亏损提醒金额
        /// </summary>
        public int? TipsKuiNum
        {
            get { return _TipsKuiNum; }
            set 
            {
                // Same null-to-0 rule as TipsYingNum; the value is saved under tips_kui_num.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref _TipsKuiNum, value); 
            }
        }

        #region 交易费用
        private double? _buyCommissionRate;
        /// <summary>
        /// 买佣金比率
        /// </summary>
        public double? BuyCommissionRate
        {
            get { return _buyCommissionRate;}
            set 
            {
                // Null becomes 0, so DoSave's BuyCommissionRate.Value always finds a value to
                // write under buy_brokerage_rate.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref _buyCommissionRate ,value);
            }
        }

        private double? _buySmallestExpense;
        /// <summary>
        /// 买最小费用
        /// </summary>
        public double? BuySmallestExpense
        {
            get { return _buySmallestExpense; }
            set 
            {
                // Null becomes 0; the value is saved under min_buy_cost.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref _buySmallestExpense, value); 
            }
        }

        private double? _sellCommissionRate;
        /// <summary>
        /// 卖佣金比率
        /// </summary>
        public double? SellCommissionRate
        {
            get { return _sellCommissionRate; }
            set 
            {
                // Null becomes 0; the value is saved under sell_brokerage_rate.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref _sellCommissionRate, value); 
            }
        }

        private double? _sellSmallestExpense;
        /// <summary>
        /// 卖最小费用
        /// </summary>
        public double? SellSmallestExpense
        {
            get { return _sellSmallestExpense; }
            set 
            {
                // Null becomes 0; the value is saved under min_sell_cost.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref _sellSmallestExpense, value); 
            }
        }
        #endregion 交易费用
        /// <summary>
        /// 初始化价格下拉框控件
        /// </summary>
        private void InitDefPriceSource()
        {
            ParamNameValue tempInfo = null;

            // Each entry object is added to all four lists. The lists therefore hold the same
            // instances in the same order, with ParamValue strings "0" to "4", then "11" to "15",
            // then "21" to "25". The ParamValue string, not the label, is what gets saved and
            // matched.
            tempInfo = new ParamNameValue("最新价", "0");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);

            tempInfo = new ParamNameValue("均价", "1");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);

            tempInfo = new ParamNameValue("昨收盘", "2");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);

            tempInfo = new ParamNameValue("涨停价", "3");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);

            tempInfo = new ParamNameValue("跌停价", "4");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);


            tempInfo = new ParamNameValue("对手盘1", "11");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);
            tempInfo = new ParamNameValue("对手盘2", "12");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);
            tempInfo = new ParamNameValue("对手盘3", "13");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);
            tempInfo = new ParamNameValue("对手盘4", "14");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);
            tempInfo = new ParamNameValue("对手盘5", "15");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);

            tempInfo = new ParamNameValue("本方盘1", "21");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);
            tempInfo = new ParamNameValue("本方盘2", "22");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);
            tempInfo = new ParamNameValue("本方盘3", "23");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);
            tempInfo = new ParamNameValue("本方盘4", "24");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);
            tempInfo = new ParamNameValue("本方盘5", "25");
            this.BuyPriceTypes.Add(tempInfo);
            this.SellPriceTypes.Add(tempInfo);
            this.BuyPingPriceTypes.Add(tempInfo);
            this.SellPingPriceTypes.Add(tempInfo);


            // Each of the four price settings takes the same steps. Read its key and use "0" when
            // the key is missing or empty. Then select the first list entry whose ParamValue
            // equals that string; if none matches, the property keeps its blank start. For
            // example, an empty buy_price_type selects the entry whose value is "0".
            string strValue = "";
            strValue = ConfigCenter.Instance.GetConfigStr(GetConfigType(), "buy_price_type");
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = "0";
            }

            ParamNameValue tempBuyPriceType = BuyPriceTypes.FirstOrDefault(p => p.ParamValue == strValue);
            if (tempBuyPriceType != null)
            {
                this.BuyPriceType = tempBuyPriceType;
            }

            strValue = ConfigCenter.Instance.GetConfigStr(GetConfigType(), "sell_price_type");
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = "0";
            }

            ParamNameValue tempSellPriceType = SellPriceTypes.FirstOrDefault(p => p.ParamValue == strValue);
            if (tempSellPriceType != null)
            {
                this.SellPriceType = tempSellPriceType;
            }

            // The two closing-price keys are spelled like their properties, unlike the snake_case
            // keys above; DoSave writes the same names.
            strValue = ConfigCenter.Instance.GetConfigStr(GetConfigType(), "BuyPingPriceType");
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = "0";
            }

            ParamNameValue tempBuyPingPriceType = BuyPingPriceTypes.FirstOrDefault(p => p.ParamValue == strValue);
            if (tempBuyPingPriceType != null)
            {
                this.BuyPingPriceType = tempBuyPingPriceType;
            }

            strValue = ConfigCenter.Instance.GetConfigStr(GetConfigType(), "SellPingPriceType");
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = "0";
            }

            ParamNameValue tempSellPingPriceType = SellPingPriceTypes.FirstOrDefault(p => p.ParamValue == strValue);
            if (tempSellPingPriceType != null)
            {
                this.SellPingPriceType = tempSellPingPriceType;
            }
        }

        /// <summary>
        /// 获取当前数据列表对应的key和value值
        /// </summary>
        /// <param name="list"></param>
        /// <param name="paramtype"></param>
        /// <param name="defvolue"></param>
        /// <returns></returns>
        private ParamNameValue InitOneQuictPriceKeyVolue(ObservableCollection<ParamNameValue> list, string paramtype, string defvolue)
        {
            // The new instance is always replaced by a FirstOrDefault result, so the method
            // returns null when no entry in list matches. defvolue is used only when the saved
            // string is null or empty, not when the saved string fails to match; a saved "9"
            // returns null even if defvolue is "0".
            ParamNameValue one = new ParamNameValue();
            string strvalue = string.Empty;
            strvalue = ConfigCenter.Instance.GetConfigStr(GetConfigType(), paramtype);
            if (!string.IsNullOrEmpty(strvalue))
            {
                one = list.FirstOrDefault(p => p.ParamValue == strvalue);
            }
            else
            {
                one = list.FirstOrDefault(p => p.ParamValue == defvolue);
            }
            return one;
        }

        /// <summary>
        /// 加载用户配置信息
        /// </summary>
        private void LoadTSourceConfigInfos()
        {
         
            // If LoadUserXMLFiles returns null, the field is left null, because the check below
            // then skips the filter.
            this.SourceConfigInfos
                = WELVAVEX.Client.Commom.ConfigDataCenter.LoadUserXMLFiles<List<ConfigForToSource>>("T0SourceConfigInfos.xml");
            if (this.SourceConfigInfos != null && this.SourceConfigInfos.Count > 0)
            {
                // When the trading data center returns no T0 source list, the loaded entries are
                // kept unfiltered.
                if (WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetT0SourceInfos() != null)
                {
                    // Keeps only entries for which some T0 source info has the same product,
                    // exchange group, asset account and stock code and the operator number from
                    // OperatorManager. Entries with no such match are dropped, so the list can end
                    // up empty.
                    this.SourceConfigInfos =
                        this.SourceConfigInfos.Where(o =>
                             WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetT0SourceInfos().FirstOrDefault(p => p.pd_no==o.ProductNo&&
                             p.exch_group_no==o.ExchangeGroupNo&&
                             p.asset_acco_no==o.AccessetAccountNo&&p.stock_code_no==o.StockCodeNo&&
                             p.op_no==DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                             !=null).ToList();
                }
            }
        }
        #region okCommand
        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                // Created on first read and then reused, so every read of OKCommand returns the
                // same command instance.
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(this.DoSave);
                }
                return okCommand;
            }
        }
        private void DoSave()
        {
            // A null selection skips that write, so whatever is already stored under the key stays
            // as it was.
            if (this.BuyPriceType != null)
            {
                ConfigCenter.Instance.SetConfigStr(GetConfigType(), "buy_price_type", this.BuyPriceType.ParamValue);
            }
            if (this.SellPriceType != null)
            {
                ConfigCenter.Instance.SetConfigStr(GetConfigType(), "sell_price_type", this.SellPriceType.ParamValue);
            }
            if (this.BuyPingPriceType != null)
            {
                ConfigCenter.Instance.SetConfigStr(GetConfigType(), "BuyPingPriceType", this.BuyPingPriceType.ParamValue);

            }
            if (this.SellPingPriceType != null)
            {
                ConfigCenter.Instance.SetConfigStr(GetConfigType(), "SellPingPriceType", this.SellPingPriceType.ParamValue);
            }

            // MergeSourceAutoAllot is saved under "msaa" and loaded from the same key in the
            // constructor.
            ConfigCenter.Instance.SetConfigBool(GetConfigType(), "msaa", this.MergeSourceAutoAllot);
            ConfigCenter.Instance.SetConfigBool(GetConfigType(), "open_posi_pro_and_loss_reminder", this.ShowNotCleanHoldProfitTips);
            // The .Value reads find a value because the constructor assigns all six nullable
            // properties and every setter turns null into 0.
            ConfigCenter.Instance.SetConfigInt(GetConfigType(), "tips_ying_num", TipsYingNum.Value);
            ConfigCenter.Instance.SetConfigInt(GetConfigType(),"tips_kui_num", TipsKuiNum.Value);

            ConfigCenter.Instance.SetConfigDouble(GetConfigType(), "buy_brokerage_rate", BuyCommissionRate.Value);
            ConfigCenter.Instance.SetConfigDouble(GetConfigType(), "min_buy_cost", BuySmallestExpense.Value);
            ConfigCenter.Instance.SetConfigDouble(GetConfigType(), "sell_brokerage_rate", SellCommissionRate.Value);
            ConfigCenter.Instance.SetConfigDouble(GetConfigType(), "min_sell_cost", SellSmallestExpense.Value);
            // Runs after all of the Set calls, so the T0TBUY group is saved with every new value
            // in place.
            ConfigCenter.Instance.SaveConfig(GetConfigType());
         
            // Runs after SaveConfig, so the new settings are already stored when financing buy is
            // reset.
            DataCenter.T0QueryOporTsholdSetDataCenter.Instance.ReSetFinancingBuy();

            // Publishing the view model itself lets subscribers read the new values from its
            // properties. Because it comes after SaveConfig, a subscriber that reads ConfigCenter
            // instead also sees them.
            this.EventAggregator.GetEvent<PubSubEvent<T0AlgorithmSetParmViewModel>>().Publish(this);
            // Closes the window with true only after saving, resetting and notifying have all run.
            this.Close(true);
        }
        #endregion
    }
}
