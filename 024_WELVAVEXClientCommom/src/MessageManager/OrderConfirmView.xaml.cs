using System.Windows;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The confirmation before an order screen sends (OrderConfirmViewModel): OK sends, Cancel
    /// doesn't. Focus starts on OK unless the screen's focus_type says Cancel.
    /// </summary>
    public partial class OrderConfirmView : Window
    {
        public OrderConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += this.ViewLoaded;
        }

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            this.btnOK.Focus();
            var vm = this.DataContext as OrderConfirmViewModel;
            if (vm != null && vm.CallType is ConfigType && ConfigCenter.Instance.GetConfigInt((ConfigType)vm.CallType, "focus_type", 1) != 1)
            {
                this.btnCancel.Focus();
            }
        }
    }
}
