/*
 * Lets a dialog edit two boolean settings of one configuration type. The constructor reads them
 * from ConfigCenter into bindable properties, and the OK command writes them back under the same
 * keys, saves that configuration and closes the dialog with true.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Input;
namespace TradeBase
{
    public class DlgLDSwitchCommandViewModel : LDWindowViewModel
    {
        private ConfigType _configType;
        public DlgLDSwitchCommandViewModel(ConfigType configType)
        {
            _configType = configType;
            // Init must run after _configType is set, because both reads are keyed by it; a
            // setting that is not found reads as false.
            Init();
        }

        void Init()
        {
            AfterClear = ConfigCenter.Instance.GetConfigBool(_configType, "clean_code", false);
            IsLink = ConfigCenter.Instance.GetConfigBool(_configType, "IsSwitchLinkModify", false);
        }

        private bool _afterClear;
        public bool AfterClear
        {
            get { return _afterClear; }
            set { SetProperty(ref _afterClear, value); }
        }

        private bool _IsLink;
        public bool IsLink
        {
            get { return _IsLink; }
            set { SetProperty(ref _IsLink, value); }
        }

        #region OKCommand

        ICommand okCommand;

        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // Created on first access and reused, so every binding gets the same command
                    // instance.
                    okCommand = new DelegateCommand(DoSave);
                }

                return okCommand;
            }
        }

        void DoSave()
        {
            // Nothing reaches ConfigCenter before this point, so edits to the properties are kept
            // only if the OK command runs.
            ConfigCenter.Instance.SetConfigBool(_configType, "clean_code", AfterClear);
            ConfigCenter.Instance.SetConfigBool(_configType, "IsSwitchLinkModify", IsLink);
            ConfigCenter.Instance.SaveConfig(_configType);
            Close(true);
        }

        #endregion
    }
}
