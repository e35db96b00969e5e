/*
 * Implements the order list panel as a grid plugin. Init, not the constructor, creates a
 * MultiOptionShowViewModel from client type 97 and config type 1195, which are cast to their
 * enums. The parent config type uses the same value. Init then initialises the view model, makes
 * it the DataContext and calls the base Init. UnInit releases the view model before calling the
 * base, which relies on Init having run first, because the field stays null until then.
 */
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;

namespace TradeBase.Option.View
{
    /// <summary>
    /// MultiOptionOrderShowView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOptionOrderShowView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOptionOrderShowView : PluginBase
    {
        /// <summary>
        /// Both numbers are cast to the enum types in Init. The same pair is used by the quote
        /// table view.
        /// </summary>
        private const int OptionClientType = 97;
        private const int OptionConfigType = 1195;

        private MultiOptionShowViewModel _newViewModel;
        bool first = false;
        public MultiOptionOrderShowView()
        {
            this.InitializeComponent();
            this.Title = "订单清单";
        }

        public override bool Init()
        {
            _newViewModel = new MultiOptionShowViewModel( new BaseGridViewModelInitParam()
            {
                ClientType = (global::WELVAVEX.Client.Commom.Enums.ClientType)OptionClientType,
                ConfigType = (global::WELVAVEX.Client.DataCenter.ConfigType)OptionConfigType,
                FatherConfigType = (global::WELVAVEX.Client.DataCenter.ConfigType)OptionConfigType //因为独一无二，不需要父类配置
            });
            // The view model is initialised before it becomes the DataContext, so bindings attach
            // to a prepared model.
            _newViewModel.Init();
            this.DataContext = _newViewModel;
            return base.Init();
        }
        public override bool UnInit()
        {
            ((ViewModelBase)_newViewModel).UnInit();
            return base.UnInit();
        }
    }
}
