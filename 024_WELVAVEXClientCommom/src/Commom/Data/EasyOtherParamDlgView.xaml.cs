using System.Windows;

namespace WELVAVEX.Client.Commom.Data
{
    /// <summary>
    /// The strategy's other parameters from the simple order window (its DataContext is the
    /// strategy's parameter model, which the boxes edit in place: cancel interval, largest child
    /// order, child-order price and quantities); OK closes it.
    /// </summary>
    public partial class EasyOtherParamDlgView : Window
    {
        public EasyOtherParamDlgView()
        {
            this.InitializeComponent();
        }
    }
}
