using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace LD.BoostCore
{
    /// <summary>
    /// The password change: the entries are checked here and every refusal is told with Alert.
    /// </summary>
    public class SysSettingViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Checks the entries: all given, the old one is the operator's password, the new one
        /// differs from it and is confirmed. The trading server's protocol has no password
        /// function (neither the parts nor the server's handler table name one), so a valid
        /// change is refused with that reason and the password stays as it is.
        /// </summary>
        public bool ChangePassword(string oldPassword, string newPassword, string confirmPassword)
        {
            if (string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(newPassword))
            {
                Alert("密码不能为空！");
                return false;
            }
            if (newPassword != confirmPassword)
            {
                Alert("两次输入的新密码不一致！");
                return false;
            }
            if (newPassword == oldPassword)
            {
                Alert("新密码不能与原密码相同！");
                return false;
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (op == null || (string)PasswordEncryptHelper.EncryptAES(oldPassword) != (string)op.OperatorPwd)
            {
                Alert("原密码错误！");
                return false;
            }
            Alert("交易服务不提供修改密码的功能，密码未修改。");
            return false;
        }
    }
}
