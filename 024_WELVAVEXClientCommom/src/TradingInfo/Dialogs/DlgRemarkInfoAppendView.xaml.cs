using System.Windows;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The command summaries' remark dialog (DlgRemarkInfoAppendViewModel): the remark so far and the text to append; OK/Cancel.
    /// </summary>
    public partial class DlgRemarkInfoAppendView : Window
    {
        public DlgRemarkInfoAppendView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.txtAppend.Focus();
        }
    }
}
