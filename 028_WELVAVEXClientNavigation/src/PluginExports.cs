using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace WELVAVEX.Client.Navigation
{
    /// <summary>
    /// Reads the metadata that every screen carries ([ExportMetadata("PluginName", …)],
    /// [ExportMetadata("MenuNo", …)]) and finds screens by their menu number.
    /// </summary>
    public static class PluginExports
    {
        public const string PluginNameKey = "PluginName";
        public const string MenuNoKey = "MenuNo";

        public static string PluginName(IDictionary<string, object> metadata)
        {
            object name;
            return metadata.TryGetValue(PluginNameKey, out name) ? Convert.ToString(name) : string.Empty;
        }

        public static int MenuNo(IDictionary<string, object> metadata)
        {
            object no;
            return metadata.TryGetValue(MenuNoKey, out no) ? Convert.ToInt32(no) : 0;
        }

        /// <summary>
        /// The screens of one menu number, in catalog order: one menu entry may open several
        /// screens (e.g. a strategy list with its history and sums). Menu number 0 is the one of
        /// the screens that no menu entry names, so it finds none.
        /// </summary>
        public static List<ExportFactory<T, IDictionary<string, object>>> FindByMenuNo<T>(IEnumerable<ExportFactory<T, IDictionary<string, object>>> screens, int menuNo)
        {
            if (menuNo == 0)
            {
                return new List<ExportFactory<T, IDictionary<string, object>>>();
            }
            return screens.Where(s => MenuNo(s.Metadata) == menuNo).ToList();
        }
    }
}
