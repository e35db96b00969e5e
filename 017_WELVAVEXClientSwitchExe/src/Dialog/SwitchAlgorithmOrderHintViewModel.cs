/*
 * Tracks a batch of strategy orders from submission to the result of each order, for a feedback
 * dialog. ShowOrderInfoRsps loads the batch, resets the success and failure counters and raises
 * OnSendOrderInfo so a subscriber can act on the prepared orders. Each reply then comes through
 * Instance_OnReceviedCallBack, which updates the matching row and one counter. The buy, sell and
 * hint lists hold the same MotherOrderModel objects, so a change from a reply shows in every list
 * that contains that row.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.SwitchExe.Dialog
{
    public class SwitchAlgorithmOrderHintViewModel : LDWindowViewModel
    {
        private string titilText = "策略下达反馈";
        public string TitilText
        {
            get { return titilText; }
            set
            {
                SetProperty(ref titilText, value);
            }
        }

        private int failCount;

        /// <summary>
        /// Receives the prepared orders and the batch number that was passed to ShowOrderInfoRsps.
        /// </summary>
        public event Action<List<MotherOrderModel>, int> OnSendOrderInfo;

        public int FailCount
        {
            get { return failCount; }
            set
            {
                SetProperty(ref failCount, value);
            }
        }

        private int successCount;

        public int SuccessCount
        {
            get { return successCount; }
            set
            {
                SetProperty(ref successCount, value);
            }
        }

        public void SetVisitiable(bool? isbuy = null)
        {
            IsBuyClient = isbuy;
        }

        private bool? isBuyClient;

        public bool? IsBuyClient
        {
            get { return isBuyClient; }
            set
            {
                SetProperty(ref isBuyClient, value);
            }
        }
        private ObservableCollection<MotherOrderModel> newStockOrderHints = new ObservableCollection<MotherOrderModel>();
        public ObservableCollection<MotherOrderModel> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set
            {
                SetProperty(ref newStockOrderHints, value);
            }
        }
        private ObservableCollection<MotherOrderModel> _SellItems;
        public ObservableCollection<MotherOrderModel> SellItems
        {
            get { return this._SellItems; }
            set { SetProperty(ref this._SellItems, value); }
        }

        private ObservableCollection<MotherOrderModel> _BuyItems;
        public ObservableCollection<MotherOrderModel> BuyItems
        {
            get { return this._BuyItems; }
            set { SetProperty(ref this._BuyItems, value); }
        }

        /// <summary>
        /// A new DelegateCommand is built on each get; running it closes the dialog with a true
        /// result.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(this.DoConfirm);
            }
        }

        private void DoConfirm()
        {
            Close(true);
        }
        private static readonly object orderLock = new object();
        public void ShowOrderInfoRsps(List<MotherOrderModel> orderInfoRsps, int nStrategyBatchNo)
        {
            NewStockOrderHints.Clear();
            List<MotherOrderModel> oms = new List<MotherOrderModel>();
            foreach (var item in orderInfoRsps)
            {
                // Every row starts with the in-progress message until its reply arrives.
                item.OrderMsg = "策略下达中...";
                item.Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", item.exch_no.ToString());
                oms.Add(item);
            }
            // A strategy_dir of 1 goes to BuyItems and 2 to SellItems; any other value lands in
            // neither list but still shows in NewStockOrderHints.
            BuyItems = new ObservableCollection<MotherOrderModel>(oms.Where(o => o.strategy_dir == 1));
            SellItems = new ObservableCollection<MotherOrderModel>(oms.Where(o => o.strategy_dir == 2));
            // Counters restart at zero for each batch.
            FailCount = 0;
            SuccessCount = 0;
            // Ordered by order_batch_no, so batches 3, 1, 2 are listed as 1, 2, 3; replies are
            // matched against this collection.
            NewStockOrderHints = new ObservableCollection<MotherOrderModel>(oms.OrderBy(p => p.order_batch_no));
            // Raised only after NewStockOrderHints is filled, so replies to the sent orders can
            // find their rows.
            if (OnSendOrderInfo != null)
            {
                OnSendOrderInfo(oms, nStrategyBatchNo);
            }
        }

        public void Instance_OnReceviedCallBack(Contract.ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Rows are matched by comparing SendId as text with req.StrTag; the first match wins,
            // and no match changes no row.
            var nHintsRsp = NewStockOrderHints.FirstOrDefault(p => p.SendId.ToString() == req.StrTag);
            if (nHintsRsp != null)
            {
                nHintsRsp.ReturnFlag = req.IsSuccess;
                if (req.IsSuccess)
                {
                    // The strategy_id comes from the first model parsed out of the reply.
                    var list = Contract.TrdSecuStrategy.GetFunctdsecuL_11_11Models(req, unpacker);
                    nHintsRsp.strategy_id = list[0].strategy_id;
                    nHintsRsp.OrderMsg = "策略下达成功";
                }
                else
                {
                    nHintsRsp.OrderMsg = req.ErrorMessage;
                }
            }

            // Counters move for every reply, including one whose tag matched no row.
            if (req.IsSuccess)
            {
                SuccessCount++;
            }
            else
            {
                FailCount++;
            }
        }
    }
}
