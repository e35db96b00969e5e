/*
 * Code-behind for a manual command entry view that MEF exports as a PluginBase; the NonShared
 * policy gives each import a new instance. The constructor makes its own view model the
 * DataContext and subscribes to the model's focus-request event. PreviewKeyDown handlers move
 * focus from the quantity box to the price or volume box and then to the OK button. The
 * autocomplete box swaps a mouse handler as it gains and loses focus so that its select-all
 * survives. UnInit releases the view model before the base teardown runs.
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
    /// ExternalCommandOrderView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "ExternalCommandOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ExternalCommandOrderView : PluginBase
    {
        /// <summary>
        /// Created together with the view; bindings and the focus event both use this single
        /// instance, and UnInit releases it.
        /// </summary>
        private ExternalCommandOrderViewModel viewModel = new ExternalCommandOrderViewModel();

        public ExternalCommandOrderView()
        {

            InitializeComponent();

            this.Title = "手工指令录入";
            this.DataContext = viewModel;

            viewModel.ControlFocusEvent += View_ControlFocus;



            //股票指令数量
            txtCommandRam.PreviewKeyDown += TxtCommandRam_KeyDown;
            //指令成交量
            txtEntrustVolume.PreviewKeyDown += TxtEntrustVolume_KeyDown;
            //指令均价
            txtAvgPrice.PreviewKeyDown += TxtAvgPrice_KeyDown;
        }

        private void TxtAvgPrice_KeyDown(object sender, KeyEventArgs e)
        {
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
            // Both checks run in turn, so when price and volume are both enabled the volume box
            // gets focus because it is focused last. When neither is enabled, Enter is left
            // unhandled and focus stays here.
            if (e.Key == Key.Enter)
            {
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
                // The focus change is queued on the dispatcher so it runs after the code that
                // raised the event has finished. It sets both logical focus and keyboard focus,
                // and any name other than txtCommandRam is ignored.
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
            // Detached while the box has focus, so clicks inside a focused box place the caret
            // normally; LostFocus attaches it again.
            textBox1.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox textBox1 = sender as RadWatermarkTextBox;

            if (textBox1 != null)//为了完全把鼠标按下的事件被截胡
            {
                textBox1.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox1 = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();//得到 RadAutoCompleteBox 里默认样式的文本框

            if (textBox1 != null)
                textBox1.PreviewMouseDown += textBox1_PreviewMouseDown;

        }


        public override bool UnInit()
        {
    
            viewModel.UnInit();

            return base.UnInit();
        }

    }
}
