using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;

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
        /// The screens that serve several menu entries and choose their mode by the ClientType that
        /// the menu sets before Init: the values that each one's code tests, beside its default.
        /// </summary>
        public static readonly Dictionary<string, ClientType[]> ClientTypes = new Dictionary<string, ClientType[]>
        {
            { "SwitchArithmeticSumStrategyInfoView", new[] { ClientType.BasketBuyOrder, ClientType.BasketSellOrder } },
            { "SwitchArithmeticStrategyInfoView", new[] { ClientType.BasketBuyOrder, ClientType.BasketSellOrder } },
            { "SwitchExeOrderView", new[] { ClientType.ClientREPURCHASEORDER_NEW_WINDOW, ClientType.ClientCOMMANDSALE_NEW_WINDOW } },
            { "SwitchExeOrderBuyListView", new[] { ClientType.BasketOrderBuy, ClientType.BasketOrderSell } },
            { "SwitchExeOrderOrderInfoView", new[] { ClientType.SwitchExeBasketOrderBuy, ClientType.SwitchExeBasketOrderSell } },
            { "SwitchExeOrderWaitExeInfoView", new[] { ClientType.ClientREPURCHASEORDER_NEW_WINDOW, ClientType.ClientCOMMANDSALE_NEW_WINDOW } },
        };

        /// <summary>
        /// The menu's entries: each screen with its default ClientType (null), and one more for each
        /// value of ClientTypes that it has.
        /// </summary>
        public static List<Tuple<ExportFactory<T, IDictionary<string, object>>, ClientType?>> Entries<T>(IEnumerable<ExportFactory<T, IDictionary<string, object>>> screens)
        {
            var entries = new List<Tuple<ExportFactory<T, IDictionary<string, object>>, ClientType?>>();
            foreach (var screen in screens)
            {
                entries.Add(Tuple.Create(screen, (ClientType?)null));
                ClientType[] types;
                if (ClientTypes.TryGetValue(PluginName(screen.Metadata), out types))
                {
                    entries.AddRange(types.Select(t => Tuple.Create(screen, (ClientType?)t)));
                }
            }
            return entries;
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
