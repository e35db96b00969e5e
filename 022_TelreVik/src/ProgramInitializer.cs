/*
 * Drives the client's startup data loading. Init starts the data service, then initializes the
 * system-function and operator-parameter centers one at a time, waiting up to 10 seconds for each
 * through resetEvent. It then sets count to 6 and starts six data-center loads. Their success
 * callbacks count down to zero while the Work thread polls count, and a final account query is
 * counted and awaited on accountEvent in the same way. Failures clear bReceiveFlag and set
 * errorInfo. The finally block unsubscribes the handlers, stores the result in
 * AccountDataCenterManager.Instance.IsLogined and raises OnEnded. InitAfterLogin separately starts
 * the post-login data centers.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;
using WELVAVEX.Client.DataCenter.Service;

namespace TelreVik
{
    public class ProgramInitializer
    {
        /// <summary>
        /// Static, so every instance shares one lock while count and the flags belong to each
        /// instance; it serializes the callbacks and LockInc.
        /// </summary>
        private static object _lock = new object(); 

        /// <summary>
        /// Raised once from Init's finally block with a first argument of true on every path, so
        /// callers learn the outcome from the message (empty unless a failure or timeout set it)
        /// and from IsLogined.
        /// </summary>
        public event Action<bool, string> OnEnded;

        /// <summary>
        /// Reused for three waits in Init: the two system-function steps and the six-callback
        /// countdown; the Reset before each phase discards a stale signal.
        /// </summary>
        System.Threading.AutoResetEvent resetEvent = new System.Threading.AutoResetEvent(false);

        System.Threading.AutoResetEvent accountEvent = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Number of success callbacks still awaited. Example: set to 6, six successes bring it to
        /// 0, LockInc raises it to 1, and one account success returns it to 0.
        /// </summary>
        private int count = 0;

        private bool isWork = true;

        private bool isAccountWork = true;

        private bool bLoginFlag = false;

        /// <summary>
        /// Only the failure callbacks write this flag; Init checks it after the countdown to decide
        /// whether to query accounts.
        /// </summary>
        private bool bReceiveFlag = true;

        private string errorInfo = string.Empty;

       

        /// <summary>
        /// Handlers must be attached before Init runs so that callbacks raised while Init
        /// initializes the centers reach this instance.
        /// </summary>
        public ProgramInitializer()
        {

            SystemFunctionCenter.Instance.OnSystemFunctionRecevied -= Instance_OnSysFunctionEnd;
            OperSysParamsDataCenter.Instance.OnOperSysParamsRecevied -= Instance_OnSysFunctionEnd;
            DataDictionaryCenter.Instance.OnReceviedCallBack -= Instance_OnInitEnd;
            ContractCodeCenter.OnRecevied -= Instance_OnInitEnd;
            ConfigCenter.Instance.OnRecevied -= Instance_OnInitEnd;
            ExchGroupInfoDatasCenter.Instance.OnUnitInfoRecevied -= Instance_OnInitEnd;
            ProductInfoDataCenter.Instance.OnProductInfoRecevied -= Instance_OnInitEnd;
            AssetInfoDatasCenter.Instance.OnAssetInfoRecevied -= Instance_OnInitEnd;
            AccountDataCenterManager.Instance.OnInitEnd -= Instance_OnAccountInitEnd;



            SystemFunctionCenter.Instance.OnSystemFunctionRecevied += Instance_OnSysFunctionEnd;
            OperSysParamsDataCenter.Instance.OnOperSysParamsRecevied += Instance_OnSysFunctionEnd;
            DataDictionaryCenter.Instance.OnReceviedCallBack += Instance_OnInitEnd;
            ContractCodeCenter.OnRecevied += Instance_OnInitEnd;
            ConfigCenter.Instance.OnRecevied += Instance_OnInitEnd;
            ExchGroupInfoDatasCenter.Instance.OnUnitInfoRecevied += Instance_OnInitEnd;
            ProductInfoDataCenter.Instance.OnProductInfoRecevied += Instance_OnInitEnd;
            AssetInfoDatasCenter.Instance.OnAssetInfoRecevied += Instance_OnInitEnd;
            AccountDataCenterManager.Instance.OnInitEnd += Instance_OnAccountInitEnd;
            
        }


        private void InitTrade()
        {
             TraderDataCenterManager.Instance.Init();
        }

        public void Init()
        {
            try
            {
                isWork = isAccountWork = true;
                if (!AccountDataCenterManager.Instance.IsLogined)
                {
                    DcService.Ins.Start();
                    // int.Parse throws on a missing or non-numeric setting; the finally block
                    // still runs and raises OnEnded before the exception leaves Init.
                    int nClientsupportType = int.Parse(ConfigurationManager.AppSettings["clientsupporttype"]);
                    // Reset, Init, then WaitOne: the signal comes from Instance_OnSysFunctionEnd,
                    // and on a 10-second timeout the method returns early and the finally block
                    // reports with bLoginFlag unchanged.
                    resetEvent.Reset();
                    SystemFunctionCenter.Instance.Init();
                    if (!resetEvent.WaitOne(10000))
                    {
                        errorInfo = "初始化菜单功能号超时，请重试！";
                        LogHelper.Logger.Error(errorInfo);
                        return;
                    }
                    resetEvent.Reset();
                    OperSysParamsDataCenter.Instance.Init();
                    if (!resetEvent.WaitOne(10000))
                    {
                        errorInfo = "获取操作员MAC权限信息超时，请重试！";
                        LogHelper.Logger.Error(errorInfo);
                        return;
                    }
                    // Six matches the six Instance_OnInitEnd subscriptions; the quotation,
                    // currency, exchange-rate and condition-order centers are not counted. It is
                    // set before Work starts, since Work would see zero and signal at once.
                    count = 6;
                    resetEvent.Reset();
                    Task.Run(() =>
                    {
                        Work();
                    });
                   QuotationDataCenter.Instance.Init();
                   DataDictionaryCenter.Instance.Init();
                   ContractCodeCenter.Init();
                   ConfigCenter.Instance.Init();
                   // The currency, exchange-rate and condition-order centers load only when
                   // clientsupporttype is 0; none of them affects count.
                   if (nClientsupportType == 0)
                   {
                       CurrencyTypeCenter.Instance.Init();
                       ExchangeRateDataCenter.Instance.Init();
                       ConditionOrderCenter.Instance.Init();
                   }
                  ExchGroupInfoDatasCenter.Instance.Init();
                  ProductInfoDataCenter.Instance.Init();
                  AssetInfoDatasCenter.Instance.Init();
                  // Released by Instance_OnInitEnd or Work once count reaches zero; a failure
                  // callback does not decrement count, so it does not release this wait.
                  if (resetEvent.WaitOne(40000))
                  {
                      // If a failure was reported, no account query is made and bLoginFlag keeps
                      // its current value.
                      if (bReceiveFlag)
                      {
                          // Counting the account query before AccountWork starts keeps the poller
                          // from seeing zero and signalling early.
                          LockInc();
                          Task.Run(() =>
                          {
                              AccountWork();
                          });
                          resetEvent.Reset();
                          LogHelper.Logger.Debug("账户信息查询");
                          AccountDataCenterManager.Instance.Init();
                          // On an account failure the callback sets count to zero, AccountWork
                          // then sets accountEvent, and bLoginFlag takes the false bReceiveFlag.
                          if (accountEvent.WaitOne(30000))
                          {
                              bLoginFlag = bReceiveFlag;
                          }
                          else
                          {
                              bLoginFlag = false;
                              LogHelper.Logger.Debug("超时" + count);
                              errorInfo = "初始化账户数据超时，请重试！";
                          }
                      }
                  }
                  else
                  {
                      bLoginFlag = false;
                      errorInfo = "初始化数据超时，请重试！";
                  }
                }
                else
                {
                    bLoginFlag = true;
                }
            }
            finally
            {
                // Unsubscribing on every path keeps late callbacks from changing count or
                // errorInfo after Init has reported; clearing isWork below ends the Work loop if
                // it is still polling.
                ExchGroupInfoDatasCenter.Instance.OnUnitInfoRecevied -= Instance_OnInitEnd;
                ProductInfoDataCenter.Instance.OnProductInfoRecevied -= Instance_OnInitEnd;
                AssetInfoDatasCenter.Instance.OnAssetInfoRecevied -= Instance_OnInitEnd;
                ConfigCenter.Instance.OnRecevied -= Instance_OnInitEnd;
                ContractCodeCenter.OnRecevied -= Instance_OnInitEnd;
                AccountDataCenterManager.Instance.OnInitEnd -= Instance_OnAccountInitEnd;
                DataDictionaryCenter.Instance.OnReceviedCallBack -= Instance_OnInitEnd;
                SystemFunctionCenter.Instance.OnSystemFunctionRecevied -= Instance_OnSysFunctionEnd;
                OperSysParamsDataCenter.Instance.OnOperSysParamsRecevied -= Instance_OnSysFunctionEnd;


                    AccountDataCenterManager.Instance.IsLogined = bLoginFlag;
                isWork = false;
                if (OnEnded != null)
                {
                    OnEnded(true, errorInfo);
                }
            }

         
        }



        /// <summary>
        /// Log deletion runs in the background; the other initializers are called in order on the
        /// caller's thread, with no wait here for their callbacks.
        /// </summary>
        public void InitAfterLogin()
        {
            Task.Run(() =>
            { 
                LogHelper.Logger.DeleteLogFile();
            });

            HKExchangeRateDataCenter.Instance.Init();
            HKMinimumPriceDataCenter.Instance.Init();
            HKLimitDataCenter.Instance.Init();
            T0QueryOporTsholdSetDataCenter.Instance.Init();
            DataDictionaryCenter.Instance.InitAfterLogin();
            ContractCodeCenter.InitAfterLogin();
            ExchGroupInfoDatasCenter.Instance.InitAfterLogin();
            TraderDataCenterManager.Instance.Init();
            AvailableMarginHelper.GetMarginUnderly();
        }


        /// <summary>
        /// Polling backstop for resetEvent: it checks count every millisecond, signals once count
        /// is zero or below, then exits. Init's finally block also stops it by clearing isWork.
        /// </summary>
        private void Work()
        {
            while (isWork)
            {
                if (count <= 0)
                {
                    resetEvent.Set();
                    LogHelper.Logger.Info("重置resetEvent状态");
                    isWork = false;
                }
                else
                {
                   System.Threading.Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// The same polling for the account phase. It sets accountEvent when count reaches zero,
        /// including when Instance_OnAccountInitEnd forces count to 0 on failure.
        /// </summary>
        private void AccountWork()
        {
            while (isAccountWork)
            {
                if (count <= 0)
                {
                    accountEvent.Set();
                    LogHelper.Logger.Info("重置accountEvent状态");
                    isAccountWork = false;
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Shared by the six data-center callbacks. A success decrements count under the lock and
        /// signals resetEvent at zero. A failure only records the message and clears bReceiveFlag,
        /// leaving count unchanged.
        /// </summary>
        private void Instance_OnInitEnd(bool IsSuccess, string srMsg)
        {
            LogHelper.Logger.Debug(srMsg);
            lock (_lock)
            {
                if (!IsSuccess)
                {
                    bReceiveFlag = IsSuccess;
                    errorInfo = srMsg;
                    LogHelper.Logger.Debug("失败" + errorInfo);
                    
                }
                else
                {
                    count--;
                    LogHelper.Logger.Debug("完成" + count);
                    if (count <= 0)
                    {
                        resetEvent.Set();
                        LogHelper.Logger.Info("0引起重置resetEvent状态");
                        isWork = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Instance_OnInitEnd, a failure here sets count to 0, so the account wait in Init
        /// ends through AccountWork instead of running to its 30-second timeout.
        /// </summary>
        private void Instance_OnAccountInitEnd(bool IsSuccess, string srMsg)
        {
            lock (_lock)
            {
                if (!IsSuccess)
                {
                    bReceiveFlag = IsSuccess;
                    errorInfo = srMsg;
                    
                    count = 0;
                }
                else
                {
                    count--;
                    LogHelper.Logger.Debug("完成" + count);
                    if (count <= 0)
                    {
                        accountEvent.Set();
                         LogHelper.Logger.Info("0引起重置accountEvent状态");
                        isAccountWork = false;
                    }
                }
            }
        }


        /// <summary>
        /// Raises count under the same lock the callbacks use, so the increment cannot interleave
        /// with a decrement.
        /// </summary>
        private void LockInc()
        {
            lock (_lock)
            {
                count++;
                LogHelper.Logger.Debug("开始" + count);
            }
        }

        /// <summary>
        /// Signals both system-function waits in turn. Init resets resetEvent before each of those
        /// initialization calls, and an AutoResetEvent clears itself when it releases a wait, so
        /// each signal releases only the wait in progress.
        /// </summary>
        void Instance_OnSysFunctionEnd()
        {
            resetEvent.Set();
        }
    }
}
