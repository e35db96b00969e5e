namespace WELVAVEX.Client.DataCenter
{
    /// <summary>An asset account's type (AssetAccount.Type) as the switch screens test it: 5 is a margin account.</summary>
    public enum eContractType
    {
        Margin = 5,
    }
}
