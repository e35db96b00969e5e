/*
 * Carries one quick key, Quick, as ViewQuickKeyConst.GetNewQuickKey hands it out.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Const
{
    public partial class ViewQuickKeyModel
    {
        public global::System.Windows.Input.Key Quick { get; set; }
    }
}
