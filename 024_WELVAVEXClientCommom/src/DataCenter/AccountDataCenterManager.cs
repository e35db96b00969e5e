using System;
using System.Collections.Generic;
using MelviZo;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>The account centers of the securities desk and of the futures desk.</summary>
    public partial class AccountDataCenterManager
    {
        public AccountDataCenter InAccountDataCenter { get; set; } = new AccountDataCenter(TopicType.FUTU_ASACCAPITAL, TopicType.FUTU_EXGPCAPITAL);
        public static global::WELVAVEX.Client.DataCenter.AccountDataCenterManager Instance { get; set; } = new AccountDataCenterManager();
        public AccountDataCenter InStockAccountDataCenter { get; set; } = new AccountDataCenter(TopicType.SECU_ASACCAPITAL, TopicType.SECU_EXGPCAPITAL);
        public bool IsLogined { get; set; }
        public event global::System.Action<bool, string> OnInitEnd;
        public void Init() { }
    }
}
