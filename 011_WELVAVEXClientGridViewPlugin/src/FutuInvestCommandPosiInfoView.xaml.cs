/*
 * Hosts a futures position grid for the ClientType_FuInvestCommand client as a MEF plugin. Init
 * builds the settings and an LDFutuPosiInfoViewModel with two integer lists, sets it as
 * DataContext, gives it dataGrid and starts it. F5Refresh and UnInit forward to it. Neither checks
 * for null, so calling them before Init throws NullReferenceException.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// FutuInvestCommandPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuInvestCommandPosiInfoView : PluginBase
    {
        private LDFutuPosiInfoViewModel _newViewModel;

        public FutuInvestCommandPosiInfoView()
        {
            InitializeComponent();
            Title = "持仓信息";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {
            // Unlike the stock views, this one filters by account code and allows only the
            // operation way "92".
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_FuInvestCommand,

                ConfigType = ConfigType.FutuInvestCommandPosiInfo,

                FatherConfigType = ConfigType.FutuInvestCommandPosiInfo,

                GridParentName = "FutuInvestCommandPosiInfoView",

                OperWayList = new string[] { "92" },

                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.AccountCode,
            };

            // No third integer argument is passed here, unlike the LDStockPosiInfoViewModel views.
            _newViewModel = new LDFutuPosiInfoViewModel(initParam, new List<int>() { 8, 2 },
                new List<int>() { 11, 12, 13, 14, 15, 16 });

            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(dataGrid);

            _newViewModel.Init();
            return base.Init();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            // The view model is released before the base class runs its own UnInit.
            return base.UnInit();
        }
    }
}
