/*
 * Members take values from zero in the listed order, so adding or moving one shifts the rest; many
 * names match AccountModel properties such as AllAsset and NAV.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewModel
{
    public enum SettlePropertyEnum
    {
        AllAsset,
        AOQ,
        BaseProd,
        BaseProdRatio,
        BeginEvaluNAVAsset,
        BeginNAV1,
        BeginQty1,
        ContractValue,
        FinaLiaRatio,
        HoldQty,
        MarginLimitRatio,
        MarginPlus,
        NAV,
        PdAllAsset,
        ProductAssetPlus,
        ProductBeginEvaluNAVAsset,
        ProductNAV,
    }
}
