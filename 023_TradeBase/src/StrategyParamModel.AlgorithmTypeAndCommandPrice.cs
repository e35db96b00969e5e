/*
 * Maps an algorithm-type string onto a set of mutually exclusive boolean flags on the strategy
 * parameter view model, reads values from semicolon-separated parameter entries, and adjusts the
 * quantity-type choice when the command price changes. DealAlgorithmType first resets every flag
 * through ClaerAlgorithmType and then sets at most one, so an unknown string leaves all flags
 * false. CommandPriceChanged reads the Sniper, PEGGING and VWAPPlus flags set here, together with
 * the broker's strategy_co_no. From these it picks the order quantity type, decides whether the
 * user may change it, and records in _isCommandLimit whether a nonzero price was given.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Extension;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using System;
using System.Linq;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        #region 方法

        /// <summary>
        /// 确认处理算法类型
        /// </summary>
        /// <param name="algorithm_type"></param>
        private void DealAlgorithmType(string algorithm_type)
        {
            // Resetting first keeps the flags exclusive; without it the previous algorithm's flag
            // would stay true next to the new one.
            ClaerAlgorithmType();
            // Matching is exact and case-sensitive, for example "POV" sets Pov, "G-Smart" sets
            // GSmart and "TWAPPLUS" sets TWAPPlus; a null or unmatched string hits no case and
            // leaves every flag false.
            switch (algorithm_type)
            {
                case "Dynamic3":
                    Dynamic3 = true;
                    break;
                case "Iceberg3":
                    Iceberg3 = true;
                    break;
                case "QMOC3":
                    QMOC3 = true;
                    break;
                case "QMOO3":
                    QMOO3 = true;
                    break;
                case "Scaling3":
                    Scaling3 = true;
                    break;
                case "SmartTWAP3":
                    SmartTWAP3 = true;
                    break;
                case "SmartVolumeInline3":
                    SmartVolumeInline3 = true;
                    break;
                case "SmartVWAP3":
                    SmartVWAP3 = true;
                    break;
                case "Sniper3":
                    Sniper3 = true;
                    break;
                case "TWAP3":
                    TWAP3 = true;
                    break;
                case "TWAPPlus3":
                    TWAPPlus3 = true;
                    break;
                case "VolumeInline3":
                    VolumeInline3 = true;
                    break;
                case "VWAP3":
                    VWAP3 = true;
                    break;
                case "VWAPPlus3":
                    VWAPPlus3 = true;
                    break;
                case "AutoTrade":
                    AutoTrade = true;
                    break;
                case "TWAP":
                    TWAP = true;
                    break;
                case "VWAP":
                    VWAP = true;
                    break;
                case "DMA":
                    DMA = true;
                    break;
                case "PEGGING":
                    PEGGING = true;
                    break;
                case "POV":
                    Pov = true;
                    break;
                case "STRICTTWAP":
                    STRICTTWAP = true;
                    break;
                case "VWAPPlus":
                    VWAPPlus = true;
                    break;
                case "TWAPPLUS":
                    TWAPPlus = true;
                    break;
                case "G-Smart":
                    GSmart = true;
                    break;
                case "Iceberg":
                    Iceberg = true;
                    break;
                case "PegT":
                    PegT = true;
                    break;
                case "Percent":
                    Percent = true;
                    break;
                case "PxInline":
                    PxInline = true;
                    break;
                case "Sniper":
                    Sniper = true;
                    break;
            }
        }

        /// <summary>
        /// 清空算法类型请除
        /// </summary>
        private void ClaerAlgorithmType()
        {
            // This list has to cover every flag that DealAlgorithmType can set, otherwise a flag
            // set earlier would remain true after the algorithm changes.
            Dynamic3 = false;
            Iceberg3 = false;
            QMOC3 = false;
            QMOO3 = false;
            Scaling3 = false;
            SmartTWAP3 = false;
            SmartVolumeInline3 = false;
            SmartVWAP3 = false;
            Sniper3 = false;
            TWAP3 = false;
            TWAPPlus3 = false;
            VolumeInline3 = false;
            VWAP3 = false;
            VWAPPlus3 = false;
            AutoTrade = false;
            TWAP = false;
            VWAP = false;
            DMA = false;
            PEGGING = false;
            Pov = false;
            STRICTTWAP = false;
            VWAPPlus = false;
            TWAPPlus = false;
            GSmart = false;
            Iceberg = false;
            PegT = false;
            Percent = false;
            PxInline = false;
            Sniper = false;
        }

        /// <summary>
        /// 获取参数值
        /// </summary>
        /// <param name="paramList"></param>
        /// <param name="key"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        string GetParam(string[] paramList, string key, ref string res)
        {
            // The key is matched as a substring anywhere in an entry, and the first matching entry
            // wins, so key "TWAP" would also match an earlier entry such as "SmartTWAP;…". The
            // entry is then split on ';' and the second segment is the value, for example
            // "EndTime;15:00" gives "15:00" and any further segments are ignored.
            var param = paramList.FirstOrDefault(x => x.Contains(key))?.Split(';');
            // A missing entry, or an entry without a ';', yields an empty string instead of null.
            if (param != null && param.Length > 1)
            {
                // The trimmed value is both written to res and returned, so callers can use either
                // form.
                res = param[1]?.Trim();
                return res;
            }
            else
            {
                res = string.Empty;
                return res;
            }
        }
        #endregion
        #region  限价相关处理命令
        public void CommandPriceChanged(double? value)
        {
            // A null value is not equal to 0, so it takes the else branch and is handled like a
            // nonzero limit price.
            if (value == 0)
            {
                _isCommandLimit = false;
                // Without a limit price these algorithms are still locked to the Qty_Mult quantity
                // type. VWAPPlus counts only when the broker's strategy_co_no is 1002, and every
                // other algorithm falls back to an editable Qty_Target.
                if (Sniper || PEGGING || (VWAPPlus && StrategyExecBroker.strategy_co_no == 1002))
                {
                    // FirstOrDefault gives null when OrdTypeInfos holds no entry of that type,
                    // leaving OrdTypeInfo empty.
                    OrdTypeInfo = OrdTypeInfos.FirstOrDefault(o => o.Qty_type == (int)Qty_Type.Qty_Mult);
                    OrdTypeInfoIsEnabled = false;
                }
                else
                {
                    OrdTypeInfo = OrdTypeInfos.FirstOrDefault(o => o.Qty_type == (int)Qty_Type.Qty_Target);
                    OrdTypeInfoIsEnabled = true;
                }
            }
            else
            {
                _isCommandLimit = true;
                // Any nonzero price marks the command as a limit order, forces Qty_Mult and
                // disables the selector, whatever algorithm is chosen.
                OrdTypeInfo = OrdTypeInfos.FirstOrDefault(p => p.Qty_type == (int)Qty_Type.Qty_Mult);
                OrdTypeInfoIsEnabled = false;
            }

        }
        #endregion
        /// <summary>
        /// 订阅自定义下子单价委托价格符号
        /// </summary>
        public struct SubOrderPriceSignEnum
        {
            /// <summary>
            /// ±
            /// </summary>
            public const string SIGN = "±";
            /// <summary>
            /// +
            /// </summary>
            public const string PLUS = "+";
            /// <summary>
            /// -
            /// </summary>
            public const string MINUS = "-";

        }
    }
}
