/*
 * Holds LDPassivePriceTypes, a static list of CommonDataItem shared by the whole process; it
 * starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    public partial class CommonData
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Model.CommonDataItem> LDPassivePriceTypes { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Model.CommonDataItem>();
    }
}
