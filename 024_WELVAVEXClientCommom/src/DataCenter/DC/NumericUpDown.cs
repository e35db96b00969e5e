// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class NumericUpDown
    {
        public NumericUpDown(double maxValue, int arg1, string arg2, int arg3, int arg4, int arg5) { }
        public int NumberDecimalDigits { get; set; }
        public double SmallChange { get; set; }
        public double Value { get; set; }
        public event global::System.Action<double?> OnNumericUpDownValueChanged;
    }
}
