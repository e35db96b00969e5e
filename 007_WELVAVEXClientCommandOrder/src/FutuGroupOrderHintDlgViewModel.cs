/*
 * Holds the state for the order result dialog: the hint list and counters for how many hints
 * succeeded and how many failed. All of it is exposed as bindable properties, and SerOrderResult
 * fills them in one pass.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuGroupOrderHintDlgViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Starts as an empty collection, so bindings have a list before SerOrderResult is called.
        /// </summary>
        private ObservableCollection<HintOrderInfo> newFutuOrderHints = new ObservableCollection<HintOrderInfo>();

        private string titilText;
        public string TitilText
        {
            get { return titilText; }
            set { this.SetProperty(ref titilText, value); }
        }

        private int failCount;
        public int FailCount
        {
            get { return failCount; }
            set { this.SetProperty(ref failCount, value); }
        }

        private int successCount;
        public int SuccessCount
        {
            get { return successCount; }
            set { this.SetProperty(ref successCount, value); }
        }

        public ObservableCollection<HintOrderInfo> FutuOrderHints
        {
            get { return newFutuOrderHints; }
            set { this.SetProperty(ref newFutuOrderHints, value); }
        }

        /// <summary>
        /// Replaces the displayed collection with the caller's, then counts it. Each ReturnFlag
        /// that is true adds to SuccessCount and each false adds to FailCount, so three hints
        /// flagged true, false, true give 2 and 1. An empty collection gives 0 and 0. A null
        /// argument sets the collection to null and then throws at the foreach.
        /// </summary>
        public void SerOrderResult(ObservableCollection<HintOrderInfo> OrderHints)
        {
            FutuOrderHints = OrderHints;

            // The counters are reset so that a second call counts only the new hints and does not
            // add to the old totals.
            SuccessCount = 0;
            FailCount = 0;

            foreach (HintOrderInfo _hint in OrderHints)
            {
                if (_hint.ReturnFlag)
                {
                    // The increment goes through the property setter, so each step raises a change
                    // notification.
                    SuccessCount++;
                }
                else
                {
                    FailCount++;
                }
            }
        }

    }
}
