/*
 * Order-list view plugin exported through MEF as a non-shared PluginBase part, so each import gets
 * its own view instance. Init builds and initializes its OptionCommExeShowViewModel and binds it
 * as DataContext; UnInit tears that view model down before calling the base class.
 */
#region 引用
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls.GridView;
using TradeBase.Option.Model;
#endregion

namespace TradeBase.Option.View
{
    /// <summary>
    /// 订单清单-执行层
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "OptionCommExeShowView")] //工具条
    [ExportMetadata("MenuNo", 0)] //二级菜单
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionCommExeShowView
    {
        /// <summary>
        /// 视图Modle
        /// </summary>
        private OptionCommExeShowViewModel _newViewModel;

        private bool first = false;
        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        public OptionCommExeShowView()
        {
            InitializeComponent();
            this.Title = "订单清单";
        }
        #endregion

        #region 接口实现

        /// <summary>
        /// Must run before UnInit, because UnInit calls _newViewModel.UnInit without a null check
        /// and would throw NullReferenceException on a view that was never initialized.
        /// </summary>
        public override bool Init()
        {
            //视图模型
            this._newViewModel = new OptionCommExeShowViewModel(
                 new BaseGridViewModelInitParam
                 {
                     ClientType = ClientType.DeskTop,
                     ConfigType = ConfigType.OptionLogic,
                     FatherConfigType = ConfigType.OptionLogic
                 }
                );
            _newViewModel.Init();
            // DataContext is set only after the view model's own Init, so bindings first see an
            // initialized model.
            this.DataContext = this._newViewModel;

            return base.Init();
        }

        public override bool UnInit()
        {
            this._newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion


    }


}
