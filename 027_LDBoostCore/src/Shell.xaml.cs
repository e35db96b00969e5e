using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;

namespace LD.BoostCore
{
    /// <summary>
    /// The main window: the menu region on the left, the work room in the middle, the signed-in
    /// operator and the clock in the status bar. Bootstapper takes it from the container and
    /// shows it after the login.
    /// </summary>
    [Export]
    public partial class Shell : Window
    {
        private readonly DispatcherTimer clock = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public Shell()
        {
            InitializeComponent();
            this.clock.Tick += (s, e) => this.ShowTime();
            // Hidden windows (dialogs, the login) would keep the process alive after the shell
            // closes.
            // The screens stop work (save their layouts) before the program exits.
            this.Closing += (s, e) => EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Publish(new StopWorkEventArg());
            this.Closed += (s, e) => Application.Current.Shutdown();
        }

        /// <summary>
        /// Shows the signed-in operator and starts the clock of the status bar.
        /// </summary>
        public void StartDataTime()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            this.operatorText.Text = op == null ? string.Empty : "操作员：" + op.OperatorAccount;
            this.ShowTime();
            this.clock.Start();
        }

        private void ShowTime()
        {
            this.timeText.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            var view = new SysSettingView();
            view.Owner = this;
            view.ShowDialog();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
