/*
 * Keeps a live list of futures positions with open-cost and floating-profit figures for a grid,
 * and lets the user customise or export that grid. Init loads a snapshot from the futures trading
 * data center, then subscribes to its single-position and batch-position events, which add, update
 * or remove rows matched on group, account, contract, direction and hedge flag. Each new contract
 * code is added to subList, and the whole list is subscribed for quotes. A timer firing every 4 to
 * 6 seconds then pulls the last quote for each row and recomputes prices and profit through the
 * dispatcher. UnInit undoes the subscriptions and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.MessageManager;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Microsoft.Practices.Prism.Mvvm;
using Timer = System.Timers.Timer;

namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// Implements IQuotaCallBack so the instance can be passed as the subscriber to SubQuotation
    /// and later removed with RemoveSubQuotation.
    /// </summary>
    public class ComposeProfitFutuQueryViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Static, so a single busy flag is shared by every instance of this view model: 1 while a
        /// recalculation pass runs, 0 otherwise.
        /// </summary>
        static int intTimer = 0;

        private ObservableCollection<PositionInfo> positionInfos = new ObservableCollection<PositionInfo>();
        public ObservableCollection<PositionInfo> PositionInfos
        {
            get { return positionInfos; }
            set
            {
                this.SetProperty(ref this.positionInfos, value, "PositionInfos");
            }
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
        /// routes its work through myDispatachInvoke.
        /// </summary>
        Timer timer = new Timer();
        private PositionInfo selectPositionInfo;
        public PositionInfo SelectPositionInfo
        {
            get { return selectPositionInfo; }
            set
            {
                this.SetProperty(ref this.selectPositionInfo, value, "SelectPositionInfo");
            }
        }
        /// <summary>
        /// Together with times, this flag turns false on the second timer pass; neither field
        /// affects the price figures.
        /// </summary>
        bool isfirsttimeer = true;
        /// <summary>
        /// Loads the current snapshot first, then subscribes for changes, then starts the refresh
        /// timer.
        /// </summary>
        public void Init()
        {
            //手动获取
            GetPositions();
            //自动获取
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += new Action<string, List<PositionInfoModel>>(Instance_OnPositionUpdated);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += new Action<PositionInfoModel>(Instance_OnPositionRecevied);

            int outNumber = 0;
            int.TryParse(DateTime.Now.Ticks.ToString(), out outNumber);
            // The interval is 4000 ms plus a random 0 to 1999 ms, so a refresh comes every 4 to 6
            // seconds.
            timer.Interval = 4000 + new Random(outNumber).Next(2000);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
        }

        /// <summary>
        /// F5刷新，需要重新从交易端查询
        /// </summary>
        public void F5RefreshDate()
        {
            // Only sends the two queries; it neither clears nor rebuilds PositionInfos itself.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuStaticPosition();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryPosition();
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            myDispatachInvoke(() =>
            {
                // Sets the flag to 1 and reads the old value. If a pass is already running (old
                // value 1), this tick is skipped.
                if (System.Threading.Interlocked.Exchange(ref intTimer, 1) == 0)
                {
                    foreach (var item in PositionInfos)
                    {
                        // A row with no quote yet, or a quote without futures data, keeps its
                        // previous figures.
                        var data = QuotationDataCenter.Instance.GetLastQuotation(item.Contract_code_no, item.Exchange_no, item.InstrumentId);
                        if (data != null && data.futuData != null)
                        {
                            item.Last_price = data.futuData.LastPrice;
                            item.Pre_settle_price = data.futuData.PreSettlementPrice;
                            // The average open price is the open amount divided by volume and
                            // multiplier, and 0 when TotalVolume is 0, which avoids dividing by
                            // zero. Example: Curr_Open_amount 10000, Current_qty 3,
                            // Pre_execution_capture_qty 1, Pre_settle_price 500, VolumeMultiple 10
                            // and TotalVolume 4 give (10000 + 2*500*10)/4/10 = 500.
                            item.OpenAvgPrice =
                                item.TotalVolume == 0
                                    ? 0
                                    : (item.Curr_Open_amount +
                                       (item.Current_qty - item.Pre_execution_capture_qty) *
                                       item.Pre_settle_price * item.VolumeMultiple) / item.TotalVolume /
                                      item.VolumeMultiple;

                            // Same value as the numerator above: Current_qty minus
                            // Pre_execution_capture_qty is valued at the previous settlement
                            // price. With the figures above it is 20000.
                            item.OpenAmount = item.Curr_Open_amount + (item.Current_qty - item.Pre_execution_capture_qty) * item.Pre_settle_price * item.VolumeMultiple;


                            #region 获取浮动盈亏

                            var spotprice = item.Last_price;
                            // A last price below 0.00001 is taken as no valid price, so profit is
                            // set to 0 rather than to minus the whole open amount.
                            if (spotprice < 0.00001)
                            {
                                item.PositionProfitByDate = 0;
                            }
                            else
                            {
                                // PosiDirection 1 uses market value minus open amount; any other
                                // value uses the reverse. Example: last price 520, volume 4,
                                // multiplier 10 and OpenAmount 20000 give 800 for direction 1 and
                                // -800 otherwise.
                                if (item.PosiDirection == 1)
                                {
                                    item.PositionProfitByDate = spotprice * item.TotalVolume * item.VolumeMultiple - item.OpenAmount;
                                }
                                else
                                {
                                    item.PositionProfitByDate = item.OpenAmount - spotprice * item.TotalVolume * item.VolumeMultiple;
                                }
                            }
                            #endregion
                        }
                    }

                    //首次加载
                    if (times > 0)
                        isfirsttimeer = false;
                    // On the first pass times goes from 0 to 1. On the next pass times > 0 clears
                    // isfirsttimeer, so times stays at 1 from then on.
                    if (isfirsttimeer)
                        times++;

                    // Releases the flag so the next tick can run a pass.
                    System.Threading.Interlocked.Exchange(ref intTimer, 0);
                }

            }, "Timer_Elapsed");


        }
        /// <summary>
        /// Quote codes requested so far, one per Contract_code_no. GetPositions replaces the list,
        /// both event handlers append to it, and the whole list is passed to SubQuotation each
        /// time.
        /// </summary>
        List<SubQuotationCode> subList = new List<SubQuotationCode>();

        private void Instance_OnPositionRecevied(PositionInfoModel newPosition)
        {
            // Computed before the dispatcher call. A value of 0 or less, including the -1 and -2
            // codes, means the position is empty.
            var totalVolume = CalculateTotalVolume(newPosition);
            myDispatachInvoke(() =>
            {
            // A row matches on group, asset account, contract code (compared against
            // InstrumentId), direction (Longshort_type against PosiDirection) and hedge flag.
            var info = PositionInfos.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo
                && p.InstrumentId == newPosition.Contract_code && p.PosiDirection == newPosition.Longshort_type && p.HedgeFlag == newPosition.HedgeFlag);
            if (info != null)
            {
                if (totalVolume <= 0) //持仓为空了，删除这条持仓
                {
                    PositionInfos.Remove(info);
                }
                else
                {
                    info.Update(newPosition);
                }
            }
            else
            {
                if (totalVolume > 0)
                {
                    var newInfo = new PositionInfo(newPosition);

                    // New rows go to the top of the grid.
                    PositionInfos.Insert(0, newInfo);
                    if (subList.FirstOrDefault(o => o.StockCodeNo == newPosition.Contract_code_no) == null)
                    {
                        subList.Add(new SubQuotationCode
                        {
                            StockCodeNo = newPosition.Contract_code_no,
                            Code = newPosition.Contract_code,
                            ExchangeNo = newPosition.Exchange_no
                        });
                    }

                    // Called again with the whole list and with this view model as the subscriber.
                    QuotationDataCenter.Instance.SubQuotation(subList, this);
                }
            }
            }, "Instance_OnPositionRecevied");
        }
        /// <summary>
        /// Batch form of Instance_OnPositionRecevied. The same match, remove, update or insert
        /// rules run for each position inside one dispatcher call, and quotes are subscribed once
        /// after the loop. After each in-place update, the grid is also passed to
        /// UpdateCalculateAggregates.
        /// </summary>
        private void Instance_OnPositionUpdated(string exchGroupNo, List<PositionInfoModel> newPositions)
        {
            List<PositionInfoModel> newList = new List<PositionInfoModel>();
            myDispatachInvoke(() =>
            {
                foreach (var newPosition in newPositions)
                {
                    var totalVolume = CalculateTotalVolume(newPosition);
                    var info = PositionInfos.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo
                         && p.InstrumentId == newPosition.Contract_code && p.PosiDirection == newPosition.Longshort_type && p.HedgeFlag == newPosition.HedgeFlag);
                    if (info != null)
                    {
                        if (totalVolume <= 0) //持仓为空了，删除这条持仓
                        {
                            PositionInfos.Remove(info);
                        }
                        else
                        {
                            info.Update(newPosition);
                            UpdateCalculateAggregates(gridView);
                        }
                    }
                    else
                    {
                        if (totalVolume > 0)
                        {
                            var newInfo = new PositionInfo(newPosition);
                            newList.Add(newPosition);
                            if (subList.FirstOrDefault(o => o.StockCodeNo == newPosition.Contract_code_no) == null)
                            {
                                subList.Add(new SubQuotationCode
                                {
                                    StockCodeNo = newPosition.Contract_code_no,
                                    Code = newPosition.Contract_code,
                                    ExchangeNo = newPosition.Exchange_no
                                });
                            }


                            // The insert into PositionInfos goes through Dispatcher.Invoke rather
                            // than being done directly in this loop.
                            Dispatcher.Invoke(() =>
                            {
                                PositionInfos.Insert(0, newInfo);
                            }, "Instance_OnPositionUpdated");
                        }
                    }
                }
                // Runs even when no position was new, passing the unchanged list again.
                QuotationDataCenter.Instance.SubQuotation(subList, this);
            }, "Instance_OnPositionUpdated");
        }

        /// <summary>
        /// 计算总持仓量
        /// </summary>
        /// <param name="newPosition"></param>
        /// <returns></returns>
        private long CalculateTotalVolume(PositionInfoModel newPosition)
        {
            // An exception while reading the fields yields -2, which is at or below zero like -1,
            // so every caller drops or removes the record.
            try
            {
                // A record with no starting, current or exercise quantity returns -1 so callers
                // treat it as empty.
                if (newPosition.Begin_qty == 0 && newPosition.Current_qty == 0 && newPosition.Execution_release_qty == 0
                && newPosition.Pre_execution_capture_qty == 0 && newPosition.Cur_execution_capture_qty == 0)
                {
                    return -1;
                }

                // Example: Current_qty 5, Execution_release_qty 2, Pre_execution_capture_qty 1 and
                // Cur_execution_capture_qty 1 give 5 + 2 - 1 - 1 = 5.
                return newPosition.Current_qty + newPosition.Execution_release_qty - newPosition.Pre_execution_capture_qty - newPosition.Cur_execution_capture_qty;
            }
            catch (Exception)
            {
                return -2;
            }
        }
        /// <summary>
        /// Builds the rows first, then swaps in the whole collection in one step, so the grid gets
        /// a single PositionInfos change instead of one per row.
        /// </summary>
        private void GetPositions()
        {
            List<PositionInfo> newList = new List<PositionInfo>();
            // Starting a fresh list means the subscription covers only the contracts in this
            // snapshot.
            subList = new List<SubQuotationCode>();
            foreach (var newPosition in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo())
            {
                var totalVolume = CalculateTotalVolume(newPosition);
                // Records with a total volume of 0 or less are neither shown nor subscribed.
                if (totalVolume > 0)
                {
                    var newInfo = new PositionInfo(newPosition);
                    newList.Add(newInfo);

                    if (subList.FirstOrDefault(o => o.StockCodeNo == newPosition.Contract_code_no) == null)
                    {
                        subList.Add(new SubQuotationCode
                        {
                            StockCodeNo = newPosition.Contract_code_no,
                            Code = newPosition.Contract_code,
                            ExchangeNo = newPosition.Exchange_no
                        });
                    }
                }
            }
            myDispatachInvoke(() =>
            {
                PositionInfos = new ObservableCollection<PositionInfo>(newList);
            }, // onInvokeSuccess
            "GetPositions"); // source

            QuotationDataCenter.Instance.SubQuotation(subList, this);
        }

        /// <summary>
        /// Pushed quotes are not used here; rows are refreshed by the timer pulling
        /// GetLastQuotation instead.
        /// </summary>
        public void OnQuotationRecevied(WELVAVEX.Client.Commom.Extensions.QuotationData obj)
        {
        }

        /// <summary>
        /// Detaches in the reverse order of Init: the quote subscription, both position events,
        /// then the timer. Removing a newly created delegate works because delegates compare equal
        /// by target and method.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated -= new Action<string, List<PositionInfoModel>>(Instance_OnPositionUpdated);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied -= new Action<PositionInfoModel>(Instance_OnPositionRecevied);

            timer.Stop();
            timer.Elapsed -= Timer_Elapsed;
            base.UnInit();
        }

        RadGridView gridView;

        int times = 0;
        /// <summary>
        /// Must be called before the commands or the batch handler use gridView. It passes the grid
        /// to GridFieldManager.InitGridField under the key FutuMultOrderPosiSumInfoView, the same
        /// key the column dialog uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("FutuMultOrderPosiSumInfoView", gridView);
        }

        #region 自定义列
        ICommand customColumnsCommand;

        /// <summary>
        /// 自定义列命令
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            // Opens the column dialog for the same grid and key that SetRadGridView set up.
            SetParamDlg.GridParamDlgViewModel viewmodel = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel("FutuMultOrderPosiSumInfoView", gridView);

            this.ShowDialog<WELVAVEX.Client.SetParamDlg.GridParamDlgView>(viewmodel);
        }
        #endregion

        #region 导出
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
        private void ExportData()
        {
            GridViewExportHelper exporthelper = new GridViewExportHelper();
            // Exports the grid that SetRadGridView stored, with this view model passed along.
            exporthelper.Export(gridView, this);
        }
        #endregion
    }
}
