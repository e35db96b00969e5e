using System.Windows;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The T0 mother orders' modify dialog (019's T0AlgorithmModifyMotherViewModel): the
    /// strategies and the T0 parameters taken from the first; OK puts them on each strategy and
    /// closes with true, Cancel with false.
    /// </summary>
    public partial class T0AlgorithmModifyMotherView : Window
    {
        public T0AlgorithmModifyMotherView()
        {
            this.InitializeComponent();
        }
    }
}
