/*
 * Shows spot deal information as a plugin exported through MEF, with a new view and view model per
 * request. The constructor hands the grid to the view model, then binds it, and UnInit releases
 * that view model before the base teardown.
 */
using WELVAVEX.Client.TradingInfo;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Util;
using System.Windows.Threading;
using System.Timers;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.FuturesSpot
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotSpotDealInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]   //每次创建新实例
    /// <summary>
    /// 成交信息    
    /// </summary>
    public partial class FutuSpotSpotDealInfoView : PluginBase
    {
        //初始化ViewModel
        FutuSpotSpotDealInfoViewModel viewModel = new FutuSpotSpotDealInfoViewModel();
        /// <summary>
        /// 构造函数
        /// </summary>
        public FutuSpotSpotDealInfoView()
        {
            InitializeComponent();
            // The view model receives the grid before DataContext is set, so it already holds the
            // grid when bindings first resolve.
            this.viewModel.SetRadGridView(this.gridview);
            this.DataContext = viewModel;
            this.Title = "现货成交信息";
        }
        /// <summary>
        /// 关闭界面 
        /// </summary>
        /// <returns></returns> 
        public override bool UnInit()
        {
            ((LDViewModelBase)viewModel).UnInit();
            // The view model is released first, and the base teardown's result is then returned
            // unchanged.
            return base.UnInit();
        }
    }
}
