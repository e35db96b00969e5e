/*
 * A Prism MEF bootstrapper that builds the composition catalog, shows the login dialog before the
 * main shell, and handles screen locking and reconnecting. InitializeShell captures the UI
 * dispatcher. Lock and Connect_DisEnabled later post their work to that dispatcher, so both depend
 * on InitializeShell having run first. Lock hides the shell and its child windows and shows
 * LockView modally; after unlock it restores the windows and publishes ReStartAutoLockEventArg so
 * App restarts its idle timers. Cancelling the lock or login dialog shuts the application down.
 * After login, CheckIsNeedChangePWD posts last-login details and checks password expiry.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using LD.BoostCore;
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.MefExtensions;
using System.IO;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using System.Windows.Controls.Primitives;
using WELVAVEX.Client.Contract;
using System.Windows.Threading;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Microsoft.Practices.Prism;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.EventArgs;
using System.Linq;
using Msg = WELVAVEX.Client.Contract.DataContract.Message;
using Reply = WELVAVEX.Client.Contract.DataContract.Reply;
using WELVAVEX.Client.Connection;
using System.Windows;
using WELVAVEX.Client.Contract.DataContract.BaseModel;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.Model;
namespace TelreVik
{
    public class Bootstapper : MefBootstrapper
    {
        /// <summary>
        /// UI dispatcher captured in InitializeShell; Lock and Connect_DisEnabled queue their
        /// window work on it.
        /// </summary>
        Dispatcher dispatcher;
        public Bootstapper()
            : base()
        {
            // Theme and localization are set in the constructor, before Run creates any window, so
            // the login view created in InitializeShell already uses them.
            StyleManager.ApplicationTheme = new Windows8Theme();
           
           //设置登录界面皮肤
            OperatorManager.Instance.LoadTheme();
            LocalizationManager.Manager = new WELVAVEX.Client.Commom.Helper.RadLocalizationManager();
        }

        /// <summary>
        /// 创建Shell壳,(真正Shell位于BoostCore.Shell.cs文件中)
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject CreateShell()
        {
            // Resolves the exported Shell from the MEF container; its assembly is added to the
            // catalog in ConfigureAggregateCatalog.
            return Container.GetExportedValue<global::LD.BoostCore.Shell>();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        protected override void InitializeShell()
        {
            base.InitializeShell();

            //初始化窗口管理器
            WELVAVEX.ClientPlugin.WindowShower.Instance.Init();

            // InitializeShell runs during App.OnStartup on the UI thread, so this captures the UI
            // dispatcher.
            this.dispatcher = Dispatcher.CurrentDispatcher;

            var login = new LoginView();
            Application.Current.MainWindow = login;
            // The login view is made MainWindow and shown modally. Only a true dialog result
            // continues; anything else shuts the application down.
            if (Application.Current.MainWindow.ShowDialog() == true)
            {
                // Subscribes to the trade connection's disabled event so that a dropped connection
                // leads to Connect_DisEnabled and a fresh login.
                var op = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
                if (op != null)
                {
                    ((ConnectionManager)op.TradeConnect).OnDisEnabled += Connect_DisEnabled;//初始化连接中断事件
                }

                // The shell becomes MainWindow only after a successful login.
                Application.Current.MainWindow = Shell as Window;
                (Application.Current.MainWindow as Shell).StartDataTime();

                if (Application.Current.MainWindow != null)
                {
                    //登录成功后 主界面的显示
                    Application.Current.MainWindow.Show();
                    // Runs after Show so that any password dialog can use the visible shell as its
                    // owner.
                    CheckIsNeedChangePWD();
                }
            }
            else
            {
                Application.Current.Shutdown();
            }
        }
        
        #region 锁屏控制
        /// <summary>
        /// 锁屏
        /// </summary>
        public void Lock()
        {
            // The lock is queued on the UI dispatcher and acts only when the shell is MainWindow,
            // so a request that arrives while a login or lock view is open does nothing.
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (Application.Current.MainWindow == Shell as Window)//如果当前界面为主界面
                {
                    // -1 means no child window needed special handling; otherwise these hold the
                    // index and hash code of the window whose Owner assignment threw.
                    int oldHashCode = -1;
                    int MainHashCode = -1;
                    string login = OperatorManager.Instance.GetOperatorInfo().OperatorAccount;
                    Window oldMain = Application.Current.MainWindow;//保存解锁后要显示的窗口
                    oldMain.Hide();
                    //查看子窗口是否有打开的是否接受命令窗口，弹窗如果子窗口要显示窗口则将新的窗口一定要设置下面的Owner属性
                    for (int i = 1; i < Application.Current.Windows.Count; i++)
                    {
                        try
                        {
                            //判断是否绑定了Owner属性
                            if (Application.Current.Windows[i].Owner != null)
                            {
                                // Child windows that have an owner are re-pointed at the shell. A
                                // window whose Owner assignment throws is recorded in the catch
                                // block, and only the last such window is kept.
                                Application.Current.Windows[i].Owner = oldMain;
                            }

                        }
                        catch {
                            oldHashCode = i;
                            MainHashCode = Application.Current.Windows[i].GetHashCode();
                        }
                        finally
                        {
                            //隐藏子窗口
                            Application.Current.Windows[i].Hide();
                        }
                    }
                    // The screens stop work (save their layouts) before the lock screen shows.
                    EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Publish(new StopWorkEventArg());
                    // ShowDialog blocks inside this queued action until the lock view closes.
                    LockView lockview = new LockView();
                    Application.Current.MainWindow = lockview;
                    if (Application.Current.MainWindow.ShowDialog() == true)
                    {
                        
                        Application.Current.MainWindow = oldMain;
                        Application.Current.MainWindow.Show();
                        //初始化计时器
                        EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ReStartAutoLockEventArg>>().Publish(new ReStartAutoLockEventArg()); //程序重启后重新计算锁机
                        for (int i = 1; i < Application.Current.Windows.Count; i++)
                        {
                            // The recorded window is skipped here because it is reopened modally
                            // further down.
                            if (oldHashCode !=i)
                            {
                                Application.Current.Windows[i].Show();
                            }
                            
                        }
                        //将单子窗口类下的“button按钮”事件移除
                        if (oldHashCode != -1)
                        {
                            // The hash code confirms the same window is still at the recorded
                            // index; if it is not, the loop below searches all windows for that
                            // hash code.
                            if (MainHashCode == Application.Current.Windows[oldHashCode].GetHashCode())
                            {
                                List<Button> list = Application.Current.Windows[oldHashCode].ChildrenOfType<Button>().ToList();
                                for (int i = 0; i < list.Count(); i++)
                                {
                                    if (list[i].IsCancel)
                                    {
                                        // Removing the handler before adding it keeps one Cancel
                                        // handler on the button even across repeated locks.
                                        list[i].Click -= ButtonCancel_Click;
                                        list[i].Click += ButtonCancel_Click;
                                    }
                                }
                                // Reopened with ShowDialog, because ButtonCancel_Click sets
                                // DialogResult, which WPF allows only on a window shown modally.
                                Application.Current.Windows[oldHashCode].ShowDialog();
                            }
                            else
                            {
                                //突然关闭程序导致主窗体被覆盖
                                for (int i = 1; i < Application.Current.Windows.Count; i++)
                                {
                                    if (MainHashCode == Application.Current.Windows[i].GetHashCode())
                                    {
                                        List<Button> list = Application.Current.Windows[i].ChildrenOfType<Button>().ToList();
                                        for (int j = 0; j < list.Count(); j++)
                                        {
                                            if (list[j].IsCancel)
                                            {
                                                list[j].Click -= ButtonCancel_Click;
                                                list[j].Click += ButtonCancel_Click;
                                            }
                                        }
                                        Application.Current.Windows[i].ShowDialog();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // If the lock view does not return true, the application is shut down
                        // rather than left unlocked.
                        Application.Current.Shutdown();
                    }
                }
            }));
        }

        /// <summary>
        /// Walks the Parent chain from the clicked button up to the root element, which must be a
        /// Window. It then sets DialogResult to false and closes that window.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement FE = (System.Windows.Controls.Button)sender;
           
            while (FE.Parent != null)
            {
                FE = (FrameworkElement)(FE.Parent);
            }
            ((Window)FE).DialogResult=false;
            ((Window)FE).Close();
        }
        
        private void CheckIsNeedChangePWD()
        {
            //初始化主窗体展示登录IP、登录时间
            if (OperatorManager.Instance.GetOperatorInfo() != null)
            {
                Operator oper = OperatorManager.Instance.GetOperatorInfo();
                // The format "0000/00/00" inserts slashes into an eight-digit yyyyMMdd number;
                // TimeToString turns the HHmmss login time into hh:mm:ss.
                string CenterInfo = "最近一次登日期：" + oper.LastLoginDate.ToString("0000/00/00") + "\r\n"
                                    + "最近一次登时间：" + TimeToString(oper.LastLoginTime) + "\r\n"
                                    + "最近一次登IP：" + oper.LastLoginIp + "\r\n"
                                    + "最近一次登Mac：" + oper.LastLoginMac + "\r\n"
                                    + "预留信息：" + oper.OperatorName + "\r\n"
                                    + "其他信息：" + oper.LastOperInfo;
                MessageLogCenter.Instance.AddErrorMessage(CenterInfo, 0, 0, null, null, false);
                
            }

            // Runs only when IsPBSystem is true and PasswordDate holds a positive yyyyMMdd number.
            if (ConfigDataCenter.IsPBSystem && ConfigDataCenter.PasswordDate > 0)
            {
                // Splits the yyyyMMdd digits: dividing by 10000 gives the year, dividing by 100
                // and taking the remainder mod 100 gives the month, and mod 100 gives the day. A
                // value that is not a real calendar date makes the DateTime constructor throw.
                DateTime time = new DateTime(ConfigDataCenter.PasswordDate / 10000, ConfigDataCenter.PasswordDate / 100 % 100, ConfigDataCenter.PasswordDate % 100, 0, 0, 0);
                TimeSpan timespan =  time- DateTime.Now.Date;
                // Counts whole days from today's midnight. From 1 to 7 days gives a countdown
                // warning, 0 gives a warns-today message, a negative value forces the change
                // dialog, and more than 7 does nothing.
                if (timespan.Days>0 && timespan.Days<=7)
                {
                    string CenterInfo = "密码将于"+ timespan.Days+"日后到期，请及时进行修改以免影响使用！";
                    MessageLogCenter.Instance.AddErrorMessage(CenterInfo, 0, 0, null, null, false);
                }
                else if (timespan.Days==0)
                {
                    string CenterInfo = "密码将于今日到期，请及时进行修改以免影响使用！";
                    MessageLogCenter.Instance.AddErrorMessage(CenterInfo, 0, 0, null, null, false);
                }
                else if(timespan.Days<0)
                {
                    //初始化修改密码窗体 
                    LD.BoostCore.SysSettingView syssetting = new LD.BoostCore.SysSettingView();
                    // The dialog is owned by the shell, which CheckIsNeedChangePWD's caller has
                    // already shown.
                    syssetting.Owner = (ContentControl)Application.Current.MainWindow;
                    syssetting.ShowDialog();
                    if (syssetting.DialogResult != true)
                    {
                        ((LD.BoostCore.SysSettingViewModel)syssetting.DataContext).Alert("检测到密码已过期，需修改密码之后才能正常登录！");
                    }
                    // Whether or not the dialog was confirmed, background threads are stopped,
                    // TelreVik.exe is started from the current working directory, and this
                    // instance shuts down.
                    string Path = Directory.GetCurrentDirectory();
                    WELVAVEX.Client.Commom.ClientThread.StopAllThread();
                    System.Diagnostics.Process.Start(Path + "\\TelreVik.exe"); //子进程
                    Application.Current.Shutdown();

                }
            }
        }
       
        /// <summary>
        /// Queues on the UI dispatcher, hides the current main window, and shows a login view
        /// carrying the disconnect message. A successful re-login restores the hidden window;
        /// anything else shuts the application down.
        /// </summary>
        private void Connect_DisEnabled(string strMsg)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
            LoginView login = new LoginView(strMsg);
            Window oldMain = Application.Current.MainWindow;//保存解锁后要显示的窗口
            oldMain.Hide();
            Application.Current.MainWindow = login;
            if (Application.Current.MainWindow.ShowDialog() == true)
            {
                Application.Current.MainWindow = oldMain;
                Application.Current.MainWindow.Show();
            }
            else
            {
                Application.Current.Shutdown();
            }
            }));
        }
        /// <summary>
        /// Pads an HHmmss integer to hh:mm:ss. For example, 93005 gives "0" + "9:30:05" =
        /// "09:30:05", 530 gives "00:0" + "5:30" = "00:05:30", and 7 gives "00:00:07".
        /// </summary>
        string TimeToString(int time)
        {
            if (time > 99999)
            {
                return time.ToString("00:00:00");
            }
            else if (time > 9999)
            {
                return "0" + time.ToString("0:00:00");
            }
            else if (time > 999)
            {
                return "00:" + time.ToString("00:00");
            }
            else if (time > 99)
            {
                return "00:0" + time.ToString("0:00");
            }
            else if (time > 9)
            {
                return "00:00:" + time.ToString();
            }
            else
            {
                return "00:00:0" + time.ToString();
            }
        }
        #endregion


        /// <summary>
        /// 配置需要合成的部分
        /// 在这个方法中你可以用许多种方式来选择或创建你应用程序的目录。最简单的交易是一个包目录
        /// 包含一个对你的共同项目的引用
        /// </summary>
        protected override void ConfigureAggregateCatalog()
        {
            // Adds the shell, bootstrapper, behavior, navigation and work-room assemblies so the
            // container can find their MEF exports, including the Shell resolved in CreateShell.
            base.ConfigureAggregateCatalog();
            //加入共用的模块
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(global::LD.BoostCore.Shell).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(global::TelreVik.Bootstapper).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(global::WELVAVEX.Client.Commom.Behavior.AutoPopulateExportedViewsBehavior).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(global::WELVAVEX.Client.Navigation.MenuModule).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(global::WELVAVEX.Client.WorkRoom.WorkRoomModule).Assembly));
        }

        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {

            var factory = base.ConfigureDefaultRegionBehaviors();

            // Registers the auto-populate behavior under its key for every region, unless that key
            // is already present.
            factory.AddIfMissing("AutoPopulateExportedViewsBehavior", typeof(WELVAVEX.Client.Commom.Behavior.AutoPopulateExportedViewsBehavior));

            return factory;
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            // ConfigurationModuleCatalog reads the list of modules to load from the application
            // configuration file.
            return new ConfigurationModuleCatalog();
        }
    }
}
