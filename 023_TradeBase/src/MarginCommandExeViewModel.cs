using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Contract.LDproto;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.TradingInfo;
using System.Collections.Generic;
using System.Linq;

namespace TradeBase
{
    /// <summary>
    /// View model of the margin (financing and securities lending) command execution screen: the
    /// stock command screen's behaviour, for margin commands (directions 5 to 8) sent as margin
    /// orders, financing buys and lending sells through 4_138 and the rest through 4_130.
    /// </summary>
    public class MarginCommandExeViewModel : StockCommandExeViewModel
    {
        protected override ConfigType ExeConfigType
        {
            get { return ConfigType.Rzrq; }
        }

        protected override ClientType ExeClientType
        {
            get { return ClientType.RzrqComm; }
        }

        protected override string[] ExeOperWays
        {
            get { return OrderOperKindConstType.RZRQCommandOrderView; }
        }

        protected override bool IsBuyDir(int dir)
        {
            return dir == (int)RZRQDirection.融资买入 || dir == (int)RZRQDirection.买券还券;
        }

        protected override bool IsSellDir(int dir)
        {
            return dir == (int)RZRQDirection.融券卖出 || dir == (int)RZRQDirection.卖券还款;
        }

        protected override void SendOrders(List<AccountItem> accounts)
        {
            long totalQty = 0;
            int sendId = 0;
            var sendOrderInfos = _model.GenerationMutilRzRqOrder(ref totalQty, ref sendId, CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER), accounts, _calcParam);
            if (sendOrderInfos.Count == 0)
            {
                Alert("没有可下单的账户！");
                return;
            }
            // Financing buys and lending sells go as orders, the repayments as repayment orders;
            // rejected ones reach the message log.
            var orders = sendOrderInfos.Select(item => new OrderInfo
            {
                Exch_group_No = item.Exch_group_No,
                Asset_account_No = item.AssetAccoNo,
                Exchange_no = (int)item.Exchange_no,
                StockCode = item.StockCode,
                Direction = item.Order_dir,
                VolumeTotalOriginal = (long)item.Order_qty,
                PriceType = (int)item.PriceType,
                LimitPrice = item.Order_price,
                Batch_no = item.OrderBatchNo,
                Acco_concat_info = item.Acco_Concat_Info,
                Order_oper_way = _calcParam.OrderOperWay,
            }).ToList();
            RiskModel.SendSecuOrders(orders, o => o.Direction != (int)RZRQDirection.融资买入 && o.Direction != (int)RZRQDirection.融券卖出);
        }
    }
}
