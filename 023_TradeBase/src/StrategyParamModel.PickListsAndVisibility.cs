/*
 * Builds the pick lists and visibility flags behind a strategy-order parameter panel. Each Init
 * method fills a local List of OrderQtyTypeInfo entries, each a display label plus an integer
 * code. It wraps the list in a new ObservableCollection and then picks the current entry by
 * matching Qty_type against a fixed code or a value saved in LocalConfig. Some lists depend on
 * state set elsewhere: the change-type list reads RelativeLimitPriceInfo, and the strategy
 * order-type list reads AutoTrade and SelectedContractCode, so their Init methods must run after
 * those values are set. The time lists are built once per market kind into two backing lists, and
 * MarketSetTimeList later copies one of them into TimeSpanList according to the exchange number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using WELVAVEX.Client.DataCenter.LocalConfig;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.ClientPlugin;

using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Common;
using WELVAVEX.Client.MessageManager;

using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Commom;





namespace TradeBase
{
    public partial class StrategyParamModel:LDViewModelBase
    {       
        /// <summary>
        /// Builds the six benchmark choices, coded 1 to 6, and always selects code 1. Unlike the
        /// trading-style and order-type lists, the choice is not restored from LocalConfig, so each
        /// call resets the selection to the first entry.
        /// </summary>
        private void BenchmarksInit()
        {
            List<OrderQtyTypeInfo> benchmarksInfos = new List<OrderQtyTypeInfo>();
            benchmarksInfos.Add(new OrderQtyTypeInfo("算法均价", 1));
            benchmarksInfos.Add(new OrderQtyTypeInfo("市场均价", 2));
            benchmarksInfos.Add(new OrderQtyTypeInfo("到达价", 3));
            benchmarksInfos.Add(new OrderQtyTypeInfo("全天市场均价", 4));
            benchmarksInfos.Add(new OrderQtyTypeInfo("开盘价", 5));
            benchmarksInfos.Add(new OrderQtyTypeInfo("昨收价", 6));
            // The property gets a new collection on every call, so a binding to Benchmarks sees a
            // fresh instance rather than changes to the old one.
            Benchmarks = new ObservableCollection<OrderQtyTypeInfo>(benchmarksInfos);
            Benchmark = Benchmarks.FirstOrDefault(p => p.Qty_type == 1);
        }

        /// <summary>
        /// Builds the five trading-style choices, coded 1 to 5, and restores the selection from
        /// LocalConfig.TradingStyleInfo.
        /// </summary>
        private void TradingStyleInfosInit()
        {
            List<OrderQtyTypeInfo> tradingStyleInfos = new List<OrderQtyTypeInfo>();
            tradingStyleInfos.Add(new OrderQtyTypeInfo("保守", 1));
            tradingStyleInfos.Add(new OrderQtyTypeInfo("较保守", 2));
            tradingStyleInfos.Add(new OrderQtyTypeInfo("正常", 3));
            tradingStyleInfos.Add(new OrderQtyTypeInfo("较激进", 4));
            tradingStyleInfos.Add(new OrderQtyTypeInfo("激进", 5));
           
            TradingStyleInfos = new ObservableCollection<OrderQtyTypeInfo>(tradingStyleInfos);
            // There is no fallback here: if the saved code is outside 1 to 5, for example 0,
            // FirstOrDefault returns null and TradingStyleInfo is left null, unlike
            // OrdTypeInfosInit, which falls back to the first entry.
            TradingStyleInfo = TradingStyleInfos.FirstOrDefault(p => p.Qty_type == LocalConfig.TradingStyleInfo);
        }

        /// <summary>
        /// Builds the range list for the policy given by name, defaulting to "TWAP3". Every policy
        /// gets codes 0, 1 and 2. Only the ten policy names tested below also get codes 3 and 4.
        /// </summary>
        private void TradingStyleInfosInitEx(string policyName= "TWAP3")
        {
            List<OrderQtyTypeInfo> tradingStyleInfos = new List<OrderQtyTypeInfo>();
            tradingStyleInfos.Add(new OrderQtyTypeInfo("紧", 0));
            tradingStyleInfos.Add(new OrderQtyTypeInfo("正常", 1));
            tradingStyleInfos.Add(new OrderQtyTypeInfo("宽", 2));

            // Exact, case-sensitive string match. For example, "Dynamic3" or "VolumeInline3" is
            // not listed, so those policies are offered only codes 0 to 2, while "QMOC3" gets all
            // five.
            if(policyName== "TWAP3" || policyName == "VWAP3" || policyName == "TWAPPlus3" || policyName == "VWAPPlus3" || policyName == "Scaling3" || policyName == "SmartTWAP3" || policyName == "SmartVWAP3" || policyName == "Iceberg3" || policyName == "Sniper3" || policyName == "QMOC3")
            {
                tradingStyleInfos.Add(new OrderQtyTypeInfo("更宽", 3));
                tradingStyleInfos.Add(new OrderQtyTypeInfo("无限制", 4));
                TorrorenTradingStyleInfos = new ObservableCollection<OrderQtyTypeInfo>(tradingStyleInfos);
                // Both branches restore LocalConfig.TorrorenTradingStyleInfo. If the saved code is
                // 3 or 4 and the policy is not in the list, no entry matches and the selection is
                // null.
                TorrorenTradingStyleInfo = TorrorenTradingStyleInfos.FirstOrDefault(p => p.Qty_type == LocalConfig.TorrorenTradingStyleInfo);
            }
            else
            {
                TorrorenTradingStyleInfos = new ObservableCollection<OrderQtyTypeInfo>(tradingStyleInfos);
                TorrorenTradingStyleInfo = TorrorenTradingStyleInfos.FirstOrDefault(p => p.Qty_type == LocalConfig.TorrorenTradingStyleInfo);
            }
        }
        /// <summary>
        /// Each visibility flag below reads its own backing field and writes through SetProperty,
        /// passing the property name as a string literal. Renaming a property therefore needs the
        /// matching string changed as well, or bindings will watch the wrong name.
        /// </summary>
        public bool TWAPVisiable
        {
            get
            {
                return _TWAPVisiable;
            }
            set
            {
                SetProperty(ref _TWAPVisiable, value, "TWAPVisiable");
            }
        }


        public bool VWAPVisiable
        {
            get
            {
                return _VWAPVisiable;
            }

            set
            {
                SetProperty(ref _VWAPVisiable, value, "VWAPVisiable");
            }
        }


        public bool PxInlineVisiable
        {
            get
            {
                return _PxInlineVisiable;
            }

            set
            {
                SetProperty(ref _PxInlineVisiable, value, "PxInlineVisiable");
            }
        }





        public bool SniperVisiable
        {
            get
            {
                return _SniperVisiable;
            }
            set
            {
                SetProperty(ref _SniperVisiable, value, "SniperVisiable");
            }
        }


        public bool PercentVisiable
        {
            get
            {
                return _PercentVisiable;
            }
            set
            {
                SetProperty(ref _PercentVisiable, value, "PercentVisiable");
            }
        }


        public bool DMAVisiable
        {
            get
            {
                return _DMAVisiable;
            }
            set
            {
                SetProperty(ref _DMAVisiable, value, "DMAVisiable");
            }
        }


       


        /// <summary>
        /// VWAPPlusVisiable and vwapplusVisiable further down differ only in letter case. They are
        /// separate properties with separate backing fields and separate notification names, so
        /// setting one does not change the other.
        /// </summary>
        public bool VWAPPlusVisiable
        {
            get
            {
                return _VWAPPlusVisiable;
            }
            set
            {
                SetProperty(ref _VWAPPlusVisiable, value, "VWAPPlusVisiable");
            }
        }

        public bool STRICTTWAPVisiable
        {
            get
            {
                return _STRICTTWAPVisiable;
            }
            set
            {
                SetProperty(ref _STRICTTWAPVisiable, value, "STRICTTWAPVisiable");
            }
        }


        public bool PovVisiable
        {
            get
            {
                return _PovVisiable;
            }
            set
            {
                SetProperty(ref _PovVisiable, value, "PovVisiable");
            }
        }


        public bool PEGGINGVisiable
        {
            get
            {
                return _PEGGINGVisiable;
            }
            set
            {
                SetProperty(ref _PEGGINGVisiable, value, "PEGGINGVisiable");
            }
        }


        /// <summary>
        /// This is the lower-case twin of VWAPPlusVisiable, with its own field and notification
        /// name. A binding must use the exact casing of the one it means.
        /// </summary>
        public bool vwapplusVisiable
        {
            get
            {
                return _vwapplusVisiable;
            }
            set
            {
                SetProperty(ref _vwapplusVisiable, value, "vwapplusVisiable");
            }
        }

        public bool IcebergVisiable
        {
            get
            {
                return _IcebergVisiable;
            }
            set
            {
                SetProperty(ref _IcebergVisiable, value, "IcebergVisiable");
            }
        }


        public bool TWAP3Visiable
        {
            get
            {
                return _TWAP3Visiable;
            }
            set
            {
                SetProperty(ref _TWAP3Visiable, value, "TWAP3Visiable");
            }
        }


        public bool VWAP3Visiable
        {
            get
            {
                return _VWAP3Visiable;
            }
            set
            {
                SetProperty(ref _VWAP3Visiable, value, "VWAP3Visiable");
            }
        }

        public bool AutoTradeVisiable
        {
            get
            {
                return _AutoTradeVisiable;
            }
            set
            {
                SetProperty(ref _AutoTradeVisiable, value, "AutoTradeVisiable");
            }
        }

        public bool TWAPPlusVisiable
        {
            get
            {
                return _TWAPPlusVisiable;
            }
            set
            {
                SetProperty(ref _TWAPPlusVisiable, value, "TWAPPlusVisiable");
            }
        }


        public bool TWAPPlus3Visiable
        {
            get
            {
                return _TWAPPlus3Visiable;
            }
            set
            {
                SetProperty(ref _TWAPPlus3Visiable, value, "TWAPPlus3Visiable");
            }
        }

        public bool VWAPPlus3Visiable
        {
            get
            {
                return _VWAPPlus3Visiable;
            }
            set
            {
                SetProperty(ref _VWAPPlus3Visiable, value, "VWAPPlus3Visiable");
            }
        }


        public bool VolumeInline3Visiable
        {
            get
            {
                return _VolumeInline3Visiable;
            }
            set
            {
                SetProperty(ref _VolumeInline3Visiable, value, "VolumeInline3Visiable");
            }
        }


        public bool Scaling3Visiable
        {
            get
            {
                return _Scaling3Visiable;
            }
            set
            {
                SetProperty(ref _Scaling3Visiable, value, "Scaling3Visiable");
            }
        }
        public bool SmartTWAP3Visiable
        {
            get
            {
                return _SmartTWAP3Visiable;
            }
            set
            {
                SetProperty(ref _SmartTWAP3Visiable, value, "SmartTWAP3Visiable");
            }
        }
        public bool SmartVWAP3Visiable
        {
            get
            {
                return _SmartVWAP3Visiable;
            }
            set
            {
                SetProperty(ref _SmartVWAP3Visiable, value, "SmartVWAP3Visiable");
            }
        }


        public bool SmartVolumeInline3Visiable
        {
            get
            {
                return _SmartVolumeInline3Visiable;
            }
            set
            {
                SetProperty(ref _SmartVolumeInline3Visiable, value, "SmartVolumeInline3Visiable");
            }
        }


        public bool Dynamic3Visiable
        {
            get
            {
                return _Dynamic3Visiable;
            }
            set
            {
                SetProperty(ref _Dynamic3Visiable, value, "Dynamic3Visiable");
            }
        }


        public bool Iceberg3Visiable
        {
            get
            {
                return _Iceberg3Visiable;
            }
            set
            {
                SetProperty(ref _Iceberg3Visiable, value, "Iceberg3Visiable");
            }
        }


        public bool Sniper3Visiable
        {
            get
            {
                return _Sniper3Visiable;
            }
            set
            {
                SetProperty(ref _Sniper3Visiable, value, "Sniper3Visiable");
            }
        }


        public bool QMOO3Visiable
        {
            get
            {
                return _QMOO3Visiable;
            }
            set
            {
                SetProperty(ref _QMOO3Visiable, value, "QMOO3Visiable");
            }
        }


        public bool QMOC3Visiable
        {
            get
            {
                return _QMOC3Visiable;
            }
            set
            {
                SetProperty(ref _QMOC3Visiable, value, "QMOC3Visiable");
            }
        }


        public bool PegTVisiable
        {
            get
            {
                return _PegTVisiable;
            }
            set
            {
                SetProperty(ref _PegTVisiable, value, "PegTVisiable");
            }
        }


        #region 显示隐藏

        /// <summary>
        /// 时间类型
        /// </summary>
        public bool TimeTypeVisiable
        {
            get
            {
                return timeTypeVisiable;
            }
            // The setter only stores the value and notifies. It does not touch any of the other
            // time or order-type flags.
            set
            {
                SetProperty(ref timeTypeVisiable, value, "TimeTypeVisiable");
            }
        }

        /// <summary>
        /// 委托类型
        /// </summary>
        public bool OrdTypeVisiable
        {
            get
            {
                return ordTypeVisiable;
            }
            // Works together with StrategyOrdTypeVisiable. Turning this flag on turns that one
            // off, so at most one order-type selector is shown.
            set
            {
                SetProperty(ref ordTypeVisiable, value, "OrdTypeVisiable");
                // Only a true value clears the other flag. Setting this to false leaves
                // StrategyOrdTypeVisiable as it was, so both can end up false, which hides both
                // selectors.
                if (value)
                {
                    StrategyOrdTypeVisiable = false;
                }
            }
        }
        /// <summary>
        /// 交易风格
        /// </summary>
        public bool TradingStyleInfoVisiable
        {
            get
            {
                return tradingStyleInfoVisiable;
            }
            set
            {
                SetProperty(ref tradingStyleInfoVisiable, value, "TradingStyleInfoVisiable");
            }
        }

        /// <summary>
        /// 参与率
        /// </summary>
        public bool ParticipationRateVisiable
        {
            get
            {
                return participationRateVisiable;
            }
            set
            {
                SetProperty(ref participationRateVisiable, value, "ParticipationRateVisiable");
            }
        }

        /// <summary>
        /// 相对价格
        /// </summary>
        public bool RelativeLimitPriceInfoVisiable
        {
            get
            {
                return relativeLimitPriceInfoVisiable;
            }
            set
            {
                SetProperty(ref relativeLimitPriceInfoVisiable, value, "RelativeLimitPriceInfoVisiable");
            }
        }
        /// <summary>
        /// 价差类型
        /// </summary>
        public bool ChangeTypeVisiable
        {
            get
            {
                return changeTypeVisiable;
            }
            set
            {
                SetProperty(ref changeTypeVisiable, value, "ChangeTypeVisiable");
            }
        }

        /// <summary>
        /// 价差
        /// </summary>
        public bool ChangeTypeInfoVolumeVisiable
        {
            get
            {
                return changeTypeInfoVolumeVisiable;
            }
            set
            {
                SetProperty(ref changeTypeInfoVolumeVisiable, value, "ChangeTypeInfoVolumeVisiable");
            }
        }

        public bool StrategyOrdTypeVisiable
        {
            get
            {
                return strategyOrdTypeVisiable;
            }
            // Mirror of the OrdTypeVisiable setter. Setting this true sets OrdTypeVisiable to
            // false, and that setter does not recurse back, because it only acts on true.
            set
            {
                SetProperty(ref strategyOrdTypeVisiable, value, "StrategyOrdTypeVisiable");
                // A false value does nothing more, so hiding this selector does not bring back the
                // plain order-type selector; the caller must set OrdTypeVisiable itself.
                if (value)
                {
                    OrdTypeVisiable=false;
                }
               
            }
        }
        #endregion

        /// <summary>
        /// Resets the trading style to a default that depends on the chosen policy.
        /// TradingStyleInfos must already be filled by TradingStyleInfosInit, otherwise the
        /// FirstOrDefault call has no collection to search.
        /// </summary>
        private void TradingStyleChange()
        {
            // If either TWAP3 or VWAP3 is set, code 4 is selected; in every other case code 3 is
            // selected. Both codes exist in the 1 to 5 list, so the selection is never null here
            // once the list is built.
            if (TWAP3 || VWAP3)
            {
                TradingStyleInfo = TradingStyleInfos.FirstOrDefault(p => p.Qty_type==4);
            }
            else
            {
                TradingStyleInfo = TradingStyleInfos.FirstOrDefault(p => p.Qty_type == 3);
            }
        }

        /// <summary>
        /// Builds the relative-price choices. Code -1 is the "no relative price" entry, and codes 0
        /// to 5 are the price bases, each label carrying its own code as a prefix.
        /// </summary>
        private void RelativeLimitPriceInfosInit() {
            List<OrderQtyTypeInfo> relativeLimitPriceInfos = new List<OrderQtyTypeInfo>();
            relativeLimitPriceInfos.Add(new OrderQtyTypeInfo("无相对价格", -1));
            relativeLimitPriceInfos.Add(new OrderQtyTypeInfo("0-对方最优", 0));
            relativeLimitPriceInfos.Add(new OrderQtyTypeInfo("1-己方最优", 1));
            relativeLimitPriceInfos.Add(new OrderQtyTypeInfo("2-昨收价", 2));
            relativeLimitPriceInfos.Add(new OrderQtyTypeInfo("3-最新价", 3));
            relativeLimitPriceInfos.Add(new OrderQtyTypeInfo("4-达到价", 4));
            relativeLimitPriceInfos.Add(new OrderQtyTypeInfo("5-市场均价", 5));
            RelativeLimitPriceInfos = new ObservableCollection<OrderQtyTypeInfo>(relativeLimitPriceInfos);
            // Always starts at code -1. Run this before ChangeTypestringInfosInit, which looks at
            // this selection to decide which change-type entries to offer.
            RelativeLimitPriceInfo = RelativeLimitPriceInfos.FirstOrDefault(p => p.Qty_type == -1);
        }
        /// <summary>
        /// Builds the price-offset unit list from the current RelativeLimitPriceInfo. With no
        /// relative price there is a single placeholder entry; otherwise there are three unit
        /// entries.
        /// </summary>
        private void ChangeTypestringInfosInit()
        {
            List<OrderQtyTypeInfo> changeTypestringInfos = new List<OrderQtyTypeInfo>();
            // Null and code -1 are handled the same way, so calling this before
            // RelativeLimitPriceInfosInit still yields the single placeholder list rather than
            // failing.
            if (RelativeLimitPriceInfo==null|| RelativeLimitPriceInfo.Qty_type == -1)
            {
                changeTypestringInfos.Add(new OrderQtyTypeInfo("无", -1, 1, "", 0, 0, 0, 0, null));
            }
            else
            {
                // These three entries are coded 0, 1 and 2. The third differs from the first two
                // in its step and decimal arguments (0.01 and 2 instead of 1 and 0).
                changeTypestringInfos.Add(new OrderQtyTypeInfo("价格最小变动单位", 0, 1,"",double.MaxValue,double.MinValue,1, 0, 0));
                changeTypestringInfos.Add(new OrderQtyTypeInfo("万分点", 1,1, "", double.MaxValue, double.MinValue, 1, 0, 0));
                changeTypestringInfos.Add(new OrderQtyTypeInfo("元", 2,1, "", double.MaxValue, double.MinValue, 0.01,2, 0));
            }
            ChangeTypestringInfos = new ObservableCollection<OrderQtyTypeInfo>(changeTypestringInfos);
            // The selection always looks for code -1. That matches only the placeholder, so when
            // the three unit entries are built, no entry matches and ChangeTypestringInfo becomes
            // null until something else selects one.
            ChangeTypestringInfo = ChangeTypestringInfos.FirstOrDefault(p => p.Qty_type == -1);
        }

        #region 委托类型

        /// <summary>
        /// Builds the plain order-type list with codes 1 and 2, then restores
        /// LocalConfig.OrderType.
        /// </summary>
        private void OrdTypeInfosInit() {
            List<OrderQtyTypeInfo> ordTypeInfos = new List<OrderQtyTypeInfo>();
            ordTypeInfos.Add(new OrderQtyTypeInfo("市价", 1));
            ordTypeInfos.Add(new OrderQtyTypeInfo("限价", 2));
            OrdTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(ordTypeInfos);
            OrdTypeInfo = OrdTypeInfos.FirstOrDefault(p => p.Qty_type == LocalConfig.OrderType);

            // Fallback for a saved code that is not 1 or 2, for example 0 on first use: the first
            // entry, code 1, is selected, so OrdTypeInfo is never null after this method.
            if (OrdTypeInfo == null)
            {
                OrdTypeInfo = OrdTypeInfos.FirstOrDefault();
            }
        }
        /// <summary>
        /// Chooses which strategy order types to offer from three inputs, tested in order:
        /// AutoTrade, whether a contract is selected, and the contract's STAR-market, bond and
        /// exchange-number properties. It then restores the saved choice. Any exception is logged
        /// with a stage tag (14 for building, 15 for selecting) and rethrown to the caller.
        /// </summary>
        private void StrategyOrderTypeInit()
        {
            try
            {
                List<OrderQtyTypeInfo> ordTypeInfos = new List<OrderQtyTypeInfo>();
                // AutoTrade takes precedence over everything else: codes 10 to 16 are offered even
                // when a contract is selected, and the contract is not inspected.
                if (AutoTrade)
                {
                    ordTypeInfos.Add(new OrderQtyTypeInfo("指定价", 10));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("最新价", 11));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("对手盘一档", 12));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("对手盘二档", 13));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("对手盘三档", 14));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("对手盘四档", 15));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("对手盘五档", 16));
                }
                else if (SelectedContractCode==null)
                {
                    // With no contract selected, the broadest exchange list is offered: codes 2 to
                    // 9, eight entries.
                    ordTypeInfos.Add(new OrderQtyTypeInfo("限价", 2));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩撤", 3));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("即成剩撤", 4));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("对手方最优", 5));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("本方最优", 6));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("全额成或撤", 7));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩转", 8));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("盘后固定价格", 9));
                }
                else if (SelectedContractCode.ISSTARMarket)
                {
                    // STAR-market contracts get codes 2, 3, 5, 6, 8 and 9. This test comes before
                    // the bond and exchange checks, so a STAR contract never reaches them.
                    ordTypeInfos.Add(new OrderQtyTypeInfo("限价", 2));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩撤", 3));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("对手方最优", 5));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("本方最优", 6));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩转", 8));
                    ordTypeInfos.Add(new OrderQtyTypeInfo("盘后固定价格", 9));
                }
                else
                {

                    // Bonds get only code 2, whatever their exchange number.
                    if (SelectedContractCode.IsBond)
                    {
                        ordTypeInfos.Add(new OrderQtyTypeInfo("限价", 2));
                    }
                    else
                    {
                        // The exchange number picks the list. For 1 the codes are 2, 3 and 8; for
                        // 2 they are 2 to 7; for 6 they are 2 to 6, 8 and 9; for 3 or 4 they are 1
                        // and 2. Any other number adds nothing, which leaves the list empty.
                        if (SelectedContractCode.ExchangeNo == 1)
                        {
                            ordTypeInfos.Add(new OrderQtyTypeInfo("限价", 2));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩撤", 3));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩转", 8));
                        }
                        else if (SelectedContractCode.ExchangeNo == 2)
                        {
                            ordTypeInfos.Add(new OrderQtyTypeInfo("限价", 2));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩撤", 3));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("即成剩撤", 4));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("对手方最优", 5));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("本方最优", 6));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("全额成或撤", 7));
                        }
                        else if (SelectedContractCode.ExchangeNo == 6)
                        {
                            ordTypeInfos.Add(new OrderQtyTypeInfo("限价", 2));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩撤", 3));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("即成剩撤", 4));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("对手方最优", 5));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("本方最优", 6));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("五档即成剩转", 8));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("盘后固定价格", 9));
                        }
                        else if (SelectedContractCode.ExchangeNo == 3 || SelectedContractCode.ExchangeNo == 4)
                        {
                            ordTypeInfos.Add(new OrderQtyTypeInfo("市价", 1));
                            ordTypeInfos.Add(new OrderQtyTypeInfo("限价", 2));
                        }
                    }
                }

                // Built inside the first try so that a failure in the branches above, such as a
                // property getter throwing, is logged with tag 14 before it propagates.
                StrategyOrdTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(ordTypeInfos);

               
            }
            catch (Exception ex)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("StrategyOrderTypeInit " + this.GetType().FullName + "错误 代码14" + ex.Message);
                throw ex;
            }

            try
            {
                // Restores LocalConfig.StrategyOrderType. For example, a saved code 4 with
                // ExchangeNo 1 is not in the list of 2, 3 and 8, so the check below selects code 2
                // instead.
                StrategyOrdTypeInfo = StrategyOrdTypeInfos.FirstOrDefault(p => p.Qty_type == LocalConfig.StrategyOrderType);
                if (StrategyOrdTypeInfo == null)
                {
                    // FirstOrDefault on an empty list, for example an exchange number outside the
                    // handled set, returns null, so StrategyOrdTypeInfo can still be null after
                    // this method.
                    StrategyOrdTypeInfo = StrategyOrdTypeInfos.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("StrategyOrderTypeInit " + this.GetType().FullName + "错误 代码15" + ex.Message);

                throw ex;
            }
        }
        #endregion
        /// <summary>
        /// Fills the minute-step strings and appends the selectable order times to the two backing
        /// lists, timeSpanList1 and timeSpanList2. The lists are appended to and never cleared
        /// here, so each extra call adds another full run of times after the existing ones.
        /// </summary>
        private void TimeSpanListInit(bool isHK)
        {
            try
            {
                //分钟时间列表
                Minutes = new ObservableCollection<string>() { "5", "10", "15", "20", "30", "40", "50" };
            }
            catch (Exception ex)
            {
                // The log tags 9, 10 and 11 identify which stage failed: the minute list, the isHK
                // lists, or the other lists.
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("TimeSpanListInit " + this.GetType().FullName + "错误 时间9" + ex.Message);
                throw ex;
            }

            if (isHK)
            {
                try
                {
                    // The first list runs from 09:30 to 16:10 in 5-minute steps. Hour 9 starts at
                    // :30, hour 12 contributes only 12:00, and hour 16 stops at 16:10, giving
                    // 6+12+12+1+12+12+12+3 = 70 entries.
                    for (int HH = 9; HH <= 16; HH++)
                    {
                        // Hour 12 adds a single 12:00 slot rather than the full hour, so the
                        // midday hour offers only its start.
                        if (HH == 12)
                        {
                            timeSpanList1.Add(new TimeSpan(HH, 0, 0));
                        }
                        else if (HH == 9)
                        {
                            for (int mm = 30; mm < 60; mm += 5)
                            {
                                timeSpanList1.Add(new TimeSpan(HH, mm, 0));
                            }
                        }
                        else if (HH == 11)
                        {
                            // In this isHK branch hour 11 runs to 11:55, unlike the other branch,
                            // which stops at 11:30.
                            for (int mm = 0; mm < 60; mm += 5)
                            {
                                timeSpanList1.Add(new TimeSpan(HH, mm, 0));
                            }
                        }
                        else if (HH == 16)
                        {
                            // The inclusive bound (mm <= 10) gives 16:00, 16:05 and 16:10.
                            for (int mm = 0; mm <= 10; mm += 5)
                            {
                                timeSpanList1.Add(new TimeSpan(HH, mm, 0));
                            }
                        }
                        else
                        {
                            for (int mm = 0; mm < 60; mm += 5)
                            {
                                timeSpanList1.Add(new TimeSpan(HH, mm, 0));
                            }
                        }
                    }

                    // The second list uses the same rules but stops at hour 15, so it ends at
                    // 15:55 and has 67 entries instead of 70.
                    for (int HH = 9; HH <= 15; HH++)
                    {
                        if (HH == 12)
                        {
                            timeSpanList2.Add(new TimeSpan(HH, 0, 0));
                        }
                        else if (HH == 9)
                        {
                            for (int mm = 30; mm < 60; mm += 5)
                            {
                                timeSpanList2.Add(new TimeSpan(HH, mm, 0));
                            }
                        }
                        else if (HH == 11)
                        {
                            for (int mm = 0; mm < 60; mm += 5)
                            {
                                timeSpanList2.Add(new TimeSpan(HH, mm, 0));
                            }
                        }
                        else if (HH == 16)
                        {
                            for (int mm = 0; mm <= 10; mm += 5)
                            {
                                timeSpanList2.Add(new TimeSpan(HH, mm, 0));
                            }
                        }
                        else
                        {
                            for (int mm = 0; mm < 60; mm += 5)
                            {
                                timeSpanList2.Add(new TimeSpan(HH, mm, 0));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    WELVAVEX.Client.Commom.LogHelper.Logger.Debug("TimeSpanListInit " + this.GetType().FullName + "错误 时间10" + ex.Message);
                    throw ex;
                }
            }
            else
            {
                try
                {
                    // For the other market, hour 12 is skipped entirely, hour 9 starts at :30,
                    // hour 11 runs to 11:30 inclusive, and hour 15 contributes only 14:57 and
                    // 15:00, giving 6+12+7+12+12+2 = 51 entries.
                    for (int HH = 9; HH <= 15; HH++)
                    {
                        if (HH != 12)
                        {
                            if (HH == 9)
                            {
                                for (int mm = 30; mm < 60; mm += 5)
                                {
                                    timeSpanList1.Add(new TimeSpan(HH, mm, 0));
                                }
                            }
                            else if (HH == 11)
                            {
                                // The inclusive bound adds 11:30 as the last morning slot, 7
                                // entries in all from 11:00.
                                for (int mm = 0; mm <= 30; mm += 5)
                                {
                                    timeSpanList1.Add(new TimeSpan(HH, mm, 0));
                                }
                            }
                            else if (HH == 15)
                            {
                                //最后时间 显示14:57
                                timeSpanList1.Add(new TimeSpan(HH - 1, 57, 0));
                                // 14:57 is added before 15:00 and after the 14:55 produced in the
                                // hour-14 pass, so the list stays in ascending order.
                                timeSpanList1.Add(new TimeSpan(HH, 0, 0));
                            }
                            else
                            {
                                for (int mm = 0; mm < 60; mm += 5)
                                {
                                    timeSpanList1.Add(new TimeSpan(HH, mm, 0));
                                }
                            }
                        }

                      
                    }

                    // In this branch the second list receives exactly the same 51 times as the
                    // first, so MarketSetTimeList shows the same choices for either exchange
                    // parity.
                    for (int HH = 9; HH <= 15; HH++)
                    {
                        if (HH != 12)
                        {
                            if (HH == 9)
                            {
                                for (int mm = 30; mm < 60; mm += 5)
                                {
                                    timeSpanList2.Add(new TimeSpan(HH, mm, 0));
                                }
                            }
                            else if (HH == 11)
                            {
                                for (int mm = 0; mm <= 30; mm += 5)
                                {
                                    timeSpanList2.Add(new TimeSpan(HH, mm, 0));
                                }
                            }
                            else if (HH == 15)
                            {
                                //最后时间 显示14:57
                                timeSpanList2.Add(new TimeSpan(HH - 1, 57, 0));
                                timeSpanList2.Add(new TimeSpan(HH, 0, 0));
                            }
                            else
                            {
                                for (int mm = 0; mm < 60; mm += 5)
                                {
                                    timeSpanList2.Add(new TimeSpan(HH, mm, 0));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    WELVAVEX.Client.Commom.LogHelper.Logger.Debug("TimeSpanListInit " + this.GetType().FullName + "错误 时间11" + ex.Message);
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Publishes one of the two backing lists as TimeSpanList, chosen by the parity of the
        /// exchange number. TimeSpanListInit must have run first, or the chosen list is empty.
        /// </summary>
        public void MarketSetTimeList(int exchNo)
        {
            // An even number takes the second list and an odd one the first: for example 2 yields
            // the list ending 15:55 in the isHK case, and 1 yields the one ending 16:10. A
            // negative odd number gives -1 for % 2, so it also takes the first list.
            if (exchNo % 2 == 0)
            {
                // The new ObservableCollection holds a copy of the list's items, so appending to
                // the backing list afterwards does not change what TimeSpanList already shows
                // until this method is called again.
                TimeSpanList = new ObservableCollection<TimeSpan>(timeSpanList2);
            }
            else
            {
                TimeSpanList = new ObservableCollection<TimeSpan>(timeSpanList1);
            }
        }

        /// <summary>
        /// Same pattern as the other visibility flags. The setter only stores the value and
        /// notifies under the literal name "GSmartVisiable".
        /// </summary>
        public bool GSmartVisiable
        {
            get
            {
                return _GSmartVisiable;
            }
            set
            {
                SetProperty(ref _GSmartVisiable, value, "GSmartVisiable");
            }
        }

    }
}
