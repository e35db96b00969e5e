using System;
using System.Collections.Generic;
using LDsdkDefineEx;
using MelviZo;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.Connection
{
    /// <summary>
    /// The trading server's pushes, registered after sign-in (TraderDataCenterManager.Init) on the
    /// operator's trading connection: each topic that a trading center keeps, whose published
    /// record is read as the loads read their rows and handed to that center's OnPush (the
    /// securities desk's orders and positions, the futures desk's orders, commands, trades and
    /// positions, the desks' capital); an order also goes to its desk's OrderDC, and a securities
    /// trade (secu.rptstrike, which no center's OnPush takes) to StrikeDC.Secu, as the loads keep them;
    /// a securities command (secu.comm) to CommandDC.Secu and the desk's commands, a strategy
    /// (secu.strategyupdate) to StrategyDC and the desk's mother orders, a task reminder
    /// (pub.operatortask, a dropped one marked is_delete) to the desk's kept reminders.
    /// </summary>
    internal static class TradePushes
    {
        private static readonly Dictionary<string, Action<string, LDFastMessageAdapter>> Handlers = new Dictionary<string, Action<string, LDFastMessageAdapter>>
        {
            { TopicType.SECU_ORDER, (t, m) => Hand<TradingRecordLoads.OrderRow>(m, r => Order(OrderDC.Secu, Stock.OnPush, t, r.ToOrder())) },
            { TopicType.SECU_COMM, (t, m) => Hand<TradingRecordLoads.CommandRow>(m, r => Command(r)) },
            { TopicType.SECU_STRATEGYUPDATE, (t, m) => Hand<TradingRecordLoads.StrategyRow>(m, r => Strategy(r)) },
            { TopicType.PUB_OPERATORTASK, (t, m) => Hand<CenterLoads.OptTaskRow>(m, r => Stock.UpdateOptTaskInfo(r.ToTask())) },
            { TopicType.SECU_RPTSTRIKE, (t, m) => Hand<TradingRecordLoads.StrikeRow>(m, r => StrikeDC.Secu.Update(r.ToStrike())) },
            { TopicType.SECU_ASACPOSI, (t, m) => Hand<StockPositionInfoModel>(m, r => Stock.OnPush(t, r)) },
            { TopicType.SECU_EXGPPOSI, (t, m) => Hand<StockPositionInfoModel>(m, r => Stock.OnPush(t, r)) },
            { TopicType.SECU_ASACCAPITAL, (t, m) => Hand<AccountModel>(m, r => AccountDataCenterManager.Instance.InStockAccountDataCenter.OnPush(t, r)) },
            { TopicType.SECU_EXGPCAPITAL, (t, m) => Hand<AccountModel>(m, r => AccountDataCenterManager.Instance.InStockAccountDataCenter.OnPush(t, r)) },
            { TopicType.FUTU_ORDER, (t, m) => Hand<TradingRecordLoads.OrderRow>(m, r => Order(OrderDC.Futu, Futu.OnPush, t, r.ToOrder())) },
            { TopicType.FUTU_COMM, (t, m) => Hand<FutuCommandInfoModel>(m, r => Futu.OnPush(t, CenterLoads.WithNames(r))) },
            { TopicType.FUTU_REPORT, (t, m) => Hand<TradingRecordLoads.StrikeRow>(m, r => Futu.OnPush(t, CenterLoads.ToTraderInfo(r))) },
            { TopicType.FUTU_ASACPOSI, (t, m) => Hand<PositionInfoModel>(m, r => Futu.OnPush(t, r)) },
            { TopicType.FUTU_EXGPPOSI, (t, m) => Hand<PositionInfoModel>(m, r => Futu.OnPush(t, r)) },
            { TopicType.FUTU_ASACCAPITAL, (t, m) => Hand<AccountModel>(m, r => AccountDataCenterManager.Instance.InAccountDataCenter.OnPush(t, r)) },
            { TopicType.FUTU_EXGPCAPITAL, (t, m) => Hand<AccountModel>(m, r => AccountDataCenterManager.Instance.InAccountDataCenter.OnPush(t, r)) },
        };

        private static StockTradingDataCenter Stock
        {
            get { return TraderDataCenterManager.Instance.InStockTradingDataCenter; }
        }

        private static FutuTradingDataCenter Futu
        {
            get { return TraderDataCenterManager.Instance.InFutuTradingDataCenter; }
        }

        /// <summary>Registers the topics on the connection (once a connection: a new sign-in registers them anew).</summary>
        public static void Register(CConnectionIAdapter connection)
        {
            connection.OnPublish -= OnPublish;
            connection.OnPublish += OnPublish;
            foreach (string topic in Handlers.Keys)
            {
                connection.Register(topic);
            }
        }

        private static void OnPublish(string topic, LDFastMessageAdapter message)
        {
            Action<string, LDFastMessageAdapter> hand;
            if (Handlers.TryGetValue(topic, out hand))
            {
                hand(topic, message);
            }
            message.FreeMsg();
        }

        private static void Hand<TRow>(LDFastMessageAdapter message, Action<TRow> push) where TRow : new()
        {
            MessageMapping.Parse<TRow>(message).ForEach(push);
        }

        private static void Command(TradingRecordLoads.CommandRow row)
        {
            CommandDC.Secu.Update(row.ToCommand());
            Stock.UpdateStockCommandInfo(CenterLoads.ToStockCommandInfo(row));
        }

        private static void Strategy(TradingRecordLoads.StrategyRow row)
        {
            StrategyDC.Ins.Update(row.ToStrategy());
            Stock.UpdateMotherOrder(CenterLoads.ToMotherOrder(row));
        }

        private static void Order(OrderDC store, Func<string, object, bool> push, string topic, OrderData order)
        {
            store.Update(order);
            push(topic, new OrderInfo(order));
        }
    }
}
