/*
 * Backs a confirmation dialog for a single-account template basket command. It holds the chosen
 * basket components, the available amount and the order amount as bindable properties that raise
 * change notifications. OKCommand, created on first read, closes the dialog with a true result
 * without checking any of these values.
 */
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class SingleAccountTemplateBasketCommandAffirmDlgViewModel : BasketDlgParamModel
    {
        private ObservableCollection<BasketComposModel> selectedItems;
        private ICommand _oKCommand;
        private double available;
        /// <summary>
        /// Starts at 0; the setter stores null as given, without coercing it.
        /// </summary>
        private double? commandAmount = 0;

        public SingleAccountTemplateBasketCommandAffirmDlgViewModel()
        { 

        }

        public ObservableCollection<BasketComposModel> SelectedItems
        {
            get
            {
                // Created on first read so bindings never get null; this creation raises no
                // property change.
                if (selectedItems == null)
                {
                    selectedItems = new ObservableCollection<BasketComposModel>();
                }
                return selectedItems;
            }
            set
            {
                SetProperty(ref selectedItems, value, "SelectedItems");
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

        /// <summary>
        /// 可用金额 单篮子交易
        /// </summary>
        public double Available
        {
            get { return available; }
            set { SetProperty(ref available, value, "Available"); }
        }

        /// <summary>
        /// 下单金额 单篮子交易
        /// </summary>
        public double? CommandAmount
        {
            get { return commandAmount; }
            set { SetProperty(ref commandAmount, value, "CommandAmount"); }
        }

    }
}
