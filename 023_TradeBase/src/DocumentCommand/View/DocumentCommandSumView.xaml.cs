/*
 * Hosts a summary grid driven by LDDocumentCommandApprSumViewModel as a plugin page, exported by
 * MEF with a fresh instance per import. Init builds the init parameters, creates and binds the
 * view model, attaches the grid and runs the view model's Init. Refresh and teardown forward to
 * the view model.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using TradeBase.DocumentCommand.ViewModel;

namespace TradeBase.DocumentCommand.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DocumentCommandSumView")]
    [ExportMetadata("MenuNo", 0000)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class DocumentCommandSumView : PluginBase
    {
        /// <summary>
        /// Null until Init assigns it, and F5Refresh and UnInit rely on Init having been called.
        /// </summary>
        private LDDocumentCommandApprSumViewModel _newViewModel;
        public DocumentCommandSumView()
        {
            InitializeComponent();
            this.Title = "文件单指令汇总";
        }

        public override bool Init()
        {
            // Same client and config types as DocumentCommandInfoView; only GridParentName tells
            // the two grids apart.
            var initParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FileCommand,
                ConfigType = ConfigType.DocumentCommandInfoView,
                FatherConfigType = ConfigType.DocumentCommandInfoView,
                GridParentName = "DocumentCommandSumView",
                OperWayList = new string[] { "88" },
                FilterType = FilterData.Caption
            };
            _newViewModel = new LDDocumentCommandApprSumViewModel(initParam);
            this.DataContext = _newViewModel;
            // Attached before Init, so the view model's Init already has its grid.
            _newViewModel.SetRadGridView(docSumCommandView);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
