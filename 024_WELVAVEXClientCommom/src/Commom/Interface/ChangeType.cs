/*
 * Kinds of change, numbered 0 (Add) to 6 (Update) in declared order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public enum ChangeType
    {
        Add,
        All,
        Delete,
        Edit,
        NoChange,
        Remove,
        Update,
    }
}
