using System.Windows;
using System.Windows.Controls;

using System.Threading;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using System.Windows;


namespace WELVAVEX.Client.Bond.ParamDialog.View
{
    public partial class DlgImpwanOrderResultInfoView : LDWindowView
    {
        public DlgImpwanOrderResultInfoView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(DlgImpwanOrderResultInfoView_Loaded);
        }

        void DlgImpwanOrderResultInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnOk.Focus();
        }

        /// <summary>
        /// Runs when the grid loads. It waits until a DataContext is assigned, then passes the
        /// view model's OrderinfoResul to OnSend, so results are reported only once data exists.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                DependencyPropertyChangedEventHandler handler = null;
                handler = (s, args) =>
                {
                    if (this.DataContext == null)
                        return;
                    this.DataContextChanged -= handler;
                    Grid_Loaded(sender, e);
                };
                this.DataContextChanged += handler;
                return;
            }
            // The DataContext must be a DlgImpwanOrderResultInfoViewModel here; any other type
            // gives null.
            DlgImpwanOrderResultInfoViewModel vm = this.DataContext as DlgImpwanOrderResultInfoViewModel;
            vm.OnSend(vm.OrderinfoResul);
        }
    }
}
