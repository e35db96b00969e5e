/*
 * Sizes a trade-command preview window to the screen's work area each time its data context
 * changes. The constructor wires the handler, and the handler reads the view model and a
 * trade-control setting to pick between two sizes.
 */
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Common;
using TradeBase.ProductSwitchNewTrade.ViewModel;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;

namespace TradeBase.ProductSwitchNewTrade.View
{
    public partial class ProductSwitchCommandPreView : LDWindowView
    {
        public ProductSwitchCommandPreView()
            : base()
        {
            InitializeComponent();
            // Sizing waits for a DataContext because the view model's IsAllDistribute flag decides
            // the layout.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ProductSwitchCommandPreView_DataContextChanged);
        }

        private void ProductSwitchCommandPreView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ProductSwitchCommandPreViewModel vm = this.DataContext as ProductSwitchCommandPreViewModel;
            bool IsDistributionSummary;
            // A missing context, or one of another type, is treated as a summary and gets the
            // full-size layout.
            if (vm != null)
                IsDistributionSummary = vm.IsAllDistribute;
            else
                IsDistributionSummary = true;

            // The setting defaults to 1 when absent. For a 1920x1040 work area, this gives
            // 1536x832.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.TradeCtrlCfg, "command_distribute_way", 1) == 1 || IsDistributionSummary)
            {
                double height = System.Windows.SystemParameters.WorkArea.Height ;
                double width = System.Windows.SystemParameters.WorkArea.Width ;
                this.Width = width * 0.8;
                this.Height = height*0.8;
            }
            else
            {
                // Only the height is set here, so the width stays at its existing value.
                double height = System.Windows.SystemParameters.WorkArea.Height;
                this.Height = height * 0.8;
            }
        }       
    }
}
