/*
 * Lists the reasons a refresh can have, from login, manual and click refreshes to selection,
 * filter, sum and record changes.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>
    /// Members take default values counting up from 0 in the listed order, so inserting or
    /// reordering one renumbers every member after it wherever the values are stored or compared as
    /// ints.
    /// </summary>
    public enum FreshEnum
    {
        BusinessRefresh,
        ChildSum,
        Combine,
        CommandSum,
        Filter,
        FreshOther,
        FreshPosiDetail,
        FreshSelfInfoList,
        Initialize,
        ListChanged,
        LOGIN,
        MANUAL,
        ManyForOne,
        MoreForOne,
        Mutex,
        OneForAll,
        OneForMany,
        Order,
        Others,
        PreOrderSum,
        RecordChanged,
        RefreshByClick,
        RefreshClick,
        SelectAllChanged,
        SelectChanged,
        Selection,
        StrategyBatch,
        StrategySum,
        SystemRefresh,
        Update,
    }
}
