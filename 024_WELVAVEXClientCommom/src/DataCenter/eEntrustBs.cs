namespace WELVAVEX.Client.DataCenter
{
    /// <summary>A command row's buy/sell direction (Command_Dir): 1 is a buy.</summary>
    public enum eEntrustBs
    {
        Buy = 1,
    }
}
