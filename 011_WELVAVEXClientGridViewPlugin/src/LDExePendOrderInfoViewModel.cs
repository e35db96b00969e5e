/*
 * Narrows the pending-order grid to orders whose command batch number is among those chosen in an
 * execution command summary. Each ExeCommandSumSelectionChangedEventArgs event replaces the stored
 * batch list and calls the inherited GetInfo. GetInfo then rebuilds the rows through this class's
 * Filter. Until the first such event arrives, the list is empty and the grid shows no rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Resources;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom.LogHelper;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDExePendOrderInfoViewModel : LDPendOrderInfoViewModel
    {
        /// <summary>
        /// Batch numbers from the latest summary selection. It starts empty, so Filter rejects
        /// every row until a selection event arrives.
        /// </summary>
        private List<int> _commandBatchNo = new List<int>();

        public LDExePendOrderInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
            
        }

        private void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            // The field must be set before GetInfo, because the rebuild GetInfo dispatches reads
            // it through Filter.
            this._commandBatchNo = args.CommandBatchNos;
            this.GetInfo();
        }

        protected override void Subscribe()
        {
            base.Subscribe();

            this.Subscribe<ExeCommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected);
        }

        /// <summary>
        /// Replaces the base Filter, so the base operation-way check does not apply here. Example:
        /// with batches {101, 102}, a row with CommBatchNo 103 is rejected, and a row from 101 with
        /// status "4" is kept only while IsTradDoneCheck is set.
        /// </summary>
        protected override bool Filter(PendOrderData data)
        {
            if (_commandBatchNo == null ||
                _commandBatchNo.Count == 0)
            {
                return false;
            }

            if (_commandBatchNo != null &&
                _commandBatchNo.Count > 0 &&
                !_commandBatchNo.Contains(data.CommBatchNo))
            {
                return false;
            }

            if (data.PendOrderStatus == "5")
            {
                return false;
            }

            if (!IsTradDoneCheck && data.PendOrderStatus == "4")
            {
                return false;
            }

            if (!IsTradCancelCheck && data.PendOrderStatus == "2")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Publishes only the single SelectedInfo row, not the whole selection, and does not call
        /// base.SelectionChanged. With nothing selected, the published list is empty.
        /// </summary>
        protected override void SelectionChanged(object obj)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
                        {
                            PendOrderInfoSelectionChangedEventArgs args = new PendOrderInfoSelectionChangedEventArgs();
                            args.ClientType = this._clientType;

                            if (this.SelectedInfo != null)
                            {
                                args.ExternalNoList.Add(SelectedInfo.FunctdsecuL_4_111Model.external_no);
                            }
                            
                            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<PendOrderInfoSelectionChangedEventArgs>>().Publish(args);
                        });
        }
    }
}
