/*
 * Drives a basket order window that pairs a list of stock rows with an optional futures contract.
 * Filtered rows arrive through an event and get a default selection from three exclusion checks.
 * They are then subscribed for quotations, with this object as the callback. Each quote updates a
 * row's status, the halt and limit counts and, for automatically priced rows, an order price built
 * from the configured price type and deviation. Further events set the futures contract,
 * quantities and replacement cash, which feed a base difference recomputed after each of them and
 * after every quote. Settings are loaded from the server in the constructor and saved on UnInit or
 * on a stop-work event.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Passes itself to QuotationDataCenter as the IQuotaCallBack, so quotes for every subscribed
    /// code come back through OnQuotationRecevied. Selection flows both ways: from rows to the
    /// header through Item_SelectedChangeEvent, and from the header to the rows through
    /// IsAllSelected. isClick keeps these two paths from feeding into each other.
    /// </summary>
    public class SpotBasketOrderViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Count of rows flagged IsStop, recomputed in OnQuotationRecevied after each quote that
        /// matches a row. UpNum and DownNum below are counted the same way from IsUp and IsDown.
        /// </summary>
        public int StopNum
        {
            get
            {
                return _StopNum;
            }
            set
            {
                SetProperty(ref _StopNum, value);
            }
        }

        public int UpNum
        {
            get
            {
                return _UpNum;
            }
            set
            {
                SetProperty(ref _UpNum, value);
            }
        }

        public int DownNum
        {
            get
            {
                return _DownNum;
            }
            set
            {
                SetProperty(ref _DownNum, value);
            }
        }

        /// <summary>
        /// Exclusion switch for rows flagged IsStop. It is loaded from the template field IsTraded
        /// and saved back to it. ChooseSpotBasket applies it to the initial selection and
        /// DoStopSelect applies it again on demand. The two checks below work the same way for IsUp
        /// and IsDown, stored in IsCancel and IsFailure.
        /// </summary>
        public bool IsEliminateHaltCheck
        {
            get
            {
                return _IsEliminateHaltCheck;
            }
            set
            {
                SetProperty(ref _IsEliminateHaltCheck, value);
            }
        }

        public bool IsEliminateUpCheck
        {
            get
            {
                return _IsEliminateUpCheck;
            }
            set
            {
                SetProperty(ref _IsEliminateUpCheck, value);
            }
        }

        public bool IsEliminateDownCheck
        {
            get
            {
                return _IsEliminateDownCheck;
            }
            set
            {
                SetProperty(ref _IsEliminateDownCheck, value);
            }
        }

        /// <summary>
        /// Guard for the IsAllSelected setter. While true, a header value is pushed down to every
        /// row. Item_SelectedChangeEvent clears it while writing the header from the row count, so
        /// that write does not select or deselect any rows.
        /// </summary>
        private bool isClick = true;
        /// <summary>
        /// Tri-state header selection. true selects every row and false deselects every row. null
        /// means some but not all rows are selected and leaves rows untouched, even when isClick is
        /// true.
        /// </summary>
        public bool? IsAllSelected
        {
            get
            {
                return _IsAllSelected;
            }
            set
            {
                SetProperty(ref _IsAllSelected, value);
                if (isClick)
                {
                    if (IsAllSelected == false)
                    {
                        foreach (SpotBasketModel item in SpotStockList)
                        {
                            // Each row is assigned with NeedSelectedChangeEvent cleared and then
                            // restored, so the row's own selection-change flag is off only for
                            // this single assignment.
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
        /// <summary>
        /// ChooseSpotBasket replaces the whole collection with the one carried by its event. Every
        /// other member reads the current instance, so they all see the new rows after that call.
        /// </summary>
        public ObservableCollection<SpotBasketModel> SpotStockList
        {
            get
            {
                return _SpotStockList;
            }
            set
            {
                SetProperty(ref _SpotStockList, value);
            }
        }

        public int TotalNum
        {
            get
            {
                return _TotalNum;
            }
            set
            {
                SetProperty(ref _TotalNum, value);
            }
        }

        /// <summary>
        /// Number of selected rows, set when a basket loads and recounted on the dispatcher after
        /// each row selection change.
        /// </summary>
        public int ChooseNum
        {
            get
            {
                return _ChooseNum;
            }
            set
            {
                SetProperty(ref _ChooseNum, value);
            }
        }
        /// <summary>
        /// Futures value minus the basket's spot value and minus replacement cash, with both
        /// deductions scaled by spotNum over Contract_unit.
        /// </summary>
        public double TemplateBaseDiff
        {
            get { return _TemplateBaseDiff; }
            set
            {
                // Rounded to two decimals before storing, with midpoints going to even as
                // Math.Round does by default. For example, 1133.3333 is stored as 1133.33.
                value = Math.Round(value, 2);
                SetProperty(ref _TemplateBaseDiff, value);
            }
        }

        /// <summary>
        /// Settings template. The new instance is replaced by the one loaded from the server in the
        /// constructor, and SaveSetConfig writes it back under configtype.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.CT_OrderSpotBasket;
        /// <summary>
        /// Copies the saved exclusions, price type and deviation into the view model before
        /// subscribing. This way the first basket and its first quotes already use them. Every
        /// subscription made here is removed again in UnInit.
        /// </summary>
        public SpotBasketOrderViewModel()
        {
            //读取配置
            st = SetupTemplateHelper.LoadFromServer(configtype);

            IsEliminateHaltCheck = st.IsTraded;
            IsEliminateUpCheck = st.IsCancel;
            IsEliminateDownCheck = st.IsFailure;

            SpotPriceType = st.SpotPriceType;
            SpotPriceDeviation = st.SpotPriceDeviation;

            //监听现货事件
            EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotBasketEventArg>>().Subscribe(ChooseSpotBasket);
            EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotPriceTypeEventArg>>().Subscribe(ChangeSpotPriceType);
            EventAggregator.GetEvent<PubSubEvent<ChangeOrderReplaceCashEventArg>>().Subscribe(ChangeReplaceCash);
            EventAggregator.GetEvent<PubSubEvent<FutuSpotOrderChangeContractCodeEventArg>>().Subscribe(ChangeContractCode);

            //监听强制关闭或重启事件，强制保存当前设置
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Saves settings first, then detaches the five handlers the constructor attached, and only
        /// then runs the base teardown.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();

            //取消监听现货事件
            EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotBasketEventArg>>().Unsubscribe(ChooseSpotBasket);
            EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotPriceTypeEventArg>>().Unsubscribe(ChangeSpotPriceType);
            EventAggregator.GetEvent<PubSubEvent<ChangeOrderReplaceCashEventArg>>().Unsubscribe(ChangeReplaceCash);
            EventAggregator.GetEvent<PubSubEvent<FutuSpotOrderChangeContractCodeEventArg>>().Unsubscribe(ChangeContractCode);

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }

        /// <summary>
        /// 加载筛选后的现货数据
        /// </summary>
        /// <param name="arg"></param>
        public void ChooseSpotBasket(SelectedOrderSpotBasketEventArg arg)
        {
            // The event's collection is used by reference, not copied, so rows keep the state they
            // arrived with apart from IsSelected, which is set below.
            SpotStockList = arg.ChooseSpotBaskets;
            isLoad = true;
            foreach (SpotBasketModel item in SpotStockList)
            {
                // Rows that meet an enabled exclusion start deselected. Every row gets the
                // selection and quantity handlers, so later toggles refresh the count and
                // aggregates.
                if (IsEliminateHaltCheck && item.IsStop || IsEliminateUpCheck && item.IsUp || IsEliminateDownCheck && item.IsDown)
                    item.IsSelected = false;
                else
                    item.IsSelected = true;
                item.SelectedChangeEvent += Item_SelectedChangeEvent;
                item.NumChangeEvent += Item_NumChangeEvent;
            }

            // The subscription list is rebuilt from scratch: the futures contract comes first when
            // one is set, then one entry per row. Example: a contract plus 50 rows gives 51
            // entries. ResetSubQuotation receives this object as the callback, so quotes for these
            // codes arrive in OnQuotationRecevied.
            listsubs = new List<SubQuotationCode>();
            if (futuCode != null)
            {
                listsubs.Add(new SubQuotationCode { Code = futuCode.Contract_code, ExchangeNo = futuCode.Exchange_no, StockCodeNo = futuCode.Contrc_code_no });
            }
            foreach (SpotBasketModel item in SpotStockList)
            {
                listsubs.Add(new SubQuotationCode { Code = item.StockCode, ExchangeNo = item.ExchangeNo, StockCodeNo = item.StockCodeNo });
            }
            QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
            isLoad = false;
            // Counts are taken after the initial selection above. Example: 10 rows, 2 of them
            // flagged IsStop with the halt check on, give TotalNum 10 and ChooseNum 8.
            TotalNum = SpotStockList.Count;
            ChooseNum = SpotStockList.Where(o => o.IsSelected).Count();
        }

        /// <summary>
        /// Must be called with the view's grid before any row quantity changes, because
        /// Item_NumChangeEvent calls GridView.CalculateAggregates without a null check.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            GridView = grid;
        }

        /// <summary>
        /// Recounts the selection on the dispatcher and derives the header state from the result.
        /// Example: with 10 rows, 3 selected gives IsAllSelected null, 0 selected gives false and
        /// 10 selected gives true. isClick is cleared around each write so the header setter does
        /// not push the value back into the rows, then restored right away.
        /// </summary>
        void Item_SelectedChangeEvent(object sender, SpotBasketModelEventArg e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ChooseNum = SpotStockList.Where(o => o.IsSelected).Count();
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

        /// <summary>
        /// Refreshes grid totals on the dispatcher when a row quantity changes. It depends on
        /// GridView having been set through SetRadGridView.
        /// </summary>
        void Item_NumChangeEvent(object sender, SpotBasketModelEventArg e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    GridView.CalculateAggregates();
                }));
        }

        /// <summary>
        /// Price source for automatic order prices, plus a percentage deviation applied to that
        /// source. Values 1 to 12 have their own cases and any other value takes the default
        /// branch. Both are loaded from the template, replaced by ChangeSpotPriceType and saved by
        /// SaveSetConfig.
        /// </summary>
        int SpotPriceType;
        double SpotPriceDeviation;
        /// <summary>
        /// Applies a new price type and deviation to every row at once, using each row's last
        /// cached quotation. It also turns AutoPrice on for all rows so OnQuotationRecevied keeps
        /// repricing them on later quotes. Rows with no cached quotation or no stock data keep
        /// their price until a quote arrives. This pass does not check IsPopup. The pricing steps
        /// mirror those in OnQuotationRecevied, so the two must change together.
        /// </summary>
        public void ChangeSpotPriceType(SelectedOrderSpotPriceTypeEventArg arg)
        {
            SpotPriceType = arg.SpotPriceType;
            SpotPriceDeviation = arg.SpotPriceDeviation;
            foreach (SpotBasketModel item in SpotStockList)
            {
                item.AutoPrice = true;
                QuotationData qd = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                if (qd != null && qd.stockData != null)
                {
                    string prompt = "";
                    // Quote prices are integers counted in PriceUnit steps, and a PriceUnit of
                    // zero is replaced by 1000. Example: UpPrice 11000 with PriceUnit 0 gives
                    // MaxPrice 11.0. Comparisons and clamping below stay in raw units, and only
                    // the final OrderPrice is divided.
                    item.MaxPrice = (double)qd.stockData.UpPrice / (qd.stockData.PriceUnit == 0 ? 1000 : qd.stockData.PriceUnit);
                    item.MinPrice = (double)qd.stockData.DownPrice / (qd.stockData.PriceUnit == 0 ? 1000 : qd.stockData.PriceUnit);
                    double price = 0;
                    // && binds tighter than ||, so this reads: halted, or last price equal to a
                    // non-zero up or down limit. Such rows skip the price type and the deviation
                    // and take the last price, or the previous close when the last price is zero.
                    if (qd.stockData.StopFlag == 1 || qd.stockData.NewPrice == qd.stockData.UpPrice && qd.stockData.NewPrice != 0 || qd.stockData.NewPrice == qd.stockData.DownPrice && qd.stockData.NewPrice != 0)
                    {
                        item.RemarkInfo = "涨停、跌停、停牌证券委托价格取最新价（或昨收价）";
                        price = qd.stockData.NewPrice == 0 ? qd.stockData.PrevClose : qd.stockData.NewPrice;
                    }
                    else
                    {
                        // Cases 1 to 5 take SellPrice5 down to SellPrice1, case 6 takes NewPrice,
                        // and cases 7 to 11 take BuyPrice1 up to BuyPrice5. Case 12 walks the
                        // book, and any other value takes NewPrice, falling back to PrevClose.
                        // prompt names the chosen source so the remark can say which one was zero.
                        switch (SpotPriceType)
                        {
                            case 1:
                                prompt = "卖五价";
                                price = qd.stockData.SellPrice5;
                                break;
                            case 2:
                                prompt = "卖四价";
                                price = qd.stockData.SellPrice4;
                                break;
                            case 3:
                                prompt = "卖三价";
                                price = qd.stockData.SellPrice3;
                                break;
                            case 4:
                                prompt = "卖二价";
                                price = qd.stockData.SellPrice2;
                                break;
                            case 5:
                                prompt = "卖一价";
                                price = qd.stockData.SellPrice1;
                                break;
                            case 6:
                                prompt = "最新价";
                                price = qd.stockData.NewPrice;
                                break;
                            case 7:
                                prompt = "买一价";
                                price = qd.stockData.BuyPrice1;
                                break;
                            case 8:
                                prompt = "买二价";
                                price = qd.stockData.BuyPrice2;
                                break;
                            case 9:
                                prompt = "买三价";
                                price = qd.stockData.BuyPrice3;
                                break;
                            case 10:
                                prompt = "买四价";
                                price = qd.stockData.BuyPrice4;
                                break;
                            case 11:
                                prompt = "买五价";
                                price = qd.stockData.BuyPrice5;
                                break;
                            case 12:
                                {
                                    // Walks the book on the side chosen by Direction: 1 uses sell
                                    // levels and any other value uses buy levels. It stops at the
                                    // first level where the cumulative count reaches OrderNumber
                                    // and takes that level's price, falling back to the nearest
                                    // earlier non-zero level. Example: OrderNumber 500, SellCount1
                                    // 200 and SellCount2 400 give 200 < 500, then 400 >= 300, so
                                    // SellPrice2 is used, or SellPrice1 if SellPrice2 is zero.
                                    // Beyond level four, level five is used whatever its count.
                                    prompt = "盘口价";
                                    if (item.Direction == 1)
                                    {
                                        if (qd.stockData.SellCount1 >= item.OrderNumber)
                                        {
                                            price = qd.stockData.SellPrice1;
                                        }
                                        else if (qd.stockData.SellCount2 >= item.OrderNumber - qd.stockData.SellCount1)
                                        {
                                            price = qd.stockData.SellPrice2 != 0 ? qd.stockData.SellPrice2 : qd.stockData.SellPrice1;
                                        }
                                        else if (qd.stockData.SellCount3 >= item.OrderNumber - qd.stockData.SellCount1 - qd.stockData.SellCount2)
                                        {
                                            price = qd.stockData.SellPrice3 != 0 ? qd.stockData.SellPrice3 : qd.stockData.SellPrice2 != 0 ? qd.stockData.SellPrice2 : qd.stockData.SellPrice1;
                                        }
                                        else if (qd.stockData.SellCount4 >= item.OrderNumber - qd.stockData.SellCount1 - qd.stockData.SellCount2 - qd.stockData.SellCount3)
                                        {
                                            price = qd.stockData.SellPrice4 != 0 ? qd.stockData.SellPrice4 : qd.stockData.SellPrice3 != 0 ? qd.stockData.SellPrice3 : qd.stockData.SellPrice2 != 0 ? qd.stockData.SellPrice2 : qd.stockData.SellPrice1;
                                        }
                                        else
                                        {
                                            price = qd.stockData.SellPrice5 != 0 ? qd.stockData.SellPrice5 : qd.stockData.SellPrice4 != 0 ? qd.stockData.SellPrice4 : qd.stockData.SellPrice3 != 0 ? qd.stockData.SellPrice3 : qd.stockData.SellPrice2 != 0 ? qd.stockData.SellPrice2 : qd.stockData.SellPrice1;
                                        }
                                    }
                                    else
                                    {
                                        if (qd.stockData.BuyCount1 >= item.OrderNumber)
                                        {
                                            price = qd.stockData.BuyPrice1;
                                        }
                                        else if (qd.stockData.BuyCount2 >= item.OrderNumber - qd.stockData.BuyCount1)
                                        {
                                            price = qd.stockData.BuyPrice2 != 0 ? qd.stockData.BuyPrice2 : qd.stockData.BuyPrice1;
                                        }
                                        else if (qd.stockData.BuyCount3 >= item.OrderNumber - qd.stockData.BuyCount1 - qd.stockData.BuyCount2)
                                        {
                                            price = qd.stockData.BuyPrice3 != 0 ? qd.stockData.BuyPrice3 : qd.stockData.BuyPrice2 != 0 ? qd.stockData.BuyPrice2 : qd.stockData.BuyPrice1;
                                        }
                                        else if (qd.stockData.BuyCount4 >= item.OrderNumber - qd.stockData.BuyCount1 - qd.stockData.BuyCount2 - qd.stockData.BuyCount3)
                                        {
                                            price = qd.stockData.BuyPrice4 != 0 ? qd.stockData.BuyPrice4 : qd.stockData.BuyPrice3 != 0 ? qd.stockData.BuyPrice3 : qd.stockData.BuyPrice2 != 0 ? qd.stockData.BuyPrice2 : qd.stockData.BuyPrice1;
                                        }
                                        else
                                        {
                                            price = qd.stockData.BuyPrice5 != 0 ? qd.stockData.BuyPrice5 : qd.stockData.BuyPrice4 != 0 ? qd.stockData.BuyPrice4 : qd.stockData.BuyPrice3 != 0 ? qd.stockData.BuyPrice3 : qd.stockData.BuyPrice2 != 0 ? qd.stockData.BuyPrice2 : qd.stockData.BuyPrice1;
                                        }
                                    }
                                    break;
                                }
                            default:
                                prompt = "最新价";
                                price = qd.stockData.NewPrice == 0 ? qd.stockData.PrevClose : qd.stockData.NewPrice;
                                break;
                        }
                        // A zero price falls back to the last price, then to the previous close,
                        // and RemarkInfo records why. No deviation or clamp is applied on this
                        // path. The inner branch is reached from case 6 with a zero last price, or
                        // from the default branch when the previous close is zero as well.
                        if (price == 0)
                        {
                            if (qd.stockData.NewPrice == 0 && prompt == "最新价")
                            {
                                price = qd.stockData.PrevClose;
                                item.RemarkInfo = "最新价为零，委托价取昨收价";
                            }
                            else
                            {
                                price = qd.stockData.NewPrice != 0 ? qd.stockData.NewPrice : qd.stockData.PrevClose;
                                item.RemarkInfo = prompt + "为零，委托价取最新价（或昨收价）";
                            }
                        }
                        else
                        {
                            item.RemarkInfo = "";
                            // The deviation is a percentage of the raw price, and the result is
                            // clamped to the limits in the same raw units. Example: 10000 with
                            // deviation 1.5 gives 10150, and with UpPrice 10100 it is cut to
                            // 10100. A negative deviation lowers the price and can reach DownPrice
                            // instead.
                            price = price * (100 + SpotPriceDeviation) / 100;
                            if (price > qd.stockData.UpPrice)
                            {
                                price = qd.stockData.UpPrice;
                            }
                            if (price < qd.stockData.DownPrice)
                            {
                                price = qd.stockData.DownPrice;
                            }
                        }
                    }
                    // QoutPrice is true only while OrderPrice is written here and is lowered right
                    // after, so the row sees the flag set exactly during this change.
                    item.QoutPrice = true;
                    item.OrderPrice = (double)price / (qd.stockData.PriceUnit == 0 ? 1000 : qd.stockData.PriceUnit);
                    item.QoutPrice = false;
                }
            }
        }

        /// <summary>
        /// Replacement cash from ChangeReplaceCash. It is deducted in the base difference with the
        /// same spotNum over Contract_unit scaling as the spot value.
        /// </summary>
        double ReplaceCash = 0;
        /// <summary>
        /// 更改替代资金
        /// </summary>
        /// <param name="arg"></param>
        public void ChangeReplaceCash(ChangeOrderReplaceCashEventArg arg)
        {
            ReplaceCash = arg.ReplaceCash;
            // Base difference = futuPrice times futuNum, minus the sum of LastPrice times
            // ParNumber times spotNum over Contract_unit, minus ReplaceCash times spotNum over
            // Contract_unit; it is 0 with no contract. Example: futures 4000 times 2, spot sum
            // 1,000,000, spotNum 2, Contract_unit 300 and cash 30,000 give 8000 - 6666.67 - 200 =
            // 1133.33. The same expression appears in ChangeContractCode and OnQuotationRecevied.
            TemplateBaseDiff = futuCode == null ? 0 : futuPrice * futuNum - SpotStockList.Sum(o => o.LastPrice * o.ParNumber) * spotNum / futuCode.Contract_unit - ReplaceCash * spotNum / futuCode.Contract_unit;
        }
        /// <summary>
        /// The contract, its quantity, the basket multiplier and the contract's last price all feed
        /// TemplateBaseDiff. futuPrice is set only by futures quotes, so after a contract change it
        /// keeps the previous contract's value until a quote for the new one arrives.
        /// </summary>
        ContractCodeInfo futuCode = null;
        double futuNum = 0, spotNum = 0, futuPrice = 0;
        /// <summary>
        /// A null contract clears futuCode and returns before the quantities and TemplateBaseDiff
        /// are touched, so the old difference stays until the next quote sets it to 0. A contract
        /// that differs in code or exchange is appended to listsubs and the whole list is
        /// resubscribed. The same contract again only updates the quantities and the difference.
        /// </summary>
        public void ChangeContractCode(FutuSpotOrderChangeContractCodeEventArg arg)
        {
            if (arg.CodeInfo == null)
            {
                //此种情况不需要处理
                futuCode = null;
                return;
            }
            else
            {
                if (futuCode == null || futuCode.Contract_code != arg.CodeInfo.Contract_code || futuCode.Exchange_no != arg.CodeInfo.Exchange_no)
                {
                    futuCode = arg.CodeInfo;
                    // Earlier contract entries stay in listsubs, because only ChooseSpotBasket
                    // rebuilds the list.
                    listsubs.Add(new SubQuotationCode { Code = futuCode.Contract_code, ExchangeNo = futuCode.Exchange_no, StockCodeNo = futuCode.Contrc_code_no });
                    QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
                }
            }
            futuNum = arg.CodeNum;
            spotNum = arg.SpotNum;
            TemplateBaseDiff = futuCode == null ? 0 : futuPrice * futuNum - SpotStockList.Sum(o => o.LastPrice * o.ParNumber) * spotNum / futuCode.Contract_unit - ReplaceCash * spotNum / futuCode.Contract_unit;
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public void SaveSetConfig()
        {
            //保存配置
            st.IsTraded = IsEliminateHaltCheck;
            // Each call writes the whole template back. The three checks map onto IsTraded,
            // IsCancel and IsFailure, the same fields the constructor reads.
            st.IsCancel = IsEliminateUpCheck;
            st.IsFailure = IsEliminateDownCheck;
            st.SpotPriceType = this.SpotPriceType;
            st.SpotPriceDeviation = this.SpotPriceDeviation;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// 强制保存设置
        /// </summary>
        /// <param name="obj"></param>
        void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }


        #region Prop
        /// <summary>
        /// Each command is created on first read and reused afterwards, and each one runs against
        /// whatever SpotStockList holds at that moment.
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
        /// Applies the halt exclusion only to rows flagged IsStop: with the check on they are
        /// deselected, with it off they are selected again. Other rows keep their selection, so
        /// manual choices elsewhere survive. DoUpSelect and DoDownSelect follow the same pattern
        /// for IsUp and IsDown.
        /// </summary>
        void DoStopSelect()
        {
            foreach (SpotBasketModel item in SpotStockList)
            {
                if (IsEliminateHaltCheck && item.IsStop)
                    item.IsSelected = false;
                else if (!IsEliminateHaltCheck && item.IsStop)
                    item.IsSelected = true;
            }
        }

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
        void DoUpSelect()
        {
            foreach (SpotBasketModel item in SpotStockList)
            {
                if (IsEliminateUpCheck && item.IsUp)
                    item.IsSelected = false;
                else if (!IsEliminateUpCheck && item.IsUp)
                    item.IsSelected = true;
            }
        }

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
        void DoDownSelect()
        {
            foreach (SpotBasketModel item in SpotStockList)
            {
                if (IsEliminateDownCheck && item.IsDown)
                    item.IsSelected = false;
                else if (!IsEliminateDownCheck && item.IsDown)
                    item.IsSelected = true;
            }
        }

        private int _StopNum;
        private int _UpNum;
        private int _DownNum;
        private bool _IsEliminateHaltCheck;
        private bool _IsEliminateUpCheck;
        private bool _IsEliminateDownCheck;
        /// <summary>
        /// The header starts fully selected, which matches a basket in which no exclusion removes a
        /// row.
        /// </summary>
        private bool? _IsAllSelected = true;
        /// <summary>
        /// Starts as an empty collection, so the commands, the price-type handler and quote lookups
        /// run over nothing until a basket is loaded.
        /// </summary>
        private ObservableCollection<SpotBasketModel> _SpotStockList = new ObservableCollection<SpotBasketModel>();
        private ICommand _StopSelectCmd;
        private ICommand _UpSelectCmd;
        private ICommand _DownSelectCmd;
        private int _TotalNum;
        private int _ChooseNum;
        private double _TemplateBaseDiff;

        /// <summary>
        /// Codes currently subscribed for quotes. ChooseSpotBasket rebuilds the list and
        /// ChangeContractCode appends to it; each time the whole list is passed to
        /// ResetSubQuotation.
        /// </summary>
        private List<SubQuotationCode> listsubs = new List<SubQuotationCode>();
        #endregion
        #region IQuotaCallBack 成员

        /// <summary>
        /// isLoad is true only while ChooseSpotBasket sets up rows and subscribes. GridView is set
        /// by SetRadGridView.
        /// </summary>
        bool isLoad = false;
        RadGridView GridView;
        /// <summary>
        /// A quote matching the futures contract by code and exchange only updates futuPrice. Any
        /// other quote is matched to a row by StockCode and ExchangeNo, not StockCodeNo. A matched
        /// row gets its last price, change, status flags and counts updated, plus the order price
        /// for auto-priced rows. Unmatched quotes change nothing except the base difference, which
        /// is recomputed on every call.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (futuCode != null && obj.Code == futuCode.Contract_code && obj.ExchangeNo == futuCode.Exchange_no)
            {
                futuPrice = obj.futuData.LastPrice;
            }
            else
            {
                SpotBasketModel spot = SpotStockList.FirstOrDefault(o => o.StockCode == obj.Code && o.ExchangeNo == obj.ExchangeNo);
                if (spot != null)
                {
                    // Last price, or the previous close when the last price is zero, divided by
                    // PriceUnit (1000 when PriceUnit is zero). Example: NewPrice 0, PrevClose
                    // 12340 and PriceUnit 0 give 12.34.
                    spot.LastPrice = (double)(obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                    spot.PriceRange = obj.stockData.Get_CalcGains();
                    //停牌
                    if (obj.stockData.StopFlag == 1)
                    {
                        // Each status sets at most one of IsStop, IsUp and IsDown, clears the
                        // others and writes the matching StockState label. The normal state clears
                        // all three.
                        spot.IsStop = true;
                        spot.IsUp = false;
                        spot.IsDown = false;
                        spot.StockState = "停牌";
                    }
                    else if (!spot.IsStop && obj.stockData.NewPrice == obj.stockData.UpPrice && obj.stockData.NewPrice != 0)
                    {
                        // The limit branches require IsStop to be false from the previous quote. A
                        // row halted on the last quote that now trades at a limit falls to the
                        // normal branch once, which clears IsStop. It is then flagged on the
                        // following quote.
                        spot.IsUp = true;
                        spot.IsStop = false;
                        spot.IsDown = false;
                        spot.StockState = "涨停";
                    }
                    else if (!spot.IsStop && obj.stockData.NewPrice == obj.stockData.DownPrice && obj.stockData.NewPrice != 0)
                    {
                        spot.IsDown = true;
                        spot.IsStop = false;
                        spot.IsUp = false;
                        spot.StockState = "跌停";
                    }
                    else
                    {
                        spot.IsStop = false;
                        spot.IsUp = false;
                        spot.IsDown = false;
                        spot.StockState = "正常";
                    }
                    // Only rows still on automatic pricing and without IsPopup are repriced. The
                    // steps repeat those in ChangeSpotPriceType, but against this quote instead of
                    // the cached one.
                    if (spot.AutoPrice && !spot.IsPopup)
                    {
                        spot.MaxPrice = (double)obj.stockData.UpPrice / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                        spot.MinPrice = (double)obj.stockData.DownPrice / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                        string prompt = "";
                        double price = 0;
                        // Same precedence as in ChangeSpotPriceType: halted, or a last price at a
                        // non-zero limit, takes the last price or the previous close, with no
                        // deviation.
                        if (obj.stockData.StopFlag == 1 || obj.stockData.NewPrice == obj.stockData.UpPrice && obj.stockData.NewPrice != 0 || obj.stockData.NewPrice == obj.stockData.DownPrice && obj.stockData.NewPrice != 0)
                        {
                            spot.RemarkInfo = "涨停、跌停、停牌证券委托价格取最新价（或昨收价）";
                            price = obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice;
                        }
                        else
                        {
                            switch (SpotPriceType)
                            {
                                case 1:
                                    prompt = "卖五价";
                                    price = obj.stockData.SellPrice5;
                                    break;
                                case 2:
                                    prompt = "卖四价";
                                    price = obj.stockData.SellPrice4;
                                    break;
                                case 3:
                                    prompt = "卖三价";
                                    price = obj.stockData.SellPrice3;
                                    break;
                                case 4:
                                    prompt = "卖二价";
                                    price = obj.stockData.SellPrice2;
                                    break;
                                case 5:
                                    prompt = "卖一价";
                                    price = obj.stockData.SellPrice1;
                                    break;
                                case 6:
                                    prompt = "最新价";
                                    price = obj.stockData.NewPrice;
                                    break;
                                case 7:
                                    prompt = "买一价";
                                    price = obj.stockData.BuyPrice1;
                                    break;
                                case 8:
                                    prompt = "买二价";
                                    price = obj.stockData.BuyPrice2;
                                    break;
                                case 9:
                                    prompt = "买三价";
                                    price = obj.stockData.BuyPrice3;
                                    break;
                                case 10:
                                    prompt = "买四价";
                                    price = obj.stockData.BuyPrice4;
                                    break;
                                case 11:
                                    prompt = "买五价";
                                    price = obj.stockData.BuyPrice5;
                                    break;
                                case 12:
                                    {
                                        prompt = "盘口价";
                                        if (spot.Direction == 1)
                                        {
                                            // Sell side of the depth walk. Example: OrderNumber
                                            // 100 with SellCount1 150 is covered by the first
                                            // level, so SellPrice1 is used as is.
                                            if (obj.stockData.SellCount1 >= spot.OrderNumber)
                                            {
                                                price = obj.stockData.SellPrice1;
                                            }
                                            else if (obj.stockData.SellCount2 >= spot.OrderNumber - obj.stockData.SellCount1)
                                            {
                                                price = obj.stockData.SellPrice2 != 0 ? obj.stockData.SellPrice2 : obj.stockData.SellPrice1;
                                            }
                                            else if (obj.stockData.SellCount3 >= spot.OrderNumber - obj.stockData.SellCount1 - obj.stockData.SellCount2)
                                            {
                                                price = obj.stockData.SellPrice3 != 0 ? obj.stockData.SellPrice3 : obj.stockData.SellPrice2 != 0 ? obj.stockData.SellPrice2 : obj.stockData.SellPrice1;
                                            }
                                            else if (obj.stockData.SellCount4 >= spot.OrderNumber - obj.stockData.SellCount1 - obj.stockData.SellCount2 - obj.stockData.SellCount3)
                                            {
                                                price = obj.stockData.SellPrice4 != 0 ? obj.stockData.SellPrice4 : obj.stockData.SellPrice3 != 0 ? obj.stockData.SellPrice3 : obj.stockData.SellPrice2 != 0 ? obj.stockData.SellPrice2 : obj.stockData.SellPrice1;
                                            }
                                            else
                                            {
                                                price = obj.stockData.SellPrice5 != 0 ? obj.stockData.SellPrice5 : obj.stockData.SellPrice4 != 0 ? obj.stockData.SellPrice4 : obj.stockData.SellPrice3 != 0 ? obj.stockData.SellPrice3 : obj.stockData.SellPrice2 != 0 ? obj.stockData.SellPrice2 : obj.stockData.SellPrice1;
                                            }
                                        }
                                        else
                                        {
                                            // Buy side of the depth walk. Example: OrderNumber
                                            // 1000 with BuyCount1 300, BuyCount2 300 and BuyCount3
                                            // 500 gives 300 < 1000, then 300 < 700, then 500 >=
                                            // 400. So BuyPrice3 is used, or BuyPrice2 and then
                                            // BuyPrice1 when it is zero.
                                            if (obj.stockData.BuyCount1 >= spot.OrderNumber)
                                            {
                                                price = obj.stockData.BuyPrice1;
                                            }
                                            else if (obj.stockData.BuyCount2 >= spot.OrderNumber - obj.stockData.BuyCount1)
                                            {
                                                price = obj.stockData.BuyPrice2 != 0 ? obj.stockData.BuyPrice2 : obj.stockData.BuyPrice1;
                                            }
                                            else if (obj.stockData.BuyCount3 >= spot.OrderNumber - obj.stockData.BuyCount1 - obj.stockData.BuyCount2)
                                            {
                                                price = obj.stockData.BuyPrice3 != 0 ? obj.stockData.BuyPrice3 : obj.stockData.BuyPrice2 != 0 ? obj.stockData.BuyPrice2 : obj.stockData.BuyPrice1;
                                            }
                                            else if (obj.stockData.BuyCount4 >= spot.OrderNumber - obj.stockData.BuyCount1 - obj.stockData.BuyCount2 - obj.stockData.BuyCount3)
                                            {
                                                price = obj.stockData.BuyPrice4 != 0 ? obj.stockData.BuyPrice4 : obj.stockData.BuyPrice3 != 0 ? obj.stockData.BuyPrice3 : obj.stockData.BuyPrice2 != 0 ? obj.stockData.BuyPrice2 : obj.stockData.BuyPrice1;
                                            }
                                            else
                                            {
                                                price = obj.stockData.BuyPrice5 != 0 ? obj.stockData.BuyPrice5 : obj.stockData.BuyPrice4 != 0 ? obj.stockData.BuyPrice4 : obj.stockData.BuyPrice3 != 0 ? obj.stockData.BuyPrice3 : obj.stockData.BuyPrice2 != 0 ? obj.stockData.BuyPrice2 : obj.stockData.BuyPrice1;
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    prompt = "最新价";
                                    price = obj.stockData.NewPrice == 0 ? obj.stockData.PrevClose : obj.stockData.NewPrice;
                                    break;
                            }

                            // A zero price from the chosen level falls back to the last price,
                            // then to the previous close, and a remark is written. The last-price
                            // remark here is built from prompt and reads the same as the fixed
                            // text in ChangeSpotPriceType.
                            if (price == 0)
                            {
                                if (obj.stockData.NewPrice == 0 && prompt == "最新价")
                                {
                                    price = obj.stockData.PrevClose;
                                    spot.RemarkInfo = prompt + "为零，委托价取昨收价";
                                }
                                else
                                {
                                    price = obj.stockData.NewPrice != 0 ? obj.stockData.NewPrice : obj.stockData.PrevClose;
                                    spot.RemarkInfo = prompt + "为零，委托价取最新价（或昨收价）";
                                }
                            }
                            else
                            {
                                spot.RemarkInfo = "";
                                // Deviation and clamping stay in raw units. A price clamped to
                                // UpPrice therefore equals MaxPrice once divided by the same unit.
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
                        spot.QoutPrice = true;
                        spot.OrderPrice = (double)price / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                        spot.QoutPrice = false;
                    }
                    // Counts run over all rows after each matched quote, so they reflect every
                    // row's latest flags, not just this row's.
                    StopNum = SpotStockList.Where(o => o.IsStop).Count();
                    UpNum = SpotStockList.Where(o => o.IsUp).Count();
                    DownNum = SpotStockList.Where(o => o.IsDown).Count();
                }
            }
            // Recomputed on every quote, futures or spot, because both futuPrice and each row's
            // LastPrice feed the difference. The result stays 0 while no contract is set.
            TemplateBaseDiff = futuCode == null ? 0 : futuPrice * futuNum - SpotStockList.Sum(o => o.LastPrice * o.ParNumber) * spotNum / futuCode.Contract_unit - ReplaceCash * spotNum / futuCode.Contract_unit;
        }
        #endregion
    }
}
