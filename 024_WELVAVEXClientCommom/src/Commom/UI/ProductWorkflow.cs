using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public partial class ProductWorkflow
    {
        /// <summary>
        /// A product's workflow types and the workflow nodes looked up as "product-node", as the
        /// multi-account screen tests them in the branches where the other command screens test
        /// workflow_type 1 (the PB flow, node 2) and 4 (no trader chosen), the rest taking node 3.
        /// </summary>
        public enum ControlTypeEnum
        {
            叠加 = 1,
            委托人控制 = 2,
            交易员控制 = 3,
            强平审核 = 4,
        }
    }
}
