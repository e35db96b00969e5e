/*
 * Target-direction command plugin. The constructor builds a ViewInitParam with Direction.TARGET
 * and the SwitchCommand config, creates the LDSwitchCommandViewModel, and binds the window and the
 * account ListView to it. It also wires two handlers for the balance input box. UnInit releases
 * the model before the base cleanup.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.SetParamDlg;
using TradeBase;
using Direction = WELVAVEX.Client.Commom.Enums.Direction;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.SwitchCommand
{   
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchCommandView : PluginBase
    {
        LDSwitchCommandViewModel NewViewModel;

        public SwitchCommandView()
        {
            InitializeComponent();

            this.Title = "指令下达";
            // IsLoadMore is a base plugin setting, turned on here but not in the basket views.
            IsLoadMore = true;

            ViewInitParam param = new ViewInitParam()
                {
                    ClientType = (ClientType)this.ClientType,
                    Config = ConfigType.SwitchCommand,
                    IsCommand = true,
                    Dir = Direction.TARGET,
                };
           
            NewViewModel = new LDSwitchCommandViewModel(param);

            this.DataContext = NewViewModel;

            ListView.DataContext = NewViewModel.AccountViewModel;//账户列表页

            // The handlers are attached after InitializeComponent, because the named controls
            // exist only after it runs.
            this.InputBanlanceCheck.GotFocus += new RoutedEventHandler(InputBanlanceCheck_GotFocus);

            this.RadioInputAmt.Checked += new RoutedEventHandler(RadioInputAmt_Checked);
          
        }

        void InputBanlanceCheck_GotFocus(object sender, RoutedEventArgs e)
        {
            InputBanlanceCheck.SelectAll();
        }

        /// <summary>
        /// Checking the amount radio enables the balance box, selects its text and moves focus
        /// there so the user can type over it. The event is marked handled only in that case.
        /// </summary>
        void RadioInputAmt_Checked(object sender, RoutedEventArgs e)
        {
            if (this.RadioInputAmt.IsChecked == true)
            {
                this.InputBanlanceCheck.IsEnabled = true;
                this.InputBanlanceCheck.SelectAll();
                this.InputBanlanceCheck.Focus();
                e.Handled = true;
            }
        }

        public override bool UnInit()
        {
            NewViewModel.UnInit();
            return base.UnInit();
        } 

      

    }

}
