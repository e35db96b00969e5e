/*
 * Confirmation dialog code-behind. Its only logic chooses which button gets initial keyboard
 * focus, based on the basket-file configuration section.
 */
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.Basket.View
{
    public partial class FileImportBasketCommandAffirmDlgView : LDWindowView
    {
        public FileImportBasketCommandAffirmDlgView()
        {
            InitializeComponent();
            // focus_type defaults to 1 when it is absent. A value of 1 focuses OK. Any other
            // value, such as 0 or 2, focuses Cancel.
            int nFocus = ConfigCenter.Instance.GetConfigInt(ConfigType.conf_pi_basket_file, "focus_type", 1);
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
