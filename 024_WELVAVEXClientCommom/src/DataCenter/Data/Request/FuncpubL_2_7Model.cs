using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// A node of a product's workflow: the product, the node number (0 for the product's own row,
    /// which carries its workflow type), the workflow type and the node's operators, ";"-joined.
    /// </summary>
    public class FuncpubL_2_7Model
    {
        public int pd_no { get; set; }
        public int workflow_node { get; set; }
        public int workflow_type { get; set; }
        public string opor_no_str { get; set; }
    }
}
