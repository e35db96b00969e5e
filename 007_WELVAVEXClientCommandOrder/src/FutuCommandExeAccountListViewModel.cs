/*
 * Keeps a master list of per-account command records and a filtered, observable copy for display,
 * plus the account count and order totals shown with it. Whole lists published through the event
 * aggregator replace the master list and rebuild the display. Single or batched records from the
 * futures trading data center are merged in only when their batch number is in the list received
 * through the FutuCommBatchNoListEventArg event. The display rule keeps approval status "2" or "4"
 * and hides status "6" unless IsTradCancelCheck is set. That flag is loaded from the server
 * template at construction and saved back on StopWorkEventArg and in UnInit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuCommandExeAccountListViewModel : LDViewModelBase
    {
        /// <summary>
        /// The constructor replaces this initial instance with the template returned by
        /// SetupTemplateHelper.LoadFromServer for configtype.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.CommSumToClient;

        bool isAllSelected;
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                if (isAllSelected != value)
                {
                    SetProperty(ref isAllSelected, value);
                }
            }
        }

        int totalAccountCount;
        public int TotalAccountCount
        {
            get { return totalAccountCount; }
            set
            {
                SetProperty(ref totalAccountCount, value);
            }
        }

        double totalOrderQty;
        public double TotalOrderQty
        {
            get { return totalOrderQty; }
            set
            {
                SetProperty(ref totalOrderQty, value);
            }
        }

        double totalOrderAmt;
        public double TotalOrderAmt
        {
            get { return totalOrderAmt; }
            set
            {
                SetProperty(ref totalOrderAmt, value);
            }
        }
        private ObservableCollection<FutuCommandAccuntInfo> _futuCommandInfos;
        public ObservableCollection<FutuCommandAccuntInfo> FutuCommandInfos
        {
            get { return _futuCommandInfos; }
            set
            {
                SetProperty(ref _futuCommandInfos, value);
            }
        }
        /// <summary>
        /// Master store holding every received record whatever its status; FutuCommandInfos holds
        /// only the records that pass FilterShowInfo.
        /// </summary>
        List<FutuCommandAccuntInfo> FutuCommandAccuntInfoList = new List<FutuCommandAccuntInfo>();
        /// <summary>
        /// Only BatchNoList is used; UpdateOldOrderInfo ignores all data-center records while it is
        /// null or lacks the record's comm_batch_no.
        /// </summary>
        FutuCommBatchNoListEventArg selectedSumCommBatchoNo = new FutuCommBatchNoListEventArg();
        public FutuCommandExeAccountListViewModel()
        {
            FutuCommandInfos = new ObservableCollection<FutuCommandAccuntInfo>();
            EventAggregator.GetEvent<PubSubEvent<List<FutuCommandAccuntInfo>>>().Subscribe(UpdateCommandAccuntInfo);
            EventAggregator.GetEvent<PubSubEvent<CommOrderAmtEventArg>>().Subscribe(UpdateCommOrderAmt);
            EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Subscribe(UpdateSelectedSumComm);

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoRecevied += InFutuTradingDataCenter_OnFutuCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoUpdate += InFutuTradingDataCenter_OnFutuCommandSumInfoUpdate;

            // The template has to be loaded before IntSetConfig so the checkbox starts from the
            // saved value.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }
        private void IntSetConfig()
        {
            if (st != null)
            {
                IsTradCancelCheck = st.IsCancel;
            }

        }
        /// <summary>
        /// The argument is never read, which is why UnInit can pass null.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        private void UpdateCommOrderAmt(CommOrderAmtEventArg items)
        {
            TotalOrderQty = items.comm_order_qty;
            TotalOrderAmt = items.comm_order_amt;
        }
        /// <summary>
        /// A null argument or null BatchNoList keeps the previous selection; otherwise the list
        /// reference is stored as received.
        /// </summary>
        private void UpdateSelectedSumComm(FutuCommBatchNoListEventArg args)
        {
            if(args != null)
            {
                if(args.BatchNoList != null)
                {
                    selectedSumCommBatchoNo.BatchNoList = args.BatchNoList;
                }
            }
        }
        private void InFutuTradingDataCenter_OnFutuCommandSumInfoUpdate(FutuCommandInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);

            });
        }

        private void InFutuTradingDataCenter_OnFutuCommandSumInfoRecevied(List<FutuCommandInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var r in obj)
                {
                    UpdateOldOrderInfo(r);
                }
            });
        }
        /// <summary>
        /// Handles three cases: a known record that is shown is updated in place or removed if it
        /// no longer passes the filter; a known record that is not shown is added once it passes;
        /// an unknown record is added to the master list and shown if it passes. Example: new
        /// comm_id 10 with approval "2" is stored and shown; a later update with approval "3"
        /// updates the master entry, removes the row and lowers TotalAccountCount by one.
        /// </summary>
        private void UpdateOldOrderInfo(FutuCommandInfoModel obj)
        {
            if(selectedSumCommBatchoNo.BatchNoList != null && selectedSumCommBatchoNo.BatchNoList.Contains(obj.comm_batch_no))
            {
                Dispatcher.Invoke(new Action(() =>
                {         
                    //本地如果存在
                    var local = FutuCommandAccuntInfoList.FirstOrDefault(p => p.comm_id == obj.comm_id);
                    if (local != null)
                    {
                        // The displayed rows are separate instances built from the model, so the
                        // master entry and the shown row each need their own Update call.
                        local.Update(obj);
                        var item = FutuCommandInfos.FirstOrDefault(p => p.comm_id == obj.comm_id);
                        //临时区域也存在 则更新临时区域
                        if (item != null)
                        {
                            if (FilterShowInfo(obj))
                            {
                                item.Update(obj);
                            }
                            else
                            {
                                FutuCommandInfos.Remove(item);
                                TotalAccountCount = FutuCommandInfos.Count;
                            }
                        }
                        else //临时区域不存在 则添加进入临时ui显示
                        {

                            // Reached when a known record has just changed to a status that
                            // passes, such as approval moving from "1" to "2".
                            if (FilterShowInfo(obj))
                            {
                                FutuCommandInfos.Add(new FutuCommandAccuntInfo(obj));
                                TotalAccountCount = FutuCommandInfos.Count;
                            }
                        }
                    }
                    else //本地不存在 则添加
                    {
                        FutuCommandAccuntInfoList.Add(new FutuCommandAccuntInfo(obj));//添加到本地
                        if (FilterShowInfo(obj))
                        {
                            FutuCommandInfos.Add(new FutuCommandAccuntInfo(obj));
                            TotalAccountCount = FutuCommandInfos.Count;
                        }
                    }


                }));
            }

        }

        /// <summary>
        /// Example: approval "4" with comm_status "6" is hidden while IsTradCancelCheck is false
        /// and shown once it is true; approval "3" is always hidden.
        /// </summary>
        private bool FilterShowInfo(FutuCommandInfoModel obj)
        {
            //批准状态不是2或4，或未勾选显示撤销时状态为6，临时区域就过滤掉
            if ((obj.comm_appr_status != "2" && obj.comm_appr_status != "4") || (!IsTradCancelCheck && obj.comm_status == "6"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule for the account-info type, used when the display is rebuilt from the master
        /// list.
        /// </summary>
        private bool FilterShowInfo(FutuCommandAccuntInfo obj)
        {
            //批准状态不是2或4，或未勾选显示撤销时状态为6，临时区域就过滤掉
            if ((obj.comm_appr_status != "2" && obj.comm_appr_status != "4") || (!IsTradCancelCheck && obj.comm_status == "6"))
            {
                return false;
            }

            return true;
        }

        bool isTradCancelCheck;

        /// <summary>
        /// Changing this flag does not refilter by itself; the display changes only when
        /// CheckStatusCmd runs or new records arrive.
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return isTradCancelCheck; }
            set
            {
                if (isTradCancelCheck != value)
                {
                    SetProperty(ref isTradCancelCheck, value);
                }
            }
        }

        ICommand _CheckStatusCmd;
        public ICommand CheckStatusCmd
        {
            get
            {
                if (_CheckStatusCmd == null)
                    _CheckStatusCmd = new DelegateCommand(DoCheckStatusCommand);
                return _CheckStatusCmd;
            }
        }

        private void DoCheckStatusCommand()
        {
            // Rebuilds the display from the current master list so a changed IsTradCancelCheck
            // takes effect on every record.
            UpdateCommandAccuntInfo(FutuCommandAccuntInfoList);
        }
        /// <summary>
        /// The published list becomes the master list by reference, then the display is rebuilt as
        /// a new collection of new instances, each marked IsSelected, and TotalAccountCount is set
        /// to their count.
        /// </summary>
        private void UpdateCommandAccuntInfo(List<FutuCommandAccuntInfo> items)
        {
            FutuCommandAccuntInfoList = items;
            myDispatachInvoke(() =>
            {

                FutuCommandInfos.Clear();
                var tempfutucommandinfos = new List<FutuCommandAccuntInfo>();
                foreach (var obj in FutuCommandAccuntInfoList)
                {
                    if (FilterShowInfo(obj))
                    {
                        FutuCommandAccuntInfo item = new FutuCommandAccuntInfo();
                        // The row is a fresh instance filled from obj, so setting IsSelected below
                        // changes that row rather than the master entry.
                        Commom.ClassHelper<FutuCommandAccuntInfo>.CopyTProperty(obj, ref item);
                        item.IsSelected = true;
                        tempfutucommandinfos.Add(item);
                    }
                }
                TotalAccountCount = tempfutucommandinfos.Count;
                // Assigning a new collection goes through SetProperty, so bindings switch to the
                // rebuilt list rather than receiving one add per item.
                FutuCommandInfos = new ObservableCollection<FutuCommandAccuntInfo>(tempfutucommandinfos);
               
            });

        }

        public override void UnInit()
        {

            EventAggregator.GetEvent<PubSubEvent<List<FutuCommandAccuntInfo>>>().Unsubscribe(UpdateCommandAccuntInfo);
            EventAggregator.GetEvent<PubSubEvent<CommOrderAmtEventArg>>().Unsubscribe(UpdateCommOrderAmt);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoRecevied -= InFutuTradingDataCenter_OnFutuCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoUpdate -= InFutuTradingDataCenter_OnFutuCommandSumInfoUpdate;
            // Saves the checkbox state to the server after the handlers are detached.
            ForceToSave(null);
            base.UnInit();
        }

    }
}
