/*
 * Builds the settings dialog for importing basket orders from a file. The constructor reads each
 * option from the FileImportBasket config section into properties inherited from
 * BasketDlgParamModel. OKCommand runs DoSave, which writes the same keys back, saves the section
 * and closes the dialog. Boolean options are stored as integers with mixed encodings, so any
 * change to a key must be mirrored in both the constructor and DoSave.
 */
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// 导入组合委托命令参数设置对话框
    /// </summary>
    public class FileImportBasketCommandParamDlgViewModel : BasketDlgParamModel
    {
        /// <summary>
        /// Backing field for OKCommand, created on first access and then reused.
        /// </summary>
        ICommand _oKCommand;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FileImportBasketCommandParamDlgViewModel()
        {
            //判断完成委托后自动补下委托还是清空委托
            int temp = ConfigCenter.Instance.GetConfigInt(ConfigType.FileImportBasket, "after_confirm", 0);
            // Stored 0, which is also the default when the key is missing, means true; any other
            // value means false.
            DoCommandReAff = (temp == 0);

            //默认焦点：
            IsFocusOK = ConfigCenter.Instance.GetConfigInt(ConfigType.FileImportBasket, "focus_type", 1) == 1;
            // Exactly one button gets default focus; focus_type 1, the default, selects OK.
            IsFocusCancel = !IsFocusOK;

            //完成委托后清空委托手数
            AffterClearCommandQuantity = ConfigCenter.Instance.GetConfigInt(ConfigType.FileImportBasket, "after_clear", 0) == 0;

            //组合合同金额的显示类型
            int temp1 = ConfigCenter.Instance.GetConfigInt(ConfigType.FileImportBasket, "show_type", 0);
            // DoSave writes back the selected item's Value under the same key.
            OrderAmountDisplayModeInfo = this.GetOrderAmountDisplayModeInfoByValue(temp1);

            //定价方式
            int i1 = ConfigCenter.Instance.GetConfigInt(ConfigType.FileImportBasket, "buy_price_type", 0);
            DefPriceForCommandInfo = GetDefPriceForCommandInfoValue(i1);
        }

        /// <summary>
        /// 确认按钮事件
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (this._oKCommand == null)
                    this._oKCommand = new DelegateCommand(DoSave);
                return this._oKCommand;
            }
        }

        /// <summary>
        /// DoSave的操作
        /// </summary>
        void DoSave()
        {
            //完成委托后
            ConfigCenter.Instance.SetConfigInt(ConfigType.FileImportBasket, "after_confirm", DoCommandReAff ? 0 : 1);
            //判断默认焦点设置项
            ConfigCenter.Instance.SetConfigInt(ConfigType.FileImportBasket, "focus_type", IsFocusOK ? 1 : 0);
            //完成委托后清空委托手数
            ConfigCenter.Instance.SetConfigInt(ConfigType.FileImportBasket, "after_clear", AffterClearCommandQuantity ? 0 : 1);

            //组合合同金额的显示方式
            ConfigCenter.Instance.SetConfigInt(ConfigType.FileImportBasket, "show_type", OrderAmountDisplayModeInfo.Value);

            //定价方式
            ConfigCenter.Instance.SetConfigInt(ConfigType.FileImportBasket, "buy_price_type", DefPriceForCommandInfo.Value);

            // Saving happens before Close(true), so the dialog closes only after the settings are
            // saved.
            ConfigCenter.Instance.SaveConfig(ConfigType.FileImportBasket);
            this.Close(true);
        }
    }
}
