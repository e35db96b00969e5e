using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GroupTrade.Dialog
{
    /// <summary>
    /// The settings of the group sell screen (section ConfigCenter.StockGroupOutConfigSetting):
    /// enable_false_type tells what the screen does with a quantity above the available one,
    /// 0 clears the holding's lots for the user to fix by hand, 1 (the default) caps it at the
    /// available quantity. OK stores the choice in the user's settings.
    /// </summary>
    public class StockGroupSellParamSetViewModel : LDWindowViewModel
    {
        public const string EnableFalseTypeKey = "enable_false_type";

        private bool isAutoModify;

        public StockGroupSellParamSetViewModel()
        {
            Header = "组合卖出设置";
            isAutoModify = ConfigCenter.Instance.GetConfigInt(ConfigCenter.StockGroupOutConfigSetting, EnableFalseTypeKey, 1) != 0;
            OKCommand = new DelegateCommand(DoOK);
            CancelCommand = new DelegateCommand(() => Close(false));
        }

        /// <summary>
        /// True: a quantity above the available one is lowered to it; false: the user fixes it.
        /// </summary>
        public bool IsAutoModify
        {
            get { return isAutoModify; }
            set { SetProperty(ref isAutoModify, value); }
        }

        public DelegateCommand OKCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        private void DoOK()
        {
            ConfigCenter.Instance.SetConfigInt(ConfigCenter.StockGroupOutConfigSetting, EnableFalseTypeKey, IsAutoModify ? 1 : 0);
            ConfigCenter.Instance.SaveConfig(ConfigCenter.StockGroupOutConfigSetting);
            Close(true);
        }
    }
}
