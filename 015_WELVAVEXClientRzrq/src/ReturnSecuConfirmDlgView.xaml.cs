/*
 * Dialog window whose constructor loads its XAML and then binds a view model, created for each
 * window instance, as its DataContext; no other logic lives in this class.
 */
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 归还
    /// </summary>
    public partial class ReturnSecuConfirmDlgView : LDWindowView
    {
        public ReturnSecuConfirmDlgView()
        {
            InitializeComponent();

            ReturnSecuConfirmDlgViewModel vm = new ReturnSecuConfirmDlgViewModel();
            this.DataContext = vm;
        }
    }
}
