/*
 * Shows stock index futures positions rolled up per index for one product, either from the live
 * position cache or from a paged historical report query for a single date. A selection event from
 * elsewhere sets the mode, date and product through UpdateShowInfo, which calls RefreshShowInfo.
 * In live mode a timer repeats that refresh every few seconds. The historical path sends a request
 * whose callback keeps requesting pages until a short page arrives, then aggregates. Both paths
 * group IF, IC and IH contracts and replace FutuPosiInfos wholesale, and selecting a row publishes
 * events that tell other views which index and futures prefix to show.
 */
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.SetParamDlg;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom.Extensions;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指期货开仓-指数持仓VM
    /// </summary>
    public class FutuStockOpenIndexPosiInfoViewModel : LDWindowViewModel,IQuotaCallBack
    {
        #region 变量
        /// <summary>
        /// IsCurrData picks the live or the historical path, InitDate is the query date and
        /// ProductNo filters positions; these three are set only by UpdateShowInfo and are copied
        /// into the events published when a row is selected.
        /// </summary>
        private bool IsCurrData = false;
        private int InitDate;
        private int ProductNo;
        private int AssetAccountNo;

        /// <summary>
        /// 定时器
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();

        /// <summary>
        /// 历史持仓信息发送时间
        /// </summary>
        int hisFutuPosiSendTime = 0;

        /// <summary>
        /// 每次请求的最大请求数
        /// </summary>
        int maxQueryCount = 100;

        /// <summary>
        /// 历史所有合约持仓信息
        /// </summary>
        List<FutuStockOpenFutuPositionModel> hisFutuPosiLists = new List<FutuStockOpenFutuPositionModel>();

        /// <summary>
        /// 保存当前行情代码的类
        /// </summary>
        List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

        /// <summary>
        /// 定时刷新用来防止多线程冲突的标志
        /// </summary>
        private long intTimer;

        /// <summary>
        /// 页面表格
        /// </summary>
        RadGridView gridView;

        /// <summary>
        /// Loaded once in the constructor; each aggregated row looks up its index here by display
        /// name, so the names matched in GetCurrPosiInfos and the history callback must appear in
        /// this list.
        /// </summary>
        List<FutuIndexInfoModel> indexCodeInfos = new List<FutuIndexInfoModel>();
        #endregion

        #region 属性
        /// <summary>
        /// 选中项
        /// </summary>
        FutuStockOpenIndexPosiModel _SelectedItem = new FutuStockOpenIndexPosiModel();
        public FutuStockOpenIndexPosiModel SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                SetProperty(ref _SelectedItem, value);
                // Clearing the selection stores null but publishes nothing, so other views keep
                // showing their last selection.
                if (value != null)
                {
                    // Tells the index stock view which index is selected, together with the
                    // current mode, date and product.
                    FutuIndexStockOpenInfoSelectedChangeArgs openInfoArgs = new FutuIndexStockOpenInfoSelectedChangeArgs
                    {
                        IndexCodeNo = value.IndexCodeNo,
                        InitDate = InitDate,
                        IsCurrData = IsCurrData,
                        Product_No = ProductNo,
                    };
                    EventAggregator.GetEvent<PubSubEvent<FutuIndexStockOpenInfoSelectedChangeArgs>>().Publish(openInfoArgs);

                    // IndexSub takes the first two characters of the index code, not of a futures
                    // contract code, and IsFromIndex marks that this futures selection came from
                    // the index grid.
                    FutuStockOpenInfoSelectedFutuChangeArgs futuArgs = new FutuStockOpenInfoSelectedFutuChangeArgs
                    {
                        IndexSub = value.IndexCode.Substring(0, 2),
                        InitDate = InitDate,
                        IsCurrData = IsCurrData,
                        Product_No = ProductNo,
                        IsFromIndex = true,
                    };
                    EventAggregator.GetEvent<PubSubEvent<FutuStockOpenInfoSelectedFutuChangeArgs>>().Publish(futuArgs);
                }
            }
        }

        /// <summary>
        /// 折算指数持仓集合
        /// </summary>
        ObservableCollection<FutuStockOpenIndexPosiModel> _FutuPosiInfos = new ObservableCollection<FutuStockOpenIndexPosiModel>();
        public ObservableCollection<FutuStockOpenIndexPosiModel> FutuPosiInfos
        {
            get { return _FutuPosiInfos; }
            // Replacing the whole collection raises one property change, which is how both refresh
            // paths publish new data instead of editing items in place.
            set { SetProperty(ref _FutuPosiInfos, value); }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public FutuStockOpenIndexPosiInfoViewModel()
        {
            //股指期货开仓信息选中项改变事件
            EventAggregator.GetEvent<PubSubEvent<FutuIndexOpenInfoSelectedChangeArgs>>().Subscribe(UpdateShowInfo);

            indexCodeInfos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuIndexInfos();

            //设置定时器
            int tickSeed = 0;
            int.TryParse(DateTime.Now.Ticks.ToString(), out tickSeed);
            // Random.Next(2000) returns 0 to 1999, so the refresh period falls between 4000 and
            // 5999 ms.
            timer.Interval = 4000 + new Random(tickSeed).Next(2000);
            timer.Elapsed += Timer_Elapsed;
            // The timer runs from construction; UpdateShowInfo later keeps it running only in live
            // mode.
            timer.Enabled = true;
        }

        #region 公共方法
        /// <summary>
        /// 定时器运行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            myDispatachInvoke(() =>
            {
                // Interlocked.Exchange sets the flag to 1 and returns the previous value, so a
                // tick that arrives while another refresh still holds the flag is skipped rather
                // than queued.
                if (System.Threading.Interlocked.Exchange(ref intTimer, 1) == 0)
                {
                    RefreshShowInfo();
                    // The flag is released once RefreshShowInfo returns; on the historical path
                    // that is after the request is sent, not when its reply arrives.
                    System.Threading.Interlocked.Exchange(ref intTimer, 0);
                }
            }, "Timer_Elapsed");
        }

        /// <summary>
        /// 参数变更后更新相关信息
        /// </summary>
        /// <param name="updateargs"></param>
        public void UpdateShowInfo(FutuIndexOpenInfoSelectedChangeArgs updateargs = null)
        {
            // A null argument, the default, leaves the parameters and the display untouched.
            if (updateargs != null)
            {
                IsCurrData = updateargs.IsCurrData;
                InitDate = updateargs.InitDate;
                ProductNo = updateargs.Product_No;
                // Clearing subscriptions and rows first makes the old product's data disappear at
                // once, before the background refresh finishes.
                subCodes = new List<SubQuotationCode>();
                FutuPosiInfos = new ObservableCollection<FutuStockOpenIndexPosiModel>();
                // The first refresh runs on a worker task; afterwards the timer keeps live data
                // current, while historical data for a fixed date is loaded once and the timer is
                // stopped.
                Task.Factory.StartNew(() =>
                {
                    this.RefreshShowInfo();

                    if (IsCurrData)
                    {
                        this.timer.Start();
                    }
                    else
                    {
                        this.timer.Stop();
                    }
                });
            }
        }

        /// <summary>
        /// 刷新显示信息
        /// </summary>
        public void RefreshShowInfo()
        {
            // hisFutuPosiLists must be emptied before a historical query because the paging
            // callback appends to it across pages.
            hisFutuPosiLists = new List<FutuStockOpenFutuPositionModel>();
            subCodes = new List<SubQuotationCode>();
            FutuPosiInfos = new ObservableCollection<FutuStockOpenIndexPosiModel>();
            if (IsCurrData)
            {
                GetCurrPosiInfos();
            }
            else
            {
                GetHisPosiInfos();
            }
        }

        /// <summary>
        /// 获取当前持仓信息
        /// </summary>
        void GetCurrPosiInfos()
        {
            var posiInfos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo();
            var temppositions = new List<FutuStockOpenFutuPositionModel>();
            foreach (var position in posiInfos)
            {
                // Only positions of the selected product whose contract code begins with IF, IC or
                // IH are kept, each wrapped in the per-contract model.
                if (position.Product_No == ProductNo && new string[] { "IF", "IC", "IH" }.Contains(position.Contract_code.Substring(0, 2)))
                {
                    temppositions.Add(new FutuStockOpenFutuPositionModel(position));
                }
            }
            var tempIndexlist = new List<FutuStockOpenIndexPosiModel>();
            // The grouping key here is IndexSub alone, unlike the history path which also splits
            // by LongshortType and HedgeFlag; LongMarketValue and ShortMarketValue are therefore
            // summed separately by LongshortType inside each group.
            foreach (var temppos in temppositions.GroupBy(o => o.IndexSub))
            {
                var indexcodefirst = temppos.FirstOrDefault().ContrctCode.Substring(0, 2);
                // The two-letter prefix of the group's first contract selects the index by name:
                // IF maps to 沪深300, IH to 上证50, and anything else, which after the filter means
                // IC, to 中证500.
                var indexcode = indexCodeInfos.FirstOrDefault(o => o.index_name == (indexcodefirst == "IF" ? "沪深300" : indexcodefirst == "IH" ? "上证50" : "中证500"));
                // Amounts and values are summed over the group, while descriptive fields such as
                // account, hedge flag and direction are taken from its first position; the
                // exchange is fixed to the China Financial Futures Exchange with ExchNo 0.
                tempIndexlist.Add(new FutuStockOpenIndexPosiModel
                {
                    ClosePosiMarketValue = temppos.Sum(o => o.ClosePosiMarketValue),
                    ContractUnit = temppos.FirstOrDefault().ContractUnit,
                    CurrMargin = temppos.Sum(o => o.CurrMargin),
                    ExchGroupName = temppos.FirstOrDefault().ExchGroupName,
                    ExchGroupNo = temppos.FirstOrDefault().ExchGroupNo,
                    ExchName = "中国金融期货交易所",
                    ExchNo = 0,
                    FloatPandl = temppos.Sum(o => o.FloatPandl),
                    FutuAssetAccountName = temppos.FirstOrDefault().FutuAssetAccountName,
                    FutuAssetAccountNo = temppos.FirstOrDefault().FutuAssetAccountNo,
                    HedgeFlag = temppos.FirstOrDefault().HedgeFlag,
                    HoldPosiMarketValue = temppos.Sum(o => o.HoldPosiMarketValue),
                    IndexCode = indexcode.index_code,
                    IndexCodeNo = indexcode.index_no,
                    IndexName = indexcode.index_name,
                    InitDate = InitDate,
                    LongshortType = temppos.FirstOrDefault().LongshortType,
                    Open_amount = temppos.Sum(o => o.Open_amount),
                    Product_Name = temppos.FirstOrDefault().Product_Name,
                    Product_No = temppos.FirstOrDefault().Product_No,
                    ProNAV = temppos.FirstOrDefault().ProNAV,
                    LongMarketValue = temppos.Sum(o => o.LongshortType == 1 ? o.HoldPosiMarketValue : 0),
                    ShortMarketValue = temppos.Sum(o => o.LongshortType == 2 ? o.HoldPosiMarketValue : 0),
                });
            }

            // The collection is swapped through the dispatcher because this method can run on the
            // worker task started by UpdateShowInfo.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                FutuPosiInfos = new ObservableCollection<FutuStockOpenIndexPosiModel>(tempIndexlist);
            }));
        }

        /// <summary>
        /// 获取历史的持仓信息
        /// </summary>
        void GetHisPosiInfos(ulong queryId = 0)
        {
            // Sends one page of the historical futures position report for InitDate only; queryId
            // is 0 for the first page and the largest row_id of the previous page afterwards.
            var optr = OperatorManager.Instance.GetOperatorInfo();

            //构造股指期货历史持仓查询
            var req = new ReqFuncrptL_4_44DTO(optr.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_count = maxQueryCount;
            req.row_id = queryId;
            req.begin_date = InitDate;
            req.end_date = InitDate;
            // Format mmssfff gives minutes, seconds and milliseconds, e.g. 12:34.567 becomes
            // 1234567, at most 5959999 so it fits an int; the callback ignores any reply whose tag
            // differs, so only pages of the most recent request are used.
            hisFutuPosiSendTime = int.Parse(DateTime.Now.ToString("mmssfff"));
            req.IntTag = hisFutuPosiSendTime;
            string resunpack;
            // The reply goes to Instance_OnReceviedQueryHisStockPosiData, which may call back into
            // this method for the next page.
            optr.TradeLogic.AsyncSend(req, out resunpack, Instance_OnReceviedQueryHisStockPosiData, 5 * 1000);
        }

        void Instance_OnReceviedQueryHisStockPosiData(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // The handler is removed from the request first so it does not stay attached after
            // this reply.
            req.OnReceviedCallBack -= Instance_OnReceviedQueryHisStockPosiData;
            // Failed replies or replies carrying the tag of an older request are dropped without
            // changing the display.
            if (req.IsSuccess
                && req.IntTag == hisFutuPosiSendTime
                && req.IsSuccess
                && req.IntTag == hisFutuPosiSendTime) //如果查询成功
            {
                List<FuncrptL_4_44Model> ret = RptAsset.GetFuncrptL_4_44Models(req, unpack);
                if (ret != null)
                {
                    // This tracks the largest row_id in the page and becomes the row_id cursor of
                    // the next request; for example a full page with row ids 201 to 300 leads to a
                    // follow-up query with row_id 300.
                    ulong minQueryId = 0;
                    foreach (var model in ret)
                    {
                        minQueryId = Math.Max(minQueryId, (ulong)model.row_id);
                        var contractCodeInfo = DataToNoMap.Instance.GetContractCodeInfo(model.contrc_code_no);
                        // Rows are kept only for the selected product, a contract known to
                        // DataToNoMap and a contract code beginning with IF, IC or IH.
                        if (model.pd_no == ProductNo && contractCodeInfo != null && new string[] { "IF", "IC", "IH" }.Contains(contractCodeInfo.Contract_code.Substring(0, 2)))
                        {

                            // Example: curr_qty 10, strike_releas_qty 3, today_strike_capt_qty 4
                            // gives curQty 11, preHoldeQty max(0, 7) = 7 and todayHoldQty 10 - 7 =
                            // 3; the capture amount cancels, so previous holdings equal curr_qty
                            // minus the released quantity, floored at 0.
                            double curQty = model.curr_qty - model.strike_releas_qty + model.today_strike_capt_qty;
                            var preHoldeQty = Math.Max(0, curQty - model.today_strike_capt_qty);
                            var todayHoldQty = model.curr_qty - preHoldeQty;

                            FutuStockOpenFutuPositionModel tempHisFutuModel = new FutuStockOpenFutuPositionModel
                            {
                                InitDate = model.init_date,
                                AvailableQty = model.curr_qty,
                                ExchGroupNo = model.exch_group_no,
                                ExchNo = model.exch_no,
                                ExchName = DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", model.exch_no.ToString()),
                                FloatPandl = model.marked_pandl,
                                HoldPosiMarketValue = model.posi_market_value,
                                HoldQty = model.curr_qty,
                                Product_No = model.pd_no,
                                FutuAssetAccountNo = model.asset_acco_no,
                                ContrctCodeNo = model.contrc_code_no,
                                Current_qty = model.curr_qty,
                                CurrMargin = model.rece_margin,
                                LongshortType = model.lngsht_type,
                                HedgeFlag = model.hedge_type,
                                FutuPosiMarketValue = model.posi_market_value,
                                PreHoldQty = preHoldeQty,
                                TodayHoldQty = todayHoldQty,
                            };

                            // Any of these lookups may find nothing; a missing product, exchange
                            // group or asset account just leaves that name unset.
                            var prdInfo = DataToNoMap.Instance.GetProductInfoByNo(model.pd_no);
                            var exchInfo = DataToNoMap.Instance.GetExchGroupByNo(model.exch_group_no);
                            var assetInfo = DataToNoMap.Instance.GetAssetAccountByNo(model.asset_acco_no);

                            if (contractCodeInfo != null)
                            {
                                tempHisFutuModel.ContrctCode = contractCodeInfo.Contract_code;
                                tempHisFutuModel.ContractUnit = contractCodeInfo.Contract_unit;
                            }
                            if (prdInfo != null)
                            {
                                tempHisFutuModel.Product_Name = prdInfo.pd_name;
                            }
                            if (exchInfo != null)
                            {
                                tempHisFutuModel.ExchGroupName = exchInfo.exch_group_name;
                            }
                            if (assetInfo != null)
                            {
                                tempHisFutuModel.FutuAssetAccountName = assetInfo.asset_acco_name;
                            }
                            // Rows accumulate across pages and are aggregated only after the last
                            // page.
                            hisFutuPosiLists.Add(tempHisFutuModel);
                        }
                    }

                    // A full page of 100 rows means more may follow, so another page is requested;
                    // a page with fewer rows, including an empty one, ends the paging and triggers
                    // aggregation.
                    if (ret.Count >= maxQueryCount)
                    {
                        GetHisPosiInfos(minQueryId);
                    }
                    else
                    {
                        var posiInfos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo();
                        var tempIndexlist = new List<FutuStockOpenIndexPosiModel>();
                        // Historical rows are grouped by index prefix, direction and hedge type,
                        // so each combination gets its own row in the grid.
                        foreach (var temppos in hisFutuPosiLists.GroupBy(o => new { o.IndexSub, o.LongshortType, o.HedgeFlag }))
                        {
                            var indexcodefirst = temppos.FirstOrDefault().ContrctCode.Substring(0, 2);
                            var indexcode = indexCodeInfos.FirstOrDefault(o => o.index_name == (indexcodefirst == "IF" ? "沪深300" : indexcodefirst == "IH" ? "上证50" : "中证500"));
                            tempIndexlist.Add(new FutuStockOpenIndexPosiModel
                            {
                                ClosePosiMarketValue = temppos.Sum(o => o.ClosePosiMarketValue),
                                ContractUnit = temppos.FirstOrDefault().ContractUnit,
                                CurrMargin = temppos.Sum(o => o.CurrMargin),
                                ExchGroupName = temppos.FirstOrDefault().ExchGroupName,
                                ExchGroupNo = temppos.FirstOrDefault().ExchGroupNo,
                                ExchName = "中国金融期货交易所",
                                ExchNo = 0,
                                FloatPandl = temppos.Sum(o => o.FloatPandl),
                                HedgeFlag = temppos.FirstOrDefault().HedgeFlag,
                                HoldPosiMarketValue = temppos.Sum(o => o.HoldPosiMarketValue),
                                IndexCode = indexcode.index_code,
                                IndexCodeNo = indexcode.index_no,
                                IndexName = indexcode.index_name,
                                InitDate = InitDate,
                                LongshortType = temppos.FirstOrDefault().LongshortType,
                                Open_amount = temppos.Sum(o => o.Open_amount),
                                Product_Name = temppos.FirstOrDefault().Product_Name,
                                Product_No = temppos.FirstOrDefault().Product_No,
                                ProNAV = temppos.FirstOrDefault().ProNAV,
                                LongMarketValue = temppos.Sum(o => o.LongshortType == 1 ? o.HoldPosiMarketValue : 0),
                                ShortMarketValue = temppos.Sum(o => o.LongshortType == 2 ? o.HoldPosiMarketValue : 0),
                            });
                        }
                        FutuPosiInfos = new ObservableCollection<FutuStockOpenIndexPosiModel>(tempIndexlist);
                    }
                }
            }
        }
        #endregion

        #region IQuotaCallBack接口
        /// <summary>
        /// 收到推送的股指期货行情数据
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
        }
        #endregion

        /// <summary>
        /// The view must call this before the column or export commands are used, since both work
        /// on gridView; the layout key matches the one DoCustomColumn passes to its dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuStockOpenFutuPositionInfoView", gridView);
        }

        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(() => DoCustomColumn());
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // The dialog edits the column layout of the grid stored by SetRadGridView under the
            // same layout key.
            var vm = new GridParamDlgViewModel("FutuStockOpenFutuPositionInfoView", gridView);
            this.ShowDialog<GridParamDlgView>(vm);
        }

        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(() => ExportData());
                }
                return _exportDataCommand;
            }
        }
        private void ExportData()
        {
            var export = new GridViewExportHelper();
            export.Export(gridView, this);
        }

        /// <summary>
        /// Unsubscribes and tears down the timer before base cleanup so that neither selection
        /// events nor timer ticks reach this instance afterwards.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<FutuIndexOpenInfoSelectedChangeArgs>>().Unsubscribe(UpdateShowInfo);
            timer.Stop();
            timer.Elapsed -= Timer_Elapsed;
            timer.Dispose();
            base.UnInit();
        }
    }
}
