/*
 * Hosts an order-entry view as a plugin that MEF exports with shared creation, binds the view to
 * its own view model, and blocks Backspace in the declare-type box.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    /// <summary>
    /// 净值比例下单(标准篮子调整)
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DoStandardAccountTradeView")]
    [ExportMetadata("MenuNo", 0)]
    public partial class DoStandardAccountTradeView : PluginBase
    {
        DoStandardAccountTradeViewModel viewModel = new DoStandardAccountTradeViewModel();
        public DoStandardAccountTradeView()
        {
            InitializeComponent();
            DataContext = viewModel;
            Title = "订单下达";
            // Hooked after InitializeComponent, which creates rcbDeclareTypeBox; the preview event
            // runs before the box handles the key.
            rcbDeclareTypeBox.PreviewKeyDown += RcbDeclareTypeBox_PreviewKeyDown;
        }

        #region 2017年12月7日11:28:38
        /// <summary>
        /// 买卖bench切换下单方式控件键盘监听事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RcbDeclareTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // Marking Backspace handled stops it from reaching the box, so it cannot edit the
                // entry; all other keys pass through.
                e.Handled = true;
            }
        }
        #endregion
    }
}
