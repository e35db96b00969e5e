// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    public partial class CommandOperate
    {
        public const global::WELVAVEX.Client.TradingInfo.NewDialogViewModel.CommandOperate 下达 = default;
        public const global::WELVAVEX.Client.TradingInfo.NewDialogViewModel.CommandOperate 修改 = default;
        public const global::WELVAVEX.Client.TradingInfo.NewDialogViewModel.CommandOperate 启用 = default;
        public const global::WELVAVEX.Client.TradingInfo.NewDialogViewModel.CommandOperate 撤销 = default;
        public const global::WELVAVEX.Client.TradingInfo.NewDialogViewModel.CommandOperate 暂停 = default;
        public const global::WELVAVEX.Client.TradingInfo.NewDialogViewModel.CommandOperate 暂停并撤单 = default;
    }
}
