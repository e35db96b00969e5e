// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public partial class ProductWorkflow
    {
        public static dynamic ControlTypeEnum { get; set; }
    }
}
