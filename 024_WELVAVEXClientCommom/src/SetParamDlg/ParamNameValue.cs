using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// One choice of a settings list: the text shown (ParamName), the value stored
    /// (ParamValue) and a number that some lists carry with it (ParamTag).
    /// </summary>
    public partial class ParamNameValue : BindableBase
    {
        private string paramName;
        private string paramValue;
        private int paramTag;

        public ParamNameValue()
        {
        }

        public ParamNameValue(string paramName, string paramValue, int paramTag = 0)
        {
            this.paramName = paramName;
            this.paramValue = paramValue;
            this.paramTag = paramTag;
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
