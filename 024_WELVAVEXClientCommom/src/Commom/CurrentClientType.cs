/*
 * Holds the running client's ClientType in one static, process-wide property.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public static class CurrentClientType
    {
        public static global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
    }
}
