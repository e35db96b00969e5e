using System.Windows;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    /// <summary>
    /// The T0 sources' settings dialog (019's T0AlgorithmSetParmViewModel, section T0TBUY): the
    /// order price types, the source allotment, the profit and loss reminders and the fees; OK
    /// saves and closes with true, Cancel with false.
    /// </summary>
    public partial class T0AlgorithmSetParmView : Window
    {
        public T0AlgorithmSetParmView()
        {
            this.InitializeComponent();
        }
    }
}
