// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class DateTimeTransformHelper
    {
        public static global::System.DateTime GetDateTimeByInt(int intdate, int inttime) { return default; }
        public static global::System.DateTime GetDateTimeByStr(string dateBegin, string timeBegin) { return default; }
        public static global::System.DateTime SetDatePicker(object arg0) { return default; }
    }
}
