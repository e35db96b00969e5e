using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// The futures roll plans' monitor setting (FutuExtensionPlanDlgView): the roll plan screen makes
    /// it with nothing and reads nothing back, and no code states what a monitor task holds or which
    /// request adds one, so it holds nothing.
    /// </summary>
    public partial class FutuExtensionPlanDlgViewModel
    {
    }
}
