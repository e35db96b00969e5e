/*
 * Backs the command summary grids by turning summary command records into StockCommandSumInfo rows
 * filtered for the current operator. It keeps those rows current from command and average-price
 * change notifications and publishes the selected batches to other views. The constructor starts
 * the average-price data centre and UnInit stops it, while Subscribe and UnSubscribe pair the two
 * change subscriptions through stored tokens. Row updates are queued on WorkDispatcher under this
 * plugin's ID, and rows are matched to incoming data by Batch_no. It also offers commands that
 * copy a summary into order arguments and that append a remark to a summary and all its commands.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.Dialogs;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
  public class LDStockCommandSumInfoViewModel : BaseCommandViewModel<StockCommandSumInfo, SumCommandData>
  {
    private ICommand _CopyCommandSendCMD;
    private ICommand _openRemarkChangeCmd;
    /// <summary>
    /// Set when a selected row is removed, so that the next OnDataChanged republishes the selection
    /// once.
    /// </summary>
    private bool _needPublish;
    /// <summary>
    /// These tokens hold the two data-change subscriptions made in Subscribe, and UnSubscribe
    /// releases them.
    /// </summary>
    private SubscriptionToken _avgPriceSubsriToken;
    private SubscriptionToken _commandSubsriToken;
    public LDStockCommandSumInfoViewModel(BaseGridViewModelInitParam param)
      : base(param)
    {
      DC.CommandAvgPriceDC.Ins.Run();
    }

    /// <summary>
    /// The command is created lazily on first read and then cached, so bindings get the same
    /// instance each time.
    /// </summary>
    public ICommand CopyCommandSendCMD
    {
      get
      {
        ICommand copyCommandSendCmd = this._CopyCommandSendCMD;
        if (copyCommandSendCmd == null)
        {
          DelegateCommand<StockCommandSumInfo> delegateCommand = new DelegateCommand<StockCommandSumInfo>(new Action<StockCommandSumInfo>(this.DoCopyCommandSendCMD));
          this._CopyCommandSendCMD = (ICommand) delegateCommand;
          copyCommandSendCmd = (ICommand) delegateCommand;
        }
        return copyCommandSendCmd;
      }
    }

    /// <summary>
    /// Selects the row with the same batch number, then parses acco_concat_info into copy arguments
    /// and publishes them. MenuNo defaults to 10002000 and is switched only for the two client type
    /// cases below.
    /// </summary>
    private void DoCopyCommandSendCMD(StockCommandSumInfo baseCmdInfo)
    {
      if (baseCmdInfo == null)
        return;
      this.SelectedInfo = this.InfoList.FirstOrDefault<StockCommandSumInfo>((Func<StockCommandSumInfo, bool>) (o => o.Batch_no == baseCmdInfo.Batch_no));
      CopyStockSumCommToDoOrderArgs byArgs = new CopyStockSumCommToDoOrderArgs();
      byArgs.MenuNo = 10002000;
      if (this._clientType == ClientType.Irregular_Curre && (int) this.ConfigType == 1125 && (int) this.FatherConfigType == 1033)
	      byArgs.MenuNo = 10011000;
      else if (this._clientType == ClientType.Merged_Terminal)
	      byArgs.MenuNo = 10112001;
      // An empty acco_concat_info means the summary carries no copy data, so the user is alerted
      // and nothing is published.
      if (string.IsNullOrEmpty(baseCmdInfo.acco_concat_info))
      {
	      this.Alert((object) "该指令汇总不支持指令复制！请检查参数定制中是否开启该功能。");
	      return;
	    }
      // Quotes and braces are stripped and the text is split on commas. For example,
      // {"方向":"买入","账户组":"5"} becomes "方向:买入" and "账户组:5", and each piece is then split on ':'
      // into key and value.
      string[] items = baseCmdInfo.acco_concat_info.Replace("\"", "").Replace("{", "").Replace("}", "").Split(',');
      byArgs.StockCodeNo = baseCmdInfo.StockCodeNo;
      byArgs.Command_executor = baseCmdInfo.Command_executor;
      byArgs.CommBatchNo = baseCmdInfo.Batch_no;
      byArgs.ExchNo = baseCmdInfo.Exchange_no;
      foreach (string str in items)
      {
        string[] keyValue = str.Split(':');
        string key = keyValue[0];
        // Keys not listed below are ignored.
        switch (key)
        {
          case "方向":
            // "买入" gives 1, "卖出" gives 2, and any other value gives 3.
            byArgs.CommDir = !(keyValue[1] == "买入") ? (!(keyValue[1] == "卖出") ? 3 : 2) : 1;
            break;
          case "账户组":
            int groupId = 0;
            // A value that doesn't parse yields 0 instead of throwing, and the two double fields
            // below behave the same way.
            int.TryParse(keyValue[1], out groupId);
            byArgs.GroupId = groupId;
            break;
          case "数量策略":
            byArgs.QtyType = keyValue[1];
            break;
          case "数量参数":
            double volume = 0.0;
            double.TryParse(keyValue[1], out volume);
            byArgs.Voluem = volume;
            break;
          case "指令限价":
            double limitPrice = 0.0;
            double.TryParse(keyValue[1], out limitPrice);
            byArgs.LimitPrice = limitPrice;
            break;
          case "分配策略":
            byArgs.AllotType = keyValue[1];
            break;
        }
      }
      this.EventAggregator.GetEvent<PubSubEvent<CopyStockSumCommToDoOrderArgs>>().Publish(byArgs);
    }

    public ICommand OpenRemarkChangeCmd
    {
      get
      {
        ICommand remarkChangeCmd = this._openRemarkChangeCmd;
        if (remarkChangeCmd == null)
        {
          DelegateCommand<StockCommandSumInfo> delegateCommand = new DelegateCommand<StockCommandSumInfo>(new Action<StockCommandSumInfo>(this.DoOpenRemarkChangeCmd));
          this._openRemarkChangeCmd = (ICommand) delegateCommand;
          remarkChangeCmd = (ICommand) delegateCommand;
        }
        return remarkChangeCmd;
      }
    }

    /// <summary>
    /// Appends a user-entered remark to a summary and sends it to every command with the same
    /// executor and batch, then to the summary itself. If any of those modifications reports
    /// failure, the summary's local Remark_Info is rolled back.
    /// </summary>
    private void DoOpenRemarkChangeCmd(StockCommandSumInfo obj)
    {
      if (obj == null)
        return;
      DlgRemarkInfoAppendViewModel remarkInfoAppendViewModel = new DlgRemarkInfoAppendViewModel(obj.Remark_Info, false);
      bool? dialogResult = this.ShowDialog<DlgRemarkInfoAppendView>((object) remarkInfoAppendViewModel, (string) null);
      if (dialogResult.GetValueOrDefault() != true)
        return;
	  if (dialogResult.HasValue)
      {
        string originRemarkInfo = obj.Remark_Info;
        // The appended entry is the user name, the date as yyyyMMdd, the text, ';' and a newline.
        // Blank input yields an empty string, so nothing is appended, but the modifications are
        // still sent.
        string str = string.IsNullOrWhiteSpace(remarkInfoAppendViewModel.RemarkInfoAppend) ? "" : ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + remarkInfoAppendViewModel.RemarkInfoAppend + ";" + Environment.NewLine;
        if (string.IsNullOrWhiteSpace(obj.Remark_Info))
          obj.Remark_Info = "";
        obj.Remark_Info += string.IsNullOrWhiteSpace(str) ? "" : str;
        IEnumerable<CommandData> commandInfos = DC.CommandDC.Secu.FindAll((Predicate<CommandData>) (o => obj.Command_executor == o.CommExecutor && obj.Batch_no == o.BatchNo));
        int all_count = 0;
        int success = 0;
        // This runs after every callback but acts only once all of them are in; the expected total
        // is the command count plus one for the summary's own DoModify. With 2 commands it waits
        // for 3 callbacks, and if only 2 of those succeeded, Remark_Info is restored to
        // originRemarkInfo.
        Action doSuccess = (Action) (() =>
        {
          if (all_count != commandInfos.Count<CommandData>() + 1)
            return;
          if (all_count != success)
          {
            obj.Remark_Info = originRemarkInfo;
		    LogHelper.Logger.Debug("指令备注修改:[" + (object) commandInfos.Count<CommandData>() + "][" + (object) obj.Batch_no + "]" + obj.Remark_Info);
          }
        });
        foreach (CommandData commandData in commandInfos)
        {
          StockCommandInfo stockCommandInfo = new StockCommandInfo(commandData);
          // Each command copy gets the summary's already-extended remark, so every record is sent
          // the same text.
          stockCommandInfo.Remark_Info = obj.Remark_Info;
          stockCommandInfo.CommandMsg = "指令修改发送中";
          Action<bool, object> messageCallback = (Action<bool, object>) ((s, o) =>
          {
            if (s)
              ++success;
            ++all_count;
            doSuccess();
          });
          stockCommandInfo.DoModifyRemark(messageCallback);
        }
        Action<bool, object> sumMessageCallback = (Action<bool, object>) ((s, o) =>
        {
          if (s)
            ++success;
		  ++all_count;
          doSuccess();
        });
        // The summary's own modification is sent last, and its callback counts toward the same
        // total as the command callbacks.
        obj.DoModify(sumMessageCallback);
      }
    }

    /// <summary>
    /// The update runs on the work dispatcher. Each average-price record is matched to a row by
    /// CommandBatchNo, and records with no matching row are skipped.
    /// </summary>
    private void AvgPriceChanged(
      DataChangedEventArgs<CommandAvgPriceData> obj)
    {
      WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, (Action) (() =>
      {
        using (List<CommandAvgPriceData>.Enumerator enumerator = obj.Datas.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            CommandAvgPriceData commandAvgPriceData = enumerator.Current;
            StockCommandSumInfo commandSumInfo = this.InfoList.FirstOrDefault<StockCommandSumInfo>((Func<StockCommandSumInfo, bool>) (p => p.Batch_no == commandAvgPriceData.CommandBatchNo));
            if (commandSumInfo != null)
            {
              commandSumInfo.UpdateCommandAnaly(commandAvgPriceData.AskAvgPrice1, commandAvgPriceData.AskAvgPrice2, commandAvgPriceData.AskAvgPrice3, commandAvgPriceData.AskExecQty, commandAvgPriceData.AskExecQty1, commandAvgPriceData.AskExecQty2, commandAvgPriceData.AskExecQty3, commandAvgPriceData.AskExecQty4, commandAvgPriceData.AskExecQty5, commandAvgPriceData.AskExecQty6);
            }
          }
        }
      }));
    }

    /// <summary>
    /// Publishes the batch number and executor of every selected row together with the client type.
    /// With no selection, CommandInfos is sent as null.
    /// </summary>
    private void PubSelectedInfo()
    {
      CommandSumSelectionChangedEventArgs byArgs = new CommandSumSelectionChangedEventArgs();
      byArgs.ClientType = this._clientType;
      if (this.SelectedInfoList == null || this.SelectedInfoList.Count == 0)
      {
        byArgs.CommandInfos = (List<CommInfo>) null;
      }
      else
      {
        foreach (StockCommandSumInfo selectedInfo in this.SelectedInfoList)
          byArgs.CommandInfos.Add(new CommInfo() { Comm_Batch_No = selectedInfo.Batch_no, Command_executor = selectedInfo.Command_executor });
      }
      this.EventAggregator.GetEvent<PubSubEvent<CommandSumSelectionChangedEventArgs>>().Publish(byArgs);
    }

    /// <summary>
    /// Only batch numbers matter here: entries with BatchNo 0 or below are dropped and duplicates
    /// are merged, so values 5, 5, 0, 7 give {5, 7}. Each matching row then recomputes its
    /// execution amount and strategy text on the work dispatcher, and nothing is queued if no
    /// positive batch number remains.
    /// </summary>
    private void UpdateCommandData(DataChangedEventArgs<CommandData> obj)
    {
      List<CommandData> datas = obj.Datas;
      if (datas == null || datas.Count <= 0)
        return;
      IEnumerable<CommandData> source = datas.Where<CommandData>((Func<CommandData, bool>) (o => o.BatchNo > 0));
      IEnumerable<int> batchNos = source != null ? source.Select<CommandData, int>((Func<CommandData, int>) (o => o.BatchNo)) : (IEnumerable<int>) null;
      batchNos = batchNos != null ? batchNos.Distinct<int>() : (IEnumerable<int>) null;
      if (batchNos == null || batchNos.Count<int>() <= 0)
        return;
      WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, (Action) (() =>
      {
	      using (IEnumerator<int> enumerator = batchNos.GetEnumerator())
	      {
		      while (enumerator.MoveNext())
		      {
				  int current = enumerator.Current;
				  StockCommandSumInfo commandSumInfo = this.InfoList.FirstOrDefault<StockCommandSumInfo>((Func<StockCommandSumInfo, bool>) (o => o.Batch_no == current));
		          if (commandSumInfo != null)
		          {
		            commandSumInfo.UpdateExecutionAmtHK();
		            commandSumInfo.UpdateStrategyStr();
		          }
		      }
	      }
      }));
    }

    public override void Init()
    {
      base.Init();
    }

    /// <summary>
    /// Stops the average-price data centre started in the constructor, before the base cleanup
    /// runs.
    /// </summary>
    public override void UnInit()
    {
      DC.CommandAvgPriceDC.Ins.StopRun();
      base.UnInit();
    }

    /// <summary>
    /// Both data subscriptions use the current-operator filter. Their tokens are kept so that
    /// UnSubscribe can release exactly these subscriptions.
    /// </summary>
    protected override void Subscribe()
    {
      base.Subscribe();
      this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(new Action<StopWorkEventArg>(this.SaveConfig));
      this._commandSubsriToken = DataChangedHelper.Subscribe<CommandData>(FilterData.CurrentOperator, new Action<DataChangedEventArgs<CommandData>>(this.UpdateCommandData));
      this._avgPriceSubsriToken = DataChangedHelper.Subscribe<CommandAvgPriceData>(FilterData.CurrentOperator, new Action<DataChangedEventArgs<CommandAvgPriceData>>(this.AvgPriceChanged));
    }

    protected override void UnSubscribe()
    {
      base.UnSubscribe();
      this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(new Action<StopWorkEventArg>(this.SaveConfig));
      DataChangedHelper.Unsubscribe<CommandAvgPriceData>(this._avgPriceSubsriToken);
      DataChangedHelper.Unsubscribe<CommandData>(this._commandSubsriToken);
    }

    /// <summary>
    /// Only the removal of a selected row matters here, and the publish is deferred to
    /// OnDataChanged through _needPublish.
    /// </summary>
    protected override void OnRemovedInfoEx(StockCommandSumInfo info)
    {
      if (!((IEnumerable<StockCommandSumInfo>) this.SelectedInfoList).Contains<StockCommandSumInfo>(info))
        return;
      this._needPublish = true;
    }

    /// <summary>
    /// The selection is republished at most once per flagged removal, with the flag cleared first.
    /// The grid aggregate update is then queued on the UI dispatcher.
    /// </summary>
    protected override void OnDataChanged(List<SumCommandData> dataList)
    {
      if (this._needPublish)
      {
        this._needPublish = false;
        this.PubSelectedInfo();
      }
      this.Dispatcher.BeginInvoke((Action) (() => ViewModelBase.UpdateAggregates(this._gridView, this.PluginID, (ViewModelBase) this)));
    }

    /// <summary>
    /// Double-clicking a row cancels the selected summaries after the base handling has run.
    /// </summary>
    protected override void DoubleClickSelected(object obj)
    {
      base.DoubleClickSelected(obj);
      this.Cancel((IEnumerable<StockCommandSumInfo>) this.SelectedInfoList, true);
    }

    public override void DoCancel()
    {
      base.DoCancel();
      this.Cancel((IEnumerable<StockCommandSumInfo>) this.SelectedInfoList, true);
    }

    public override void DoModify()
    {
      base.DoModify();
      this.Modify((IEnumerable<StockCommandSumInfo>) this.SelectedInfoList, true);
    }

    /// <summary>
    /// Unlike the other actions, this one doesn't call the base implementation first.
    /// </summary>
    public override void DoSupplement()
    {
      this.AdditionalOrder((IEnumerable<StockCommandSumInfo>) this.SelectedInfoList);
    }

    public override void DoStop()
    {
      base.DoStop();
      this.Stop((IEnumerable<StockCommandSumInfo>) this.SelectedInfoList);
    }

    public override void DoStopAndCancel()
    {
      base.DoStopAndCancel();
      this.StopAndCancel((IEnumerable<StockCommandSumInfo>) this.SelectedInfoList);
    }

    public override void DoStart()
    {
      base.DoStart();
      this.Start((IEnumerable<StockCommandSumInfo>) this.SelectedInfoList);
    }

    protected override void SelectionChanged(object obj)
    {
      base.SelectionChanged(obj);
      this.PubSelectedInfo();
    }

    /// <summary>
    /// Reloads the base data, then asks the summary and average-price data centres to refresh.
    /// </summary>
    public override void Refresh()
    {
      base.Refresh();
      DC.SumCommandDC.Secu.Refresh();
      DC.CommandAvgPriceDC.Ins.Refresh();
    }

    protected override void DoCheckStatusCommand()
    {
      base.DoCheckStatusCommand();
      this.GetInfo();
      this.PubSelectedInfo();
    }

    /// <summary>
    /// Rebuilds the whole row list on the work dispatcher, turning every summary that passes Filter
    /// into a row. Each row is seeded with average-price figures looked up under
    /// "&lt;BatchNo&gt;-0" when one exists, so batch 123 gives "123-0". The new list replaces
    /// InfoList, sorted by Batch_no with the highest first.
    /// </summary>
    public override void GetInfo()
    {
      WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, (Action) (() =>
      {
      base.GetInfo();
      List<StockCommandSumInfo> source = new List<StockCommandSumInfo>();
      IList<SumCommandData> all = DC.SumCommandDC.Secu.AllData();
      if (all != null)
      {
        foreach (SumCommandData data in (IEnumerable<SumCommandData>) all)
        {
          if (this.Filter(data))
          {
            StockCommandSumInfo commandSumInfo = new StockCommandSumInfo(data);
            CommandAvgPriceData commandAvgPriceData = DC.CommandAvgPriceDC.Ins.FastFindFirst(string.Format("{0}-0", (object) data.BatchNo));
            if (commandAvgPriceData != null)
              commandSumInfo.UpdateCommandAnaly(commandAvgPriceData.AskAvgPrice1, commandAvgPriceData.AskAvgPrice2, commandAvgPriceData.AskAvgPrice3, commandAvgPriceData.AskExecQty, commandAvgPriceData.AskExecQty1, commandAvgPriceData.AskExecQty2, commandAvgPriceData.AskExecQty3, commandAvgPriceData.AskExecQty4, commandAvgPriceData.AskExecQty5, commandAvgPriceData.AskExecQty6);
            source.Add(commandSumInfo);
          }
        }
      }
      this.InfoList = new ObservableCollectionEx<StockCommandSumInfo>(source.OrderByDescending<StockCommandSumInfo, long>((Func<StockCommandSumInfo, long>) (p => p.Batch_no)));
      }));
    }

    /// <summary>
    /// A record is shown only if it belongs to the logged-in operator, has an allowed or blank
    /// operating way, known code info and a positive CommandQty. It must also not be hidden by the
    /// status checks or exchange menu rights below.
    /// </summary>
    protected override bool Filter(SumCommandData data)
    {
      if (data.CommOpor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
        return false;
      if (!string.IsNullOrWhiteSpace(data.CommOperWay) && !((IEnumerable<string>) this.OperWayList).Contains<string>(data.CommOperWay))
        return false;
      if (data.Code == null || data.Code.CodeInfo == null)
        return false;
      // Hidden unless IsTradCancelCheck is set: status "6", or status "5" where cancelled plus
      // executed equals the command quantity, for example 30 + 70 = 100.
      if (!this.IsTradCancelCheck && ((data.CommandStatus == "6" ? 1 : (data.CommandStatus == "5" && data.CancelQty + data.ExecutionQty == data.CommandQty ? 1 : 0))) != 0)
        return false;
      // Status "3" with any execution status other than "3" is hidden unless IsTradExeCheck is
      // set.
      if (!this.IsTradExeCheck && data.CommandStatus == "3" && data.ExecutionStatus != "3")
        return false;
      // Any record with execution status "3" is hidden unless IsTradDoneCheck is set.
      if (!this.IsTradDoneCheck && data.ExecutionStatus == "3")
        return false;
      if (data.CommandQty <= 0.0)
        return false;
      // For this client type and the next, records on exchange 3 or 4 are shown only if
      // SystemFunctionCenter reports the matching menu number.
      if (this._clientType == ClientType.Irregular_Curre)
      {
        if (!SystemFunctionCenter.Instance.IsExistMenuNo(10011010) && data.Code.CodeInfo.ExchangeNo == 3)
          return false;
        if (!SystemFunctionCenter.Instance.IsExistMenuNo(10011020) && data.Code.CodeInfo.ExchangeNo == 4)
          return false;
      }
      if (this._clientType == ClientType.Panetary_Income_Swap_CME)
      {
        if (!SystemFunctionCenter.Instance.IsExistMenuNo(10012011) && data.Code.CodeInfo.ExchangeNo == 3)
          return false;
        if (!SystemFunctionCenter.Instance.IsExistMenuNo(10012012) && data.Code.CodeInfo.ExchangeNo == 4)
          return false;
      }
      return true;
    }
  }
}
