// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum ClientType
    {
        BaiduGengDanTrader,
        BasketOrderBuy,
        BasketOrderSell,
        BondCommand,
        CentralizedOrderClient,
        CentralizedOrderDetailInfo,
        CentralizedTradeBlock,
        CLIENT_GROUP_TRADE,
        ClientTrader,
        ClientTradeUnitDetail,
        CommandOrder,
        DIRECT_REPAYMENT_VOUCHER_Order,
        DirectRepaymentVoucherCommand,
        EquityRestInfoView,
        FutuInvestCommandExe,
        FutuPreOrderOrderDetail,
        GroupTradeHK,
        HighNavClient,
        HKPtongTrade,
        InStockTrading,
        Jalvabex,
        JHTradeModule,
        JHTradeModule_Buy,
        JHTradeModule_Sell,
        ManageStrategyOrderDetailInfo,
        MultiAccountHKLG,
        Other,
        ParkAndHedgeOptionExe,
        StockCommandHKInfo,
        StockGroupTrade,
        SwitchExeBasketOrderBuy,
        SwitchExeBasketOrderSell,
        SwitchExeEnd,
        SwitchExeOrder,
        WHSK,
        WinStockMultiAccount,
        WinStockMultiTrader,
        期权下单框,
    }
}
