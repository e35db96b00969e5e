using System;
using System.Collections.Generic;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Commom.LogHelper
{
    /// <summary>
    /// A futures order-sum row, made from and refreshed by the sum record of its batch.
    /// </summary>
    public partial class FutuOrderSumInfo
    {
        public FutuOrderSumInfo(global::WELVAVEX.Client.SetParamDlg.FutuOrderSumInfoModel obj)
        {
            Update(obj);
        }
        public int OperatorID { get; set; }
        public int order_batch_no { get; set; }
        public void Update(global::WELVAVEX.Client.SetParamDlg.FutuOrderSumInfoModel obj)
        {
            ReplyRowCopy.Copy(obj, this);
            if (obj != null)
            {
                OperatorID = obj.opor_no;
            }
        }
    }
}
