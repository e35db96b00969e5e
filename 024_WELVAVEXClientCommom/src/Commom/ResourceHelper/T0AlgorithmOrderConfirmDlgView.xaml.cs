using System.Windows;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    /// <summary>
    /// The T0 sources' strategy confirmation (019's T0AlgorithmOrderConfirmDlgViewModel): the
    /// stocks with their quantities and the T0 parameters; OK builds the strategies, closes, and
    /// shows their feedback; Cancel closes with false.
    /// </summary>
    public partial class T0AlgorithmOrderConfirmDlgView : Window
    {
        public T0AlgorithmOrderConfirmDlgView()
        {
            this.InitializeComponent();
        }
    }
}
