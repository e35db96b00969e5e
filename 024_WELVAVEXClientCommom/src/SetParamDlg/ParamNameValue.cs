using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// One choice of a settings list: the text shown (ParamName), the value stored
    /// (ParamValue) and a number that some lists carry with it (ParamTag). A choice that comes
    /// with an input (an amount, a ratio) also carries the input's unit, maximum, minimum, step and
    /// decimals, and the number entered (Volume).
    /// </summary>
    public partial class ParamNameValue : BindableBase
    {
        private string paramName;
        private string paramValue;
        private int paramTag;
        private double volume;

        public ParamNameValue()
        {
        }

        public ParamNameValue(string paramName, string paramValue, int paramTag = 0)
        {
            this.paramName = paramName;
            this.paramValue = paramValue;
            this.paramTag = paramTag;
        }

        public ParamNameValue(string paramName, string paramValue, int paramTag, string unit, double maxValue, double minValue, double step, int decimals, double volume = 0)
            : this(paramName, paramValue, paramTag)
        {
            Unit = unit;
            MaxValue = maxValue;
            MinValue = minValue;
            Step = step;
            Decimals = decimals;
            this.volume = volume;
        }

        public string Unit { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public double Step { get; set; }
        public int Decimals { get; set; }

        public double Volume
        {
            get { return volume; }
            set { SetProperty(ref volume, value); }
        }

        public string ParamName
        {
            get { return paramName; }
            set { SetProperty(ref paramName, value); }
        }

        public string ParamValue
        {
            get { return paramValue; }
            set { SetProperty(ref paramValue, value); }
        }

        public int ParamTag
        {
            get { return paramTag; }
            set { SetProperty(ref paramTag, value); }
        }
    }
}
