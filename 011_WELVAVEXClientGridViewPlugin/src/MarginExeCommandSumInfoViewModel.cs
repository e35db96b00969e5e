/*
 * Keeps a grid of summarised execution commands in step with the data centre and lets the trader
 * select rows, place orders for a whole summary in one action, and append remarks. GetInfo builds
 * the full list from SumCommandDC, runs each record through Filter and subscribes quotations for
 * every security. After that, SumCommandChanged and AvgPriceChanged apply pushed changes on the
 * plugin's work dispatcher, and quotation callbacks refresh prices and hide or show rows.
 * _realCommandInfos holds every row that passed Filter, while InfoList is the displayed subset,
 * changed only inside Dispatcher.Invoke. Each selection change ends in PushMsg, which publishes
 * the batch numbers of the selected visible rows.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.Dialogs;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Contract.PubSubEvent;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class MarginExeCommandSumInfoViewModel : BaseGridViewModel, IQuotaCallBack
    {
        #region 变量

		/// <summary>
		/// When true, rows whose NeedHide is set stay in _realCommandInfos but are kept out of
		/// InfoList, and quotation updates can move them in or out.
		/// </summary>
		private bool _marketHideCommand;
        /// <summary>
        /// Minimum number of minutes between two passes of UpdateViewInfosByMarketPrice.
        /// </summary>
        private double _viewUpdateMinutes;
        /// <summary>
        /// Percentage applied to every LastPrice: a value of 2 turns a price of 10.00 into 10.20.
        /// </summary>
        private int _priceOffset;
        /// <summary>
        /// Time of the last quotation-driven pass. Only its time of day is compared.
        /// </summary>
        private DateTime _updateViewTime;
        private SubscriptionToken _avgPriceSubsriToken;
		/// <summary>
		/// Order operation way given to every order built by ExecuteOneCommand.
		/// </summary>
		private string _executeOneOperWay;
		private bool _canExeOneCommand;
		/// <summary>
		/// 订阅股票
		/// </summary>
		List<SubQuotationCode> _subLists = new List<SubQuotationCode>();
		/// <summary>
		/// 指令汇总
		/// </summary>
		List<StockCommandSumInfo> _realCommandInfos = new List<StockCommandSumInfo>();
		/// <summary>
		/// 指令汇总
		/// </summary>
		ObservableCollectionEx<StockCommandSumInfo> infoList = new ObservableCollectionEx<StockCommandSumInfo>();

		/// <summary>
		/// 选择行
		/// </summary>
		IEnumerable<ulong> sel_row_id_list = null; 
        #endregion

        #region 属性

		/// <summary>
		/// Returns a new collection on each read, holding rows that are selected and still visible
		/// in the grid. When _gridView is null nothing is returned. When the grid has no items,
		/// every selected row counts.
		/// </summary>
		public ObservableCollection<StockCommandSumInfo> SelectedInfoListEx
        {
            get
            {
				ObservableCollection<StockCommandSumInfo> collection = new ObservableCollection<StockCommandSumInfo>();
                foreach (var item in InfoList)
                {
                    if (item.IsSelected)
                    {
                        if (_gridView != null)
                        {
                            // An empty item list is taken to mean the grid has not filtered
                            // anything yet, so the row is kept without the Contains check.
                            if(_gridView.Items == null ||_gridView.Items.Count == 0)
                            {
                                collection.Add(item);
                                continue;
                            }
                            if(_gridView.Items.Contains(item))
                            {
                                collection.Add(item);
                            }
                        }
                    }
                
                   
                }
                return collection;
            }
        }

		/// <summary>
		/// GetInfo replaces this collection as a whole, so the setter raises the change
		/// notification the grid needs to rebind.
		/// </summary>
		public ObservableCollectionEx<StockCommandSumInfo> InfoList
		{
			get { return infoList; }
			set {
                SetProperty(ref infoList, value);
            }
		}

        public bool CanExeOneCommand
        {
            get {
                return _canExeOneCommand;
            }
            set {
                SetProperty(ref _canExeOneCommand, value);
            } 
        }
        #endregion

        #region 构造

		/// <summary>
		/// Reads the same four configuration keys as DoUpdateParam. The defaults are: hiding off, 5
		/// minutes, offset 0, one-click execution off.
		/// </summary>
		public MarginExeCommandSumInfoViewModel(BaseGridViewModelInitParam param, string executeOneOperWay)
            : base(param)
        {
            _marketHideCommand = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "market_hide_command", false);
            _viewUpdateMinutes = ConfigCenter.Instance.GetConfigDouble(FatherConfigType, "scann_interval", 5);
            _priceOffset = ConfigCenter.Instance.GetConfigInt(FatherConfigType, "change_price_uint", 0);
            CanExeOneCommand = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "can_exe_one_command", false);
			_executeOneOperWay = executeOneOperWay;

			// Starts the average-price data centre for this view. UnInit stops it again, so the
			// two calls must stay paired.
			DC.CommandAvgPriceDC.Ins.Run();
        }

        #endregion

        #region 订阅与退订
        /// <summary>
        /// Every subscription made here has a matching removal in UnSubscribe. The tokens kept here
        /// are the handles that removal needs.
        /// </summary>
        protected override void Subscribe()
		{
			base.Subscribe();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            this.Subscribe<OnParamChangedEventArgs>(DoUpdateParam);
            _subsriToken = DataChangedHelper.Subscribe<SumCommandData>(FilterData.EmptyFilter,SumCommandChanged);
			_avgPriceSubsriToken = DataChangedHelper.Subscribe<CommandAvgPriceData>(FilterData.EmptyFilter, AvgPriceChanged);
		}
		/// <summary>
		/// Reloads the settings and then rebuilds the whole list, because a changed filter or
		/// offset affects rows that are already loaded.
		/// </summary>
		private void DoUpdateParam(OnParamChangedEventArgs args)
        {
            _marketHideCommand = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "market_hide_command", false);
            _viewUpdateMinutes = ConfigCenter.Instance.GetConfigDouble(FatherConfigType, "scann_interval", 5);
            _priceOffset = ConfigCenter.Instance.GetConfigInt(FatherConfigType, "change_price_uint", 0);
            CanExeOneCommand = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "can_exe_one_command", false);
			GetInfo();
        }
        /// <summary>
        /// Handles pushed summary records on the plugin's work dispatcher. A record matches an
        /// existing row by batch number, executor and command date together.
        /// </summary>
        private void SumCommandChanged(DataChangedEventArgs<SumCommandData> obj)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
			{
                foreach (var item in obj.Datas)
                {
                    LogHelper.Logger.Debug("收到指令汇总主推处理：" + item.BatchNo + "- " + item.CommExecutor + "-" + item.CommandDate+" -" + DateTime.Now.ToString());
                    StockCommandSumInfo commandInfo = _realCommandInfos.FirstOrDefault(p => p.Batch_no == item.BatchNo && p.Command_executor == item.CommExecutor && p.Command_date == item.CommandDate);
                    if (commandInfo != null)
                    {
                        //从其他地方修改指令状态，或者拆分合并，或者指令作废或全部撤销，或者过滤配置条件改了
                        if (!Filter(item))
                        {
                            // The handler is detached before the row is dropped, so the removed
                            // row can no longer trigger selection logic.
                            commandInfo.IsSelected_ChangedHandler -= new EventHandler<bool>(InfoIsSelectedChanged);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                if (InfoList.Contains(commandInfo))
                                {
                                    InfoList.Remove(commandInfo);
                                }
                                this._realCommandInfos.Remove(commandInfo);
                            }), "SumCommandChanged");
							// Republishes the selection, since the removed row may have been one
							// of the selected ones.
							PushMsg();
                            continue;
                        }
                        // An existing row that still passes Filter is updated in place. The grid
                        // aggregates are then recalculated so that totals follow the new
                        // quantities.
                        commandInfo.Update(item);
                        commandInfo.UpdateExecutionAmtHK();
                        WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(this._gridView, this.PluginID, this);
                        LogHelper.Logger.Debug("指令汇总主推处理：" + item.BatchNo + "-" + item.CommandQty + "-" + item.CancelQty + "-" + item.ExecutionQty + "-" + DateTime.Now.ToString());
                    }
                    else
                    {
                        // Records that fail Filter and have no row yet are ignored, so no row is
                        // created for them.
                        if(!Filter(item))
                        {
                            continue;
                        }
                        //新增的指令汇总数据
                        commandInfo = new StockCommandSumInfo(item);
                        //把证券的收市价算上目标价
                        double lastPrice = DC.QuotationDC.Instance.GetLastPrice(item.Code.CodeInfo.ExchangeNo, item.Code.CodeInfo.StockCode,(int)WaitTime.Second5);
                        // The offset is divided by 100.0 so the division stays in floating point.
                        // With an offset of 0 the quoted price is used unchanged.
                        commandInfo.LastPrice = (1 + _priceOffset / 100.0) * lastPrice;
                        commandInfo.IsSelected_ChangedHandler += new EventHandler<bool>(InfoIsSelectedChanged);
                        // New rows go to the front, matching the descending batch order GetInfo
                        // uses.
                        _realCommandInfos.Insert(0, commandInfo);
                        // A row is shown unless it needs hiding while hiding is enabled. It stays
                        // in _realCommandInfos either way, so a later quotation can still reveal
                        // it.
                        if (!commandInfo.NeedHide || !_marketHideCommand)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                InfoList.Insert(0, commandInfo);
                            }), "SumCommandChanged");
                        }
                        // A quotation subscription for the security is added only when no entry
                        // exists for the same exchange, code number and code. The whole batch is
                        // then reset with the grown list.
                        if (_subLists.FirstOrDefault(p => p.ExchangeNo == commandInfo.Exchange_no&&commandInfo.StockCodeNo == p.StockCodeNo && p.Code == commandInfo.StockCode) == null)
                        {
                            _subLists.Add(new SubQuotationCode()
                            {
                                Code = commandInfo.StockCode,
                                StockCodeNo = commandInfo.StockCodeNo,
                                ExchangeNo = commandInfo.Exchange_no
                            });
                            DC.QuotationDC.Instance.ResetSubBatchQuotation(_subLists, this);
                        }
                    }
                }
            });
        }
		/// <summary>
		/// Average-price pushes are matched by batch number only, so every row with that batch
		/// receives the first match's figures.
		/// </summary>
		private void AvgPriceChanged(DataChangedEventArgs<CommandAvgPriceData> obj)
		{
			WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
			{
				foreach (var item in obj.Datas)
				{
					var i = _realCommandInfos.FirstOrDefault(p => p.Batch_no == item.CommandBatchNo);
					if(i != null)
					{
						i.UpdateCommandAnaly(item.AskAvgPrice1, item.AskAvgPrice2, item.AskAvgPrice3,item.AskExecQty, item.AskExecQty1, item.AskExecQty2, item.AskExecQty3, item.AskExecQty4, item.AskExecQty5, item.AskExecQty6);
					}
				}
			});

		}
		/// <summary>
		/// Removes the four subscriptions made in Subscribe, using the stored tokens for the
		/// data-change ones.
		/// </summary>
		protected override void UnSubscribe()
		{
			base.UnSubscribe();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            this.Unsubscribe<OnParamChangedEventArgs>(DoUpdateParam);
            DataChangedHelper.Unsubscribe<SumCommandData>(_subsriToken);
			DataChangedHelper.Unsubscribe<CommandAvgPriceData>(_avgPriceSubsriToken);
		}
		/// <summary>
		/// Stops the average-price data centre started in the constructor before the base cleanup
		/// runs.
		/// </summary>
		public override void UnInit()
		{
			DC.CommandAvgPriceDC.Ins.StopRun();
			base.UnInit();
		}

		/// <summary>
		/// Status changes from the base class are followed by a full rebuild of the list.
		/// </summary>
		protected override void DoCheckStatusCommand()
		{
			base.DoCheckStatusCommand();
			GetInfo();
		}
		/// <summary>
		/// 获取指令汇总信息
		/// </summary>
		public override void GetInfo()
		{
			// The displayed list is cleared first, so the grid shows nothing while the rows are
			// rebuilt.
			base.GetInfo();
            Dispatcher.Invoke(new Action(() =>
			{
				this.InfoList.Clear();
			}), "GetInfo");
			_subLists.Clear();
			foreach (var item in _realCommandInfos)
			{
				// Handlers on the old rows are detached before the list is replaced, so discarded
				// rows cannot call back into this view.
				item.IsSelected_ChangedHandler -= new EventHandler<bool>(InfoIsSelectedChanged);
			}
			_realCommandInfos = new List<StockCommandSumInfo>();
            IList<SumCommandData> allCommnadData;
            allCommnadData = null;
			allCommnadData = DC.SumCommandDC.Secu.AllData();
            
			if (allCommnadData != null)
			{
				foreach (var item in allCommnadData)
				{
					if (!Filter(item))
						continue;
					StockCommandSumInfo info = new StockCommandSumInfo(item);
					// Average-price figures are applied before the row joins the list, so that the
					// first summary already has an execution price.
					CommandAvgPriceData avgPrice = DC.CommandAvgPriceDC.Ins.FastFindFirst(item.BatchNo + "-0");//先计算平均价，使得commandinfo汇总时能算出最新的成交均价
					if (avgPrice != null)
					{
						info.UpdateCommandAnaly(avgPrice.AskAvgPrice1, avgPrice.AskAvgPrice2, avgPrice.AskAvgPrice3, avgPrice.AskExecQty,avgPrice.AskExecQty1, avgPrice.AskExecQty2, avgPrice.AskExecQty3, avgPrice.AskExecQty4, avgPrice.AskExecQty5, avgPrice.AskExecQty6);
					}
					info.IsSelected_ChangedHandler += new EventHandler<bool>(InfoIsSelectedChanged);
					_realCommandInfos.Add(info);
					// Rows without a code are still listed, but they get no price and no quotation
					// subscription.
					if (item.Code != null)
					{
						//获取当前收盘价
						double lastPrice = DC.QuotationDC.Instance.GetLastPrice(item.Code.CodeInfo.ExchangeNo, item.Code.CodeInfo.StockCode,(int)WaitTime.Second5);
						info.LastPrice = (1 + _priceOffset / 100.0) * lastPrice;
						//添加订阅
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
				// Subscribes every collected security in one batch. SumCommandChanged later
				// extends this list through ResetSubBatchQuotation.
				DC.QuotationDC.Instance.SubBatchQuotation(_subLists, this);
			}
			Dispatcher.Invoke(new Action(() =>
			{
				if (_marketHideCommand)
				{
					// The displayed list is sorted by batch number in descending order. When
					// hiding is enabled, rows with NeedHide are left out.
					InfoList = new ObservableCollectionEx<StockCommandSumInfo>(from p in _realCommandInfos
															  where !p.NeedHide
															  orderby p.Batch_no descending
															  select p);
				}
				else
				{
					InfoList = new ObservableCollectionEx<StockCommandSumInfo>(from p in _realCommandInfos
															  orderby p.Batch_no descending
															  select p);
				}
                // Restores the previous selection by row id. The stored ids come from the selected
                // rows captured at the last selection change.
                if (sel_row_id_list != null && sel_row_id_list.Count() > 0)
                {
                    var views_shwo = from o in InfoList
                                     where sel_row_id_list.Contains(o.Row_Id)
                                     select o;
                    if (views_shwo != null && views_shwo.Count() > 0)
                    {
                        foreach (var item in views_shwo)
                        {
                            item.IsSelect = true;
                        }
                    }
                }
			}), "GetInfo");
			PushMsg();
		}
        /// <summary>
        /// Called after the grid filters its rows: selected rows that are no longer visible are
        /// deselected, so hidden rows cannot take part in a later execution.
        /// </summary>
        public void gridViewFiltered()
        {
            foreach (var item in InfoList)
            {
                if (item.IsSelected && _gridView != null&&_gridView.Items != null && !_gridView.Items.Contains(item))
                    item.MultiChangeIsSelected(false);
            }
            PushMsg();
        }

        /// <summary>
        /// Select-all accepts only rows with one security, direction and exchange. Within that
        /// group, a second algorithm row is refused.
        /// </summary>
        protected override void ReSetSelect()
        {
            if (IsAllSelected == true)
            {
                // The key joins code, direction, exchange and the algorithm flag. Rows for the
                // same security and direction with different algorithm flags therefore get
                // different keys and trigger the first alert.
                Dictionary<string, int> test = new Dictionary<string, int>();
                foreach (StockCommandSumInfo item in _gridView.Items)
                {
                    if (test.Count == 0)
                    {
                        test[item.StockCode + item.Command_dir + item.Exchange_no+ item.IsAlgorithmCommand.ToString()] = 1;
                    }
                    else if (!test.ContainsKey(item.StockCode + item.Command_dir + item.Exchange_no+ item.IsAlgorithmCommand.ToString()))
                    {
                        Alert("仅支持同证券同方向的多条指令同时执行！");
                        IsAllSelected = false;
                        return;
                    }
                    else
                    {
                        // This branch is reached only when the key is already present, so the
                        // inner check always holds, and any algorithm row after the first is
                        // refused.
                        if(item.IsAlgorithmCommand)//一个算法一个策略，不能选择其他
                        {
                            if(test.ContainsKey(item.StockCode + item.Command_dir + item.Exchange_no+ item.IsAlgorithmCommand.ToString()))
                            {
                                Alert("算法指令不可与其他指令同时执行！");
                                IsAllSelected = false;
                                return;
                            }
                        }
                    }
                }
                // Rows are marked only after the whole check has passed, so a refused select-all
                // changes no row.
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
		
		/// <summary>
		/// Runs whenever a row's selection flag changes. It rejects a new selection that breaks the
		/// grouping rule, then updates the stored selection and the tri-state select-all flag.
		/// </summary>
		protected void InfoIsSelectedChanged(object sender, bool noUse)
		{
            var select = sender as StockCommandSumInfo;
            if(select != null && select.IsSelected)
            {
                // The grouping check applies only to a new selection that joins at least one row
                // that is already selected.
                if (InfoList.Where(o=>o.IsSelected).ToList().Count >1)
                {
                    int countEx = 0, countN = 0;
                    foreach (StockCommandSumInfo item in InfoList.Where(x =>
                x.IsSelected &&
                x.StockCode == select.StockCode &&
                x.Command_dir == select.Command_dir &&
                x.Exchange_no == select.Exchange_no))
                    {
                        // A row with a non-blank target_strategy_param counts as an algorithm row.
                        // Any such row among the matching selected rows, including the new one,
                        // blocks the selection.
                        if (string.IsNullOrEmpty(item.target_strategy_param?.Trim()))
                        {
                            countEx++;
                        }
                        else
                        {
                            countN++;
                        }
                    }
                    if (countN > 0)
                    {
                        select.MultiChangeIsSelected(false);
                        Alert("算法指令不可与其他指令同时执行！");
                        return;
                    }
                    else if(InfoList.Where(o=>o.IsSelected && o.StockCode == select.StockCode &&
                        o.Command_dir == select.Command_dir &&
                        o.Exchange_no == select.Exchange_no).ToList().Count ==1)
                    {
                        // A count of one means the only match is the new row itself, so the rows
                        // selected earlier belong to another security or direction.
                        select.MultiChangeIsSelected(false);
                        Alert("仅支持同证券同方向的多条指令同时执行！");
                        return;
                    }
                }
            }
			if (SelectedInfoListEx != null&&SelectedInfoListEx.Count >0 )
			{
                // Remembers the ids so that GetInfo can reselect the same rows after a rebuild.
                sel_row_id_list = SelectedInfoListEx.Select(o => o.Row_Id);
				foreach (StockCommandSumInfo item in SelectedInfoListEx)
				{
					FlagCommInfoHadRead(item);
				}
			}
            else
                sel_row_id_list = null;
            // An empty InfoList also gives 0 == 0 here, so IsAllSelected becomes true. Mixed
            // selection sets it to null, the indeterminate state.
            if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = null;
            }
			PushMsg();
		}

		public override void Refresh()
		{
            //基类刷新
			base.Refresh();
            // Command data is refreshed on the calling thread. The average-price refresh runs on a
            // pool task instead.
            DC.SumCommandDC.Secu.Refresh();
			DC.CommandDC.Secu.Refresh();
            System.Threading.Tasks.Task.Run(() =>
            {
                DC.CommandAvgPriceDC.Ins.Refresh();
            });
		}

		/// <summary>
		/// Publishes the batch numbers of the selected visible rows, each cast to int. When nothing
		/// is selected, the event is still sent with an empty list.
		/// </summary>
		private void PushMsg()
		{
			ExeCommandSumSelectionChangedEventArgs change = new ExeCommandSumSelectionChangedEventArgs();
			change.ClientType = this._clientType;
			if (this.SelectedInfoListEx.Count > 0)
			{
				change.CommandBatchNos.AddRange(from p in this.SelectedInfoListEx
												select (int)p.Batch_no);
			}
			EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>()
				.Publish(change);
		}
		/// <summary>
		/// 过滤指令汇总
		/// </summary>
		/// <param name="orderInfo"></param>
		/// <returns></returns>
		protected bool Filter(SumCommandData orderInfo)
		{
			// Filters are checked in order and the first failing one rejects the record. Operation
			// way and the external flag come first.
			if (!OperWayList.Contains(orderInfo.CommOperWay))
				return false;
			if (orderInfo.ExterCommFlag != 1)
				return false;//去除内部委托
			// With cancel checking off, a status "5" record is dropped when its command quantity
			// equals the executed plus cancelled quantity. For example, 1000 = 400 + 600 is
			// dropped.
			if (!IsTradCancelCheck)
			{
				//拆分母指令没有子委托,已经全撤没有成交
				if (orderInfo.CommandStatus == "6" || (orderInfo.CommandStatus == "5" && (orderInfo.CommandQty == (orderInfo.ExecutionQty + orderInfo.CancelQty))))
					return false;
			}
			if (!IsTradExeCheck)
			{
				//已报未全成状态的指令，已成金额等于0等同已报未成，要去除
				if (orderInfo.CommandStatus == "3" && orderInfo.ExecutionStatus == "1")
				{
					return false;
				}
			}
			if (!IsTradDoneCheck)
			{
				//去除已成
				if (orderInfo.ExecutionStatus == "3")
				{
					return false;
				}
			}
			// Rejects records with approval status "1", and records whose command details all have
			// status "3". All() returns true for an empty sequence, so a batch with no details in
			// CommandDC is rejected as well.
			if (orderInfo.ApprStatus == "1"
				|| DataCenter.DC.CommandDC.Secu.AllData().Where(o=>o.BatchNo == orderInfo.BatchNo).All(o=>o.ApprStatus == "3"))
			{
				return false;
			}
			// Rejects zero or negative quantities, which also guards the quantity arithmetic in
			// ExecuteOneCommand.
			if (orderInfo.CommandQty <= 0)
			{
				return false;
			}
			// Commands executed by someone else are kept only when the global setting for showing
			// other commands is on.
			if (orderInfo.CommExecutor != WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && !ConfigCenter.Instance.IsShowOtherCommand)//当前交易员不是指令执行人
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Marks a command as read only when the current operator is its executor. The request goes
		/// through the matching CommandDC record.
		/// </summary>
		private void FlagCommInfoHadRead(StockCommandSumInfo obj)
		{
			if (obj != null && obj.ReadFlag != "已读")
			{
				if (obj.Command_executor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)//当前交易员不是指令执行人
				{
					return;
				}
				CommandData comm = DataCenter.DC.CommandDC.Secu.Find(o => o.BatchNo == obj.Batch_no && o.CommExecutor == obj.Command_executor);
				if (comm != null)
				{
					new StockCommandInfo(comm).DoRead();
				}
			}
		}
		/// <summary>
		/// Created on first access and reused afterwards, so bindings always get the same command
		/// instance.
		/// </summary>
		ICommand _doExecuteOneCommand;//一键执行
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
		/// Builds one order for each command detail of the summary. All of these orders share a
		/// single order batch number, and they are sent in shuffled order.
		/// </summary>
		public void ExecuteOneCommand(StockCommandSumInfo obj)
		{
			// Details are matched by batch number and executor together, the same pair
			// FlagCommInfoHadRead uses.
			var commands = DataCenter.DC.CommandDC.Secu.FindAll(o => o.BatchNo == obj.Batch_no && o.CommExecutor == obj.Command_executor);
			if (commands == null || commands.Count <= 0)
			{
				Alert("未找到指令明细");
				return;
			}
			// A returned value of 0 is treated as failure, so the method stops before any order is
			// built.
			Int32 batchNo = DataCenter.DC.CommomDC.Ins.GetBizBatchNo(DataCenter.DC.BizNoType.Order);
			if (batchNo == 0)
			{
				Alert("获取订单批号失败");
				return;
			}
			List<OrderInfo> listOrders = new List<OrderInfo>();
			List<OrderInfo> orderInfos = new List<OrderInfo>();
			foreach (var item in commands)
			{
				OrderInfo order = new OrderInfo();
				order.Product_No = item.ProductNo;
				order.Exch_group_No = item.ExchGroupNo;
				order.Asset_account_No = item.AssetAccoNo;
				order.ComboCode = item.ComboCode;
				order.Exchange_no = item.Code.CodeInfo.ExchangeNo;
				order.StockCode = item.Code.CodeInfo.StockCode;
				order.Direction = item.CommDir;
				// The remaining quantity is the command quantity minus the ordered, cancelled and
				// strategy-captured quantities, plus the strategy-ordered quantity. For example,
				// 1000 - 300 - 100 - 0 + 0 = 600. The result is cast to long, so any fraction is
				// dropped.
				order.VolumeTotalOriginal = (long)(item.CommandQty - item.OrderQty - item.CancelQty - item.StrategyCaptQty+item.StrategyOrderQty);//委托数量不能传入小数部分，否则proc_allot_share会报转化参数错误，合理标准应该是只能传入整数
				order.LimitPrice = item.LimitPrice;
				order.Execution_amt = item.LimitPrice * order.VolumeTotalOriginal;
				order.Product_Name = item.ProductName;
				order.Exch_Group_Name = item.ExchGroupName;
				order.StockName = item.Code.CodeInfo.StockName;
				order.Batch_no = batchNo;
				order.Command_id = item.CommandId;
				order.Command_Batch_no = item.BatchNo;
				order.comm_operator = item.CommOpor;
				// Exchanges 3 and 4 get price type 9, all others 1.
				order.PriceType = item.Code.CodeInfo.ExchangeNo == 3 || item.Code.CodeInfo.ExchangeNo == 4 ? 9 : 1;
                order.Str_Temp = ToolUtils.GenerateIntID().ToString();
				order.Order_oper_way = _executeOneOperWay;
				order.OrderMsg = "订单下达中。。。";
				// Details with nothing left to order produce no order.
				if (order.VolumeTotalOriginal > 0)//执行数量差大于0的才下达，避免已经全成的也被执行
					orderInfos.Add(order);
			}
			///打乱顺序
			var random = new Random((int)DateTime.Now.Ticks);
			// Inserting each order at a random index from 0 to the current count gives a random
			// order. For example, three orders can end in any of six sequences.
			listOrders.Clear();
			foreach (var item in orderInfos)
			{
				listOrders.Insert(random.Next(listOrders.Count + 1), item);
			}
			SendOrderInfo(listOrders);
		}
		/// <summary>
		/// Orders are sent one by one, and each one reports back through AfterSend.
		/// </summary>
		private void SendOrderInfo(List<OrderInfo> sendOrderInfos)
		{
			foreach (var item in sendOrderInfos)
			{
				item.DoOrder(AfterSend);
			}
		}
		/// <summary>
		/// Only failures are logged, using the message stored on the order.
		/// </summary>
		private void AfterSend(bool issucess, object obj)
		{
			var order = obj as OrderInfo;
			if (!issucess && order != null)
			{
				MessageLogCenter.Instance.AddErrorMessage(order.OrderMsg, 0, 0, null);
			}
		}

		/// <summary>
		/// A double click publishes only the clicked row's batch number, whatever else is selected.
		/// </summary>
		protected override void DoubleClickSelected(object obj)
		{
			if (obj == null)
			{
				return;
			}
			ExeCommandSumSelectionChangedEventArgs en = new ExeCommandSumSelectionChangedEventArgs();
			en.ClientType = this._clientType;
			en.CommandBatchNos.Add((int)(obj as StockCommandSumInfo).Batch_no);
			this.EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Publish(en);
		}

		/// <summary>
		/// A click clears selected rows that do not Compare with the clicked row, and then selects
		/// the clicked row.
		/// </summary>
		protected override void ClickSelected(object obj)
		{
			if (obj == null)
			{
				return;
			}
			StockCommandSumInfo info = obj as StockCommandSumInfo;
			if (info == null)
			{
				return;
			}
			foreach (StockCommandSumInfo item in this.InfoList)
			{
				if (item.IsSelected)
				{
					//选择的证券代码、买卖方向、市场不同就清除所有选择
					if (!item.Compare(info))
					{
						item.MultiChangeIsSelected(false);
					}
				}
			}
			// An already selected row does not change its flag, so the selection handler is called
			// directly to republish the selection.
			if (!info.IsSelected)
			{
				info.IsSelected = true;
			}
			else
			{
				InfoIsSelectedChanged(obj, true);
			}
		}
		/// <summary>
		/// 行情接收
		/// </summary>
		/// <param name="obj"></param>
		public void OnQuotationRecevied(QuotationData obj)
		{
			// Quotations matter only while hiding is enabled, because they serve only to update
			// prices and the hidden state.
			if (!_marketHideCommand)
				return;
			if (obj == null|| obj.stockData == null)
				return;
			UpdateViewInfosByMarketPrice(obj.stockData,obj.stockCodeNo,obj.ExchangeNo);
		}
		/// <summary>
		/// Limited to one pass every _viewUpdateMinutes. With 5 minutes and the last pass at 10:00,
		/// a quotation at 10:03 is skipped. The time of day is compared, so a pass late in the day
		/// followed by one early the next day gives a negative span and is also skipped.
		/// </summary>
		private void UpdateViewInfosByMarketPrice(LDsdkDefineEx.StockLevelRealTimeData obj,int StockCodeNo, int ExchangeNo)
		{
			
			TimeSpan ts = DateTime.Now.TimeOfDay - _updateViewTime.TimeOfDay;
			if (ts.TotalMinutes < _viewUpdateMinutes)
				return;
			_updateViewTime = DateTime.Now;
			foreach (var item in _realCommandInfos)
			{
				//港的实时行情，通知的stockcode是股票代码，如果是美股则会找不到，需要做出处理
				int stockCodeNo = item.StockCodeNo;
				// Global-exchange rows are matched through their code number on the HK exchange,
				// found by stock code. If no such code is found, the row's own code number is
				// used.
				if (item.Exchange_no == (int)stock_type.stock_type_Global)
				{
					var stock = DataToNoMap.Instance.GetStockCodeByStr((int)stock_type.stock_type_HKEx, item.StockCode);
					if (stock != null)
					{
						stockCodeNo = stock.StockCodeNo;
					}
				}
				if (stockCodeNo == StockCodeNo)
				{
					// NeedHide is read before the price update and again after it, so that a
					// change in its value moves the row into or out of the displayed list. The new
					// price is NewPrice / PriceUnit with the offset applied. For example, 10500 /
					// 1000 at offset 0 gives 10.5.
					bool hadHide = item.NeedHide;
					//更新价格
					item.LastPrice = (1 + _priceOffset / 100.0) * obj.NewPrice / obj.PriceUnit;
					#region 添加或去掉市值配置
					// A row is shown again only if no displayed row has the same batch number. It
					// is appended at the end, not placed in batch order.
					if (hadHide && !item.NeedHide)
					{
						if (InfoList.FirstOrDefault(p => p.Batch_no == item.Batch_no) == null)
						{
							Dispatcher.Invoke(new Action(() =>
							{
								InfoList.Add(item);
							}), "UpdateViewInfosByMarketPrice");
						}
					}
					else if (!hadHide && item.NeedHide && InfoList.Contains(item))
					{
						// A hidden row is also deselected, so it cannot stay in the published
						// selection.
						Dispatcher.Invoke(new Action(() =>
						{
							InfoList.Remove(item);
							if (item.IsSelected)
							{
								item.IsSelected = false;
							}
						}), "UpdateViewInfosByMarketPrice");
					}
					#endregion
				}
			}
		}

		ICommand _openRemarkChangeCmd;
		/// <summary>
		/// Created on first access and reused afterwards, like DoExecuteOneCommand.
		/// </summary>
		public ICommand OpenRemarkChangeCmd
		{
			get
			{
				{
					if (_openRemarkChangeCmd == null)
					{
						_openRemarkChangeCmd = new DelegateCommand<StockCommandSumInfo>(DoOpenRemarkChangeCmd);
					}
					return _openRemarkChangeCmd;
				}
			}
		}

		/// <summary>
		/// Appends a remark to the summary row and to each of its command details. If any of the
		/// modify requests fails, the row's remark is set back to its original text.
		/// </summary>
		private void DoOpenRemarkChangeCmd(StockCommandSumInfo obj)
		{
			if (obj == null)
				return;
			DlgRemarkInfoAppendViewModel dvm = new DlgRemarkInfoAppendViewModel(obj.Remark_Info);
			var bRet = base.ShowDialog<DlgRemarkInfoAppendView>(dvm);
			if (bRet != true)
				return;
			string originRemarkInfo = obj.Remark_Info;
			// The appended text is the current user name, the date as yyyyMMdd, the typed text, a
			// semicolon and a newline. Blank input adds nothing, but the modify requests are still
			// sent.
			string remarkStr = string.IsNullOrWhiteSpace(dvm.RemarkInfoAppend) ? "" : ConfigDataCenter.CurrentUserName + System.DateTime.Now.ToString("yyyyMMdd") + dvm.RemarkInfoAppend + ";" + System.Environment.NewLine;
			if (string.IsNullOrWhiteSpace(obj.Remark_Info))
				obj.Remark_Info = "";
			obj.Remark_Info += string.IsNullOrWhiteSpace(remarkStr) ? "" : remarkStr;
			List<StockCommandInfo> comms = new List<StockCommandInfo>();
			IList<CommandData> commandInfos = DC.CommandDC.Secu.FindAll(o => obj.Command_executor == o.CommExecutor
				&& obj.Batch_no == o.BatchNo);
			// The counters collect one callback per detail plus one for the summary row.
			int allcount = 0;
			int success = 0;
			// Does nothing until every callback has arrived. It then compares the successes with
			// the total, and any shortfall puts the original remark back.
			Action doSuccess = () =>
			{
				if (allcount != commandInfos.Count + 1)
					return;
				if (allcount != success)
				{
					obj.Remark_Info = originRemarkInfo;
					LogHelper.Logger.Debug("指令备注修改:[" + commandInfos.Count + "][" + obj.Batch_no + "]" + obj.Remark_Info);
				}
			};
			for (int i = 0; i < commandInfos.Count; i++)
			{
                new StockCommandInfo(commandInfos[i])
				{
					Remark_Info = obj.Remark_Info,
					CommandMsg = "指令修改发送中"
				}.DoModifyRemark((s, o) =>
				{
					if (s)
						success++;
					allcount++;
					doSuccess();
				});
			}
			// The summary row's own modify request is the extra callback counted in
			// commandInfos.Count + 1.
			obj.DoModify((s, o) =>
			{
				if (s)
					success++;
				allcount++;
				doSuccess();
			});
		}
        #endregion
    }
}
