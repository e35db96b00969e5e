/*
 * Keeps a grid of basket stocks and one futures contract up to date for order entry, and works out
 * each stock's order price and the basket's base difference from live quotes. Prism events feed it
 * the basket, the price type and deviation, the replace cash and the futures contract, all wired
 * up in the constructor. ChooseSpotBasket and ChangeContractCode register listsubs with
 * QuotationDataCenter, passing this instance as the callback, so quotes come back through
 * OnQuotationRecevied. The halt, up-limit and down-limit exclusion flags decide the starting
 * selection, are loaded and saved through SetupTemplateHelper, and a 15-second timer recalculates
 * the grid's aggregates once SetRadGridView has supplied the grid.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// Implements IQuotaCallBack because ResetSubQuotation is handed this instance, so quote
    /// updates for every subscribed code arrive in OnQuotationRecevied.
    /// </summary>
    public class SpotBasketCommandOrderViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region Private Field
        /// <summary>
        /// These hold how many list items are currently flagged halted, at the upper limit and at
        /// the lower limit. OnQuotationRecevied recounts them after each quote that matches a
        /// stock.
        /// </summary>
        private int _StopNum;
        private int _UpNum;
        private int _DownNum;
        public int StopNum
        {
            get
            {
                return _StopNum;
            }
            set { SetProperty(ref _StopNum, value); }
        }

        public int UpNum
        {
            get
            {
                return _UpNum;
            }
            set { SetProperty(ref _UpNum, value); }
        }

        public int DownNum
        {
            get
            {
                return _DownNum;
            }
            set { SetProperty(ref _DownNum, value); }
        }

        /// <summary>
        /// When true, ChooseSpotBasket leaves halted items unselected, and DoStopSelect removes
        /// them from or adds them back to SelectedSpotStocks. The constructor loads the starting
        /// value from st.IsTraded.
        /// </summary>
        private bool _IsEliminateHaltCheck;
        public bool IsEliminateHaltCheck
        {
            get
            {
                return _IsEliminateHaltCheck;
            }
            set { SetProperty(ref _IsEliminateHaltCheck, value); }
        }
        /// <summary>
        /// Same rule as the halt flag but for items at the upper limit (IsUp); it is saved to
        /// st.IsCancel and applied by DoUpSelect.
        /// </summary>
        private bool _IsEliminateUpCheck;
        public bool IsEliminateUpCheck
        {
            get
            {
                return _IsEliminateUpCheck;
            }
            set { SetProperty(ref _IsEliminateUpCheck, value); }
        }
        /// <summary>
        /// Same rule for items at the lower limit (IsDown); it is saved to st.IsFailure and applied
        /// by DoDownSelect.
        /// </summary>
        private bool _IsEliminateDownCheck;
        public bool IsEliminateDownCheck
        {
            get
            {
                return _IsEliminateDownCheck;
            }
            set { SetProperty(ref _IsEliminateDownCheck, value); }
        }


        #endregion

        #region Public Properties
        /// <summary>
        /// ChooseSpotBasket replaces this with the collection carried by the event. Quote handling,
        /// repricing and the base-difference sum all walk whatever collection is current.
        /// </summary>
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
        /// Only a getter is exposed, so the one instance created here stays in place. The
        /// CollectionChanged handler attached in the constructor therefore stays attached until
        /// UnInit.
        /// </summary>
        private ObservableCollection<SpotBasketModel> _SelectedSpotStocks = new ObservableCollection<SpotBasketModel>();
        public ObservableCollection<SpotBasketModel> SelectedSpotStocks
        {
            get
            { return _SelectedSpotStocks; }
        }

        /// <summary>
        /// Number of items in the current basket; it is set at the end of ChooseSpotBasket.
        /// </summary>
        private int _TotalNum;

        public int TotalNum
        {
            get { return _TotalNum; }
            set { SetProperty(ref _TotalNum, value); }
        }

        /// <summary>
        /// Number of selected items. The CollectionChanged handler refreshes it on every add or
        /// remove, and ChooseSpotBasket sets it again after its bulk load.
        /// </summary>
        private int _ChooseNum;

        public int ChooseNum
        {
            get { return _ChooseNum; }
            set { SetProperty(ref _ChooseNum, value); }
        }

        private double _TemplateBaseDiff;
        //模板基差
        public double TemplateBaseDiff
        {
            get { return _TemplateBaseDiff; }
            set
            {
                // Stored rounded to two decimals, so a computed -2333.3333 is shown as -2333.33.
                // Math.Round's default midpoint rule applies to exact halves.
                value = Math.Round(value, 2);
                SetProperty(ref _TemplateBaseDiff, value);

            }
        }


        /// <summary>
        /// The template loaded for configtype in the constructor. SaveSetConfig writes the three
        /// exclusion flags back into it before sending it to the server.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();

        /// <summary>
        /// Key passed to both LoadFromServer and SaveToServer, so this view reads and writes the
        /// same stored template.
        /// </summary>
        private WELVAVEX.Client.DataCenter.ConfigType configtype = ConfigType.Spot_basket_order;
        private System.Timers.Timer pTimer;
        /// <summary>
        /// Static, so the guard in pTimer_Elapsed is shared by every instance of this view model.
        /// It is only read and written through Interlocked.Exchange.
        /// </summary>
        private static int inTimer;
        /// <summary>
        /// Set by SetRadGridView. It is used by the timer callback and by the custom-column dialog.
        /// </summary>
        private RadGridView gridView;
        #endregion
        /// <summary>
        /// The template has to be loaded before the flags are copied from it, so that the first
        /// ChooseSpotBasket applies the saved exclusions. UnInit undoes each subscription and the
        /// handler attached here.
        /// </summary>
        public SpotBasketCommandOrderViewModel()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IsEliminateHaltCheck = st.IsTraded;
            IsEliminateUpCheck = st.IsCancel;
            IsEliminateDownCheck = st.IsFailure;
            EventAggregator.GetEvent<PubSubEvent<SelectedCommandOrderSpotBasketEventArg>>()
                .Subscribe(ChooseSpotBasket);
            EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotPriceTypeEventArg>>()
                .Subscribe(ChangeSpotPriceType);
            EventAggregator.GetEvent<PubSubEvent<ChangeOrderReplaceCashEventArg>>()
                .Subscribe(ChangeReplaceCash);
            EventAggregator.GetEvent<PubSubEvent<FutuSpotOrderChangeContractCodeEventArg>>()
                .Subscribe(ChangeContractCode);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            SelectedSpotStocks.CollectionChanged += SelectedSpotStocks_CollectionChanged;
            // Interval is 15000 ms. With AutoReset set, the timer keeps firing every 15 seconds
            // until UnInit closes it.
            pTimer = new System.Timers.Timer(15000);
            pTimer.Elapsed += new System.Timers.ElapsedEventHandler(pTimer_Elapsed);
            pTimer.AutoReset = true;
            pTimer.Enabled = true;
        }
        /// <summary>
        /// Closing the timer first stops further Elapsed callbacks from touching the grid while the
        /// event subscriptions are being removed.
        /// </summary>
        public override void UnInit()
        {
            if (pTimer != null)
            {
                pTimer.Close();
            }
            EventAggregator.GetEvent<PubSubEvent<SelectedCommandOrderSpotBasketEventArg>>()
                .Unsubscribe(ChooseSpotBasket);
            EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotPriceTypeEventArg>>()
                .Unsubscribe(ChangeSpotPriceType);
            EventAggregator.GetEvent<PubSubEvent<ChangeOrderReplaceCashEventArg>>()
                .Unsubscribe(ChangeReplaceCash);
            EventAggregator.GetEvent<PubSubEvent<FutuSpotOrderChangeContractCodeEventArg>>()
                .Unsubscribe(ChangeContractCode);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            SelectedSpotStocks.CollectionChanged -= SelectedSpotStocks_CollectionChanged;
            base.UnInit();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. Exchange returns the
        /// previous value, so only a caller that finds 0 goes on, and it sets the flag to 1 while
        /// it does. BeginInvoke returns without waiting, so the flag is cleared once the
        /// recalculation is queued rather than after it has run.
        /// </summary>
        private void pTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                // CalculateAggregates runs on the base class Dispatcher because the RadGridView is
                // a UI control.
                Dispatcher.BeginInvoke((Action)delegate
                {
                    gridView.CalculateAggregates();
                }, "pTimer_Elapsed");
                Interlocked.Exchange(ref inTimer, 0);
            }
        }

        #region 自定义列

        /// <summary>
        /// Must be called by the view before the timer first fires or the column dialog opens,
        /// since both use gridView.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // "FutuAndStockBasketView" is the same key DoCustomColumn passes to the dialog, so
            // columns edited there belong to the layout set up here.
            GridFieldManager.InitGridField("FutuAndStockBasketView", gridView);
        }

        /// <summary>
        /// Opens the column settings dialog for the same grid and key, so the user can choose the
        /// basket grid's columns.
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuAndStockBasketView", gridView, null);
            ShowDialog<GridParamDlgView>(vm, null);
        }

        private ICommand _BasketColumnsCommand;

        /// <summary>
        /// 股指期货套利窗口，一篮子现货表格的自定义列
        /// </summary>
        public ICommand BasketColumnsCommand
        {
            get
            {
                // Created on first access and cached, so bindings keep getting the same command
                // instance.
                if (_BasketColumnsCommand == null)
                {
                    _BasketColumnsCommand = new DelegateCommand(DoCustomColumn);
                }

                return _BasketColumnsCommand;
            }
        }
        #endregion
        /// <summary>
        /// Resets both lists, takes the new basket, preselects items according to the exclusion
        /// flags, then resubscribes quotes for the futures contract and all basket stocks. A null
        /// argument leaves both lists empty and does not update the counts.
        /// </summary>
        public void ChooseSpotBasket(SelectedCommandOrderSpotBasketEventArg arg)
        {
            //订阅一篮子期货证券内容

            Dispatcher.Invoke(new Action(() => { SpotStockList.Clear(); SelectedSpotStocks.Clear(); }), "ChooseSpotBasket");

            if (arg == null)
                return;
            SpotStockList = arg.ChooseSpotBaskets;
            // While isLoad is true, the CollectionChanged handler skips its pass that syncs
            // IsSelected over the whole list. Each Add below still updates ChooseNum.
            isLoad = true;
            foreach (SpotBasketModel item in SpotStockList)
            {
                // Rules are tested in the order halt, up, down, and an item is selected only if
                // none applies. Example: an item with IsUp true, IsDown false and
                // IsEliminateUpCheck false misses the first two tests and the down test, so it is
                // selected.
                if (item.IsStop && IsEliminateHaltCheck)
                {

                }
                else if (item.IsUp && IsEliminateUpCheck)
                {

                }
                else if (item.IsDown && IsEliminateDownCheck)
                {

                }
                else
                {
                    item.IsSelected = true;
                    SelectedSpotStocks.Add(item);
                }
            }
            // listsubs is rebuilt from scratch: the futures contract first if one is set, then
            // every basket stock. ResetSubQuotation receives the whole list.
            listsubs = new List<SubQuotationCode>();
            if (futuCode != null)
            {
                listsubs.Add(new SubQuotationCode() { Code = futuCode.Contract_code, ExchangeNo = futuCode.Exchange_no, StockCodeNo = futuCode.Contrc_code_no });
            }
            foreach (var item in SpotStockList)
            {
                listsubs.Add(new SubQuotationCode() { Code = item.StockCode, ExchangeNo = item.ExchangeNo, StockCodeNo = item.StockCodeNo });
            }
            QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
            isLoad = false;
            TotalNum = SpotStockList.Count;
            ChooseNum = SelectedSpotStocks.Count;
        }
        /// <summary>
        /// Stores the new price type and deviation, then reprices every item at once.
        /// OnQuotationRecevied later repeats the same rules whenever a quote arrives. The deviation
        /// is a percentage, so a value of 2 multiplies the price by 1.02.
        /// </summary>
        public void ChangeSpotPriceType(SelectedOrderSpotPriceTypeEventArg arg)
        {
            SpotPriceType = arg.SpotPriceType;
            SpotPriceDeviation = arg.SpotPriceDeviation;

            if (SpotStockList == null)
                return;
            // Type 13 starts from each item's LimitPrice, which is already in display units. The
            // limit prices are therefore divided by PriceUnit before comparing, and a PriceUnit of
            // 0 is treated as 1000.
            if (SpotPriceType == 13)
            {
                foreach (SpotBasketModel item in SpotStockList)
                {
                    double orderprice = 0;
                    orderprice = item.LimitPrice;
                    QuotationData oqd = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    // With no quote, the deviated LimitPrice is used as is, with no limit clamp.
                    if (oqd is null || oqd.stockData is null)
                    {
                        item.RemarkInfo = "";
                        orderprice = item.LimitPrice * (100 + SpotPriceDeviation) / 100;
                        item.QoutPrice = true;
                        item.OrderPrice = orderprice;
                        item.QoutPrice = false;
                    }
                    else
                    {
                        item.RemarkInfo = "";
                        orderprice = item.LimitPrice * (100 + SpotPriceDeviation) / 100;
                        // Example: LimitPrice 10.8 and deviation 3 give 11.124. UpPrice 11000 with
                        // PriceUnit 1000 caps it at 11.0, while a lower price below
                        // DownPrice/PriceUnit would be raised to that floor.
                        if (orderprice > (double)oqd.stockData.UpPrice / (double)(oqd.stockData.PriceUnit == 0 ? 1000 : oqd.stockData.PriceUnit))
                            orderprice = (double)oqd.stockData.UpPrice / (double)(oqd.stockData.PriceUnit == 0 ? 1000 : oqd.stockData.PriceUnit);
                        if (orderprice < (double)oqd.stockData.DownPrice / (double)(oqd.stockData.PriceUnit == 0 ? 1000 : oqd.stockData.PriceUnit))
                            orderprice = (double)oqd.stockData.DownPrice / (double)(oqd.stockData.PriceUnit == 0 ? 1000 : oqd.stockData.PriceUnit);

                        // Every price set in this class is written to OrderPrice only between
                        // QoutPrice = true and QoutPrice = false.
                        item.QoutPrice = true;
                        item.OrderPrice = orderprice;
                        item.QoutPrice = false;

                    }
                }
            }
            else
            {
                // Setting AutoPrice is what lets OnQuotationRecevied keep repricing this item on
                // later quotes.
                foreach (SpotBasketModel item in SpotStockList)
                {
                    item.AutoPrice = true;
                    double orderprice = 0;
                    QuotationData oqd = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    if (oqd is null || oqd.stockData is null)
                    {
                        orderprice = item.LimitPrice;
                    }
                    else
                    {
                        string stype = "";
                        // The quote's limit prices are stored on the item in display units, that
                        // is, the raw value divided by PriceUnit.
                        item.MaxPrice = (double)oqd.stockData.UpPrice / (double)(oqd.stockData.PriceUnit == 0 ? 1000 : oqd.stockData.PriceUnit);
                        item.MinPrice = (double)oqd.stockData.DownPrice / (double)(oqd.stockData.PriceUnit == 0 ? 1000 : oqd.stockData.PriceUnit);
                        // A halted stock, or one whose last price equals a limit, is priced at the
                        // last price, or at the previous close if the last price is 0. No
                        // deviation or clamp is applied.
                        if (oqd.stockData.StopFlag == 1 || oqd.stockData.NewPrice == oqd.stockData.UpPrice || oqd.stockData.NewPrice == oqd.stockData.DownPrice)
                        {
                            item.RemarkInfo = "涨停、跌停、停牌证券委托价格取最新价（或昨收价）";
                            orderprice = (oqd.stockData.NewPrice == 0 ? oqd.stockData.PrevClose : oqd.stockData.NewPrice);
                        }
                        else
                        {
                            // Types 1 to 5 take sell levels 5 down to 1, type 6 takes the last
                            // price, and types 7 to 11 take buy levels 1 to 5. Type 12 walks the
                            // book by depth, and any other value falls back to the last price or
                            // the previous close. All of these prices are raw quote units.
                            switch (SpotPriceType)
                            {
                                case 1:
                                    stype = "卖五价";
                                    orderprice = oqd.stockData.SellPrice5;
                                    break;
                                case 2:
                                    stype = "卖四价";
                                    orderprice = oqd.stockData.SellPrice4;
                                    break;
                                case 3:
                                    stype = "卖三价";
                                    orderprice = oqd.stockData.SellPrice3;
                                    break;
                                case 4:
                                    stype = "卖二价";
                                    orderprice = oqd.stockData.SellPrice2;
                                    break;
                                case 5:
                                    stype = "卖一价";
                                    orderprice = oqd.stockData.SellPrice1;
                                    break;
                                case 6:
                                    stype = "最新价";
                                    orderprice = oqd.stockData.NewPrice;
                                    break;
                                case 7:
                                    stype = "买一价";
                                    orderprice = oqd.stockData.BuyPrice1;
                                    break;
                                case 8:
                                    stype = "买二价";
                                    orderprice = oqd.stockData.BuyPrice2;
                                    break;
                                case 9:
                                    stype = "买三价";
                                    orderprice = oqd.stockData.BuyPrice3;
                                    break;
                                case 10:
                                    stype = "买四价";
                                    orderprice = oqd.stockData.BuyPrice4;
                                    break;
                                case 11:
                                    stype = "买五价";
                                    orderprice = oqd.stockData.BuyPrice5;
                                    break;
                                // Direction 1 walks the sell side, any other direction the buy
                                // side. It stops at the first level whose volume covers what the
                                // earlier levels left unfilled. Example: OrderNumber 500,
                                // SellCount1 200, SellCount2 400 gives 200 < 500, then 400 >= 300,
                                // so SellPrice2. If levels 1 to 4 fall short, level 5 is used.
                                // stype stays empty in this case.
                                case 12:
                                    if (item.Direction == 1)
                                    {
                                        if (oqd.stockData.SellCount1 >= item.OrderNumber)
                                        {
                                            orderprice = oqd.stockData.SellPrice1;
                                        }
                                        else if (oqd.stockData.SellCount2 >= item.OrderNumber - oqd.stockData.SellCount1)
                                        {
                                            orderprice = oqd.stockData.SellPrice2;
                                        }
                                        else if (oqd.stockData.SellCount3 >= item.OrderNumber - oqd.stockData.SellCount1 - oqd.stockData.SellCount2)
                                        {
                                            orderprice = oqd.stockData.SellPrice3;
                                        }
                                        else if (oqd.stockData.SellCount4 >= item.OrderNumber - oqd.stockData.SellCount1 - oqd.stockData.SellCount2 - oqd.stockData.SellCount3)
                                        {
                                            orderprice = oqd.stockData.SellPrice4;
                                        }
                                        else
                                        {
                                            orderprice = oqd.stockData.SellPrice5;
                                        }
                                    }
                                    else
                                    {
                                        if (oqd.stockData.BuyCount1 >= item.OrderNumber)
                                        {
                                            orderprice = oqd.stockData.BuyPrice1;
                                        }
                                        else if (oqd.stockData.BuyCount2 >= item.OrderNumber - oqd.stockData.BuyCount1)
                                        {
                                            orderprice = oqd.stockData.BuyPrice2;
                                        }
                                        else if (oqd.stockData.BuyCount3 >= item.OrderNumber - oqd.stockData.BuyCount1 - oqd.stockData.BuyCount2)
                                        {
                                            orderprice = oqd.stockData.BuyPrice3;
                                        }
                                        else if (oqd.stockData.BuyCount4 >= item.OrderNumber - oqd.stockData.BuyCount1 - oqd.stockData.BuyCount2 - oqd.stockData.BuyCount3)
                                        {
                                            orderprice = oqd.stockData.BuyPrice4;
                                        }
                                        else
                                        {
                                            orderprice = oqd.stockData.BuyPrice5;
                                        }
                                    }
                                    break;
                                default:
                                    stype = "最新价";
                                    orderprice = (oqd.stockData.NewPrice == 0 ? oqd.stockData.PrevClose : oqd.stockData.NewPrice);
                                    break;
                            }
                            // A zero level price falls back to the last price, or to the previous
                            // close when the last price is also 0. Neither deviation nor a clamp
                            // is applied to these fallbacks.
                            if (orderprice == 0)
                            {
                                if (oqd.stockData.NewPrice == 0)
                                {
                                    orderprice = oqd.stockData.PrevClose;
                                    item.RemarkInfo = stype + "为零，" + stype == "最新价" ? "" : "且最新价为零，委托价取昨收价";
                                }
                                else
                                {
                                    orderprice = oqd.stockData.NewPrice;
                                    item.RemarkInfo = stype + "为零，委托价取最新价";
                                }
                            }
                            else
                            {
                                item.RemarkInfo = "";
                                // Deviation and clamp are applied in raw units. Example:
                                // SellPrice1 10500 with deviation -1 gives 10395, which stays if
                                // it lies between DownPrice and UpPrice.
                                orderprice = orderprice * (100 + SpotPriceDeviation) / 100;
                                if (orderprice > oqd.stockData.UpPrice)
                                    orderprice = oqd.stockData.UpPrice;
                                if (orderprice < oqd.stockData.DownPrice)
                                    orderprice = oqd.stockData.DownPrice;
                            }
                        }
                        
                        item.QoutPrice = true;
                        // Converts from raw units to display units, treating a PriceUnit of 0 as
                        // 1000. Example: 10395 / 1000 = 10.395.
                        item.OrderPrice = orderprice / (oqd.stockData.PriceUnit == 0 ? 1000 : oqd.stockData.PriceUnit);
                        item.QoutPrice = false;
                    }

                }
            }
        }
        /// <summary>
        /// Inputs to the base-difference formula. futuPrice comes from futures quotes, futuNum and
        /// spotNum from ChangeContractCode, and ReplaceCash from ChangeReplaceCash. SpotPriceType
        /// and SpotPriceDeviation are set by ChangeSpotPriceType.
        /// </summary>
        double futuPrice;
        double futuNum;
        double spotNum;
        double ReplaceCash;
        int SpotPriceType;
        double SpotPriceDeviation;
        WELVAVEX.Client.DataCenter.ContractCodeInfo futuCode;
        /// <summary>
        /// Base difference = futuPrice * futuNum - (sum of LastPrice * ParNumber + ReplaceCash) *
        /// spotNum / Contract_unit. Example: 4000*2 - (3,000,000 + 100,000)*1/300 = 8000 - 10333.33
        /// = -2333.33. It is 0 while no contract is set.
        /// </summary>
        public void ChangeReplaceCash(ChangeOrderReplaceCashEventArg arg)
        {
            ReplaceCash = arg.ReplaceCash;

            TemplateBaseDiff = futuCode == null ? 0 : futuPrice * futuNum - (SpotStockList.Sum(o => o.LastPrice * o.ParNumber) + ReplaceCash) * spotNum / futuCode.Contract_unit;
        }
        /// <summary>
        /// A null contract clears futuCode and returns before futuNum and spotNum are updated.
        /// Quotes are resubscribed only when the contract code or exchange differs from the current
        /// one; the quantities are updated on every other call.
        /// </summary>
        public void ChangeContractCode(FutuSpotOrderChangeContractCodeEventArg arg)
        {
            if (arg.CodeInfo == null)
            {
                futuCode = null;
                return;
            }
            if (futuCode == null || !(futuCode.Contract_code == arg.CodeInfo.Contract_code && futuCode.Exchange_no == arg.CodeInfo.Exchange_no))
            {
                futuCode = arg.CodeInfo;
                //订阅
                listsubs.Add(new SubQuotationCode() { Code = futuCode.Contract_code, ExchangeNo = futuCode.Exchange_no, StockCodeNo = futuCode.Contrc_code_no });
                QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
            }

            futuNum = arg.CodeNum;
            spotNum = arg.SpotNum;
        }
        /// <summary>
        /// True only during the bulk load in ChooseSpotBasket.
        /// </summary>
        bool isLoad = false;
        /// <summary>
        /// Outside a bulk load, sets IsSelected on every list item to match whether
        /// SelectedSpotStocks holds an entry with the same StockCode and ExchangeNo. The check
        /// scans the selection once per item.
        /// </summary>
        private void SelectedSpotStocks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!isLoad)
            {
                foreach (var item in SpotStockList)
                {
                    if (SelectedSpotStocks.FirstOrDefault(o => o.StockCode == item.StockCode && o.ExchangeNo == item.ExchangeNo) != null)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }
            ChooseNum = SelectedSpotStocks.Count();
        }
        /// <summary>
        /// The halt, up and down flags are written into the template fields IsTraded, IsCancel and
        /// IsFailure respectively. These are the same fields the constructor reads them back from.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsTraded = IsEliminateHaltCheck;
            st.IsCancel = IsEliminateUpCheck;
            st.IsFailure = IsEliminateDownCheck;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// Runs on StopWorkEventArg, so the exclusion flags are saved when that event is published.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }
        private ICommand _StopSelectCmd;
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
        /// Brings the selection in line with the halt flag. With the flag on, halted items are
        /// removed; with it off, halted items that are not selected are added back. Each add or
        /// remove raises CollectionChanged, which re-syncs IsSelected and ChooseNum.
        /// </summary>
        private void DoStopSelect()
        {
            foreach (SpotBasketModel item in SpotStockList)
            {
                if (IsEliminateHaltCheck && item.IsStop && SelectedSpotStocks.Contains(item))
                {
                    SelectedSpotStocks.Remove(item);
                }
                else if (!IsEliminateHaltCheck && item.IsStop && !SelectedSpotStocks.Contains(item))
                {
                    SelectedSpotStocks.Add(item);
                }
            }
        }
        private ICommand _UpSelectCmd;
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
        /// Same reconciliation as DoStopSelect, applied to items with IsUp and the up-limit flag.
        /// </summary>
        private void DoUpSelect()
        {
            foreach (SpotBasketModel item in SpotStockList)
            {
                if (IsEliminateUpCheck && item.IsUp && SelectedSpotStocks.Contains(item))
                {
                    SelectedSpotStocks.Remove(item);
                }
                else if (!IsEliminateUpCheck && item.IsUp && !SelectedSpotStocks.Contains(item))
                {
                    SelectedSpotStocks.Add(item);
                }
            }
        }

        private ICommand _DownSelectCmd;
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
        /// Same reconciliation as DoStopSelect, applied to items with IsDown and the down-limit
        /// flag.
        /// </summary>
        private void DoDownSelect()
        {
            foreach (SpotBasketModel item in SpotStockList)
            {
                if (IsEliminateDownCheck && item.IsDown && SelectedSpotStocks.Contains(item))
                {
                    SelectedSpotStocks.Remove(item);
                }
                else if (!IsEliminateDownCheck && item.IsDown && !SelectedSpotStocks.Contains(item))
                {
                    SelectedSpotStocks.Add(item);
                }
            }
        }

        /// <summary>
        /// A quote for the current futures contract only updates futuPrice. Any other quote is
        /// matched to a basket item by StockCodeNo and ExchangeNo, and updates its price, its
        /// status and possibly its order price. TemplateBaseDiff is recomputed at the end in both
        /// cases.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (futuCode != null && obj.Code == futuCode.Contract_code && obj.ExchangeNo == futuCode.Exchange_no)
            {
                futuPrice = obj.futuData.LastPrice;
            }
            else
            {
                var item = SpotStockList.FirstOrDefault(o => o.StockCodeNo == obj.stockCodeNo && o.ExchangeNo == obj.ExchangeNo);
                if (item != null)
                {
                    // Uses the last price, or the previous close when the last price is 0, divided
                    // by PriceUnit with 0 treated as 1000. Example: 10500 / 1000 = 10.5.
                    item.LastPrice = (double)(obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice) / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                    item.PriceRange = obj.stockData.Get_CalcGains();
                    // Halt is tested first. The up and down tests need !item.IsStop, so an item
                    // flagged halted by the previous quote goes through the final branch first,
                    // and a limit state is picked up on the next quote.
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

                    // Live repricing is limited to items that ChangeSpotPriceType marked
                    // AutoPrice, that are not IsPopup, and only while the price type is not 13.
                    // Unlike ChangeSpotPriceType, a limit state here needs a nonzero last price.
                    if (item.AutoPrice && !item.IsPopup && SpotPriceType != 13)
                    {
                        item.MaxPrice = (double)obj.stockData.UpPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                        item.MinPrice = (double)obj.stockData.DownPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                        string stype = "";
                        double orderprice = 0;
                        if (obj.stockData.StopFlag == 1 || (obj.stockData.NewPrice == obj.stockData.UpPrice && obj.stockData.NewPrice != 0) || (obj.stockData.NewPrice == obj.stockData.DownPrice && obj.stockData.NewPrice != 0))
                        {
                            item.RemarkInfo = "涨停、跌停、停牌证券委托价格取最新价（或昨收价）";
                            orderprice = (obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice);
                        }
                        else
                        {
                            switch (SpotPriceType)
                            {
                                case 1:
                                    stype = "卖五价";
                                    orderprice = obj.stockData.SellPrice5;
                                    break;
                                case 2:
                                    stype = "卖四价";
                                    orderprice = obj.stockData.SellPrice4;
                                    break;
                                case 3:
                                    stype = "卖三价";
                                    orderprice = obj.stockData.SellPrice3;
                                    break;
                                case 4:
                                    stype = "卖二价";
                                    orderprice = obj.stockData.SellPrice2;
                                    break;
                                case 5:
                                    stype = "卖一价";
                                    orderprice = obj.stockData.SellPrice1;
                                    break;
                                case 6:
                                    stype = "最新价";
                                    orderprice = obj.stockData.NewPrice;
                                    break;
                                case 7:
                                    stype = "买一价";
                                    orderprice = obj.stockData.BuyPrice1;
                                    break;
                                case 8:
                                    stype = "买二价";
                                    orderprice = obj.stockData.BuyPrice2;
                                    break;
                                case 9:
                                    stype = "买三价";
                                    orderprice = obj.stockData.BuyPrice3;
                                    break;
                                case 10:
                                    stype = "买四价";
                                    orderprice = obj.stockData.BuyPrice4;
                                    break;
                                case 11:
                                    stype = "买五价";
                                    orderprice = obj.stockData.BuyPrice5;
                                    break;
                                case 12:
                                    if (item.Direction == 1)
                                    {
                                        if (obj.stockData.SellCount1 >= item.OrderNumber)
                                        {
                                            orderprice = obj.stockData.SellPrice1;

                                        }
                                        else if (obj.stockData.SellCount2 >= item.OrderNumber - obj.stockData.SellCount1)
                                        {
                                            orderprice = obj.stockData.SellPrice2;

                                        }
                                        else if (obj.stockData.SellCount3 >= item.OrderNumber - obj.stockData.SellCount1 - obj.stockData.SellCount2)
                                        {
                                            orderprice = obj.stockData.SellPrice3;

                                        }
                                        else if (obj.stockData.SellCount4 >= item.OrderNumber - obj.stockData.SellCount1 - obj.stockData.SellCount2 - obj.stockData.SellCount3)
                                        {
                                            orderprice = obj.stockData.SellPrice4;

                                        }
                                        else
                                        {
                                            orderprice = obj.stockData.SellPrice5;

                                        }
                                    }
                                    else
                                    {
                                        if (obj.stockData.BuyCount1 >= item.OrderNumber)
                                        {
                                            orderprice = obj.stockData.BuyPrice1;
                                        }
                                        else if (obj.stockData.BuyCount2 >= item.OrderNumber - obj.stockData.BuyCount1)
                                        {
                                            orderprice = obj.stockData.BuyPrice2;
                                        }
                                        else if (obj.stockData.BuyCount3 >= item.OrderNumber - obj.stockData.BuyCount1 - obj.stockData.BuyCount2)
                                        {
                                            orderprice = obj.stockData.BuyPrice3;
                                        }
                                        else if (obj.stockData.BuyCount4 >= item.OrderNumber - obj.stockData.BuyCount1 - obj.stockData.BuyCount2 - obj.stockData.BuyCount3)
                                        {
                                            orderprice = obj.stockData.BuyPrice4;
                                        }
                                        else
                                        {
                                            orderprice = obj.stockData.BuyPrice5;
                                        }

                                    }
                                    break;
                                default:
                                    stype = "最新价";
                                    orderprice = (obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice);
                                    break;
                            }
                            if (orderprice == 0)
                            {
                                // Takes the previous close only when the chosen level was the last
                                // price and item.LastPrice is 0. Any other zero price takes the
                                // last price, or the previous close if that is 0.
                                if (item.LastPrice == 0 && stype == "最新价")
                                {
                                    orderprice = obj.stockData.PrevClose;
                                    item.RemarkInfo = stype + "为零，委托价取昨收价";
                                }
                                else
                                {
                                    orderprice = (obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice);
                                    item.RemarkInfo = stype + "为零，委托价取最新价（或昨收价）";
                                }
                            }
                            else
                            {
                                item.RemarkInfo = "";
                                orderprice = orderprice * (100 + SpotPriceDeviation) / 100;
                                if (orderprice > obj.stockData.UpPrice)
                                    orderprice = obj.stockData.UpPrice;
                                if (orderprice < obj.stockData.DownPrice)
                                    orderprice = obj.stockData.DownPrice;
                            }
                        }
                        
                        item.QoutPrice = true;
                        item.OrderPrice = orderprice / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                        item.QoutPrice = false;
                    }
                    // With type 13, each quote for the item resets OrderPrice to LimitPrice with
                    // no deviation applied.
                    if (SpotPriceType == 13)
                    {
                        item.QoutPrice = true;
                        item.OrderPrice = item.LimitPrice;
                        item.QoutPrice = false;
                    }
                    // Recounted over the whole list only when a quote matched a basket item.
                    StopNum= SpotStockList.Where(o => o.IsStop).Count();
                    UpNum= SpotStockList.Where(o => o.IsUp).Count();
                    DownNum = SpotStockList.Where(o => o.IsDown).Count();
                }
            }

            // Same formula as ChangeReplaceCash, recomputed on every quote, futures quotes
            // included, so futuPrice changes show up at once.
            TemplateBaseDiff= futuCode == null ? 0 : futuPrice * futuNum - (SpotStockList.Sum(o => o.LastPrice * o.ParNumber)+ReplaceCash) * spotNum / futuCode.Contract_unit;
        }

        /// <summary>
        /// Subscription list passed to ResetSubQuotation. ChooseSpotBasket rebuilds it, and
        /// ChangeContractCode appends to it.
        /// </summary>
        List<SubQuotationCode> listsubs = new List<SubQuotationCode>();
    }

}
