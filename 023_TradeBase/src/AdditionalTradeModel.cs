/*
 * Two plain data holders with no behaviour of their own. The first pairs a list of unit-group
 * detail models with a client type and a group number. The second pairs a list of AccountItem
 * objects with a client type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;
using TradeBase;

public class AccountGroupSelectionChangedEventArgs
{
    /// <summary>
    /// 账户组内的账户
    /// </summary>
    public List<WELVAVEX.Client.DataCenter.UnitGroupDetailModel> DetailInfoDatas;

    /// <summary>
    /// 业务功能界面类
    /// </summary>
    public WELVAVEX.Client.Commom.Enums.ClientType ClientType
    {
        get;
        set;
    }

    /// <summary>
    /// 账户组编号
    /// </summary>
    public Int32 GroupID
    {
        get;
        set;
    }
}

public class AccountsSelectionChangedEventArgs
{
    /// <summary>
    /// 账户
    /// </summary>
    public List<AccountItem> SelectedAccounts;

    /// <summary>
    /// 业务功能界面类
    /// </summary>
    public WELVAVEX.Client.Commom.Enums.ClientType ClientType
    {
        get;
        set;
    }
}
