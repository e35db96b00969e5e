/*
 * Backs a confirmation dialog for basket compositions taken from positions. Its SelectedItems
 * collection is created on demand, and its OK command closes the dialog through the inherited
 * Close, passing true.
 */
using Microsoft.Practices.Prism.Commands;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WELVAVEX.Client.Basket.Model;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class PositionTransactionBasketCommandAffirmDlgViewModel : BasketDlgParamModel
    {
        private ObservableCollection<BasketComposModel> selectedItems;
        private ICommand _oKCommand;
        public ObservableCollection<BasketComposModel> SelectedItems
        {
            get 
            {
                // Lazily created, so after a null has been set, the next read returns a fresh
                // empty collection without raising a change.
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

        public ICommand OKCommand
        {
            get
            {
                // Cached after first access, so repeated bindings share one DelegateCommand.
                if (_oKCommand == null)
                {
                    _oKCommand = new DelegateCommand(DoSave);
                }
                return _oKCommand;
            }
        }

        private void DoSave()
        {
            // Confirming means closing with true; this view model has no other handling on OK.
            base.Close(true);
        }
    }
}
