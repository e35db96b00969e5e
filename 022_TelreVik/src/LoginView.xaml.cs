/*
 * Runs the login window. Init reads config.ini, wires the key, password and button handlers,
 * subscribes to the login-success event and records the installed and last client versions from
 * the update XML files. When the window loads on a first login, it starts an updater process. In
 * AutoUpdate mode 2 it first asks the trade server for a version and download address; in any
 * other mode it uses an address from ServerConfig.xml or the app settings. On a re-login it
 * instead fixes the account and shows the message it was given. The updater answers through
 * WM_COPYDATA, caught by the WindowProc hook, and an accepted update kills NSNotify, the other
 * TelreVik instances and this process. On login success the window closes with DialogResult true,
 * DiviNotify may be restarted, and the updater recorded in the shared AutoUpdatePro field is
 * killed.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using LDsdkDefineEx;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Connection;
namespace TelreVik
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : System.Windows.Window
    {
        /// <summary>
        /// 客户端自动更新进程信息
        /// </summary>
        PROCESS_INFORMATION AutoUpdatePro;

        /// <summary>
        /// 操作人员数据输入界面
        /// </summary>
        private LoginViewModel viewModel = new LoginViewModel();

        /// <summary>
        /// Update mode read from config.ini in Init. LoginView_Loaded treats 2 as "query the trade
        /// server, then start NewAutoUpdate.exe" and every other value as "start AutoUpdate.exe
        /// with the configured server address".
        /// </summary>
        private int AutoUpdate = 1;

        /// <summary>
        /// First-login constructor. bReLogin stays false, so LoginView_Loaded runs the auto-update
        /// path.
        /// </summary>
        public LoginView()
        {
            Init ();
            this.Activate();
        }
        /// <summary>
        /// Message shown by LoginView_Loaded on re-login, and only when it is not empty.
        /// </summary>
        private String strMsg;
        /// <summary>
        /// Set only by the constructor. When true, LoginView_Loaded skips auto-update and fixes the
        /// account to the current operator instead.
        /// </summary>
        private bool bReLogin = false;
        /// <summary>
        /// Re-login constructor. Setting the fields after Init is still in time, because they are
        /// only read in the Loaded handler, which runs once the window is shown.
        /// </summary>
        public LoginView(String sMsg)
        {
            Init();
            this.strMsg = sMsg;
            this.bReLogin = true;
            
        }
        #region 方法
        private void Init()
        {
            // Config values are read first: AutoUpdate is used later by LoginView_Loaded, and
            // IsTORRORENClient is used at the end of this method by GetTORRORENClientVersion. Any
            // TORRORENClient value other than 1 turns the flag off.
            IniFileHelp file = new IniFileHelp(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "config.ini"));
            this.AutoUpdate = file.GetInt32("trade", "AutoUpdateMode", 1);
            ConfigDataCenter.IsTORRORENClient = file.GetInt32("trade", "TORRORENClient", 0) == 1;



            // InitializeComponent must come before the wiring below, because combox, pwd,
            // checkcode, btnMin, btnClose and loginBtn are elements it creates.
            this.InitializeComponent();
            this.InitWindowEvents();
            this.Title = "资产管理交易终端";
            
            // LoginView_Loaded reads the DataContext back as LoginViewModel, so it has to be set
            // before the window loads.
            this.DataContext = viewModel;
            this.SourceInitialized += LoginView_SourceInitialized;
            combox.KeyDown += new KeyEventHandler(cbAccount_KeyDown);
            pwd.KeyDown += new KeyEventHandler(edPwd_KeyDown);
            // PasswordBox.Password is not a dependency property and cannot be bound, so each
            // change is pushed into the view model by hand.
            pwd.PasswordChanged += (s, e) => viewModel.PassWord = pwd.Password;
            checkcode.KeyDown += new KeyEventHandler(edCheckCode_KeyDown);

            this.Loaded += LoginView_Loaded;
            // Paired with Unsubscribe in OnClosed. With the default subscription option the
            // handler runs on the publisher's thread, which is why ProcesLoginSuccessed goes
            // through the Dispatcher.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<LoginSuccessEventArg>>().Subscribe(ProcesLoginSuccessed);

            // Version loading comes last; it only writes the view model and ConfigDataCenter and
            // does not touch the controls.
            GetTORRORENClientVersion();
            LoadClientVersion();
            LoadLastClientVersion();
        }

        private void LoadLastClientVersion()
        {
            try
            {
                // The relative file name is resolved against the process's current directory, not
                // the base directory used for config.ini. Any failure, such as a missing file or
                // bad XML, leaves Last_Client_version as it was and logs nothing.
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load("LastLiveUpdate.xml");
                var root = xDoc.DocumentElement;
                var files = root.GetElementsByTagName("Files");
                //客户端版本
                foreach (var node in files)
                {
                    // The break keeps only the first Files element. GetAttribute gives an empty
                    // string when SysVersion is absent.
                    var xete = (XmlElement)node;
                    viewModel.Last_Client_version = xete.GetAttribute("SysVersion");
                    break;
                }
            }
            catch (Exception)
            {
            }

        }


        private void LoadClientVersion()
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // Same reading as LoadLastClientVersion, but here a failure sets a placeholder and
                // the result is logged and published.
                xDoc.Load("LiveUpdate.xml");
                var root = xDoc.DocumentElement;
                var files = root.GetElementsByTagName("Files");
                //客户端版本
                foreach (var node in files)
                {
                    var xete = (XmlElement)node;
                    viewModel.Client_version = xete.GetAttribute("SysVersion");
                    break;
                }
            }
            catch (Exception)
            {
                // Fixed placeholder text that is both shown and logged when the file cannot be
                // read.
                viewModel.Client_version = "未知";
            }
            finally
            {
                // Runs after both success and failure, so ConfigDataCenter.ClientVersion always
                // gets a value. If the file parses but has no Files element, it gets whatever the
                // view model already held.
                LogHelper.Logger.Info("当前客户端版本:" + viewModel.Client_version);
                ConfigDataCenter.ClientVersion = viewModel.Client_version;
            }


        }
        #region 事件绑定
        protected override void OnClosed(EventArgs e)
        {
            // Removing with new delegate instances works because delegates compare equal by target
            // and method.
            this.SourceInitialized -= LoginView_SourceInitialized;
            combox.KeyDown -= new KeyEventHandler(cbAccount_KeyDown);
            pwd.KeyDown -= new KeyEventHandler(edPwd_KeyDown);
            checkcode.KeyDown -= new KeyEventHandler(edCheckCode_KeyDown);

            this.Loaded -= LoginView_Loaded;
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<LoginSuccessEventArg>>().Unsubscribe(ProcesLoginSuccessed);
        }
        /// <summary>
        /// 增加回车切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbAccount_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the account box moves on to the password box; Handled stops the key from
            // travelling further up the route.
            if (e.Key == Key.Enter)
            {
                pwd.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 验证码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void edPwd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // If the check-code row is visible, Enter moves to that box. Otherwise the login
                // starts at once and focus moves to the login button.
                if ((viewModel.IsValidCode == Visibility.Visible))
                {
                    checkcode.Focus();
                    e.Handled = true;
                }
                else
                {
                    viewModel.DoLogin();
                    this.loginBtn.Focus();
                    e.Handled = true;
                }
            }
        }

        private void edCheckCode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter in the check-code box is the last step and submits the login.
                loginBtn.Focus();
                viewModel.DoLogin();
                e.Handled = true;
            }
        }

        private void viewModel_RspPasswordError()
        {
            // Focuses and selects the password so that retyping replaces it.
            pwd.Focus();
            pwd.SelectAll();
        }

        #endregion
        #region 自动更新

        /// <summary>
        /// 获取显示器信息
        /// </summary>
        /// <param name="hMonitor"></param>
        /// <param name="lpmi"></param>
        /// <returns></returns> 
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Called in WmGetMinMaxInfo with flag 2, which returns the nearest monitor even when the
        /// window lies off-screen.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// 获取更新和文件下载服务器
        /// </summary>
        /// <returns></returns>
        private string GetUpdateServer()
        {
            // Stays empty if the XML cannot be loaded or has no site attribute, which triggers the
            // app-settings fallback below.
            string downLoadPath = "";
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerAddressConfig\\ServerConfig.xml"));
                var root = xDoc.DocumentElement;
                var files = root.GetElementsByTagName("update_server");
                if (files != null)
                {
                    // The loop has no break, so the last update_server element's site wins.
                    foreach (var node in files)
                    {
                        var xete = (XmlElement)node;
                        downLoadPath = xete.GetAttribute("site");
                    }
                }

            }
            catch (Exception)
            {

            }
            if (string.IsNullOrEmpty(downLoadPath))
            {
                // bool.Parse throws when istraderclient is absent or not a boolean, and this line
                // is outside the try. downLoadPath is null if that setting is missing.
                bool bte = bool.Parse(ConfigurationManager.AppSettings["istraderclient"]);
                downLoadPath = ConfigurationManager.AppSettings["downLoadPath"];
            }
            return downLoadPath;



        }



        /// <summary>
        /// 获取定制客户端版本信息
        /// </summary>
        private void GetTORRORENClientVersion()
        {
            // Fire and forget: the process is neither waited on nor checked for an exit code, and
            // a failed start is only logged.
            if (ConfigDataCenter.IsTORRORENClient)
            {
                // With a null application name, CreateProcess takes the program from the first
                // token of the command line and searches for it by the Windows rules, starting
                // with the executable's own directory.
                string commandLine = string.Format("TORRORENClientVersion.exe");
                STARTUPINFO sTARTUPINFO = new STARTUPINFO();
                PROCESS_INFORMATION pROCESS_INFORMATION = new PROCESS_INFORMATION();
                if (!CreateProcess(null, new StringBuilder(commandLine), null, null, false, 0, null, null, ref sTARTUPINFO, ref pROCESS_INFORMATION))
                {
                    LogHelper.Logger.Error("示范证券获取客户端版本出错");
                }
            }
        }
        /// <summary>
        /// 界面加载完成后处理，主要是软件自动更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginView_Loaded(object sender, RoutedEventArgs e)
        {

            // A returning user whose account is already filled in starts in the password box.
            if (!string.IsNullOrEmpty((this.DataContext as LoginViewModel).UserNo))
            {
                System.Windows.Input.Keyboard.Focus(pwd);
            }

            if (!bReLogin)
            {
                if (this.AutoUpdate == 2)
                {
                    (this.DataContext as LoginViewModel).InitConn();
                    CConnectionIAdapter pConnAdapter = new CConnectionIAdapter("trade");
                    // The adapter is named from the view model's UUID plus "trade". Any nonzero
                    // result from Connect ends the update attempt with only a log entry.
                    pConnAdapter.Create((this.DataContext as LoginViewModel).IntUUID.ToString() + "trade");
                    if (pConnAdapter.Connect(10000) != 0)
                    {
                        LogHelper.Logger.Error("pubL.3.303连接服务器失败");
                    }
                    else
                    {

                        // The request carries fixed values: zeros, empty strings, the function id
                        // repeated in tag 1674, and 1 in tag 2096.
                        LDFastMessageAdapter msgSend = new LDFastMessageAdapter("pubL.3.303",0);
                        msgSend.SetInt32(1194, 0);
                        msgSend.SetInt32(1192, 0);
                        msgSend.SetString(1197,"");
                        msgSend.SetString(1181, "");
                        msgSend.SetString(1180, "");
                        msgSend.SetString(1190, "");
                        msgSend.SetString(1184, "");
                        msgSend.SetInt32(1169, 0);
                        msgSend.SetString(1674, "pubL.3.303");
                        msgSend.SetInt32(2096, 1);

                        LDFastMessageAdapter msgReceive = null;
                        // msgReceive stays null when no reply arrives. The send message is freed
                        // right after; the reply is freed on the branches below.
                        pConnAdapter.SendAndReceive("pubL.3.303",
                            msgSend, ref msgReceive, 5000);
                        msgSend.FreeMsg();
                        msgSend = null;

                        if (msgReceive == null)
                        {
                            LogHelper.Logger.Error("pubL.3.303获取客户端自动更新信息失败");
                        }
                        else if (msgReceive.GetString(1359) != "0")
                        {
                            // Any status string in tag 1359 other than "0" counts as failure; tags
                            // 1359, 1365 and 1361 are logged together.
                            LogHelper.Logger.Error("pubL.3.303获取客户端自动更新信息失败，" + msgReceive.GetString(1359) + ";" + msgReceive.GetString(1365) + ";" + msgReceive.GetString(1361));
                        }
                        else
                        {
                            // Only the first parsed row is used. An empty or null result frees the
                            // reply and starts no updater.
                            List<FuncpubL_3_303Model> infos = WELVAVEX.Client.Contract.Base.GetFuncpubL_3_303Models(new WELVAVEX.Client.Contract.ReqBaseDTO(), msgReceive);
                            if (infos == null || infos.Count == 0)
                            {
                                if (msgReceive != null)
                                {
                                    msgReceive.FreeMsg();
                                    msgReceive = null;
                                }
                            }
                            else
                            {
                                // Both values are copied out before FreeMsg releases the reply
                                // they came from.
                                string client_version = infos[0].client_version;
                                string dnload_addr = infos[0].dnload_addr;
                                if (msgReceive != null)
                                {
                                    msgReceive.FreeMsg();
                                    msgReceive = null;
                                }
                                pConnAdapter.Dispose();


                                // NSNotify is killed before the updater starts.
                                KillNSNotifyProcess();

                                IntPtr pIntPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                                // Passes the current process id and this window's handle, the same
                                // window whose hook handles WM_COPYDATA in DoUpdate. The address
                                // and version are quoted, so a version such as 1.2 3 arrives as
                                // the single argument "1.2 3".
                                string commandLine = string.Format("NewAutoUpdate.exe  procid={0} whand={1} downloadaddr={2} version={3}",
                                    System.Diagnostics.Process.GetCurrentProcess().Id,
                                    pIntPtr,
                                    QuoteCommandLineValue(dnload_addr),
                                    QuoteCommandLineValue(client_version)
                                    );
                                STARTUPINFO sTARTUPINFO = new STARTUPINFO();
                                AutoUpdatePro = new PROCESS_INFORMATION();
                                if (!CreateProcess(null, new StringBuilder(commandLine), null, null, false, 0, null, null, ref sTARTUPINFO, ref AutoUpdatePro))
                                {
                                    // -1 marks a failed start, so KillAutoUpdateProces skips it.
                                    AutoUpdatePro.dwProcessId = -1;
                                }
                            }
                        }
                    }
                }
                else
                {
                    string downLoadPath = this.GetUpdateServer();
                    KillNSNotifyProcess();

                    IntPtr pIntPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                    // In this path procid carries the window handle, the same address fills both
                    // updateaddr and downloadaddr, and the address is not quoted, unlike the mode
                    // 2 path.
                    string commandLine = string.Format("AutoUpdate.exe  procid={0} updateaddr={1} downloadaddr={2}", pIntPtr, downLoadPath, downLoadPath);
                    STARTUPINFO sTARTUPINFO = new STARTUPINFO();
                    AutoUpdatePro = new PROCESS_INFORMATION();
                    if (!CreateProcess(null, new StringBuilder(commandLine), null, null, false, 0, null, null, ref sTARTUPINFO, ref AutoUpdatePro))
                    {
                        AutoUpdatePro.dwProcessId = -1;
                    }
                }
                
            }
            else
            {
                // Re-login: the account is taken from the operator already logged in and the box
                // is disabled. Only the message, if any, is shown, and no updater starts.
                viewModel.UserNo = OperatorManager.Instance.GetOperatorInfo().OperatorAccount.ToString();
                combox.IsEnabled = false;
                if (!string.IsNullOrEmpty(strMsg))
                {
                    viewModel.Alert(strMsg);
                }
            }
        }
        /// <summary>
        /// 按Windows命令行规则为参数值加引号，使其作为单个参数传递
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string QuoteCommandLineValue(string value)
        {
            // Null becomes an empty string, and an empty string is returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value ?? string.Empty;
            // A value with no whitespace or quote, such as 1.0.5, needs no quoting and is returned
            // as it is.
            if (value.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
                return value;
            StringBuilder sb = new StringBuilder("\"");
            // Counts the current run of backslashes. They stay single unless a quote follows,
            // where the Windows argument parser needs them doubled.
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // A run before a quote is doubled plus one escape. For a\"b the single
                    // backslash becomes three, giving a\\\"b, which parses back to a\"b.
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            // A trailing run is doubled so the closing quote is not escaped: C:\my dir\ becomes
            // "C:\my dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        #region 自动更新COPY帮助类
        /// <summary>
        /// 
        /// </summary>
        private struct COPYDATASTRUCT
        {
            /// <summary>
            /// 
            /// </summary>
            public IntPtr PtrdwData;
            /// <summary>
            /// 
            /// </summary>
            public int cbData;
            /// <summary>
            /// 
            /// </summary>
            public IntPtr lpData;
        }
        /// <summary>
        /// 
        /// </summary>
        private struct CProcessCommunicationStruct
        {
            /// <summary>
            /// 
            /// </summary>
            public int m_dwCommunicationType;
            /// <summary>
            /// 
            /// </summary>
            public int m_uDataResult;
        }
        /// <summary>
        /// 
        /// </summary>

        private enum eProcessCommunicationOperation : int
        {
            /// <summary>
            /// 
            /// </summary>
            eProcessCommunicationOperation_update = 1,
        }
        /// <summary>
        /// 
        /// </summary>
        private enum eProcessCommunicationResult : int
        {
            /// <summary>
            /// 
            /// </summary>
            eProcessCommunicationResult_unavilable = 0,
            /// <summary>
            /// 
            /// </summary>
            eProcessCommunicationResult_accepted = 1,
            /// <summary>
            /// 
            /// </summary>
            eProcessCommunicationResult_denied = 2,
            /// <summary>
            /// 
            /// </summary>
            eProcessCommunicationResult_error = 4
        }
        #region API结构定义

        /// <summary>
        /// 
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SECURITY_ATTRIBUTES
        {
            /// <summary>
            /// 
            /// </summary>
            public int nLength;
            /// <summary>
            /// 
            /// </summary>
            public string lpSecurityDescriptor;
            /// <summary>
            /// 
            /// </summary>
            public bool bInheritHandle;
        }
        /// <summary>
        /// 
        /// </summary>
        public struct PROCESS_INFORMATION
        {
            /// <summary>
            /// 
            /// </summary>
            public IntPtr hProcess;
            /// <summary>
            /// 
            /// </summary>
            public IntPtr hThread;
            /// <summary>
            /// 
            /// </summary>
            public int dwProcessId;
            /// <summary>
            /// 
            /// </summary>
            public int dwThreadId;
        }
        /// <summary>
        /// 
        /// </summary>
        public struct STARTUPINFO
        {
            /// <summary>
            /// 
            /// </summary>
            public int cb;
            /// <summary>
            /// 
            /// </summary>
            public string lpReserved;
            /// <summary>
            /// 
            /// </summary>
            public string lpDesktop;
            /// <summary>
            /// 
            /// </summary>
            public int lpTitle;
            /// <summary>
            /// 
            /// </summary>
            public int dwX;
            /// <summary>
            /// 
            /// </summary>
            public int dwY;
            /// <summary>
            /// 
            /// </summary>
            public int dwXSize;
            /// <summary>
            /// 
            /// </summary>
            public int dwYSize;
            /// <summary>
            /// 
            /// </summary>
            public int dwXCountChars;
            /// <summary>
            /// 
            /// </summary>
            public int dwYCountChars;
            /// <summary>
            /// 
            /// </summary>
            public int dwFillAttribute;
            /// <summary>
            /// 
            /// </summary>
            public int dwFlags;
            /// <summary>
            /// 
            /// </summary>
            public int wShowWindow;
            /// <summary>
            /// 
            /// </summary>
            public int cbReserved2;
            /// <summary>
            /// 
            /// </summary>
            public byte lpReserved2;
            /// <summary>
            /// 
            /// </summary>
            public IntPtr hStdInput;
            /// <summary>
            /// 
            /// </summary>
            public IntPtr hStdOutput;
            /// <summary>
            /// 
            /// </summary>
            public IntPtr hStdError;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="lpApplicationName"></param>
        /// <param name="lpCommandLine"></param>
        /// <param name="lpProcessAttributes"></param>
        /// <param name="lpThreadAttributes"></param>
        /// <param name="bInheritHandles"></param>
        /// <param name="dwCreationFlags"></param>
        /// <param name="lpEnvironment"></param>
        /// <param name="lpCurrentDirectory"></param>
        /// <param name="lpStartupInfo"></param>
        /// <param name="lpProcessInformation"></param>
        /// <returns></returns>

        [DllImport("Kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern bool CreateProcess(StringBuilder lpApplicationName, StringBuilder lpCommandLine
            , SECURITY_ATTRIBUTES lpProcessAttributes, SECURITY_ATTRIBUTES lpThreadAttributes,
            bool bInheritHandles, int dwCreationFlags, StringBuilder lpEnvironment, StringBuilder lpCurrentDirectory,
            ref STARTUPINFO lpStartupInfo, ref PROCESS_INFORMATION lpProcessInformation);
        #endregion
        #endregion
        #region 鼠标事件
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the button and bounds checks
            // before it. Together they let the user move the window by dragging inside it.
            base.OnMouseLeftButtonDown(e);
            System.Windows.Point p = e.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (p.X >= 0 && p.X < this.ActualWidth && p.Y >= 0 && p.Y < this.ActualHeight)
                {
                    this.DragMove();
                }
            }
        }


        #region 窗口Msg监视
        private void InitWindowEvents()
        {
            btnMin.Click += (s, e) =>
            {
                // The minimise button minimises this window.
                this.WindowState = System.Windows.WindowState.Minimized;
            };

            btnClose.Click += (s, e) =>
            {
                // Releases the shared configuration connection before closing the application's
                // main window.
                LoginViewModel.ConfigConnection.Release();
                System.Windows.Application.Current.MainWindow.Close();
            };
        }

        private void LoginView_SourceInitialized(object sender, EventArgs e)
        {
            // The window handle exists only from SourceInitialized on, so the message hook can be
            // added no earlier than here.
            IntPtr pIntPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            System.Windows.Interop.HwndSource.FromHwnd(pIntPtr).AddHook(WindowProc);
        }
        #endregion

        /// <summary>
        /// 登录成功后关闭登录窗口
        /// </summary>
        /// <param name="obj"></param>
        private void ProcesLoginSuccessed(LoginSuccessEventArg obj)
        {
            // Invoke is synchronous, so the window is closed before the notifier and updater steps
            // below. Setting DialogResult is only allowed on a window shown with ShowDialog.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.DialogResult = true;
                this.Close();
            }));
            // Starts DiviNotify if it is configured, then stops any updater this window started.
            DoStartDiviNotify();
            KillAutoUpdateProces();
        }

        /// <summary>
        /// 关闭自动更新进程
        /// </summary>
        private void KillAutoUpdateProces()
        {
            // The id is 0 when no updater was launched (the struct keeps its default, for example
            // on re-login) and -1 when CreateProcess failed.
            if (AutoUpdatePro.dwProcessId <= 0)
                return;
            // Matches by the id recorded from CreateProcess and kills only the first match.
            Process[] processes = Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                if (processes[i].Id == AutoUpdatePro.dwProcessId)
                {
                    processes[i].Kill();
                    break;
                }
            }
        }

        #region Msg操作
        /// <summary>
        /// Win32 message ids checked in WindowProc.
        /// </summary>
        private const int WM_GETMINMAXINFO = 0x0024;
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The hook is static, so the window handle and lParam are its only inputs.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            //  Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);

                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;

                // Positions are relative to the monitor. Example: a 1920x1080 monitor at the
                // origin with a 40-pixel taskbar on the left has work left = 40, which gives
                // ptMaxPosition (40, 0) and ptMaxSize 1880x1080.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
            }
            // Writes the changed struct back into lParam, which Windows reads after the hook
            // returns.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        /// <summary>
        /// 更新消息
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        private static void DoUpdate(IntPtr hwnd, IntPtr lParam)
        {
            // Two reads: first the COPYDATASTRUCT at lParam, then the two-int payload its lpData
            // points to.
            COPYDATASTRUCT objCopyData = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            CProcessCommunicationStruct instance = (CProcessCommunicationStruct)Marshal.PtrToStructure(objCopyData.lpData, typeof(CProcessCommunicationStruct));
            //确认进程根据内存通信结果判断是否退出
            if (instance.m_dwCommunicationType == (int)eProcessCommunicationOperation.eProcessCommunicationOperation_update)
            {
                // Only an update message with the accepted result acts. Every other type or
                // result, including denied and error, is ignored and the process keeps running.
                if (instance.m_uDataResult == (int)eProcessCommunicationResult.eProcessCommunicationResult_accepted)
                {
                    KillNSNotifyProcess();
                    KillOtherProcess();
                    // The other processes go first, then this one; Kill ends it at once without
                    // running close handlers.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// 内存消息处理
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_GETMINMAXINFO is marked handled. WM_COPYDATA is left unhandled so WPF still
            // processes it. The hook always returns zero.
            switch (msg)
            {
                case WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case WM_COPYDATA:
                    DoUpdate(hwnd, lParam);
                    break;
            }

            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// 杀掉其他客户端进程
        /// </summary>
        private static void KillOtherProcess()
        {

            // Every TelreVik process except the current one is killed. Because the try wraps the
            // whole loop, the first failing Kill stops the remaining ones.
            int pid = System.Diagnostics.Process.GetCurrentProcess().Id;
            System.Diagnostics.Process[] qrProcesses = System.Diagnostics.Process.GetProcessesByName("TelreVik");
            try
            {
                foreach (System.Diagnostics.Process p in qrProcesses)
                {
                    if (p.Id != pid)
                        p.Kill();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("关闭其他客户端进程失败", ex);
            }
        }
        /// <summary>
        /// 打新进程关闭
        /// </summary>
        private static void KillNSNotifyProcess()
        {
            // Every NSNotify process is killed. As above, one failing Kill ends the loop and is
            // logged.
            Process[] qrProcesses = Process.GetProcessesByName("NSNotify");
            try
            {
                foreach (Process p in qrProcesses)
                {
                    p.Kill();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("关闭打新进程失败", ex);
            }
        }
        /// <summary>
        /// 启动申购进程
        /// </summary>
        private void DoStartIPONotify()
        {
            // Off unless the client config sets IsNotifyIPO.
            var isNotify = ConfigCenter.Instance.GetConfigBool(ConfigType.CLIENTCONFIG, "IsNotifyIPO", false);
            if (!isNotify)
                return;
            Process startMNICProcess = null;
            try
            {
                //然后启动打新进程
                var op = OperatorManager.Instance.GetOperatorInfo();
                // Existing instances are killed first, so only the one started with the current
                // account keeps running.
                Process[] qrProcess = Process.GetProcessesByName("NSNotify");
                try
                {
                    foreach (Process p in qrProcess)
                    {
                        p.Kill();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("关闭打新进程失败", ex);
                }
                startMNICProcess = new Process();
                // Arguments are SETACCT, the company number, the account and the decrypted
                // password, separated by spaces.
                startMNICProcess.StartInfo.Arguments = string.Format("SETACCT {0} {1} {2}", op.CommonDTO.opor_co_no, op.OperatorAccount, PasswordEncryptHelper.DecryptAES(op.OperatorPwd));
                startMNICProcess.StartInfo.FileName = "NSNotify.exe";
                startMNICProcess.Start();
            }
            catch (Exception ex)
            {
                // A failed start is logged at Debug level and does not affect the login.
                LogHelper.Logger.Debug("启动打新提醒gui失败", ex);
            }
        }
        private void DoStartDiviNotify()
        {
            // Same steps as DoStartIPONotify, but gated on IsNotifyDivi and applied to
            // DiviNotify.exe.
            var isNotify = ConfigCenter.Instance.GetConfigBool(ConfigType.CLIENTCONFIG, "IsNotifyDivi", false);
            if (!isNotify)
                return;
            Process startMNICProcess = null;
            try
            {
                //然后启动分红送股提醒进程
                var op = OperatorManager.Instance.GetOperatorInfo();
                Process[] qrProcess = Process.GetProcessesByName("DiviNotify");
                try
                {
                    foreach (Process p in qrProcess)
                    {
                        p.Kill();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("关闭分红送股提醒进程失败", ex);
                }
                startMNICProcess = new Process();
                startMNICProcess.StartInfo.Arguments = string.Format("SETACCT {0} {1} {2}", op.CommonDTO.opor_co_no, op.OperatorAccount, PasswordEncryptHelper.DecryptAES(op.OperatorPwd));
                startMNICProcess.StartInfo.FileName = "DiviNotify.exe";
                startMNICProcess.Start();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Debug("启动分红送股提醒gui失败", ex);
            }
        }




        #endregion
        #endregion
        #endregion

        private void LoginView_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // PreviewKeyDown tunnels, so it runs before the KeyDown handlers of the child controls
            // and moves focus to the login button on any Enter.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                System.Windows.Input.Keyboard.Focus(loginBtn);
            }
        }

        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Text containing anything other than digits is rejected; Handled keeps it out of the
            // box.
            if (!isNumberic(e.Text))
            {
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }
        public static bool isNumberic(string _string)
        {
            // Null or empty input is false; for example "12" is true and "1a" is false.
            if (string.IsNullOrEmpty(_string))
                return false;
            foreach (char c in _string)
            {
                // char.IsDigit accepts any Unicode decimal digit, so full-width digits also pass.
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
