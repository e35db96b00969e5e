/*
 * Shows the quote table panel: Init creates its view model from a client type and config type and
 * makes it the DataContext. UnInit releases the view model, then the base class.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;

namespace TradeBase.Option.View
{
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "MultiOptionCommTView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class MultiOptionCommTView
    {
        #region 构造函数

        public MultiOptionCommTView()
        {
            InitializeComponent();
            Title = "报价表";
        }
        #endregion

        MultiOptionTViewModel _newViewModel;
        #region override

        public override bool Init()
        {
            // Only assigned here, so UnInit depends on Init having run first; otherwise
            // _newViewModel is null.
            _newViewModel = new MultiOptionTViewModel(ClientType.MultiOptionCommTView, ConfigType.MultiOptionCommTViewConfig);
            DataContext = _newViewModel;
            return base.Init();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion

    }
}
