// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class OrderQtyTypeInfo
    {
        public OrderQtyTypeInfo(string arg0, int arg1) { }
        public OrderQtyTypeInfo(string arg0, int arg1, int arg2, string arg3, double arg4, double arg5, double arg6, int arg7, object arg8) { }
        public string Name_type { get; set; }
        public int Qty_type { get; set; }
        public int Volume { get; set; }
        public int VolumeDecimal { get; set; }
        public double? VolumeMaxnum { get; set; }
        public double? VolumeMinimum { get; set; }
        public double VolumeStepValue { get; set; }
        public string VolumeUnit { get; set; }
        public int weight_type { get; set; }
    }
}
