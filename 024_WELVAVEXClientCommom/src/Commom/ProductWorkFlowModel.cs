/*
 * Carries a workflow_type value together with an array of opor_no numbers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class ProductWorkFlowModel
    {
        public int[] opor_noList { get; set; }
        public int workflow_type { get; set; }
    }
}
