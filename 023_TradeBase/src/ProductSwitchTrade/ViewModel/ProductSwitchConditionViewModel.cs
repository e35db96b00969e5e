/*
 * Keeps the account-dimension, share-dimension and basket choices for a product-switch trade view
 * in sync with the shared ProductSwitchCenter, and tells other views about them through the event
 * aggregator. Each setter that changes a selection updates the center first and then publishes a
 * SwitchConditionEventArg holding the full current condition. Basket and share-mode changes also
 * publish a SwitchCalcEventArg with CalcModel 3. The basket list is loaded from the basket data
 * center and reloaded when basket data changes, and the selected baskets are then matched again by
 * Id. UnInit clears the center and ends the subscription.
 */
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TradeBase.ProductSwitchTrade.Center;
using TradeBase.ProductSwitchTrade.EventArg;
using DC = WELVAVEX.Client.DataCenter.DC;
namespace TradeBase.ProductSwitchTrade.ViewModel
{
    public class ProductSwitchConditionViewModel:ViewModelBase
    {
        #region member

        /// <summary>
        /// Token from the basket-data subscription in Init; UnInit needs it to unsubscribe.
        /// </summary>
        SubscriptionToken subToken = null;

        private ObservableCollection<OrderQtyTypeInfo> _accountDimensions = new ObservableCollection<OrderQtyTypeInfo>();
        private ObservableCollection<OrderQtyTypeInfo> _sharesDimensions = new ObservableCollection<OrderQtyTypeInfo>();
        private OrderQtyTypeInfo _accountDimension;
        private OrderQtyTypeInfo _sharesDimension;
        private BasketData _sellBasket;
        private BasketData _buyBasket;
        private BasketData _basket;
        private bool _showTradeBaskets;
        private bool _showSwitchBaskets;
        /// <summary>
        /// Replaced as a whole by BasketInfoInit rather than edited, so bindings see a new
        /// collection through SetProperty.
        /// </summary>
        private ObservableCollection<BasketData> _baskets = new ObservableCollection<BasketData>();
        private ICommand _basketImportCommand;
        #endregion

        #region constructor
        public ProductSwitchConditionViewModel()
            : base()
        {
            Init();
        }

        /// <summary>
        /// The order matters: DimensionInit sets the default selections through the property
        /// setters, so the center is updated and condition events go out before the subscription
        /// starts. OnConditionChanged then publishes once more, so listeners get the state even
        /// when no setter reported a change.
        /// </summary>
        public void Init()
        {
            DimensionInit();

            BasketInfoInit();

            OnConditionChanged();

            subToken = DataChangedHelper.Subscribe<BasketData>((FilterData)(1), BasketChanged);
        }
        #endregion

        #region property
        public ObservableCollection<OrderQtyTypeInfo> AccountDimensions
        {
            get { return _accountDimensions; }
            set
            {
                this.SetProperty(ref _accountDimensions, value, "AccountDimensions");
            }
        }

        public OrderQtyTypeInfo AccountDimension
        {
            get
            {
                return _accountDimension;
            }
            set
            {
                Boolean isChanged = this.SetProperty(ref _accountDimension, value, "AccountDimension");
                // Called even when the value is unchanged, so a condition event is published on
                // every assignment.
                OnAccountDimensionChanged(isChanged,value);
            }
        }

        public ObservableCollection<OrderQtyTypeInfo> SharesDimensions
        {
            get { return _sharesDimensions; }
            set
            {
                this.SetProperty(ref _sharesDimensions, value, "SharesDimensions");
            }
        }

        public OrderQtyTypeInfo SharesDimension
        {
            get
            {
                return _sharesDimension;
            }
            set
            {
                Boolean isChanged = this.SetProperty(ref _sharesDimension, value, "SharesDimension");
                OnSharesDimensionChanged(isChanged, value);
            }
        }

        public ObservableCollection<BasketData> Baskets
        {
            get { return _baskets; }
            set
            {
                this.SetProperty(ref _baskets, value, "Baskets");
            }
        }

        public BasketData SellBasket
        {
            get
            {
                return _sellBasket;
            }
            set
            {
                Boolean isChanged = this.SetProperty(ref _sellBasket, value, "SellBasket");
                // Only a real change reaches OnSelectedBasketChanged, so assigning the same basket
                // publishes nothing.
                if (isChanged)
                {
                    OnSelectedBasketChanged(isChanged,value,Direction.SELL);
                }
            }
        }

        public BasketData BuyBasket
        {
            get
            {
                return _buyBasket;
            }
            set
            {
                Boolean isChanged = this.SetProperty(ref _buyBasket, value, "BuyBasket");
                if (isChanged)
                {
                    OnSelectedBasketChanged(isChanged,value,Direction.BUY);
                }
            }
        }

        public BasketData Basket
        {
            get
            {
                return _basket;
            }
            set
            {
                Boolean isChanged = this.SetProperty(ref _basket, value, "Basket");
                if (isChanged)
                {
                    OnSelectedBasketChanged(isChanged,value, Direction.TARGET);
                }
            }
        }

        public Boolean ShowTradeBaskets
        {
            get { return _showTradeBaskets; }
            set
            {
                this.SetProperty(ref _showTradeBaskets, value, "ShowTradeBaskets");
            }
        }

        public Boolean ShowSwitchBaskets
        {
            get { return _showSwitchBaskets; }
            set
            {
                this.SetProperty(ref _showSwitchBaskets, value, "ShowSwitchBaskets");
            }
        }

        public ICommand BasketImportCommand
        {
            get
            {
                if (_basketImportCommand == null)
                {
                    _basketImportCommand = new DelegateCommand(BasketImport);
                }

                return _basketImportCommand;
            }
        }
        #endregion

        #region command

        /// <summary>
        /// Only shows an alert with a fixed text; it does not load any basket data.
        /// </summary>
        void BasketImport()
        {
            Alert("篮子导入");
        }
        #endregion

        #region function

        void BasketInfoInit()
        {
            // Takes a snapshot of all baskets in the basket data center; the list does not track
            // later changes by itself, which is why BasketChanged calls this again.
            Baskets = new ObservableCollection<BasketData>(DC.BasketDC.Ins.AllData());
        }

        void DimensionInit()
        {
            AccountDimensions = new ObservableCollection<OrderQtyTypeInfo>();
            // On a PB system the Qty_type 1 entry is left out, so the account list holds only
            // Qty_type 2 and that becomes the default.
            if(!WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem)
            {
                OrderQtyTypeInfo info1 = new OrderQtyTypeInfo("交易组", 1);
                AccountDimensions.Add(info1);
            }
            OrderQtyTypeInfo info2 = new OrderQtyTypeInfo("产品", 2);
            AccountDimensions.Add(info2);
            // Goes through the setter, so the center is told of the default account dimension at
            // once.
            AccountDimension = AccountDimensions.FirstOrDefault();

            SharesDimensions = new ObservableCollection<OrderQtyTypeInfo>();
            OrderQtyTypeInfo info3 = new OrderQtyTypeInfo("个股调仓", 1);
            SharesDimensions.Add(info3);
            OrderQtyTypeInfo info4 = new OrderQtyTypeInfo("篮子交易", 2);
            SharesDimensions.Add(info4);
            OrderQtyTypeInfo info5 = new OrderQtyTypeInfo("篮子调仓", 3);
            SharesDimensions.Add(info5);
            OrderQtyTypeInfo info6 = new OrderQtyTypeInfo("换股调仓", 4);
            SharesDimensions.Add(info6);
            // The default share mode is the first entry, Qty_type 1, for which no basket panel is
            // shown.
            SharesDimension = SharesDimensions.FirstOrDefault();
        }

        void OnAccountDimensionChanged(Boolean isChanged, OrderQtyTypeInfo value)
        {
            if(isChanged)
            {
                // A null selection is sent to the center as 0. OnConditionChanged turns a null
                // into 1 for its event instead.
                ProductSwitchCenter.GetInstance().UpdateAccountDimension(value == null? 0 : value.Qty_type);
            }

            OnConditionChanged();
        }

        void OnSharesDimensionChanged(Boolean isChanged, OrderQtyTypeInfo value)
        {
            if (isChanged)
            {
                ProductSwitchCenter.GetInstance().UpdateSharesDimension(value == null ? 0 : value.Qty_type);
                // Qty_type 2 shows the single trade basket (Basket, TARGET) and 3 shows the
                // buy/sell switch baskets; 1 and 4 hide both panels.
                ShowTradeBaskets = value.Qty_type == 2;
                ShowSwitchBaskets = (value.Qty_type == 3);
                // Only the basket-based modes reload the basket list, so the list is fresh when
                // its panel appears.
                if ((value.Qty_type != 1) && (value.Qty_type != 4))
                {
                    BasketInfoInit();
                }
                EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>().Publish(new SwitchCalcEventArg {CalcModel = 3 });
            }

            OnConditionChanged();
        }

        void OnSelectedBasketChanged(Boolean isChanged,BasketData value,int dir)
        {
            if(isChanged)
            {
                // dir is the Direction constant of the setter that called this, which tells the
                // center which basket slot to fill.
                ProductSwitchCenter.GetInstance().UpdateBasket(value, dir);
                EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>().Publish(new SwitchCalcEventArg { CalcModel = 3 });
            }

            OnConditionChanged();
        }

        /// <summary>
        /// Sends the whole condition every time, not just the changed field, so a listener can
        /// rebuild its state from any single event.
        /// </summary>
        void OnConditionChanged()
        {
            EventAggregator.GetEvent<PubSubEvent<SwitchConditionEventArg>>().Publish(new SwitchConditionEventArg 
            {AccountDimension = AccountDimension == null? 1 : AccountDimension.Qty_type ,
                SharesDimension = SharesDimension == null ? 1 : SharesDimension.Qty_type ,
                Basket = Basket ,SellBasket = SellBasket , BuyBasket = BuyBasket});
        }

        void BasketChanged(DataChangedEventArgs<BasketData> data)
        {
            // The Ids are read before BasketInfoInit replaces Baskets, so the old selections can
            // be found again in the new list.
            UInt64 basketid = (UInt64)(Basket == null? 0 : Basket.Id);
            UInt64 buybasketid = (UInt64)(BuyBasket == null? 0 : BuyBasket.Id);
            UInt64 sellbasketid = (UInt64)(SellBasket == null? 0 : SellBasket.Id);
            BasketInfoInit();
            // Only the selection that the current mode shows is restored. For example, in mode 2
            // with Basket Id 7, the basket with Id 7 in the reloaded list is selected again. If it
            // is gone, Basket becomes null, and the setter publishes that change.
            if (2 == SharesDimension.Qty_type)
            {
                Basket = Baskets.FirstOrDefault(p => p.Id == basketid);
                return;
            }
            // In modes 1 and 4, only the list is reloaded; no selection is restored.
            if (3 == SharesDimension.Qty_type)
            {
                BuyBasket = Baskets.FirstOrDefault(p => p.Id == buybasketid);
                SellBasket = Baskets.FirstOrDefault(p => p.Id == sellbasketid);
            }
        }
        #endregion

        public override void UnInit()
        {
            base.UnInit();
            // The center is cleared after the base tear-down, so the next instance of this view
            // starts from empty parameters.
            ProductSwitchCenter.GetInstance().ClearParam();
            DataChangedHelper.Unsubscribe<BasketData>(subToken);
        }
    }
}
