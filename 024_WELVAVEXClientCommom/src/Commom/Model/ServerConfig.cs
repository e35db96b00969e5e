/*
 * Server address details; the port is kept as a string, like the IP and the name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class ServerConfig
    {
        public string ServerIP { get; set; }
        public string ServerName { get; set; }
        public string ServerPort { get; set; }
    }
}
