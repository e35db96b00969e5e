/*
 * Keeps a grid of command summary rows in step with the data centers and acts on the rows the user
 * selects. GetInfo does a full rebuild: it reads SumCommandDC.Secu, passes each record through
 * Filter into _realCommandInfos, and projects that list into the bound InfoList. When
 * market_hide_command is on, rows whose NeedHide is set are left out of InfoList. Pushes
 * registered in Subscribe then add, update or remove rows, refresh amounts and average prices, and
 * quotes re-price rows and show or hide them. Rules on selection allow several rows only when they
 * share security, direction and exchange, and each change publishes the selected batch numbers.
 * Worker-side handlers run on the plugin's WorkDispatcher, while InfoList is changed through
 * Dispatcher.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.TradingInfo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.Data;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.TradingInfo.Dialogs;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// Receives quotes as the IQuotaCallBack passed to QuotationDC when GetInfo and
    /// SumCommandChanged subscribe the rows' codes.
    /// </summary>
    public class LDStockExeCommandSumInfoViewModel : BaseGridViewModel, IQuotaCallBack
    {
        public ObservableCollection<StockCommandSumInfo> SelectedInfoListEx 
        {
            get
            {
                // Rebuilt on every read, so callers that read it several times in a row (PushMsg,
                // InfoIsSelectedChanged) each get a fresh snapshot.
                var list = new ObservableCollection<StockCommandSumInfo>();
                foreach (var info in InfoList)
                {
                    // With no grid attached the result is empty. A grid with no items counts every
                    // selected row, and otherwise only selected rows the grid still shows are
                    // included.
                    if (info.IsSelected && _gridView != null){
                        if (_gridView.Items == null || _gridView.Items.Count == 0 || _gridView.Items.Contains(info))
                        {
                            list.Add(info);
                        }
                    }
                }
                return list; 
            }
        }

        /// <summary>
        /// Codes subscribed for quotes, one entry per exchange, code number and code. GetInfo
        /// clears the list, and new summary pushes append to it.
        /// </summary>
        private List<SubQuotationCode> _subLists = new List<SubQuotationCode>();
        private List<long> _commBatchNos = new List<long>();
        /// <summary>
        /// Read from market_hide_command. When true, rows with NeedHide stay out of InfoList, and
        /// incoming quotes decide when they appear or disappear.
        /// </summary>
        private bool _marketHideCommand;
        /// <summary>
        /// All rows that passed Filter, hidden ones included, so a row hidden by price can be shown
        /// again later. InfoList is a view of this list, and GetInfo replaces it with a new
        /// instance.
        /// </summary>
        private List<WELVAVEX.Client.TradingInfo.StockCommandSumInfo> _realCommandInfos = new List<WELVAVEX.Client.TradingInfo.StockCommandSumInfo>();
        private double _viewUpdateMinutes;
        /// <summary>
        /// Percentage added to every quoted price before it is stored as LastPrice. With 2 and a
        /// quote of 10.00 the row shows 10.20. Dividing by 100d keeps 2/100 from becoming integer
        /// zero.
        /// </summary>
        private int _priceOffset;
        /// <summary>
        /// Time of the last visibility pass for each quote code number, read and written by
        /// UpdateViewInfosByMarketPrice.
        /// </summary>
        private ConcurrentDictionary<int, DateTime> _updateViewTimes = new ConcurrentDictionary<int, DateTime>();
        private Microsoft.Practices.Prism.PubSubEvents.SubscriptionToken _avgPriceSubsriToken;

        private ObservableCollectionEx<StockCommandSumInfo> _infoList= new ObservableCollectionEx<StockCommandSumInfo>();
        /// <summary>
        /// GetInfo replaces the whole collection through this setter, so bindings are notified of a
        /// new instance rather than individual changes.
        /// </summary>
        public ObservableCollectionEx<StockCommandSumInfo> InfoList
        {
            get
            {
                return _infoList;
            }           
            set
            {
                SetProperty(ref _infoList, value);
            }
        }

        private StockCommandSumInfo _selectedInfo = new StockCommandSumInfo();
        public StockCommandSumInfo SelectedInfo
        {
            get { return _selectedInfo; }
            set
            {
                SetProperty(ref _selectedInfo, value);
            }
        }

        #region 方法

        /// <summary>
        /// Keeps the selection within what the grid still shows after filtering: selected rows the
        /// grid no longer contains are unselected, then the selection is published.
        /// </summary>
        public void gridViewFiltered()
        {
            foreach (var info in InfoList)
            {
                if (info.IsSelected && _gridView != null && _gridView.Items != null && !_gridView.Items.Contains(info)){
                    info.MultiChangeIsSelected(false);
                }
            }
            PushMsg();
        }

        /// <summary>
        /// Applies the tri-state header checkbox IsAllSelected to every grid item. A null state
        /// changes no row but still publishes the selection.
        /// </summary>
        protected override void ReSetSelect()
        {
            if (IsAllSelected == true)
            {
                // Key is StockCode, Command_dir, Exchange_no and IsAlgorithmCommand joined as
                // text. For example, code 600000, direction 1, exchange 1 and not algorithmic
                // gives "60000011False".
                var dic = new Dictionary<string, int>();
                foreach (StockCommandSumInfo item in _gridView.Items)
                {
                    // Only the first item is stored, so every later item is checked against that
                    // single key.
                    if (dic.Count == 0)
                    {
                        dic[item.StockCode + item.Command_dir + item.Exchange_no + item.IsAlgorithmCommand.ToString()] = 1;
                        continue;
                    }
                    if (!dic.ContainsKey(item.StockCode + item.Command_dir + item.Exchange_no + item.IsAlgorithmCommand.ToString()))
                    {
                        Alert("仅支持同证券同方向的多条指令同时执行！");
                        IsAllSelected = false;
                        return;
                    }
                    // An algorithmic item that gets here has the same key as the first item, so it
                    // is always rejected. Any grid of two or more items that includes an
                    // algorithmic one therefore aborts at the second item, while a single-item
                    // grid always passes.
                    if (item.IsAlgorithmCommand)
                    {
                        if (dic.ContainsKey(item.StockCode + item.Command_dir + item.Exchange_no + item.IsAlgorithmCommand.ToString()))
                        {
                            Alert("算法指令不可与其他指令同时执行！");
                            IsAllSelected = false;
                            return;
                        }
                    }                    
                }
                // Rows are selected only after the whole grid passed validation, so an abort
                // leaves no row selected by this call.
                foreach (StockCommandSumInfo item in _gridView.Items)
                {
                    item.MultiChangeIsSelected(true);
                }
            }
            else if (IsAllSelected == false)
            {
                foreach (StockCommandSumInfo item in _gridView.Items)
                {
                    item.MultiChangeIsSelected(false);
                }
            }
            PushMsg();
        }
        #endregion

        /// <summary>
        /// Handler attached to every row's IsSelected_ChangedHandler, and also called directly by
        /// ClickSelected. The bool argument is not read.
        /// </summary>
        protected void InfoIsSelectedChanged(object sender, bool noUse)
        {
            var select = (StockCommandSumInfo)sender;
            if (select != null && select.IsSelected)
            {
                // Checks run only when more than one row in InfoList is selected, so a first
                // selection is always accepted.
                if (InfoList.Where(x => x.IsSelected).ToList().Count > 1)
                {
                    var algorithmCount = 0;
                    var nomalCount = 0; 
                    // Looks only at selected rows with the same code, direction and exchange as
                    // the changed row. A row counts as algorithmic here when target_strategy_param
                    // is not blank.
                    foreach (var item in InfoList.Where(x => x.IsSelected && x.StockCode == select.StockCode && x.Command_dir == select.Command_dir && x.Exchange_no == select.Exchange_no))
                    {
                        if (string.IsNullOrEmpty(item.target_strategy_param?.Trim()))
                        {
                            nomalCount++;
                        }
                        else
                        {
                            algorithmCount++;
                        }                        
                    }
                    // Any algorithmic row in that group, the changed row included, makes the new
                    // selection fail, and it is undone.
                    if (algorithmCount > 0)
                    {
                        select.MultiChangeIsSelected(false);
                        Alert("算法指令不可与其他指令同时执行！");
                        return;
                    }
                    // Other rows are selected but none in the changed row's group. For example,
                    // with a buy of 600000 selected, selecting a buy of 600001 leaves a group of
                    // one, so 600001 is unselected.
                    if (InfoList.Where(o => o.IsSelected && o.StockCode == select.StockCode && o.Command_dir == select.Command_dir && o.Exchange_no == select.Exchange_no).ToList().Count == 1)
                    {
                        select.MultiChangeIsSelected(false);
                        Alert("仅支持同证券同方向的多条指令同时执行！");
                        return;
                    }
                }
            }

            if (SelectedInfoListEx != null && SelectedInfoListEx.Count > 0)
            {
                // Row ids are remembered so GetInfo can restore the selection on the new row
                // objects it builds.
                sel_row_id_list = SelectedInfoListEx.Select(o => o.Row_Id);

                foreach (var item in SelectedInfoListEx)
                {
                    // Every selected row is marked read, not only the one that changed.
                    FlagCommInfoHadRead(item);
                }                
            }
            else
            {
                sel_row_id_list = null;                
            }

            // Sets the header to true when all rows are selected, false when none are, and null
            // for a mix (for example, 3 of 5). An empty InfoList gives 0 == 0, so it becomes true.
            var all = InfoList.Where(o => o.IsSelected).Count();
            if (all == InfoList.Count)
            {
                IsAllSelected = true;
            }
            else if (all == 0)
            {
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = null;
            }
            PushMsg();
        }

        /// <summary>
        /// A deferred query over the snapshot list taken in InfoIsSelectedChanged. It is evaluated
        /// later, in GetInfo, against that snapshot's rows.
        /// </summary>
        private IEnumerable<ulong> sel_row_id_list;
        private bool _itemSelectedError;
       
        private Microsoft.Practices.Prism.PubSubEvents.SubscriptionToken _commandSubsriToken;
        /// <summary>
        /// Order mode passed to the constructor and stamped on every order built by
        /// ExecuteOneCommand.
        /// </summary>
        private string _executeOneOperWay;
        private bool _canExeOneCommand;
        private ICommand _doExecuteOneCommand;
        /// <summary>
        /// Totals of Execution_amt by direction, written only by GetTraderAmt on the UI dispatcher.
        /// </summary>
        private double _totalBuyCommAmt;
        private double _totalSellCommAmt;
        private double _totalTraderNettingAmt;
        private ICommand _openRemarkChangeCmd;

        public bool CanExeOneCommand
        {
            get { return _canExeOneCommand; }
            set
            {
                SetProperty(ref _canExeOneCommand,value);
            }
        }

        public double TotalBuyCommAmt
        {
            get { return _totalBuyCommAmt; }
            set
            {
                SetProperty(ref _totalBuyCommAmt, value);
            }
        }

        public double TotalSellCommAmt
        {
            get { return _totalSellCommAmt; }
            set
            {
                SetProperty(ref _totalSellCommAmt, value);
            }
        }

        /// <summary>
        /// Buy total minus sell total, as computed in GetTraderAmt.
        /// </summary>
        public double TotalTraderNettingCommAmt
        {
            get { return _totalTraderNettingAmt; }
            set
            {
                SetProperty(ref _totalTraderNettingAmt, value);
            }
        }

        /// <summary>
        /// Reads the same config keys as DoUpdateParam, with the defaults shown, and starts
        /// CommandAvgPriceDC.Ins. UnInit stops it again.
        /// </summary>
        public LDStockExeCommandSumInfoViewModel(BaseGridViewModelInitParam param, string executeOneOperWay)
            : base(param)
        {
            _marketHideCommand = ConfigCenter.Instance.GetConfigBool(ConfigType, "market_hide_command", false);
            _viewUpdateMinutes = ConfigCenter.Instance.GetConfigDouble(ConfigType, "scann_interval", 5);//震荡扫描周期
            _priceOffset = ConfigCenter.Instance.GetConfigInt(ConfigType, "change_price_uint", 0);
            CanExeOneCommand = ConfigCenter.Instance.GetConfigBool(ConfigType, "can_exe_one_command", false);//单笔执行按钮是否可以执行
            _executeOneOperWay = executeOneOperWay;//下单方式
            DC.CommandAvgPriceDC.Ins.Run();
        }

        /// <summary>
        /// Each token stored here is handed back in UnSubscribe.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);

            this.Subscribe<OnParamChangedEventArgs>(DoUpdateParam);

            //注册指令汇总主推
            _subsriToken = DataChangedHelper.Subscribe<SumCommandData>(WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.Program, SumCommandChanged);
            
            //注册指令明细主推
            _commandSubsriToken = DataChangedHelper.Subscribe<CommandData>(WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.Program, UpdateCommandData);
            _avgPriceSubsriToken = DataChangedHelper.Subscribe<CommandAvgPriceData>(WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.Program, AvgPriceChanged);

        }

        /// <summary>
        /// Handles summary pushes for the whole batch on the plugin's WorkDispatcher. Existing rows
        /// are matched on batch number, executor and date. A row that no longer passes Filter is
        /// dropped, a row that still passes is updated in place, and an unknown record that passes
        /// becomes a new row. The totals are recomputed once at the end of the batch.
        /// </summary>
        private void SumCommandChanged(DataChangedEventArgs<SumCommandData> obj)
        {
            WELVAVEX.Client.DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var item in obj.Datas)
                {
                    LogHelper.Logger.Debug("收到指令汇总主推处理：" + item.BatchNo + "- "
                                               + item.CommExecutor + "-" + item.CommandDate +" -"+ DateTime.Now.ToString());
                    StockCommandSumInfo commandInfo =
                        _realCommandInfos.FirstOrDefault(
                            p =>
                            p.Batch_no == item.BatchNo && p.Command_executor == item.CommExecutor &&
                            p.Command_date == item.CommandDate);
                    if (commandInfo != null)
                    {
                        if (!Filter(item))
                        {
                            // Detached before removal so a dropped row can no longer run selection
                            // logic on this view model.
                            commandInfo.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                            // Invoke blocks the worker until the UI thread has removed the row,
                            // and both lists are changed inside it so they change together.
                            Dispatcher.Invoke(() =>
                            {
                                if (InfoList.Contains(commandInfo))
                                {
                                    InfoList.Remove(commandInfo);
                                }
                                _realCommandInfos.Remove(commandInfo);
                            });                            
                            PushMsg();
                        }
                        else//更新指令信息
                        {
                            commandInfo.Update(item);
                            // Updating in place does not change the collection, so grid aggregates
                            // are recalculated explicitly.
                            ViewModelBase.UpdateAggregates(_gridView, PluginID, this);
                            LogHelper.Logger.Debug("指令汇总主推处理：" + item.BatchNo + "-"
                                               + item.CommandQty + "-" + item.CancelQty + "-"
                                               + item.ExecutionQty + "-" + DateTime.Now.ToString());
                        }
                    }
                    else //增加指令信息
                    {
                        if (Filter(item))
                        {
                            commandInfo = new StockCommandSumInfo(item);

                            if (item.Code != null)
                            {
                                double curPrice = DC.QuotationDC.Instance.GetLastPrice(item.Code.CodeInfo.ExchangeNo,item.Code.CodeInfo.StockCode);
                                // Same price rule as GetInfo: the last quoted price raised by
                                // _priceOffset percent.
                                commandInfo.LastPrice = (1+_priceOffset/100d)*curPrice;
                                if (_subLists.FirstOrDefault(p => p.ExchangeNo == commandInfo.Exchange_no && commandInfo.StockCodeNo == p.StockCodeNo&& p.Code == commandInfo.StockCode) == null)
                                {
                                    _subLists.Add(new SubQuotationCode()
                                    {
                                        Code = commandInfo.StockCode,
                                        StockCodeNo = commandInfo.StockCodeNo,
                                        ExchangeNo = commandInfo.Exchange_no
                                    });
                                    // The whole list is re-sent each time a new code appears, not
                                    // just the new entry.
                                    DC.QuotationDC.Instance.ResetSubBatchQuotation(_subLists, this);
                                }
                            }

                            commandInfo.IsSelected_ChangedHandler += InfoIsSelectedChanged;

                            // Inserted at the front so new rows appear above older ones, matching
                            // GetInfo's descending Batch_no order.
                            _realCommandInfos.Insert(0, commandInfo);

                            // Hidden rows are still kept in _realCommandInfos so a later quote can
                            // show them.
                            if (!(commandInfo.NeedHide && _marketHideCommand))
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    InfoList.Insert(0, commandInfo);
                                });                                
                            }
                        }
                    }
                }

                GetTraderAmt();
            });
        }

        /// <summary>
        /// Matches rows by Batch_no alone and copies the pushed average prices and executed
        /// quantities onto them.
        /// </summary>
        private void AvgPriceChanged(DataChangedEventArgs<CommandAvgPriceData> obj)
        {
            WELVAVEX.Client.DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var item in obj.Datas)
                {
                    var sumInfo = _realCommandInfos.FirstOrDefault(p => p.Batch_no == item.CommandBatchNo);
                    if (sumInfo != null)
                    {
                        sumInfo.UpdateCommandAnaly(item.AskAvgPrice1, item.AskAvgPrice2, item.AskAvgPrice3, item.AskExecQty, item.AskExecQty1, item.AskExecQty2, item.AskExecQty3, item.AskExecQty4, item.AskExecQty5, item.AskExecQty6);
                    }
                }
            });
        }

        /// <summary>
        /// 指令明细主推后更新港股相关计算字段
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateCommandData(DataChangedEventArgs<CommandData> obj)
        {
            // Distinct positive batch numbers are taken before queuing, and a push with none
            // returns at once.
            var datas = obj.Datas?.Where(o => o.BatchNo > 0)?.Select(o => o.BatchNo)?.Distinct();
            if (datas == null || datas.Count() <= 0) return;

            WELVAVEX.Client.DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var commBatchNo in datas)
                {
                    //只更新InfoList中的信息，添加信息通过主推更新
                    var sumInfo = InfoList.FirstOrDefault(o => o.Batch_no == commBatchNo);
                    sumInfo?.UpdateExecutionAmtHK();
                }
            });
        }

        /// <summary>
        /// Rereads the constructor's config keys and then rebuilds everything, so a new hiding or
        /// offset setting applies to all rows at once.
        /// </summary>
        private void DoUpdateParam(OnParamChangedEventArgs args)
        {
            _marketHideCommand = ConfigCenter.Instance.GetConfigBool(ConfigType, "market_hide_command", false);
            _viewUpdateMinutes = ConfigCenter.Instance.GetConfigDouble(ConfigType, "scann_interval", 5);//震荡扫描周期
            _priceOffset = ConfigCenter.Instance.GetConfigInt(ConfigType, "change_price_uint", 0);
            CanExeOneCommand = ConfigCenter.Instance.GetConfigBool(ConfigType, "can_exe_one_command", false);//单笔执行按钮是否可以执行
            GetInfo();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();      
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            DataChangedHelper.Unsubscribe<CommandData>(_commandSubsriToken);
            this.Unsubscribe<OnParamChangedEventArgs>(DoUpdateParam);

            DataChangedHelper.Unsubscribe<SumCommandData>(_subsriToken);
            DataChangedHelper.Unsubscribe<CommandData>(_commandSubsriToken);
            DataChangedHelper.Unsubscribe<CommandAvgPriceData>(_avgPriceSubsriToken);
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Stops the average-price data center started in the constructor before the base teardown
        /// runs.
        /// </summary>
        public override void UnInit()
        {
            DC.CommandAvgPriceDC.Ins.StopRun();
            base.UnInit();
        }

        /// <summary>
        /// Status checkbox changes alter what Filter accepts, so the rows are rebuilt.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            GetInfo();
        }

        /// <summary>
        /// Full rebuild: clears the view and subscriptions, rebuilds the rows from
        /// SumCommandDC.Secu through Filter, subscribes quotes once for all codes, then replaces
        /// InfoList, restores the selection, recomputes totals and publishes.
        /// </summary>
        public override void GetInfo()
        {
            base.GetInfo();
            Dispatcher.Invoke(() =>
            {
                InfoList.Clear();
            });            
            _subLists.Clear();


            SumCommandDC tempDC = DC.SumCommandDC.Secu;

            IList<SumCommandData> infos = null;
            infos = tempDC.AllData();

            // Old rows lose the handler first so they cannot call back into selection logic after
            // being replaced.
            foreach (var item in _realCommandInfos)
            {
                item.IsSelected_ChangedHandler -=
                    InfoIsSelectedChanged;
            }

            _realCommandInfos = new List<StockCommandSumInfo>();

            
            if (infos != null)
            {
                foreach (SumCommandData item in infos)
                {
                    if (!Filter(item))
                        continue;

                    var Info = new StockCommandSumInfo(item);
                    // Average-price data is looked up by batch number with the suffix "-0". For
                    // example, batch 1024 uses the key "1024-0".
                    var avgData = DC.CommandAvgPriceDC.Ins.FastFindFirst(item.BatchNo + "-" + 0);
                    if (avgData != null)
                    {
                        Info.UpdateCommandAnaly(avgData.AskAvgPrice1, avgData.AskAvgPrice2, avgData.AskAvgPrice3, avgData.AskExecQty, avgData.AskExecQty1, avgData.AskExecQty2, avgData.AskExecQty3, avgData.AskExecQty4, avgData.AskExecQty5, avgData.AskExecQty6);
                    }
                    Info.IsSelected_ChangedHandler +=
                        InfoIsSelectedChanged;

                    _realCommandInfos.Add(Info);

                    if (item.Code != null)
                    {
                        double curPrice = DC.QuotationDC.Instance.GetLastPrice(item.Code.CodeInfo.ExchangeNo, item.Code.CodeInfo.StockCode);
                        Info.LastPrice = (1 + _priceOffset / 100d) * curPrice;
                        // Deduplicated on exchange, code number and code, so a code used by
                        // several rows is subscribed once.
                        if (_subLists.FirstOrDefault(p => p.ExchangeNo == item.Code.CodeInfo.ExchangeNo && p.StockCodeNo == item.Code.CodeInfo.CodeNo && p.Code == item.Code.CodeInfo.StockCode) == null)
                        {
                            _subLists.Add(new SubQuotationCode()
                            {
                                Code = item.Code.CodeInfo.StockCode,
                                StockCodeNo = item.Code.CodeInfo.CodeNo,
                                ExchangeNo = item.Code.CodeInfo.ExchangeNo
                            });
                        }
                    }
                }

                // Subscribes only when the data center returned data, and uses the complete list
                // gathered above.
                DC.QuotationDC.Instance.SubBatchQuotation(_subLists, this);
            }          

            Dispatcher.Invoke(() =>
            {
                if (_marketHideCommand)
                {
                    // Both branches sort by Batch_no, largest first, and the hiding branch also
                    // leaves out rows with NeedHide.
                    InfoList = new ObservableCollectionEx<StockCommandSumInfo>(_realCommandInfos.Where(p => !p.NeedHide).OrderByDescending(p => p.Batch_no));
                }
                else
                {
                    InfoList = new ObservableCollectionEx<StockCommandSumInfo>(_realCommandInfos.OrderByDescending(p => p.Batch_no));
                }

                //选中状态维护
                if (sel_row_id_list != null && sel_row_id_list.Count() > 0)
                {
                    // Matches new rows to the remembered row ids and sets IsSelect on each match.
                    var sels = InfoList.Where(o => sel_row_id_list.Contains(o.Row_Id));
                    if (sels != null && sels.Count() > 0)
                    {
                        foreach (var item in sels)
                        {
                            item.IsSelect = true;
                        }
                    }
                }
            });

            GetTraderAmt();
            PushMsg();
        }

        /// <summary>
        /// The summary and detail data centers refresh on this thread, and the average-price data
        /// center on the thread pool. Totals are then recomputed from InfoList as it stands at that
        /// moment.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            WELVAVEX.Client.DataCenter.DC.SumCommandDC.Secu.Refresh();
            WELVAVEX.Client.DataCenter.DC.CommandDC.Secu.Refresh();
            Task.Run(() =>
            {
                WELVAVEX.Client.DataCenter.DC.CommandAvgPriceDC.Ins.Refresh();
            });
            GetTraderAmt();
        }

        /// <summary>
        /// Publishes the selected rows' batch numbers, cast to int, together with _clientType. An
        /// empty selection still publishes an empty list, so listeners also see deselection.
        /// </summary>
        private void PushMsg()
        {
            ExeCommandSumSelectionChangedEventArgs arg = new ExeCommandSumSelectionChangedEventArgs();
            arg.ClientType = _clientType;
            if (SelectedInfoListEx.Count > 0)
                arg.CommandBatchNos.AddRange(SelectedInfoListEx.Select(p => ((int)p.Batch_no)));

            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>()
                .Publish(arg);
        }

        /// <summary>
        /// 获取指令汇总的买入卖出净成交金额
        /// </summary>
        /// <returns></returns>
        private void GetTraderAmt()
        {
            double tbca = 0.0d;
            double tsca = 0.0d;

            var groups = InfoList.Where(o => (o.Command_dir == 1 || o.Command_dir == 2) && o.StockType == 1).GroupBy(p => new { p.Command_dir });
            foreach (var grp in groups)
            {
                if (grp.Count() > 0)
                {
                    var sch = grp.FirstOrDefault();
                    switch (sch.Command_dir)
                    {
                        case 1:
                            tbca += grp.Sum(o => o.Execution_amt);
                            break;
                        case 2:
                            tsca += grp.Sum(o => o.Execution_amt);
                            break;
                        default:
                            break;
                    }
                }
            }

            // The totals are computed on the caller's thread and written to the bound properties
            // asynchronously on the UI dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TotalBuyCommAmt = tbca;
                TotalSellCommAmt = tsca;
                TotalTraderNettingCommAmt = tbca - tsca;
            }));
        }

        /// <summary>
        /// 过滤指令，不满足操作方式、状态、审批、数量及执行人条件的指令过滤掉。
        /// </summary>
        /// <returns></returns>
        protected bool Filter(SumCommandData orderInfo)
        {
            if (!OperWayList.Contains(orderInfo.CommOperWay))
                return false;

            if (orderInfo.ExterCommFlag != 1)
                return false;

            if (!IsTradCancelCheck)
            {
                if (orderInfo.CommandStatus == "6")
                    return false;
                if (orderInfo.CommandStatus == "5" && (orderInfo.CommandQty == orderInfo.ExecutionQty + orderInfo.CancelQty))
                    return false;
            }
            if (!IsTradExeCheck)
            {
                if (orderInfo.CommandStatus == "3" && orderInfo.ExecutionStatus == "1")
                    return false;
            }
            if (!IsTradDoneCheck)//显示执行中己完成的数据
            {
                if (orderInfo.ExecutionStatus == "3")
                    return false;
            }
            // Every call scans all of CommandDC.Secu for this batch's detail rows.
            var commands = DC.CommandDC.Secu.AllData().Where(o => o.BatchNo == orderInfo.BatchNo);
            // The all-"3" test needs at least one detail row, so a summary without details passes
            // it.
            if (orderInfo.ApprStatus == "1" || (commands.Count() > 0 && commands.All(o => o.ApprStatus == "3")))
            {
                return false;
            }
            if (orderInfo.CommandQty <= 0)
            {
                return false;
            }
            // Other executors' commands pass only when IsShowOtherCommand is set.
            if (orderInfo.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && !ConfigCenter.Instance.IsShowOtherCommand)
                return false;
            return true;
        }

        private void FlagCommInfoHadRead(StockCommandSumInfo obj)
        {
            // Only the current operator's unread rows are handled. DoRead is called on the first
            // detail command with the same batch and executor.
            if (obj != null && obj.ReadFlag != "已读")
            {
                //只修改自己的
                if (obj.Command_executor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no) return;
                
                var row = DC.CommandDC.Secu.Find(o => o.BatchNo == obj.Batch_no && o.CommExecutor == obj.Command_executor);
                if (row != null)
                {
                    var tmp = new StockCommandInfo(row);
                    tmp.DoRead();
                }
            }
        }

        public ICommand DoExecuteOneCommand
        {
            get
            {
                if (_doExecuteOneCommand == null)
                {
                    _doExecuteOneCommand = new DelegateCommand<StockCommandSumInfo>(ExecuteOneCommand);
                }
                return _doExecuteOneCommand;
            }
        }

        /// <summary>
        /// Turns one summary row into one order for each of its detail commands with quantity left.
        /// All orders share one order batch number from GetBizBatchNo, and a result of 0 stops
        /// execution before any order is built.
        /// </summary>
        public void ExecuteOneCommand(StockCommandSumInfo obj)
        {
            var commands = DC.CommandDC.Secu.FindAll(o => o.BatchNo == obj.Batch_no && o.CommExecutor == obj.Command_executor);
            if (commands == null || commands.Count <= 0)
            {
                Alert("未找到指令明细");
                return;
            }

            int orderBatchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.Order);

            if (orderBatchNo == 0)
            {
                Alert("获取订单批号失败");
                return;
            }
            List<OrderInfo> stockOrders = new List<OrderInfo>();
            List<OrderInfo> proceesList = new List<OrderInfo>();
            foreach (var item in commands)
            {
                var order = new OrderInfo();
                order.Product_No = item.ProductNo;
                order.Exch_group_No = item.ExchGroupNo;
                order.Asset_account_No = item.AssetAccoNo;
                order.ComboCode = item.ComboCode;
                order.Exchange_no = item.Code.CodeInfo.ExchangeNo;
                order.StockCode = item.Code.CodeInfo.StockCode;
                order.Direction = item.CommDir;
                // Remaining quantity. For example, 1000 − 300 ordered − 100 cancelled − 200
                // captured + 50 strategy-ordered gives 450. Details with nothing left are skipped
                // below.
                order.VolumeTotalOriginal = (long)(item.CommandQty - item.OrderQty - item.CancelQty-item.StrategyCaptQty+item.StrategyOrderQty);
                order.LimitPrice = item.LimitPrice;
                // Limit price times quantity. For example, 10.5 × 450 gives 4725.
                order.Execution_amt = item.LimitPrice * order.VolumeTotalOriginal;
                order.Product_Name = item.ProductName;
                order.Exch_Group_Name = item.ExchGroupName;
                order.StockName = item.Code.CodeInfo.StockName;
                order.Batch_no = orderBatchNo;
                order.Command_id = item.CommandId;
                order.Command_Batch_no = item.BatchNo;
                order.comm_operator = item.CommOpor;
                // Exchange numbers 3 and 4 get price type 9, and every other exchange gets 1.
                order.PriceType = (item.Code.CodeInfo.ExchangeNo == 3 || item.Code.CodeInfo.ExchangeNo == 4) ? 9 : 1;
                order.Str_Temp = ToolUtils.GenerateIntID().ToString();
                order.Order_oper_way = _executeOneOperWay;
                order.OrderMsg = "订单下达中。。。";
                if (order.VolumeTotalOriginal > 0)
                {
                    stockOrders.Add(order);
                }
            }

            // Each order is inserted at a random index from 0 to the current count, so the orders
            // go out in shuffled sequence.
            Random rd = new Random((int)DateTime.Now.Ticks);
            proceesList.Clear();
            foreach (OrderInfo order in stockOrders)
            {
                proceesList.Insert(rd.Next(proceesList.Count + 1), order);
            }

            SendOrderInfo(proceesList);
        }

        /// <summary>
        /// Orders are sent one after another without waiting. Each result comes back through
        /// AfterSend.
        /// </summary>
        private void SendOrderInfo(List<OrderInfo> sendOrderInfos)
        {
            foreach (OrderInfo order in sendOrderInfos)
            {
                order.DoOrder(AfterSend);
            }
        }

        /// <summary>
        /// Only failures are recorded, using the order's OrderMsg, and successes produce no
        /// message.
        /// </summary>
        private void AfterSend(bool issucess, object obj)
        {
            var oi = obj as OrderInfo;
            if (!issucess && oi!=null)
            {
                MessageLogCenter.Instance.AddErrorMessage(oi.OrderMsg);
            }
        }

        /// <summary>
        /// Publishes only the double-clicked row's batch, whatever else is selected.
        /// </summary>
        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
                return;
            ExeCommandSumSelectionChangedEventArgs arg = new ExeCommandSumSelectionChangedEventArgs();
            arg.ClientType = _clientType;
            arg.CommandBatchNos.Add((int)((StockCommandSumInfo)obj).Batch_no);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>()
                .Publish(arg);
        }

        /// <summary>
        /// Makes the clicked row the only selection by unselecting every selected row that Compare
        /// does not match. When the clicked row is already selected, the handler is called directly
        /// so validation, read marking and publishing still run.
        /// </summary>
        protected override void ClickSelected(object obj)
        {
            if (obj == null)
                return;

            var select = obj as StockCommandSumInfo;
            if (select == null) return;

            foreach (StockCommandSumInfo info in InfoList)
            {
                if (info.IsSelected && !info.Compare(select))
                {
                    info.MultiChangeIsSelected(false);
                }
            }
            if (!select.IsSelected)
                select.IsSelected = true;
            else
                InfoIsSelectedChanged(obj,true);
        }

        #region 修改备注信息
        public ICommand OpenRemarkChangeCmd
        {
            get
            {
                if (_openRemarkChangeCmd == null)
                {
                    _openRemarkChangeCmd = new DelegateCommand<StockCommandSumInfo>(DoOpenRemarkChangeCmd);
                }
                return _openRemarkChangeCmd;
            }
        }

        /// <summary>
        /// On OK, appends an entry of the user name, the date as yyyyMMdd, the typed text, ";" and
        /// a newline to the summary's remark. The summary and each matching detail command are then
        /// modified. Blank text appends nothing, but the modifications are still sent.
        /// </summary>
        private void DoOpenRemarkChangeCmd(StockCommandSumInfo obj)
        {
            var dlgVM = new DlgRemarkInfoAppendViewModel(obj.Remark_Info);
            var result = ShowDialog<DlgRemarkInfoAppendView>(dlgVM);
            if (result == true)
            {
                string originRemarkInfo = obj.Remark_Info;
                string remarkInfo = string.IsNullOrWhiteSpace(dlgVM.RemarkInfoAppend) ? "" : ConfigDataCenter.CurrentUserName + System.DateTime.Now.ToString("yyyyMMdd") + dlgVM.RemarkInfoAppend + ";" + Environment.NewLine;
                // A remark that is only whitespace is discarded before the new entry is appended.
                if (string.IsNullOrWhiteSpace(obj.Remark_Info))
                {
                    obj.Remark_Info = "";
                }
                obj.Remark_Info = obj.Remark_Info + (string.IsNullOrWhiteSpace(remarkInfo) ? "" : remarkInfo); 

                //指令批量修改,根据指令批号获取对应的备注信息
                IList<CommandData> commandInfos = DC.CommandDC.Secu.FindAll(o=>obj.Command_executor==o.CommExecutor&&obj.Batch_no==o.BatchNo);
                int allcount=0;
                int success=0;
                // Runs its check only once every callback has arrived, the details plus the
                // summary itself. With 3 details it waits for 4, and if any of the 4 failed, only
                // the summary's remark is reset to its original text.
                Action doSuccess =new Action(()=>{
                     if(allcount!=commandInfos.Count+1)
                     {
                          return;
                     }
         
                     if(allcount!=success)
                     {
                          obj.Remark_Info=originRemarkInfo;
                          LogHelper.Logger.Debug("指令备注修改:["+commandInfos.Count+"]["+obj.Batch_no+"]"+obj.Remark_Info);
                     }
                });
                for (int i = 0; i < commandInfos.Count; i++)
                {
                     StockCommandInfo StockCommandInfo = new StockCommandInfo(commandInfos[i]);
                    //修改备注信息
                    StockCommandInfo.Remark_Info = obj.Remark_Info;
                    StockCommandInfo.CommandMsg = "指令修改发送中";
                    StockCommandInfo.DoModifyRemark((s,o)=>{
                        if(s)
                        {
                            success++;
                        }
                        allcount++;
                        doSuccess.Invoke();
                    });
                }
                // The summary's own modification is the extra callback counted in Count + 1.
                obj.DoModify((s,o)=>
                {
                    if(s)
                    {
                        success++;
                    }
                        allcount++;
                        doSuccess.Invoke();
                });
            }
        }
        #endregion

        /// <summary>
        /// Quotes are used only while market hiding is on. With it off, LastPrice keeps the value
        /// set when the row was created.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (_marketHideCommand && obj != null && obj.stockData != null)
            {
                UpdateViewInfosByMarketPrice(obj.stockData, obj.stockCodeNo, obj.ExchangeNo);                
            }
        }

        private void UpdateViewInfosByMarketPrice(LDsdkDefineEx.StockLevelRealTimeData obj,int StockCodeNo,int ExchangeNo)
        {
            // Only the time of day is compared, so the gap is measured within one day. After
            // midnight the span turns negative and passes the check at once. Each code number's
            // time starts at its default value, so its first quote always passes.
            DateTime lastViewTime;
            _updateViewTimes.TryGetValue(StockCodeNo, out lastViewTime);
            TimeSpan span = DateTime.Now.TimeOfDay - lastViewTime.TimeOfDay;
            // Hiding and showing by market price is re-evaluated at most once per scann_interval
            // minutes per code number, which defaults to 5. Quotes arriving in between are
            // ignored, including their price.
            if (span.TotalMinutes < _viewUpdateMinutes)
                return;
            _updateViewTimes[StockCodeNo] = DateTime.Now;

            foreach (var item in _realCommandInfos)
            {
                // For exchange 3 rows, the code number found by GetStockCodeByStr with 4 and the
                // row's code replaces the row's own number. Quotes are matched on code number
                // alone.
                var CodeNo = item.StockCodeNo;
                if (item.Exchange_no == 3)
                {
                    var stockCodeInfo = DataToNoMap.Instance.GetStockCodeByStr(4, item.StockCode);
                    if (stockCodeInfo != null)
                    {
                        CodeNo = stockCodeInfo.StockCodeNo;
                    }
                }

                if (CodeNo == StockCodeNo)
                {
                    var needhide = item.NeedHide;
                    // Quote price over PriceUnit, raised by _priceOffset percent. For example,
                    // NewPrice 105000 with PriceUnit 10000 and offset 0 gives 10.5.
                    item.LastPrice = (1 + _priceOffset / 100d) * obj.NewPrice / obj.PriceUnit;
                    // NeedHide is compared before and after the price update. Rows that become
                    // visible are added at the end of InfoList, and rows that become hidden are
                    // removed, but both stay in _realCommandInfos.
                    if (needhide && !item.NeedHide)
                    {
                        // The Batch_no check keeps a row from being added twice.
                        if (InfoList.FirstOrDefault(p => p.Batch_no == item.Batch_no) == null)
                            Dispatcher.Invoke(() =>
                                {
                                    InfoList.Add(item);
                                });
                    }
                    else if (!needhide && item.NeedHide)
                    {
                        if (InfoList.Contains(item))
                            Dispatcher.Invoke(() =>
                                {
                                    InfoList.Remove(item);
                                });
                    }
                }
            }
        }
    }
}
