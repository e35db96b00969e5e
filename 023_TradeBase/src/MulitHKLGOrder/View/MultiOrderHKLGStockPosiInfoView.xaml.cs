/*
 * Shows a stock position grid as an exported plugin. Init builds two integer lists: one holding 1,
 * the other holding the Account and ApplyUser entity type values. It passes both, with the grid
 * init parameter and a trailing 1, to the position view model. It then binds the view model, hands
 * it the holdings grid and initializes it. F5Refresh and UnInit forward to the view model created
 * in Init.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace TradeBase.MulitHKLGOrder.View
{
    /// <summary>
    /// 多账户下港股在基金合并模块下看到的账户持仓
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOrderHKLGStockPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    public partial class MultiOrderHKLGStockPosiInfoView : PluginBase
    {

        public MultiOrderHKLGStockPosiInfoView()
        {
            this.InitializeComponent();
            this.Title = "新港股持仓";
        }

        /// <summary>
        /// Null until Init assigns it; refresh and UnInit both rely on it.
        /// </summary>
        LDStockPosiInfoViewModel newViewModel;

        public override bool Init()
        {
            List<int> OperEntityPropertyList = new List<int>();
            OperEntityPropertyList.Add(1);

            List<int> OperEntityTypePropertyList = new List<int>();
            // The entity type list holds two values, in this order: Account, then ApplyUser.
            OperEntityTypePropertyList.Add((int)OperEntityTypeProperty.Account);
            OperEntityTypePropertyList.Add((int)OperEntityTypeProperty.ApplyUser);

            // ConfigType and FatherConfigType receive the same value here.
            newViewModel = new LDStockPosiInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.租赁会员,
                ConfigType = ConfigType.港股持仓界面,
                FatherConfigType = ConfigType.港股持仓界面,
                GridParentName = "MultiOrderHKLGStockPosiInfoView",
                FilterType = FilterData.FilterData_User
            }, OperEntityPropertyList, OperEntityTypePropertyList, 1);

            this.DataContext = newViewModel;

            // The grid is handed over before Init, as in the sibling grid views.
            newViewModel.SetRadGridView(this.stockHoldDataGrid);

            newViewModel.Init();

            return base.Init();
        }

        /// <summary>
        /// 插件界面F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
