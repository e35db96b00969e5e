namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// The account group types the futures order screen keeps in its group list: the all-accounts
    /// group (type 0) and the child-customer groups (type 2), as its group query numbers them.
    /// </summary>
    public enum AccountGroupType
    {
        All = 0,
        ChildCustomer = 2,
    }
}
