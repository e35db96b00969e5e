/*
 * Backs the switch-order confirmation dialog: ShowInfos splits a list of orders into buy and sell
 * collections by direction code and hides the panel for the side not being traded, and the confirm
 * command closes the dialog with true. The view reads the config type given to the constructor
 * when it chooses which button gets focus.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;

namespace TradeBase
{
    public class DlgSwitchOrderConfirmViewModel : LDWindowViewModel
    {
        private Visibility _isSellVisi;
        public Visibility IsSellVisi
        {
            get { return _isSellVisi; }
            set { this.SetProperty(ref _isSellVisi, value); }
        }
        private Visibility _isBuyVisi;
        public Visibility IsBuyVisi
        {
            get { return _isBuyVisi; }
            set { this.SetProperty(ref _isBuyVisi, value); }
        }
        public void ShowInfos(List<OrderInfo> orderList, int dir)
        {
            // Both visibilities start at Visible, the enum's zero value; dir 1 hides the sell
            // side, 2 or 31 hide the buy side, and any other dir leaves both shown.
            if (dir == 1)
                IsSellVisi = Visibility.Collapsed;
            else if (dir == 2 || dir == 31)
                IsBuyVisi = Visibility.Collapsed;

            // An order whose direction is in neither set of four codes, e.g. 3, lands in neither
            // collection.
            BuyItems = new ObservableCollection<OrderInfo>(orderList
                .Where(item => item.Direction == 1 || item.Direction == 5 || item.Direction == 8 || item.Direction == 25));

            SellItems = new ObservableCollection<OrderInfo>(orderList
                .Where(item => item.Direction == 2 || item.Direction == 6 || item.Direction == 7 || item.Direction == 31));
        }
        private ObservableCollection<OrderInfo> _sellItems;
        public ObservableCollection<OrderInfo> SellItems
        {
            get { return _sellItems; }
            set
            {
                this.SetProperty(ref _sellItems, value);
            }
        }
        private ObservableCollection<OrderInfo> _buyItems;
        public ObservableCollection<OrderInfo> BuyItems
        {
            get { return _buyItems; }
            set
            {
                this.SetProperty(ref _buyItems, value);
            }
        }
        public DlgSwitchOrderConfirmViewModel(ConfigType configType)
        {
            this.ConfigType = configType;
        }
        private ICommand confirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                // The command is created on first read, and later reads return the same instance.
                if (confirmCommand == null)
                    confirmCommand = new Telerik.Windows.Controls.DelegateCommand(DoConfirm);
                return confirmCommand;
            }
        }

        public ConfigType ConfigType { get; set; }
        void DoConfirm(object obj)
        {
            this.Close(true);
        }
    }
}
