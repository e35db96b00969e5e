using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;

// The grid rows of the data centers' records: each row type is a BaseSelectBindModel of the
// record it shows, with the parameterless constructor through which the grids create it.
namespace WELVAVEX.Client.DataCenter
{
    public partial class OrderInfo : BaseSelectBindModel<OrderData>
    {
        public OrderInfo()
        {
        }

        /// <summary>Whether the order record is this row's: the same order number.</summary>
        public override bool Compare(OrderData data)
        {
            return data != null && Convert.ToUInt64((object)data.OrderId ?? 0UL) == OrderId;
        }
    }

    public partial class StockOrderSumInfo : BaseSelectBindModel<SumOrderData>
    {
        public override void Create(SumOrderData data)
        {
            Update(data);
        }

        /// <summary>The order summary's values under the names the order summary grids read.</summary>
        public override void Update(SumOrderData data)
        {
            Batch_no = Convert.ToInt32(data.BatchNo);
            Operator_no = data.OperatorNo;
            Oporator_no = data.OperatorNo;
            Oper_Kind = data.OrderOperWay;
            Order_dir = data.OrderDir;
            Order_qty = data.OrderQty;
            Execution_qty = data.ExecutionQty;
            Cancel_qty = data.CancelQty;
            Waste_qty = data.WasteQty;
            Order_sum_status = data.Status;
            CodeData code = (object)data.Code as CodeData;
            if (code != null && code.CodeInfo != null)
            {
                StockCode = code.CodeInfo.Code;
                StockCodeNo = code.CodeInfo.CodeNo;
                StockName = code.CodeInfo.Name;
                Exchange_no = code.CodeInfo.ExchangeNo;
            }
        }

        /// <summary>Whether the summary record is this row's: the same order batch.</summary>
        public override bool Compare(SumOrderData data)
        {
            return data != null && Convert.ToInt32(data.BatchNo) == Batch_no;
        }
    }

    public partial class MotherOrderModel : BaseSelectBindModel<StrategyData>
    {
        public override void Update(StrategyData data)
        {
            Create(data);
        }

        /// <summary>Whether the strategy record is this row's: the same strategy number.</summary>
        public override bool Compare(StrategyData data)
        {
            return data != null && data.StrategyId == strategy_id;
        }
    }

    /// <summary>The key of a row's account: its product, asset account and exchange group numbers.</summary>
    internal static class RowKeys
    {
        public static string Of(AccountData account, params object[] rest)
        {
            int productNo = account == null || account.Product == null ? 0 : (int)account.Product.No;
            int assetAccoNo = account == null || account.AssetAccount == null ? 0 : Convert.ToInt32((object)account.AssetAccount.No);
            int exchGroupNo = account == null || account.ExchGroup == null ? 0 : (int)account.ExchGroup.No;
            return Kept.Key(productNo, assetAccoNo, exchGroupNo) + "|" + Kept.Key(rest);
        }
    }
}

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class StrategySumInfo : BaseSelectBindModel<SumStrategyData>
    {
        public override void Create(SumStrategyData data)
        {
            Update(data);
        }

        /// <summary>The strategy summary's values under the names the strategy summary grids read.</summary>
        public override void Update(SumStrategyData data)
        {
            StrategyBatchNo = data.StrategyBatchNo;
            order_batch_no = data.OrderBatchNo;
            Acco_concat_info = data.AcooConcatInfo;
            strategy_date = data.StrategyDate;
            StrategySumStatus = data.StrategyStatus;
            CodeData code = (object)data.Code as CodeData;
            if (code != null && code.CodeInfo != null)
            {
                StockCode = code.CodeInfo.Code;
                stock_code = code.CodeInfo.Code;
                stock_code_no = code.CodeInfo.CodeNo;
                exch_no = code.CodeInfo.ExchangeNo;
            }
        }

        /// <summary>Whether the summary record is this row's: the same strategy batch.</summary>
        public override bool Compare(SumStrategyData data)
        {
            return data != null && data.StrategyBatchNo == StrategyBatchNo;
        }
    }
}

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class FutuPosiInfo : BaseSelectBindModel<FutuPosiData>
    {
        private string rowKey;

        public override void Create(FutuPosiData data)
        {
            Update(data);
        }

        /// <summary>The futures position's account, contract, side, hedge type and quantities.</summary>
        public override void Update(FutuPosiData data)
        {
            rowKey = KeyOf(data);
            AccountData account = data.Account;
            ProductNo = account == null || account.Product == null ? 0 : (int)account.Product.No;
            AssetAccoNo = account == null || account.AssetAccount == null ? 0 : Convert.ToInt32((object)account.AssetAccount.No);
            ExchGroupNo = account == null || account.ExchGroup == null ? 0 : (int)account.ExchGroup.No;
            Code = data.Code;
            CodeNo = data.codeNo;
            LngshtType = data.LngshtType;
            HedgeType = data.HedgeType;
            HoldQty = Convert.ToInt64((object)data.HoldQty ?? 0);
        }

        /// <summary>Whether the position record is this row's: the same account, contract, side and hedge type.</summary>
        public override bool Compare(FutuPosiData data)
        {
            return data != null && rowKey != null && KeyOf(data) == rowKey;
        }

        private static string KeyOf(FutuPosiData data)
        {
            return RowKeys.Of(data.Account, data.codeNo, data.LngshtType, data.HedgeType);
        }
    }

    public partial class StrikeInfo : BaseSelectBindModel<WELVAVEX.Client.DataCenter.Threading.StrikeData>
    {
        private string strikeId;

        public override void Create(WELVAVEX.Client.DataCenter.Threading.StrikeData data)
        {
            Update(data);
        }

        public override void Update(WELVAVEX.Client.DataCenter.Threading.StrikeData data)
        {
            strikeId = Convert.ToString((object)data.StrikeId);
        }

        /// <summary>Whether the trade record is this row's: the same trade number.</summary>
        public override bool Compare(WELVAVEX.Client.DataCenter.Threading.StrikeData data)
        {
            return data != null && strikeId != null && Convert.ToString((object)data.StrikeId) == strikeId;
        }
    }
}

namespace WELVAVEX.Client.DataCenter.Enums
{
    public partial class RzrqPosiInfo : BaseSelectBindModel<RzrqPosiData>
    {
        private string rowKey;

        public override void Create(RzrqPosiData data)
        {
            Update(data);
        }

        public override void Update(RzrqPosiData data)
        {
            rowKey = KeyOf(data);
            StockCodeNo = data.codeNo;
        }

        /// <summary>Whether the debt position is this row's: the same account and code.</summary>
        public override bool Compare(RzrqPosiData data)
        {
            return data != null && rowKey != null && KeyOf(data) == rowKey;
        }

        private static string KeyOf(RzrqPosiData data)
        {
            return RowKeys.Of(data.Account, data.codeNo);
        }
    }

    public partial class RzrqPosiDetailInfo : BaseSelectBindModel<RzrqDetailPosiData>
    {
        private string rowKey;

        public override void Create(RzrqDetailPosiData data)
        {
            Update(data);
        }

        public override void Update(RzrqDetailPosiData data)
        {
            rowKey = KeyOf(data);
            DebtType = data.DebtType;
        }

        /// <summary>Whether the debt detail is this row's: the same account and debt type (the record carries no number of its own).</summary>
        public override bool Compare(RzrqDetailPosiData data)
        {
            return data != null && rowKey != null && KeyOf(data) == rowKey;
        }

        private static string KeyOf(RzrqDetailPosiData data)
        {
            return RowKeys.Of(data.Account, data.DebtType);
        }
    }
}

namespace WELVAVEX.Client.TradingInfo
{
    public partial class StockCommandInfo : BaseSelectBindModel<CommandData>
    {
        /// <summary>Whether the command record is this row's: the same command number.</summary>
        public override bool Compare(CommandData data)
        {
            return data != null && data.CommandId == Command_id;
        }
    }

    public partial class StockCommandSumInfo : BaseSelectBindModel<SumCommandData>
    {
        public StockCommandSumInfo()
        {
        }

        public override void Create(SumCommandData data)
        {
            Update((object)data);
        }

        public override void Update(SumCommandData data)
        {
            Update((object)data);
        }

        /// <summary>Whether the summary record is this row's: the same command batch.</summary>
        public override bool Compare(SumCommandData data)
        {
            return data != null && data.BatchNo == Batch_no;
        }
    }

    public partial class ProductSwitchCommandInfo
    {
        private int? switchCommandNo;

        public override void Create(global::WELVAVEX.Client.DataCenter.Data.ProductSwitchCommandData data)
        {
            Update(data);
        }

        /// <summary>The switch command's values (every member under the same name; its command numbers as Command_id_str).</summary>
        public override void Update(global::WELVAVEX.Client.DataCenter.Data.ProductSwitchCommandData data)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(data, this);
            Command_id_str = data.CommIdStr;
            switchCommandNo = data.ProductSwitchCommandNo;
        }

        /// <summary>Whether the switch command record is this row's: the same switch command number.</summary>
        public override bool Compare(global::WELVAVEX.Client.DataCenter.Data.ProductSwitchCommandData data)
        {
            return data != null && switchCommandNo == data.ProductSwitchCommandNo;
        }
    }
}

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class PreFutuOrderInfo : BaseSelectBindModel<PreFutuOrderData>
    {
    }
}

namespace WELVAVEX.Client.Commom.SendOrder
{
    public partial class PendOrderInfo : BaseSelectBindModel<WELVAVEX.Client.Commom.Resources.PendOrderData>
    {
    }
}
