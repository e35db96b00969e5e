/*
 * Base view model for trade panels that switch between accounts. The constructor copies the panel
 * settings from a ViewInitParam and then calls the virtual Init. Init builds a
 * SwitchAccountViewModel from those settings, routes its AccountSelectedChanged event to a virtual
 * handler, and calls the virtual Subscribe hook. UnInit calls UnSubscribe before the base
 * teardown. SwitchInitParam is a plain holder of account-switching display options.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;

namespace TradeBase
{
    /// <summary>
    /// 切换账户查看模型
    /// </summary>
    public class SwitchListBaseViewModel : ViewModelBase
    {
        /// <summary>
        /// 交易方向
        /// </summary>
        public int Dir = Direction.TARGET;

        private bool _isCommand;
        /// <summary>
        /// 下单方式，指令为true，普通指令为false
        /// </summary>
        public bool IsCommand
        {
            get { return _isCommand; }
            // AccountViewModel gets this value only once, when Init builds it, because a bool is
            // copied, so later changes do not reach it.
            set { SetProperty(ref _isCommand, value); }
        }

        private SwitchAccountViewModel _accountViewModel;
        /// <summary>
        /// 账户选择和编辑相关对象
        /// </summary>
        public SwitchAccountViewModel AccountViewModel
        {
            get { return _accountViewModel; }
            set { SetProperty(ref _accountViewModel, value); }
        }

        private bool _isOrderNomalCmd = false;
        /// <summary>
        /// 普通指令单设置，true立即取消false取消前一个
        /// </summary>
        public bool IsOrderNomalCmd
        {
            get { return _isOrderNomalCmd; }
            set
            {
                // When the value is unchanged, this guard skips both the change notification and
                // the config write.
                if (value != _isOrderNomalCmd)
                {
                    SetProperty(ref _isOrderNomalCmd, value);
                    // Persists the new setting as the CommandType flag under this fixed config
                    // type.
                    ConfigCenter.Instance.SetConfigBool(ConfigType.卖还来, "CommandType", _isOrderNomalCmd);
                }
            }
        }

        public SwitchListBaseViewModel(ViewInitParam param)
        {
            // These fields must be set before Init so the account view model is built from them. A
            // subclass override of Init runs before the subclass constructor body.
            this._configType = param.Config;
            _clientType = param.ClientType;
            IsCommand = param.IsCommand;
            Dir = param.Dir;

            Init();
        }

        public virtual void Init()
        {
            AccountViewModel = new SwitchAccountViewModel(new AccountViewParam
            {
                SubAccount = true,
                SubCapital = true,
                SubExchGroup = true,
                SubPd = true,
                DefualtGroupName = "",
                ClientType = _clientType,
                IsCommand = IsCommand,
                Direction = Dir,
                ConfigType = _configType
            });
            // Selection changes go to the overridable handler, which is empty here.
            AccountViewModel.AccountSelectedChanged += AccountSelectedChanged;
            // Runs after AccountViewModel exists, so overrides can use it.
            Subscribe();
        }

        protected virtual void AccountSelectedChanged()
        {
        }

        protected virtual void Subscribe()
        {
        }

        protected virtual void UnSubscribe()
        {
        }

        public override void UnInit()
        {
            // Subclass unsubscription runs before the base teardown.
            UnSubscribe();
            base.UnInit();
        }
    }
    /// <summary>
    /// 账户切换显示初始化参数
    /// </summary>
    public class SwitchInitParam
    {
        public bool IsAccountGroup;
        public ClientType ClientType;
        public ConfigType ConfigType;
        /// <summary>
        /// 需要显示账户则非空，空指针则选择本地上次保存账户，无则自动选择第一个账户
        /// </summary>
        public List<AccountItem> Accounts;
        /// <summary>
        /// 下单方式，指令为true，普通指令为false
        /// </summary>
        public bool IsCommand;
        /// <summary>
        /// 买入默认方向，卖出默认方向
        /// </summary>
        public int Dir;
        public string ComboCode;
        public bool IsComboTrade;
        public bool IsShowBtn = true;

        /// <summary>
        /// Defaults to the account dimension when the caller sets none.
        /// </summary>
        public int Dimension = (int)DimensionType.账户;
    }
}
