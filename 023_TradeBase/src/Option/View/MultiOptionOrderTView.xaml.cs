/*
 * Implements the option quote table panel as a plugin. Init builds a MultiOptionTViewModel from
 * client type 97 and config type 1195, cast to their enums, and sets it as the DataContext. No
 * separate Init call is made on the view model. UnInit releases the view model and then calls the
 * base. The field is null until Init, so UnInit depends on Init having run.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Contract;

namespace TradeBase.Option.View
{
    /// <summary>
    /// MultiOptionOrderTView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOptionOrderTView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOptionOrderTView : PluginBase
    {
        private const int OptionClientType = 97;
        private const int OptionConfigType = 1195;

        private MultiOptionTViewModel _newViewModel;

        public MultiOptionOrderTView()
        {
            this.InitializeComponent();
            this.Title = "报价表";
        }

        public override bool Init()
        {
            // A new view model is created on each Init call, replacing any earlier one without
            // releasing it here.
            _newViewModel = new MultiOptionTViewModel((ClientType)OptionClientType, (ConfigType)OptionConfigType);
            this.DataContext = _newViewModel;
            return base.Init();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
