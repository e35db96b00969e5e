/*
 * Four task kinds valued 0-3 by order; reordering changes their numbers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum OptTaskType
    {
        Daily,
        EveryDay,
        Once,
        ToDoLog,
    }
}
