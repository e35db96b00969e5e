using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class SetDirectReturnCommandExeParamChangedEventArg
    {
    }
}
