using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The commands (instructions) of the securities (Secu) and the futures (Futu) desks, kept
    /// under their command id.
    /// </summary>
    public partial class CommandDC : KeyedDC<ulong, CommandData>
    {
        public CommandDC()
            : base(c => c.CommandId)
        {
        }

        public static CommandDC Futu { get; } = new CommandDC();

        public static CommandDC Secu { get; } = new CommandDC();

        /// <summary>The commands that match, for the callers that pass a Predicate.</summary>
        public List<CommandData> FindAll(Predicate<CommandData> match)
        {
            return base.FindAll(c => match(c));
        }
    }
}
