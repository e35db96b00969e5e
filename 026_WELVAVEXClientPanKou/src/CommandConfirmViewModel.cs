using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>
    /// The second confirmation of a command before it is sent: the contract, price, quantity and
    /// amount, and the command per account. OK ends the dialog with true, Cancel with false.
    /// </summary>
    public partial class CommandConfirmViewModel : LDWindowViewModel
    {
        public CommandConfirmViewModel()
        {
            this.CommandInfos = new ObservableCollection<StockCommandInfoRsp>();
            this.OKCommand = new DelegateCommand(() => this.Close(true));
            this.CancelCommand = new DelegateCommand(() => this.Close(false));
        }

        // The captions of the code and name rows ("合约代码", …).
        public string CodeContem { get; set; } = "证券代码";
        public string CodeNameContem { get; set; } = "证券名称";

        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }
        public dynamic ExchangeName { get; set; }
        public dynamic HedgeType { get; set; }
        public string OrderPrice { get; set; }
        public string OrderQty { get; set; }
        public string OrderAmt { get; set; }
        public dynamic CommandExecutorName { get; set; }
        public dynamic CommandTime { get; set; }

        /// <summary>
        /// Whether the futures rows (hedge type) show.
        /// </summary>
        public Visibility IsFutuShow { get; set; } = Visibility.Collapsed;

        public global::WELVAVEX.Client.DataCenter.ConfigType configtype { get; set; }

        /// <summary>
        /// The command per account.
        /// </summary>
        public ObservableCollection<StockCommandInfoRsp> CommandInfos { get; }

        public ICommand OKCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Shows the commands to be sent, one row each.
        /// </summary>
        public void ShowCommandInfoRsps(List<StockCommandInfoRsp> orderConfirmInfos)
        {
            this.CommandInfos.Clear();
            foreach (var info in orderConfirmInfos ?? new List<StockCommandInfoRsp>())
            {
                this.CommandInfos.Add(info);
            }
        }
    }
}
