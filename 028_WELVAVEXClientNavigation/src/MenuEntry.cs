using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Navigation
{
    /// <summary>
    /// One line of the menu: an exported screen, by its PluginName and MenuNo.
    /// </summary>
    public class MenuEntry
    {
        public MenuEntry(ExportFactory<PluginBase, IDictionary<string, object>> screen)
        {
            this.Screen = screen;
            this.PluginName = PluginExports.PluginName(screen.Metadata);
            this.MenuNo = PluginExports.MenuNo(screen.Metadata);
        }

        public ExportFactory<PluginBase, IDictionary<string, object>> Screen { get; private set; }

        public string PluginName { get; private set; }

        public int MenuNo { get; private set; }

        public string Text
        {
            get { return this.MenuNo == 0 ? this.PluginName : this.PluginName + " (" + this.MenuNo + ")"; }
        }
    }
}
