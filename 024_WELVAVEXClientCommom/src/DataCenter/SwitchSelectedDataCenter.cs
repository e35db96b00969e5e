using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// What the switch screens of one kind (ClientType) have selected, for the screens that act on
    /// it: the orders of the buy (1) and sell (2) lists, the commands chosen per direction, and the
    /// combination the positions come from.
    /// </summary>
    public partial class SwitchSelectedDataCenter
    {
        private static readonly SwitchSelectedDataCenter instance = new SwitchSelectedDataCenter();

        private readonly Dictionary<Tuple<ClientType, int>, List<OrderInfo>> orders = new Dictionary<Tuple<ClientType, int>, List<OrderInfo>>();
        private readonly Dictionary<Tuple<ClientType, int>, List<ulong>> commands = new Dictionary<Tuple<ClientType, int>, List<ulong>>();
        private readonly Dictionary<ClientType, CombInfoData> combos = new Dictionary<ClientType, CombInfoData>();

        public static SwitchSelectedDataCenter GetInstance()
        {
            return instance;
        }

        public void SetOrderData(ClientType clientType, int dir, List<OrderInfo> orderList)
        {
            lock (orders)
            {
                orders[Tuple.Create(clientType, dir)] = new List<OrderInfo>(orderList ?? new List<OrderInfo>());
            }
        }

        public void CleanOrderData(ClientType clientType, int dir)
        {
            lock (orders)
            {
                orders.Remove(Tuple.Create(clientType, dir));
            }
        }

        /// <summary>
        /// Puts the order in place of the list's order for the same account, code, direction and
        /// exchange; an order the list doesn't hold is left out.
        /// </summary>
        public void UpdateOrderData(ClientType clientType, int dir, OrderInfo order)
        {
            lock (orders)
            {
                List<OrderInfo> list;
                if (order == null || !orders.TryGetValue(Tuple.Create(clientType, dir), out list))
                {
                    return;
                }
                int i = list.FindIndex(o => o.Product_No == order.Product_No && o.Asset_account_No == order.Asset_account_No
                    && o.Exch_group_No == order.Exch_group_No && o.StockCode == order.StockCode
                    && o.Direction == order.Direction && o.Exchange_no == order.Exchange_no);
                if (i >= 0)
                {
                    list[i] = order;
                }
            }
        }

        /// <summary>The selected orders of both lists, the buy list's first.</summary>
        public List<OrderInfo> GetOrderData(ClientType clientType)
        {
            lock (orders)
            {
                return new[] { 1, 2 }
                    .SelectMany(dir => orders.TryGetValue(Tuple.Create(clientType, dir), out List<OrderInfo> list) ? list : new List<OrderInfo>())
                    .ToList();
            }
        }

        public void SetCommandData(ClientType clientType, int dir, List<ulong> commandIds)
        {
            lock (commands)
            {
                commands[Tuple.Create(clientType, dir)] = new List<ulong>(commandIds ?? new List<ulong>());
            }
        }

        /// <summary>The commands chosen in every direction.</summary>
        public List<ulong> GetCommandData(ClientType clientType)
        {
            lock (commands)
            {
                return commands.Where(c => c.Key.Item1 == clientType).SelectMany(c => c.Value).ToList();
            }
        }

        public void SetComboInfoData(ClientType clientType, CombInfoData combo)
        {
            lock (combos)
            {
                combos[clientType] = combo;
            }
        }

        public CombInfoData GetComboInfoData(ClientType clientType)
        {
            lock (combos)
            {
                CombInfoData combo;
                return combos.TryGetValue(clientType, out combo) ? combo : null;
            }
        }
    }
}
