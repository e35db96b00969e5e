/*
 * Hosts the futures and spot hedge command entry form as a non-shared plugin backed by a
 * FutuAndStockCommandExeViewModel, which is bound as its DataContext. Besides binding, the
 * code-behind sets up keyboard movement along a fixed chain of five inputs: futures quantity,
 * futures price, spot quantity, spot price type and the OK button. Tab, Down and Return step
 * forward along the chain and Up steps back; other keys pass through untouched. UnInit hands
 * teardown to the view model.
 */
using System.Windows;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.CommandOrder
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;


    /// <summary>
    /// FutuAndStockCommandExeView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase)),
     ExportMetadata("PluginName", "FutuAndStockCommandExeView"),
     ExportMetadata("MenuNo", 0),
     PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuAndStockCommandExeView : PluginBase
    {
        /// <summary>
        /// Created with the view, so it already exists for the DataContext assignment in the
        /// constructor and for UnInit.
        /// </summary>
        readonly private FutuAndStockCommandExeViewModel viewModel = new FutuAndStockCommandExeViewModel();

        public FutuAndStockCommandExeView()
        {
            InitializeComponent();
            this.DataContext = viewModel;
            this.Title = "期现对冲指令交易";
            // Focus starts on the futures quantity, the head of the navigation chain.
            this.numFutuNum.Focus();
            this.numFutuNum.PreviewKeyDown += NumFutuNum_PreviewKeyDown;
            this.numFutuPrice.PreviewKeyDown += NumFutuPrice_PreviewKeyDown;
            this.numSpotNum.PreviewKeyDown += NumSpotNum_PreviewKeyDown;
            this.cmbSpotPriceType.PreviewKeyDown += CmbSpotPriceType_PreviewKeyDown;
            this.btnOK.PreviewKeyDown += BtnOK_PreviewKeyDown;
        }
        
        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }

        /// <summary>
        /// Both branches move to the futures price, so on this first field Up also goes forward.
        /// Marking the key handled stops its default handling, so Tab does not also move focus by
        /// the normal tab order.
        /// </summary>
        private void NumFutuNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.numFutuPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numFutuPrice.Focus();
                e.Handled = true;
            }
            else
            {
                // do nothing
                return;
            }
        }

        private void NumFutuPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.numSpotNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numFutuNum.Focus();
                e.Handled = true;
            }
            else
            {
                // do nothing
            }
        } 

        /// <summary>
        /// From spot quantity, a forward key moves to the price type combo box and Up goes back to
        /// the futures price.
        /// </summary>
        private void NumSpotNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.cmbSpotPriceType.Focus(); 
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numFutuPrice.Focus();
                e.Handled = true;
            }
            else
            {
                // do nothing
            }
        }

        private void CmbSpotPriceType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numSpotNum.Focus();
                e.Handled = true;
            }
            else
            {
                // do nothing
            }
        }

        /// <summary>
        /// At the end of the chain, Tab, Down and Return keep focus on the OK button and are
        /// consumed, so these keys cannot move focus off it; Up returns to the spot price type box.
        /// </summary>
        private void BtnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.cmbSpotPriceType.Focus();
                e.Handled = true;
            }
            else
            {
                // do nothing
            }
        }
    }
}
