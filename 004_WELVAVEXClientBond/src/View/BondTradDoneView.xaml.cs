/*
 * Shows trade fills as a non-shared MEF plugin. The constructor gives the view model its grid and
 * data context before Init. F5Refresh reloads through RefreshInfos, and UnInit releases the view
 * model before base teardown.
 */
using System.ComponentModel.Composition;

using WELVAVEX.Client.Bond.ViewModel;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.View
{
    /// <summary>
    /// 成交信息
    /// </summary>
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "BondTradDoneView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("MenuNo", 0)]
    public partial class BondTradDoneView
    {
        private readonly BondTradDoneViewModel viewmodel = new BondTradDoneViewModel();

        public BondTradDoneView()
        {
            InitializeComponent();
            viewmodel.SetRadGridView(commandDataGrid);
            DataContext = viewmodel;
            Title = "成交信息";
            // Init runs last, after the grid and DataContext are set.
            viewmodel.Init();
        }

        public override void F5Refresh()
        {
            viewmodel.RefreshInfos();
        }

        public override bool UnInit()
        {
            viewmodel.UnInit();

            return base.UnInit();
        }
    }
}
