/*
 * Confirms a list of securities pre-orders and turns it into requests. The Loader methods replace
 * the shown rows. DoConfirm then builds one ReqFunctdsecuL_4_42DTO per row into PreOrderList and
 * closes with true. Callers should read PreOrderList only after that close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The confirmation before the securities pre-orders go (PreOrderConfirmDlgView): OK builds one
    /// pre-order request (tdsecuL.4.42) per row, tagged with the row's SendId, into PreOrderList
    /// and closes with true; Cancel closes with false and builds none.
    /// </summary>
    public partial class PreOrderConfirmDlgViewModel : BaseOrderHintViewModel
    {
        /// <summary>
        /// Starts as an empty collection, so the view has something to bind to before any Loader
        /// call.
        /// </summary>
        private ObservableCollection<PreOrderInfo> preOrderInfosList = new ObservableCollection<PreOrderInfo>();

        /// <summary>
        /// The requests OK built (List&lt;ReqFunctdsecuL_4_42DTO&gt;; empty before OK).
        /// </summary>
        public dynamic PreOrderList { get; set; } = new List<ReqFunctdsecuL_4_42DTO>();

        /// <summary>
        /// The pre-orders to confirm.
        /// </summary>
        public ObservableCollection<PreOrderInfo> PreOrderInfosList
        {
            get { return this.preOrderInfosList; }
            // Goes through SetProperty, so replacing the whole collection notifies the bound list.
            set { this.SetProperty(ref this.preOrderInfosList, value); }
        }

        public void LoaderPreOrderInfos(List<PreOrderInfo> preOrderConfirmInfos, SetupTemplateModel st, double arg2, bool isOverBuyingPower, bool isSHKC, bool isCredit)
        {
            // The ObservableCollection constructor copies the items into a new collection. Items
            // added to the caller's list afterwards do not show.
            this.PreOrderInfosList = new ObservableCollection<PreOrderInfo>(preOrderConfirmInfos);
        }

        public void LoaderPreOrderInfos(List<PreOrderInfo> preOrderConfirmInfos, SetupTemplateModel localConfig, double arg2, bool arg3, bool isSpecialExchange, bool isSpecialStockType, object arg6)
        {
            // Passes the first six arguments on unchanged to the other overload.
            this.LoaderPreOrderInfos(preOrderConfirmInfos, localConfig, arg2, arg3, isSpecialExchange, isSpecialStockType);
        }

        /// <summary>
        /// Runs for every row currently shown. With no rows, PreOrderList becomes an empty list and
        /// the dialog still closes with true.
        /// </summary>
        protected override void DoConfirm()
        {
            var list = new List<ReqFunctdsecuL_4_42DTO>();
            // The operator is read once, so every request shares the same CommonDTO.
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            foreach (PreOrderInfo preOrderInfo in this.PreOrderInfosList)
            {
                preOrderInfo.OrderMsg = "条件单下达中。。。";
                var req = new ReqFunctdsecuL_4_42DTO(operatorInfo.CommonDTO);
                // PreOrderHintViewModel matches each reply by comparing SendId.ToString() with
                // StrTag. Changing this tag breaks the marking of the rows.
                req.StrTag = preOrderInfo.SendId.ToString();
                req.pd_no = (int)preOrderInfo.pd_no;
                req.asset_acco_no = (int)preOrderInfo.asset_acco_no;
                req.exch_group_no = (int)preOrderInfo.exch_group_no;
                req.exch_no = preOrderInfo.exch_no;
                req.stock_code = (string)preOrderInfo.StockCode;
                req.order_dir = preOrderInfo.OrderDirection;
                req.price_type = preOrderInfo.price_type;
                // Rounds to four decimals, with midpoints going away from zero. For example,
                // 12.345678 becomes 12.3457.
                req.order_price = Math.Round(preOrderInfo.OrderPrice, 4, MidpointRounding.AwayFromZero);
                req.order_qty = preOrderInfo.OrderVolume;
                req.comm_id = preOrderInfo.comm_id;
                req.comm_batch_no = preOrderInfo.comm_batch_no;
                req.pre_batch_no = preOrderInfo.pre_batch_no;
                req.order_oper_way = preOrderInfo.order_oper_way;
                req.is_strategy_pre = preOrderInfo.is_strategy_pre;
                list.Add(req);
            }
            // Assigned only after the loop, so PreOrderList keeps its initial empty list until
            // confirmation finishes.
            this.PreOrderList = list;
            this.Close(true);
        }
    }
}
