/*
 * Hosts an export page whose view model is created with the instance and wired to the grid in the
 * constructor, so there is no Init override. Refresh re-runs the view model's query. Whenever the
 * grid's filter changes, the rows that remain are handed to the view model.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Enums;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using TradeBase.DocumentCommand.ViewModel;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace TradeBase.DocumentCommand.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DocumentCommandOutputInfoView")]
    [ExportMetadata("MenuNo", 0000)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class DocumentCommandOutputInfoView : PluginBase
    {
        DocumentCommandOutputInfoViewModel _newViewModel = new DocumentCommandOutputInfoViewModel();
        public DocumentCommandOutputInfoView()
        {
            InitializeComponent();
            this.Title = "文件单指令导出";

            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(docCommandOutputView, "DocumentCommandOutputInfoView");
        }

        public override void F5Refresh()
        {
            _newViewModel.DoQuery();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }


        /// <summary>
        /// RadGridView.Items is the grid's current view with the filter applied, so the view model
        /// receives only the rows still visible. The sender must be that RadGridView, because the
        /// as-cast gives null otherwise.
        /// </summary>
        private void exportGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            DataItemCollection collection = (sender as RadGridView).Items;
            _newViewModel.SetFilterItems(collection);
        }
    }
}
