/*
 * Carries a settings template as plain public auto-properties with no initializers, no validation
 * and no change notification. A fresh instance holds 0, false, 0.0 and null everywhere until a
 * load fills it, and a reader sees a later change only by reading the member again. The members
 * are independent: setting a lock flag, a type or a direction changes no other member. Any pairing
 * between them is kept by whoever reads them.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// A screen's settings template: what the order and command screens, their grids and settings
    /// dialogs keep between sessions (directions, price and quantity types, locks, list filters,
    /// the confirmation, clearing and quick-quantity settings, an export folder). SetupTemplateHelper
    /// loads and saves it, on the trading server as XML text, in the user's folder, or (the
    /// settings dialogs' part) in the user's settings (ConfigCenter).
    /// </summary>
    public partial class SetupTemplateModel
    {
        /// <summary>
        /// Default 0 until set; DefOrderDir below is a separate int, and nothing here ties the two
        /// together.
        /// </summary>
        public int Dir { get; set; }
        public string AccountGroupName { get; set; }
        public bool AfterConfirm { get; set; }
        public int Allot_Qty_type { get; set; }
        /// <summary>
        /// Declared dynamic, like every other dynamic member here: it accepts a value of any type,
        /// and member access or conversion on it binds at run time, so a stored value of an
        /// unexpected type fails with a RuntimeBinderException where it is used rather than at
        /// compile time.
        /// </summary>
        public dynamic AssetAccoNo { get; set; }
        public bool AvaliableAddDiffBalance { get; set; }
        public bool AvaliableAddFreeMargin { get; set; }
        /// <summary>
        /// Independent of AfterConfirm: both, either or neither can be true.
        /// </summary>
        public bool BeforConfirm { get; set; }
        public bool BeforOrderDoRisk { get; set; }
        public int BuyAmountType { get; set; }
        public int BuyPriceType { get; set; }
        public int BuySelectTermOfValidity { get; set; }
        /// <summary>
        /// Dynamic, while the matching lock members CLockBuyDir and CLockSellDir are int; reading
        /// this into one of those converts at run time and throws if the stored value has no
        /// conversion to int.
        /// </summary>
        public dynamic CBuyDir { get; set; }
        public dynamic CiticTradingStyleInfo { get; set; }
        public bool CleanCode { get; set; }
        public bool CleanPrice { get; set; }
        public bool CleanQty { get; set; }
        public int CLockBuyDir { get; set; }
        public int CLockSellDir { get; set; }
        public int CLockTargetBuyDir { get; set; }
        public int CLockTargetSellDir { get; set; }
        public int CollateralBuyType { get; set; }
        public int CollateralSellType { get; set; }
        /// <summary>
        /// The settings section the template was loaded for (set by SetupTemplateHelper's loads); the
        /// screens read and write their other settings of that section with it.
        /// </summary>
        public global::WELVAVEX.Client.DataCenter.ConfigType configtype { get; set; }
        public dynamic CoNo { get; set; }
        public bool ContiAutoCalc { get; set; }
        public dynamic CSellDir { get; set; }
        public dynamic CTargetBuyDir { get; set; }
        public dynamic CTargetSellDir { get; set; }
        public int DefOrderDir { get; set; }
        public int DFKShowType { get; set; }
        public int EnableFalseType { get; set; }
        /// <summary>
        /// A double accepted as given, with no range check here; 0.0 until a load sets it.
        /// </summary>
        public double EnableRatio { get; set; }
        /// <summary>
        /// Kept as text, not parsed here; null until set, as is StartTimeSpan, and nothing checks
        /// that the start comes before the end.
        /// </summary>
        public string EndTimeSpan { get; set; }
        public bool EqualDistribution { get; set; }
        public dynamic Exch_group_No { get; set; }
        public bool ExchangeRiskReOrder { get; set; }
        public bool FiliterFreezeAccount { get; set; }
        public double FutuPriceDeviation { get; set; }
        public int FutuPriceType { get; set; }
        public int Goal_Qty_type { get; set; }
        public int GroupID { get; set; }
        public int HedgeTypeFlag { get; set; }
        public int HedgingCombination { get; set; }
        /// <summary>
        /// A folder path kept as text; null until set, and nothing here checks that it exists.
        /// </summary>
        public string InitialDirectory { get; set; }
        public int InputPriceType { get; set; }
        public dynamic Invest_Allot_Qty_type { get; set; }
        public bool IsAllExecute { get; set; }
        public bool IsAllSelected { get; set; }
        public bool IsAllTraded { get; set; }
        public bool IsAmtRatio { get; set; }
        public bool IsAnomaly { get; set; }
        public bool IsAutoPrice { get; set; }
        public bool IsAutoQty { get; set; }
        public bool IsCancel { get; set; }
        public bool IsCheckByCode { get; set; }
        public bool IsCheckByExch { get; set; }
        public bool IsDiffDir { get; set; }
        public bool IsEnableRatioDistribute { get; set; }
        public bool IsExecuteButNotTraded { get; set; }
        public bool IsFailure { get; set; }
        public bool IsFina { get; set; }
        public bool IsKJQ { get; set; }
        public bool IsLoan { get; set; }
        public bool IsLockAccount { get; set; }
        public bool IsLockAllot { get; set; }
        public bool IsLockBANDE { get; set; }
        public bool IsLockDir { get; set; }
        public bool IsLockInvestAllot { get; set; }
        public bool IsLockMarket { get; set; }
        public bool IsLockMaxAmt { get; set; }
        public bool IsLockMinAmt { get; set; }
        public bool IsLockMinute { get; set; }
        public bool IsLockOperator { get; set; }
        public bool IsLockOrderWay { get; set; }
        public bool IsLockOrdType { get; set; }
        public bool IsLockParticipationRate { get; set; }
        public bool IsLockPriceType { get; set; }
        public bool IsLockQtyType { get; set; }
        public bool IsLockRaisingLimit { get; set; }
        public bool IsLockStrategyType { get; set; }
        public bool IsLockTargetDisplayQty { get; set; }
        public bool IsLockTime { get; set; }
        public bool IsNotShowFutuValueZero { get; set; }
        public bool IsNotShowStockValueZero { get; set; }
        public bool IsShowBacktracking { get; set; }
        public bool IsShowPankou { get; set; }
        public bool IsSpecial { get; set; }
        public bool IsTraded { get; set; }
        public bool LDPassivePriceMode { get; set; }
        /// <summary>
        /// Separate from Allot_Qty_type, as LockQty_type is from Qty_type: each is stored on its
        /// own, so a loader must set both for them to agree.
        /// </summary>
        public int LockAllot_Qty_type { get; set; }
        public dynamic LockedStrategyType { get; set; }
        public int LockQty_type { get; set; }
        public int MarketID { get; set; }
        public bool MaxUseMinAmtWarn { get; set; }
        public double MinOrderAmt { get; set; }
        /// <summary>
        /// Kept as text alongside the IsLockMinute flag; no parsing or check happens here.
        /// </summary>
        public string MinuteText { get; set; }
        public int OperatorNo { get; set; }
        public string Option_Strategy_Exe_Broker { get; set; }
        public dynamic OrderType { get; set; }
        public bool OrderWay { get; set; }
        public int PriceType { get; set; }
        public dynamic Product_No { get; set; }
        public int Qty_type { get; set; }
        /// <summary>
        /// Dynamic, so it may hold a dictionary or any other object; its shape is whatever the
        /// loader stored.
        /// </summary>
        public dynamic QtyTypeDic { get; set; }
        public dynamic RaisingLimitType { get; set; }
        public bool RegistArithmeticPriceMsg { get; set; }
        public bool RegistTradePriceMsg { get; set; }
        public bool RemainAutoDel { get; set; }
        public int SelectDate { get; set; }
        public int SelectTermOfValidity { get; set; }
        public int SellAmountType { get; set; }
        public int SellPriceType { get; set; }
        /// <summary>
        /// Nullable, unlike the other numeric members, so null (not set) is told apart from an
        /// explicit 0.
        /// </summary>
        public int? ShiftValue { get; set; }
        /// <summary>
        /// The flags run 1 to 5 and 21 to 25, each a separate bool with no link to the
        /// ShortCutValue member of the same number.
        /// </summary>
        public bool ShortCutType1 { get; set; }
        public bool ShortCutType2 { get; set; }
        public bool ShortCutType21 { get; set; }
        public bool ShortCutType22 { get; set; }
        public bool ShortCutType23 { get; set; }
        public bool ShortCutType24 { get; set; }
        public bool ShortCutType25 { get; set; }
        public bool ShortCutType3 { get; set; }
        public bool ShortCutType4 { get; set; }
        public bool ShortCutType5 { get; set; }
        /// <summary>
        /// The values run 1 to 15 and 21 to 35 and are declared in text order (1, 10, 11 … 2, 21
        /// …), not numeric order; each is 0.0 until set.
        /// </summary>
        public double ShortCutValue1 { get; set; }
        public double ShortCutValue10 { get; set; }
        public double ShortCutValue11 { get; set; }
        public double ShortCutValue12 { get; set; }
        public double ShortCutValue13 { get; set; }
        public double ShortCutValue14 { get; set; }
        public double ShortCutValue15 { get; set; }
        public double ShortCutValue2 { get; set; }
        public double ShortCutValue21 { get; set; }
        public double ShortCutValue22 { get; set; }
        public double ShortCutValue23 { get; set; }
        public double ShortCutValue24 { get; set; }
        public double ShortCutValue25 { get; set; }
        public double ShortCutValue26 { get; set; }
        public double ShortCutValue27 { get; set; }
        public double ShortCutValue28 { get; set; }
        public double ShortCutValue29 { get; set; }
        public double ShortCutValue3 { get; set; }
        public double ShortCutValue30 { get; set; }
        public double ShortCutValue31 { get; set; }
        public double ShortCutValue32 { get; set; }
        public double ShortCutValue33 { get; set; }
        public double ShortCutValue34 { get; set; }
        public double ShortCutValue35 { get; set; }
        public double ShortCutValue4 { get; set; }
        public double ShortCutValue5 { get; set; }
        public double ShortCutValue6 { get; set; }
        public double ShortCutValue7 { get; set; }
        public double ShortCutValue8 { get; set; }
        public double ShortCutValue9 { get; set; }
        public dynamic SingleQtyInfo { get; set; }
        public int SpotBasket { get; set; }
        public double SpotPriceDeviation { get; set; }
        public int SpotPriceType { get; set; }
        public string StartTimeSpan { get; set; }
        public string Strategy_Exe_Broker { get; set; }
        public dynamic StrategyOrderType { get; set; }
        public dynamic StrategyParticipationRate { get; set; }
        /// <summary>
        /// MinAmt and MaxAmt are independent doubles and MinOrderAmt is a third one; this class
        /// keeps no order between them, so MinAmt can exceed MaxAmt if set that way.
        /// </summary>
        public double MinAmt { get; set; }
        public double MaxAmt { get; set; }
        public int TargetDisplayQty { get; set; }
        public double ParticipationRate { get; set; }
        /// <summary>
        /// An int, while CiticTradingStyleInfo and TradingStyleInfo are dynamic; the three are
        /// stored apart.
        /// </summary>
        public int TorrorenTradingStyleInfo { get; set; }
        public int TargetType { get; set; }
        public dynamic TradingStyleInfo { get; set; }
    }
}
