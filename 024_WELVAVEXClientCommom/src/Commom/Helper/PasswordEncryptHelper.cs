// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class PasswordEncryptHelper
    {
        public static object DecryptAES(object operatorPwd) { return default; }
        public static dynamic EncryptAES(string passWord) { return default; }
    }
}
