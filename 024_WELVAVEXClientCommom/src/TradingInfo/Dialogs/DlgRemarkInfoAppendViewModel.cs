using System;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The command summaries' remark dialog (DlgRemarkInfoAppendView): the command's remark so
    /// far, read-only, and the text to append (RemarkInfoAppend); OK closes it with true, Cancel
    /// with false. The screen appends the text, with the user and the date, to its commands.
    /// </summary>
    public partial class DlgRemarkInfoAppendViewModel : BaseOrderHintViewModel
    {
        private string remarkInfoAppend;

        public DlgRemarkInfoAppendViewModel(object remark_Info, bool arg1)
        {
            this.TitilText = "追加备注";
            this.RemarkInfo = Convert.ToString(remark_Info) ?? "";
        }

        public DlgRemarkInfoAppendViewModel(object remark_Info)
            : this(remark_Info, true)
        {
        }

        /// <summary>The remark the command carries now.</summary>
        public string RemarkInfo { get; private set; }

        /// <summary>The text to append.</summary>
        public string RemarkInfoAppend
        {
            get { return this.remarkInfoAppend; }
            set { this.SetProperty(ref this.remarkInfoAppend, value); }
        }
    }
}
