using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The orders of the securities (Secu) and futures (Futu) desks, kept under their order id.</summary>
    public partial class OrderDC : KeyedDC<ulong, OrderData>
    {
        public OrderDC()
            : base(o => Convert.ToUInt64((object)o.OrderId))
        {
        }

        public static OrderDC Futu { get; } = new OrderDC();

        public static OrderDC Secu { get; } = new OrderDC();
    }
}
