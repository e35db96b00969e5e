namespace WELVAVEX.Client.DataCenter.MsgDC
{
    /// <summary>
    /// One menu of the system: its number and its name.
    /// </summary>
    public partial class MenuInfo
    {
        public string MenuName { get; set; }
        public int MenuNo { get; set; }
    }
}
