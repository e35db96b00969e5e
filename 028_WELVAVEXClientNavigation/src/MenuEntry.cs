using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Navigation
{
    /// <summary>
    /// One line of the menu: an exported screen, by its PluginName and MenuNo, and the ClientType
    /// that it is opened with (null: the screen's default).
    /// </summary>
    public class MenuEntry
    {
        public MenuEntry(ExportFactory<PluginBase, IDictionary<string, object>> screen, ClientType? clientType = null)
        {
            this.Screen = screen;
            this.ClientType = clientType;
            this.PluginName = PluginExports.PluginName(screen.Metadata);
            this.MenuNo = PluginExports.MenuNo(screen.Metadata);
        }

        public ExportFactory<PluginBase, IDictionary<string, object>> Screen { get; private set; }

        public string PluginName { get; private set; }

        public int MenuNo { get; private set; }

        public ClientType? ClientType { get; private set; }

        public string Text
        {
            get
            {
                string text = this.ClientType == null ? this.PluginName : this.PluginName + " " + this.ClientType;
                return this.MenuNo == 0 ? text : text + " (" + this.MenuNo + ")";
            }
        }
    }
}
