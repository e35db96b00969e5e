/*
 * Holds the lock window's account and password and performs the unlock by logging the current
 * operator in again with the entered password. Success is broadcast as an UnLockSuccessEventArg
 * through the event aggregator; failure is shown to the user with the returned error text.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Windows.Input;
using WELVAVEX.Client.Commom.LogHelper;

namespace TelreVik
{
    public class LockViewModel : LDViewModelBase
    {
        /// <summary>
        /// Plain field, not a notifying property, set by LockView from LiveUpdate.xml; if it stays
        /// null, string concatenation treats it as empty and only the bitness tag is sent.
        /// </summary>
        public string Client_version;

        private string userNo;

        public string UserNo
        {
            get { return userNo; }
            set { SetProperty(ref userNo, value); }
        }
        private string passWord;

        public string PassWord
        {
            get { return passWord; }
            set { SetProperty(ref passWord, value); }
        }
        private ICommand unLockCommand = null;

        public ICommand UnLockCommand
        {
            get
            {
                if (unLockCommand == null)
                {
                    unLockCommand = new DelegateCommand(DoUnLock);
                }
                return unLockCommand;
            }
        }
        /// <summary>
        /// 进行解锁
        /// </summary>
        public void DoUnLock()
        {
            // A null or empty password stops here, before the operator record is touched.
            if (string.IsNullOrEmpty(PassWord))
            {
                Alert("密码不能为空！", "提示");
                return;
            }
            var strMsg = "";
            var op = OperatorManager.Instance.GetOperatorInfo();
            // The operator's stored password is replaced with the AES-encrypted entry before the
            // login, so the record keeps it even when the login fails.
            op.OperatorPwd = PasswordEncryptHelper.EncryptAES(PassWord);
            IsBusy = true;
            // The version argument passed to DoLogin is Client_version followed by a 64-bit or
            // 32-bit tag chosen by Environment.Is64BitProcess.
            string errMsg;
            //验证登陆是否成功
            if (op.DoLogin(out errMsg, " ",Client_version+(Environment.Is64BitProcess?"(64位)":"(32位)")))
            {
                Logger.Info("********999*****");
                strMsg = string.Format("账号：[{0}]解锁成功！\r\n", op.OperatorAccount);
                // LockView subscribes to this message and closes with true when it arrives.
                base.EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.UnLockSuccessEventArg>>()
                    .Publish(new WELVAVEX.Client.Commom.EventArgs.UnLockSuccessEventArg() { });//发布登陆成功的消息
            }
            else
            {
                strMsg = errMsg;
                // On failure, IsBusy is cleared on the dispatcher and the error text is alerted if
                // it is not empty.
                Dispatcher.Invoke(new Action(() =>
                {
                    IsBusy = false;
                     if (strMsg != "")
                         Alert(strMsg);
                }), "DoUnLock");
            }
        }
    }

}
