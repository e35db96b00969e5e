/*
 * Declares an internal two-member enumeration that marks an object as either a group (fixed at 0)
 * or a group detail (fixed at 1).
 */
using System.Windows;
using LDsdkDefineEx;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Threading;
using System.Collections.Concurrent;
namespace WELVAVEX.Client.GridViewPlugin
{
    internal enum ObjType
    {
        Group = 0,
        GroupDetail = 1,
    }
}
