/*
 * Hosts a data grid driven by DocumentCommandInfoViewModel as a plugin page. MEF exports it as a
 * PluginBase named DocumentCommandInfoView, and the NonShared policy gives each import its own
 * instance. The page owns one view model, which Init builds and binds; F5Refresh and UnInit only
 * forward to it.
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
    [ExportMetadata("PluginName", "DocumentCommandInfoView")]
    [ExportMetadata("MenuNo", 0000)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class DocumentCommandInfoView : PluginBase
    {
        /// <summary>
        /// Assigned only in Init, so Init must run before F5Refresh or UnInit, or they dereference
        /// null.
        /// </summary>
        private DocumentCommandInfoViewModel _newViewModel;
        public DocumentCommandInfoView()
        {
            InitializeComponent();
            this.Title = "文件单指令";
        }

        public override bool Init()
        {
            // These settings go as a whole to the view model's constructor. DocumentCommandSumView
            // passes the same client and config types and differs only in GridParentName.
            var initParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FileCommand,
                ConfigType = ConfigType.DocumentCommandInfoView,
                FatherConfigType = ConfigType.DocumentCommandInfoView,
                GridParentName = "DocumentCommandInfoView",
                OperWayList = new string[] { "88" },
                FilterType = FilterData.Caption
            };
            _newViewModel = new DocumentCommandInfoViewModel(initParam);
            this.DataContext = _newViewModel;
            // The grid is attached before the view model's Init is called, so that Init already
            // has it.
            _newViewModel.SetRadGridView(this.docCommandView);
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
