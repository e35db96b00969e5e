/*
 * A plain ID, Name and Description triple with no behaviour.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    public partial class KeyValueModel
    {
        public string Description { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
