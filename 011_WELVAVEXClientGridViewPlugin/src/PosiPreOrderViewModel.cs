/*
 * Turns the selected holdings into pre-order rows, lets the user confirm them in a dialog, then
 * opens a feedback dialog that sends the confirmed requests and shows the server replies.
 * DoPreOrderOK runs the user-facing flow on the calling thread. While the feedback dialog is open,
 * its OnSendOrderInfo event calls SendPreOrderInfo, which sends each request on a background task.
 * Replies come back through Instance_OnPreOrderReceviedCallBack and are forwarded through the
 * prehintView field. That field is set only while the feedback dialog is open, so replies arriving
 * after it closes are dropped.
 */
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using WELVAVEX.ClientPlugin.MessageILog;
using LDsdkDefineEx;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 仓位预下条件单
    /// </summary>
    public class PosiPreOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// 下达条件单后反馈消息框
        /// </summary>
        private PreOrderHintViewModel prehintView;

        public PosiPreOrderViewModel()
        {
        }
        /// <summary>
        /// 预下条件点击OK
        /// </summary>
        /// <param name="posiList"></param>
        public void DoPreOrderOK(List<StockPositionInfo> posiList)
        {
            // A null or empty selection stops here, before any code lookup or batch number
            // request.
            if (posiList == null || posiList.Count == 0)
            {
                Alert("未选中任何持仓记录");
                return;
            }
            // Code info, last price and OTC/bond flags of the first holding are passed to the
            // confirm dialog; each row uses its own holding's values.
            var codeModel = DC.CodeDC.Ins.FastFindFirst(posiList[0].Exchange_no, posiList[0].StockCode);
            if (codeModel == null || codeModel.CodeInfo == null)
            {
                Alert("未找到该代码信息，市场：" + posiList[0].Exchange_no + "，证券代码：" + posiList[0].StockCode);
                return;
            }
            // All rows share one batch number, and a returned 0 is treated as failure. The batch
            // number is fetched before the loop, so a later lookup failure leaves it unused.
            int batchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.条件单);
            if (batchNo == 0)
            {
                Alert("获取条件单批号失败");
                return;
            }

            // An ExchangeNo of 3 or 4 counts as OTC. These first-holding flags only configure the
            // confirm dialog.
            bool isOTC = codeModel.CodeInfo.ExchangeNo == 3 || codeModel.CodeInfo.ExchangeNo == 4;
            bool isBond = codeModel.CodeInfo.IsBond;

            var list = new List<PreOrderInfo>();
            int sendId = 0;
            // Last prices are fetched with a 5000 timeout argument; each holding's own last price
            // becomes its row's order price.
            double lastPrice = DC.QuotationDC.Instance.GetLastPrice(codeModel.CodeInfo.ExchangeNo, codeModel.CodeInfo.StockCode, 5000);

            // If any holding's code cannot be resolved, the whole operation is aborted and the
            // rows built so far are discarded.
            foreach (var item in posiList)
            {
                var itemCode = DC.CodeDC.Ins.FastFindFirst(item.Exchange_no, item.StockCode);
                if (itemCode == null || itemCode.CodeInfo == null)
                {
                    Alert("未找到该代码信息，市场：" + item.Exchange_no + "，证券代码：" + item.StockCode);
                    return;
                }
                bool itemOTC = itemCode.CodeInfo.ExchangeNo == 3 || itemCode.CodeInfo.ExchangeNo == 4;
                // SendId numbers the rows from 1 in selection order, so three holdings get 1, 2
                // and 3.
                sendId = sendId + 1;
                var model = new PreOrderInfo(itemOTC, itemCode.CodeInfo.IsBond, false, null, false);
                model.SendId = sendId;
                model.pd_no = item.Product_No;
                model.Product_Name = item.Product_Name;
                model.exch_group_no = item.Exch_group_No;
                model.Exch_Group_Name = item.Exch_group_name;
                model.asset_acco_no = item.AssetAccoNo;
                model.AssetAccoName = item.Asset_account_name;
                model.StockCode = item.StockCode;
                model.StockName = item.StockName;
                model.exch_no = item.Exchange_no;
                model.Exchange_name = item.Exchange_name;
                model.OrderDirection = 2;
                // The quantity is the available quantity minus what is already pre-ordered for
                // sale, computed as signed 64-bit values. For example, 1000 available and 300
                // pre-ordered gives 700. The same figure seeds both PosiQty and OrderVolume.
                model.PosiQty = (long)item.Order_available_qty - (long)item.PreOrderSellQty;
                model.OrderVolume = (long)item.Order_available_qty - (long)item.PreOrderSellQty;
                model.price_type = 1;
                model.comm_id = 0;
                model.comm_batch_no = 0;
                model.OrderPrice = DC.QuotationDC.Instance.GetLastPrice(itemCode.CodeInfo.ExchangeNo, itemCode.CodeInfo.StockCode, 5000);

                if (itemCode.CodeInfo != null)
                {
                    // Both the price tick and the offset tick use the code's StepPrice.
                    model.OrderPriceMinUnit = (double)itemCode.CodeInfo.StepPrice;
                    model.OffsetMinUnit = (double)itemCode.CodeInfo.StepPrice;
                    model.VolumeDecimal = itemCode.CodeInfo.Precision;
                    model.UnitQty = itemCode.CodeInfo.MinUnit;
                }
                model.pre_batch_no = (ulong)batchNo;           //条件单下达批号
                model.order_oper_way = itemOTC ? "2071" : "2013";  //OTC为2071
                model.is_strategy_pre = 0;                       //是否策略预埋
                list.Add(model);
            }

            if (list.Count == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    Alert("没有可下单的账户！");
                    return;
                });
                return;
            }
            var setupTemplate = new SetupTemplateModel();
            // The saved one-click condition-order template is loaded into the new model and handed
            // to the confirm dialog with the rows.
            setupTemplate = SetupTemplateHelper.LoadTraderConfig(setupTemplate, ConfigType.一键条件单);
            var dlgmodel = new PosiPreOrderConfirmDlgViewModel();
            dlgmodel.LoaderPreOrderInfos(list, setupTemplate, lastPrice, true, isOTC, isBond);
            var result = ShowDialog<PosiPreOrderConfirmDlgView>(dlgmodel);
            // Both false and null (the dialog was closed without confirming) end the flow.
            if (result != true)
                return;
            prehintView = new PreOrderHintViewModel();
            // The handler is attached before the modal dialog opens because the dialog raises
            // OnSendOrderInfo while it is showing. It is detached afterwards, and the field is
            // cleared so late replies are ignored.
            prehintView.OnSendOrderInfo += SendPreOrderInfo;
            prehintView.TitilText = "条件单下达反馈";
            prehintView.ShowOrderInfoRsps(list, dlgmodel.PreOrderList);
            ShowDialog<PreOrderHintView>(prehintView);
            prehintView.OnSendOrderInfo -= SendPreOrderInfo;
            prehintView = null;
        }
        /// <summary>
        /// 下达委托单
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        private void SendPreOrderInfo(List<ReqFunctdsecuL_4_42DTO> sendOrderInfos)
        {
            // Sending runs on a background task so the dialog stays responsive. Requests are sent
            // one by one in list order with a 5000 timeout argument, and each one registers the
            // reply callback.
            Task.Factory.StartNew(() =>
            {
                var oper = OperatorManager.Instance.GetOperatorInfo();
                string seqid = null;
                foreach (var item in sendOrderInfos)
                {
                    if (!oper.TradeLogic.AsyncSend(item, ref seqid, Instance_OnPreOrderReceviedCallBack, 5000))
                    {
                        // When AsyncSend returns false, the error is logged under the seqid that
                        // the call wrote through ref. The loop then goes on with the next request.
                        MessageLogCenter.Instance.AddErrorMessage(seqid, 0, 0);
                    }
                }
            });
        }
        /// <summary>
        /// 收到服务器返回
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnPreOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler is removed from the request first, so each request's reply is handled
            // only once. The reply is then passed to the feedback dialog if it is still open.
            req.OnReceviedCallBack -= Instance_OnPreOrderReceviedCallBack;
            if(prehintView != null)
            {
                prehintView.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
    }
}
