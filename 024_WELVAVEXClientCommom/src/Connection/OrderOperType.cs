/*
 * A single settable OrderOperWay string property, the only member declared here.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Connection
{
    public partial class OrderOperType
    {
        public string OrderOperWay { get; set; }
    }
}
