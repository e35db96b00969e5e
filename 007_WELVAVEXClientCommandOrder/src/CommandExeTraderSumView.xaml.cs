/*
 * Shows a trade summary grid for command orders as a MEF plugin, with a new instance created for
 * each import. The view model is created in Init rather than in the constructor. It is configured
 * for the CommandOrder client with the CommandOrderTradingSum config and the order plug-in filter.
 * It is then set as the data context, given the grid, initialised, and told to use a default
 * grouping. F5Refresh and UnInit simply forward to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.CommandOrder;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.GridViewPlugin;
using Telerik.Windows.Controls;
using LDsdkDefineEx;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", @"CommandExeTraderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CommandExeTraderSumView : PluginBase
    {
        #region Fields

        /// <summary>
        /// Stays null until Init runs. Both F5Refresh and UnInit dereference it, so they depend on
        /// Init having been called first.
        /// </summary>
        private LDTradeSumViewModel _newViewModel;
        #endregion

        public CommandExeTraderSumView()
        {
            InitializeComponent();
            this.Title = "新指令成交汇总";
        }

      public override bool Init()
        {
            _newViewModel = new LDTradeSumViewModel(
                new BaseGridViewModelInitParam {
                    ClientType = WELVAVEX.Client.Commom.Enums.ClientType.CommandOrder,
                    ConfigType = WELVAVEX.Client.DataCenter.ConfigType.CommandOrderTradingSum,
                    FatherConfigType = WELVAVEX.Client.DataCenter.ConfigType.CommandOrderTradingSum,
                    GridParentName = "CommandExeTraderSumView",
                    OperWayList = OrderOperKindConstType.CommandOrderView,
                    FilterType = FilterData.OrderPlugInFilter
                }
               );
            DataContext = this._newViewModel;
            // The grid is attached before the view model's Init is called, so the grid is already
            // set when that initialisation runs.
            _newViewModel.SetRadGridView(Mygridview);
            _newViewModel.Init();

            // 设置默认的合计方式
            _newViewModel.SetSumType("账户+代码+方向+方式");

            // The view model is fully set up before the base plugin's Init result is returned.
            return base.Init();
        }

        public override void F5Refresh()
        {
            // If Init has not run yet, _newViewModel is null and this call throws a
            // NullReferenceException.
            this._newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            this._newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
