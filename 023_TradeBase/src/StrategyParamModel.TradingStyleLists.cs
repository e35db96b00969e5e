using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter;

namespace TradeBase
{
    /// <summary>
    /// Members of the strategy parameters that the other pieces use and none declares: the
    /// broker (citic) and Torroren trading-style lists, their selection and visibility.
    /// </summary>
    public partial class StrategyParamModel
    {
        private bool _CiticTradingStyleInfoVisiable;
        private OrderQtyTypeInfo citicTradingStyleInfo;
        private ObservableCollection<OrderQtyTypeInfo> citicTradingStyleInfos;

        /// <summary>
        /// Torroren交易风格是否显示
        /// </summary>
        public bool TorrorenTradingStyleInfoVisiable
        {
            get { return _TorrorenTradingStyleInfoVisiable; }
            set { SetProperty(ref _TorrorenTradingStyleInfoVisiable, value); }
        }

        /// <summary>
        /// Torroren交易风格
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> TorrorenTradingStyleInfos
        {
            get { return torrorenTradingStyleInfos; }
            set { SetProperty(ref torrorenTradingStyleInfos, value); }
        }

        /// <summary>
        /// Torroren交易风格; as with CiticTradingStyleInfo, only a non-null choice is saved to
        /// local settings.
        /// </summary>
        public OrderQtyTypeInfo TorrorenTradingStyleInfo
        {
            get { return torrorenTradingStyleInfo; }
            set
            {
                SetProperty(ref torrorenTradingStyleInfo, value);
                if (TorrorenTradingStyleInfo != null)
                {
                    LocalConfig.TorrorenTradingStyleInfo = TorrorenTradingStyleInfo.Qty_type;
                }
            }
        }
    }
}
