/*
 * Carries a batch number, given to the constructor as object and read back as dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class SelectFutuCommandSumExeArg
    {
        public SelectFutuCommandSumExeArg(object comm_batch_no) { BatchNo = comm_batch_no; }
        public dynamic BatchNo { get; set; }
    }
}
