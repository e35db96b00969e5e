/*
 * Hosts the order list as a MEF-exported plugin, created anew for each import. The constructor
 * binds the view to its own view model, hands it the grid, copies the grid's selected rows into
 * SelectedInfoList on every selection change, and only then calls Init so the model loads and
 * subscribes. UnInit passes teardown to the model.
 */
namespace WELVAVEX.Client.T0Order
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using WELVAVEX.ClientPlugin;


    ///<summary>
    /// OrderInfoView.xaml 的交互逻辑。
    ///</summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0OrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0OrderInfoView : PluginBase
    {
        T0OrderInfoViewModel viewModel = new T0OrderInfoViewModel();
        public T0OrderInfoView()
        {
            InitializeComponent();
            this.Title = "全部订单";
            this.DataContext = viewModel;
            // Must run before any export or column dialog, since both read the grid stored here.
            viewModel.SetRadGridView(stockOrderDataGrid);
            // The grid's chosen rows can't be bound; the order convert reads them from SelectedInfoList.
            stockOrderDataGrid.SelectionChanged += (s, e) =>
            {
                // Clearing first keeps the list equal to the current selection; rows that are not
                // OrderInfo are skipped.
                viewModel.SelectedInfoList.Clear();
                foreach (var item in stockOrderDataGrid.SelectedItems)
                {
                    if (item is WELVAVEX.Client.DataCenter.OrderInfo order)
                    {
                        viewModel.SelectedInfoList.Add(order);
                    }
                }
            };
            viewModel.Init();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return true;
        }
    }
}
