/*
 * Holds the confirmation dialog's data for a batch of strategy orders. A ShowOrderInfoRsps
 * overload fills it. Each order is stamped with a pending message and its exchange name, then
 * sorted into buy and sell lists and into one list ordered by batch number, and the fail and
 * success counters are reset to zero. GetOrderInfos joins the buy and sell lists back together,
 * and ConfirmCommand closes the window with true. SwitchMotherModel wraps one order together with
 * its volume limits and raises a warning flag when the order's quantity is above its maximum.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.SwitchExe
{
    /// <summary>
    /// 股票策略确认视图模型
    /// </summary>
    public class SwitchAlgorithmOrderConfirmViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Three states: null, true or false, set through SetVisitiable.
        /// </summary>
        private bool? isBuyClient = null;
        /// <summary>
        /// The field is static, so one ShowOrderInfoRsps call that takes the lock holds back the
        /// same call on every other instance of this dialog, not only on this one.
        /// </summary>
        private static readonly object orderLock = new object();
        private bool _IsTotalWarn = false;
        public WELVAVEX.Client.DataCenter.ConfigType CallType = ConfigType.LD_CurrencyStrategyExeCmd;
        public SwitchAlgorithmOrderConfirmViewModel(bool IsTotalWarn = false)
            : base()
        {
            this.IsTotalWarn = IsTotalWarn;
        }
        public void SetVisitiable(bool? isbuy = null)
        {
            this.IsBuyClient = isbuy;
        }

        /// <summary>
        /// The new modifier hides a member of the same name inherited from LDWindowViewModel, so
        /// bindings and callers typed as this class get this property.
        /// </summary>
        public new bool? IsBuyClient
        {
            get { return isBuyClient; }
            set
            {
                SetProperty(ref isBuyClient, value);
            }
        }
        string titilText = "订单下达反馈";
        public string TitilText
        {
            get { return titilText; }
            set { SetProperty(ref titilText, value); }
        }
        public bool IsTotalWarn
        {
            get { return _IsTotalWarn; }
            set { SetProperty(ref _IsTotalWarn, value); }
        }
        ObservableCollection<MotherOrderModel> newStockOrderHints = new ObservableCollection<MotherOrderModel>();
        private int failCount;
        public int FailCount
        {
            get { return failCount; }
            set { this.SetProperty(ref failCount, value); }
        }
        private int successCount;
        public int SuccessCount
        {
            get { return successCount; }
            set { this.SetProperty(ref successCount, value); }
        }
        private ObservableCollection<MotherOrderModel> _sellItems;
        public ObservableCollection<MotherOrderModel> SellItems
        {
            get { return _sellItems; }
            set { SetProperty(ref _sellItems, value); }
        }

        private ObservableCollection<MotherOrderModel> _buyItems;
        public ObservableCollection<MotherOrderModel> BuyItems
        {
            get { return _buyItems; }
            set { SetProperty(ref _buyItems, value); }
        }

        public ObservableCollection<MotherOrderModel> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set
            {
                SetProperty(ref newStockOrderHints, value);
            }
        }
        /// <summary>
        /// The order objects are changed in place: the callers' MotherOrderModel instances keep the
        /// new OrderMsg and Exchange_name values afterwards.
        /// </summary>
        public void ShowOrderInfoRsps(List<SwitchMotherModel> orderInfoRsps)
        {
            lock (orderLock)
            {
                // Clears the old collection before it is replaced, so a view still bound to the
                // previous instance shows it as empty.
                NewStockOrderHints.Clear();
                List<MotherOrderModel> OrderInfoList = new List<MotherOrderModel>();
                foreach (SwitchMotherModel order in orderInfoRsps)
                {
                    order.basicInfo.OrderMsg = "策略下达中...";
                    // Looks up a display name for the numeric exchange code in the "exch_no"
                    // dictionary.
                    order.basicInfo.Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", order.basicInfo.exch_no.ToString());
                    OrderInfoList.Add(order.basicInfo);
                }
                // An order goes to BuyItems or SellItems only when strategy_dir is exactly Buy or
                // Sale. An order with any other direction still appears in NewStockOrderHints but
                // in neither side list. Example: directions Buy, Sale and 9 give one buy item, one
                // sell item and three hints.
                BuyItems = new ObservableCollection<MotherOrderModel>(OrderInfoList.Where(o => o.strategy_dir == (int)WELVAVEX.Client.DataCenter.Enums.DirectionType.Buy));
                SellItems = new ObservableCollection<MotherOrderModel>(OrderInfoList.Where(o => o.strategy_dir == (int)WELVAVEX.Client.DataCenter.Enums.DirectionType.Sale));
                FailCount = 0;
                SuccessCount = 0;
                // OrderBy keeps equal batch numbers in their input order. Example: batch numbers
                // 3, 1, 3 give the order 1, 3, 3, and the two 3s stay in the order they arrived.
                NewStockOrderHints = new ObservableCollection<MotherOrderModel>(OrderInfoList.OrderBy(p => p.order_batch_no));
            }

        }
        /// <summary>
        /// Does the same as the overload above for orders that are already bare MotherOrderModel
        /// objects, but without taking orderLock.
        /// </summary>
        public void ShowOrderInfoRsps(List<MotherOrderModel> orderInfo)
        {
            NewStockOrderHints.Clear();
            List<MotherOrderModel> OrderInfoList = new List<MotherOrderModel>();
            foreach (MotherOrderModel order in orderInfo)
            {
                order.OrderMsg = "策略下达中...";
                order.Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", order.exch_no.ToString());
                OrderInfoList.Add(order);
            }
            BuyItems = new ObservableCollection<MotherOrderModel>(OrderInfoList.Where(p => p.strategy_dir == (int)WELVAVEX.Client.DataCenter.Enums.DirectionType.Buy));
            SellItems = new ObservableCollection<MotherOrderModel>(OrderInfoList.Where(p => p.strategy_dir == (int)WELVAVEX.Client.DataCenter.Enums.DirectionType.Sale));
            FailCount = 0;
            SuccessCount = 0;
            NewStockOrderHints = new ObservableCollection<MotherOrderModel>(OrderInfoList.OrderBy(p => p.order_batch_no));
        }
        /// <summary>
        /// Needs BuyItems and SellItems to be assigned first, which only ShowOrderInfoRsps or their
        /// setters do. All buy items come first, then all sell items, so any order whose direction
        /// was neither is left out.
        /// </summary>
        public List<MotherOrderModel> GetOrderInfos()
        {
            List<MotherOrderModel> items = new List<MotherOrderModel>();
            foreach (var item in BuyItems)
            {
                items.Add(item);
            }
            foreach (var item in SellItems)
            {
                items.Add(item);
            }
            return items;
        }
        /// <summary>
        /// Each read of the property builds a new command instance.
        /// </summary>
        public Microsoft.Practices.Prism.Commands.DelegateCommand ConfirmCommand
        {
            get
            {
                return new Microsoft.Practices.Prism.Commands.DelegateCommand(DoConfirm);
            }
        }

        /// <summary>
        /// Passes true to the inherited Close, which marks the dialog as confirmed.
        /// </summary>
        private void DoConfirm() //确认事件
        {
            this.Close(true);
        }
    }

    /// <summary>
    /// 当仓位检查提示后，点击接受后的策略母单类
    /// </summary>
    public class SwitchMotherModel : BindableBase
    {
        private MotherOrderModel _baseInfo;
        private int _VolumeTotalOriginal;
        private int _MinUnit;
        private int _MaxVolume;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="model"></param>
        public SwitchMotherModel(MotherOrderModel model)
        {
            this.basicInfo = model;
        }

        /// <summary>
        /// MinUnit and MaxVolume are set here. The one-argument constructor leaves both at 0, so
        /// for that instance IsWarn is true whenever strategy_qty is positive.
        /// </summary>
        public SwitchMotherModel(MotherOrderModel model, int MinUnit, int MaxVolume)
        {
            this.basicInfo = model;
            this.MinUnit = MinUnit;
            this.MaxVolume = MaxVolume;
        }

        public MotherOrderModel basicInfo
        {
            get
            {
                return _baseInfo;
            }
            set
            {
                SetProperty(ref _baseInfo, value);
            }
        }
        /// <summary>
        /// 手数拆分中总数量
        /// </summary>
        public int VolumeTotalOriginal
        {
            get
            {
                return _VolumeTotalOriginal;
            }
            set
            {
                SetProperty(ref _VolumeTotalOriginal, value);
            }
        }
        public int MinUnit
        {
            get
            {
                return _MinUnit;
            }
            set
            {
                SetProperty(ref _MinUnit, value);
            }
        }
        public int MaxVolume
        {
            get
            {
                return _MaxVolume;
            }
            set
            {
                SetProperty(ref _MaxVolume, value);
            }
        }
        /// <summary>
        /// Worked out on each read, not stored, and it raises no change notification of its own.
        /// Example: strategy_qty 1500 with MaxVolume 1000 gives true, while 1000 with 1000 gives
        /// false.
        /// </summary>
        public bool IsWarn
        {
            get
            {
                return basicInfo.strategy_qty > MaxVolume;
            }
        }
    }
}
