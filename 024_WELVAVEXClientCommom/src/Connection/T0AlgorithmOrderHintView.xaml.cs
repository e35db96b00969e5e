using System.Windows;

namespace WELVAVEX.Client.Connection
{
    /// <summary>
    /// The feedback of the T0 strategies' send (019's T0AlgorithmOrderHintViewModel): the stocks
    /// with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class T0AlgorithmOrderHintView : Window
    {
        public T0AlgorithmOrderHintView()
        {
            this.InitializeComponent();
        }
    }
}
