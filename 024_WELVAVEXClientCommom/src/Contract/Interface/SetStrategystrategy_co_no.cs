/*
 * One const int equal to 1, compiled into the code that reads it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Interface
{
    public partial class SetStrategystrategy_co_no
    {
        public const int Leak_Passive_Aggressive = 1;
    }
}
