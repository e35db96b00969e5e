using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.HelperExtension;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The code table as the order screens read it: each code under its code number, found also
    /// by exchange and code; the Hong Kong connect codes of Shanghai and Shenzhen. It holds the
    /// code tables ContractCodeCenter keeps (Load, on each SetCodeInfos: the stock codes of
    /// pubL.1.2, then the futures contracts).
    /// </summary>
    public partial class CodeDC : KeyedDC<int, CodeData>
    {
        public CodeDC()
            : base(c => c.CodeInfo.CodeNo)
        {
        }

        public static CodeDC Ins { get; set; } = new CodeDC();

        /// <summary>The stock code table (ContractCodeCenter's).</summary>
        public List<StockCodeInfo> StockCodeInfos
        {
            get { return ContractCodeCenter.StockCodeInfos; }
        }

        /// <summary>All the codes, stocks and futures contracts, for the code boxes that offer both.</summary>
        public List<CodeInfo> CodeInfos
        {
            get { return AllData().Select(c => c.CodeInfo).ToList(); }
        }

        /// <summary>The stock codes, as the order and command screens' code boxes offer them.</summary>
        public List<CodeInfo> StockCodes
        {
            get { return FindAll(c => !c.CodeInfo.IsFutu).Select(c => c.CodeInfo).ToList(); }
        }

        /// <summary>The futures contracts, as the futures screens' code boxes offer them.</summary>
        public List<CodeInfo> FutuCodes
        {
            get { return FindAll(c => c.CodeInfo.IsFutu).Select(c => c.CodeInfo).ToList(); }
        }

        /// <summary>The codes of the Shanghai Hong Kong connect market.</summary>
        public List<CodeInfo> SHHKCode
        {
            get { return CodesOf((int)EMarketNo.SH_C2); }
        }

        /// <summary>The codes of the Shenzhen Hong Kong connect market.</summary>
        public List<CodeInfo> SZHKCode
        {
            get { return CodesOf((int)EMarketNo.SZ_C2); }
        }

        /// <summary>Keeps the code tables' codes in place of the kept ones and publishes them (CodeData).</summary>
        public void Load(IEnumerable<StockCodeInfo> stockCodes, IEnumerable<ContractCodeInfo> contractCodes)
        {
            var codes = new List<CodeData>();
            foreach (StockCodeInfo s in stockCodes ?? Enumerable.Empty<StockCodeInfo>())
            {
                codes.Add(new CodeData
                {
                    CodeInfo = new CodeInfo
                    {
                        CodeNo = s.StockCodeNo,
                        Code = s.StockCode,
                        StockCode = s.StockCode,
                        Name = s.StockName,
                        StockName = s.StockName,
                        ExchangeNo = s.Exchange_no,
                        ExchangeName = s.Exchange_name,
                        StockType = s.StockType,
                        MinUnit = s.MinUnit,
                        MinQty = (long)s.MinQty,
                        MaxQty = s.MaxQty,
                        Precision = s.Precision,
                        StepPrice = (float)s.Step_price,
                        StockUnit = s.Qty_Unit,
                        StopStatus = s.StopStatus,
                        CurrencyType = Convert.ToString((object)s.CurrencyType),
                        IsHK = s.Exchange_no == (int)EMarketNo.SH_C2 || s.Exchange_no == (int)EMarketNo.SZ_C2,
                        ISSTARMarket = ContractCodeCenter.IsSTARMarketCode(s.Exchange_no, s.StockCode),
                    },
                });
            }
            foreach (ContractCodeInfo c in contractCodes ?? Enumerable.Empty<ContractCodeInfo>())
            {
                codes.Add(new CodeData
                {
                    CodeInfo = new CodeInfo
                    {
                        CodeNo = c.Contrc_code_no,
                        Code = c.Contract_code,
                        StockCode = c.Contract_code,
                        Name = c.Contract_name,
                        StockName = c.Contract_name,
                        ExchangeNo = c.Exchange_no,
                        ExchangeName = c.Exchange_name,
                        MinUnit = c.Contract_unit,
                        MaxQty = c.MaxQty,
                        Precision = c.Precision,
                        StepPrice = (float)c.Step_price,
                        IsTipsCloseToday = c.IsTipsCloseToday,
                        IsFutu = true,
                    },
                });
            }
            Replace(codes);
        }

        /// <summary>The code with this code text on this exchange, or null.</summary>
        public CodeData FastFindFirst(int exchangeNo, string stockCode)
        {
            return Find(c => c.CodeInfo.ExchangeNo == exchangeNo && c.CodeInfo.StockCode == stockCode);
        }

        /// <summary>The last record (in order) that matches, or null.</summary>
        public CodeData FindLast(Func<CodeData, bool> match)
        {
            return AllData().LastOrDefault(match);
        }

        private List<CodeInfo> CodesOf(int exchangeNo)
        {
            return FindAll(c => c.CodeInfo.ExchangeNo == exchangeNo).Select(c => c.CodeInfo).ToList();
        }
    }
}
