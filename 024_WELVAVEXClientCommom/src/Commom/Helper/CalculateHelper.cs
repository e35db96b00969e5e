// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class CalculateHelper
    {
        public static double ConvertToDouble(double arg0) { return default; }
        public static int ConvertToInt(double arg0) { return default; }
        public static double ConvertToInt64(double posiAmt) { return default; }
        public static double ConvertToRoundInt64(double qtyParameter) { return default; }
        public static double GetHKPrice(double arg0, double priceStepValue, int priceDecimal) { return default; }
        public static int GetPluginId() { return default; }
        public static int GetPrecision(double priceStepValue) { return default; }
        public static bool GetStrategySAET(double minutes, ref global::System.DateTime beginTime, ref global::System.DateTime endTime, ref string errorMsg, int exchNo) { return default; }
        public static bool IsZero(object order_qty) { return default; }
        public static string RemoveNotNumber(string stockcode) { return default; }
        public static bool ZeroJudge(double calcPrice) { return default; }
    }
}
