/*
 * Holds the securities desk's product switch commands, one record per switch command number. Load
 * hands TradingRecordLoads the tdsecuL.3.79 request and a mapping. Each returned row is a batch
 * whose fields are ";"-joined lists read by position, and Row.ToData turns it into one record per
 * non-blank command number. Numbers are parsed with the invariant culture and fall back to 0, and
 * each entry's exchange and stock code are resolved through CodeDC.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The product switch commands of the securities desk (Secu), kept under their switch command number.</summary>
    public partial class ProductSwitchCommandDC : KeyedDC<int, ProductSwitchCommandData>
    {
        /// <summary>
        /// A record whose number matches a kept one replaces it in Update, so entries that parse to
        /// the same number, 0 included, keep only the last.
        /// </summary>
        public ProductSwitchCommandDC()
            : base(c => c.ProductSwitchCommandNo)
        {
        }

        public static ProductSwitchCommandDC Secu { get; } = new ProductSwitchCommandDC();

        /// <summary>
        /// Loads the product switch commands after sign-in (tdsecuL.3.79, chosen here) and gives
        /// the store its loader for the screens' Refresh; a failure goes to the log.
        /// </summary>
        internal void Load()
        {
            // SelectMany flattens all rows into one list, so two rows listing three and two
            // command numbers give five records.
            TradingRecordLoads.Bind(this, () => new ReqFunctdsecuL_3_79DTO(DcService.Ins.CommonDTO), (List<Row> rows) => rows.SelectMany(r => r.ToData()).ToList());
        }

        /// <summary>
        /// A row of tdsecuL.3.79: a batch of switch commands as the switch command screens issue
        /// it (tdsecuL.3.77, 3.78), one entry a switch command in each ";"-joined list, with the
        /// command numbers the server issued for it (comm_id_str) and its statuses.
        /// </summary>
        internal sealed class Row
        {
            public int comm_batch_no { get; set; }
            public string switch_comm_no_str { get; set; }
            public string pd_no_str { get; set; }
            public string exch_no_str { get; set; }
            public string stock_code_str { get; set; }
            public string comm_dir_str { get; set; }
            public string comm_qty_str { get; set; }
            public string comm_amt_str { get; set; }
            public string limit_price_str { get; set; }
            public string limit_actual_price_str { get; set; }
            public string distribute_qty_str { get; set; }
            public string disp_opor_str { get; set; }
            /// <summary>
            /// The batch-wide operator, used for any entry whose disp_opor_str entry is empty.
            /// </summary>
            public int disp_opor { get; set; }
            public string switch_comm_executor_str { get; set; }
            public string comm_oper_way { get; set; }
            public int comm_model { get; set; }
            public string remark_info { get; set; }
            public string comm_id_str { get; set; }
            public long switch_comm_status { get; set; }
            public long switch_disp_status { get; set; }

            public IEnumerable<ProductSwitchCommandData> ToData()
            {
                // The command numbers set the positions: the i-th entry of every other list
                // belongs to the i-th number, and a null list becomes one empty entry.
                string[] numbers = (switch_comm_no_str ?? "").Split(';');
                for (int i = 0; i < numbers.Length; i++)
                {
                    // A blank number is skipped but i still advances, so for "12;;13" the two
                    // records take the other lists' entries 0 and 2.
                    if (numbers[i].Trim().Length == 0)
                    {
                        continue;
                    }
                    int exchNo = ToInt(Entry(exch_no_str, i));
                    string stockCode = Entry(stock_code_str, i);
                    string dispOpor = Entry(disp_opor_str, i);
                    // ToData is an iterator, so nothing is parsed until the caller enumerates it.
                    // DistributeQty is truncated, so "100.7" gives 100.
                    yield return new ProductSwitchCommandData
                    {
                        ProductSwitchCommandNo = ToInt(numbers[i].Trim()),
                        BatchNo = comm_batch_no,
                        ProductNo = ToInt(Entry(pd_no_str, i)),
                        Code = CodeDC.Ins.FastFindFirst(exchNo, stockCode),
                        CommDir = ToInt(Entry(comm_dir_str, i)),
                        CommandQty = ToDouble(Entry(comm_qty_str, i)),
                        CommandAmt = ToDouble(Entry(comm_amt_str, i)),
                        LimitPrice = ToDouble(Entry(limit_price_str, i)),
                        ActulLimitPrice = ToDouble(Entry(limit_actual_price_str, i)),
                        DistributeQty = (int)ToDouble(Entry(distribute_qty_str, i)),
                        DispOpor = string.IsNullOrEmpty(dispOpor) ? disp_opor : ToInt(dispOpor),
                        CommExecutorStr = Entry(switch_comm_executor_str, i),
                        CommOperWay = comm_oper_way,
                        CommModel = comm_model,
                        RemarkInfo = remark_info,
                        CommIdStr = comm_id_str ?? "",
                        SwitchCommStatus = switch_comm_status,
                        SwitchDispStatus = switch_disp_status,
                    };
                }
            }

            private static string Entry(string list, int i)
            {
                string[] entries = (list ?? "").Split(';');
                return i < entries.Length ? entries[i].Trim() : "";
            }

            private static int ToInt(string text)
            {
                int value;
                // Integer style allows surrounding spaces and a sign; "1.5", "abc" or "" give 0.
                return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
            }

            private static double ToDouble(string text)
            {
                double value;
                // Float style takes a "." decimal point and an exponent but no thousands
                // separator, so "1,000" gives 0 on any locale.
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
        }
    }
}
