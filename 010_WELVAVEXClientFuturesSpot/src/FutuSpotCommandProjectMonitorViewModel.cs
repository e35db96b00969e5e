/*
 * Shows a live grid of futures-against-stock-basket hedging plans and flags each plan whose
 * spreads and basket ratios meet its reminder thresholds. The constructor sends two asynchronous
 * queries, one for hedging combinations and one for stock baskets. The shared counter `count`
 * makes the plan query wait until both replies have arrived. Each plan reply then triggers one
 * basket-composition query per plan and subscribes quotes for futures, components and three index
 * codes. A 5-second timer and `OnQuotationRecevied` meet in `CalcProject`, which reads the stored
 * index prices and the latest quotes, recomputes every plan and re-sorts the grid.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// View model for the plan monitor grid; it also receives quote pushes through IQuotaCallBack
    /// so it can keep the latest index prices.
    /// </summary>
    public class FutuSpotCommandProjectMonitorViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Bound list of monitored plans; `CalcProject` replaces it with a new sorted collection on
        /// each pass instead of editing it in place.
        /// </summary>
        ObservableCollection<FutuSpotProjectMonitorModel> _FutuSpotProjectMonitorList = new ObservableCollection<FutuSpotProjectMonitorModel>();
        public ObservableCollection<FutuSpotProjectMonitorModel> FutuSpotProjectMonitorList
        {
            get
            {
                return _FutuSpotProjectMonitorList;
            }
            set
            {
                SetProperty(ref _FutuSpotProjectMonitorList, value, () => this.FutuSpotProjectMonitorList);
            }
        }

        /// <summary>
        /// Starts as an empty model rather than null, so its ProjectMonitorNo is whatever a new
        /// model holds until the grid sets a real selection.
        /// </summary>
        FutuSpotProjectMonitorModel _SelectedFutuSpotProjectMonitor = new FutuSpotProjectMonitorModel();
        public FutuSpotProjectMonitorModel SelectedFutuSpotProjectMonitor
        {
            get
            {
                return _SelectedFutuSpotProjectMonitor;
            }
            set
            {
                SetProperty(ref _SelectedFutuSpotProjectMonitor, value, () => this.SelectedFutuSpotProjectMonitor);
            }
        }

        /// <summary>
        /// Static, so one busy flag is shared by every instance. A timer tick in any instance skips
        /// `CalcProject` while another tick still holds it.
        /// </summary>
        static int intTimer = 0;
        /// <summary>
        /// Counts outstanding basket-composition replies. It is set to the plan count and
        /// decremented once per reply or failed send, and `CalcProject` may run when it reaches
        /// zero.
        /// </summary>
        private int FutuSpotProjectMonitorCount = 0;
        /// <summary>
        /// Every code to subscribe for quotes. It is rebuilt on each plan reply and grown by the
        /// composition replies; `AddSubCode` keeps it free of duplicates.
        /// </summary>
        private List<SubQuotationCode> listsubs = new List<SubQuotationCode>();

        private DispatcherTimer timer = new DispatcherTimer();
        private List<HedgingCombinationModel> HedgingCombinationList = new List<HedgingCombinationModel>();
        private List<BasketModel> SpotBasketList = new List<BasketModel>();
        /// <summary>
        /// Number of list replies still needed before the plan query is sent: 2 for hedging
        /// combinations plus baskets, or 1 when only combinations are reloaded.
        /// </summary>
        private int count = 2;
		/// <summary>
		/// False once the first round of composition replies has been counted down. Only later
		/// rounds call `CalcProject` directly from the reply path.
		/// </summary>
		private bool isFirst = true;
        /// <summary>
        /// Latest index prices in display units, filled by `OnQuotationRecevied`: slot 0 for code
        /// 000300, slot 1 for 000016, slot 2 for 000905. Until a quote arrives a slot stays 0.
        /// </summary>
        private List<double> prices = new List<double> { 0, 0, 0 };

        /// <summary>
        /// Sends both list queries at once; their replies arrive in either order and `count` starts
        /// at 2 so the second one triggers the plan query. The timer recomputes the grid every 5
        /// seconds from then on.
        /// </summary>
        public FutuSpotCommandProjectMonitorViewModel()
        {
            GetHedgingCombinationList();
			GetSpotBasketList();

            timer.Interval = new TimeSpan(0, 0, 5);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Stops and releases the timer so no further ticks call `CalcProject` after the view is
        /// torn down.
        /// </summary>
        public override void UnInit()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }

            base.UnInit();
        }

        /// <summary>
        /// Clears and reloads the hedging combinations, which supply the names shown in each plan
        /// row.
        /// </summary>
        private void GetHedgingCombinationList()
        {
            HedgingCombinationList = new List<HedgingCombinationModel>();

            //构造请求
            var r = OperatorManager.Instance.GetOperatorInfo();
            var dto = new ReqFuncpubL_19_304DTO(r.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            // int.Parse throws FormatException if OperatorAccount is not numeric, and then no
            // request is sent.
            dto.query_opor_no = int.Parse(r.OperatorAccount); //操作员帐户
            dto.comm_trd_type = 0;

            String errinfo;
            r.TradeLogic.AsyncSend(dto, out errinfo, req_OnHedgingCombinationReceviedCallBack, 5000);
        }

        /// <summary>
        /// Turns each returned row into a HedgingCombinationModel, keyed by row_id. Plans later
        /// match on that key through their hedg_no.
        /// </summary>
        void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches this handler from the request's event before the reply is processed.
            req.OnReceviedCallBack -= req_OnHedgingCombinationReceviedCallBack;

            if (req.IsSuccess)
            {
                List<FuncpubL_19_304Model> listModels = UserClient.GetFuncpubL_19_304Models(req, unpacker);

                foreach (var item in listModels)
                {
                    HedgingCombinationModel model = new HedgingCombinationModel();
                    model.HedgingCombinationNo = item.row_id;
                    model.HedgingCombinationName = item.hedg_name;
                    model.FutuProduct = item.futu_order_pd_no;
                    model.FutuAccount = item.futu_asset_acco_no;
                    model.FutuExchangeGroup = item.futu_exch_group_no;
                    model.SpotProduct = item.secu_order_pd_no;
                    model.SpotAccount = item.secu_asset_acco_no;
                    model.SpotExchangeGroup = item.secu_exch_group_no;

                    HedgingCombinationList.Add(model);
                }

                // The plan query depends on both lists being loaded. Whichever list reply brings
                // `count` to 0 sends it; a failed reply leaves `count` unchanged, so the plan
                // query is not sent.
                count--;
                if (count == 0)
                {
                    GetCommandProjectMonitor();
                }
            }
        }

        /// <summary>
        /// Loads stock baskets into SpotBasketList. The list is not cleared here, so callers that
        /// reload it empty it first, as DoRefresh does.
        /// </summary>
        private void GetSpotBasketList()
        {
            //构造请求
            var r = OperatorManager.Instance.GetOperatorInfo();
            var dto = new ReqFunctdsecuL_1_14DTO(r.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.row_count = -1;

            String errinfo;
            r.TradeLogic.AsyncSend(dto, out errinfo, req_OnSpotBasketReceviedCallBack, 5000);
        }

        void req_OnSpotBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotBasketReceviedCallBack;

            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_14Model> listQueryModel = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                Operator r = OperatorManager.Instance.GetOperatorInfo();

                foreach (FunctdsecuL_1_14Model model in listQueryModel)
                {
                    // Rows with basket_status "2" or weight_type 2 are skipped and never reach
                    // SpotBasketList.
                    if (model.basket_status == "2" || model.weight_type == 2)
                    {//注销 过期 和名义组合权重不实体
                        continue;
                    }
                    // A basket with is_public 2 is kept only when its opor_no equals the current
                    // operator's number. For example, operator 7 keeps its own basket with
                    // is_public 2 and skips one owned by operator 9.
                    if (model.is_public == 2 && model.opor_no != r.CommonDTO.operator_no)
                    {//非公有实体篮子且不是自己发的
                        continue;
                    }

                    BasketModel mInfo = new BasketModel();
                    mInfo.BasketName = model.basket_name;
                    mInfo.BasketId = model.basket_id;
                    mInfo.BasketStatus = model.basket_status;
                    mInfo.CompoCount = model.compos_count;
                    mInfo.Ispublic = model.is_public;
                    mInfo.OporNo = model.opor_no;
                    mInfo.WeightType = model.weight_type;
                    // cash_replace_amt is stored per basket. `CalcProject` multiplies it by the
                    // basket count and divides by the contract unit when it computes the arbitrage
                    // and spread values.
                    mInfo.ReplenishmentCash = model.cash_replace_amt;

                    SpotBasketList.Add(mInfo);
                }

                count--;
                if (count == 0)
                {
                    GetCommandProjectMonitor();
                }
            }
        }

        /// <summary>
        /// Queries the operator's monitoring plans; it is only called once the lists that supply
        /// basket and combination names are loaded.
        /// </summary>
        private void GetCommandProjectMonitor()
        {
            //构造请求
            var r = OperatorManager.Instance.GetOperatorInfo();
            var dto = new ReqFuncpubL_19_404DTO(r.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.query_opor_no = int.Parse(r.OperatorAccount); //操作员帐户
            dto.comm_trd_type = 0;

            String errinfo;
            r.TradeLogic.AsyncSend(dto, out errinfo, req_OnProjectMonitorReceviedCallBack, 5000);
        }

        /// <summary>
        /// Builds one row per plan, resolving names from the two cached lists. A name missing from
        /// either list shows as "" and a missing cash amount as 0. It also collects the quote
        /// subscriptions and then asks for each plan's basket components.
        /// </summary>
        void req_OnProjectMonitorReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnProjectMonitorReceviedCallBack;

            if (req.IsSuccess)
            {
                // Subscriptions are rebuilt from scratch, so codes of plans that no longer exist
                // are dropped on the next ResetSubQuotation.
                listsubs = new List<SubQuotationCode>();

                List<FuncpubL_19_404Model> listModels = UserClient.GetFuncpubL_19_404Models(req, unpacker);
                List<FutuSpotProjectMonitorModel> Infos = new List<FutuSpotProjectMonitorModel>();

                foreach (var item in listModels)
                {
                    // Each lookup runs twice, once for the null test and once for the value. The
                    // results match because neither cached list changes between the two calls.
                    FutuSpotProjectMonitorModel mInfo = new FutuSpotProjectMonitorModel
                    {
                        BasketNum = item.basket_qty,  // 股票篮子数量
                        SpotBasket = item.basket_id,
                        SpotBasketName = SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id) == null ? "" : SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id).BasketName, // 股票篮子
                        FuturesContract = item.contrc_code_no, //期货合约码
                        ContractCode = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no) == null ? "" : DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no).Contract_code,
                        ContractNum = item.futu_qty, // 合约数量
                        HedgingCombination = item.hedg_no,
                        HedgingCombinationName = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no) == null ? "" : HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no).HedgingCombinationName, // 对冲组合
                        MonitorType = item.plan_type,  //监控类型
                        MonitorTypeName = item.plan_type == 1 ? "建仓监控" : "平仓监控",
                        ProjectMonitorNo = item.row_id,
                        CashReplaceAmt = SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id) == null ? 0 : SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id).ReplenishmentCash, //折算现金
                        SpotPriceDeviation = item.price_offset, //现货篮子报价偏差
                        FutuPriceDeviation = item.futu_price_offset,//期货报价偏差
                        RemindBasketsBaseDiff = item.template_base_diff,//提示篮子价差
                        RemindSpotDownRatio = item.down_value_ratio, //提示现货跌停市值比率
                        RemindSpotStopRatio = item.stop_value_ratio,//提示现货停牌市值比率
                        RemindSpotUpRatio = item.up_value_ratio, //提示现货涨停市值比率
                        RemindNominalBaseDiff = item.target_base_diff,//提示名义价差
                        RemindPanKou = item.hedging_pankou,//提示对冲盘口套利
                    };

                    Infos.Add(mInfo);

                    // The contract code picks the label in the same order `CalcProject` uses to
                    // pick a prices slot: "IF" first, then "IH", then "IC", either case. A code
                    // with none of them keeps no label but is still subscribed.
                    ContractCodeInfo info = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no);
                    if (info != null)
                    {
                        if (info.Contract_code.Contains("IF") || info.Contract_code.Contains("if"))
                        {
                            mInfo.UnderlyingIndex = "沪深300";
                        }
                        else if (info.Contract_code.Contains("IH") || info.Contract_code.Contains("ih"))
                        {
                            mInfo.UnderlyingIndex = "上证50";
                        }
                        else if (info.Contract_code.Contains("IC") || info.Contract_code.Contains("ic"))
                        {
                            mInfo.UnderlyingIndex = "中证500";
                        }
                        AddSubCode(item.contrc_code_no, info.Contract_code, info.Exchange_no);
                    }
                }

                // The three index codes are subscribed on exchange 1 so `OnQuotationRecevied` can
                // fill prices. A code not found in the map is subscribed with StockCodeNo 0.
                AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo, "000300", 1);
                AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, "000905", 1);
                AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, "000016", 1);

                // The bound collection and the subscription reset run on the UI thread. Invoke
                // waits for them, so the count read right after sees the new list.
                this.Dispatcher.Invoke(() =>
                {
                    FutuSpotProjectMonitorList = new ObservableCollection<FutuSpotProjectMonitorModel>(Infos.OrderBy(o => o.ProjectMonitorNo).ToList());

                    QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
                });

                // One composition reply is expected per plan. With no plans no request is sent,
                // and isFirst stays unchanged.
                FutuSpotProjectMonitorCount = FutuSpotProjectMonitorList.Count;
                //停牌 涨停 跌停
                foreach (var item in FutuSpotProjectMonitorList)
                {
                    // One composition request goes out per plan row, even when several rows share
                    // a basket; each reply fills every row with that basket.
                    Operator r3 = OperatorManager.Instance.GetOperatorInfo();
                    var dto3 = new ReqFunctdsecuL_1_24DTO(r3.CommonDTO);
                    dto3.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto3.CommonDTO.func_code);
                    dto3.basket_id = item.SpotBasket;
                    dto3.row_count = -1;

                    String errstr3;
                    // If the send itself fails, no reply will come, so the counter is decremented
                    // here to keep the zero check reachable.
                    if (!r3.TradeLogic.AsyncSend(dto3, out errstr3, req_OnGetComposStockReceviedCallBack, 5000))
                    {
                        FutuSpotProjectMonitorCount--;
                        if (FutuSpotProjectMonitorCount == 0)
                        {
                            if (!isFirst)
                            {
                                CalcProject();
                            }
                            isFirst = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns one basket's component rows into FutuSpotBasketStockModel items. The items are
        /// attached to every plan using that basket and their codes are added to the subscriptions.
        /// </summary>
        void req_OnGetComposStockReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnGetComposStockReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_24Model> listModels = TrdSecuPublic.GetFunctdsecuL_1_24Models(req, unpacker);
                List<FutuSpotBasketStockModel> infos = new List<FutuSpotBasketStockModel>();
                ulong basketid = 0;
                foreach (var item in listModels)
                {
                    // Rows with stock code 0 or a code unknown to the map are dropped. If every
                    // row is dropped, basketid stays 0 and the lookup below matches only plans
                    // whose basket id is 0.
                    if (item.stock_code_no != 0 && DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no) != null)
                    {
                        // The basket id is taken from the kept rows. All rows of one reply are
                        // treated as one basket, and the last kept row decides it.
                        basketid = item.basket_id;
                        FutuSpotBasketStockModel model = new FutuSpotBasketStockModel();
                        model.StockCodeNo = item.stock_code_no;
                        model.StockCode = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no).StockCode;
                        model.ExchangeNo = item.exch_no;
                        model.ParNum = item.compos_qty;
                        model.IsStop = false;
                        model.IsUp = false;
                        model.IsDown = false;
                        infos.Add(model);
                        AddSubCode(model.StockCodeNo, model.StockCode, model.ExchangeNo);
                    }
                }

                foreach (var item in FutuSpotProjectMonitorList)
                {
                    if (item.SpotBasket == basketid)
                    {
                        // Plans with the same basket share this one list object, so `CalcProject`
                        // updating its items updates them for all such plans.
                        item.SpotBasketStockList = infos;
                    }
                }
                // Re-subscribes the whole accumulated list so the new component codes start
                // receiving quotes.
                QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
            }

            // Runs whether the reply succeeded or not, so a failed reply still counts as answered.
            FutuSpotProjectMonitorCount--;
            if (FutuSpotProjectMonitorCount == 0)
            {
                if (!isFirst)
                {
                    // After the first round, a completed reload recomputes the grid at once
                    // instead of waiting up to 5 seconds for the timer.
                    this.Dispatcher.Invoke(() => CalcProject());
                }
                isFirst = false;
            }
        }

        /// <summary>
        /// Adds a subscription only when no entry has the same number, code and exchange. For
        /// example, two plans on one futures contract add it once.
        /// </summary>
        private void AddSubCode(int CodeNo, string Code, int ExchangeNo)
        {
            SubQuotationCode subcode = listsubs.FirstOrDefault(o => o.StockCodeNo == CodeNo && o.Code == Code && o.ExchangeNo == ExchangeNo);
            if (subcode == null)
            {
                listsubs.Add(new SubQuotationCode
                {
                    Code = Code,
                    ExchangeNo = ExchangeNo,
                    StockCodeNo = CodeNo,
                });
            }
        }

        /// <summary>
        /// Exchange returns the previous value: 0 means the flag was free and is now taken, so
        /// `CalcProject` runs; 1 means a run is in progress and this tick is skipped. The flag is
        /// released afterwards, but if `CalcProject` throws it stays at 1 and later ticks keep
        /// skipping.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                CalcProject();
                Interlocked.Exchange(ref intTimer, 0);
            }
        }

        /// <summary>
        /// Recomputes every plan from the latest quotes, sets NeedRemind, then rebuilds the sorted
        /// list and restores the selection. It needs the stored index prices, the cached quotes in
        /// QuotationDataCenter and each plan's SpotBasketStockList.
        /// </summary>
        private void CalcProject()
        {
            if (FutuSpotProjectMonitorList.Count == 0)
            {
                return;
            }
            // The selection is remembered by plan number because the new collection holds the same
            // row objects in a new order. A number of 0 skips the restore.
            UInt64 projectId = 0;
            if (SelectedFutuSpotProjectMonitor != null)
            {
                projectId = SelectedFutuSpotProjectMonitor.ProjectMonitorNo;
            }
            foreach (var item in FutuSpotProjectMonitorList)
            {
                ContractCodeInfo Contact = DataToNoMap.Instance.GetContractCodeInfo(item.FuturesContract);

                if (Contact != null)
                {
                    //指数最新价
                    if (prices.Count > 0)
                    {
                        // The slot follows the contract code: an IF code takes prices[0], IH
                        // prices[1] and IC prices[2]. Codes with none of these keep their earlier
                        // IndexLastPrice.
                        if (Contact.Contract_code.Contains("IF") || Contact.Contract_code.Contains("if"))
                        {
                            item.IndexLastPrice = prices[0];
                        }
                        else if (Contact.Contract_code.Contains("IH") || Contact.Contract_code.Contains("ih"))
                        {
                            item.IndexLastPrice = prices[1];
                        }
                        else if (Contact.Contract_code.Contains("IC") || Contact.Contract_code.Contains("ic"))
                        {
                            item.IndexLastPrice = prices[2];
                        }
                    }


                    QuotationData Q = QuotationDataCenter.Instance.GetLastQuotation(Contact.Contrc_code_no, Contact.Exchange_no, Contact.Contract_code);
                    //合约买1量价卖1量价最新价涨跌
                    if (Q != null)
                    {
                        item.ContractBuyNum = Q.futuData.AskVolume1;
                        item.ContractBuyPrice = Q.futuData.BidPrice1;
                        item.ContractLastPrice = Q.futuData.LastPrice;
                        item.ContractSellNum = Q.futuData.BidVolume1;
                        item.ContractSellPrice = Q.futuData.AskPrice1;
                        // For example, futures last 4000 with index price 3980 gives a nominal
                        // spread of 20. While the index slot is still 0 the spread equals the
                        // futures last price.
                        item.NominalBaseDiff = Q.futuData.LastPrice - item.IndexLastPrice;
                        // Change against the previous settlement price; for example, last 4000
                        // with previous settlement 3950 gives 50.
                        item.PriceDiff = Q.futuData.LastPrice - Q.futuData.PreSettlementPrice;
                        item.PriceRange = QuotationExtensions.Get_CalcGains(Q.futuData);
                    }


                }
                // Both values are reset first, so a component with no quote contributes 0 to the
                // basket sums.
                foreach (var i in item.SpotBasketStockList)
                {
                    i.OpenMarketValue = 0;
                    i.CloseMarketValue = 0;
                    QuotationData Q = QuotationDataCenter.Instance.GetLastQuotation(i.StockCodeNo, i.ExchangeNo, i.StockCode);
                    //涨停跌停停牌
                    if (Q != null)
                    {
                        // All three flags are cleared first, and then only the branch that
                        // matches sets one of them, so a stock is counted in one ratio at most.
                        i.IsStop = false;
                        i.IsUp = false;
                        i.IsDown = false;
                        if (Q.stockData.StopFlag == 1)
                        {
                            i.IsStop = true;
                        }
                        else if (Q.stockData.NewPrice == Q.stockData.UpPrice)
                        {
                            i.IsUp = true;
                        }
                        else if (Q.stockData.NewPrice == Q.stockData.DownPrice)
                        {
                            i.IsDown = true;
                        }

                        //开仓价=卖1价格
                        //平仓价=买1价格
                        if (Q.stockData.SellCount1 >= i.ParNum * item.BasketNum)
                        {
                            // For example, ParNum 100 and BasketNum 3 need 300 shares. With
                            // SellCount1 500 at 10500, this branch gives 300*10500 = 3,150,000,
                            // which is 3150 after dividing by unit 1000.
                            i.OpenMarketValue = i.ParNum * item.BasketNum * (Q.stockData.SellPrice1 != 0 ? Q.stockData.SellPrice1 : Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose);
                        }
                        else if (Q.stockData.SellCount2 >= i.ParNum * item.BasketNum - Q.stockData.SellCount1)
                        {
                            // For example, needing 300 with SellCount1 200 at 10500 and SellCount2
                            // 500 at 10510 gives 200*10500 + 100*10510 = 3,151,000.
                            i.OpenMarketValue = Q.stockData.SellCount1 * Q.stockData.SellPrice1 + (i.ParNum * item.BasketNum - Q.stockData.SellCount1) * (Q.stockData.SellPrice2 != 0 ? Q.stockData.SellPrice2 : (Q.stockData.SellPrice1 != 0 ? Q.stockData.SellPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose)));
                        }
                        else if (Q.stockData.SellCount3 >= i.ParNum * item.BasketNum - Q.stockData.SellCount1 - Q.stockData.SellCount2)
                        {
                            i.OpenMarketValue = Q.stockData.SellCount1 * Q.stockData.SellPrice1 + Q.stockData.SellCount2 * Q.stockData.SellPrice2 + (i.ParNum * item.BasketNum - Q.stockData.SellCount1 - Q.stockData.SellCount2) * (Q.stockData.SellPrice3 != 0 ? Q.stockData.SellPrice3 : (Q.stockData.SellPrice2 != 0 ? Q.stockData.SellPrice2 : (Q.stockData.SellPrice1 != 0 ? Q.stockData.SellPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose))));
                        }
                        else if (Q.stockData.SellCount4 >= i.ParNum * item.BasketNum - Q.stockData.SellCount1 - Q.stockData.SellCount2 - Q.stockData.SellCount3)
                        {
                            i.OpenMarketValue = Q.stockData.SellCount1 * Q.stockData.SellPrice1 + Q.stockData.SellCount2 * Q.stockData.SellPrice2 + Q.stockData.SellCount3 * Q.stockData.SellPrice3 + (i.ParNum * item.BasketNum - Q.stockData.SellCount1 - Q.stockData.SellCount2 - Q.stockData.SellCount3) * (Q.stockData.SellPrice4 != 0 ? Q.stockData.SellPrice4 : (Q.stockData.SellPrice3 != 0 ? Q.stockData.SellPrice3 : (Q.stockData.SellPrice2 != 0 ? Q.stockData.SellPrice2 : (Q.stockData.SellPrice1 != 0 ? Q.stockData.SellPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose)))));
                        }
                        else
                        {
                            // When the first four levels cannot fill the amount, the whole
                            // remainder is priced at level 5 or its fallback, even if level 5
                            // holds fewer shares.
                            i.OpenMarketValue = Q.stockData.SellCount1 * Q.stockData.SellPrice1 + Q.stockData.SellCount2 * Q.stockData.SellPrice2 + Q.stockData.SellCount3 * Q.stockData.SellPrice3 + Q.stockData.SellCount4 * Q.stockData.SellPrice4 + (i.ParNum * item.BasketNum - Q.stockData.SellCount1 - Q.stockData.SellCount2 - Q.stockData.SellCount3 - Q.stockData.SellCount4) * (Q.stockData.SellPrice5 != 0 ? Q.stockData.SellPrice5 : (Q.stockData.SellPrice4 != 0 ? Q.stockData.SellPrice4 : (Q.stockData.SellPrice3 != 0 ? Q.stockData.SellPrice3 : (Q.stockData.SellPrice2 != 0 ? Q.stockData.SellPrice2 : (Q.stockData.SellPrice1 != 0 ? Q.stockData.SellPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose))))));
                        }

                        // Close value is the same walk over the bid side.
                        if (Q.stockData.BuyCount1 >= i.ParNum * item.BasketNum)
                        {
                            i.CloseMarketValue = i.ParNum * item.BasketNum * (Q.stockData.BuyPrice1 != 0 ? Q.stockData.BuyPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose));
                        }
                        else if (Q.stockData.BuyCount2 >= i.ParNum * item.BasketNum - Q.stockData.BuyCount1)
                        {
                            i.CloseMarketValue = Q.stockData.BuyCount1 * Q.stockData.BuyPrice1 + (i.ParNum * item.BasketNum - Q.stockData.BuyCount1) * (Q.stockData.BuyPrice2 != 0 ? Q.stockData.BuyPrice2 : (Q.stockData.BuyPrice1 != 0 ? Q.stockData.BuyPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose)));
                        }
                        else if (Q.stockData.BuyCount3 >= i.ParNum * item.BasketNum - Q.stockData.BuyCount1 - Q.stockData.BuyCount2)
                        {
                            i.CloseMarketValue = Q.stockData.BuyCount1 * Q.stockData.BuyPrice1 + Q.stockData.BuyCount2 * Q.stockData.BuyPrice2 + (i.ParNum * item.BasketNum - Q.stockData.BuyCount1 - Q.stockData.BuyCount2) * (Q.stockData.BuyPrice3 != 0 ? Q.stockData.BuyPrice3 : (Q.stockData.BuyPrice2 != 0 ? Q.stockData.BuyPrice2 : (Q.stockData.BuyPrice1 != 0 ? Q.stockData.BuyPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose))));
                        }
                        else if (Q.stockData.BuyCount4 >= i.ParNum * item.BasketNum - Q.stockData.BuyCount1 - Q.stockData.BuyCount2 - Q.stockData.BuyCount3)
                        {
                            i.CloseMarketValue = Q.stockData.BuyCount1 * Q.stockData.BuyPrice1 + Q.stockData.BuyCount2 * Q.stockData.BuyPrice2 + Q.stockData.BuyCount3 * Q.stockData.BuyPrice3 + (i.ParNum * item.BasketNum - Q.stockData.BuyCount1 - Q.stockData.BuyCount2 - Q.stockData.BuyCount3) * (Q.stockData.BuyPrice4 != 0 ? Q.stockData.BuyPrice4 : (Q.stockData.BuyPrice3 != 0 ? Q.stockData.BuyPrice3 : (Q.stockData.BuyPrice2 != 0 ? Q.stockData.BuyPrice2 : (Q.stockData.BuyPrice1 != 0 ? Q.stockData.BuyPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose)))));
                        }
                        else
                        {
                            i.CloseMarketValue = Q.stockData.BuyCount1 * Q.stockData.BuyPrice1 + Q.stockData.BuyCount2 * Q.stockData.BuyPrice2 + Q.stockData.BuyCount3 * Q.stockData.BuyPrice3 + Q.stockData.BuyCount4 * Q.stockData.BuyPrice4 + (i.ParNum * item.BasketNum - Q.stockData.BuyCount1 - Q.stockData.BuyCount2 - Q.stockData.BuyCount3 - Q.stockData.BuyCount4) * (Q.stockData.BuyPrice5 != 0 ? Q.stockData.BuyPrice5 : (Q.stockData.BuyPrice4 != 0 ? Q.stockData.BuyPrice4 : (Q.stockData.BuyPrice3 != 0 ? Q.stockData.BuyPrice3 : (Q.stockData.BuyPrice2 != 0 ? Q.stockData.BuyPrice2 : (Q.stockData.BuyPrice1 != 0 ? Q.stockData.BuyPrice1 : (Q.stockData.NewPrice != 0 ? Q.stockData.NewPrice : Q.stockData.PrevClose))))));
                        }
                        // Values are converted from raw units by PriceUnit, with 1000 used when
                        // PriceUnit is 0. For example, 3,151,000 raw becomes 3151.
                        i.OpenMarketValue = i.OpenMarketValue / (Q.stockData.PriceUnit == 0 ? 1000 : Q.stockData.PriceUnit);
                        i.CloseMarketValue = i.CloseMarketValue / (Q.stockData.PriceUnit == 0 ? 1000 : Q.stockData.PriceUnit);
                        // LastPrice falls back to PrevClose when NewPrice is 0 and is converted by
                        // the same unit.
                        i.LastPrice = (double)(Q.stockData.NewPrice == 0 ? Q.stockData.PrevClose : Q.stockData.NewPrice) / (Q.stockData.PriceUnit == 0 ? 1000 : Q.stockData.PriceUnit);
                    }
                }

                if (Contact != null)
                {
                    //开仓盘口套利
                    item.OpenPanKou = item.ContractNum * (item.ContractBuyPrice == 0 ? item.ContractLastPrice : item.ContractBuyPrice) - item.SpotBasketStockList.Sum(o => o.OpenMarketValue) / Contact.Contract_unit - (item.CashReplaceAmt * item.BasketNum) / Contact.Contract_unit;
                    //平仓盘口套利
                    item.ClosePanKou = item.ContractNum * (item.ContractSellPrice == 0 ? item.ContractLastPrice : item.ContractSellPrice) - item.SpotBasketStockList.Sum(o => o.CloseMarketValue) / Contact.Contract_unit - (item.CashReplaceAmt * item.BasketNum) / Contact.Contract_unit;
                    //开仓价差
                    item.OpenDiff = item.NominalBaseDiff - item.OpenPanKou;
                    //股票篮子最新价
                    item.BasketLastPrice = item.SpotBasketStockList.Sum(o => o.LastPrice * o.ParNum) / Contact.Contract_unit;
                }

                // The zero check keeps the three ratio divisions from dividing by zero before any
                // component quote has arrived.
                if (Contact != null && item.BasketLastPrice != 0)
                {
                    //篮子价差  =合约最新价*合约数量-股票篮子数量*股票篮子实体成分权重之和/合约乘数-折算现金*股票篮子数量/合约乘数
                    item.BasketsBaseDiff = item.ContractLastPrice * item.ContractNum - item.BasketNum * item.SpotBasketStockList.Sum(o => o.LastPrice * o.ParNum) / Contact.Contract_unit - (item.CashReplaceAmt * item.BasketNum) / Contact.Contract_unit;
                    //现货停牌市值比率=停牌成分权重之和/(股票篮子价值*合约乘数)*100
                    item.SpotStopRatio = 100.0 * (item.SpotBasketStockList.Where(p => p.IsStop == true).Sum(o => o.LastPrice * o.ParNum)) / (item.BasketLastPrice * Contact.Contract_unit);
                    //现货涨停市值比率=涨停成分权重之和/(股票篮子价值*合约乘数)*100
                    item.SpotUpRatio = 100.0 * (item.SpotBasketStockList.Where(p => p.IsUp == true).Sum(o => o.LastPrice * o.ParNum)) / (item.BasketLastPrice * Contact.Contract_unit);
                    //现货跌停市值比率=跌停成分权重之和/(股票篮子价值*合约乘数)*100
                    item.SpotDownRatio = 100.0 * (item.SpotBasketStockList.Where(p => p.IsDown == true).Sum(o => o.LastPrice * o.ParNum)) / (item.BasketLastPrice * Contact.Contract_unit);



                }

                //计算提醒
                if (item.MonitorType == 1)
                {
                    //建仓提醒
                    if (item.OpenPanKou >= item.RemindPanKou && item.BasketsBaseDiff >= item.RemindBasketsBaseDiff && item.NominalBaseDiff >= item.RemindNominalBaseDiff && item.SpotStopRatio <= item.RemindSpotStopRatio && item.SpotUpRatio <= item.RemindSpotUpRatio && item.SpotDownRatio <= item.RemindSpotDownRatio)
                    {
                        item.NeedRemind = true;
                    }
                    else
                    {
                        item.NeedRemind = false;
                    }

                }
                else
                {
                    //平仓提醒
                    if (item.ClosePanKou <= item.RemindPanKou && item.BasketsBaseDiff <= item.RemindBasketsBaseDiff && item.NominalBaseDiff <= item.RemindNominalBaseDiff && item.SpotStopRatio <= item.RemindSpotStopRatio && item.SpotUpRatio <= item.RemindSpotUpRatio && item.SpotDownRatio <= item.RemindSpotDownRatio)
                    {
                        item.NeedRemind = true;
                    }
                    else
                    {
                        item.NeedRemind = false;
                    }
                }
            }

            // LINQ's OrderByDescending is stable, so reminding plans come first and each group
            // keeps ascending plan number. For example, plans 3, 5 and 8 with only 8 reminding
            // show as 8, 3, 5.
            FutuSpotProjectMonitorList = new ObservableCollection<FutuSpotProjectMonitorModel>(FutuSpotProjectMonitorList.OrderBy(o => o.ProjectMonitorNo).OrderByDescending(s => s.NeedRemind).ToList());

            if (projectId != 0)
            {
                // The row is looked up in the new collection. If that plan no longer exists, the
                // selection becomes null.
                SelectedFutuSpotProjectMonitor = FutuSpotProjectMonitorList.FirstOrDefault(o => o.ProjectMonitorNo == projectId);
            }
        }

        private RadGridView gridView;
        /// <summary>
        /// Stores the grid used by the column dialog and the export, and applies the saved column
        /// layout under the same key that DoCustomColumn passes.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuSpotOrderProjectMonitorView", gridView);
        }

        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }

        /// <summary>
        /// Opens the column settings dialog for the stored grid, keyed the same as SetRadGridView
        /// so the saved layout applies.
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuSpotOrderProjectMonitorView", gridView, null);
            ShowDialog<GridParamDlgView>(vm, null);
        }

        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        /// <summary>
        /// Exports the rows of the grid stored by SetRadGridView.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper export = new GridViewExportHelper();
            export.Export(gridView, this);
        }

        ICommand doubleClickCommand;
        public ICommand DoubleClickCommand
        {
            get
            {
                if (doubleClickCommand == null)
                    doubleClickCommand = new DelegateCommand(DoDoubleClick);
                return doubleClickCommand;
            }
        }

        /// <summary>
        /// Publishes the selected plan's trading parameters through the event aggregator. With no
        /// selection nothing is published.
        /// </summary>
        private void DoDoubleClick()
        {
            if (SelectedFutuSpotProjectMonitor != null)
            {
                var arg = new DoubleClickCommandProjectMonitorEventArg();
                {
                    arg.MonitorType = SelectedFutuSpotProjectMonitor.MonitorType;
                    arg.HedgingCombination = SelectedFutuSpotProjectMonitor.HedgingCombination;
                    arg.FuturesContract = SelectedFutuSpotProjectMonitor.FuturesContract;
                    arg.ContractNum = SelectedFutuSpotProjectMonitor.ContractNum;
                    arg.SpotBasket = SelectedFutuSpotProjectMonitor.SpotBasket;
                    arg.BasketNum = SelectedFutuSpotProjectMonitor.BasketNum;
                    arg.SpotPriceDeviation = SelectedFutuSpotProjectMonitor.SpotPriceDeviation;
                    arg.FutuPriceDeviation = SelectedFutuSpotProjectMonitor.FutuPriceDeviation;
                }

                EventAggregator.GetEvent<PubSubEvent<DoubleClickCommandProjectMonitorEventArg>>().Publish(arg);
            }
        }

        ICommand setMonitorCommand;
        public ICommand SetMonitorCommand
        {
            get
            {
                if (setMonitorCommand == null)
                    setMonitorCommand = new DelegateCommand(DoSetMonitor);
                return setMonitorCommand;
            }
        }

        /// <summary>
        /// After the plan dialog, only the hedging combinations are reloaded. Setting `count` to 1
        /// makes that single reply send the plan query, which reuses the cached basket list.
        /// </summary>
        private void DoSetMonitor()
        {
            ProjectMonitorManageDlgViewModel vm = new ProjectMonitorManageDlgViewModel(true);
            ShowDialog<ProjectMonitorManageDlgView>(vm, null);

            count = 1;
            GetHedgingCombinationList();
        }
        ICommand _RefreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (_RefreshCommand == null)
                    _RefreshCommand = new DelegateCommand(DoRefresh);
                return _RefreshCommand;
            }
        }
        private void DoRefresh()
        {
            // A full refresh reloads both lists, so two replies are needed before the plans are
            // queried. SpotBasketList is emptied first, so the baskets are replaced on each
            // refresh.
            count = 2;
            SpotBasketList = new List<BasketModel>();
            GetHedgingCombinationList();
            GetSpotBasketList();
        }

        /// <summary>
        /// Only fills the prices slots and does not recompute; the next `CalcProject` run picks up
        /// the new values. Quotes for other codes or other exchanges are ignored here.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj.Code == "000300" && obj.ExchangeNo == 1)
            {
                // For example, NewPrice 3980000 with PriceUnit 0 is divided by 1000 and stored as
                // 3980.
                prices[0] = (double)obj.stockData.NewPrice / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            if (obj.Code == "000016" && obj.ExchangeNo == 1)
            {
                prices[1] = (double)obj.stockData.NewPrice / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            if (obj.Code == "000905" && obj.ExchangeNo == 1)
            {
                prices[2] = (double)obj.stockData.NewPrice / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
        }
    }
}
