using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// The designated securities return dialog; its view model is LoanDesignatedReturnConfirmViewModel.
    /// </summary>
    public partial class LoanDesignatedReturnConfirmView : LDWindowView
    {
        public LoanDesignatedReturnConfirmView()
        {
            InitializeComponent();
        }
    }
}
