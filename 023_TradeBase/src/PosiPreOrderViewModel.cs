/*
 * Turns selected positions into conditional pre-orders. DoPreOrderOK checks the selection and
 * takes one PRE_STRATEGY batch number. It builds one PreOrderInfo per position from that
 * position's contract data and latest price, then shows the confirmation dialog with the
 * OrderParam template. After confirmation, a feedback dialog is shown. While it is open, its
 * OnSendOrderInfo event calls SendPreOrderInfo, which sends each request on a background task.
 * Replies go through Instance_OnPreOrderReceviedCallBack to that dialog while prehintView is still
 * set.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using System.Collections.Generic;
using System.Threading.Tasks;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public class PosiPreOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only while the feedback dialog is shown. Replies that arrive after it is cleared are
        /// dropped.
        /// </summary>
        private PreOrderHintViewModel prehintView;

        public PosiPreOrderViewModel()
        {
        }

        public void DoPreOrderOK(List<StockPositionInfo> posiList)
        {
            // A null or empty selection is rejected before any lookup or batch number is taken.
            if (posiList == null || posiList.Count == 0)
            {
                Alert("未选中任何持仓记录");
                return;
            }

            // Code info, the HK and bond flags and the latest price of the first position are
            // passed to the confirm dialog; each order uses its own position's values.
            var codeData = CodeDC.Ins.FastFindFirst(posiList[0].Exchange_no, posiList[0].StockCode);

            if (codeData == null || codeData.CodeInfo == null)
            {
                Alert("未找到该代码信息，市场：" + posiList[0].Exchange_no + "，证券代码：" + posiList[0].StockCode);
                return;
            }

            // A batch number of 0 counts as failure. One batch number is shared by every pre-order
            // built below.
            int batch_no = CommomDC.Ins.GetBizBatchNo(BizNoType.PRE_STRATEGY);

            if (batch_no == 0)
            {
                Alert("获取条件单批号失败");
                return;
            }

            // Exchange numbers 3 and 4 are treated as HK. The same test per position sets the order
            // operation way and the pre-order models; this flag is passed to the confirm dialog.
            bool isHK = codeData.CodeInfo.ExchangeNo == 3
                       || codeData.CodeInfo.ExchangeNo == 4;
            bool isBond = codeData.CodeInfo.IsBond;

            List<PreOrderInfo> strategyItems = new List<PreOrderInfo>();
            int sendindex = 0;

            // Latest prices are fetched with a 5000 timeout; each position's own price becomes its
            // order price.
            double lastPrice = DC.QuotationDC.Instance.GetLastPrice(codeData.CodeInfo.ExchangeNo, codeData.CodeInfo.StockCode, 5000);

            foreach (var posi in posiList)
            {
                // Each position is looked up again. An unknown code aborts the whole batch before
                // any dialog opens.
                var posiCode = CodeDC.Ins.FastFindFirst(posi.Exchange_no, posi.StockCode);
                if (posiCode == null || posiCode.CodeInfo == null)
                {
                    Alert("未找到该代码信息，市场：" + posi.Exchange_no + "，证券代码：" + posi.StockCode);
                    return;
                }
                bool posiHK = posiCode.CodeInfo.ExchangeNo == 3
                       || posiCode.CodeInfo.ExchangeNo == 4;
                bool posiBond = posiCode.CodeInfo.IsBond;
                double posiLastPrice = DC.QuotationDC.Instance.GetLastPrice(posiCode.CodeInfo.ExchangeNo, posiCode.CodeInfo.StockCode, 5000);

                // SendId numbers the pre-orders 1, 2, 3 and so on, in selection order.
                sendindex = sendindex + 1;
                var oi = new PreOrderInfo(posiHK, posiBond);

                oi.SendId = sendindex;//数据Id

                oi.pd_no = posi.Product_No;
                oi.Product_Name = posi.Product_Name;
                oi.exch_group_no = posi.Exch_group_No;
                oi.Exch_Group_Name = posi.Exch_group_name;
                oi.asset_acco_no = posi.AssetAccoNo;
                oi.AssetAccoName = posi.Asset_account_name;
                oi.StockCode = posi.StockCode;
                oi.StockName = posi.StockName;
                oi.exch_no = posi.Exchange_no;
                oi.Exchange_name = posi.Exchange_name;
                // Every pre-order gets the same fixed direction and price type, with command id
                // and command batch set to 0.
                oi.OrderDirection = 2;
                // The whole available quantity of the position is used, with any fractional part
                // dropped.
                oi.OrderVolume = (long)posi.Order_available_qty;
                oi.price_type = 1;
                oi.comm_id = 0;
                oi.comm_batch_no = 0;
                oi.OrderPrice = posiLastPrice;

                if (posiCode.CodeInfo != null)
                {
                    // The contract's price step sets both the price tick and the offset tick;
                    // Precision sets the volume decimals.
                    oi.OrderPriceMinUnit = (double)posiCode.CodeInfo.StepPrice;
                    oi.OffsetMinUnit = (double)posiCode.CodeInfo.StepPrice;
                    oi.VolumeDecimal = posiCode.CodeInfo.Precision;
                }

                oi.pre_batch_no = (ulong)batch_no;//批号
                oi.order_oper_way = posiHK ? "2071" : "2013";// 条件单
                oi.is_strategy_pre = 0;

                strategyItems.Add(oi);
            }

            if (strategyItems.Count == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    Alert("没有可下单的账户！");
                });
                return;
            }


            var strategyConfigModel = new SetupTemplateModel();


            // The template is loaded from the OrderParam configuration into a fresh model, which
            // is then passed to the confirmation dialog.
            strategyConfigModel = SetupTemplateHelper.LoadTraderConfig(strategyConfigModel, ConfigType.OrderParam);
            var DlgPreOrderConfirmVm = new PreOrderConfirmDlgViewModel();

            DlgPreOrderConfirmVm.LoaderPreOrderInfos(strategyItems, strategyConfigModel, lastPrice, true, isHK,isBond);
            var result = ShowDialog<PreOrderConfirmDlgView>(DlgPreOrderConfirmVm);
            // Anything but a true result leaves without showing the feedback dialog or sending
            // anything.
            if (result != true)
            {
                return;
            }
            prehintView = new PreOrderHintViewModel();

            // The handler is attached before the dialog opens and removed after ShowDialog
            // returns. prehintView is then cleared so late replies are ignored.
            prehintView.OnSendOrderInfo += SendPreOrderInfo;
            prehintView.TitilText = "条件单下达反馈";
            // The dialog gets both the built items and the list the confirmation dialog produced.
            prehintView.ShowOrderInfoRsps(strategyItems, DlgPreOrderConfirmVm.PreOrderList);
            ShowDialog<PreOrderHintView>(prehintView);
            prehintView.OnSendOrderInfo -= SendPreOrderInfo;
            prehintView = null;
        }

        /// <summary>
        /// 合并发送预下单
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        private void SendPreOrderInfo(List<ReqFunctdsecuL_4_42DTO> sendOrderInfos)
        {
            // Runs on a background task so the calling dialog is not blocked. Each request is sent
            // with a 5000 timeout and this class's callback. A failed send is logged to
            // MessageLogCenter, and the remaining requests are still sent.
            Task.Factory.StartNew(() =>
            {
                var operater = OperatorManager.Instance.GetOperatorInfo();
                foreach (var sendinfo in sendOrderInfos)
                {
                    if (!operater.TradeLogic.AsyncSend(sendinfo, out string errormsg, Instance_OnPreOrderReceviedCallBack, 5000))
                    {
                        MessageLogCenter.Instance.AddErrorMessage(errormsg);
                    }
                }
            });
        }

        /// <summary>
        /// 合并预下单回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnPreOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request first, then forwards the reply only if
            // the feedback dialog is still open.
            req.OnReceviedCallBack -= Instance_OnPreOrderReceviedCallBack;
            if (prehintView != null)
            {
                prehintView.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
    }
}
