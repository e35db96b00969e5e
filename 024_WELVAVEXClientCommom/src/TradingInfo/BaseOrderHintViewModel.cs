using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// Base of the core's order dialogs (the confirmation before a send, the feedback after it):
    /// the title, the counts of the send, and OK/Cancel, which close the dialog with the answer
    /// that ShowDialog hands back to the caller.
    /// </summary>
    public partial class BaseOrderHintViewModel : BindableBase
    {
        private string titilText;
        private bool isStock = true;
        private int successCount;
        private int failCount;

        /// <summary>
        /// The dialog's title, as the caller sets it (e.g. "订单下达反馈").
        /// </summary>
        public string TitilText
        {
            get { return this.titilText; }
            set { this.SetProperty(ref this.titilText, value); }
        }

        /// <summary>
        /// Securities rows (true) or futures/option rows (false).
        /// </summary>
        public bool IsStock
        {
            get { return this.isStock; }
            set { this.SetProperty(ref this.isStock, value); }
        }

        public int SuccessCount
        {
            get { return this.successCount; }
            set { this.SetProperty(ref this.successCount, value); }
        }

        public int FailCount
        {
            get { return this.failCount; }
            set { this.SetProperty(ref this.failCount, value); }
        }

        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(this.DoConfirm); }
        }

        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(() => this.Close(false)); }
        }

        /// <summary>
        /// OK: closes the dialog with true (a dialog that builds its requests first overrides it).
        /// </summary>
        protected virtual void DoConfirm()
        {
            this.Close(true);
        }

        /// <summary>
        /// The answer the dialog closed with (null while open).
        /// </summary>
        public bool? DialogResult { get; private set; }

        /// <summary>
        /// Raised by Close: the view ends the dialog with this result.
        /// </summary>
        public event Action<bool> RequestClose;

        /// <summary>
        /// Ends the dialog with the result (ShowDialog returns it).
        /// </summary>
        public void Close(bool result)
        {
            this.DialogResult = result;
            this.RequestClose?.Invoke(result);
        }

        /// <summary>
        /// Counts one reply of the send (from the reply threads, one at a time).
        /// </summary>
        protected void CountReply(bool success)
        {
            lock (this)
            {
                if (success)
                    this.SuccessCount++;
                else
                    this.FailCount++;
            }
        }
    }
}
