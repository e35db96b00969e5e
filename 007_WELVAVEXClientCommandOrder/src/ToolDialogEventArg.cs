using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.CommandOrder
{
   #region 指令多选
   /// <summary>
   /// Carries the command batch numbers chosen by multi-select to other views.
   /// </summary>
   class SelectCommandEventArg : BindableBase
   {
      private List<int> _CommandBatchNos;
      public List<int> CommandBatchNos
      {
         get { return _CommandBatchNos; }
         set
         {
            // The reference check only skips assigning the same list instance again. Changing the
            // items inside the list raises no notification.
            if (_CommandBatchNos != value)
            {
               SetProperty(ref _CommandBatchNos, value);
            }
         }
      }
   }

   /// <summary>
   /// Carries the chosen order batch info together with the command batch numbers it belongs to.
   /// </summary>
   class SelectOrdersEventArg : BindableBase
   {

      private List<BatchNoInfo> _BatchNoInfo;
      public List<BatchNoInfo> BatchNoInfo
      {
         get { return _BatchNoInfo; }
         set
         {
            if (_BatchNoInfo != value)
            {
               SetProperty(ref _BatchNoInfo, value);
            }
         }
      }

      private List<int> _CommandBatchNos;
      public List<int> CommandBatchNos
      {
         get { return _CommandBatchNos; }
         set
         {
            if (_CommandBatchNos != value)
            {
               SetProperty(ref _CommandBatchNos, value);
            }
         }
      }



   }

   /// <summary>
   /// Has no payload; the type of the event alone is the signal.
   /// </summary>
   class SelectCommandToUpdateSumOrderInfoEventArg : BindableBase
   {

   }

   #endregion

   /// <summary>
   /// 参数设置刷新
   /// </summary>
   public class ChangedCommandOrderAccountEventArg
   {
      /// <summary>
      /// 期货择价产品
      /// </summary>
      public int FutuProductNo { get; set; }

      /// <summary>
      /// 期货择价交易组
      /// </summary>
      public int FutuExchangeGroupNo { get; set; }

      /// <summary>
      /// 期货择价账户
      /// </summary>
      public int FutuAccountNo { get; set; }

      /// <summary>
      /// 期货不挂单
      /// </summary>
      public bool IsFutuNotLinkHold { get; set; }

      /// <summary>
      /// 现券择价产品
      /// </summary>
      public int SpotProductNo { get; set; }

      /// <summary>
      /// 现券择价交易组
      /// </summary>
      public int SpotExchangeGroupNo { get; set; }

      /// <summary>
      /// 现券择价账户
      /// </summary>
      public int SpotAccountNo { get; set; }

      /// <summary>
      /// 现券不挂单
      /// </summary>
      public bool IsSpotNotLinkHold { get; set; }

   }

   /// <summary>
   /// Carries the command order amount and quantity as public fields. They are set only through the
   /// constructor and are not bindable properties.
   /// </summary>
   public class CommOrderAmtEventArg
   {
      public double comm_order_amt;
      public double comm_order_qty;
      /// <summary>
      /// The order is amount then quantity; both are doubles, so swapping them will still compile.
      /// </summary>
      public CommOrderAmtEventArg(double amt,double qty)
      {
         this.comm_order_amt = amt;
         this.comm_order_qty = qty;
      }
   }

   /// <summary>
   /// Carries the new replacement cash value.
   /// </summary>
   public class ChangeOrderReplaceCashEventArg
   {
      /// <summary>
      /// 替代现金
      /// </summary>
      public double ReplaceCash { get; set; }
   }

   /// <summary>
   /// Sent when the futures contract changes, together with the futures contract count and the spot
   /// basket count that go with it.
   /// </summary>
   public class FutuSpotOrderChangeContractCodeEventArg
   {
      /// <summary>
      /// 期货合约
      /// </summary>
      public ContractCodeInfo CodeInfo { get; set; }

      /// <summary>
      ///期货合约份数
      /// </summary>
      public double CodeNum { get; set; }

      /// <summary>
      /// 现货篮子份数
      /// </summary>
      public double SpotNum { get; set; }
   }

   /// <summary>
   /// A price type entry with a number and a display name. Setters only raise change notification
   /// when the value actually differs.
   /// </summary>
   public class ContractPriceType : BindableBase
   {
      private int _PriceTypeNo;
      public int PriceTypeNo
      {
         get
         {
            return _PriceTypeNo;
         }
         set
         {
            if (_PriceTypeNo != value)
            {
               SetProperty(ref _PriceTypeNo, value);
            }
         }
      }

      private string _PriceTypeName;
      public string PriceTypeName
      {
         get
         {
            return _PriceTypeName;
         }
         set
         {
            if (_PriceTypeName != value)
            {
               SetProperty(ref _PriceTypeName, value);
            }
         }
      }


      /// <summary>
      /// The name is returned so that controls that display the item without a template show its
      /// name. A null name shows as empty.
      /// </summary>
      public override string ToString()
      {
         return this.PriceTypeName;
      }
   }

   /// <summary>
   /// 项目交易下周内合约双击
   /// </summary>
   public class DoubleClickOrderProjectMonitorEventArg
   {

      /// <summary>
      /// 文件夹类型
      /// </summary>
      public int MonitorType { get; set; }

      ///<summary>
      ///对冲组合
      /// </summary>
      public UInt64 HedgingCombination { get; set; }

      ///<summary>
      ///合约代码
      /// </summary>
      public int FuturesContract { get; set; }

      ///<summary>
      ///合约份数
      /// </summary>
      public double ContractNum { get; set; }

      ///<summary>
      ///篮子组合
      /// </summary>
      public UInt64 SpotBasket { get; set; }

      ///<summary>
      ///篮子份数
      /// </summary>
      public double BasketNum { get; set; }
   }

   /// <summary>
   /// Fields of a double-clicked command. Note that FutuAccount is a double while SpotAccount is an
   /// int, so values must be converted when passed between them.
   /// </summary>
   public class DoubleClickCommandEventArg
   {
      /// <summary>
      /// 文件夹类型 --监控类型
      /// </summary>
      public int MonitorType { get; set; }

      ///<summary>
      ///对冲组合
      /// </summary>
      public UInt64 HedgingCombination { get; set; }

      ///<summary>
      ///合约代码
      /// </summary>
      public int FuturesContract { get; set; }

      ///<summary>
      ///合约份数
      /// </summary>
      public double ContractNum { get; set; }

      ///<summary>
      ///指令合计期货份数
      /// </summary>
      public double TotalContractNum { get; set; }

      ///<summary>
      ///篮子组合
      /// </summary>
      public UInt64 SpotBasket { get; set; }

      ///<summary>
      ///篮子份数
      /// </summary>
      public double BasketNum { get; set; }

      ///<summary>
      ///指令合计现货份数
      /// </summary>
      public double TotalBasketNum { get; set; }

      ///<summary>
      ///期货账户组
      /// </summary>
      public double FutuAccount { get; set; }

      ///<summary>
      ///交易组
      /// </summary>
      public int FutuExchangeGroup { get; set; }

      ///<summary>
      ///产品
      /// </summary>
      public int FutuProduct { get; set; }

      ///<summary>
      ///现货账户组
      /// </summary>
      public int SpotAccount { get; set; }

      ///<summary>
      ///现货交易组
      /// </summary>
      public int SpotExchangeGroup { get; set; }

      ///<summary>
      ///现货产品
      /// </summary>
      public int SpotProduct { get; set; }

      ///<summary>
      ///期货方向
      /// </summary>
      public int ContrcDir { get; set; }

      ///<summary>
      ///现货方向
      /// </summary>
      public int OrderDir { get; set; }

      /// <summary>
      /// 新现货交易 现货买卖方向
      /// </summary>
      public int SpotDirection { get; set; }

      ///<summary>
      ///对冲方式
      /// </summary>
      public int HedgeType { get; set; }

      ///<summary>
      ///指令批号
      /// </summary>
      public int CommandBatchNo { get; set; }

      ///<summary>
      ///替代现金
      /// </summary>
      public double ReplaceCash { get; set; }

      /// <summary>
      /// 是否是订单下逐选指令
      /// </summary>
      public bool IsAllCommandNum { get; set; }
   }

   /// <summary>
   /// 期现汇总订单双击
   /// </summary>
   public class FutuSpotSumOrderClickEventArg
   {
      /// <summary>
      /// 订单批号
      /// </summary>
      public List<int> BatchNos { get; set; }
      /// <summary>
      /// 指令批号
      /// </summary>
      public List<int> CommandBatchNos { get; set; }
   }

   /// <summary>
   /// 期现汇总指令双击
   /// </summary>
   public class FutuSpotSumCommandClickEventArg
   {
      /// <summary>
      /// 订单批号
      /// </summary>
      public List<int> BatchNos { get; set; }
   }


   /// <summary>
   /// 指令现货篮子选择
   /// </summary>
   public class SelectedCommandOrderSpotBasketEventArg:BindableBase
   {
      /// <summary>
      /// 剔除熔断
      /// </summary>
      public int HaltNum { get; set; }
      /// <summary>
      /// 剔除涨
      /// </summary>
      public int UpNum { get; set; }
      /// <summary>
      /// 剔除停牌
      /// </summary>
      public int DownNum { get; set; }

      /// <summary>
      /// 选择的篮子
      /// </summary>
      private ObservableCollection<SpotBasketModel> _ChooseSpotBaskets;
      /// <summary>
      /// A new collection raises a change notification; adding or removing items only raises the
      /// collection's own events.
      /// </summary>
      public ObservableCollection<SpotBasketModel> ChooseSpotBaskets
      {
         get
         {
            return _ChooseSpotBaskets;
         }
         set
         {
            SetProperty(ref _ChooseSpotBaskets, value);
         }
      }
      /// <summary>
      /// A plain public list with no change notification, created empty for each instance.
      /// </summary>
      public List<SpotBasketModel> tmpList = new List<SpotBasketModel>();
   }

   /// <summary>
   /// 指令现货报价类型变化
   /// </summary>
   public class SelectedOrderSpotPriceTypeEventArg
   {
      /// <summary>
      /// 指令现货报价类型
      /// </summary>
      public int SpotPriceType { get; set; }
      /// <summary>
      /// 现价偏移
      /// </summary>
      public double SpotPriceDeviation { get; set; }
   }


   /// <summary>
   /// 现货篮子视图指令选中
   /// </summary>
   public class StockBasketViewCommandOrderSelectEventArg
   {
      /// <summary>
      /// 是否选择不参与熔断代码 
      /// </summary>
      public bool IsEliminateHaltCheck { get; set; }

      /// <summary>
      /// 是否选择不参与涨跌停代码(实际为涨)
      /// </summary>
      public bool IsEliminateUpCheck { get; set; }

      /// <summary>
      /// 是否选择不参与tp代码
      /// </summary>
      public bool IsEliminateDownCheck { get; set; }
   }
}
