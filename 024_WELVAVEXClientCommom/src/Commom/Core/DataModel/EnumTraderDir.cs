/*
 * Six int constants numbered 1 to 6; as const, their values compile into each caller's code.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public partial class EnumTraderDir
    {
        public const int Jk = 2;
        public const int Jp = 4;
        public const int Jq = 5;
        public const int Kc = 1;
        public const int Kp = 3;
        public const int Myhq = 6;
    }
}
