/*
 * Shows the positions a product holds in the constituent stocks of a selected index, either for
 * the current day or for a past date. A selection-change event feeds UpdateShowInfo, which stores
 * the product, index, date and current-day flag, filters the index constituent list, then runs
 * RefreshShowInfo on a background task. Current-day rows are built from the in-memory stock
 * position data, and a paged price query may then overwrite their last price and market value.
 * Past-date rows come from a paged asynchronous position query that keeps requesting pages until a
 * short one arrives. A timer repeats the refresh only while current-day data is shown, and UnInit
 * detaches both the event and the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Model;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System.Windows;
using WELVAVEX.Client.SetParamDlg;
using System.Timers;
using System.Threading.Tasks;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 描述：期货现货业务_期货视图头寸信息
    /// </summary>
    public class FutuStockOpenIndexStockInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 变量
        /// <summary>
        /// 是否是当日
        /// </summary>
        private bool IsCurrData = false;
        /// <summary>
        /// 初始日期
        /// </summary>
        private int InitDate = 0;
        /// <summary>
        /// 产品代码
        /// </summary>
        private int ProductNo = 0;
        /// <summary>
        /// 指数代码
        /// </summary>
        private int IndexCodeNo = 0;
        /// <summary>
        /// 频限制，每条请求查询的记录数
        /// </summary>
        private int maxQueryCount = 100;
        /// <summary>
        /// 是否可以获取最新价
        /// </summary>
        private bool IsLastPrice = false;
        /// <summary>
        /// 头寸信息
        /// </summary>
        private List<FutuStockOpenIndexStockPosiModel> hisStockPosiLists = new List<FutuStockOpenIndexStockPosiModel>();
        /// <summary>
        /// 行情代码
        /// </summary>
        private List<SubQuotationCode> subCodes = new List<SubQuotationCode>();
        /// <summary>
        /// 计时器
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>
        /// 历史头寸列表序列号
        /// </summary>
        private int hisStockPosiSendTime = 0;
        /// <summary>
        /// 指数成分股信息
        /// </summary>
        private List<FutuIndexStockInfoModel> indexStockList = new List<FutuIndexStockInfoModel>();
        /// <summary>
        /// 股指头寸列表序列号
        /// </summary>
        private int StockPosiSendTime = 0;
        /// <summary>
        /// 头寸信息
        /// </summary>
        private List<FutuStockOpenIndexStockPosiModel> stockPosiLists = new List<FutuStockOpenIndexStockPosiModel>();
        /// <summary>
        /// 当前定时器的个数
        /// </summary>
        private Int64 intTimer = 0;
        /// <summary>
        /// 股指头寸数据
        /// </summary>
        private ObservableCollection<FutuStockOpenIndexStockPosiModel> _StockPosiInfos = new ObservableCollection<FutuStockOpenIndexStockPosiModel>();
        #endregion

        #region 字段

        /// <summary>
        /// 股指头寸数据
        /// </summary>
        public ObservableCollection<FutuStockOpenIndexStockPosiModel> StockPosiInfos
        {
            get { return _StockPosiInfos; }
            set { this.SetProperty(ref _StockPosiInfos, value, "StockPosiInfos"); }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public FutuStockOpenIndexStockInfoViewModel()
        {
            // This subscription is the only way a selection reaches the view model; UnInit removes
            // the same handler.
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<FutuIndexStockOpenInfoSelectedChangeArgs>>().Subscribe(UpdateShowInfo);//更新视图

            int count = 0;
            int.TryParse(DateTime.Now.Ticks.ToString(), out count);
            // Next(2000) returns 0 to 1999, so the interval falls between 4000 and 5999 ms.
            timer.Interval = 4000 + new Random(count).Next(2000);
            timer.Elapsed += Timer_Elapsed;
            // Ticking starts here, before any selection arrives; until UpdateShowInfo runs,
            // IsCurrData is false, so a tick takes the past-date branch with product 0 and date 0.
            timer.Enabled = true;
        }

        /// <summary>
        /// 定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.myDispatachInvoke(() =>
            {
                // Interlocked.Exchange sets intTimer to 1 and returns the old value, so only a
                // tick that finds 0 refreshes; a tick that arrives while another refresh holds the
                // flag is dropped, not queued.
                if (System.Threading.Interlocked.Exchange(ref intTimer, 1) == 0)
                {
                    RefreshShowInfo();
                    // The flag clears as soon as RefreshShowInfo returns, which is after the
                    // requests are sent but before their asynchronous replies arrive; the IntTag
                    // checks in the reply handlers then drop replies from older sends.
                    System.Threading.Interlocked.Exchange(ref intTimer, 0);
                }
            }, "Timer_Elapsed");
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="updateargs"></param>
        public void UpdateShowInfo(FutuIndexStockOpenInfoSelectedChangeArgs updateargs = null)
        {
            // A null argument, the default, leaves all state and the timer untouched.
            if (updateargs != null)
            {
                this.IsCurrData = updateargs.IsCurrData;//是否是当日
                this.InitDate = updateargs.InitDate;//初始日期
                this.ProductNo = updateargs.Product_No;//产品代码
                this.IndexCodeNo = updateargs.IndexCodeNo;//指数代码
                subCodes = new List<SubQuotationCode>();
                // Only constituents of the chosen index are kept; both row builders drop any stock
                // whose code number is not in this list.
                indexStockList = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuIndexStockInfos().Where(o => o.index_no == updateargs.IndexCodeNo).ToList();
                // The first refresh runs on a thread-pool task, and the timer is started or
                // stopped only after that refresh returns.
                Task.Factory.StartNew(() =>
                {
                    RefreshShowInfo();
                    // Periodic refresh applies only to current-day data; a past date is loaded
                    // once per selection.
                    if (this.IsCurrData)
                        timer.Start();
                    else
                        timer.Stop();
                });
            }
        }

        /// <summary>
        /// 刷新显示信息
        /// </summary>
        public void RefreshShowInfo()
        {
            // All three collections are replaced first, so the grid empties and rows from the
            // previous product, index or date never mix with the new ones while replies are
            // pending.
            stockPosiLists = new List<FutuStockOpenIndexStockPosiModel>();//头寸信息
            hisStockPosiLists = new List<FutuStockOpenIndexStockPosiModel>();
            StockPosiInfos = new ObservableCollection<FutuStockOpenIndexStockPosiModel>();
            if (this.IsCurrData)
            {
                GetCurrPosiInfos();
                // IsLastPrice starts false and is only ever set to true, so once any row has had a
                // zero price, every later current-day refresh also sends the price query.
                if (IsLastPrice)
                {
                    GetStockConjuncture();
                }
            }
            else
            {
                GetHisPosiInfos();
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 组装当日的持仓信息
        /// </summary>
        private void GetCurrPosiInfos()
        {
            // Positions are kept only when both the product number matches and the stock is in the
            // index constituent list.
            foreach (StockPositionInfoModel posiItem in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo())
            {
                // This lookup does not depend on posiItem, so it gives the same result on every
                // pass; a missing NAV entry passes 0 to the row model.
                ProductNavDataModel pronav = AccountDataCenterManager.Instance.InStockAccountDataCenter.ProductsNav.FirstOrDefault(o => o.Pd_No == this.ProductNo);
                if (posiItem.Product_No == ProductNo && indexStockList.FirstOrDefault(o => o.stock_code_no == posiItem.StockCodeNo) != null)//产品代码=i_prodcode
                {
                    FutuStockOpenIndexStockPosiModel posimodel = new FutuStockOpenIndexStockPosiModel(posiItem, pronav == null ? (double)0 : pronav.Nav);
                    stockPosiLists.Add(posimodel);
                    // A zero last price means prices must be fetched by GetStockConjuncture after
                    // this pass.
                    if (posimodel.LastPrice == 0)
                    {
                        IsLastPrice = true;
                    }
                }
            }
            // BeginInvoke queues the assignment on the dispatcher and returns at once, so
            // StockPosiInfos still holds the empty collection from RefreshShowInfo when this
            // method returns.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StockPosiInfos = new ObservableCollection<FutuStockOpenIndexStockPosiModel>(stockPosiLists);
            }));
        }
        /// <summary>
        /// 查询历史持仓信息
        /// </summary>
        /// <param name="queryId"></param>
        private void GetHisPosiInfos(ulong queryId = 0)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();//操作员信息
            // Request 4_38 asks for one page of up to maxQueryCount rows for this product, with
            // queryId as the row cursor (0 for the first page) and both begin and end date set to
            // InitDate, so only that single day is covered.
            ReqFuncrptL_4_38DTO req = new ReqFuncrptL_4_38DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.pd_no = this.ProductNo;
            req.row_count = this.maxQueryCount;
            req.row_id = queryId;
            req.begin_date = this.InitDate;
            req.end_date = this.InitDate;

            //发送异步请求
            hisStockPosiSendTime = Int32.Parse(DateTime.Now.ToString("mmssfff"));
            // The tag is minutes, seconds and milliseconds read as a number: at 10:12:34.567 it is
            // 1234567, and the largest possible value, 5959999, fits an int. Each send overwrites
            // hisStockPosiSendTime, so only the reply to the latest request passes the tag check.
            req.IntTag = hisStockPosiSendTime;
            string errinfo;
            op.TradeLogic.AsyncSend(req, out errinfo, Instance_OnReceviedQueryHisStockPosiData);
        }
        private void Instance_OnReceviedQueryHisStockPosiData(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // The handler removes itself from the request before any check, whether or not the
            // reply is accepted.
            req.OnReceviedCallBack -= Instance_OnReceviedQueryHisStockPosiData;

            // A reply whose tag differs from the latest send time belongs to an earlier request,
            // such as one sent before a new selection or timer refresh, and is dropped with no
            // effect.
            if (req.IsSuccess && req.IntTag == hisStockPosiSendTime)//保持头寸序列不能错乱
            {
                if (req.IsSuccess && req.IntTag == hisStockPosiSendTime)
                {
                    var lSub = RptAsset.GetFuncrptL_4_38Models(req, unpack);

                    // A null result skips all further work and leaves the empty collection set by
                    // RefreshShowInfo.
                    if (lSub != null)
                    {
                        ulong queryId = 0;
                        foreach (var item in lSub)
                        {
                            // The zero-price check runs on every returned row before the product
                            // and index filter, so a row that is later discarded can still set
                            // IsLastPrice.
                            if (item.last_price == 0)
                            {
                                IsLastPrice = true;
                            }
                            // The next cursor is the largest row id on this page, counting the
                            // rows the filter below discards.
                            queryId = Math.Max(queryId, item.row_id);
                            if (item.pd_no == this.ProductNo && indexStockList.FirstOrDefault(o => o.stock_code_no == item.stock_code_no) != null)
                            {
                                // FloatPandlRadio is floating profit divided by cost amount, and
                                // FloatPriceRadio is the change from the previous close: a last
                                // price of 10.50 against a previous close of 10.00 gives (10.50 -
                                // 10.00) / 10.00 = 0.05. StopFlagStr is set to a fixed "/".
                                FutuStockOpenIndexStockPosiModel futupositionInfo = new FutuStockOpenIndexStockPosiModel()
                                {
                                    InitDate = item.init_date,//初始日期
                                    CostPrice = item.cost_price,//成本价
                                    AvailableQty = item.trade_avail_qty,//可用数量
                                    CurrCostAmt = item.cost_amt,//成本金额
                                    ExchGroupNo = item.exch_group_no,//交易组代码
                                    ExchNo = item.exch_no,//交易所
                                    ExchName = DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", item.exch_no.ToString()) as string,
                                    FloatPandl = item.float_pandl,//浮动盈亏
                                    FloatPandlRadio = item.float_pandl / item.cost_amt,//浮动盈亏比
                                    HoldNAVRatio = item.posi_nav_ratio,//持仓市值占比
                                    HoldPosiMarketValue = item.posi_market_value,//持仓市值
                                    HoldQty = item.curr_qty,//持仓数量
                                    LastPrice = item.last_price,//最新价
                                    FloatPriceRadio = (item.last_price - item.pre_close_price) / item.pre_close_price,//市值涨跌幅
                                    Product_No = item.pd_no,//产品代码
                                    ProNAV = item.nav_asset,//产品净值
                                    StockAssetAccountNo = item.asset_acco_no,//股票账户代码
                                    StockCodeNo = item.stock_code_no,//股票代码
                                    StopFlagStr = "/"//停复牌
                                };
                                // Names are resolved from the local code-number maps; any lookup
                                // that returns null leaves its name fields unset.
                                StockCodeInfo stockInfo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                                ProductInfoDataModel proInfo = DataToNoMap.Instance.GetProductInfoByNo(item.pd_no);
                                ExchGroupInfoDatasModel exchGroup = DataToNoMap.Instance.GetExchGroupByNo(item.exch_group_no);
                                AssetInfoModel asset = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);
                                if (stockInfo != null)
                                {
                                    futupositionInfo.StockName = stockInfo.StockName;//股票名称
                                    futupositionInfo.StockCode = stockInfo.StockCode;//股票代码
                                }
                                if (proInfo != null) futupositionInfo.Product_Name = proInfo.pd_name;
                                if (exchGroup != null) futupositionInfo.ExchGroupName = exchGroup.exch_group_name;
                                if (asset != null) futupositionInfo.StockAssetAccountName = asset.asset_acco_name;
                                hisStockPosiLists.Add(futupositionInfo);
                            }

                        }

                        // A full page of 100 rows or more means more may follow, so the next page
                        // is requested from the largest row id and rows keep accumulating in
                        // hisStockPosiLists. A page of 99 rows or fewer, including an empty one,
                        // ends paging and publishes the accumulated list. The new request resets
                        // the tag, so its reply passes the check above.
                        if (lSub.Count >= maxQueryCount)
                        {
                            GetHisPosiInfos(queryId);
                        }
                        else
                        {
                            StockPosiInfos = new ObservableCollection<FutuStockOpenIndexStockPosiModel>(hisStockPosiLists);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 查询历史持仓行情信息
        /// </summary>
        /// <param name="queryId"></param>
        private void GetStockConjuncture(ulong queryId = 0)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();//操作员信息
            // Request 4_106 carries no product number, only the row cursor and the single day
            // InitDate, so returned rows are matched to grid rows by stock code number alone.
            ReqFuncrptL_4_106DTO req = new ReqFuncrptL_4_106DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_count = this.maxQueryCount;
            req.row_id = queryId;
            req.qry_begin_date = this.InitDate;
            req.qry_end_date = this.InitDate;

            //发送异步请求
            StockPosiSendTime = Int32.Parse(DateTime.Now.ToString("mmssfff"));
            // As with the position query, the send-time tag means only the reply to the latest
            // price request is processed.
            req.IntTag = StockPosiSendTime;
            string errinfo;
            op.TradeLogic.AsyncSend(req, out errinfo, ReqHisQueryStockPosi_OnReceviedCallBack);
        }
        private void ReqHisQueryStockPosi_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {

            req.OnReceviedCallBack -= ReqHisQueryStockPosi_OnReceviedCallBack;

            if (req.IsSuccess && req.IntTag == StockPosiSendTime)//保持头寸序列不能错乱
            {
                var lSub = RptAsset.GetFuncrptL_4_106Models(req, unpack);

                // A null or empty page ends paging without changing any row.
                if (lSub != null && lSub.Count > 0)
                {
                    ulong queryId = 0;
                    foreach (var item in lSub)
                    {
                        queryId = Math.Max(queryId, item.row_id);

                        // Rows are matched against the collection currently bound to the grid, not
                        // stockPosiLists; stocks with no matching row are skipped, and every row
                        // with the same code number gets the price.
                        var list = StockPosiInfos.Where(o => o.StockCodeNo == item.stock_code_no);
                        if (list != null)
                        {
                            foreach (var model in list)
                            {
                                model.LastPrice = item.last_price;//最新价
                                // Existing models are edited in place: for example, 1000 held
                                // shares at a last price of 12.30 give a market value of 12300.
                                model.HoldPosiMarketValue = item.last_price * model.HoldQty;//市值
                            }
                        }
                    }

                    // Paging follows the same full-page rule as the position query, with the
                    // cursor taken from the largest row id.
                    if (lSub.Count >= maxQueryCount)
                    {
                        GetStockConjuncture(queryId);
                    }
                }
            }
        }

        #endregion

        #region IQuotaCallBack 成员

        public void OnQuotationRecevied(QuotationData obj)
        {

        }

        #endregion

        #region 表格基本设置

        private RadGridView gridView;
        /// <summary>
        /// Stores the grid used by the export and column commands and applies the saved column
        /// layout kept under the FutuStockOpenAStockPositionInfoView key; both commands read
        /// gridView, so this has to run before either of them.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuStockOpenAStockPositionInfoView", gridView);
        }
        #endregion

        #region 表格列设置命令

        private ICommand customColumnsCommand;

        public ICommand CustomColumnsCommand
        {
            get
            {
                // The command is created on first access, and the same instance is returned
                // afterwards.
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // The dialog uses the same layout key as SetRadGridView, so column choices made here
            // go to the settings that grid loads.
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel(
                "FutuStockOpenAStockPositionInfoView", 
                this.gridView, null);
            ShowDialog<GridParamDlgView>(viewModel);
        }



        #endregion

        #region 导出数据
        private ICommand _exportDataCommand;

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            // Exports the contents of the grid stored by SetRadGridView.
            exportHelper.Export(gridView, this);
        }
        #endregion


        public override void UnInit()
        {
            // Both the event subscription and the timer handler are removed before base.UnInit, so
            // no later selection or tick can start another refresh.
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<FutuIndexStockOpenInfoSelectedChangeArgs>>().Unsubscribe(UpdateShowInfo);//更新视图
            timer.Stop();
            timer.Elapsed -= Timer_Elapsed;
            base.UnInit();
        }

    }
}
