using System.Windows;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Commom.Config;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The confirmation before a futures send (FutuOrderConfirmViewModel): OK sends, Cancel
    /// doesn't. Focus starts on OK unless the screen's focus_type says Cancel.
    /// </summary>
    public partial class FutuOrderConfirmView : Window
    {
        public FutuOrderConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += this.ViewLoaded;
        }

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            this.btnOK.Focus();
            var vm = this.DataContext as FutuOrderConfirmViewModel;
            if (vm != null && vm.CallType is ConfigType && ConfigCenter.Instance.GetConfigInt((ConfigType)vm.CallType, "focus_type", 1) != 1)
            {
                this.btnCancel.Focus();
            }
        }
    }
}
