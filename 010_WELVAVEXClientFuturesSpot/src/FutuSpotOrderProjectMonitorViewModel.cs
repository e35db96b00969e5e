/*
 * Drives a grid that monitors futures-versus-spot-basket arbitrage projects and flags those whose
 * live numbers meet their reminder thresholds. Loading is a chain of asynchronous requests.
 * Hedging combinations and spot baskets are fetched side by side, and the shared counter count
 * lets whichever successful reply comes second request the project list. That reply then requests
 * each project's basket components, tracked by FutuSpotProjectMonitorCount, and the project and
 * component replies grow listsubs and resubscribe quotes. A five-second DispatcherTimer runs
 * CalcProject, which prices baskets from order-book depth, derives spreads and ratios, sets
 * NeedRemind and rebuilds the sorted list.
 */
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Commom;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Extensions;
using Microsoft.Practices.Prism.Regions;
using System.Windows;
using System.Windows.Threading;
using System.Net;
using System.IO;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 集中监控-套利类项目监控
    /// </summary>
    public class FutuSpotOrderProjectMonitorViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 属性

        /// <summary>
        /// Static, so this busy flag is shared by every instance of this view model. Timer_Tick
        /// swaps it with Interlocked.Exchange, and a tick that finds it already at 1 skips its
        /// calculation.
        /// </summary>
        private static int intTimer = 0; // 1 忙 0 闲
        /// <summary>
        /// 集中监控-套利类项目监控列表
        /// </summary>
        private ObservableCollection<FutuSpotProjectMonitorModel> _FutuSpotProjectMonitorList = new ObservableCollection<FutuSpotProjectMonitorModel>();                                                                
        /// <summary>
        /// Replaced wholesale by the project reply and by every CalcProject run rather than edited
        /// in place. SetProperty therefore hands the grid a new collection each time.
        /// </summary>
        public ObservableCollection<FutuSpotProjectMonitorModel> FutuSpotProjectMonitorList
        {
            get { return _FutuSpotProjectMonitorList; }
            set
            {
                this.SetProperty(ref _FutuSpotProjectMonitorList, value, () => this.FutuSpotProjectMonitorList);
            }
        }

        /// <summary>
        /// 选中的项目
        /// </summary>
        private FutuSpotProjectMonitorModel _SelectedFutuSpotProjectMonitor = new FutuSpotProjectMonitorModel();
        /// <summary>
        /// Starts as an empty model, not null. CalcProject reads its ProjectMonitorNo before
        /// rebuilding the list and reselects the entry with that number afterwards, so the
        /// selection survives each refresh when the number is above zero.
        /// </summary>
        public FutuSpotProjectMonitorModel SelectedFutuSpotProjectMonitor
        {
            get { return _SelectedFutuSpotProjectMonitor; }
            set
            {
                this.SetProperty(ref _SelectedFutuSpotProjectMonitor, value, () => this.SelectedFutuSpotProjectMonitor);
            }
        }
        /// <summary>
        /// 订阅行情集合
        /// </summary>
        private List<SubQuotationCode> listsubs = new List<SubQuotationCode>();

        /// <summary>
        /// Number of basket-component replies still outstanding after a project load. It starts at
        /// the project count and drops on each reply or failed send; reaching zero ends the load.
        /// </summary>
        private int FutuSpotProjectMonitorCount;

        /// <summary>
        /// 定时刷新
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        #endregion

        #region 变量
        /// <summary>
        /// 组合列表
        /// </summary>
        List<HedgingCombinationModel> HedgingCombinationList = new List<HedgingCombinationModel>();
        /// <summary>
        /// 一篮子列表
        /// </summary>
        List<BasketModel> SpotBasketList = new List<BasketModel>();
        /// <summary>
        /// Pending-reply counter for the combination and basket requests. Each successful reply
        /// decrements it, and the one that brings it to 0 asks for the project list. Callers reset
        /// it to the number of replies they expect: 2 for both lists, or 1 after the project
        /// dialog, which reloads only combinations.
        /// </summary>
        private int count = 2;
        /// <summary>
        /// Set by SetRadGridView and passed on by the column-settings and export commands, so the
        /// view must supply it before those commands run.
        /// </summary>
        private RadGridView gridView;

        /// <summary>
        /// True until the first project load has received all its component replies. That first
        /// completion only clears the flag. Later completions also run CalcProject at once instead
        /// of waiting for the next tick.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// Latest index prices by slot, filled by OnQuotationRecevied: slot 0 for 000300, slot 1
        /// for 000016, slot 2 for 000905. CalcProject picks the slot from the futures contract code
        /// (IF, IH, IC). Slots stay 0 until quotes arrive.
        /// </summary>
        private List<double> prices = new List<double>{0,0,0};

        #endregion
        /// <summary>
        /// Both list requests go out before the timer starts. The timer does not wait for them, but
        /// CalcProject returns early while the project list is still empty.
        /// </summary>
        public FutuSpotOrderProjectMonitorViewModel()
        {
            GetHedgingCombinationList();
            GetSpotBasketList();
            //先初始化数据，再进行自动刷新
            timer.Interval = new TimeSpan(0, 0, 5);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Stops the refresh timer so no further ticks run CalcProject after the view is torn down,
        /// then lets the base class finish.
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
        /// 获取组合
        /// </summary>
        private void GetHedgingCombinationList()
        {
            // A new list replaces the old one, so names from a deleted combination do not survive
            // a reload. SpotBasketList is replaced the same way when its reply succeeds.
            HedgingCombinationList = new List<HedgingCombinationModel>();
            Operator opertator = OperatorManager.Instance.GetOperatorInfo();
            // The request is built from the operator's common header, with its menu number looked
            // up from its function code. Every request in this class follows the same pattern.
            ReqFuncpubL_19_304DTO fundForWithdrawalRequest = new ReqFuncpubL_19_304DTO(opertator.CommonDTO);
            fundForWithdrawalRequest.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(fundForWithdrawalRequest.CommonDTO.func_code);
            fundForWithdrawalRequest.query_opor_no = int.Parse(opertator.OperatorAccount);
            fundForWithdrawalRequest.comm_trd_type = 0;//0-期货现货，1-期权
            string refNo;
            // Asynchronous: the combinations arrive later in
            // req_OnHedgingCombinationReceviedCallBack, not when this method returns.
            opertator.TradeLogic.AsyncSend(fundForWithdrawalRequest, out refNo, req_OnHedgingCombinationReceviedCallBack, 5000);
        }
        /// <summary>
        /// 接收请求回报
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker) {
            // The handler detaches itself first so that it runs once for this request.
            req.OnReceviedCallBack -= req_OnHedgingCombinationReceviedCallBack;

            // A failed reply leaves count unchanged, so the project list is not requested from
            // this path.
            if (req.IsSuccess)
            {
                List<FuncpubL_19_304Model> list = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                foreach (var item in list)
                {
                    var model = new HedgingCombinationModel();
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

                // Whichever of the two list replies arrives second sees count reach 0 and triggers
                // the project request, so both name lookups there are populated. Example: after
                // DoRefresh sets 2, the combination reply makes it 1 and the basket reply makes it
                // 0.
                count--;
                if (count == 0)
                {
                    GetCommandProjectMonitor();
                }
            }
        }

        /// <summary>
        /// 获取一篮子
        /// </summary>
        private void GetSpotBasketList()
        {
            Operator opertator = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_1_14DTO req = new ReqFunctdsecuL_1_14DTO(opertator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_count = -1;
            string refNo;
            opertator.TradeLogic.AsyncSend(req, out refNo, req_OnSpotBasketReceviedCallBack, 5000);
        }
        /// <summary>
        /// 接收请求回报
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnSpotBasketReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker) {
            // Detached first, like the combination handler, so it runs once per request.
            req.OnReceviedCallBack -= req_OnSpotBasketReceviedCallBack;

            if (req.IsSuccess) {
                // Replaced only on success, so a failed reply keeps the previous baskets.
                SpotBasketList = new List<BasketModel>();
                List<FunctdsecuL_1_14Model> list = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                Operator opertator = OperatorManager.Instance.GetOperatorInfo();
                foreach (var item in list) {
                    // Keeps a basket only when its status is not "2", its weight type is not 2,
                    // and either is_public is not 2 or the basket belongs to the current operator.
                    // Projects that use a basket left out here later show an empty basket name and
                    // zero cash replacement.
                    if (item.basket_status != "2" && item.weight_type != 2 && (item.is_public != 2 || item.opor_no == opertator.CommonDTO.operator_no)) {
                        BasketModel basket = new BasketModel();
                        basket.BasketName = item.basket_name;
                        basket.BasketId = item.basket_id;
                        basket.BasketStatus = item.basket_status;
                        basket.CompoCount = item.compos_count;
                        basket.Ispublic = item.is_public;
                        basket.OporNo = item.opor_no;
                        basket.WeightType = item.weight_type;
                        basket.ReplenishmentCash = item.cash_replace_amt;
                        SpotBasketList.Add(basket);
                    }
                }
                // Same shared counter as in the combination reply; see count for the rule.
                count--;
                if (count == 0)
                {
                    GetCommandProjectMonitor();
                }
            }
        }

        /// <summary>
        /// 获取集中监控-套利类项目监控列表
        /// </summary>
        private void GetCommandProjectMonitor( )
        {
            // Rearms the counter for the next combined reload. DoRefresh and DoSetMonitor also set
            // it themselves before reloading.
            count = 2;
            Operator opertator = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_404DTO fundForWithdrawalRequest = new ReqFuncpubL_19_404DTO(opertator.CommonDTO);
            fundForWithdrawalRequest.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(fundForWithdrawalRequest.CommonDTO.func_code);
            fundForWithdrawalRequest.query_opor_no = int.Parse(opertator.OperatorAccount);
            fundForWithdrawalRequest.comm_trd_type = 0;//0-期货现货，1-期权
            string refNo;
            // The reply is handled in req_OnProjectMonitorReceviedCallBack, which rebuilds the
            // grid and starts the component requests.
            opertator.TradeLogic.AsyncSend(fundForWithdrawalRequest, out refNo, req_OnProjectMonitorReceviedCallBack, 5000);
        }
        /// <summary>
        /// 接收请求回报
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnProjectMonitorReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detached first so it runs once per request.
            req.OnReceviedCallBack -= req_OnProjectMonitorReceviedCallBack;

            if (req.IsSuccess)
            {
                //清空重新订阅
                listsubs = new List<SubQuotationCode>();
                // Subscriptions are rebuilt from scratch. The list was just replaced; each
                // project's futures contract and the three index codes are added here, and
                // component stocks are added later by the component replies.
                List<FuncpubL_19_404Model> list = UserClient.GetFuncpubL_19_404Models(req, unpacker);
                List<FutuSpotProjectMonitorModel> Infos = new List<FutuSpotProjectMonitorModel>();
                foreach (var item in list)
                {
                    var model = new FutuSpotProjectMonitorModel();
                    model.BasketNum = item.basket_qty;
                    #region 一篮子
                    model.SpotBasket = item.basket_id;
                    // Name and cash replacement come from SpotBasketList, so they rely on the
                    // basket reply having finished first. An unknown basket id gives an empty name
                    // here and 0 cash in CashReplaceAmt.
                    model.SpotBasketName = SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id) == null ? "" : SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id).BasketName;
                    model.FuturesContract = item.contrc_code_no;
                    // A contract lookup that returns null leaves the code empty. Such a project
                    // also gets no underlying index and no futures subscription below.
                    model.ContractCode = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no) == null ? "" : DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no).Contract_code;
                    model.ContractNum = item.futu_qty;
                    model.HedgingCombination = item.hedg_no;
                    // An unknown combination number gives an empty name.
                    model.HedgingCombinationName = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no) == null ? "" : HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no).HedgingCombinationName;
                    model.MonitorType = item.plan_type;
                    // Plan type 1 is shown as a build-position monitor and every other value as a
                    // close-position monitor. CalcProject uses the same split for its reminder
                    // test.
                    model.MonitorTypeName = item.plan_type == 1 ? "建仓监控" : "平仓监控";
                    model.ProjectMonitorNo = item.row_id;                    
                    model.CashReplaceAmt = SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id) == null ? 0 : SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id).ReplenishmentCash;
                    model.SpotPriceDeviation = item.price_offset;
                    model.FutuPriceDeviation = item.futu_price_offset;
                    #endregion
                    #region 提醒
                    model.RemindBasketsBaseDiff = item.template_base_diff;
                    model.RemindSpotDownRatio = item.down_value_ratio;
                    model.RemindSpotStopRatio = item.stop_value_ratio;
                    model.RemindSpotUpRatio = item.up_value_ratio;
                    model.RemindNominalBaseDiff = item.target_base_diff;
                    model.RemindPanKou = item.hedging_pankou;
                    #endregion
                    Infos.Add(model);
                    // The underlying index is chosen by substring in either letter case, tested in
                    // the order IF, IH, IC. A code matching none keeps its default
                    // UnderlyingIndex.
                    ContractCodeInfo info = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no);
                    if (info != null){
                        if (info.Contract_code.Contains("IF") || info.Contract_code.Contains("if")){
                            model.UnderlyingIndex = "沪深300";
                        }else if (info.Contract_code.Contains("IH") || info.Contract_code.Contains("ih")){
                            model.UnderlyingIndex = "上证50";
                        }else if (info.Contract_code.Contains("IC") || info.Contract_code.Contains("ic")){
                            model.UnderlyingIndex = "中证500";
                        }
                        AddSubCode(item.contrc_code_no, info.Contract_code, info.Exchange_no);
                    }
                }
                // The three index codes are subscribed on exchange 1 whatever the projects hold,
                // so OnQuotationRecevied can fill prices. A code missing from the map is
                // subscribed with code number 0.
                AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo , "000300", 1);
                AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, "000905", 1);
                AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, "000016", 1);

                // Invoke runs the block on the UI thread and waits for it, so the new list is in
                // place before the loop below reads FutuSpotProjectMonitorList. Sorting by
                // ProjectMonitorNo gives the starting order before CalcProject moves reminded rows
                // up.
                base.Dispatcher.Invoke(() =>
                {
                    FutuSpotProjectMonitorList = new ObservableCollection<FutuSpotProjectMonitorModel>(Infos.OrderBy(o=>o.ProjectMonitorNo).ToList());
                    QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
                });

                #region===================获取篮子成分股 =======================
                // Set to the project count before sending. Each project sends its own component
                // request, even when several projects share one basket.
                FutuSpotProjectMonitorCount = FutuSpotProjectMonitorList.Count;
                foreach (FutuSpotProjectMonitorModel item in FutuSpotProjectMonitorList)
                {
                    Operator opertator = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_1_24DTO req1 = new ReqFunctdsecuL_1_24DTO(opertator.CommonDTO);
                    req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);
                    req1.basket_id = item.SpotBasket;
                    req1.row_count = -1;
                    string refNo;
                    // A send that returns false is counted down here as if it had been answered,
                    // and the same end-of-load rule applies.
                    if (!opertator.TradeLogic.AsyncSend(req1, out refNo, req_OnGetComposStockReceviedCallBack, 5000))
                    {
                        FutuSpotProjectMonitorCount--;
                        if (FutuSpotProjectMonitorCount == 0) {

                            // On the very first load, the end of the component requests only
                            // clears isFirst; later loads run CalcProject at once.
                            if (!isFirst)
                            {
                                CalcProject();
                            }
                            isFirst = false;
                        }
                    }
                }
                #endregion
            }


        }

        /// <summary>
        /// 接收请求回报
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnGetComposStockReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detached first so it runs once per request.
            req.OnReceviedCallBack -= req_OnGetComposStockReceviedCallBack;

            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_24Model> list = TrdSecuPublic.GetFunctdsecuL_1_24Models(req, unpacker);
                List<FutuSpotBasketStockModel> SpotBasketStockList = new List<FutuSpotBasketStockModel>();
                // The basket id is taken from the rows themselves. If no row passes the filter it
                // stays 0, and only projects whose SpotBasket is 0 receive the empty list.
                ulong BasketID = 0;
                foreach (var item in list)
                {                   
                    // Rows with stock code number 0, or with a code unknown to DataToNoMap, are
                    // dropped. They neither count toward the basket's value nor get subscribed.
                    if (item.stock_code_no != 0 && DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no) != null)
                    {
                        BasketID = item.basket_id;
                        FutuSpotBasketStockModel basket = new FutuSpotBasketStockModel();
                        basket.StockCodeNo = item.stock_code_no;
                        basket.StockCode = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no).StockCode;
                        basket.ExchangeNo = item.exch_no;
                        basket.ParNum = item.compos_qty;
                        // Flags start cleared; CalcProject sets them from each quote.
                        basket.IsStop = false;
                        basket.IsUp = false;
                        basket.IsDown = false;
                        SpotBasketStockList.Add(basket);
                        // Each component stock is added to the shared subscription list, where
                        // AddSubCode removes duplicates across baskets.
                        AddSubCode(basket.StockCodeNo, basket.StockCode, basket.ExchangeNo);
                    }
                }

                // Every project using this basket gets the same list instance, so projects sharing
                // a basket share component objects. CalcProject recomputes those objects' values
                // for each project just before using them.
                foreach (FutuSpotProjectMonitorModel item in FutuSpotProjectMonitorList)
                {
                    if (item.SpotBasket == BasketID)
                    {                      
                        item.SpotBasketStockList = SpotBasketStockList;
                    }
                }

                // Resubscribes with the whole accumulated list, so each component reply adds its
                // stocks on top of the futures, the indices and earlier baskets.
                QuotationDataCenter.Instance.ResetSubQuotation(listsubs, this);
            }
            
            // Counted down whether or not the reply succeeded. The reply that reaches 0 ends the
            // load and runs CalcProject, unless this is the first load.
            FutuSpotProjectMonitorCount--;
            if (FutuSpotProjectMonitorCount == 0) {

                if (!isFirst)
                {
                    CalcProject();
                }
                isFirst = false;
            }
        }


        /// <summary>
        /// Adds a subscription only when no entry already has the same code number, code and
        /// exchange. A stock repeated across baskets is therefore subscribed once per list.
        /// </summary>
        private void AddSubCode(int CodeNo, string Code, int ExchangeNo)
        {
            var s = listsubs.FirstOrDefault(o => o.StockCodeNo == CodeNo && o.Code == Code && o.ExchangeNo == ExchangeNo);
            if (s == null)
                listsubs.Add(new SubQuotationCode { Code = Code, ExchangeNo = ExchangeNo , StockCodeNo = CodeNo});
        }

        /// <summary>
        /// DispatcherTimer ticks run on the UI thread every five seconds. The Interlocked swap
        /// marks the work busy and skips the tick if the flag was already 1; the flag is cleared
        /// after CalcProject returns.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (System.Threading.Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                CalcProject();
                System.Threading.Interlocked.Exchange(ref intTimer, 0);
            }
        }

        /// <summary>
        /// Recomputes every project from the latest cached quotes, then rebuilds the list with
        /// reminded projects first. Futures data gives contract prices and the nominal basis
        /// against the index slot in prices. Each component stock is priced by walking the order
        /// book for ParNum times BasketNum shares: ask levels for opening, bid levels for closing.
        /// These values give the spreads, the basket basis and the suspended, limit-up and
        /// limit-down value ratios, which are then tested against the project's thresholds.
        /// </summary>
        private void CalcProject() {

            // Nothing is computed before the first project reply, which is the state when the
            // timer first ticks.
            if (FutuSpotProjectMonitorList.Count == 0) {

                return;
            }


            // The selected project is remembered by number because the list is replaced below with
            // a new collection.
            ulong projectId = 0;
            if (SelectedFutuSpotProjectMonitor != null)
            {
                projectId = SelectedFutuSpotProjectMonitor.ProjectMonitorNo;
            }
            foreach (FutuSpotProjectMonitorModel item in FutuSpotProjectMonitorList)
            {
                // The index slot is chosen by contract-code substring in the order IF, IH, IC,
                // matching the underlying index set at load.
                ContractCodeInfo contractInfo = DataToNoMap.Instance.GetContractCodeInfo(item.FuturesContract);
                if (contractInfo != null) {
                    if (prices.Count > 0)
                    {
                        if (contractInfo.Contract_code.Contains("IF")
                        || contractInfo.Contract_code.Contains("if"))
                        {
                            item.IndexLastPrice = prices[0];
                        }
                        else if (contractInfo.Contract_code.Contains("IH")
                        || contractInfo.Contract_code.Contains("ih"))
                        {
                            item.IndexLastPrice = prices[1];
                        }
                        else if (contractInfo.Contract_code.Contains("IC")
                        || contractInfo.Contract_code.Contains("ic"))
                        {
                            item.IndexLastPrice = prices[2];
                        }
                    }
                        

                    // A null quote leaves the futures fields at their previous values.
                    QuotationData futuData = QuotationDataCenter.Instance.GetLastQuotation(contractInfo.Contrc_code_no, contractInfo.Exchange_no, contractInfo.Contract_code);

                    if (futuData != null){
                        item.ContractBuyNum = futuData.futuData.AskVolume1;
                        item.ContractBuyPrice = futuData.futuData.BidPrice1;
                        item.ContractLastPrice = futuData.futuData.LastPrice;
                        item.ContractSellNum = futuData.futuData.BidVolume1;
                        item.ContractSellPrice = futuData.futuData.AskPrice1;
                        // Nominal basis is the futures last price minus the index price. Example:
                        // futures 4010 and index slot 4000 give 10.
                        item.NominalBaseDiff = futuData.futuData.LastPrice - item.IndexLastPrice;
                        // Change against the previous settlement price. Example: last 4010 and
                        // settlement 3990 give 20.
                        item.PriceDiff = futuData.futuData.LastPrice - futuData.futuData.PreSettlementPrice;
                        item.PriceRange = futuData.futuData.Get_CalcGains();   
                    }
                }

                foreach (FutuSpotBasketStockModel basket in item.SpotBasketStockList)
                {
                    // Values are zeroed first, so a stock without a quote contributes 0 to the
                    // basket sums. Its flags and LastPrice keep whatever the last quote set.
                    basket.OpenMarketValue = 0;
                    basket.CloseMarketValue = 0;
                    QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(basket.StockCodeNo, basket.ExchangeNo, basket.StockCode);
                    if (quota != null)
                    {
                        #region 是否停牌
                        // Suspension has priority over limit-up, and limit-up over limit-down. All
                        // three flags are cleared first, so at most one is set per quote.
                        basket.IsStop = false;
                        basket.IsUp = false;
                        basket.IsDown = false;
                        if (quota.stockData.StopFlag == 1)
                        {
                            basket.IsStop = true;
                            
                        }
                        else if (quota.stockData.NewPrice == quota.stockData.UpPrice)
                        {
                            basket.IsUp = true;
                            
                        }
                        else if (quota.stockData.NewPrice == quota.stockData.DownPrice)
                        {
                            basket.IsDown = true;
                        }
                        #endregion

                        #region 计算开盘价
                        // Opening fills ParNum × BasketNum shares from the ask side. Earlier
                        // levels are taken in full at their own prices, and the first level whose
                        // cumulative volume covers the need prices the remainder. A zero price at
                        // that level falls back to better levels, then the last price, then the
                        // previous close. Example: need 100 × 3 = 300, SellCount1 200 at 10500 and
                        // SellCount2 500 at 10600 give 200×10500 + 100×10600 = 3,160,000.
                        if (quota.stockData.SellCount1 >= basket.ParNum * item.BasketNum)
                        {
                            basket.OpenMarketValue = basket.ParNum * item.BasketNum * (quota.stockData.SellPrice1 != 0
                                ? quota.stockData.SellPrice1
                                : quota.stockData.NewPrice != 0
                                    ? quota.stockData.NewPrice
                                    : quota.stockData.PrevClose);
                        }
                        else if (quota.stockData.SellCount2 >= basket.ParNum * item.BasketNum - quota.stockData.SellCount1)
                        {
                            basket.OpenMarketValue = quota.stockData.SellCount1 * quota.stockData.SellPrice1 + (basket.ParNum * item.BasketNum - quota.stockData.SellCount1) * (quota.stockData.SellPrice2 != 0
                                ? quota.stockData.SellPrice2
                                : quota.stockData.SellPrice1 != 0
                                    ? quota.stockData.SellPrice1
                                    : quota.stockData.NewPrice != 0
                                        ? quota.stockData.NewPrice
                                        : quota.stockData.PrevClose);
                        }
                        else if (quota.stockData.SellCount3 >= basket.ParNum * item.BasketNum - quota.stockData.SellCount1 - quota.stockData.SellCount2)
                        {
                            basket.OpenMarketValue = quota.stockData.SellCount1 * quota.stockData.SellPrice1 + quota.stockData.SellCount2 * quota.stockData.SellPrice2 + (basket.ParNum * item.BasketNum - quota.stockData.SellCount1 - quota.stockData.SellCount2) * (quota.stockData.SellPrice3 != 0
                                ? quota.stockData.SellPrice3
                                : quota.stockData.SellPrice2 != 0
                                    ? quota.stockData.SellPrice2
                                    : quota.stockData.SellPrice1 != 0
                                        ? quota.stockData.SellPrice1
                                        : quota.stockData.NewPrice != 0
                                            ? quota.stockData.NewPrice
                                            : quota.stockData.PrevClose);
                        }
                        else if (quota.stockData.SellCount4 >= basket.ParNum * item.BasketNum - quota.stockData.SellCount1 - quota.stockData.SellCount2 - quota.stockData.SellCount3)
                        {
                            basket.OpenMarketValue = quota.stockData.SellCount1 * quota.stockData.SellPrice1 + quota.stockData.SellCount2 * quota.stockData.SellPrice2 + quota.stockData.SellCount3 * quota.stockData.SellPrice3 + (basket.ParNum * item.BasketNum - quota.stockData.SellCount1 - quota.stockData.SellCount2 - quota.stockData.SellCount3) * (quota.stockData.SellPrice4 != 0
                                ? quota.stockData.SellPrice4
                                : quota.stockData.SellPrice3 != 0
                                    ? quota.stockData.SellPrice3
                                    : quota.stockData.SellPrice2 != 0
                                        ? quota.stockData.SellPrice2
                                        : quota.stockData.SellPrice1 != 0
                                            ? quota.stockData.SellPrice1
                                            : quota.stockData.NewPrice != 0
                                                ? quota.stockData.NewPrice
                                                : quota.stockData.PrevClose);
                        }
                        else
                        {
                            // When levels 1 to 4 together fall short, the whole remainder is
                            // priced at level 5 or its fallback, without checking SellCount5.
                            basket.OpenMarketValue = quota.stockData.SellCount1 * quota.stockData.SellPrice1 + quota.stockData.SellCount2 * quota.stockData.SellPrice2 + quota.stockData.SellCount3 * quota.stockData.SellPrice3 + quota.stockData.SellCount4 * quota.stockData.SellPrice4 + (basket.ParNum * item.BasketNum - quota.stockData.SellCount1 - quota.stockData.SellCount2 - quota.stockData.SellCount3 - quota.stockData.SellCount4) * (quota.stockData.SellPrice5 != 0
                                ? quota.stockData.SellPrice5
                                : quota.stockData.SellPrice4 != 0
                                    ? quota.stockData.SellPrice4
                                    : quota.stockData.SellPrice3 != 0
                                        ? quota.stockData.SellPrice3
                                        : quota.stockData.SellPrice2 != 0
                                            ? quota.stockData.SellPrice2
                                            : quota.stockData.SellPrice1 != 0
                                                ? quota.stockData.SellPrice1
                                                : quota.stockData.NewPrice != 0
                                                    ? quota.stockData.NewPrice
                                                    : quota.stockData.PrevClose);
                        }
                        #endregion
                        #region 计算收盘价
                        // Closing mirrors the opening walk on the bid side. It sells the same
                        // quantity into BuyCount1 to BuyCount5 at BuyPrice1 to BuyPrice5, with the
                        // same fallbacks.
                        if (quota.stockData.BuyCount1 >= basket.ParNum * item.BasketNum)
                        {
                            basket.CloseMarketValue = basket.ParNum * item.BasketNum * (quota.stockData.BuyPrice1 != 0
                                ? quota.stockData.BuyPrice1
                                : quota.stockData.NewPrice != 0
                                    ? quota.stockData.NewPrice
                                    : quota.stockData.PrevClose);
                        }
                        else if (quota.stockData.BuyCount2 >= basket.ParNum * item.BasketNum - quota.stockData.BuyCount1)
                        {
                            basket.CloseMarketValue = quota.stockData.BuyCount1 * quota.stockData.BuyPrice1 + (basket.ParNum * item.BasketNum - quota.stockData.BuyCount1) * (quota.stockData.BuyPrice2 != 0
                                ? quota.stockData.BuyPrice2
                                : quota.stockData.BuyPrice1 != 0
                                    ? quota.stockData.BuyPrice1
                                    : quota.stockData.NewPrice != 0
                                        ? quota.stockData.NewPrice
                                        : quota.stockData.PrevClose);
                        }
                        else if (quota.stockData.BuyCount3 >= basket.ParNum * item.BasketNum - quota.stockData.BuyCount1 - quota.stockData.BuyCount2)
                        {
                            basket.CloseMarketValue = quota.stockData.BuyCount1 * quota.stockData.BuyPrice1 + quota.stockData.BuyCount2 * quota.stockData.BuyPrice2 + (basket.ParNum * item.BasketNum - quota.stockData.BuyCount1 - quota.stockData.BuyCount2) * (quota.stockData.BuyPrice3 != 0
                                ? quota.stockData.BuyPrice3
                                : quota.stockData.BuyPrice2 != 0
                                    ? quota.stockData.BuyPrice2
                                    : quota.stockData.BuyPrice1 != 0
                                        ? quota.stockData.BuyPrice1
                                        : quota.stockData.NewPrice != 0
                                            ? quota.stockData.NewPrice
                                            : quota.stockData.PrevClose);
                        }
                        else if (quota.stockData.BuyCount4 >= basket.ParNum * item.BasketNum - quota.stockData.BuyCount1 - quota.stockData.BuyCount2 - quota.stockData.BuyCount3)
                        {
                            basket.CloseMarketValue = quota.stockData.BuyCount1 * quota.stockData.BuyPrice1 + quota.stockData.BuyCount2 * quota.stockData.BuyPrice2 + quota.stockData.BuyCount3 * quota.stockData.BuyPrice3 + (basket.ParNum * item.BasketNum - quota.stockData.BuyCount1 - quota.stockData.BuyCount2 - quota.stockData.BuyCount3) * (quota.stockData.BuyPrice4 != 0
                                ? quota.stockData.BuyPrice4
                                : quota.stockData.BuyPrice3 != 0
                                    ? quota.stockData.BuyPrice3
                                    : quota.stockData.BuyPrice2 != 0
                                        ? quota.stockData.BuyPrice2
                                        : quota.stockData.BuyPrice1 != 0
                                            ? quota.stockData.BuyPrice1
                                            : quota.stockData.NewPrice != 0
                                                ? quota.stockData.NewPrice
                                                : quota.stockData.PrevClose);
                        }
                        else
                        {
                            // As on the ask side, any remainder beyond levels 1 to 4 is priced at
                            // level 5 or its fallback, without checking BuyCount5.
                            basket.CloseMarketValue = quota.stockData.BuyCount1 * quota.stockData.BuyPrice1 + quota.stockData.BuyCount2 * quota.stockData.BuyPrice2 + quota.stockData.BuyCount3 * quota.stockData.BuyPrice3 + quota.stockData.BuyCount4 * quota.stockData.BuyPrice4 + (basket.ParNum * item.BasketNum - quota.stockData.BuyCount1 - quota.stockData.BuyCount2 - quota.stockData.BuyCount3 - quota.stockData.BuyCount4) * (quota.stockData.BuyPrice5 != 0
                                ? quota.stockData.BuyPrice5
                                : quota.stockData.BuyPrice4 != 0
                                    ? quota.stockData.BuyPrice4
                                    : quota.stockData.BuyPrice3 != 0
                                        ? quota.stockData.BuyPrice3
                                        : quota.stockData.BuyPrice2 != 0
                                            ? quota.stockData.BuyPrice2
                                            : quota.stockData.BuyPrice1 != 0
                                                ? quota.stockData.BuyPrice1
                                                : quota.stockData.NewPrice != 0
                                                    ? quota.stockData.NewPrice
                                                    : quota.stockData.PrevClose);
                        }
                        #endregion

                        // Scaled to a real amount by PriceUnit, using 1000 when the quote gives 0.
                        // The opening example above becomes 3160 with unit 1000.
                        basket.OpenMarketValue = basket.OpenMarketValue / (quota.stockData.PriceUnit==0?1000:quota.stockData.PriceUnit);
                        basket.CloseMarketValue = basket.CloseMarketValue / (quota.stockData.PriceUnit == 0 ? 1000 : quota.stockData.PriceUnit);
                        // The last price falls back to the previous close when NewPrice is 0 and
                        // is scaled the same way.
                        basket.LastPrice = Convert.ToDouble(quota.stockData.NewPrice == 0?quota.stockData.PrevClose:quota.stockData.NewPrice) / (quota.stockData.PriceUnit == 0 ? 1000 : quota.stockData.PriceUnit);
                    }                
                }

                // Open spread: ContractNum futures valued at the bid (the last price if the bid is
                // 0), minus the basket's opening cost and cash replacement. Both of those are
                // divided by Contract_unit to turn money into futures points. Example: 1 contract
                // at bid 4000, opening cost 1,170,000, cash 30,000, 1 basket and unit 300 give
                // 4000 − 3900 − 100 = 0.
                item.OpenPanKou = item.ContractNum * (item.ContractBuyPrice == 0?item.ContractLastPrice: item.ContractBuyPrice) - item.SpotBasketStockList.Sum(o => o.OpenMarketValue) / contractInfo.Contract_unit - item.CashReplaceAmt * item.BasketNum / contractInfo.Contract_unit;
                // Close spread mirrors the open spread, using the futures ask and the bid-side
                // closing cost.
                item.ClosePanKou = item.ContractNum * (item.ContractSellPrice == 0 ? item.ContractLastPrice : item.ContractSellPrice) - item.SpotBasketStockList.Sum(o => o.CloseMarketValue) / contractInfo.Contract_unit - item.CashReplaceAmt * item.BasketNum / contractInfo.Contract_unit;
                // Nominal basis minus open spread, e.g. 10 − 0 = 10 with the numbers above.
                item.OpenDiff = item.NominalBaseDiff - item.OpenPanKou;
                // Value of one basket at last prices, in futures points: the sum of LastPrice ×
                // ParNum over Contract_unit, e.g. 1,200,000 / 300 = 4000.
                item.BasketLastPrice = item.SpotBasketStockList.Sum(o => o.LastPrice * o.ParNum) / contractInfo.Contract_unit;
                // The ratios divide by BasketLastPrice, so a basket whose last-price value is 0
                // skips this block and keeps its previous basis and ratios.
                if (contractInfo != null && item.BasketLastPrice != 0)
                {
                    // Basket basis uses last prices throughout: futures value minus BasketNum
                    // baskets and their cash, in points. Example: 4010 × 1 − 1 × 4000 − 100 = −90.
                    item.BasketsBaseDiff = item.ContractLastPrice * item.ContractNum - item.BasketNum * item.SpotBasketStockList.Sum(o => o.LastPrice * o.ParNum) / contractInfo.Contract_unit - item.CashReplaceAmt * item.BasketNum / contractInfo.Contract_unit;
                    // Percentage of the basket's last-price value held in suspended stocks.
                    // Multiplying the divisor by Contract_unit turns it back into the money sum.
                    // Example: 60,000 suspended out of 1,200,000 gives 5. The up and down ratios
                    // follow the same rule.
                    item.SpotStopRatio = 100 * item.SpotBasketStockList.Where(p => p.IsStop).Sum(o => o.LastPrice * o.ParNum) / (item.BasketLastPrice * contractInfo.Contract_unit);
                    item.SpotUpRatio = 100 * item.SpotBasketStockList.Where(p => p.IsUp).Sum(o => o.LastPrice * o.ParNum) / (item.BasketLastPrice * contractInfo.Contract_unit);
                    item.SpotDownRatio = 100 * item.SpotBasketStockList.Where(p => p.IsDown).Sum(o => o.LastPrice * o.ParNum) / (item.BasketLastPrice * contractInfo.Contract_unit);
                }

                // Build-position monitors (type 1) remind when the open spread and both basis
                // values are at or above their thresholds. Other types remind when the close
                // spread and both basis values are at or below theirs. Both kinds also require all
                // three stock ratios to be at or below their limits.
                if(item.MonitorType == 1){
                    if (
                             item.OpenPanKou >= item.RemindPanKou
                             && item.BasketsBaseDiff >= item.RemindBasketsBaseDiff
                             && item.NominalBaseDiff >= item.RemindNominalBaseDiff
                             && item.SpotStopRatio <= item.RemindSpotStopRatio
                             && item.SpotUpRatio <= item.RemindSpotUpRatio
                             && item.SpotDownRatio <= item.RemindSpotDownRatio
                             )
                    {
                        item.NeedRemind = true;
                    }
                    else
                    {
                        item.NeedRemind = false;
                    }
                }else{
                    if (item.ClosePanKou <= item.RemindPanKou
                             && item.BasketsBaseDiff <= item.RemindBasketsBaseDiff
                             && item.NominalBaseDiff <= item.RemindNominalBaseDiff
                             && item.SpotStopRatio <= item.RemindSpotStopRatio
                             && item.SpotUpRatio <= item.RemindSpotUpRatio
                             && item.SpotDownRatio <= item.RemindSpotDownRatio
                             )
                    {
                        item.NeedRemind = true;
                    }
                    else
                    {
                        item.NeedRemind = false;
                    }
                }
            }
            
            // Enumerable.OrderBy and OrderByDescending are stable sorts. The second sort therefore
            // puts reminded projects first while keeping ProjectMonitorNo order within each group.
            // The new collection holds the same model objects.
            FutuSpotProjectMonitorList = new ObservableCollection<FutuSpotProjectMonitorModel>(FutuSpotProjectMonitorList.OrderBy(o => o.ProjectMonitorNo).OrderByDescending(s => s.NeedRemind).ToList());

            if (projectId > 0)
            {
                // Restores the selection by number; if that project no longer exists, this sets
                // null.
                SelectedFutuSpotProjectMonitor = FutuSpotProjectMonitorList.FirstOrDefault(o => o.ProjectMonitorNo == projectId);
            }
        }
        //爬虫获取指数行情
        private List<double> GetIndexPrice()
        {

            WebRequest wReq = WebRequest.Create("http://hq.sinajs.cn/list=sh000300,sh000016,sh000905");

            List<double> prices = new List<double>();
            try
            {
                StreamReader sr = new StreamReader(wReq.GetResponse().GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                String stockMessage = sr.ReadToEnd();

                //字符串拆分
                string[] stockMessage_Stock = (stockMessage.Split(';'));

                for (int i = 0; i < 3; i++)
                {
                    string[] stockMessage_Index = ((stockMessage_Stock[i].Split(',')));
                    prices.Add(double.Parse(stockMessage_Index[3]));
                }
            }
            catch(Exception e)
            {
                LogHelper.Logger.Error("指数行情爬取失败" + e.ToString());
            }
            return prices;
        }


        /// <summary>
        /// The view calls this with its grid before the column or export commands run. It also
        /// initializes the grid's columns under the same key the column dialog uses.
        /// </summary>
        public void SetRadGridView( RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuSpotOrderProjectMonitorView", gridView);
        }

        #region 表格通用设置
        // 列设置
        ICommand _customColumnsCommand;
        /// <summary>
        /// Created once on first read and cached, like the other commands here.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (_customColumnsCommand == null)
                {
                    _customColumnsCommand = new DelegateCommand(
                        this.DoCustomColumn);
                }
                return _customColumnsCommand;
            }
        }

        void DoCustomColumn() {

            // Works on the grid supplied by SetRadGridView, under the same key used when the grid
            // was initialized.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuSpotOrderProjectMonitorView", gridView);
            ShowDialog<SetParamDlg.GridParamDlgView>(vm);
        }

        // 数据导出
        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(
                        this.ExportData);
                }
                return _exportDataCommand;
            }
        }

        void ExportData()
        {
            GridViewExportHelper _export = new GridViewExportHelper();
            // Exports whatever grid SetRadGridView supplied.
            _export.Export(gridView, this);
        }

        #endregion

        #region 双击
        ICommand doubleClickCommand;
        public ICommand DoubleClickCommand
        {
            get
            {
                if (doubleClickCommand == null)
                {
                    doubleClickCommand = new DelegateCommand(
                        this.DoDoubleClick);
                }
                return doubleClickCommand;
            }
        }
        /// <summary>
        /// 双击跳转
        /// </summary>
        private void DoDoubleClick()
        {
            // With nothing selected, a double-click does nothing. Otherwise the selected project's
            // plan type, combination, contract, basket, quantities and both price offsets are
            // published for any subscriber to this event.
            if (SelectedFutuSpotProjectMonitor != null)
            {
                DoubleClickOrderProjectMonitorEventArg model = new DoubleClickOrderProjectMonitorEventArg();
                model.MonitorType = SelectedFutuSpotProjectMonitor.MonitorType;
                model.HedgingCombination = SelectedFutuSpotProjectMonitor.HedgingCombination;
                model.FuturesContract = SelectedFutuSpotProjectMonitor.FuturesContract;
                model.ContractNum = SelectedFutuSpotProjectMonitor.ContractNum;
                model.SpotBasket = SelectedFutuSpotProjectMonitor.SpotBasket;
                model.BasketNum = SelectedFutuSpotProjectMonitor.BasketNum;
                model.SpotPriceDeviation = SelectedFutuSpotProjectMonitor.SpotPriceDeviation;
                model.FutuPriceDeviation = SelectedFutuSpotProjectMonitor.FutuPriceDeviation;
                EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<DoubleClickOrderProjectMonitorEventArg>>().Publish(model);
            }      
        }
        #endregion

        #region 项目管理
        ICommand setMonitorCommand;
        public ICommand SetMonitorCommand {
            get {
                if (setMonitorCommand == null) {
                    setMonitorCommand = new DelegateCommand(
                        this.DoSetMonitor);
                }
                return setMonitorCommand;
            }
        }
        private void DoSetMonitor( )
        {
           
            ProjectMonitorManageDlgViewModel vm = new ProjectMonitorManageDlgViewModel(false);
            ShowDialog<ProjectMonitorManageDlgView>(vm);
            // Only the combination list is reloaded after the dialog, so count is set to 1 and
            // that single reply triggers the project request. The existing basket list is reused.
            count = 1;
            GetHedgingCombinationList();
        }
        #endregion


        #region 刷新
        ICommand _RefreshCommand;
        public ICommand RefreshCommand {
            get {
                if (_RefreshCommand == null) {
                    _RefreshCommand = new DelegateCommand(
                        this.DoRefresh);
                }
                return _RefreshCommand;
            }
        }
        private void DoRefresh( )
        {
            // Both lists reload, so two successful replies must arrive before the project list is
            // fetched again.
            count = 2;
            GetHedgingCombinationList();
            GetSpotBasketList();
        }
        #endregion


        #region IQuotaCallBack 成员

        /// <summary>
        /// Called for each subscribed quote. Only the three index codes on exchange 1 are kept,
        /// scaled by PriceUnit (1000 when 0) into their slot in prices. Other quotes are read later
        /// from the cache by CalcProject. Example: NewPrice 4000000 with unit 1000 stores 4000.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj.Code == "000300" && obj.ExchangeNo == 1)
            {
                prices[0] = Convert.ToDouble(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            if (obj.Code == "000016" && obj.ExchangeNo == 1)
            {
                prices[1] = Convert.ToDouble(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            if (obj.Code == "000905" && obj.ExchangeNo == 1)
            {
                prices[2] = Convert.ToDouble(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
        }

        #endregion
    }


}
