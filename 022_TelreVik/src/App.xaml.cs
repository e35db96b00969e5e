/*
 * Runs the WPF application object: it starts the bootstrapper, catches unhandled UI-thread
 * exceptions, and drives an auto-lock that calls Bootstapper.Lock. Two dispatcher timers share the
 * lock state. While the app is active, a one-second timer counts consecutive ticks with an
 * unchanged cursor position. While it is deactivated, a second timer fires after the configured
 * number of minutes. StartAutoLock reads the WorkTable settings and re-arms both timers; it runs
 * at startup and again whenever a ReStartAutoLockEventArg is published, which Lock does after a
 * successful unlock.
 */
using System;
using System.Windows;
using System.IO;
using LD.BoostCore;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.EventArgs;
using System.Timers;
using System.Runtime.InteropServices;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract.DataContract;
using System.Windows.Threading;
using WELVAVEX.Client.Contract.DataContract.BaseModel;
using WELVAVEX.ClientPlugin;

namespace TelreVik
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Last sampled cursor position; HaveUsedTo compares each new sample against it and
        /// replaces it when the cursor has moved.
        /// </summary>
        private Point mousePosition;
        /// <summary>
        /// Created in OnStartup; both timer handlers call Lock on it, so they must not fire before
        /// startup has run.
        /// </summary>
        private Bootstapper bootstapper;//引导句
        private System.Windows.Threading.DispatcherTimer mousePositionTimer = new System.Windows.Threading.DispatcherTimer();//检测鼠标
        /// <summary>
        /// Consecutive one-second ticks with no cursor movement; reaching time * 60 triggers the
        /// lock.
        /// </summary>
        private int checkCount = 0;//计数
        private System.Windows.Threading.DispatcherTimer deactivatedTimer = new System.Windows.Threading.DispatcherTimer();//系统失去激活事件
        /// <summary>
        /// Auto-lock delay in minutes; StartAutoLock raises it to at least 1 when auto-lock is
        /// enabled.
        /// </summary>
        private int time;

        public App()
        {
            // Routes exceptions thrown on the UI dispatcher to the handler below instead of
            // letting them end the process.
            DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);           
        }

        #region EventHandler
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
                LogHelper.Logger.Error(e.Exception.Message + "\r\n" + e.Exception.ToString());
                // The isTipSysError app setting decides whether extra exception details are logged
                // and a message box is shown.
                if ((Boolean.Parse(System.Configuration.ConfigurationManager.AppSettings["isTipSysError"])))
                {
                    LogHelper.Logger.Error(e.Exception.Source + "\n" + e.Exception.StackTrace + "\n" + e.Exception.TargetSite);

                    System.Windows.MessageBox.Show("我们很抱歉，当前应用程序遇到一些问题，该操作已经终止，请进行重试，如果问题继续存在，请联系客服人员." + Environment.NewLine + e.Exception.Message, "系统错误", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }     
            KillNotifyProcess();
            // Marking the exception handled keeps the application running after the failed
            // operation.
            e.Handled = true;
        }
        #endregion

        //启动程序集时加载
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            bootstapper = new Bootstapper();//引导句
            // Run builds the container and shell, and InitializeShell inside it shows the login
            // dialog modally, so the lines below run only after that dialog closes.
            bootstapper.Run();

            // Lock publishes this event after each unlock, so the subscription restarts the idle
            // timers every time the user unlocks.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ReStartAutoLockEventArg>>().Subscribe(StartAutoLock);//程序解锁后重新计时锁定
            StartAutoLock(null);//启动程序开始锁定
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Replaces both timer fields with fresh, unstarted instances and clears the idle count
            // before ending the notification processes.
            mousePositionTimer = new System.Windows.Threading.DispatcherTimer();//检测鼠标
            deactivatedTimer = new System.Windows.Threading.DispatcherTimer();//系统失去激活事件
            checkCount = 0;//计数
            KillNotifyProcess();
        }

        #region 自动锁机相关
        /// <summary>
        /// （重新）启动自动锁机计时
        /// </summary>
        /// <param name="args"></param>
        public void StartAutoLock(ReStartAutoLockEventArg args)
        {
            // Passes 1 and false as the defaults for the delay and the on/off flag; args is never
            // read, so OnStartup can call this with null.
            time = ConfigCenter.Instance.GetConfigInt(ConfigType.WorkTable, "AutoLockTime", 1);
            bool beUse = ConfigCenter.Instance.GetConfigBool(ConfigType.WorkTable, "IsAutoLock", false);
            if (!beUse)
            {
                // With auto-lock off, both timers are detached and stopped; the activation
                // handlers also check the flag, so the timers stay idle.
                mousePositionTimer.Tick -= new EventHandler(MousePositionTimedEvent);
                deactivatedTimer.Tick -= new EventHandler(deactivatedTimer_Tick);
                mousePositionTimer.Stop();
                deactivatedTimer.Stop();
                checkCount = 0;
            }
            else
            {
                // Removing each handler before adding it keeps exactly one handler per timer, even
                // though this method runs again after every unlock.
                mousePositionTimer.Tick -= new EventHandler(MousePositionTimedEvent);
                deactivatedTimer.Tick -= new EventHandler(deactivatedTimer_Tick);
                mousePositionTimer.Tick += new EventHandler(MousePositionTimedEvent);
                deactivatedTimer.Tick += new EventHandler(deactivatedTimer_Tick);

                // A configured value of 0 or less becomes 1 minute.
                time = time < 1 ? 1 : time;
                checkCount = 0;
                // Takes a baseline sample so that the first tick compares against the cursor
                // position at the moment the timers are armed.
                mousePosition = GetMousePoint();
                mousePositionTimer.Interval = new TimeSpan(0, 0, 1);//一秒检测一次
                mousePositionTimer.Start();
                // Sets only the interval: for example, time 5 gives 300 seconds. This timer is
                // started by Application_Deactivated, not here.
                deactivatedTimer.Interval = new TimeSpan(0, 0, time * 60);
            }
        }
        /// <summary>
        /// With time 5, the lock is requested after 300 consecutive ticks with the cursor still,
        /// and any movement resets the count to 0. The timer is stopped before locking so it does
        /// not keep counting behind the lock screen; StartAutoLock restarts it after unlock.
        /// </summary>
        private void MousePositionTimedEvent(object sender, EventArgs e)
        {
            if (!HaveUsedTo())
            {
                //鼠标没有动
                checkCount++;
                if (checkCount == time * 60)
                {
                    checkCount = 0;
                    mousePositionTimer.Stop();
                    bootstapper.Lock();
                    LogHelper.Logger.Debug(time.ToString() + "分钟鼠标未动，自动锁定！");
                    
                }
            }
            else
            {
                checkCount = 0;
            }
        }
        private void deactivatedTimer_Tick(object sender, EventArgs e)
        {
            // The current clock time as an HHmmss integer: 10:15:30 becomes 101530.
            int iTime = int.Parse(DateTime.Now.ToString("HHmmss"));
            Operator info = OperatorManager.Instance.GetOperatorInfo();
            if (info != null)
            {
                // The login time is treated on the same HHmmss scale: 101530 − 101445 = 85, which
                // is under 100, so the lock is skipped. The timer keeps running and fires again
                // after another full interval.
                if (iTime - info.LoginTime >= 0 && iTime - info.LoginTime < 100)
                {
                    LogHelper.Logger.Debug("登录未超过1分钟便触发了锁定！");
                    return;
                }
            }
            // Stopping first keeps this timer from requesting the lock again while the lock screen
            // is open.
            deactivatedTimer.Stop();//失去激活自动锁定
            bootstapper.Lock();
            LogHelper.Logger.Debug(time.ToString() + "分钟程序未激活，自动锁定！");
        }
        //程序被激活
        private void Application_Activated(object sender, EventArgs e)
        {
            // On activation, cursor polling resumes and the deactivation countdown is cancelled.
            // checkCount is not reset, so idle ticks counted before deactivation carry over unless
            // the cursor has moved.
            bool beUse = ConfigCenter.Instance.GetConfigBool(ConfigType.WorkTable, "IsAutoLock", false);
            if (beUse)
            {
                mousePositionTimer.Start();//启动检测鼠标
                deactivatedTimer.Stop();
            }
        }
        //程序被隐藏或失去激活状态
        private void Application_Deactivated(object sender, EventArgs e)
        {
            // On deactivation, idle counting pauses and the countdown of time minutes set in
            // StartAutoLock begins.
            bool beUse = ConfigCenter.Instance.GetConfigBool(ConfigType.WorkTable, "IsAutoLock", false);
            if (beUse)
            {
                mousePositionTimer.Stop();//将自动锁机计时停止
                deactivatedTimer.Start();
            }
        }

        /// <summary>
        /// 检测鼠标是否动过
        /// </summary>
        /// <returns></returns>
        private bool HaveUsedTo()
        {
            // Uses exact equality, so a one-pixel move counts as use and becomes the new baseline.
            Point newMousePosition = GetMousePoint();
            if (newMousePosition == mousePosition)
            {
                return false;
            }
            else
            {
                mousePosition = newMousePosition;
                return true;
            }
        }
        /// <summary>
        /// Two ints in declaration order, matching the layout of the Win32 POINT structure that
        /// GetCursorPos fills with screen coordinates.
        /// </summary>
        private struct MPoint
        {
            public int X;
            public int Y;

            public MPoint(int x, int y)
            {
                X = x;
                Y = y;
            }
        };
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetCursorPos(out MPoint mpt);
        //获得鼠标位置
        public Point GetMousePoint()
        {
            MPoint mp;
            GetCursorPos(out mp);
            Point retMp = new Point(mp.X, mp.Y);
            return retMp;
        }
        #endregion

        #region MyCode
        /// <summary>
        /// Directories are deleted recursively together with their contents; any other path is
        /// deleted as a single file.
        /// </summary>
        public void DeleteFile(string path)
        {
            FileAttributes attr = File.GetAttributes(path);
            if (attr == FileAttributes.Directory)
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            else
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
        }

        /// <summary>
        /// Combining a single segment yields that segment, so this is the application base
        /// directory.
        /// </summary>
        private static readonly string rootDir = Path.Combine(new string[] { AppDomain.CurrentDomain.BaseDirectory });

        /// <summary>
        /// 关闭消息通知进程
        /// </summary>
        private void KillNotifyProcess()
        {
            // Each process name has its own try block, so a failure finding or ending one process
            // does not stop the other; errors are ignored. Only the first process found for each
            // name is ended.
            try
            {
                //DiviNotify.exe进程为2.0消息通知
                System.Diagnostics.Process[] divi = System.Diagnostics.Process.GetProcessesByName("DiviNotify");
                if (divi != null && divi.Length > 0)
                {
                    divi[0].Kill();
                }
            }
            catch
            { }
            try
            {
                //NSNotify.exe进程为3.0消息通知
                System.Diagnostics.Process[] ns = System.Diagnostics.Process.GetProcessesByName("NSNotify");
                if (ns != null && ns.Length > 0)
                {
                    ns[0].Kill();
                }
            }
            catch
            { }
        }
        #endregion
    }
}
