// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public partial class OperType
    {
        public global::WELVAVEX.Client.Commom.Enums.OperType _Add { get; set; }
        public dynamic _Edit { get; set; }
        public const global::WELVAVEX.Client.Commom.Enums.OperType Add = default;
        public const global::WELVAVEX.Client.Commom.Enums.OperType ADD = default;
        public const string Copy = "Copy";
        public const global::WELVAVEX.Client.Commom.Enums.OperType Del = default;
        public const global::WELVAVEX.Client.Commom.Enums.OperType DEL = default;
        public const string Merge = "Merge";
        public static dynamic Modify { get; set; }
        public const global::WELVAVEX.Client.Commom.Enums.OperType Mofidy = default;
        public const string NoChange = "NoChange";
        public const string NONE = "NONE";
        public const global::WELVAVEX.Client.Commom.Enums.OperType Open = default;
        public const string OPEN = "OPEN";
        public const string QRY = "QRY";
        public const string QUERY = "QUERY";
        public static int Trans { get; set; }
        public static global::WELVAVEX.Client.Commom.Enums.OperType Update { get; set; }
        public const global::WELVAVEX.Client.Commom.Enums.OperType UPDATE = default;
    }
}
