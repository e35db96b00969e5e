/*
 * Maintains the T0 position grid. It loads positions from the in-stock trading data center,
 * applies that center's full-list and single-row pushes, prices rows from quotation callbacks, and
 * flags rows held past the configured time limit. Rows are matched by row_id, added at the top,
 * and removed when their holding quantity reaches zero. Every collection change copies the rows
 * into the shared T0SourceInfoViewModel. Selecting, clicking or double-clicking a row looks up the
 * matching open T0 source. Init must run first, because it wires the pushes, the parameter event,
 * the refresh event and the five-second warning timer before sending the first query.
 */
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using System.Windows;
namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// A marker type with no data: publishing it, even as null, makes this view model clear and
    /// re-query its positions.
    /// </summary>
    public class T0PositionQueryEventArg
    {
        public T0PositionQueryEventArg()
        {
        }
    }

    public class T0PositionInfoViewwModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Holds the quotation codes requested so far, one per StockCodeNo. The whole list is
        /// resubmitted each time a row is inserted.
        /// </summary>
        List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

        ObservableCollection<T0PositionInfo> positionInfos = new ObservableCollection<T0PositionInfo>();
        public T0PositionInfoViewwModel()
        {
            // Each change to the collection mirrors a copy of the positions into the shared source
            // view model. DoAfterGetPosition binds this handler again to the collection it creates.
            PositionInfos.CollectionChanged += PositionInfos_CollectionChanged;
        }

        private void DoQueryT0Position(T0PositionQueryEventArg obj)
        {
            // The clear runs on the UI thread. Fresh rows then come back through the Recevied
            // push, which refills the emptied collection.
            Dispatcher.Invoke(() =>
            {
                PositionInfos.Clear();
            });
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryT0PosiSumInfo();
        }
        private void PositionInfos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (PositionInfos != null)
            {
                // ToList gives the source view model a new list rather than the live collection,
                // and it is resent on every add, remove or clear.
                T0SourceInfoViewModel.Instance.T0PositionInfos = PositionInfos.ToList();
            }
        }
        public ObservableCollection<T0PositionInfo> PositionInfos
        {
            get
            {
                return positionInfos;
            }
            set
            {
                // Assigning a new collection notifies the grid. Handlers stay on the old
                // collection, so code that replaces it must hook CollectionChanged again, as
                // DoAfterGetPosition does.
                SetProperty(ref positionInfos, value, "PositionInfos");
            }
        }

        public bool ShowNotCleanHoldProfitTips = false;

        T0PositionInfo selectPositionInfo;

        public T0PositionInfo SelectPositionInfo
        {
            get { return selectPositionInfo; }
            set
            {
                if (value != selectPositionInfo)
                {
                    SetProperty(ref selectPositionInfo, value, "SelectPositionInfo");
                    if (value != null)
                    {
                        // All five keys must match and the open-interest quantity must be nonzero.
                        // If no source is found, the selection still changes but the current
                        // source is left as it was.
                        T0SourceModel newT0Source = T0SourceInfoViewModel.Instance.T0SourceInfos.FirstOrDefault(o => o.asset_acco_no == value.AssetAccoNo && o.pd_no == value.Product_No && o.exch_group_no == value.Exch_group_No && o.exch_no == value.Exchange_no && o.stock_code_no == value.StockCodeNo && o.openinterest_qty != 0);
                        if (newT0Source == null)
                        {
                            return;
                        }
                        T0SourceInfoViewModel.Instance.T0SourceInfo = newT0Source;
                        T0SourceInfoViewModel.Instance.PublishT0Source(true, newT0Source);
                    }
                }
            }
        }
        RadGridView gridView;

        /// <summary>
        /// Must be called before the custom-column and export commands, which both work on the grid
        /// stored here. The layout key is the same one DoCustomColumn passes to the dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;

            GridFieldManager.InitGridField("SwitchExeCommandSumView", gridView);
        }

        private ICommand customColumnsCommand;
        /// <summary>
        /// 自定义委托字段
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {

            // The dialog edits the column layout stored under the same key that SetRadGridView
            // loaded.
            var viewModel = new GridParamDlgViewModel("SwitchExeCommandSumView", gridView, null);

            ShowDialog<GridParamDlgView>(viewModel);

        }
        ICommand _exportDataCommand;
        /// <summary>
        /// 导出数据
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();

            // Exports the grid stored by SetRadGridView.
            helper.Export(gridView, this);
        }
        private ICommand clickcolumnsCommand;
        /// <summary>
        /// 单击持仓行委托事件
        /// </summary>
        public ICommand ClickSelectPositionCommand
        {
            get
            {
                if (clickcolumnsCommand == null)
                {
                    clickcolumnsCommand = new Telerik.Windows.Controls.DelegateCommand(ClickRowPosi);
                }
                return clickcolumnsCommand;
            }
        }
        private void ClickRowPosi(object obj)
        {
            // Repeats the selection lookup, so clicking a row that is already selected, which does
            // not run the setter, still republishes its source. Any exception is logged and
            // swallowed.
            try
            {
                if (SelectPositionInfo != null)
                {
                    T0SourceModel newT0Source = T0SourceInfoViewModel.Instance.T0SourceInfos.FirstOrDefault(o => o.asset_acco_no == SelectPositionInfo.AssetAccoNo && o.pd_no == SelectPositionInfo.Product_No && o.exch_group_no == SelectPositionInfo.Exch_group_No && o.exch_no == SelectPositionInfo.Exchange_no && o.stock_code_no == SelectPositionInfo.StockCodeNo && o.openinterest_qty != 0);
                    if (newT0Source == null)
                    {
                        return;
                    }
                    T0SourceInfoViewModel.Instance.T0SourceInfo = newT0Source;
                    T0SourceInfoViewModel.Instance.PublishT0Source(true, newT0Source);
                }
            }
            catch (Exception ex)
            {
                Commom.LogHelper.Logger.Error(ex.ToString());
            }
        }
        ICommand dBolumnsCommand;
        /// <summary>
        /// 双击委托持仓行下单
        /// </summary>
        public ICommand DoubleSelectPositionCommand
        {
            get
            {
                if (dBolumnsCommand == null)
                {
                    dBolumnsCommand = new Telerik.Windows.Controls.DelegateCommand(DoDBClickPosition);
                }
                return dBolumnsCommand;
            }
        }
        private void DoDBClickPosition(object obj)
        {
            // A null parameter means no row was under the double-click. A row with zero holding
            // quantity is ignored without a message.
            if (obj == null)
            {
                Alert("请选择一条持仓记录再操作!");
                return;
            }
            T0PositionInfo dBt0posisum = (obj as T0PositionInfo);
            if (dBt0posisum.Holding_qty == 0)
            {
                return;
            }
            PutPositionEvent(dBt0posisum);
        }

        private void PutPositionEvent(T0PositionInfo t0posisum)
        {
            // Unlike the selection path, this looks the source up in the trading data center's own
            // list, and it tells the user when no open source exists.
            T0SourceModel newT0Source = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetT0SourceInfos().FirstOrDefault(o => o.asset_acco_no == t0posisum.AssetAccoNo && o.pd_no == t0posisum.Product_No && o.exch_group_no == t0posisum.Exch_group_No && o.exch_no == t0posisum.Exchange_no && o.stock_code_no == t0posisum.StockCodeNo && o.openinterest_qty != 0);
            if (newT0Source == null)
            {
                AlertError("没有找到“未平”券源!", 13);
                return; 
            }
            T0SourceInfoViewModel.Instance.T0SourceInfo = newT0Source;
            T0SourceInfoViewModel.Instance.Close_ShowWindow();
        }

        public void QuickClose(T0SourceModel source)
        {
            if (source == null)
            {
                return;
            }
            // Matches on stock code, asset account, product and exchange group, then takes the
            // same path as a double-click. A null source, no matching row, or a row with zero
            // holding does nothing.
            T0PositionInfo t0posisum = PositionInfos.FirstOrDefault(p => p.StockCodeNo == source.stock_code_no && p.AssetAccoNo == source.asset_acco_no && p.Product_No == source.pd_no && p.Exch_group_No == source.exch_group_no);
            if (t0posisum == null)
            {
                return;
            }
            if (t0posisum.Holding_qty == 0)
            {
                return;
            }
            PutPositionEvent(t0posisum);

        }

        public void Init()
        {
            GetPositions();
        }
        private void DoAfterGetPosition()
        {
            // Replaces the collection before the pushes are wired up, and binds the
            // CollectionChanged handler to the new instance.
            PositionInfos = new ObservableCollection<T0PositionInfo>();
            PositionInfos.CollectionChanged += PositionInfos_CollectionChanged;

            // The handlers are attached here, before GetPositions sends its query, so the reply to
            // that query reaches them.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoRecevied += new Action<List<T0PositionInfo>>(InStockTradingDataCenter_OnT0PosiSumInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoUpdate += new Action<T0PositionInfo>(InStockTradingDataCenter_OnT0PosiSumInfoUpdate);

            this.EventAggregator.GetEvent<PubSubEvent<T0BasicParamDlgViewModel>>().Subscribe(UpdateParam);
            // The timer is created once per instance. It fires every 5000 ms on a pool thread and
            // only sets IsWarn flags.
            if (aTimer == null)
            {
                aTimer = new System.Timers.Timer();
                aTimer.Elapsed += new ElapsedEventHandler(aTimer_Elapsed);
                aTimer.Interval = 5000;
                aTimer.Enabled = true;  
            }
            Commom.LogHelper.Logger.Debug("T0PositionInfoViewwModel订阅主推完成");
        }
        private void UpdateParam(T0BasicParamDlgViewModel parammodel)
        {
            // Any non-null publication from the parameter dialog recomputes profit and loss for
            // every row.
            if (parammodel != null)
            {
                for (int i = 0; i < PositionInfos.Count(); i++)
                {
                    PositionInfos[i].CalcPositionPandl();
                }
            }
        }
        /// <summary>
        /// Holds the limit, in minutes, seen on the previous tick. Comparing the current limit
        /// against it lets rows that are already warned be rechecked after the limit is raised.
        /// </summary>
        public int Poisi_Limit_Time = 0;
        private System.Timers.Timer aTimer;
        /// <summary>
        /// This flag is static, so one re-entry flag is shared by all instances. Exchange to 1
        /// returns 0 only for the tick that takes the flag, and an overlapping tick skips its pass.
        /// </summary>
        private static int inTimer = 0;
        private void aTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                // The limit is read once per tick, so every row in a pass uses the same value.
                // Zero means there is no limit.
                int posi_limit_time = T0QueryOporTsholdSetDataCenter.Instance.SetInfo.posi_limit_time;
                try
                {
                // Invoke blocks the timer thread until the pass finishes on the UI thread, so the
                // re-entry flag stays set for the whole pass.
                Dispatcher.Invoke(() =>
                {
                for (int i = 0; i < PositionInfos.Count; i++)
                {                                                              
                    // A row is rechecked when there is no limit, when the limit grew since the
                    // last tick, or when the row is not yet warned. Otherwise a warned row is left
                    // as it is.
                    if (posi_limit_time == 0 || Poisi_Limit_Time < posi_limit_time || !PositionInfos[i].IsWarn)
                    {
                        DateTime nowDateTime = DateTime.Now;
                        int NowSec = (nowDateTime.Hour) * 3600 + nowDateTime.Minute * 60 + nowDateTime.Second;//客户端当天时间秒数
                        int NowDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));//客户端当天日期
                        int OpenSec = 0;//开仓时间秒数
                        int Open_timeHour = 0;//开仓小时
                        int Open_timeMinute = 0;//开仓分钟
                        int Open_timeSecond = 0;//开仓秒
                        // Open_time is an integer in HHMMSS form that can lose its leading zero.
                        // For example, 93005 pads to 093005 and yields 9, 30 and 5, so OpenSec is
                        // 34205.
                        int.TryParse(PositionInfos[i].Open_time.ToString().PadLeft(6, '0').Substring(0, 2), out/*持仓开仓时间小时*/Open_timeHour);//前两位为小时
                        int.TryParse(PositionInfos[i].Open_time.ToString().PadLeft(6, '0').Substring(2, 2), out/*持仓开仓时间分钟*/Open_timeMinute);//中间两位 分钟
                        int.TryParse(PositionInfos[i].Open_time.ToString().PadLeft(6, '0').Substring(4, 2), out/*持仓开仓时间秒*/Open_timeSecond);//最后两位 秒
                        OpenSec = Open_timeHour * 3600 + Open_timeMinute * 60 + Open_timeSecond;//开仓时秒数

                        if (posi_limit_time != 0)
                        {
                            // A row opened on an earlier day warns at once. Otherwise timegap
                            // turns client time into server time before the comparison. With a
                            // 30-minute limit, an OpenSec of 34205 and a timegap of 0, the row
                            // warns from NowSec 36005 (10:00:05), when 1800 seconds have passed.
                            if (NowDate > PositionInfos[i].OpenDate || (NowSec - OpenSec - timegap >= posi_limit_time * 60))
                            {
                                PositionInfos[i].IsWarn = true;
                                continue;
                            }
                        }
                        // Reached when there is no limit or the held time is still under it, which
                        // also clears any earlier warning.
                        PositionInfos[i].IsWarn = false;
                    }
                }
                });
                // Stored after the pass, so the next tick can tell whether the limit has changed.
                Poisi_Limit_Time = posi_limit_time;
                }
                finally
                {
                    Interlocked.Exchange(ref inTimer, 0);
                }
            }
        }
        private void ReqSerTime_OnReceviedCallBack(ReqBaseDTO reqSerTime, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself first, so each request is handled once.
            reqSerTime.OnReceviedCallBack -= ReqSerTime_OnReceviedCallBack;

            if (reqSerTime.IsSuccess)
            {
                List<FuncpubL_17_8Model> poxyList = BaseClient.GetFuncpubL_17_8Models(reqSerTime, unpacker);

                if (poxyList != null && poxyList.Count > 0)
                {
                    if (poxyList[0].mach_time >= 0)
                    {
                        int ServerSec = 0;//服务器当天的时间秒数
                        int Hour = 0;
                        int Mininute = 0;
                        int Second = 0;
                        int.TryParse(poxyList[0].mach_time.ToString().PadLeft(6, '0').Substring(0, 2), out Hour);//前两位为小时
                        int.TryParse(poxyList[0].mach_time.ToString().PadLeft(6, '0').Substring(2, 2), out Mininute);//中间两位 分钟
                        int.TryParse(poxyList[0].mach_time.ToString().PadLeft(6, '0').Substring(4, 2), out Second);//最后两位 秒
                        DateTime nowDate = DateTime.Now;
                        int nowSec = (nowDate.Hour) * 3600 + nowDate.Minute * 60 + nowDate.Second;//客户端当天时间的秒数
                        ServerSec = Hour * 3600 + Mininute * 60 + Second;//服务器当天时间的秒数
                        // mach_time is parsed as HHMMSS, the same way as Open_time. The gap is
                        // client seconds minus server seconds: a client at 10:00:10 and a server
                        // at 10:00:00 give 10. An empty result or a negative time leaves timegap
                        // unchanged.
                        timegap = nowSec - ServerSec;//客户端和服务器的时间差 
                    }
                }
            }
            else
            {
                // A failed request sets the gap to 10 seconds.
                timegap = 10;
            }
        }
        int timegap = 0;
        private void InStockTradingDataCenter_OnT0PosiSumInfoUpdate(T0PositionInfo obj)
        {

            myDispatachInvoke(() =>
            {
                // Quotations are subscribed again only when this push inserted a new row.
                bool isNewSubCode = UpdatePosition(obj);
                if (isNewSubCode)
                {
                    QuotationDataCenter.Instance.SubQuotation(subCodes, this);
                }
            });
        }

        private void InStockTradingDataCenter_OnT0PosiSumInfoRecevied(List<T0PositionInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                bool hasNewSubCode = false;
                foreach (var newPosi in obj)
                {
                    bool isNewSubCode = UpdatePosition(newPosi);
                    if (isNewSubCode)
                    {
                        hasNewSubCode = true;
                    }
                }
                // Subscribes once after the whole batch instead of once per row.
                if (hasNewSubCode)
                {
                    QuotationDataCenter.Instance.SubQuotation(subCodes, this);
                }
            });

           

        }

        /// <summary>
        /// Returns true whenever a row is inserted, even if its code is already in subCodes. An
        /// existing row is removed at zero quantity and otherwise updated in place. An unknown row
        /// with zero quantity is logged and skipped.
        /// </summary>
        private bool UpdatePosition(T0PositionInfo newPosition)
        {
            bool isNewSubCode = false;

            T0PositionInfo oldPosition = PositionInfos.FirstOrDefault(p => p.row_id == newPosition.row_id);

            if (oldPosition != null)
            {
                Dispatcher.Invoke(() =>
                {
                    if (newPosition.Holding_qty == 0)
                    {
                        PositionInfos.Remove(oldPosition);
                    }
                    else
                    {
                        oldPosition.Update(newPosition);
                    }
                });
            }
            else
            {
                Commom.LogHelper.Logger.Debug("T0持仓新增" + newPosition.row_id + "-" + newPosition.StockCode + "-" + newPosition.Holding_qty);
                if (newPosition.Holding_qty == 0)
                {
                    return isNewSubCode;
                }

                isNewSubCode = true;

                Dispatcher.Invoke(() =>
                {
                    // Profit and loss is computed before the insert, so the row appears at the top
                    // with its figures already filled in.
                    newPosition.CalcPositionPandl();
                    PositionInfos.Insert(0, newPosition);
                });


                // subCodes is deduplicated by StockCodeNo alone.
                if (subCodes.FirstOrDefault(o => o.StockCodeNo == newPosition.StockCodeNo) == null)
                {
                    subCodes.Add(new SubQuotationCode()
                    {
                        ExchangeNo = newPosition.Exchange_no,
                        StockCodeNo = newPosition.StockCodeNo,
                        Code = newPosition.StockCode
                    });
                }
            }
            return isNewSubCode;
        }

        private void GetPositions()
        {
            // The collection and the handlers are set up before the query is sent. Only after that
            // does this method subscribe to refresh requests such as the one from
            // T0CashViewModel.DoRefurbish.
            DoAfterGetPosition();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryT0PosiSumInfo();
            //注册T0持仓相关事件
            this.EventAggregator.GetEvent<PubSubEvent<T0PositionQueryEventArg>>().Subscribe(DoQueryT0Position);

        }

        public void OnQuotationRecevied(QuotationData obj)
        {
            // A null quotation is ignored.
            if (obj == null)
            {
                return;
            }
            UpdatePositionProfitByQuotation(obj.stockData,obj.Code, obj.ExchangeNo);
        }
        private void UpdatePositionProfitByQuotation(LDsdkDefineEx.StockLevelRealTimeData obj, string StockCode, int ExchangeNo)
        {
            foreach (var item in PositionInfos)
            {
                if (item.StockCode == StockCode && item.Exchange_no == ExchangeNo)
                {
                    //收到的最新价和之前的现价如果不等，则刷新                    
                    if (Math.Abs(item.Last_price - obj.Get_Last_price()) > 0.0001 || item.Last_price < 0.00001)
                    {
                        // The price written to the row comes from GetQutationPriceByPriceType with
                        // type 0, not directly from Get_Last_price.
                        double Last_price = ContractCodeCenter.GetQutationPriceByPriceType(0, obj, ExchangeNo);

                        // Background priority queues the price write and the recalculation on the
                        // UI thread without waiting for them.
                        Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            item.Last_price=Last_price;
                            item.CalcPositionPandl();
                        }));
                    }
                }
            }
        }
        public override void UnInit()
        {
            // Detaches the trading pushes, the parameter handler and this object's quotation
            // subscriptions before the base cleanup runs.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoRecevied -= new Action<List<T0PositionInfo>>(InStockTradingDataCenter_OnT0PosiSumInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoUpdate -= new Action<T0PositionInfo>(InStockTradingDataCenter_OnT0PosiSumInfoUpdate);
            this.EventAggregator.GetEvent<PubSubEvent<T0BasicParamDlgViewModel>>().Unsubscribe(UpdateParam);

            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }

    }
}
