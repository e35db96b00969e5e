/*
 * Backs a confirmation dialog that runs in one of two modes chosen at construction. Order mode
 * sets the order header and prompt and switches CallType to the sale module grid setting, while
 * command mode keeps the default CallType and uses the command texts. GetOrderInfos splits the
 * confirmation items into buy and sell lists by Direction code, and ConfirmCommand closes the
 * dialog with a true result. CallType is public, and the view reads it on load to choose which
 * button gets focus.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace WELVAVEX.Client.SwitchExe.Dialog
{
    public class SwitchCommandConfirmViewModel : LDWindowViewModel
    {
        /// <summary>
        /// This default is used in command mode; the constructor replaces it only in order mode.
        /// </summary>
        public ConfigType CallType = ConfigType.TradeKeyBoardExeOrderKey;

        /// <summary>
        /// IsExeOrder starts as the opposite of IsOrder, and iswarn is stored unchanged in
        /// IsTotalWarn.
        /// </summary>
        public SwitchCommandConfirmViewModel(bool iswarn = false,bool IsOrder=false)
        {
            IsTotalWarn = iswarn;
            this.IsOrder = IsOrder;
            IsExeOrder = !IsOrder;
            if (IsOrder)
            {
                CallType = ConfigType.NewSaleModuleGridview;
                this.Header = "订单执行二次确认";
                this.TextConfirm = "请确认执行批订单";
            }
            else
            {
                this.Header = "指令执行二次确认";
                this.TextConfirm = "请确认执行批指令";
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

        /// <summary>
        /// Both lists are rebuilt on each call, so items from an earlier call are dropped.
        /// </summary>
        public void GetOrderInfos(ObservableCollection<SwitchExeConfirmInfo> Commamds)
        {
            BuyItems = new ObservableCollection<SwitchExeConfirmInfo>();
            SellItems = new ObservableCollection<SwitchExeConfirmInfo>();
            foreach (var item in Commamds)
            {
                // Directions 1, 5 and 8 go to BuyItems, and 2, 6 and 7 go to SellItems; any other
                // code is left out of both lists. For example, codes 1, 6 and 3 give one buy item,
                // one sell item and one dropped item.
                if (item.Direction == 1 || item.Direction == 5 || item.Direction == 8)
                {
                    BuyItems.Add(item);
                }
                else if (item.Direction == 2 || item.Direction == 6 || item.Direction == 7)
                {
                    SellItems.Add(item);
                }
            }
        }

        private ObservableCollection<SwitchExeConfirmInfo> _orderInfos;
        public ObservableCollection<SwitchExeConfirmInfo> OrderInfos
        {
            get { return this._orderInfos; }
            set
            {
                SetProperty(ref this._orderInfos, value);
            }
        }

        private ObservableCollection<SwitchExeConfirmInfo> _sellItems;
        public ObservableCollection<SwitchExeConfirmInfo> SellItems
        {
            get { return this._sellItems; }
            set { SetProperty(ref this._sellItems, value); }
        }

        private ObservableCollection<SwitchExeConfirmInfo> _buyItems;
        public ObservableCollection<SwitchExeConfirmInfo> BuyItems
        {
            get { return this._buyItems; }
            set { SetProperty(ref this._buyItems, value); }
        }


        private ICommand confirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (null == this.confirmCommand)
                {
                    this.confirmCommand = new DelegateCommand(this.DoConfirm);
                }
                return this.confirmCommand;
            }
        }


        public bool IsTotalWarn { get; set; }
        public bool IsOrder { get; set; }
        private string header;

        public string Header
        {
            get { return header; }
            set
            {
                SetProperty(ref header, value);
            }
        }

        private string textConfirm;

        public string TextConfirm
        {
            get { return textConfirm; }
            set
            {
                SetProperty(ref textConfirm, value);
            }
        }
        public bool IsExeOrder { get; set; }

        private void DoConfirm(object obj)
        {
            Close(true);
        }

    }

}
