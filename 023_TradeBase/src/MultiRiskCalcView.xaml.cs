/*
 * Code-behind for a dialog that closes with a true result on OK, keeps arrow-key focus inside the
 * OK/Cancel pair, and opens and repopulates the account combo box when it is clicked. On load it
 * gives the account combo box to whichever data context it finds, a MultiRiskCalcViewModel or a
 * RiskModel, and then picks the button that starts with focus. For the view model, that choice
 * comes from the "focus_type" setting of its configtype.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Input;

namespace TradeBase
{
    /// <summary>
    /// MultiRiskCalcView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiRiskCalcView : LDWindowView
    {
        public MultiRiskCalcView()
        {
            InitializeComponent();
            // The combo hand-off and the initial focus wait for Loaded, when the DataContext set
            // by the caller is read.
            this.Loaded += MultiRiskCalcView_Loaded;

            this.btnOk.PreviewKeyDown += BtnOk_PreviewKeyDown;
            // Only OK sets DialogResult; Cancel gets no click handler here.
            this.btnOk.Click += (s, e) => this.DialogResult = true;
            this.btnCancel.PreviewKeyDown += BtnCancel_PreviewKeyDown;

            this.cbxAccount.PreviewMouseUp += CbxAccount_PreviewMouseUp;

        }
        private void CbxAccount_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens and populates only when the list is closed, so clicking an already open list
            // does not refill it; Populate is given an empty search text.
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }
        private void MultiRiskCalcView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext is MultiRiskCalcViewModel vm)
            {
                vm.CbxAccount = this.cbxAccount;

                // A configtype of zero or below skips the config lookup and focuses OK.
                if (vm.configtype <= 0)
                {
                    this.btnOk.Focus();
                }
                else
                {
                    // The lookup defaults to 1, so a missing setting also focuses OK; any other
                    // value focuses Cancel.
                    if (ConfigCenter.Instance.GetConfigInt(vm.configtype, "focus_type", 1) == 1)
                    {
                        this.btnOk.Focus();
                    }
                    else
                    {
                        this.btnCancel.Focus();
                    }
                }
            }
            else
            {
                RiskModel model = this.DataContext as RiskModel;
                if (model != null)
                {
                    model.CbxAccount = this.cbxAccount;
                }
                this.btnOk.Focus();
            }
        }

        private void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Both key handlers are identical: Up/Left always moves focus to OK and Right/Down to
            // Cancel, whichever button has focus, and marking Handled stops the arrows from moving
            // focus out of the pair.
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.btnOk.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Down)
            {
                this.btnCancel.Focus();
                e.Handled = true;
            }
        }

        private void BtnOk_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.btnOk.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Down)
            {
                this.btnCancel.Focus();
                e.Handled = true;
            }
        }
    }
}
