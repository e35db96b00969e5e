/*
 * AddBussinesStatistics takes a label and elapsed milliseconds, and its body is empty.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public partial class PrintHelper
    {
        public static void AddBussinesStatistics(string arg0, long elapsedMilliseconds) { }
    }
}
