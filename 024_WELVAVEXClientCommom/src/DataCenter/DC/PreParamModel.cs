using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// One choice of a pre-order dialog's list (price type, comparison, stop type): the name it
    /// shows and the number it sends.
    /// </summary>
    public partial class PreParamModel
    {
        public PreParamModel(string paramName, int paramValue)
        {
            ParamName = paramName;
            ParamValue = paramValue;
        }

        public string ParamName { get; set; }
        public int ParamValue { get; set; }

        public override string ToString()
        {
            return ParamName;
        }
    }
}
