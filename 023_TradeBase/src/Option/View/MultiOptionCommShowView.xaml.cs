/*
 * Shows the instruction list panel. Init, not the constructor, builds the grid view model from a
 * parameter object naming the client and config types, initialises it and sets it as DataContext.
 * UnInit releases the view model before the base class.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace TradeBase.Option.View
{
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "MultiOptionCommShowView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class MultiOptionCommShowView
    {
        #region 构造函数

        public MultiOptionCommShowView()
        {
            InitializeComponent();
            Title = "指令清单";
        }

        #endregion
        #region 自定义变量
        private MultiOptionShowViewModel _newViewModel;
        bool first = false;
        #endregion
        #region override
        public override bool Init()
        {
            // Uses the same client and config types as the quote table view.
            var instanceParam = new WELVAVEX.Client.GridViewPlugin.BaseGridViewModelInitParam
            {
                ClientType = ClientType.MultiOptionCommTView,
                ConfigType = ConfigType.MultiOptionCommTViewConfig,
                FatherConfigType = ConfigType.MultiOptionCommTViewConfig,
            };
            _newViewModel = new MultiOptionShowViewModel(instanceParam);
            _newViewModel.Init();
            DataContext = _newViewModel;
            return base.Init();
        }

        public override bool UnInit()
        {
            ((ViewModelBase)_newViewModel).UnInit();
            // Assumes Init ran, since _newViewModel is only assigned there.
            return base.UnInit();
        }
        #endregion
    }
}
