namespace WELVAVEX.Client.DataCenter
{
    /// <summary>A command row's direction (Command_Dir): 1 a buy, 5 a margin (financed) buy.</summary>
    public enum eEntrustBs
    {
        Buy = 1,
        MarginBuy = 5,
    }
}
