/*
 * A product's net value data keyed by Pd_No. Nav and PD_All_Asset are doubles; the begin and
 * current evaluated NAV assets are dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ProductNavDataModel
    {
        public double Nav { get; set; }
        public dynamic PD_Begin_Evalu_Nav_Asset { get; set; }
        public dynamic PD_Evalu_Nav_Asset { get; set; }
        public int Pd_No { get; set; }
        public double PD_All_Asset { get; set; }
    }
}
