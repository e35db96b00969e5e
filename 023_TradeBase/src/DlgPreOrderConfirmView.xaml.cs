/*
 * Code-behind for the preordered-trade confirmation window: its constructor builds the XAML
 * controls, then binds a freshly created view model as their data source.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using System.Windows.Controls;
using Spire.Xls;
using WELVAVEX.Client.Contract;
using System.Windows.Forms;

namespace TradeBase
{
    /// <summary>
    /// 程序化预委托确认界面
    /// </summary>
    public partial class DlgPreOrderConfirmView : LDWindowView
    {
        public DlgPreOrderConfirmView()
{
    InitializeComponent();
    // Each window constructs its own view model instance rather than receiving one.
    DlgPreOrderConfirmViewModel dataContext = new DlgPreOrderConfirmViewModel();
    this.DataContext = dataContext;
}
    }
}
