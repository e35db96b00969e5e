/*
 * Backs a confirmation dialog for trading basket commands. It holds the preview orders, the
 * related command summaries and counts of successes and failures, all as properties that raise
 * change notifications. Nothing here computes the counts or fills the lists. OK closes the dialog
 * with a true result through a command created on first read.
 */
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class TradeOfBasketCommandAffirmDlgViewModel : BasketDlgParamModel
    {
        private int succeedAmount;
        private int failureAmount;
        private ICommand _oKCommand;
        /// <summary>
        /// Both collections are created up front; SelectedItems recreates its list if it was set to
        /// null, while OrderInfos returns null in that case.
        /// </summary>
        private ObservableCollection<OrdersForPreviewModel> selectedItems = new ObservableCollection<OrdersForPreviewModel>();
        private ObservableCollection<StockCommandSumInfo> orderInfos = new ObservableCollection<StockCommandSumInfo>();

        public TradeOfBasketCommandAffirmDlgViewModel()
        {
        }
        public ObservableCollection<OrdersForPreviewModel> SelectedItems
        {
            get
            {
                if (selectedItems == null)
                {
                    selectedItems = new ObservableCollection<OrdersForPreviewModel>();
                }
                return selectedItems;
            }
            set
            {
                SetProperty(ref selectedItems, value, "SelectedItems");
            }
        }
        public ObservableCollection<StockCommandSumInfo> OrderInfos
        {
            get
            {
                return orderInfos;
            }
            set
            {
                SetProperty(ref orderInfos, value, "OrderInfos");
            }
        }

        /// <summary>
        /// SucceedAmount and FailureAmount are plain counts stored by their setters without any
        /// check.
        /// </summary>
        public int SucceedAmount
        {
            get
            {
                return succeedAmount;
            }
            set
            {
                SetProperty(ref succeedAmount, value, "SucceedAmount");
            }
        }

        public int FailureAmount
        {
            get
            {
                return failureAmount;
            }
            set
            {
                SetProperty(ref failureAmount, value, "FailureAmount");
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (_oKCommand == null)
                {
                    // Created once and reused for every later read.
                    _oKCommand = new DelegateCommand(DoSave);
                }
                return _oKCommand;
            }
        }

        private void DoSave()
        {
            Close(true);
        }
    }
}
