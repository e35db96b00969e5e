/*
 * Two desk kinds with the default enum values: Open is 0 and So is 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum DeskType
    {
        Open,
        So,
    }
}
