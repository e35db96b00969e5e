/*
 * Plugin view for the option client, exported through MEF and created per window. Init builds the
 * setup parameters with operation way "91" and the operator filter, creates the view model, makes
 * it the DataContext, attaches the grid and initializes it. F5Refresh and UnInit forward to the
 * view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// OptionCommSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "OptionCommSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionCommSumInfoView 
    {
        /// <summary>
        /// Set only in Init; F5Refresh and UnInit use it unchecked, so Init must have run first.
        /// </summary>
        private LDOptionCommSumInfoViewModel _newViewModel;
        public OptionCommSumInfoView()
        {
            InitializeComponent();
            Title = "指令汇总";
        }
        public override bool Init()
        {
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            param.ClientType = ClientType.CLIENT_TYPE_OPTION;
            param.ConfigType = ConfigType.CONFIG_OPTIONCOMMANDSUMINFO;
            param.FatherConfigType = ConfigType.CONFIG_OPTIONCOMMANDSUMINFO;
            param.GridParentName = "OptionCommSumInfoView";
            param.OperWayList = new[] { "91" };
            param.FilterType = FilterData.Operator;
            _newViewModel = new LDOptionCommSumInfoViewModel(param);

            DataContext = _newViewModel;
            //嵌套使用所需要的方法
            _newViewModel.SetRadGridView(stockCommandSumDataGrid);
            // The view model is initialized before the base Init, whose result is returned.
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
