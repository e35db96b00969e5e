namespace WELVAVEX.Client.Commom.Enums
{
    /// <summary>
    /// Lists of command operation ways (Command_oper_way) that the command screens filter by.
    /// </summary>
    public static class CommandOperKindConstType
    {
        /// <summary>
        /// The ways of the command execution screen.
        /// </summary>
        public static readonly string[] CommandExeView = new string[0];

        /// <summary>
        /// The ways of the switch (rebalancing) command screens: "24" and "87", as the home page's
        /// to-do list counts them.
        /// </summary>
        public static readonly string[] SwitchCommandExeView = { "24", "87" };

        /// <summary>
        /// The ways that the command execution screen doesn't show.
        /// </summary>
        public static readonly string[] UnviewableExeView = new string[0];
    }
}
