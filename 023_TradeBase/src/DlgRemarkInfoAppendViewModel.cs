/*
 * Holds an existing remark and a text to append, both bindable for the view. The OK command does
 * not combine or store them; it only closes the dialog with true.
 */
namespace TradeBase
{
    using System.Windows.Input;
    using WELVAVEX.ClientPlugin;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;

    public class DlgRemarkInfoAppendViewModel : LDWindowViewModel
    {
        public DlgRemarkInfoAppendViewModel(string remarkInfo)
        {
            RemarkInfo = remarkInfo;

            // Starts empty rather than null, so the append text is a usable string even if nothing
            // is typed.
            RemarkInfoAppend = "";
        }

        private string _remarkInfo;

        public string RemarkInfo
        {
            get { return _remarkInfo; }
            set { SetProperty(ref _remarkInfo, value); }
        }

        private string _remarkInfoAppend;

        public string RemarkInfoAppend
        {
            get { return _remarkInfoAppend; }
            set { SetProperty(ref _remarkInfoAppend, value); }
        }

        #region OKCommand

        ICommand okCommand;

        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // Built on first access and reused afterwards.
                    okCommand = new DelegateCommand(DoSave);
                }

                return okCommand;
            }
        }

        void DoSave()
        {
            Close(true);
        }
        #endregion
    }
}
