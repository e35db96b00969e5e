/*
 * An operator's number and name, the same shape as OperatorInfoModel.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class OperatorInfoDataModel
    {
        public string Operator_name { get; set; }
        public int OperatorNo { get; set; }
    }
}
