/*
 * Drives the summary grid of commands awaiting distribution and broadcasts which summary rows the
 * user has ticked. GetInfo rebuilds the rows through the plugin's work dispatcher from
 * SumCommandDC.Secu, keeps only rows that pass Filter, and puts the highest batch number first.
 * Whenever the selection changes or is reset, PubSelectedInfo publishes a
 * CurrentCommandDistributeSumEventArgs carrying each ticked row's batch number and executor.
 * CommandDistributeViewModel subscribes to that event and uses it to decide which detailed
 * commands to show.
 */
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin.MessageBox;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data.Key;

namespace WELVAVEX.Client.GridViewPlugin.CommandDistribute
{
    public class CommandDistributeCommandSumViewModel : BaseCommandViewModel<StockCommandSumInfo, SumCommandData>
    {
        public CommandDistributeCommandSumViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        public override void Refresh()
        {
            base.Refresh();
            WELVAVEX.Client.DataCenter.DC.SumCommandDC.Secu.Refresh();
        }

        /// <summary>
        /// Publishing after the base reset makes the subscribed detail grid follow the reset
        /// selection instead of keeping the previous one.
        /// </summary>
        protected override void ReSetSelect()
        {
            base.ReSetSelect();
            PubSelectedInfo();
        }

        protected override void ClickSelected(object obj)
        {
            base.ClickSelected(obj);
        }

        protected override void InfoIsSelectedChanged(object sender, bool noUse)
        {
            base.InfoIsSelectedChanged(sender, noUse);
            PubSelectedInfo();
        }

        private void PubSelectedInfo()
        {
            CurrentCommandDistributeSumEventArgs info = new CurrentCommandDistributeSumEventArgs();
            // With nothing ticked, CommInfos is sent as null; the detail view model's Filter
            // rejects every command when its list is null, so its grid empties.
            if (SelectedInfoListEx == null || SelectedInfoListEx.Count == 0)
            {
                info.OperatorID=1;
                info.CommInfos = null;
            }
            else
            {
                info.OperatorID=1;
                foreach (var item in SelectedInfoListEx)
                {
                    info.CommInfos.Add(new CommInfo
                    {
                        Comm_Batch_No=item.Batch_no,
                        Command_executor=item.Command_executor
                    });
                }
            }
            EventAggregator.GetEvent<PubSubEvent<CurrentCommandDistributeSumEventArgs>>().Publish(info);
        }

        public override void GetInfo()
        {
            var worker = WorkDispatcher.CurrWorkDispatcher;
            worker.BeginInvoke(
                PluginID,
                () =>
                {
                    // Detaching the handler from every old row before InfoList is replaced stops
                    // discarded rows from raising selection changes and publishing again.
                    foreach (var info in InfoList)
                    {
                        info.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }

                    List<StockCommandSumInfo> Temp = new List<StockCommandSumInfo>();
                    var stms = WELVAVEX.Client.DataCenter.DC.SumCommandDC.Secu.AllData();
                    if (stms != null)
                    {
                        foreach (var pair in stms)
                        {
                            if (this.Filter(pair))
                            {
                                StockCommandSumInfo info = new StockCommandSumInfo(pair);
                                info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                Temp.Add(info);
                            }
                        }
                    }

                    // Descending batch order, so batches 12, 30 and 7 are shown as 30, 12, 7.
                    InfoList = new ObservableCollectionEx<StockCommandSumInfo>(
                        Temp.OrderByDescending(p => p.Batch_no)
                        );
                }
                );
        }

        /// <summary>
        /// Returns true only for rows the grid should show; each of the five checks below rejects
        /// on its own, so a row must clear all of them.
        /// </summary>
        protected override bool Filter(SumCommandData data)
        {
            if (data.ApprStatus == "1")
            {
                return false;
            }
            //撤销的指令过滤掉
            if ((data.CommandStatus == "6" || (data.CommandStatus == "5" && data.CancelQty +data.ExecutionQty == data.CommandQty)))
            {
                // Status "5" is rejected only when the cancelled plus executed quantity equals the
                // command quantity: 40 cancelled plus 60 executed of 100 hides the row, while 30
                // plus 60 of 100 lets it go on to the later checks.
                return false;
            }
            //分发过滤掉
            if (data.CommandStatus == "3" )
            {
                return false;
            }

            //全成、全撤的指令不做分发处理
            if (data.ExecutionStatus == "3")
            {
                return false;
            }

            //指令数量为0时不显示
            if (data.CommandQty <= 0)
            {
                // Zero and negative quantities both hide the row.
                return false;
            }
            return true;
        }
    }
}
