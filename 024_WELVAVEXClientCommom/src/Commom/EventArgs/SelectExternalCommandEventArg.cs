/*
 * Describes a selected external command: one Command_id plus a CommandIdList that is null until
 * set, a dynamic batch number and direction, an operator id, a quantity unit and a remaining
 * quantity. IsNull is a plain flag that nothing here derives.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class SelectExternalCommandEventArg
    {
        public dynamic BatchNo { get; set; }
        public dynamic Command_dir { get; set; }
        public ulong Command_id { get; set; }
        public global::System.Collections.Generic.List<ulong> CommandIdList { get; set; }
        public bool IsNull { get; set; }
        public int OperatorID { get; set; }
        public string Qty_Unit { get; set; }
        public double RemainQty { get; set; }
    }
}
