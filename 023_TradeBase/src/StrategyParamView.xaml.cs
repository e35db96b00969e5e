/*
 * Code-behind for a WPF user control that loads its XAML layout and filters typed text so that
 * only digits are accepted.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using WELVAVEX.Client.GroupTrade;
using Telerik.Windows.Data;
using System.Timers;
using System.Windows.Controls.Primitives;
using System.Text.RegularExpressions;

namespace TradeBase
{
    /// <summary>
    /// 策略参数界面
    /// </summary>
    public partial class StrategyParamView : UserControl
    {
        public StrategyParamView()
        {
            InitializeComponent(); 
        }

        /// <summary>
        /// 只输入数字
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Empty input is not filtered and passes through as it is.
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Any non-digit character marks the input as handled, which discards it. For
                // example, "7" is kept, while "7a" or "-" is rejected.
                e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
            }
        }
    }
}
