using System;
using System.Collections.Generic;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The stock and contract code tables (kept here, indexed by DataToNoMap) and the code and
    /// quotation-price rules of the order screens.
    /// </summary>
    public partial class ContractCodeCenter
    {
        /// <summary>Shanghai and Shenzhen in the exchange numbers of the code tables.</summary>
        private const int ShanghaiExchangeNo = 1;
        private const int ShenzhenExchangeNo = 2;

        public static List<ContractCodeInfo> ContractCodeInfos { get; set; } = new List<ContractCodeInfo>();
        public static List<StockCodeInfo> StockCodeInfos { get; set; } = new List<StockCodeInfo>();
        public static event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.Interface.BondCodeInfo>> OnBondCodeInfoRecevied;
        public static event global::System.Action<bool, string> OnRecevied;

        /// <summary>The new shares of the current issues (rows of pubL.1.35), as their query set them.</summary>
        public static List<global::WELVAVEX.Client.TradingInfo.Dialogs.FuncpubL_1_35Model> NewStockInfos { get; set; } = new List<global::WELVAVEX.Client.TradingInfo.Dialogs.FuncpubL_1_35Model>();

        public static List<global::WELVAVEX.Client.TradingInfo.Dialogs.FuncpubL_1_35Model> GetAllNewStockInfo()
        {
            return NewStockInfos;
        }

        /// <summary>The highest price a buy may take: the price-cage top when the quote has one, else the limit-up price.</summary>
        public static double GetLimitMaxPrice(StockRealTime realTimeData)
        {
            if (realTimeData == null)
            {
                return 0;
            }
            return realTimeData.LimitMaxPrice > 0 ? realTimeData.LimitMaxPrice : realTimeData.UpperLimitPrice;
        }

        /// <summary>The lowest price a sell may take: the price-cage bottom when the quote has one, else the limit-down price.</summary>
        public static double GetLimitMinPrice(StockRealTime realTimeData)
        {
            if (realTimeData == null)
            {
                return 0;
            }
            return realTimeData.LimitMinPrice > 0 ? realTimeData.LimitMinPrice : realTimeData.LowerLimitPrice;
        }

        /// <summary>The quote's price of the buy (isBuy) or the sell price type.</summary>
        public static double GetQuotationPrice(bool isBuy, int buyPriceType, int sellPriceType, object marketData)
        {
            return GetQutationPriceByPriceType(isBuy ? buyPriceType : sellPriceType, marketData as StockLevelRealTimeData, 0);
        }

        /// <summary>
        /// A price of the quote by price type: 0 latest, 1 average, 2 previous close, 11-15 buy
        /// 1-5, 21-25 sell 1-5, 99 (no limit) 0; any other type the latest price. The raw
        /// integers are divided by the quote's PriceUnit; no quote gives 0.
        /// </summary>
        public static double GetQutationPriceByPriceType(int pricetype, StockLevelRealTimeData stockData, int exch_no)
        {
            if (stockData == null || stockData.PriceUnit == 0)
            {
                return 0;
            }
            int raw;
            switch (pricetype)
            {
                case 1: raw = stockData.AvgPrice; break;
                case 2: raw = stockData.PrevClose; break;
                case 11: raw = stockData.BuyPrice1; break;
                case 12: raw = stockData.BuyPrice2; break;
                case 13: raw = stockData.BuyPrice3; break;
                case 14: raw = stockData.BuyPrice4; break;
                case 15: raw = stockData.BuyPrice5; break;
                case 21: raw = stockData.SellPrice1; break;
                case 22: raw = stockData.SellPrice2; break;
                case 23: raw = stockData.SellPrice3; break;
                case 24: raw = stockData.SellPrice4; break;
                case 25: raw = stockData.SellPrice5; break;
                case 99: raw = 0; break;
                default: raw = stockData.NewPrice; break;
            }
            return (double)raw / stockData.PriceUnit;
        }

        /// <summary>The quote's price of the price type, as GetQutationPriceByPriceType gives it.</summary>
        public static double GetOrgQutationPriceByPriceType(int pricetype, StockLevelRealTimeData stockData)
        {
            return GetQutationPriceByPriceType(pricetype, stockData, 0);
        }

        /// <summary>The price step of a price shown with priceDecimal decimals: 2 gives 0.01.</summary>
        public static double GetStockStep(int priceDecimal)
        {
            return Math.Pow(10, -Math.Max(0, priceDecimal));
        }

        /// <summary>
        /// Loads the stock codes (pubL.1.2) into StockCodeInfos, then the futures contracts
        /// (pubL.1.6) into ContractCodeInfos, and raises OnRecevied(success, error text).
        /// </summary>
        public static void Init()
        {
            DcService.Ins.Query<StockCodeInfo>(new ReqFuncpubL_1_2DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    DcService.Ins.Query<ContractCodeInfo>(new ReqFuncpubL_1_6DTO(DcService.Ins.CommonDTO), (futuOk, futuError, contracts) =>
                    {
                        SetCodeInfos(rows, futuOk ? contracts : null);
                        OnRecevied?.Invoke(futuOk, futuOk ? "证券代码加载完成" : "期货合约加载失败：" + futuError);
                    });
                    return;
                }
                OnRecevied?.Invoke(ok, ok ? "证券代码加载完成" : "证券代码加载失败：" + error);
            });
        }
        /// <summary>Nothing more to load after the sign-in: Init loaded every stock code and futures contract.</summary>
        public static void InitAfterLogin() { }

        /// <summary>A STAR-market code: Shanghai 688xxx or 689xxx.</summary>
        public static bool IsSTARMarketCode(object exchangeNo, object stockCode)
        {
            string code = Convert.ToString(stockCode) ?? "";
            return ExchangeOf(exchangeNo) == ShanghaiExchangeNo && (code.StartsWith("688") || code.StartsWith("689"));
        }

        /// <summary>A STAR-market code, or a Shenzhen growth-board code (300xxx, 301xxx).</summary>
        public static bool IsSTARTSZGEMMarketCode(object exchangeNo, object stockCode)
        {
            string code = Convert.ToString(stockCode) ?? "";
            return IsSTARMarketCode(exchangeNo, stockCode)
                || (ExchangeOf(exchangeNo) == ShenzhenExchangeNo && (code.StartsWith("300") || code.StartsWith("301")));
        }

        /// <summary>
        /// Loads the bond codes that the bond screens list (pubL.1.84) and raises
        /// OnBondCodeInfoRecevied with them (numbered from the code table; a failed load is logged).
        /// </summary>
        public static void QueryBondCodeInfo()
        {
            var req = new global::WELVAVEX.Client.ContractCode.ReqFuncpubL_1_84DTO(DcService.Ins.CommonDTO);
            DcService.Ins.Query<global::WELVAVEX.Client.Contract.FuncpubL_1_84Model>(req, (ok, error, rows) =>
            {
                if (!ok)
                {
                    global::WELVAVEX.Client.Commom.LogHelper.Logger.Error("债券代码加载失败：" + error);
                    return;
                }
                var bonds = new List<global::WELVAVEX.Client.Commom.Interface.BondCodeInfo>();
                foreach (var r in rows)
                {
                    int exchangeNo = ExchangeOf(r.exch_no);
                    string code = Convert.ToString(r.stock_code);
                    StockCodeInfo stock = DataToNoMap.Instance.GetStockCodeByStr(exchangeNo, code);
                    bonds.Add(new global::WELVAVEX.Client.Commom.Interface.BondCodeInfo
                    {
                        Exchange_no = exchangeNo,
                        Exchange_name = DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", exchangeNo),
                        StockCode = code,
                        StockCodeNo = stock == null ? 0 : stock.StockCodeNo,
                        StockName = r.stock_name,
                    });
                }
                OnBondCodeInfoRecevied?.Invoke(bonds);
            });
        }

        /// <summary>
        /// Keeps the code tables as loaded (either may be null to keep the kept one), has
        /// DataToNoMap index them and CodeDC hold them.
        /// </summary>
        public static void SetCodeInfos(List<StockCodeInfo> stockCodeInfos, List<ContractCodeInfo> contractCodeInfos)
        {
            if (stockCodeInfos != null)
            {
                StockCodeInfos = stockCodeInfos;
            }
            if (contractCodeInfos != null)
            {
                ContractCodeInfos = contractCodeInfos;
            }
            DataToNoMap.Instance.IndexCodes(StockCodeInfos, ContractCodeInfos);
            global::WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.Load(StockCodeInfos, ContractCodeInfos);
        }

        private static int ExchangeOf(object exchangeNo)
        {
            try
            {
                return Convert.ToInt32(exchangeNo);
            }
            catch (FormatException)
            {
                return -1;
            }
            catch (InvalidCastException)
            {
                return -1;
            }
        }
    }
}
