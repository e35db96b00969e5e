/*
 * Summary condition-order view model. On top of the base subscriptions, it listens for summary,
 * match and TWAP selection events. Each handler ignores events from other client types, updates
 * the inherited batch lists and refresh mode, and then calls GetInfo to reload with the new state.
 */
using WELVAVEX.Client.Commom.Models;
using System;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuPreOrderSumInfoViewModel : FutuPreOrderViewModelBase
    {
        public FutuPreOrderSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        /// <summary>
        /// The base subscriptions are added first and then these three handlers; UnSubscribe
        /// removes them in the same order.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();

            Subscribe<FutuPreOrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Subscribe<MatchSelectionChangedEventArgs>(DoMatchSelectionChanged);
            Subscribe<TwapSelectionChangedEventArgs>(DoTwapSelectionChanged);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            Unsubscribe<FutuPreOrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Unsubscribe<MatchSelectionChangedEventArgs>(DoMatchSelectionChanged);
            Unsubscribe<TwapSelectionChangedEventArgs>(DoTwapSelectionChanged);
        }

        /// <summary>
        /// Clears the strategy selection. A null or empty pre-order list switches to Initialize
        /// mode; otherwise it switches to PreOrderSum with the given batch numbers.
        /// </summary>
        private void DoUpdateBySelected(FutuPreOrderSumSelectionChangedEventArgs args)
        {
            if (this._clientType != args.ClientType)
                return;

            _strategyBatchNos = null;
            if (args.PreOrderBatchNos == null || args.PreOrderBatchNos.Count == 0)
            {
                _preOrderBatchNos = null;

                _currentFresh = FreshEnum.Initialize;

            }
            else
            {
                _preOrderBatchNos = args.PreOrderBatchNos;
                _currentFresh = FreshEnum.PreOrderSum;
            }
            GetInfo();
        }

        /// <summary>
        /// A match selection clears both batch lists and switches to StrategyBatch mode; the
        /// event's other contents are not read.
        /// </summary>
        private void DoMatchSelectionChanged(MatchSelectionChangedEventArgs args)
        {
            if (this._clientType != args.ClientType)
                return;

            _preOrderBatchNos = null;
            _strategyBatchNos = null;

            _currentFresh = FreshEnum.StrategyBatch;
            GetInfo();
        }
        /// <summary>
        /// Same handling as a match selection, but for TWAP selection events.
        /// </summary>
        private void DoTwapSelectionChanged(TwapSelectionChangedEventArgs args)
        {
            if (this._clientType != args.ClientType)
                return;

            _preOrderBatchNos = null;
            _strategyBatchNos = null;

            _currentFresh = FreshEnum.StrategyBatch;
            GetInfo();
        }


    }
}
