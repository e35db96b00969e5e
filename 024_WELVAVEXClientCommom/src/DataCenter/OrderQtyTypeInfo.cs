using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// One way of giving an order's quantity (a QtyType number with its name), with the input
    /// box's unit, range, step and decimals, and the entered value (Volume).
    /// </summary>
    public partial class OrderQtyTypeInfo
    {
        public OrderQtyTypeInfo()
        {
        }

        public OrderQtyTypeInfo(string name, int qtyType)
        {
            Name_type = name;
            Qty_type = qtyType;
        }

        /// <summary>
        /// E.g. ("篮子总金额", 3, 2, "元", available, 0, 10000, 2, 0.0): type 3, weight type 2, in
        /// yuan, from 0 to the available amount in steps of 10000, two decimals, value 0.
        /// </summary>
        public OrderQtyTypeInfo(string name, int qtyType, int weightType, string unit, double maxnum, double minimum, double stepValue, int decimals, double? volume)
        {
            Name_type = name;
            Qty_type = qtyType;
            weight_type = weightType;
            VolumeUnit = unit;
            VolumeMaxnum = maxnum;
            VolumeMinimum = minimum;
            VolumeStepValue = stepValue;
            VolumeDecimal = decimals;
            Volume = volume;
        }

        public string Name_type { get; set; }
        public int Qty_type { get; set; }
        public double? Volume { get; set; }
        public int VolumeDecimal { get; set; }
        public double? VolumeMaxnum { get; set; }
        public double? VolumeMinimum { get; set; }
        public double VolumeStepValue { get; set; }
        public string VolumeUnit { get; set; }
        public int weight_type { get; set; }
    }
}
