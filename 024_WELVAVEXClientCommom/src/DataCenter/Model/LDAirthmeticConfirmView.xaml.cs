using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// The confirmation before algorithmic strategies go (LDArithmeticConfirmViewModel): OK sends,
    /// Cancel doesn't. Focus starts on OK unless the screen's focus_type says Cancel.
    /// </summary>
    public partial class LDAirthmeticConfirmView : Window
    {
        public LDAirthmeticConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += this.ViewLoaded;
        }

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            this.btnOK.Focus();
            var vm = this.DataContext as LDArithmeticConfirmViewModel;
            if (vm != null && vm.CallType is ConfigType && ConfigCenter.Instance.GetConfigInt((ConfigType)vm.CallType, "focus_type", 1) != 1)
            {
                this.btnCancel.Focus();
            }
        }
    }
}
