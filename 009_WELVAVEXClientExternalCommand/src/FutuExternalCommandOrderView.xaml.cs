/*
 * Code-behind for a second manual command entry view, exported through MEF as a PluginBase with a
 * new instance per import and driven by FutuExternalCommandOrderViewModel. It sets the title,
 * binds to the view model and listens for the model's requests to focus the quantity box. Key
 * handlers move focus from quantity to price or volume and then to OK, and Up returns to quantity.
 * The autocomplete box adds or removes a mouse handler as its focus changes. UnInit shuts down the
 * view model before calling the base.
 */
using WELVAVEX.ClientPlugin;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.ExternalCommand
{
    /// <summary>
    /// FutuExternalCommandOrderView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "FutuExternalCommandOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuExternalCommandOrderView : PluginBase
    {
        private FutuExternalCommandOrderViewModel viewModel = new FutuExternalCommandOrderViewModel();

        public FutuExternalCommandOrderView()
        {

            InitializeComponent();

            this.Title = "手工指令录入";
            this.DataContext = viewModel;

            viewModel.ControlFocusEvent += View_ControlFocus;

            //台指指令数量
            txtCommandRam.PreviewKeyDown += TxtCommandRam_KeyDown;
            //指令成交量
            txtEntrustVolume.PreviewKeyDown += TxtEntrustVolume_KeyDown;
            //指令均价
            txtAvgPrice.PreviewKeyDown += TxtAvgPrice_KeyDown;
        }

        private void TxtAvgPrice_KeyDown(object sender, KeyEventArgs e)
        {
            // While the price box is disabled, all its keys are ignored, so neither Enter nor Up
            // moves focus.
            if (!txtAvgPrice.IsEnabled)
                return;

            if (e.Key == Key.Enter)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtCommandRam.Focus();
            }
        }

        private void TxtEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtCommandRam.Focus();
            }
        }

        private void TxtCommandRam_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Focus ends on the last enabled box checked: with both boxes enabled it lands on
                // volume, and with neither enabled Enter goes unhandled.
                if (txtAvgPrice.IsEnabled)
                {
                    txtAvgPrice.Focus();
                }

                if (txtEntrustVolume.IsEnabled)
                {
                    txtEntrustVolume.Focus();
                }

            }
        }

        private void View_ControlFocus(string controlName)
        {
            if (controlName == "txtCommandRam")
            {
                // Queued through the dispatcher so focus moves only after the caller that raised
                // the event has returned. Focus sets logical focus, and Keyboard.Focus makes the
                // box the keyboard target.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtCommandRam.Focus();
                    System.Windows.Input.Keyboard.Focus(this.txtCommandRam);
                }));
            }
        }


        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox1 = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();//得到 RadAutoCompleteBox 里默认样式的文本框

            textBox1.SelectAll();//全选内容
            textBox1.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox textBox1 = sender as RadWatermarkTextBox;

            if (textBox1 != null)//为了完全把鼠标按下的事件被截胡
            {
                textBox1.Focus();
                // Handling the press stops the text box from placing a caret, so the selection
                // made in GotFocus survives the click that brought focus back.
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox1 = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();//得到 RadAutoCompleteBox 里默认样式的文本框

            // Attached only while the box is unfocused, so only the first click after leaving it
            // is swallowed.
            if (textBox1 != null)
                textBox1.PreviewMouseDown += textBox1_PreviewMouseDown;

        }


        public override bool UnInit()
        {
    
            // The view model is released first, and the base result is then returned.
            viewModel.UnInit();

            return base.UnInit();
        }

    }
}
