/*
 * Keeps a live list of T0 position summaries for the exposure grid. Init calls GetPositions, which
 * subscribes to the trading data center's full-list and single-update events and to the
 * parameter-change event, then requests a query. Every incoming position goes through
 * UpdatePosition, which matches rows by row_id. A zero holding removes the row, an existing row is
 * updated, and a new non-zero one is inserted at the top with its contract added to subCodes. When
 * a new position appears, subCodes is subscribed to quotations with this object as the callback,
 * and each quote refreshes last price and P&L on the dispatcher. UnInit removes every
 * subscription.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Telerik.Windows.Controls.GridView;
using System.Timers;

namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// Implements IQuotaCallBack so that QuotationDataCenter can deliver quotes through
    /// OnQuotationRecevied.
    /// </summary>
    public class T0AlgorithmPositionInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        WELVAVEX.Client.DataCenter.T0PositionInfo selectPositionInfo;
        /// <summary>
        /// 需要行情的合约
        /// </summary>
        private List<SubQuotationCode> subCodes = new List<SubQuotationCode>();
        private ObservableCollection<WELVAVEX.Client.DataCenter.T0PositionInfo> positionInfos = new ObservableCollection<T0PositionInfo>();
        /// <summary>
        /// 持仓列表
        /// </summary>
        public ObservableCollection<WELVAVEX.Client.DataCenter.T0PositionInfo> PositionInfos
        {
            get { return positionInfos; }
            set
            {
                SetProperty(ref positionInfos, value);
            }
        }
        /// <summary>
        /// 部分平今仓弹出框标志
        /// </summary>
        public bool ShowNotCleanHoldProfitTips;

        ObservableCollection<WELVAVEX.Client.DataCenter.T0PositionInfo> _SelectPositionInfos = new ObservableCollection<T0PositionInfo>();
        /// <summary>
        /// 选择的合约
        /// </summary>
        public ObservableCollection<WELVAVEX.Client.DataCenter.T0PositionInfo> SelectPositionInfos
        {
            get { return _SelectPositionInfos; }
            set { SetProperty(ref _SelectPositionInfos, value); }
        }

        /// <summary>
        /// 选择的合约
        /// </summary>
        public WELVAVEX.Client.DataCenter.T0PositionInfo SelectPositionInfo
        {
            get { return selectPositionInfo; }
            set
            {
                // Reselecting the same object does nothing. Setting null clears the selection
                // without publishing an event.
                if (value != selectPositionInfo)
                {
                    SetProperty(ref selectPositionInfo, value);
                    if (value != null)
                    {
                        // Broadcasts the new selection through the shared event aggregator,
                        // wrapped in SelectedT0AlgorithmPositionInfo.
                        EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<SelectedT0AlgorithmPositionInfo>>().Publish(new SelectedT0AlgorithmPositionInfo() { SelectedItem = SelectPositionInfo });
                    }
                }
            }
        }

        /// <summary>
        /// Called by the view after InitializeComponent. The custom column and export commands use
        /// gridView, so they depend on this call having happened first.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("T0AlgorithmPositionInfoView", gridView);
        }

        RadGridView gridView;

        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    // Created on first use and cached, so bindings always get the same command
                    // instance.
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Opens the column settings dialog with the same key used by InitGridField, so it
            // edits this grid's saved layout.
            var paramViewModel = new GridParamDlgViewModel("T0AlgorithmPositionInfoView", gridView, null);
            ShowDialog<GridParamDlgView>(paramViewModel, null);
        }

        private ICommand _exportDataCommand;
        /// <summary>
        /// 导出的按钮的command（确认）
        /// </summary>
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

        private void ExportData()
        {
            var helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }

        public void Init()
        {
            GetPositions();
        }

        /// <summary>
        /// Starts a fresh, empty collection before subscribing, so a re-Init after UnInit does not
        /// keep old rows. Subscriptions come before the query in GetPositions, so the reply cannot
        /// arrive before a handler exists.
        /// </summary>
        private void DoAfterGetPosition()
        {
            PositionInfos = new ObservableCollection<T0PositionInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoRecevied += InStockTradingDataCenter_OnT0PosiSumInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoUpdate += InStockTradingDataCenter_OnT0PosiSumInfoUpdate;
            EventAggregator.GetEvent<PubSubEvent<T0AlgorithmSetParmViewModel>>().Subscribe(UpdateParam);
            LogHelper.Logger.Debug("T0PositionInfoViewwModel订阅主推完成");
        }

        /// <summary>
        /// The payload's contents are not read: any non-null parameter change recalculates P&amp;L
        /// for every listed position.
        /// </summary>
        private void UpdateParam(T0AlgorithmSetParmViewModel parammodel)
        {
            if (parammodel != null)
            {
                for (int i = 0; i < PositionInfos.Count; i++)
                {
                    PositionInfos[i].CalcPositionPandl();
                }
            }
        }

        private void InStockTradingDataCenter_OnT0PosiSumInfoUpdate(T0PositionInfo obj)
        {
            // UpdatePosition runs inside myDispatachInvoke, labelled with the handler's name.
            // Quotations are subscribed again only when the update added a new position.
            myDispatachInvoke(() =>
            {
                if (UpdatePosition(obj))
                {
                    QuotationDataCenter.Instance.SubQuotation(subCodes, this);
                }
            }, "InStockTradingDataCenter_OnT0PosiSumInfoUpdate");
        }

        private void InStockTradingDataCenter_OnT0PosiSumInfoRecevied(List<T0PositionInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                // Merges the whole batch first and subscribes once afterwards, instead of once per
                // new position.
                bool needSub = false;
                foreach (var item in obj)
                {
                    if (UpdatePosition(item))
                    {
                        needSub = true;
                    }
                }

                if (needSub)
                {
                    QuotationDataCenter.Instance.SubQuotation(subCodes, this);
                }
            }, "InStockTradingDataCenter_OnT0PosiSumInfoRecevied");
        }

        /// <summary>
        /// 更新持仓
        /// </summary>
        /// <param name="newPosition"></param>
        /// <returns>是否有新持仓</returns>
        private bool UpdatePosition(T0PositionInfo newPosition)
        {
            bool needSub = false;
            // Rows are identified by row_id; if several share one, only the first is updated or
            // removed.
            var oldPosition = PositionInfos.FirstOrDefault(p => p.row_id == newPosition.row_id);
            if (oldPosition != null)//原来有，现在只有两种可能
            {
                // Invoke is synchronous, so the collection change completes on the UI thread
                // before UpdatePosition returns.
                Dispatcher.Invoke(() =>
                {
                    // The cast truncates: Holding_qty 0.4 or -0.7 both become 0 and are treated as
                    // fully closed.
                    if ((long)newPosition.Holding_qty == 0) //平仓,删除
                    {
                        PositionInfos.Remove(oldPosition);
                    }
                    else
                    {
                        oldPosition.Update(newPosition);
                    }
                });
            }
            else //原来无，现在可能，（1）有新持仓，（2）原来有的，今日仓等于0的，先获取昨持仓，再获取今日持仓，后推今持仓，最后和前面几个一样处理
            {
                LogHelper.Logger.Debug("T0持仓新增" + newPosition.row_id + "-" + newPosition.StockCode + "-" + newPosition.Holding_qty);
                // A position that is new and already flat is neither listed nor subscribed, and
                // false is returned.
                if ((long)newPosition.Holding_qty == 0)
                {
                    return needSub;
                }
                needSub = true;
                Dispatcher.Invoke(() =>
                {
                    // P&L is computed before the insert, so the new top row appears with its
                    // values already filled in.
                    newPosition.CalcPositionPandl();
                    PositionInfos.Insert(0, newPosition);
                });
                // Deduplicates by StockCodeNo, so two rows for one contract share one quotation
                // entry.
                if (subCodes.FirstOrDefault(o => o.StockCodeNo == newPosition.StockCodeNo) == null)
                {
                    subCodes.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, StockCodeNo = newPosition.StockCodeNo, Code = newPosition.StockCode });
                }
            }
            return needSub;
        }

        /// <summary>
        /// Subscribe first, then query, so the reply is handled by
        /// InStockTradingDataCenter_OnT0PosiSumInfoRecevied.
        /// </summary>
        private void GetPositions()
        {
            DoAfterGetPosition();
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryT0PosiSumInfo();
        }

        /// <summary>
        /// 行情订阅回调函数
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // A null quote is ignored.
            if (obj == null)
            {
                return;
            }
            UpdatePositionProfitByQuotation(obj.stockData, obj.Code, obj.ExchangeNo);
        }

        /// <summary>
        /// 更新市值盈亏
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="StockCode"></param>
        /// <param name="ExchangeNo"></param>
        private void UpdatePositionProfitByQuotation(LDsdkDefineEx.StockLevelRealTimeData obj, string StockCode, int ExchangeNo)
        {
            // Iterates a copy, because rows can be inserted or removed through the dispatcher
            // while quotes are being handled.
            foreach (var holding in PositionInfos.ToList())
            {
                if (holding.StockCode == StockCode && holding.Exchange_no == ExchangeNo)
                {
                    // Updates only when the quoted last price differs from the stored one by more
                    // than 0.0001, or when the row has no price yet. Example: stored 10.00 and
                    // quoted 10.00 is skipped; stored 0 is always refreshed.
                    if (Math.Abs(holding.Last_price - obj.Get_Last_price()) > 0.0001 || holding.Last_price < 0.00001)
                    {
                        // Price type 0 is passed to ContractCodeCenter, and that result, not
                        // Get_Last_price, is what gets stored.
                        double Last_price = DataCenter.ContractCodeCenter.GetQutationPriceByPriceType(0, obj, ExchangeNo);
                        // BeginInvoke queues the change asynchronously at Background priority. The
                        // captured price and row are applied later on the UI thread.
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                        {
                            holding.Last_price = Last_price;
                            holding.CalcPositionPandl();
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Reverses everything DoAfterGetPosition and the quotation subscriptions set up.
        /// PositionInfos and subCodes are left as they are until the next Init.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoRecevied -= InStockTradingDataCenter_OnT0PosiSumInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoUpdate -= InStockTradingDataCenter_OnT0PosiSumInfoUpdate;
            EventAggregator.GetEvent<PubSubEvent<T0AlgorithmSetParmViewModel>>().Unsubscribe(UpdateParam);
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }
        private Timer aTimer;

        /// <summary>
        /// 强平限时
        /// </summary>
        public int Poisi_Limit_Time;
    }

    /// <summary>
    /// Payload of the selection event published by SelectPositionInfo; subscribers read the chosen
    /// position from SelectedItem.
    /// </summary>
    public class SelectedT0AlgorithmPositionInfo
    {
        public WELVAVEX.Client.DataCenter.T0PositionInfo SelectedItem { get; set; }
    }
}
