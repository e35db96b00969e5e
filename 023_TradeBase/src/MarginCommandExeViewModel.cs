using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.LDproto;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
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
        private List<MultiRzrqOrderModel> _sendOrderInfos = new List<MultiRzrqOrderModel>();

        protected override ConfigType ExeConfigType
        {
            get { return ConfigType.Rzrq; }
        }

        protected override ClientType ExeClientType
        {
            get { return ClientType.RzrqComm; }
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
            _sendOrderInfos = _model.GenerationMutilRzRqOrder(ref totalQty, ref sendId, CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER), accounts, _calcParam);
            if (_sendOrderInfos.Count == 0)
            {
                Alert("没有可下单的账户！");
                return;
            }
            var opr = OperatorManager.Instance.GetOperatorInfo();
            foreach (var item in _sendOrderInfos)
            {
                string errorMsg = null;
                ReqBaseDTO req;
                if (item.Order_dir == (int)RZRQDirection.融资买入 || item.Order_dir == (int)RZRQDirection.融券卖出)
                {
                    var dto = new ReqFunctdsecuL_4_138DTO(opr.CommonDTO);
                    dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
                    dto.order_oper_way = "81";
                    dto.exch_group_no = item.Exch_group_No;
                    dto.asset_acco_no = item.AssetAccoNo;
                    dto.exch_no = item.Exchange_no;
                    dto.stock_code = item.StockCode;
                    dto.order_dir = item.Order_dir;
                    dto.order_qty = item.Order_qty;
                    dto.price_type = item.PriceType;
                    dto.order_price = item.Order_price;
                    dto.order_batch_no = item.OrderBatchNo;
                    dto.acco_concat_info = item.Acco_Concat_Info;
                    req = dto;
                }
                else
                {
                    var dto = new ReqFunctdsecuL_4_130DTO(opr.CommonDTO);
                    dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
                    dto.order_oper_way = "81";
                    dto.exch_group_no = item.Exch_group_No;
                    dto.asset_acco_no = item.AssetAccoNo;
                    dto.exch_no = item.Exchange_no;
                    dto.stock_code = item.StockCode;
                    dto.order_dir = item.Order_dir;
                    dto.order_qty = item.Order_qty;
                    dto.price_type = item.PriceType;
                    dto.order_price = item.Order_price;
                    dto.order_batch_no = item.OrderBatchNo;
                    dto.acco_concat_info = item.Acco_Concat_Info;
                    req = dto;
                }
                req.StrTag = item.SendId.ToString();
                if (!opr.TradeLogic.AsyncSend(req, ref errorMsg, OnOrderReplied, 5000))
                {
                    item.OrderMsg = "融资融券订单下达失败" + errorMsg;
                    MessageLogCenter.Instance.AddErrorMessage(item.OrderMsg);
                    Logger.Info(item.OrderMsg);
                }
            }
        }

        /// <summary>A rejected order is reported in the message log; the reply is matched by its send id.</summary>
        private void OnOrderReplied(ReqBaseDTO req, LDFastMessageAdapter reply)
        {
            var info = _sendOrderInfos.FirstOrDefault(o => o.SendId.ToString() == req.StrTag);
            if (info != null)
                info.OrderMsg = req.IsSuccess ? "订单下达成功" : req.ErrorInfo;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage("融资融券订单下达失败" + req.ErrorInfo);
                Logger.Info("融资融券订单下达失败" + req.ErrorInfo);
            }
        }
    }
}
