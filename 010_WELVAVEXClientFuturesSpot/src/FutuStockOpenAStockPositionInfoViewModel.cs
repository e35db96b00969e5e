/*
 * Shows the A-share stock positions of one product for the date chosen in a parent view. For
 * current data the rows come from the trading data center; for past dates they come from paged
 * report queries. A selection event fills the product, account, date and mode fields through
 * UpdateShowInfo, and RefreshShowInfo then rebuilds the list along the current or the history
 * path. Each row passes a filter chosen by IsIxvaVio: either a type-and-exchange rule or the index
 * type in SelectedIndexTypeInfo. A timer repeats the refresh only while current data is shown, and
 * zero last prices start a separate paged price query that patches the displayed rows.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Application = System.Windows.Application;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack, but its quote handler is empty, so prices reach rows only through
    /// the report queries below.
    /// </summary>
    public class FutuStockOpenAStockPositionInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// True when the selected date is current; it picks the live path in RefreshShowInfo and
        /// decides whether UpdateShowInfo starts the timer.
        /// </summary>
        private bool IsCurrData = false;
        private bool IsNomalRight = false;
        /// <summary>
        /// 虹墙内权限
        /// </summary>
        private bool IsIxvaVio = false;
        /// <summary>
        /// These hold the context copied from the last selection event. InitDate is used as both
        /// begin and end date of the report queries, so each query covers a single day.
        /// </summary>
        private int InitDate;
        private int ProductNo;
        private int AssetAccountNo;
        /// <summary>
        /// Set once any row arrives with a zero last price, and from then on each current refresh
        /// also runs GetStockConjuncture. Nothing in this class clears it.
        /// </summary>
        private bool IsLastPrice = false;
        /// <summary>
        /// Send stamps of the latest history and price queries. A reply whose IntTag differs is
        /// dropped, so only pages of the newest request are used.
        /// </summary>
        private int hisStockPosiSendTime;
        private int StockPosiSendTime;

        /// <summary>
        /// The bound collection is replaced as a whole rather than edited, so each refresh raises
        /// one property change.
        /// </summary>
        public ObservableCollection<FutuStockOpenAStockPositionModel> StockPosiInfos
        {
            get { return _StockPosiInfos; }
            set { SetProperty(ref _StockPosiInfos, value, "StockPosiInfos"); }
        }

        /// <summary>
        /// Shows the index-type chooser only to users who hold the menu right checked in the
        /// constructor.
        /// </summary>
        public Visibility IsNamorl
        {
            get { return _IsNamorl; }
            set { SetProperty(ref _IsNamorl, value, "IsNamorl"); }
        }

        /// <summary>
        /// Changing the choice runs RefreshShowInfo, so the filter takes effect at once; assigning
        /// null only stores the value.
        /// </summary>
        public IndexTypeModel SelectedIndexTypeInfo
        {
            get
            {
                return _SelectedIndexTypeInfo;
            }
            set
            {
                SetProperty(ref _SelectedIndexTypeInfo, value, "SelectedIndexTypeInfo");
                if (value != null)
                    RefreshShowInfo();
            }
        }

        public List<IndexTypeModel> IndexTypeInfos
        {
            get
            {
                return _IndexTypeInfos;
            }
            set
            {
                SetProperty(ref _IndexTypeInfos, value, "IndexTypeInfos");
            }
        }

        System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Page size for both report queries. A reply with this many rows or more is taken to mean
        /// another page follows.
        /// </summary>
        private int maxQueryCount = 100;
        private List<FutuStockOpenAStockPositionModel> hisStockPosiLists = new List<FutuStockOpenAStockPositionModel>();
        private List<FutuStockOpenAStockPositionModel> stockPosiLists = new List<FutuStockOpenAStockPositionModel>();
        IndexTypeModel _SelectedIndexTypeInfo;
        List<IndexTypeModel> _IndexTypeInfos;
        List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

        #region 属性
        ObservableCollection<FutuStockOpenAStockPositionModel> _StockPosiInfos = new ObservableCollection<FutuStockOpenAStockPositionModel>();
        Visibility _IsNamorl = Visibility.Collapsed;
        #endregion
        public FutuStockOpenAStockPositionInfoViewModel()
        {
            // Until the parent publishes a selection, the context fields keep their defaults;
            // UpdateShowInfo fills them when the event arrives.
            EventAggregator.GetEvent<PubSubEvent<FutuStockOpenInfoSelectedChangeAStockArgs>>().Subscribe(UpdateShowInfo);

            // Without this right, IndexTypeInfos and SelectedIndexTypeInfo stay null, and
            // FillterStockPosi then keeps every row.
            IsNomalRight = SystemFunctionCenter.Instance.IsExistMenuNo(11024031);
            IsNamorl = IsNomalRight ? Visibility.Visible : Visibility.Collapsed;

            if (IsNomalRight)
            {
                IndexTypeInfos = new List<IndexTypeModel>();
                // The first entry is the default. FillterStockPosi compares these names as literal
                // strings, so an entry matching none of its names keeps every row.
                IndexTypeInfos.Add(new IndexTypeModel() { IndexTypeName = "所有类型" });
                IndexTypeInfos.Add(new IndexTypeModel() { IndexTypeName = "IF" });
                IndexTypeInfos.Add(new IndexTypeModel() { IndexTypeName = "IC" });
                IndexTypeInfos.Add(new IndexTypeModel() { IndexTypeName = "IH" });
                IndexTypeInfos.Add(new IndexTypeModel() { IndexTypeName = "基金" });
                // This assignment already runs RefreshShowInfo once, while the context fields
                // still hold their defaults.
                SelectedIndexTypeInfo = IndexTypeInfos.FirstOrDefault();
            }


            int value = 0;
            int.TryParse(DateTime.Now.Ticks.ToString(), out value);
            // The interval lies between 4000 and 5999 ms, since Next(2000) returns 0 to 1999. The
            // timer is enabled here, and UpdateShowInfo later starts or stops it for each
            // selection.
            timer.Interval = 4000 + new Random(value).Next(2000);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;

        }

        /// <summary>
        /// Guard flag for Timer_Elapsed: 0 means idle, 1 means a refresh is in progress.
        /// </summary>
        long intTimer = 0;
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            myDispatachInvoke(() =>
            {
                // Exchange returns the old value, so only a tick that finds 0 refreshes. A tick
                // that arrives during a running refresh is skipped, not queued.
                if (Interlocked.Exchange(ref intTimer, 1) == 0)
                {
                    RefreshShowInfo();
                    Interlocked.Exchange(ref intTimer, 0);
                }
            });
        }

        #region 命令
        ICommand _refreshShowInfosComm;
        public ICommand RefreshShowInfosComm
        {
            get
            {
                if (_refreshShowInfosComm == null)
                {
                    _refreshShowInfosComm = new DelegateCommand(RefreshShowInfo);
                }
                return _refreshShowInfosComm;
            }
        }
        #endregion

        #region 方法
        public void UpdateShowInfo(FutuStockOpenInfoSelectedChangeAStockArgs updateargs = null)
        {
            // A null argument, the default, leaves the context and the timer as they are.
            if (updateargs != null)
            {
                IsCurrData = updateargs.IsCurrData;
                InitDate = updateargs.InitDate;
                ProductNo = updateargs.Product_No;
                AssetAccountNo = updateargs.StockAssetAccountNo;
                IsIxvaVio = updateargs.IsIxvaVio;

                subCodes = new List<SubQuotationCode>();
                // The refresh runs on a pool thread. The timer is started after that first refresh
                // only for current data; in history mode it is stopped, so past dates are not
                // queried again on every tick.
                Task.Factory.StartNew(() =>
                {
                    RefreshShowInfo();

                    if (IsCurrData)
                        timer.Start();
                    else
                        timer.Stop();
                });
            }
        }

        public void RefreshShowInfo()
        {
            // All three lists are replaced first, so the grid empties at once and the chosen path
            // fills it again.
            stockPosiLists = new List<FutuStockOpenAStockPositionModel>();
            hisStockPosiLists = new List<FutuStockOpenAStockPositionModel>();
            StockPosiInfos = new ObservableCollection<FutuStockOpenAStockPositionModel>();

            if (IsCurrData)
            {
                GetCurrPosiInfos();
                // IsLastPrice is read right after GetCurrPosiInfos, which may have just set it.
                if (IsLastPrice)
                {
                    GetStockConjuncture();
                }
            }
            else
                GetHisPosiInfos();
        }

        /// <summary>
        /// Reads the cached positions synchronously and keeps the rows of ProductNo that pass the
        /// active filter.
        /// </summary>
        private void GetCurrPosiInfos()
        {
            var infos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
            foreach (StockPositionInfoModel pmodel in infos)
            {
                // This is the Nav of the selected product, or 0 when the product is missing from
                // ProductsNav. It is looked up again for every row.
                var probj = AccountDataCenterManager.Instance.InStockAccountDataCenter.ProductsNav.FirstOrDefault(o => o.Pd_No == ProductNo);
                if (pmodel.Product_No == ProductNo)
                {
                    var model = new FutuStockOpenAStockPositionModel(pmodel, probj == null ? 0 : probj.Nav);
                    // Inside IxvaVio only the IxvaVio rule applies; otherwise the index-type
                    // filter applies.
                    if ((!IsIxvaVio && FillterStockPosi(model)) || (IsIxvaVio && FillterStockPosiForIxvaVio(model)))
                    {
                        stockPosiLists.Add(model);

                        if (model.LastPrice == 0)
                        {
                            IsLastPrice = true;
                        }
                    }
                }
            }

            // The collection is swapped on the UI dispatcher because RefreshShowInfo can be
            // reached from the pool thread started in UpdateShowInfo.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StockPosiInfos = new ObservableCollection<FutuStockOpenAStockPositionModel>(stockPosiLists);
            }));
        }

        /// <summary>
        /// Requests one page of history positions for ProductNo on InitDate. queryId is the row
        /// cursor and is 0 for the first page.
        /// </summary>
        private void GetHisPosiInfos(ulong queryId = 0)
        {
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_38DTO dto = new ReqFuncrptL_4_38DTO(Operator.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.pd_no = ProductNo;
            dto.row_count = maxQueryCount;
            dto.row_id = queryId;
            dto.begin_date = InitDate;
            dto.end_date = InitDate;
            // The tag is minutes, seconds and milliseconds: at 10:12:34.567 it is 1234567, which
            // fits an int.
            hisStockPosiSendTime = int.Parse(DateTime.Now.ToString("mmssfff"));
            dto.IntTag = hisStockPosiSendTime;
            string serialNo = "";

            Operator.TradeLogic.AsyncSend(dto, out serialNo, Instance_OnReceviedQueryHisStockPosiData);
        }

        private void Instance_OnReceviedQueryHisStockPosiData(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            // The handler detaches itself from the request before any other work, and each
            // following page's request attaches it again.
            req.OnReceviedCallBack -= Instance_OnReceviedQueryHisStockPosiData;
            // A failed reply, or one with an older tag, is dropped, and that also ends the paging
            // chain for the older request.
            if (req.IsSuccess && req.IntTag == hisStockPosiSendTime)
            {
                if (req.IsSuccess && req.IntTag == hisStockPosiSendTime)
                {
                    var models = RptAsset.GetFuncrptL_4_38Models(req, unpack);
                    if (models != null)
                    {
                        // Tracks the highest row_id in the page, which becomes the cursor for the
                        // next page.
                        ulong lastRowId = 0;
                        foreach (var item in models)
                        {
                            // This check runs for every returned row, including rows of other
                            // products.
                            if (item.last_price == 0)
                            {
                                IsLastPrice = true;
                            }
                            lastRowId = Math.Max(lastRowId, item.row_id);
                            if (item.pd_no == ProductNo)
                            {
                                // Two ratios are derived here. A float_pandl of 500 on a cost_amt
                                // of 10000 gives 0.05, and a last_price of 10.5 over a
                                // pre_close_price of 10 gives (10.5 - 10) / 10 = 0.05.
                                FutuStockOpenAStockPositionModel model = new FutuStockOpenAStockPositionModel()
                                {
                                    InitDate = item.init_date,
                                    CostPrice = item.cost_price,
                                    AvailableQty = item.trade_avail_qty,
                                    CurrCostAmt = item.cost_amt,
                                    ExchGroupNo = item.exch_group_no,
                                    ExchNo = item.exch_no,
                                    ExchName = DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", item.exch_no.ToString()),
                                    FloatPandl = item.float_pandl,
                                    FloatPandlRadio = item.float_pandl / item.cost_amt,
                                    HoldNAVRatio = item.posi_nav_ratio,
                                    HoldPosiMarketValue = item.posi_market_value,
                                    HoldQty = item.curr_qty,
                                    LastPrice = item.last_price,
                                    FloatPriceRadio = (item.last_price - item.pre_close_price) / item.pre_close_price,
                                    Product_No = item.pd_no,
                                    ProNAV = item.nav_asset,
                                    StockAssetAccountNo = item.asset_acco_no,
                                    StockCodeNo = item.stock_code_no,
                                    StopFlagStr = "/",
                                    StockType = item.stock_type
                                };

                                // Names are resolved from the code-number maps; any lookup that
                                // returns null leaves its name fields unset.
                                var stock = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                                var pd = DataToNoMap.Instance.GetProductInfoByNo(item.pd_no);
                                var group = DataToNoMap.Instance.GetExchGroupByNo(item.exch_group_no);
                                var asset = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);
                                if (stock != null)
                                {
                                    model.StockName = stock.StockName;
                                    model.StockCode = stock.StockCode;
                                }
                                if (pd != null)
                                {
                                    model.Product_Name = pd.pd_name;
                                }
                                if (group != null)
                                {
                                    model.ExchGroupName = group.exch_group_name;
                                }
                                if (asset != null)
                                {
                                    model.StockAssetAccountName = asset.asset_acco_name;
                                }

                                if ((!IsIxvaVio && FillterStockPosi(model)) || (IsIxvaVio && FillterStockPosiForIxvaVio(model)))
                                {
                                    hisStockPosiLists.Add(model);
                                }
                            }
                        }

                        // With a page size of 100, a full page asks for the next page starting
                        // from lastRowId. A shorter page ends the chain and publishes all kept
                        // rows at once.
                        if (models.Count >= maxQueryCount)
                        {
                            GetHisPosiInfos(lastRowId);
                        }
                        else
                        {
                            StockPosiInfos = new ObservableCollection<FutuStockOpenAStockPositionModel>(hisStockPosiLists);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pages through the price report for InitDate, with no product filter, to fill in last
        /// prices on the rows already shown.
        /// </summary>
        private void GetStockConjuncture(ulong queryId = 0)
        {
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrptL_4_106DTO dto = new ReqFuncrptL_4_106DTO(Operator.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.row_count = maxQueryCount;
            dto.row_id = queryId;
            dto.qry_begin_date = InitDate;
            dto.qry_end_date = InitDate;
            StockPosiSendTime = int.Parse(DateTime.Now.ToString("mmssfff"));
            dto.IntTag = StockPosiSendTime;
            string serialNo = "";

            Operator.TradeLogic.AsyncSend(dto, out serialNo, ReqHisQueryStockPosi_OnReceviedCallBack);
        }

        /// <summary>
        /// Updates in place every displayed row whose StockCodeNo matches a returned row. For
        /// example, a last_price of 12.3 with a HoldQty of 1000 sets HoldPosiMarketValue to 12300.
        /// </summary>
        private void ReqHisQueryStockPosi_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpack)
        {
            req.OnReceviedCallBack -= ReqHisQueryStockPosi_OnReceviedCallBack;
            if (req.IsSuccess && req.IntTag == StockPosiSendTime)
            {
                var models = RptAsset.GetFuncrptL_4_106Models(req, unpack);
                // An empty page ends the chain without touching any row.
                if (models != null && models.Count > 0)
                {
                    ulong lastRowId = 0;

                    foreach (var item in models)
                    {
                        lastRowId = Math.Max(lastRowId, item.row_id);
                        var objs = StockPosiInfos.Where(o => o.StockCodeNo == item.stock_code_no);
                        if (objs != null)
                        {
                            foreach (var model in objs)
                            {
                                model.LastPrice = item.last_price;
                                model.HoldPosiMarketValue = item.last_price * model.HoldQty;
                            }
                        }
                    }
                    // Asks for the next page from the highest row_id, by the same rule as the
                    // history query.
                    if (models.Count >= maxQueryCount)
                        GetStockConjuncture(lastRowId);
                }
            }
        }

        /// <summary>
        /// 持仓数据显示前过滤
        /// </summary>
        /// <param name="item"></param>
        private bool FillterStockPosi(FutuStockOpenAStockPositionModel item)
        {
            // Returns true to keep the row; when no index type is selected, every row is kept.
            bool result = true;
            // The constituent list is fetched on every call, which means once per row.
            var alllist = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuIndexStockInfos();

            // For the first entry, a row stays if its stock appears in any index list or is one of
            // the three listed codes; a code outside all of them is dropped.
            if (SelectedIndexTypeInfo != null && SelectedIndexTypeInfo.IndexTypeName == "所有类型" && alllist.FirstOrDefault(o => o.stock_code_no == item.StockCodeNo) == null
                && item.StockCode != "510300" && item.StockCode != "510500" && item.StockCode != "510050")
                return false;

            // IC, IH and IF each keep only stocks listed under one index_name. A stock listed only
            // under 沪深300 is dropped by IC and IH but kept by IF.
            if (SelectedIndexTypeInfo != null && SelectedIndexTypeInfo.IndexTypeName == "IC" && alllist.Where(o => o.index_name == "中证500").FirstOrDefault(o => o.stock_code_no == item.StockCodeNo) == null)
                return false;
            if (SelectedIndexTypeInfo != null && SelectedIndexTypeInfo.IndexTypeName == "IH" && alllist.Where(o => o.index_name == "上证50").FirstOrDefault(o => o.stock_code_no == item.StockCodeNo) == null)
                return false;
            if (SelectedIndexTypeInfo != null && SelectedIndexTypeInfo.IndexTypeName == "IF" && alllist.Where(o => o.index_name == "沪深300").FirstOrDefault(o => o.stock_code_no == item.StockCodeNo) == null)
                return false;

            // The fund entry keeps only the three listed codes, whatever the index lists contain.
            if (SelectedIndexTypeInfo != null && SelectedIndexTypeInfo.IndexTypeName == "基金" && item.StockCode != "510300" && item.StockCode != "510500" && item.StockCode != "510050")
                return false;

            return result;
        }

        /// <summary>
        /// 虹墙内数据显示前过滤
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool FillterStockPosiForIxvaVio(FutuStockOpenAStockPositionModel item)
        {
            bool result = false;
            // The IxvaVio rule keeps only A-share rows whose exchange is neither Shanghai nor
            // Shenzhen.
            if (item.StockType == (int)StockType.ST_A && item.ExchNo != (int)ExchType.EXCH_SS && item.ExchNo != (int)ExchType.EXCH_SZ)
                return true;
            return result;
        }
        #endregion

        #region 行情接收
        /// <summary>
        /// Quote pushes have no effect on the rows; prices come from the report query in
        /// GetStockConjuncture.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
        }
        #endregion

        /// <summary>
        /// The stored grid is the one the custom-column dialog and the export work on, and it stays
        /// null until this method is called. InitGridField receives the same view key that the
        /// column dialog uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuStockOpenAStockPositionInfoView", gridView);
        }

        //自定义列
        private RadGridView gridView = null;

        #region 自定义列
        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuStockOpenAStockPositionInfoView", this.gridView, null);
            base.ShowDialog<GridParamDlgView>(vm);
        }
        #endregion

        #region 导出数据
        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }
        void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }
        #endregion

        #region 销毁资源
        /// <summary>
        /// Unsubscribing stops selection events from reaching a closed view. The timer is
        /// stopped here.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<FutuStockOpenInfoSelectedChangeAStockArgs>>().Unsubscribe(UpdateShowInfo);
            timer.Stop();
            // Elapsed is detached as well, so no later tick calls RefreshShowInfo on this
            // instance.
            timer.Elapsed -= Timer_Elapsed;
            base.UnInit();
        }

        #endregion
    }
}
