using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data.Request;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// A command's operation way (comm_oper_way). The named ways are the data dictionary's entries
    /// of that name: the order calculation compares an account's command way with their key.
    /// </summary>
    public partial class OperWay
    {
        private readonly string name;

        private OperWay(string name)
        {
            this.name = name;
        }

        public static OperWay 式样书回购 { get; } = new OperWay("式样书回购");
        public static OperWay 银行间回购 { get; } = new OperWay("银行间回购");
        public static OperWay 指令 { get; } = new OperWay("指令");

        // The operation way of an order from the standard-basket (benchmark trading) system: 24, as the
        // standard-basket command screen notes beside its use (0 API, 26 planned task, 24 benchmark trading system).
        public static int standardbasketsystem { get; set; } = 24;

        /// <summary>
        /// The way's comm_oper_way value in the loaded dictionary; empty when the dictionary has no
        /// way of that name (then no command's way matches it).
        /// </summary>
        public string DicKey
        {
            get
            {
                DataDictionaryModel item = DataDictionaryCenter.Instance.DataDictionarys.FirstOrDefault(d => d.Dictionary_Field == "comm_oper_way" && d.Item_name == name);
                return item == null ? "" : item.Item_value;
            }
        }
    }
}
