namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// A unit group's pd_account_group_type: 0 an operator's permission group, 1 an account group.
    /// </summary>
    public enum EnumFundGroupType
    {
        PdPermission = 0,
        Group = 1,
    }
}
