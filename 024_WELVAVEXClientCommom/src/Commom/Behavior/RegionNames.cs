namespace WELVAVEX.Client.Commom.Behavior
{
    /// <summary>
    /// The regions of the shell and of the work room.
    /// </summary>
    public static class RegionNames
    {
        /// <summary>The shell's menu (WELVAVEX.Client.Navigation).</summary>
        public const string MenuRegion = "MenuRegion";

        /// <summary>The shell's work area (WELVAVEX.Client.WorkRoom).</summary>
        public const string WorkRoomRegion = "WorkRoomRegion";

        /// <summary>The tabs of the work room, one opened screen each.</summary>
        public const string ScreenRegion = "ScreenRegion";
    }
}
