/*
 * Declares the window types; T0AlgorithmOrderInfoView, the only member, is numbered 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Utility
{
    public enum WindowType
    {
        T0AlgorithmOrderInfoView,
    }
}
