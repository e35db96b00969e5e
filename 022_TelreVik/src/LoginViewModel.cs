/*
 * Runs a WPF login screen. On construction it copies the trade, hq and futuhq sections of
 * config.ini into trade1, hq1 and futuhq1 and loads the static configuration adapter, then on a
 * background task builds a captcha image and restores the remembered accounts. DoLogin checks the
 * input on the UI thread. On a work dispatcher it then connects, runs a native integrity check,
 * logs in, starts the quote connections and runs a ProgramInitializer whose OnEnded callback
 * either finishes startup or reports the error. Remembered accounts live in both users and
 * OldUsers and are saved to OldUsers.txt as one comma-separated line.
 */
using LD.BoostCore;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using System.Threading;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter;
using System.Threading.Tasks;

namespace TelreVik
{
    public class LoginViewModel : LDViewModelBase
    {
        /// <summary>
        /// The native check is called only from YHPBMD5Check, with the configured address and port.
        /// msg is passed by reference with a size of 0, and only a return value of 2 counts as a
        /// pass.
        /// </summary>
        [DllImport(@"libMD5.dll", EntryPoint = "CheckFileMD5", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int YHMD5(string addr, int port, ref string msg, int size);
        /// <summary>
        /// One adapter is shared by every instance because the field is static. DoSetServerAddress
        /// releases it and replaces it, and Load must run on it before Init.
        /// </summary>
        public static CConfigIAdapter ConfigConnection = new CConfigIAdapter();
        /// <summary>
        /// Generated once per view model. Its string form is the identifier passed to DoConnection,
        /// to the login call and to both quote connection Init calls, and it is logged as SubName.
        /// </summary>
        public ulong IntUUID;
        private int pluginID;
        private readonly string configName = ConfigurationManager.AppSettings["configName"];
        /// <summary>
        /// Read from trade/AutoUpdateMode with a default of 1. A value of 2 shows the captcha from
        /// the start and skips the background ConfigConnection.Init.
        /// </summary>
        private int _autoUpdateMode = 1;
        AutoResetEvent resetEvent = new AutoResetEvent(false);
        private const string OldUsersSaveFileName = "OldUsers.txt";
        private const string exelogSaveFileName = "exelog.txt";
        //本地验证码
        private string currentCheckCode;
        /// <summary>
        /// Set only when the quote Init returns true, so a later login attempt retries only a
        /// connection that has not yet succeeded. Instance_OnEnded reads it to log a quote
        /// connection error.
        /// </summary>
        bool isMarketConnected = false;
        bool isFutuMarketConnected = false;
        /// <summary>
        /// In-memory copy of the remembered accounts that SaveOldUsers writes. DoDeletAccount keeps
        /// it in step with OldUsers.
        /// </summary>
        List<string> users = new List<string>();
        bool isConnected = false;
        private bool isloading = true;
        public LoginViewModel()
        {
            IniFileHelp ini = new IniFileHelp(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini"));

            IntUUID = ToolUtils.GenerateIntID();
            pluginID = CalculateHelper.GetPluginId();

            string info = DeviceInfo.GetDeviceInfo();
            Logger.Info(info);
            Logger.Info("SubName:" + IntUUID);

            // Copies each key of trade into trade1 and then forces trade1/main to 1. hq and futuhq
            // are mirrored the same way without that extra key. Keys that exist only in a target
            // section are left alone.
            List<KeyValuePair<string, string>> list = ini.GetSectionValuesAsList("trade");
            foreach (var item in list)
            {
                ini.WriteValue("trade1", item.Key, item.Value);
            }

            ini.WriteValue("trade1", "main", 1);

            list = ini.GetSectionValuesAsList("hq");
            foreach (var item in list)
            {
                ini.WriteValue("hq1", item.Key, item.Value);
            }

            list = ini.GetSectionValuesAsList("futuhq");
            foreach (var item in list)
            {
                ini.WriteValue("futuhq1", item.Key, item.Value);
            }

            ConfigConnection.Load(configName);

            _autoUpdateMode = ini.GetInt32("trade", "AutoUpdateMode", 1);
            // Mode 2 shows the captcha from the first attempt and moves the loading indicator's
            // top margin from 98 to 219 to make room.
            if (_autoUpdateMode == 2)
            {
                IsValidCode = Visibility.Visible;
                LoadingMargin = new Thickness(17, 219, 0, 0);
            }
            Site = ini.GetString("trade", "Site", "");
            WELVAVEX.Client.Commom.ConfigDataCenter.Site = Site;
            // The site is stored in ConfigDataCenter.Site before publishing, so subscribers to
            // SiteChangeEventArg can read the new value.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<SiteChangeEventArg>>().Publish(new SiteChangeEventArg());

            if (_autoUpdateMode != 2)
            {
                Task.Run(() =>
                {
                    ConfigConnection.Init();
                });
            }

            // CreateValidCode and GetOldUsers set bound properties from this thread-pool task, not
            // from the UI thread.
            Task.Run(() =>
            {
                CreateValidCode();
                //放到外面后界面打开慢，放到里面，界面打开快，因为ConfigConnection.Init()投入时间3秒左右。
                GetOldUsers();
                GetClientConfig();
            });
        }

        public void InitConn()
        {
            ConfigConnection.Init();
        }


        /// <summary>
        /// Runs opposite to IsBusy: DoLogin sets it false when an attempt starts, and every failure
        /// path sets it back to true.
        /// </summary>
        public bool IsLoading
        {
            get { return isloading; }
            set { SetProperty(ref isloading, value); }
        }



        private string client_version;



        public string Client_version
        {
            get { return client_version; }
            set { SetProperty(ref client_version, value); }
        }

        private string site;
        public string Site
        {
            get { return site; }
            set { SetProperty(ref site, value); }
        }

        private string last_client_version;

        public string Last_Client_version
        {
            get { return last_client_version; }
            set { SetProperty(ref last_client_version, value); }
        }


        private string userNo;
        public string UserNo
        {
            get { return userNo; }
            set
            {
                SetProperty(ref userNo, value);
            }
        }
        private string passWord;



        public string PassWord
        {
            get { return passWord; }
            set { SetProperty(ref passWord, value); }
        }



        private string checkCode;
        private BitmapFrame validCodelImg;
        /// <summary>
        /// Stays collapsed until AutoUpdateMode is 2 or a login fails with the password-mismatch
        /// message. Verify only checks the captcha while this is Visible.
        /// </summary>
        private Visibility isValidCode = Visibility.Collapsed;
        private Thickness loadingMargin = new Thickness(17, 98, 0, 0);

        public Visibility IsValidCode
        {
            get { return isValidCode; }
            set { SetProperty(ref isValidCode, value); }
        }

        public Thickness LoadingMargin
        {
            get { return loadingMargin; }
            set { SetProperty(ref loadingMargin, value); }
        }

        public string CheckCode
        {
            get { return checkCode; }
            set { SetProperty(ref checkCode, value); }
        }

        public BitmapFrame ValidCodelImg
        {
            get { return validCodelImg; }
            set
            {
                SetProperty(ref validCodelImg, value);
            }
        }

        private ObservableCollection<string> oldUsers;
        public ObservableCollection<string> OldUsers
        {
            get { return oldUsers; }
            set { SetProperty(ref oldUsers, value); }
        }

        private ICommand setServerAddressCommand = null;

        public ICommand SetServerAddressCommand
        {
            get
            {
                if (setServerAddressCommand == null)
                {
                    setServerAddressCommand = new DelegateCommand(DoSetServerAddress);
                }
                return setServerAddressCommand;
            }
        }

        /// <summary>
        /// Runs only when the dialog returns true. It re-reads Site from config.ini, releases and
        /// uninitializes the old adapter, then loads a new one and initializes it in the
        /// background. Any exception is shown as an alert, and by then the old adapter may already
        /// have been released.
        /// </summary>
        private void DoSetServerAddress()
        {
            ClientServerSettingViewModel dataContext = new ClientServerSettingViewModel();
            bool? res = ShowDialog<ClientServerSettingView>(dataContext);
            if (res == true)
            {
                try
                {
                    IniFileHelp ini = new IniFileHelp(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini"));
                    Site = ini.GetString("trade", "Site", "");
                    WELVAVEX.Client.Commom.ConfigDataCenter.Site = Site;
                    EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<SiteChangeEventArg>>().Publish(new SiteChangeEventArg());
                    ConfigConnection.Release();
                    ConfigConnection.UnInit();
                    ConfigConnection = new CConfigIAdapter();
                    ConfigConnection.Load(configName);

                    Task.Run(() =>
                    {
                        ConfigConnection.Init();
                    });

                }
                catch (Exception ex)
                {
                    Alert(ex.ToString());
                }
            }
        }

        private ICommand loginCommand = null;
        public ICommand LoginCommand
        {
            get
            {
                if (loginCommand == null)
                {
                    loginCommand = new DelegateCommand(DoLogin);
                }
                return loginCommand;
            }
        }

        /// <summary>
        /// Validation runs on the caller's thread. A failed check replaces the captcha so the same
        /// code can't be submitted twice.
        /// </summary>
        public void DoLogin()
        {
            if (!Verify())
            {
                CreateValidCode();
                return;
            }

            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            operatorInfo.OperatorAccount = UserNo.Trim();
            // The account is trimmed, and the password is stored only after it passes through
            // PasswordEncryptHelper.EncryptAES.
            operatorInfo.OperatorPwd = PasswordEncryptHelper.EncryptAES(PassWord);

            IsBusy = true;
            IsLoading = false;
            // From here on the work runs on the dispatcher keyed by pluginID. Changes to IsBusy,
            // IsLoading and alerts are sent back through Dispatcher.Invoke.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(pluginID,()=>
            {
                string strMsg = "";

                 isConnected = operatorInfo.DoConnection(IntUUID.ToString(), Client_version);
                if (!isConnected)
                {
                    strMsg = "连接服务器失败，请检查网络设置！";
                    Dispatcher.Invoke(() =>
                    {
                        IsBusy = false;
                        IsLoading = true;
                        Logger.Error(strMsg);
                        Alert(strMsg);

                        CreateValidCode();
                    }, "DoLogin", 272);
                    return;
                }

                // YHPBMD5Check shows its own alert on failure, so this branch only resets the busy
                // flags.
                if (!YHPBMD5Check())
                {
                    Dispatcher.Invoke(() =>
                    {
                        IsBusy = false;
                        IsLoading = true;
                    }, "DoLogin", 326);
                    return;
                }

                string err;
                // The version sent at login gets a 64-bit or 32-bit suffix, matching the running
                // process. DoConnection above receives the plain Client_version.
                if (operatorInfo.DoLogin(out err, IntUUID.ToString(), Client_version + (Environment.Is64BitProcess ? "(64位)" : "(32位)")))
                {
                    DcService.Ins.Init();
                    
                    strMsg += string.Format("账号：[{0}]登录成功！\r\n",operatorInfo.OperatorAccount);
                    int dateValue = -1;
                    // LoginDate becomes the eight-digit year-month-day number. If parsing fails,
                    // TryParse sets dateValue to 0, not -1.
                    int.TryParse(DateTime.Now.ToString("yyyyMMdd"), out dateValue);
                    operatorInfo.LoginDate = dateValue;
                    Logger.Info(strMsg);

                    WELVAVEX.Client.Commom.ConfigDataCenter.CurrentUserName = UserNo.Trim();

                    int groupID = -1;
                    // A missing or non-numeric hqgroup gives groupID 0, because TryParse
                    // overwrites the -1 when it fails.
                    int.TryParse(ConfigConnection.GetString("hq","hqgroup",""), out groupID);

                    if (!isMarketConnected)
                    {
                        isMarketConnected = MarketConnectionManager.Instance.MarketConnection.Init(IntUUID.ToString(), groupID);
                    }

                    if (!isFutuMarketConnected)
                    {
                        isFutuMarketConnected = MarketConnectionManager.Instance.FutuMarketConnection.Init(IntUUID.ToString(), groupID);
                    }

                    // OnEnded is attached before Init so the result is caught even if Init
                    // completes synchronously. SaveOldUsers runs as soon as Init returns, before
                    // OnEnded has reported success or failure.
                    programInitializer = new ProgramInitializer();
                    programInitializer.OnEnded += Instance_OnEnded;
                    programInitializer.Init();

                    SaveOldUsers();
                }
                else
                {
                    strMsg = err;
                    // A password-mismatch error turns the captcha on for later attempts. These two
                    // properties are set from the worker thread, unlike the reset below.
                    if (err.Contains("操作员的密码与输入的密码不符"))
                    {
                        IsValidCode = Visibility.Visible;
                        LoadingMargin = new Thickness(17, 219, 0, 0);
                    }
                    Dispatcher.Invoke(() =>
                    {
                        IsBusy = false;
                        IsLoading = true;
                        Logger.Error(strMsg);
                        Alert(strMsg);
                        CreateValidCode();
                    },"DoLogin",319);
                }
            
            });

        }
        private ProgramInitializer programInitializer;
        /// <summary>
        /// The handler unsubscribes itself first, so it runs once per initializer. On success it
        /// finishes post-login setup, publishes LoginSuccessEventArg and starts the trading notice
        /// only after ShowUpdateLog's callback. Only the stock quote flag is checked here, not the
        /// futures one.
        /// </summary>
        private void Instance_OnEnded(bool bFlag, string strErrorInfo)
        {
            programInitializer.OnEnded -= Instance_OnEnded;

            if (bFlag)
            {
                programInitializer.InitAfterLogin();

                Logger.Info("登录完成");

                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<LoginSuccessEventArg>>().Publish(new LoginSuccessEventArg());

                if (!isMarketConnected)
                {
                    MessageLogCenter.Instance.AddErrorMessage("行情服务连接失败！");
                }
                Dispatcher.Invoke(() =>
                {
                    ShowUpdateLog(() =>
                    {
                        WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.Notice?.StartNotice();
                    });
                },"Instance_OnEnded",344);
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    IsBusy = false;
                    IsLoading = true;
                    Alert(strErrorInfo);
                },"Instance_OnEnded", 354);
            }
        }

        private ICommand clickImgCommand = null;
        public ICommand ClickImgCommand
        {
            get
            {
                if (clickImgCommand == null)
                {
                    clickImgCommand = new DelegateCommand(DoClickImg);
                }
                return clickImgCommand;
            }
        }

        private void DoClickImg()
        {
            CreateValidCode();
        }

        private ICommand deleAccountCommand = null;
        public ICommand DeleAccountCommand
        {
            get
            {
                if (deleAccountCommand == null)
                {
                    deleAccountCommand = new DelegateCommand<object>(DoDeletAccount);
                }
                return deleAccountCommand;
            }
        }

        /// <summary>
        /// Expects the TextBlock that shows the account. Any other argument removes nothing, but
        /// SaveOldUsers still runs and moves the current UserNo to the front. If the deleted
        /// account equals UserNo, it leaves OldUsers but is written back into users and the file.
        /// </summary>
        private void DoDeletAccount(object obj)
        {
            var tb = obj as TextBlock;
            if (tb != null)
            {
                var account = tb.Text;
                if (users.Contains(account))
                {
                    users.Remove(account);
                }
                if (OldUsers.Contains(account))
                {
                    OldUsers.Remove(account);
                }

            }
            SaveOldUsers();
        }

        /// <summary>
        /// Null content means no saved file, and the view model is left as it is. Otherwise the
        /// comma-separated line becomes both lists, and the first entry fills UserNo.
        /// </summary>
        private void GetOldUsers()
        {
            var content = ConfigDataCenter.LoadRootDirFiles(OldUsersSaveFileName);
            if (content != null)
            {
                users = content.Split(',').ToList();
                OldUsers = new ObservableCollection<string>(users);
                UserNo = OldUsers.FirstOrDefault();
            }
        }

        /// <summary>
        /// The window appears only when Client_version differs from Last_Client_version and isn't
        /// the unknown placeholder. act_after runs when that window closes, or at once otherwise.
        /// </summary>
        private void ShowUpdateLog(Action act_after)
        {
            if(Client_version != Last_Client_version && Client_version !="未知")
            {
                Dispatcher.Invoke(() =>
                {
                    updatelog window = new updatelog();
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.Closed += (sender,e) => 
                    {
                        act_after?.Invoke();
                    };
                    window.Show();
                    // The relative paths resolve against the current working directory.
                    // LastLiveUpdate.xml is overwritten each time the window is shown.
                    File.Copy("LiveUpdate.xml", "LastLiveUpdate.xml", true);
                },"ShowUpdateLog",424);

            }
            else
            {
                act_after?.Invoke();
            }
        }

        /// <summary>
        /// Moves UserNo to the front. For example, users [a, b, c] with UserNo b become [b, a, c]
        /// and are written as "b,a,c". A blank UserNo is removed but not reinserted.
        /// </summary>
        private void SaveOldUsers()
        {
            if (users.Contains(UserNo))
            {
                users.Remove(UserNo);
            }
            if (!string.IsNullOrWhiteSpace(UserNo))
            {
                users.Insert(0, UserNo);
            }
            StringBuilder sb = new StringBuilder();
            foreach (var item in users)
            {
                sb.Append(item + ",");
            }
            WELVAVEX.Client.Commom.ConfigDataCenter.SaveUserRootFiles(sb.ToString().TrimEnd(','), OldUsersSaveFileName, FileMode.Create);

            // Writes one line per system function model to exelog.txt, with the menu number and
            // menu name separated by a space.
            StringBuilder sb2 = new StringBuilder();
            var _SystemFunctionModels = SystemFunctionCenter.Instance.SystemFunctionModels;
            foreach (var item in _SystemFunctionModels)
            {
                sb2.Append($"{item.Menu_no} {item.Menu_name}\n");
            }
            WELVAVEX.Client.Commom.ConfigDataCenter.SaveUserRootFiles(sb2.ToString().TrimEnd(','), exelogSaveFileName, FileMode.Create);
        }

        private void GetClientConfig()
        {
            // 不再读取clientconfig.xml
        }



        /// <summary>
        /// Builds a four-character captcha. The image is bound through ValidCodelImg, and its text
        /// is kept in currentCheckCode for Verify.
        /// </summary>
        private void CreateValidCode()
        {
            string code = string.Empty;
            ValidCode checkCode = new ValidCode(4, ValidCode.CodeType.AZ_Medium_Number);
            ValidCodelImg = BitmapFrame.Create(checkCode.CreateCheckCodeImage(out code));
            currentCheckCode = code;
        }

        /// <summary>
        /// Checks run in order: account, password, captcha only while it is visible, then a numeric
        /// account. The captcha is compared after lower-casing both sides, so "aB3x" matches
        /// "AB3X".
        /// </summary>
        private bool Verify()
        {
            if (string.IsNullOrEmpty(UserNo))
            {
                Alert("用户名不能为空！", "提示", width: 13);
                return false;
            }

            if (string.IsNullOrEmpty(PassWord))
            {
                Alert("密码不能为空！", "提示", width: 13);
                return false;
            }

            if (IsValidCode == Visibility.Visible)
            {
                if (string.IsNullOrEmpty(CheckCode))
                {
                    Alert("验证码不能为空！", "提示", width: 13);
                    return false;
                }
                if (currentCheckCode.ToLower() != CheckCode.ToLower())
                {
                    Alert("验证码错误！", "提示", width: 13);
                    return false;
                }
            }

            int id = 0;

            // int.TryParse accepts surrounding whitespace by default, so " 12345 " passes and
            // "ab12" fails. DoLogin later trims the account before storing it.
            if (!int.TryParse(UserNo, out id))
            {
                Alert("用户不存在！", "提示", width: 13);
                return false;
            }

            return true;
        }

        private bool YHPBMD5Check()
        {

            // ini文件增加md5ip和md5port
            string ip = ConfigConnection.GetString("trade", "md5ip", "");
            // If either md5ip or md5port is missing, for example port left at 0, the check is
            // skipped and login continues.
            int port = ConfigConnection.GetInt("trade", "md5port", 0);

            if (string.IsNullOrEmpty(ip) || port == 0)
            {
                return true;
            }

            Logger.Debug("MD5校验开始");

            string msg = "";
            int size = 0;
            int iResult = 0;
            try
            {
                // If the native call throws, iResult stays 0. That is handled like any result
                // other than 2: an error alert is shown and the method returns false.
                iResult = YHMD5(ip, port, ref msg, size);
            }
            catch (Exception)
            {
            }


            if (iResult != 2)
            {
                AlertError("非法的客户端程序", width: 13);
                return false;
            }

            return true;
        }
    }
}
