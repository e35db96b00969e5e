/*
 * Confirmation dialog code-behind that picks the initially focused button from the single-basket
 * configuration section.
 */
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Controls;
using WELVAVEX.ClientPlugin;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.Basket.View
{
    public partial class SingleAccountTemplateBasketCommandAffirmDlgView : LDWindowView
    {
        public SingleAccountTemplateBasketCommandAffirmDlgView()
        {
            InitializeComponent();
            // focus_type defaults to 1 when it is absent. A value of 1 focuses OK. Any other
            // value, such as 0 or 2, focuses Cancel.
            int nFocus = ConfigCenter.Instance.GetConfigInt(ConfigType.conf_pi_basket_single, "focus_type", 1);
            if (nFocus == 1)
            {
                this.okbutton.Focus();
            }
            else
            {
                this.cancelbutton.Focus();
            }
        }
    }
}
