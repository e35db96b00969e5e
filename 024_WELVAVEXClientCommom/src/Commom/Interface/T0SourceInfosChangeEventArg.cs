/*
 * Describes a change by its ChangeType, with a single stock code number and a list of them; the
 * list starts null.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class T0SourceInfosChangeEventArg
    {
        public global::WELVAVEX.Client.Commom.Interface.ChangeType ChangeType { get; set; }
        public int StockCodeNo { get; set; }
        public global::System.Collections.Generic.List<int> StockCodeNoList { get; set; }
    }
}
