/*
 * Hosts the multi-order futures position summary grid as a MEF plugin. It is registered under the
 * name "FutuMultOrderPosiSumInfoView" rather than the class name. Init builds the settings and an
 * LDFutuPosiInfoViewModel, binds it, attaches dataGrid and starts it. F5Refresh and UnInit forward
 * to it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// MultiOrderFutuPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuMultOrderPosiSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOrderFutuPosiInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init runs, and each Init call replaces it with a new view model.
        /// </summary>
        private LDFutuPosiInfoViewModel _newViewModel;

        public MultiOrderFutuPosiInfoView()
        {
            InitializeComponent();
            Title = "持仓信息";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {
            // Filters by account code and restricts operation ways to the single code "35".
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_FuMultOrder,

                ConfigType = ConfigType.FutuMultOrderPosiSumInfo,

                FatherConfigType = ConfigType.FutuMultOrderPosiSumInfo,

                GridParentName = "FutuMultOrderPosiSumInfoView",

                OperWayList = new string[] { "35" },

                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.AccountCode,
            };

            // Same two lists as FutuInvestCommandPosiInfoView; only the settings differ.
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
            // No null check here, so calling this before Init throws NullReferenceException.
            _newViewModel.Refresh();
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
