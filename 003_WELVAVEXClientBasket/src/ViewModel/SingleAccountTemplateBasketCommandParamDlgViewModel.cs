/*
 * Edits five settings in the base-parameter config file: confirmation after a command, which
 * button gets focus, clearing the quantity afterwards, the amount display mode and the default buy
 * price type. The constructor reads the stored integers into properties. DoSave, bound to
 * OKCommand, writes them back, saves the file and closes the dialog with a true result. Two of the
 * flags are stored inverted: 0 means true.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows.Input;
namespace WELVAVEX.Client.Basket.ViewModel
{
    public class SingleAccountTemplateBasketCommandParamDlgViewModel : BasketDlgParamModel
    {
        public SingleAccountTemplateBasketCommandParamDlgViewModel()
        {
            // A stored 0, or a missing value that defaults to 0, gives true; any non-zero value
            // gives false. DoSave writes back 0 or 1 to match.
            DoCommandReAff = ConfigCenter.Instance.GetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "after_confirm", 0) != 0 ? false : true;
            // Only a stored 1, which is also the default, focuses OK. Cancel always gets the
            // opposite focus.
            IsFocusOK = ConfigCenter.Instance.GetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "focus_type", 1) == 1 ? true : false;
            IsFocusCancel = !IsFocusOK;
            AffterClearCommandQuantity = ConfigCenter.Instance.GetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "after_clear", 0) != 0 ? false : true;
            int displayvalue = ConfigCenter.Instance.GetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "show_type", 0);
            // The raw integer is turned into an option through a base-class lookup. DoSave later
            // writes back that option's Value.
            OrderAmountDisplayModeInfo = GetOrderAmountDisplayModeInfoByValue(displayvalue);
            int pricetype = ConfigCenter.Instance.GetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "buy_price_type", 0);
            DefPriceForCommandInfo = GetDefPriceForCommandInfoValue(pricetype);
        }

        private ICommand _oKCommand;
        public ICommand OKCommand
        {
            get
            {
                // The command is created on first access and then reused.
                if (_oKCommand == null)
                {
                    _oKCommand = new DelegateCommand(DoSave);
                }
                return _oKCommand;
            }
        }

        private void DoSave()
        {
            // All five values are set before SaveConfig writes the file once.
            ConfigCenter.Instance.SetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "after_confirm", DoCommandReAff ? 0 : 1);
            ConfigCenter.Instance.SetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "focus_type", IsFocusOK ? 1 : 0);
            ConfigCenter.Instance.SetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "after_clear", AffterClearCommandQuantity ? 0 : 1);
            ConfigCenter.Instance.SetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "show_type", OrderAmountDisplayModeInfo.Value);
            ConfigCenter.Instance.SetConfigInt(ConfigType.CONFIG_FILE_BASEPARAM, "buy_price_type", DefPriceForCommandInfo.Value);
            ConfigCenter.Instance.SaveConfig(ConfigType.CONFIG_FILE_BASEPARAM);
            // Closing with true signals acceptance to the code that opened the dialog.
            Close(true);
        }
    }
}
