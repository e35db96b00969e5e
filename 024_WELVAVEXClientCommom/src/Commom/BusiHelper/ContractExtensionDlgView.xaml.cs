using System.Windows;

namespace WELVAVEX.Client.Commom.BusiHelper
{
    /// <summary>
    /// The futures roll of a position (007's ContractExtensionDlgViewModel): the closing contract
    /// with its direction, price type, offset and hedge flag, the opening contract chosen from the
    /// contract codes with the same, and the quantity to open; OK sends the close, then the open
    /// (the view model's own sends), Cancel closes.
    /// </summary>
    public partial class ContractExtensionDlgView : Window
    {
        public ContractExtensionDlgView()
        {
            this.InitializeComponent();
            this.Loaded += (s, e) => this.cmbClosePrice.Focus();
        }
    }
}
