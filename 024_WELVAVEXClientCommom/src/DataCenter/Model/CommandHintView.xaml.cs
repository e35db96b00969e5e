using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// The feedback of a command send (NewStockOrderHintViewModel's commands): the commands with
    /// their outcome and the counts; OK closes it.
    /// </summary>
    public partial class CommandHintView : Window
    {
        public CommandHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
