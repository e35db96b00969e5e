/*
 * Holds order_dir, a dynamic static property initialised to the string "order_dir".
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Const
{
    public partial class EnumField
    {
        public static dynamic order_dir { get; set; } = "order_dir";
    }
}
