namespace WELVAVEX.Client.DataCenter
{
    /// <summary>Asset account types (an account's AssetAccount.Type): 1 the ordinary securities account.</summary>
    public enum AssetacTypeConst
    {
        ASSETTYPE_pub = 1,
    }
}
