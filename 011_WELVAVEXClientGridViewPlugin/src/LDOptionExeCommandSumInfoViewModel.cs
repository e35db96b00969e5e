/*
 * Lists the operator's own command-summary rows using the generic grid base class. GetInfo
 * rebuilds InfoList from DC.SumCommandDC.Futu through Filter, and every selection change publishes
 * the batch numbers of all selected rows. Filter applies the base class rules first and then its
 * own.
 */
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDOptionExeCommandSumInfoViewModel : BaseGridViewModelEx<StockCommandSumInfo, SumCommandData>
    {
        public LDOptionExeCommandSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        /// <summary>
        /// Publishes on every selection change, including when nothing is selected, in which case
        /// no batch numbers are added.
        /// </summary>
        protected override void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            GetInfo();
        }

        /// <summary>
        /// Queued on the plugin's work dispatcher rather than run inline. The filtered rows are
        /// collected into a temporary collection, which then replaces InfoList in one assignment,
        /// ordered by Batch_no descending. A null AllData result gives an empty list.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
             {
                 var tmpList = new ObservableCollectionEx<StockCommandSumInfo>();
                 var data = DC.SumCommandDC.Futu.AllData();
                 if (data != null)
                 {
                     foreach (var item in data)
                     {
                         if (Filter(item))
                         {
                             var info = new StockCommandSumInfo();
                             info.Create(item);
                             tmpList.Add(info);
                         }
                     }
                 }
                 InfoList = new ObservableCollectionEx<StockCommandSumInfo>(tmpList.OrderByDescending(p => p.Batch_no));
             });
        }

        protected override bool Filter(SumCommandData data)
        {
            if (!base.Filter(data))
            {
                return false;
            }
            if (!OperWayList.Contains(data.CommOperWay))
            {
                return false;
            }
            // Only ExterCommFlag 2 is rejected here; any other value passes.
            if (data.ExterCommFlag == 2)
            {
                return false;
            }
            if (!this.IsTradCancelCheck)
            {
            if (data.CommandStatus == "6" || (data.CommandStatus == "5" && data.CancelQty + data.ExecutionQty == data.CommandQty))
            {
                return false;
            }
                
            }
            if (!this.IsTradExeCheck)
            {
            // With the execution check off, status "3" rows are hidden unless ExecutionStatus is
            // "2" or "3": ExecutionStatus "1" is hidden, while "2" is kept.
            if (data.CommandStatus == "3" && data.ExecutionStatus != "3" && data.ExecutionStatus!= "2")
            {
                return false;
            }
                
            }
            
            if (!this.IsTradDoneCheck)
            {
            if (data.ExecutionStatus == "3")
            {
                return false;
            }
                
            }
            
            if (data.ApprStatus == "1")
            {
                return false;
            }
            // No setting widens this rule: only commands whose executor is the logged-in operator
            // pass.
            if (data.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the Batch_no of each selected row, cast to int, into the event's batch list
        /// before publishing.
        /// </summary>
        private void PubSelectedInfo()
        {
            var nosendArgs = new ExeCommandSumSelectionChangedEventArgs()
                             {
                                 ClientType = _clientType
                             };
            if (this.SelectedInfoList != null && this.SelectedInfoList.Count() > 0)
            {
                foreach (var tmp in this.SelectedInfoList)
                {
                    nosendArgs.CommandBatchNos.Add((int)tmp.Batch_no);
                }
            }
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Publish(nosendArgs);
        }

    }
}
