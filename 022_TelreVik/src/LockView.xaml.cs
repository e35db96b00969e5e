/*
 * Shows a lock window that asks the current operator for a password and closes with true once an
 * unlock succeeds. The window creates its own LockViewModel, fills in the operator account and
 * client version, and copies the password box text into the view model on every change. Pressing
 * Enter in the password box, or the bound unlock button, runs the view model's unlock. A
 * successful unlock comes back as an event aggregator message, which this window subscribes to
 * while it is open.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Telerik.Windows.Controls;

namespace TelreVik
{
    /// <summary>
    /// LockView.xaml 的交互逻辑
    /// </summary>
    public partial class LockView : Window
    {
        private LockViewModel viewModel = new LockViewModel();

        public LockView()
        {
            Init();
            this.Activate();
        }

        private void Init()
        {
            // Must run first, because the handlers below attach to btnMin, btnClose and pwd, which
            // it creates.
            InitializeComponent();
            LoadClientVersion();
            btnMin.Click += (s, e) =>
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            };

            btnClose.Click += (s, e) =>
            {
                // Closing here reports false to the caller of ShowDialog; setting DialogResult on
                // a window that was not shown as a dialog throws.
                this.DialogResult = false;
                this.Close();
            };
            this.Title = "资产管理交易终端";
            this.DataContext = viewModel;
            this.Closed += LockView_Closed;
            pwd.KeyDown += edPwd_KeyDown;
            // PasswordBox.Password cannot be bound, so every change is copied into the view model;
            // this keeps PassWord current for the Enter handler.
            pwd.PasswordChanged += (s, e) => viewModel.PassWord = pwd.Password;
            // The subscription lasts until the Closed handler removes it.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.UnLockSuccessEventArg>>().Subscribe(ProcesUnLockSuccessed);
            viewModel.UserNo = OperatorManager.Instance.GetOperatorInfo().OperatorAccount.ToString();
            
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point point = e.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove starts only when the press lies inside the window's bounds and the left
                // button is still down, because DragMove throws otherwise.
                if (point.X >= 0 && point.X < this.ActualWidth && point.Y >= 0 && point.Y < this.ActualHeight)
                    this.DragMove();
            }
        }
       
        private void LockView_Closed(object sender, EventArgs e)
        {
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<UnLockSuccessEventArg>>().Unsubscribe(ProcesUnLockSuccessed);
        }
        /// <summary>
        /// 处理键盘回车解锁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void edPwd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Calls the view model directly, since the command binding is not involved when
                // Enter is pressed in the password box.
                viewModel.DoUnLock();
                //设置焦点
                unLockBtn.Focus();
                //去掉此输入
                e.Handled = true;
            }
        }
        /// <summary>
        /// 处理解锁成功事件
        /// </summary>
        /// <param name="args"></param>
        private void ProcesUnLockSuccessed(WELVAVEX.Client.Commom.EventArgs.UnLockSuccessEventArg args)
        {
            // Runs on the window's dispatcher, so DialogResult and Close happen on its UI thread
            // whatever thread published the message.
            Dispatcher.Invoke(new Action(() =>
            {
                DialogResult = true;
                this.Close();
            }));
        }
        /// <summary>
        /// 在LiveUpdate.xml获取版本号
        /// </summary>
        private void LoadClientVersion()
        {
            //在LiveUpdate.xml获取版本号
            try
            {
                // The relative file name resolves against the current working directory. Only the
                // first Files element's SysVersion attribute is used, and any load or parse error
                // leaves Client_version unchanged.
                XmlDocument doc = new XmlDocument();
                doc.Load("LiveUpdate.xml");
                XmlElement root = doc.DocumentElement;
                XmlNodeList updates = root.GetElementsByTagName("Files");
                foreach (XmlElement pnode in updates)
                {
                    viewModel.Client_version = pnode.GetAttribute("SysVersion");
                    break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
