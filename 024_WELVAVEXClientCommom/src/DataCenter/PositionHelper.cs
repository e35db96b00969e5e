/*
 * Holds a replaceable shared helper for futures positions and an event that passes subscribers a
 * list of PositionAmtHelper entries.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Interface;

namespace WELVAVEX.Client.DataCenter
{
    public partial class PositionHelper
    {
        public static PositionHelper FutuPositionHelper { get; set; } = new PositionHelper();
        public event Action<List<PositionAmtHelper>> PositionProfitUpdate;
    }
}
