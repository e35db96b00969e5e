using System.Windows;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The window of a settings dialog: ends the dialog with the answer its view model
    /// (TraderParamDlgViewModel) closes with, which ShowDialog hands back to the screen.
    /// </summary>
    public class ParamDlgWindow : Window
    {
        public ParamDlgWindow()
        {
            this.ShowInTaskbar = false;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.Title = "参数设置";
            this.DataContextChanged += this.OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as TraderParamDlgViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.RequestClose += result => global::WELVAVEX.Client.TradingInfo.HintDialog.End(this, result);
        }
    }
}
