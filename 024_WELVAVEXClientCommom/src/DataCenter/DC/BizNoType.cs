// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public enum BizNoType
    {
        AggregateStockCommand,
        CallAuction,
        Command,
        CommandBizBatchNo,
        CommandTrading,
        commbatch_no,
        Cross_market,
        DocOrderBatchNo,
        FutuCommandOrder,
        FutuMultiRiskCalc,
        GeneralCommandBatch,
        HLDBatchNo,
        InvestGroupSendNo,
        MulitCommand,
        MULTI_ORDER,
        MultiAcc,
        MultiRzrqCommand,
        MutiCount,
        NoType_Option_Command,
        order,
        Order,
        ORDER,
        OrderBatch,
        OrderBatchNo,
        OWN_CONTRACT,
        PRE_PREPARE_BizNo,
        PRE_STRATEGY,
        PreOrder,
        RZRQAOP,
        SingleOrder,
        StockCommand,
        Strategy,
        switchcomm_no,
        Trade,
        TradingStrategyBatchNo,
        TradingStrategyChallengerBatchNo,
        WTPH,
        WTPICCJSL,
        指令批次号,
        条件单,
        沪深跨所批次号,
        网上委托批次,
        网上委托接口编号,
    }
}
