/*
 * Backs a two-stage dialog for amending the prices and quantities of futures and spot orders. The
 * constructor splits the incoming orders into two lists and wires each row's ChangeAction to a
 * per-list price-linking handler. When a row's price changes, that handler can copy the price to
 * every row in the list, or only to rows with the same direction and code. The first confirm
 * switches the dialog to feedback mode and sends one amend request per spot order, tallying
 * outcomes in SuccessCount and FailCount. The second confirm closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.CommandOrder
{
   public class FutuAndStockOrderModifyDlgViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
   {
      #region Property
      private string _HeaderText = "订单撤补";
      public string HeaderText
      {
         get
         {
            return _HeaderText;
         }
         set
         {
            SetProperty(ref _HeaderText, value);
         }
      }

      /// <summary>
      /// Starts collapsed, which hides the feedback view until DoConfirm makes it visible.
      /// </summary>
      private Visibility _IsOrdered = Visibility.Collapsed;
      public Visibility IsOrdered
      {
         get
         {
            return _IsOrdered;
         }
         set
         {
            SetProperty(ref _IsOrdered, value);
         }
      }

      /// <summary>
      /// This field has no initialiser, so it starts at default(Visibility), which is Visible. The
      /// pre-send view is therefore shown until DoConfirm collapses it.
      /// </summary>
      private Visibility _IsNotOrdered;
      public Visibility IsNotOrdered
      {
         get
         {
            return _IsNotOrdered;
         }
         set
         {
            SetProperty(ref _IsNotOrdered, value);
         }
      }

      private bool _HaveOrdered;
      public bool HaveOrdered
      {
         get
         {
            return _HaveOrdered;
         }
         set
         {
            SetProperty(ref _HaveOrdered, value);
         }
      }

      private int _TotalCount;
      public int TotalCount
      {
         get
         {
            return _TotalCount;
         }
         set
         {
            SetProperty(ref _TotalCount, value);
         }
      }

      private int _FailCount;
      public int FailCount
      {
         get
         {
            return _FailCount;
         }
         set
         {
            SetProperty(ref _FailCount, value);
         }
      }

      private int _SuccessCount;
      public int SuccessCount
      {
         get
         {
            return _SuccessCount;
         }
         set
         {
            SetProperty(ref _SuccessCount, value);
         }
      }

      private ObservableCollection<FutuAndStockOrderModifyModel> _FutuOrderList = new ObservableCollection<FutuAndStockOrderModifyModel>();
      public ObservableCollection<FutuAndStockOrderModifyModel> FutuOrderList
      {
         get
         {
            return _FutuOrderList;
         }
         set
         {
            SetProperty(ref _FutuOrderList, value);
         }
      }

      private ObservableCollection<FutuAndStockOrderModifyModel> _SpotOrderList = new ObservableCollection<FutuAndStockOrderModifyModel>();
      public ObservableCollection<FutuAndStockOrderModifyModel> SpotOrderList
      {
         get
         {
            return _SpotOrderList;
         }
         set
         {
            SetProperty(ref _SpotOrderList, value);
         }
      }

      /// <summary>
      /// Takes effect only when IsAllLinkPrice is false, because the price handlers test
      /// IsAllLinkPrice first.
      /// </summary>
      private bool isLinkPrice;//择价联动
      public bool IsLinkPrice
      {
         get
         {
            return isLinkPrice;
         }
         set
         {
            SetProperty(ref isLinkPrice, value);
         }
      }

      private bool _isAllLinkPrice;
      public bool IsAllLinkPrice
      {
         get
         {
            return _isAllLinkPrice;
         }
         set
         {
            SetProperty(ref _isAllLinkPrice, value);
         }
      }

      private InputMode timeInputMode;
      public InputMode TimeInputMode
      {
         get
         {
            return timeInputMode;
         }
         set
         {
            SetProperty(ref timeInputMode, value);
         }
      }

      /// <summary>
      /// Decides whether DoConfirm sends the requests or closes the dialog. It is set on the first
      /// confirm and never reset.
      /// </summary>
      public bool HaveConfirm;
      private string _ConfirmButtonText = "撤补";
      public string ConfirmButtonText
      {
         get
         {
            return _ConfirmButtonText;
         }
         set
         {
            SetProperty(ref _ConfirmButtonText, value);
         }
      }
      #endregion

      /// <summary>
      /// Both lists must be non-null, because Count is read on each. An empty list leaves its
      /// initialised empty collection in place, so the loops below still run safely. TotalCount
      /// sums both sizes; for example, 2 futures orders and 3 spot orders give 5.
      /// </summary>
      public FutuAndStockOrderModifyDlgViewModel(List<FutuAndStockOrderModifyModel> futuOrders,List<FutuAndStockOrderModifyModel> spotOrders)
      {
         if (futuOrders.Count>0)
         {
            TotalCount += futuOrders.Count;
            FutuOrderList = new ObservableCollection<FutuAndStockOrderModifyModel>(futuOrders);
         }
         if (spotOrders.Count > 0)
         {
            TotalCount += spotOrders.Count;
            SpotOrderList = new ObservableCollection<FutuAndStockOrderModifyModel>(spotOrders);
         }
         foreach (var item in FutuOrderList)
         {
            item.ChangeAction = ChangeFutuPrice;
         }
         foreach (var item in SpotOrderList)
         {
            item.ChangeAction = ChangeSpotPrice;
         }
      }
      //改变期货
      public void ChangeFutuPrice(FutuAndStockOrderModifyModel newprice)
      {
         if (FutuOrderList.Contains(newprice) == false)
         {
            return;
         }
         if (IsAllLinkPrice)
         {
            foreach (var item in FutuOrderList)
            {
               // IsChangeOthers is cleared while the price is copied and set back to true
               // afterwards. Every touched row therefore ends with the flag true.
               item.IsChangeOthers = false;
               item.NewOrder_price = newprice.NewOrder_price;
               item.IsChangeOthers = true;
            }
         }
         else if (IsLinkPrice)
         {
            foreach (var item in FutuOrderList)
            {
               if (item != newprice && item.Order_dir == newprice.Order_dir && item.StockCode == newprice.StockCode)
               {
                  item.IsChangeOthers = false;
                  item.NewOrder_price = newprice.NewOrder_price;
                  item.IsChangeOthers = true;
               }
            }
         }
      }
      //改变买券
      public void ChangeSpotPrice(FutuAndStockOrderModifyModel newprice)
      {
         if (SpotOrderList.Contains(newprice) == false)
         {
            return;
         }
         if (IsAllLinkPrice)
         {
            foreach (var item in SpotOrderList)
            {
               item.IsChangeOthers = false;
               item.NewOrder_price = newprice.NewOrder_price;
               item.IsChangeOthers = true;
            }
         }
         else if (IsLinkPrice)
         {
            foreach (var item in SpotOrderList)
            {
               if (item != newprice && item.Order_dir == newprice.Order_dir && item.StockCode == newprice.StockCode)
               {
                  item.IsChangeOthers = false;
                  item.NewOrder_price = newprice.NewOrder_price;
                  item.IsChangeOthers = true;
               }
            }
         }
      }


      #region Commands
      private ICommand _ConfirmCommand;
      public ICommand ConfirmCommand
      {
         get
         {
            if (this._ConfirmCommand == null)
            {
               // Created lazily on the first read and reused after that. The command has no
               // CanExecute check, so it is always enabled.
               this._ConfirmCommand = new DelegateCommand(DoConfirm);
            }
            return this._ConfirmCommand;
         }
      }

      private void DoConfirm()
      {
         if (!HaveConfirm)
         {
            HaveConfirm = true;
            HeaderText = "订单撤补反馈";

            IsOrdered = Visibility.Visible;
            IsNotOrdered = Visibility.Collapsed;
            HaveOrdered = true;
            ConfirmButtonText = "确定";


            // Spot requests are sent before the futures step runs. Each row first gets a "sending"
            // message, which is later overwritten by the send error or by the reply.
            if (SpotOrderList.Count > 0)
            {
               foreach (var item in SpotOrderList)
               {
                  item.OrderMsg = "订单撤补发送中。。。";
               }
               DoModifySpotOrder();
            }
            if (FutuOrderList.Count > 0)
            {
               foreach (var item in FutuOrderList)
               {
                  item.OrderMsg = "订单撤补发送中。。。";
               }
               DoModifyFutuOrder();
            }
         }
         else
         {
            // The second confirm only closes the dialog and sends nothing.
            Close(true);
         }
      }


      private void DoModifyFutuOrder()
      {
         // Only shows an alert. No futures amend request is built or sent here.
         Alert("期货暂无撤补");
      }

      /// <summary>
      /// Handles a futures reply in the same way as req_OnSpotOrderReceviedCallBack, matching the
      /// row in FutuOrderList by StrTag.
      /// </summary>
      private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
      {
         req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;

         var item = FutuOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);

         if (req.IsSuccess)
         {
            if (item != null)
            {
               item.ReturnFlag = req.IsSuccess;
               item.OrderMsg = "订单撤补成功";
            }

            SuccessCount++;
         }
         else
         {
            if (item != null)
            {
               item.ReturnFlag = req.IsSuccess;
               item.OrderMsg = req.ErrorInfo;
            }

            FailCount++;
         }
      }

      /// <summary>
      /// Sends one amend request per spot order, using the current operator's common request data.
      /// Each request carries the order id, date, new price, new quantity and batch number. StrTag
      /// holds the order id as text so that the reply can be matched back to its row.
      /// </summary>
      private void DoModifySpotOrder()
      {

         Operator opt = OperatorManager.Instance.GetOperatorInfo();
         foreach (var order in SpotOrderList)
         {
            ReqFunctdsecuL_4_14DTO req = new ReqFunctdsecuL_4_14DTO(opt.CommonDTO)
            {
               order_id = order.Order_Id,
               order_date = order.Order_Date,
               modi_order_price = order.NewOrder_price,
               modi_order_qty = order.NewOrder_qty,
               modi_batch_no = order.OrderBatchNo,
               StrTag = order.Order_Id.ToString()
            };
            // The menu number is looked up from the request's own function code.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

            string errorInfo;
            // The callback and 5 * 1000 are passed together with the request. If AsyncSend returns
            // false, the row shows the returned error text and is counted as a failure at once.
            // Example: with 3 orders, one rejected here and two succeeding later, FailCount ends
            // at 1 and SuccessCount at 2.
            if (opt.TradeLogic.AsyncSend(req, out errorInfo, req_OnSpotOrderReceviedCallBack, 5 * 1000) == false)
            {
               order.OrderMsg = errorInfo;
               FailCount++;
            }
         }
      }

      private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
      {
         // The handler detaches itself from the request before doing anything else, so a later
         // raise of this event on the same request does not reach it.
         req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
         // Matches by Order_Id text; if two rows share an id, the first one gets the result. When
         // no row matches, the success or failure counters are still updated.
         var item = SpotOrderList.FirstOrDefault(o=>o.Order_Id.ToString()==req.StrTag);

         if (req.IsSuccess)
         {
            if (item != null)
            {
               item.ReturnFlag = req.IsSuccess;
               item.OrderMsg = "订单撤补成功";
            }

            SuccessCount++;
         }
         else
         {
            if (item != null)
            {
               item.ReturnFlag = req.IsSuccess;
               item.OrderMsg = req.ErrorInfo;
            }

            FailCount++;
         }

      }
      #endregion

   }
}
