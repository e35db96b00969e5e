/*
 * Backs a basket-ordering window in which a futures contract is paired with a basket of spot
 * stocks, and prices each stock order from live quotes. ChooseSpotBasket loads the rows,
 * pre-selects them according to the halt and price-limit exclusion switches, and subscribes quotes
 * for the futures code plus every stock, passing this object as the callback. OnQuotationRecevied
 * then keeps each row's last price, status and auto order price current and recomputes the
 * position difference after every quote. ChangeSpotPriceType reprices all rows at once when the
 * price rule changes. The exclusion switches, price rule and deviation are loaded from the server
 * in the constructor and written back by SaveSetConfig on UnInit or on StopWorkEventArg.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.Commom.Extensions;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Interface;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 一键下单模块的ViewModel
    /// </summary>
    public class SpotBasketCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 属性

        //停牌属性
        private double _StopNum = 0d;

        /// <summary>
        /// Count of rows whose IsStop is set; OnQuotationRecevied recounts it whenever a quote
        /// matches a spot row.
        /// </summary>
        public double StopNum
        {
            get { return _StopNum; }
            set
            {
                SetProperty(ref _StopNum, value);
            }
        }

        //涨停属性
        private double _UpNum = 0d;

        public double UpNum
        {
            get { return _UpNum; }
            set
            {
                SetProperty(ref _UpNum, value);
            }
        }

        //跌停属性
        private double _DownNum = 0d;
        public double DownNum
        {
            get { return _DownNum; }
            set { SetProperty(ref _DownNum, value); }
        }

        //剔除停牌
        private bool _IsEliminateHaltCheck = false;
        public bool IsEliminateHaltCheck
        {
            get { return _IsEliminateHaltCheck; }
            set
            {
                SetProperty(ref _IsEliminateHaltCheck, value);
            }
        }

        //剔除涨停
        private bool _IsEliminateUpCheck = false;
        public bool IsEliminateUpCheck
        {
            get { return _IsEliminateUpCheck; }
            set
            {
                SetProperty(ref _IsEliminateUpCheck, value);
            }
        }

        //剔除跌停
        private bool _IsEliminateDownCheck = false;
        public bool IsEliminateDownCheck
        {
            get { return _IsEliminateDownCheck; }
            set
            {
                SetProperty(ref _IsEliminateDownCheck, value);
            }
        }


        /// <summary>
        /// Gate for the IsAllSelected setter: it is true when the user changes the header box, and
        /// false while Item_SelectedChangeEvent writes the header state back from the rows, so that
        /// write-back does not in turn reselect every row.
        /// </summary>
        private bool isClick = true;

        private bool? _IsAllSelected = true;

        /// <summary>
        /// Three-state header checkbox: true means every row is selected, false means none, and
        /// null means some.
        /// </summary>
        public bool? IsAllSelected
        {
            get { return _IsAllSelected; }
            set
            {
                SetProperty(ref _IsAllSelected, value);
                // Only a user-driven change fans out to the rows; a null value changes no row.
                // Each row's NeedSelectedChangeEvent flag is cleared only for its own IsSelected
                // write and is then set to true, so after a bulk change the flag is true on every
                // row whatever it was before.
                if (isClick)
                {
                    if (IsAllSelected == false)
                    {
                        foreach (SpotBasketModel item in SpotStockList)
                        {
                            item.NeedSelectedChangeEvent = false;
                            item.IsSelected = false;
                            item.NeedSelectedChangeEvent = true;
                        }
                    }
                    else if (IsAllSelected == true)
                    {
                        foreach (SpotBasketModel item in SpotStockList)
                        {
                            item.NeedSelectedChangeEvent = false;
                            item.IsSelected = true;
                            item.NeedSelectedChangeEvent = true;
                        }
                    }
                }
            }
        }


        private ObservableCollection<SpotBasketModel> _SpotStockList = new ObservableCollection<SpotBasketModel>();
        public ObservableCollection<SpotBasketModel> SpotStockList
        {
            get { return _SpotStockList; }
            set
            {
                SetProperty(ref _SpotStockList, value);
            }
        }

        /// <summary>
        /// Rows currently present in the grid's Items, so a grid-side filter narrows the result; it
        /// is an empty sequence until SetRadGridView has supplied a grid.
        /// </summary>
        public IEnumerable<SpotBasketModel> FiliterOrderInfos
        {
            get
            {
                if (GridView != null)
                {
                    // The Where query is lazy, so the grid's Items is read each time the result is
                    // enumerated, not when the property is read; rows come back in SpotStockList
                    // order.
                    return SpotStockList.Where(o => GridView.Items.Contains(o));
                }
                return new ObservableCollection<SpotBasketModel>();
            }
        }

        private int _TotalNum;
        public int TotalNum
        {
            get { return _TotalNum; }
            set
            {
                SetProperty(ref _TotalNum, value);
            }
        }

        private int _ChooseNum;
        public int ChooseNum
        {
            get { return _ChooseNum; }
            set
            {
                SetProperty(ref _ChooseNum, value);
            }
        }
        #endregion
        /// <summary>
        /// Holds the template settings: it is replaced by the server copy in the constructor and
        /// written back by SaveSetConfig, so it carries settings this class does not touch through
        /// a save.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.GuadanSpotBasket;
        /// <summary>
        /// The field initializers run first, so SpotPriceType starts at 6 and is then overwritten
        /// by the loaded template before any event can arrive.
        /// </summary>
        public SpotBasketCommandViewModel()
        {
            //加载配置文件
            st = SetupTemplateHelper.LoadFromServer(configtype);
            // The template fields are mapped by position: IsTraded drives the halt exclusion,
            // IsCancel the limit-up exclusion and IsFailure the limit-down exclusion;
            // SaveSetConfig writes them back with the same mapping.
            IsEliminateHaltCheck = st.IsTraded;
            IsEliminateUpCheck = st.IsCancel;
            IsEliminateDownCheck = st.IsFailure;
            SpotPriceType = st.SpotPriceType;
            SpotPriceDeviation = st.SpotPriceDeviation;
            // Five subscriptions are made here; UnInit removes the same five, so adding one here
            // needs a matching Unsubscribe there.
            EventAggregator.GetEvent<PubSubEvent<SelectedCommandSpotBasketEventArg>>().
                 Subscribe(ChooseSpotBasket);
            EventAggregator.GetEvent<PubSubEvent<SelectedCommandSpotPriceTypeEventArg>>().
                 Subscribe(ChangeSpotPriceType);
            EventAggregator.GetEvent<PubSubEvent<ChangeCommandReplaceCashEventArg>>().
                 Subscribe(ChangeReplaceCash);
            EventAggregator.GetEvent<PubSubEvent<FutuSpotCommandChangeContractCodeEventArg>>().
                 Subscribe(ChangeContractCode);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().
            Subscribe(ForceToSave);
        }

        #region 公共方法
        /// <summary>
        /// Saves the settings before dropping the subscriptions and before the base class is torn
        /// down.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            EventAggregator.GetEvent<PubSubEvent<SelectedCommandSpotBasketEventArg>>().
                Unsubscribe(ChooseSpotBasket);
            EventAggregator.GetEvent<PubSubEvent<SelectedCommandSpotPriceTypeEventArg>>().
                 Unsubscribe(ChangeSpotPriceType);
            EventAggregator.GetEvent<PubSubEvent<ChangeCommandReplaceCashEventArg>>().
                 Unsubscribe(ChangeReplaceCash);
            EventAggregator.GetEvent<PubSubEvent<FutuSpotCommandChangeContractCodeEventArg>>().
                 Unsubscribe(ChangeContractCode);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().
             Unsubscribe(ForceToSave);
            base.UnInit();
        }

        /// <summary>
        /// 改变页面显示
        /// </summary>
        /// <param name="arg"></param>
        public void ChooseSpotBasket(SelectedCommandSpotBasketEventArg arg)
        {
            // The incoming collection replaces the bound list outright, so rows are shared with
            // the event's sender.
            SpotStockList = arg.ChooseSpotBaskets;
            isLoad = true;
            foreach (var item in SpotStockList)
            {
                // A stock is preselected only if none of its halted, limit-up or limit-down flags
                // is excluded; excluded stocks keep their incoming IsSelected. Every stock is
                // hooked to the change events, so later toggles refresh the count.
                if ((!item.IsStop) || (item.IsStop && !IsEliminateHaltCheck))
                {
                    if ((!item.IsUp) || (item.IsUp && !IsEliminateUpCheck))
                    {
                        if ((!item.IsDown) || (item.IsDown && !IsEliminateDownCheck))
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                item.SelectedChangeEvent += Item_SelectedChangeEvent;
                item.NumChangeEvent += Item_NumChangeEvent;
            }

            // The subscription list is rebuilt from scratch: the futures contract first, if one is
            // set, and then one entry per basket stock. For a basket of 3 stocks with a contract
            // already chosen, 4 codes are subscribed.
            listsubs = new List<SubQuotationCode>();
            if (futuCode != null)
            {
                listsubs.Add(new SubQuotationCode { Code = futuCode.Contract_code, ExchangeNo = futuCode.Exchange_no, StockCodeNo = futuCode.Contrc_code_no });
            }
            foreach (var item in SpotStockList)
            {
                listsubs.Add(new SubQuotationCode { Code = item.StockCode, ExchangeNo = item.ExchangeNo, StockCodeNo = item.StockCodeNo });
            }
            QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);

            isLoad = false;

            // Both counters are set once after loading; from here on ChooseNum follows row toggles
            // through Item_SelectedChangeEvent.
            TotalNum = SpotStockList.Count;
            ChooseNum = SpotStockList.Where(o => o.IsSelected).Count();
        }

        /// <summary>
        /// Must be called before any row raises NumChangeEvent, since Item_NumChangeEvent uses the
        /// grid without a null check, and before FiliterOrderInfos can return rows.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            GridView = grid;
        }

        private void Item_SelectedChangeEvent(object sender, SpotBasketModelEventArg e)
        {
            // Runs on the window's dispatcher through BeginInvoke, so the count and header state
            // update after the raising code has returned and not during it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ChooseNum = SpotStockList.Where(o => o.IsSelected).Count();
                // Maps the selected count to the header's three states. With 10 rows: 0 selected
                // gives false, 4 selected gives null, and 10 selected gives true.
                if (ChooseNum == 0)
                {
                    isClick = false;
                    IsAllSelected = false;
                    isClick = true;
                }
                else if (ChooseNum < SpotStockList.Count)
                {
                    isClick = false;
                    IsAllSelected = null;
                    isClick = true;
                }
                else
                {
                    isClick = false;
                    IsAllSelected = true;
                    isClick = true;
                }
            }));
        }

        private void Item_NumChangeEvent(object sender, SpotBasketModelEventArg e)
        {
            // Makes the grid recompute its aggregate values when a row's quantity changes, queued
            // on the dispatcher like the selection handler.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                GridView.CalculateAggregates();
            }));
        }

        //头寸差额
        private double _TemplateBaseDiff;
        /// <summary>
        /// Position difference between the futures leg and the spot basket, kept to two decimals.
        /// </summary>
        public double TemplateBaseDiff
        {
            get { return _TemplateBaseDiff; }
            set
            {
                // Math.Round with two digits uses midpoint-to-even rounding, so 1.125 is stored as
                // 1.12 and 1.135 as 1.14.
                value = Math.Round(value, 2);
                SetProperty(ref _TemplateBaseDiff, value);
            }
        }

        private bool isLoad = false;
        /// <summary>
        /// Price rule code: 1 to 5 pick SellPrice5 down to SellPrice1, 6 picks NewPrice, 7 to 11
        /// pick BuyPrice1 up to BuyPrice5, 12 walks the order book against the order size, and any
        /// other value uses NewPrice or else PrevClose.
        /// </summary>
        int SpotPriceType = 6;
        /// <summary>
        /// Percentage added to a chosen nonzero price before limit clamping; 2 means plus 2 percent
        /// and -1 means minus 1 percent.
        /// </summary>
        double SpotPriceDeviation = 0;
        /// <summary>
        /// Stores the new rule and deviation, then reprices every row at once from the last cached
        /// quote. The same price logic runs per quote in OnQuotationRecevied, so a change to one
        /// copy needs the same change in the other.
        /// </summary>
        public void ChangeSpotPriceType(SelectedCommandSpotPriceTypeEventArg arg)
        {
            this.SpotPriceType = arg.SpotPriceType;
            this.SpotPriceDeviation = arg.SpotPriceDeviation;
            foreach (var item in SpotStockList)
            {
                // Every row goes back to automatic pricing, including rows skipped below for
                // lacking a quote, so their price is filled in when their next quote arrives.
                item.AutoPrice = true;
                var stock = WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                if (stock == null || stock.stockData == null)
                {
                    continue;
                }
                // Quote prices are integers scaled by PriceUnit, and a unit of 0 is treated as
                // 1000. With UpPrice 11000 and unit 1000, MaxPrice becomes 11.0.
                var priceunit = stock.stockData.PriceUnit == 0 ? 1000 : stock.stockData.PriceUnit;
                string spotpricetypename = "";
                item.MaxPrice = (double)stock.stockData.UpPrice / priceunit;
                item.MinPrice = (double)stock.stockData.DownPrice / priceunit;
                double price = 0;
                // A halted row, or one trading exactly at its up or down limit (a nonzero
                // NewPrice), ignores the price rule and uses NewPrice, or PrevClose when NewPrice
                // is 0, with no deviation or clamping applied.
                if (stock.stockData.StopFlag == 1 || (stock.stockData.NewPrice == stock.stockData.UpPrice && stock.stockData.NewPrice != 0) || (stock.stockData.NewPrice == stock.stockData.DownPrice && stock.stockData.NewPrice != 0))
                {
                    item.RemarkInfo = "涨停、跌停、停牌证券委托价格取最新价（或昨收价）";
                    price = stock.stockData.NewPrice == 0 ? stock.stockData.PrevClose : stock.stockData.NewPrice;
                }
                else
                {
                    switch (SpotPriceType)
                    {
                        case 1:
                            spotpricetypename = "卖五价";
                            price = stock.stockData.SellPrice5;
                            break;
                        case 2:
                            spotpricetypename = "卖四价";
                            price = stock.stockData.SellPrice4;
                            break;
                        case 3:
                            spotpricetypename = "卖三价";
                            price = stock.stockData.SellPrice3;
                            break;
                        case 4:
                            spotpricetypename = "卖二价";
                            price = stock.stockData.SellPrice2;
                            break;
                        case 5:
                            spotpricetypename = "卖一价";
                            price = stock.stockData.SellPrice1;
                            break;
                        case 6:
                            spotpricetypename = "最新价";
                            price = stock.stockData.NewPrice;
                            break;
                        case 7:
                            spotpricetypename = "买一价";
                            price = stock.stockData.BuyPrice1;
                            break;
                        case 8:
                            spotpricetypename = "买二价";
                            price = stock.stockData.BuyPrice2;
                            break;
                        case 9:
                            spotpricetypename = "买三价";
                            price = stock.stockData.BuyPrice3;
                            break;
                        case 10:
                            spotpricetypename = "买四价";
                            price = stock.stockData.BuyPrice4;
                            break;
                        case 11:
                            spotpricetypename = "买五价";
                            price = stock.stockData.BuyPrice5;
                            break;
                        case 12:
                            spotpricetypename = "盘口价";
                            // Direction 1 is filled from the sell side and any other direction
                            // from the buy side. Each level is taken only if its count covers what
                            // the levels above it left over; a zero price at the chosen level
                            // falls back to the nearest nonzero level above it. Example:
                            // OrderNumber 500, SellCount1 200 and SellCount2 400 gives 400 >= 300,
                            // so SellPrice2 is used, or SellPrice1 if SellPrice2 is 0. If no level
                            // up to four covers the order, level five is used with the same
                            // fallback.
                            if (item.Direction == 1)
                            {
                                if (stock.stockData.SellCount1 >= item.OrderNumber)
                                {
                                    price = stock.stockData.SellPrice1;
                                }
                                else if (stock.stockData.SellCount2 >= item.OrderNumber - stock.stockData.SellCount1)
                                {
                                    price = stock.stockData.SellPrice2 != 0 ? stock.stockData.SellPrice2 : stock.stockData.SellPrice1;
                                }
                                else if (stock.stockData.SellCount3 >= item.OrderNumber - stock.stockData.SellCount1 - stock.stockData.SellCount2)
                                {
                                    price = stock.stockData.SellPrice3 != 0 ? stock.stockData.SellPrice3 : (stock.stockData.SellPrice2 != 0 ? stock.stockData.SellPrice2 : stock.stockData.SellPrice1);
                                }
                                else if (stock.stockData.SellCount4 >= item.OrderNumber - stock.stockData.SellCount1 - stock.stockData.SellCount2 - stock.stockData.SellCount3)
                                {
                                    price = stock.stockData.SellPrice4 != 0 ? stock.stockData.SellPrice4 : (stock.stockData.SellPrice3 != 0 ? stock.stockData.SellPrice3 : (stock.stockData.SellPrice2 != 0 ? stock.stockData.SellPrice2 : stock.stockData.SellPrice1));
                                }
                                else
                                {
                                    price = stock.stockData.SellPrice5 != 0 ? stock.stockData.SellPrice5 : (stock.stockData.SellPrice4 != 0 ? stock.stockData.SellPrice4 : (stock.stockData.SellPrice3 != 0 ? stock.stockData.SellPrice3 : (stock.stockData.SellPrice2 != 0 ? stock.stockData.SellPrice2 : stock.stockData.SellPrice1)));
                                }
                            }
                            else
                            {
                                if (stock.stockData.BuyCount1 >= item.OrderNumber)
                                {
                                    price = stock.stockData.BuyPrice1;
                                }
                                else if (stock.stockData.BuyCount2 >= item.OrderNumber - stock.stockData.BuyCount1)
                                {
                                    price = stock.stockData.BuyPrice2 != 0 ? stock.stockData.BuyPrice2 : stock.stockData.BuyPrice1;
                                }
                                else if (stock.stockData.BuyCount3 >= item.OrderNumber - stock.stockData.BuyCount1 - stock.stockData.BuyCount2)
                                {
                                    price = stock.stockData.BuyPrice3 != 0 ? stock.stockData.BuyPrice3 : (stock.stockData.BuyPrice2 != 0 ? stock.stockData.BuyPrice2 : stock.stockData.BuyPrice1);
                                }
                                else if (stock.stockData.BuyCount4 >= item.OrderNumber - stock.stockData.BuyCount1 - stock.stockData.BuyCount2 - stock.stockData.BuyCount3)
                                {
                                    price = stock.stockData.BuyPrice4 != 0 ? stock.stockData.BuyPrice4 : (stock.stockData.BuyPrice3 != 0 ? stock.stockData.BuyPrice3 : (stock.stockData.BuyPrice2 != 0 ? stock.stockData.BuyPrice2 : stock.stockData.BuyPrice1));
                                }
                                else
                                {
                                    price = stock.stockData.BuyPrice5 != 0 ? stock.stockData.BuyPrice5 : (stock.stockData.BuyPrice4 != 0 ? stock.stockData.BuyPrice4 : (stock.stockData.BuyPrice3 != 0 ? stock.stockData.BuyPrice3 : (stock.stockData.BuyPrice2 != 0 ? stock.stockData.BuyPrice2 : stock.stockData.BuyPrice1)));
                                }
                            }
                            break;
                        // An unknown rule code still gets a label, so a zero price here takes the
                        // first fallback branch below.
                        default:
                            spotpricetypename = "最新价";
                            price = stock.stockData.NewPrice == 0 ? stock.stockData.PrevClose : stock.stockData.NewPrice;
                            break;
                    }

                    // A zero pick is replaced without deviation or clamping. If the rule's label
                    // is the latest-price one and NewPrice is 0, PrevClose is used; otherwise
                    // NewPrice is used, or PrevClose when NewPrice is also 0. Both paths record
                    // the reason in RemarkInfo.
                    if (price == 0)
                    {
                        if (stock.stockData.NewPrice == 0 && spotpricetypename == "最新价")
                        {
                            price = stock.stockData.PrevClose;
                            item.RemarkInfo = spotpricetypename + "为零，委托价取昨收价";
                        }
                        else
                        {
                            price = stock.stockData.NewPrice != 0 ? stock.stockData.NewPrice : stock.stockData.PrevClose;
                            item.RemarkInfo = spotpricetypename + "为零，委托价取最新价（或昨收价）";
                        }
                    }
                    else
                    {
                        // A nonzero pick clears any earlier remark, then has the deviation applied
                        // and is clamped into the day's limits, all still in scaled units.
                        // Example: 10500 with deviation 2 becomes 10710; if UpPrice were 10600, it
                        // would be cut to 10600.
                        item.RemarkInfo = "";
                        price = price * (100 + SpotPriceDeviation) / 100;
                        if (price > stock.stockData.UpPrice)
                        {
                            price = stock.stockData.UpPrice;
                        }
                        if (price < stock.stockData.DownPrice)
                        {
                            price = stock.stockData.DownPrice;
                        }
                    }
                }
                // QoutPrice is raised only around this assignment, so the row sees the flag set
                // only while the quote-derived OrderPrice is written. The scaled price is divided
                // by the unit here: 10710 over 1000 gives 10.71.
                item.QoutPrice = true;
                item.OrderPrice = price / priceunit;
                item.QoutPrice = false;

            }
        }


        /// <summary>
        /// Replacement cash enters the position difference scaled the same way as the basket value.
        /// </summary>
        public void ChangeReplaceCash(ChangeCommandReplaceCashEventArg arg)
        {
            ReplaceCash = arg.ReplaceCash;
            // Difference = futuPrice × futuNum − (sum of LastPrice × ParNumber) × spotNum /
            // Contract_unit − ReplaceCash × spotNum / Contract_unit, or 0 with no contract.
            // Example: 4000 × 2 − 1,000,000 × 1 / 300 − 30,000 × 1 / 300 = 8000 − 3333.33 − 100 =
            // 4566.67.
            TemplateBaseDiff = futuCode == null ? 0 : ((futuPrice * futuNum) - (SpotStockList.Sum(o => o.LastPrice * o.ParNumber) * spotNum / futuCode.Contract_unit) - (ReplaceCash * spotNum / futuCode.Contract_unit));
        }
        public void ChangeContractCode(FutuSpotCommandChangeContractCodeEventArg arg)
        {
            // A null contract only clears futuCode and returns early, so futuNum, spotNum and
            // TemplateBaseDiff keep their previous values until the next quote recomputes the
            // difference as 0.
            if (arg.CodeInfo == null)
            {
                futuCode = null;
                return;
            }
            else
            {
                // Quotes are resubscribed only when the code or exchange differs from the current
                // contract. The new contract is appended to the existing subscription list and the
                // whole list is sent again.
                if (futuCode == null || futuCode.Contract_code != arg.CodeInfo.Contract_code || futuCode.Exchange_no != arg.CodeInfo.Exchange_no)
                {
                    futuCode = arg.CodeInfo;
                    listsubs.Add(new SubQuotationCode { Code = futuCode.Contract_code, ExchangeNo = futuCode.Exchange_no, StockCodeNo = futuCode.Contrc_code_no });
                    QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
                }
            }
            // The quantities update on every call, even when the contract is unchanged, so the
            // difference below reflects new sizes at once.
            futuNum = arg.CodeNum;
            spotNum = arg.SpotNum;

            TemplateBaseDiff = futuCode == null ? 0 : ((futuPrice * futuNum) - (SpotStockList.Sum(o => o.LastPrice * o.ParNumber) * spotNum / futuCode.Contract_unit) - (ReplaceCash * spotNum / futuCode.Contract_unit));
        }

        #endregion
        private List<SubQuotationCode> listsubs = new List<SubQuotationCode>();
        #region 命令

        /// <summary>
        /// 保存配置文件
        /// </summary>
        public void SaveSetConfig()
        {
            // Writes the switches back to the template with the same field mapping the constructor
            // reads, then saves the whole template to the server under the same ConfigType.
            st.IsTraded = IsEliminateHaltCheck;
            st.IsCancel = IsEliminateUpCheck;
            st.IsFailure = IsEliminateDownCheck;
            st.SpotPriceType = SpotPriceType;
            st.SpotPriceDeviation = SpotPriceDeviation;
            WELVAVEX.Client.DataCenter.SetupTemplateHelper.SaveToServer(st, configtype);
        }
        /// <summary>
        /// Saves the settings when a StopWorkEventArg is published, without removing the
        /// subscriptions.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }


        private ICommand _StopSelectCmd;
        /// <summary>
        /// 停牌命令
        /// </summary>
        public ICommand StopSelectCmd
        {
            get
            {
                if (_StopSelectCmd == null)
                {
                    _StopSelectCmd = new DelegateCommand(DoStopSelect);
                }

                return _StopSelectCmd;
            }
        }

        /// <summary>
        /// 停牌执行逻辑
        /// </summary>

        private void DoStopSelect()
        {
            // Applies the halt switch to halted rows only: when it is on, they are deselected;
            // when it is off, they are reselected. Rows that are not halted keep their selection
            // either way.
            foreach (var item in SpotStockList)
            {
                if (IsEliminateHaltCheck && item.IsStop)
                {
                    item.IsSelected = false;
                }
                else if (!IsEliminateHaltCheck && item.IsStop)
                {
                    item.IsSelected = true;
                }
            }
        }

        private ICommand _UpSelectCmd;
        /// <summary>
        /// 涨停命令
        /// </summary>
        public ICommand UpSelectCmd
        {
            get
            {
                if (_UpSelectCmd == null)
                {
                    _UpSelectCmd = new DelegateCommand(DoUpSelect);
                }

                return _UpSelectCmd;
            }
        }

        /// <summary>
        /// 涨停执行逻辑
        /// </summary>

        private void DoUpSelect()
        {
            // Same rule as the halt command, applied to rows flagged limit-up.
            foreach (var item in SpotStockList)
            {
                if (IsEliminateUpCheck && item.IsUp)
                {
                    item.IsSelected = false;
                }
                else if (!IsEliminateUpCheck && item.IsUp)
                {
                    item.IsSelected = true;
                }
            }
        }

        private ICommand _DownSelectCmd;
        /// <summary>
        /// 跌停命令
        /// </summary>
        public ICommand DownSelectCmd
        {
            get
            {
                if (_DownSelectCmd == null)
                {
                    _DownSelectCmd = new DelegateCommand(DoDownSelect);
                }

                return _DownSelectCmd;
            }
        }

        /// <summary>
        /// 跌停执行逻辑
        /// </summary>

        private void DoDownSelect()
        {
            // Same rule as the halt command, applied to rows flagged limit-down.
            foreach (var item in SpotStockList)
            {
                if (IsEliminateDownCheck && item.IsDown)
                {
                    item.IsSelected = false;
                }
                else if (!IsEliminateDownCheck && item.IsDown)
                {
                    item.IsSelected = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Last futures price, refreshed when a quote for the current contract arrives; it keeps
        /// its old value when the contract changes until the new contract's first quote.
        /// </summary>
        double futuPrice = 0d;
        WELVAVEX.Client.DataCenter.ContractCodeInfo futuCode;
        double futuNum = 0d;
        double spotNum = 0;
        double ReplaceCash = 0d;
        /// <summary>
        /// Handles each incoming quote: a futures quote only updates futuPrice, while a spot quote
        /// refreshes the matching row and the status counters. In either case the position
        /// difference is recomputed at the end, even for quotes that match nothing.
        /// </summary>
        public void OnQuotationRecevied(WELVAVEX.Client.Commom.Extensions.QuotationData obj)
        {
            // A quote matching both the contract's code and exchange is read as futures data;
            // anything else is treated as a spot quote.
            if (futuCode != null && obj.Code == futuCode.Contract_code && obj.ExchangeNo == futuCode.Exchange_no)
            {
                futuPrice = obj.futuData.LastPrice;
            }
            else
            {
                // Rows are matched by StockCode and ExchangeNo only, so the first row with that
                // pair receives the update.
                SpotBasketModel item = SpotStockList.FirstOrDefault(o => o.StockCode == obj.Code && o.ExchangeNo == obj.ExchangeNo);
                if (item != null)
                {
                    // Last price is NewPrice, or PrevClose when NewPrice is 0, divided by the
                    // price unit (1000 when 0). Example: NewPrice 0, PrevClose 9870, unit 1000
                    // gives 9.87.
                    item.LastPrice = (double)(obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                    item.PriceRange = obj.stockData.Get_CalcGains();
                    // The three flags are exclusive. The limit checks read the row's IsStop from
                    // the previous quote: once the halt flag is dropped, a row that was halted
                    // falls to the normal branch, so it is marked normal on its first unhalted
                    // quote and is flagged at a limit only from the next quote on.
                    if (obj.stockData.StopFlag == 1)
                    {
                        item.IsStop = true;
                        item.IsUp = false;
                        item.IsDown = false;
                        item.StockState = "停牌";
                    }
                    else if (!item.IsStop && obj.stockData.NewPrice == obj.stockData.UpPrice && obj.stockData.NewPrice != 0)
                    {
                        item.IsUp = true;
                        item.IsStop = false;
                        item.IsDown = false;
                        item.StockState = "涨停";
                    }
                    else if (!item.IsStop && obj.stockData.NewPrice == obj.stockData.DownPrice && obj.stockData.NewPrice != 0)
                    {
                        item.IsDown = true;
                        item.IsStop = false;
                        item.IsUp = false;
                        item.StockState = "跌停";
                    }
                    else
                    {
                        item.IsStop = false;
                        item.IsUp = false;
                        item.IsDown = false;
                        item.StockState = "正常";
                    }

                    // Only rows still on automatic pricing and with IsPopup off are repriced, so a
                    // manually set price is left alone. The logic below mirrors
                    // ChangeSpotPriceType but uses this quote instead of the cached one.
                    if (item.AutoPrice && !item.IsPopup)
                    {
                        var priceunit = obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit;
                        item.MaxPrice = (double)obj.stockData.UpPrice / priceunit;
                        item.MinPrice = (double)obj.stockData.DownPrice / priceunit;
                        string spotpricetypename = "";
                        double price = 0;
                        // Halted or limit-price stocks bypass the rule and use NewPrice, or
                        // PrevClose when it is 0, with no deviation applied.
                        if (obj.stockData.StopFlag == 1 || (obj.stockData.NewPrice == obj.stockData.UpPrice && obj.stockData.NewPrice != 0) || (obj.stockData.NewPrice == obj.stockData.DownPrice && obj.stockData.NewPrice != 0))
                        {
                            item.RemarkInfo = "涨停、跌停、停牌证券委托价格取最新价（或昨收价）";
                            price = obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice;

                        }
                        else
                        {
                            // Same rule-code mapping as in ChangeSpotPriceType: 1 to 5 are sell
                            // levels five down to one, 6 is NewPrice, 7 to 11 are buy levels one
                            // to five, 12 walks the book, and any other code uses NewPrice or
                            // PrevClose.
                            switch (SpotPriceType)
                            {
                                case 1:
                                    spotpricetypename = "卖五价";
                                    price = obj.stockData.SellPrice5;
                                    break;
                                case 2:
                                    spotpricetypename = "卖四价";
                                    price = obj.stockData.SellPrice4;
                                    break;
                                case 3:
                                    spotpricetypename = "卖三价";
                                    price = obj.stockData.SellPrice3;
                                    break;
                                case 4:
                                    spotpricetypename = "卖二价";
                                    price = obj.stockData.SellPrice2;
                                    break;
                                case 5:
                                    spotpricetypename = "卖一价";
                                    price = obj.stockData.SellPrice1;
                                    break;
                                case 6:
                                    spotpricetypename = "最新价";
                                    price = obj.stockData.NewPrice;
                                    break;
                                case 7:
                                    spotpricetypename = "买一价";
                                    price = obj.stockData.BuyPrice1;
                                    break;
                                case 8:
                                    spotpricetypename = "买二价";
                                    price = obj.stockData.BuyPrice2;
                                    break;
                                case 9:
                                    spotpricetypename = "买三价";
                                    price = obj.stockData.BuyPrice3;
                                    break;
                                case 10:
                                    spotpricetypename = "买四价";
                                    price = obj.stockData.BuyPrice4;
                                    break;
                                case 11:
                                    spotpricetypename = "买五价";
                                    price = obj.stockData.BuyPrice5;
                                    break;
                                case 12:
                                    spotpricetypename = "盘口价";
                                    // Sell side for Direction 1 and buy side otherwise. Each level
                                    // is checked against what the higher levels leave unfilled,
                                    // and a zero price falls back to the nearest nonzero level
                                    // above it.
                                    if (item.Direction == 1)
                                    {
                                        if (obj.stockData.SellCount1 >= item.OrderNumber)
                                        {
                                            price = obj.stockData.SellPrice1;
                                        }
                                        else if (obj.stockData.SellCount2 >= item.OrderNumber - obj.stockData.SellCount1)
                                        {
                                            price = obj.stockData.SellPrice2 != 0 ? obj.stockData.SellPrice2 : obj.stockData.SellPrice1;
                                        }
                                        else if (obj.stockData.SellCount3 >= item.OrderNumber - obj.stockData.SellCount1 - obj.stockData.SellCount2)
                                        {
                                            price = obj.stockData.SellPrice3 != 0 ? obj.stockData.SellPrice3 : (obj.stockData.SellPrice2 != 0 ? obj.stockData.SellPrice2 : obj.stockData.SellPrice1);
                                        }
                                        else if (obj.stockData.SellCount4 >= item.OrderNumber - obj.stockData.SellCount1 - obj.stockData.SellCount2 - obj.stockData.SellCount3)
                                        {
                                            price = obj.stockData.SellPrice4 != 0 ? obj.stockData.SellPrice4 : (obj.stockData.SellPrice3 != 0 ? obj.stockData.SellPrice3 : (obj.stockData.SellPrice2 != 0 ? obj.stockData.SellPrice2 : obj.stockData.SellPrice1));
                                        }
                                        else
                                        {
                                            price = obj.stockData.SellPrice5 != 0 ? obj.stockData.SellPrice5 : (obj.stockData.SellPrice4 != 0 ? obj.stockData.SellPrice4 : (obj.stockData.SellPrice3 != 0 ? obj.stockData.SellPrice3 : (obj.stockData.SellPrice2 != 0 ? obj.stockData.SellPrice2 : obj.stockData.SellPrice1)));
                                        }
                                    }
                                    else
                                    {
                                        if (obj.stockData.BuyCount1 >= item.OrderNumber)
                                        {
                                            price = obj.stockData.BuyPrice1;
                                        }
                                        else if (obj.stockData.BuyCount2 >= item.OrderNumber - obj.stockData.BuyCount1)
                                        {
                                            price = obj.stockData.BuyPrice2 != 0 ? obj.stockData.BuyPrice2 : obj.stockData.BuyPrice1;
                                        }
                                        else if (obj.stockData.BuyCount3 >= item.OrderNumber - obj.stockData.BuyCount1 - obj.stockData.BuyCount2)
                                        {
                                            price = obj.stockData.BuyPrice3 != 0 ? obj.stockData.BuyPrice3 : (obj.stockData.BuyPrice2 != 0 ? obj.stockData.BuyPrice2 : obj.stockData.BuyPrice1);
                                        }
                                        else if (obj.stockData.BuyCount4 >= item.OrderNumber - obj.stockData.BuyCount1 - obj.stockData.BuyCount2 - obj.stockData.BuyCount3)
                                        {
                                            price = obj.stockData.BuyPrice4 != 0 ? obj.stockData.BuyPrice4 : (obj.stockData.BuyPrice3 != 0 ? obj.stockData.BuyPrice3 : (obj.stockData.BuyPrice2 != 0 ? obj.stockData.BuyPrice2 : obj.stockData.BuyPrice1));
                                        }
                                        else
                                        {
                                            price = obj.stockData.BuyPrice5 != 0 ? obj.stockData.BuyPrice5 : (obj.stockData.BuyPrice4 != 0 ? obj.stockData.BuyPrice4 : (obj.stockData.BuyPrice3 != 0 ? obj.stockData.BuyPrice3 : (obj.stockData.BuyPrice2 != 0 ? obj.stockData.BuyPrice2 : obj.stockData.BuyPrice1)));
                                        }
                                    }
                                    break;
                                default:
                                    spotpricetypename = "最新价";
                                    price = obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice;
                                    break;
                            }
                            // A zero pick takes PrevClose for the latest-price label with a zero
                            // NewPrice, and otherwise NewPrice or PrevClose, with the reason
                            // stored in RemarkInfo and no deviation applied.
                            if (price == 0)
                            {
                                if (obj.stockData.NewPrice == 0 && spotpricetypename == "最新价")
                                {
                                    price = obj.stockData.PrevClose;
                                    item.RemarkInfo = spotpricetypename + "为零，委托价取昨收价";
                                }
                                else
                                {
                                    price = obj.stockData.NewPrice != 0 ? obj.stockData.NewPrice : obj.stockData.PrevClose;
                                    item.RemarkInfo = spotpricetypename + "为零，委托价取最新价（或昨收价）";
                                }
                            }
                            else
                            {
                                item.RemarkInfo = "";
                                // Deviation and limit clamping work in scaled integer units,
                                // before the division by the price unit.
                                price = price * (100 + SpotPriceDeviation) / 100;
                                if (price > obj.stockData.UpPrice)
                                {
                                    price = obj.stockData.UpPrice;
                                }
                                if (price < obj.stockData.DownPrice)
                                {
                                    price = obj.stockData.DownPrice;
                                }
                            }
                        }
                        // The flag brackets only the quote-driven write of OrderPrice.
                        item.QoutPrice = true;
                        item.OrderPrice = price / priceunit;
                        item.QoutPrice = false;


                    }

                    // The three counters are recomputed over all rows whenever a spot row matches,
                    // so they follow each row's status as it changes.
                    StopNum = SpotStockList.Where(o => o.IsStop).Count();
                    UpNum = SpotStockList.Where(o => o.IsUp).Count();
                    DownNum = SpotStockList.Where(o => o.IsDown).Count();
                }
            }
            // Recomputed after every quote with the same formula as in ChangeReplaceCash, using
            // the futures price and row last prices held at this moment; it is 0 while no contract
            // is set.
            TemplateBaseDiff = futuCode == null ? 0 : ((futuPrice * futuNum) - (SpotStockList.Sum(o => o.LastPrice * o.ParNumber) * spotNum / futuCode.Contract_unit) - (ReplaceCash * spotNum / futuCode.Contract_unit));
        }
        #region 私有方法

        /// <summary>
        /// 绑定对象集合-（RadGridView）选择项更新时通知公司的DataGrid集合
        /// </summary>
        RadGridView GridView;
        #endregion
    }

}
