/*
 * Maps numbers and code strings to records through private dictionaries. Each setter builds a
 * fresh table from its input and swaps it in under one lock. Each getter reads under the same lock
 * and takes its key as any object, converting it through NumberOf, so that 7, 7L and "7" all find
 * entry 7. A key that cannot convert, or is not loaded, gives null, except for operator names and
 * workflow nodes, which have their own fallbacks.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Numbers to records: stock and contract codes (indexed from ContractCodeCenter's tables),
    /// operator names, asset accounts, exchange groups, products and their workflows, as the screens
    /// look them up.
    /// </summary>
    public partial class DataToNoMap
    {
        /// <summary>
        /// One lock guards every table reference. Tables are filled before they are swapped in and
        /// never changed afterwards, so a reader never sees a half-built table.
        /// </summary>
        private readonly object sync = new object();
        private Dictionary<int, StockCodeInfo> stockByNo = new Dictionary<int, StockCodeInfo>();
        private Dictionary<string, StockCodeInfo> stockByExchangeAndCode = new Dictionary<string, StockCodeInfo>();
        private Dictionary<string, StockCodeInfo> stockByCode = new Dictionary<string, StockCodeInfo>();
        private Dictionary<int, ContractCodeInfo> contractByNo = new Dictionary<int, ContractCodeInfo>();
        private Dictionary<string, ContractCodeInfo> contractByExchangeAndCode = new Dictionary<string, ContractCodeInfo>();
        private Dictionary<int, string> operatorNames = new Dictionary<int, string>();
        private Dictionary<int, AssetInfoModel> assetAccounts = new Dictionary<int, AssetInfoModel>();
        private Dictionary<int, ExchGroupInfoDatasModel> exchGroups = new Dictionary<int, ExchGroupInfoDatasModel>();
        private Dictionary<int, global::WELVAVEX.Client.Contract.ProductInfoDataModel> products = new Dictionary<int, global::WELVAVEX.Client.Contract.ProductInfoDataModel>();
        private Dictionary<string, global::WELVAVEX.Client.Commom.ProductWorkFlowModel> workFlows = new Dictionary<string, global::WELVAVEX.Client.Commom.ProductWorkFlowModel>();

        public static global::WELVAVEX.Client.DataCenter.DataToNoMap Instance { get; set; } = new DataToNoMap();

        /// <summary>
        /// Converts a loosely typed key to int. A null, an unparsable string such as "" or "abc",
        /// or a type Convert cannot handle gives null instead of an exception. Doubles are rounded
        /// to the nearest even value (2.5 gives 2). An OverflowException from a value beyond the
        /// int range is not caught here.
        /// </summary>
        private static int? NumberOf(object value)
        {
            if (value == null)
            {
                return null;
            }
            try
            {
                return Convert.ToInt32(value);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        /// <summary>
        /// A key that does not convert, or is not in the table, gives null. For example, "12" and
        /// 12L both find entry 12.
        /// </summary>
        private static TValue Find<TValue>(Dictionary<int, TValue> map, object no) where TValue : class
        {
            int? key = NumberOf(no);
            TValue value;
            return key.HasValue && map.TryGetValue(key.Value, out value) ? value : null;
        }

        /// <summary>
        /// A null key returns null, where TryGetValue would throw ArgumentNullException.
        /// </summary>
        private static TValue Find<TValue>(Dictionary<string, TValue> map, string key) where TValue : class
        {
            TValue value;
            return key != null && map.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Indexes the code tables (ContractCodeCenter.SetCodeInfos calls it).</summary>
        public void IndexCodes(IEnumerable<StockCodeInfo> stockCodes, IEnumerable<ContractCodeInfo> contractCodes)
        {
            // The new tables are built locally, so lookups keep answering from the old ones until
            // the swap at the end. A null sequence counts as empty.
            var byNo = new Dictionary<int, StockCodeInfo>();
            var byExchangeAndCode = new Dictionary<string, StockCodeInfo>();
            var byCode = new Dictionary<string, StockCodeInfo>();
            foreach (StockCodeInfo s in stockCodes ?? new StockCodeInfo[0])
            {
                // A later row with the same number, or the same exchange and code, replaces the
                // earlier one, while the code-only table keeps the first row for each code. For
                // example, code "X" on exchanges 1 and 2 maps by code to whichever came first, and
                // null codes are left out of that table.
                byNo[s.StockCodeNo] = s;
                // The key is the exchange number, "|" and the code, so exchange 1 with code "X"
                // gives "1|X". GetStockCodeByStr must build the same text.
                byExchangeAndCode[s.Exchange_no + "|" + s.StockCode] = s;
                if (s.StockCode != null && !byCode.ContainsKey(s.StockCode))
                {
                    byCode.Add(s.StockCode, s);
                }
            }
            var contractsByNo = new Dictionary<int, ContractCodeInfo>();
            var contractsByExchangeAndCode = new Dictionary<string, ContractCodeInfo>();
            foreach (ContractCodeInfo c in contractCodes ?? new ContractCodeInfo[0])
            {
                // Contracts follow the same rules: the last row per number or per
                // exchange-and-code key wins, and a null contract code gives a key ending in "|".
                contractsByNo[c.Contrc_code_no] = c;
                contractsByExchangeAndCode[c.Exchange_no + "|" + c.Contract_code] = c;
            }
            // All five code tables change under a single lock, so a reader never mixes stocks from
            // one load with contracts from another.
            lock (sync)
            {
                stockByNo = byNo;
                stockByExchangeAndCode = byExchangeAndCode;
                stockByCode = byCode;
                contractByNo = contractsByNo;
                contractByExchangeAndCode = contractsByExchangeAndCode;
            }
        }

        /// <summary>Keeps the operators' names by operator number.</summary>
        public void SetOperatorNames(IDictionary<int, string> names)
        {
            lock (sync)
            {
                // The caller's map is copied, so later changes to it do not reach the lookups. A
                // null map throws ArgumentNullException.
                operatorNames = new Dictionary<int, string>(names);
            }
        }

        /// <summary>
        /// Unlike IndexCodes, a null sequence is not treated as empty, so the foreach throws. The
        /// last account with a given number wins.
        /// </summary>
        public void SetAssetAccounts(IEnumerable<AssetInfoModel> accounts)
        {
            var map = new Dictionary<int, AssetInfoModel>();
            foreach (AssetInfoModel a in accounts)
            {
                map[a.asset_acco_no] = a;
            }
            lock (sync)
            {
                assetAccounts = map;
            }
        }

        public void SetExchGroups(IEnumerable<ExchGroupInfoDatasModel> groups)
        {
            var map = new Dictionary<int, ExchGroupInfoDatasModel>();
            foreach (ExchGroupInfoDatasModel g in groups)
            {
                // The group number goes through NumberOf, and a group whose number does not
                // convert is left out of the table rather than stopping the load.
                int? no = NumberOf((object)g.exch_group_no);
                if (no.HasValue)
                {
                    map[no.Value] = g;
                }
            }
            lock (sync)
            {
                exchGroups = map;
            }
        }

        /// <summary>Keeps the products by product number (ProductInfoDataCenter calls it).</summary>
        public void SetProducts(IEnumerable<global::WELVAVEX.Client.DataCenter.Data.Request.FuncpubL_2_2Model> rows)
        {
            // Each product keeps only its name, full name, status and configuration string, with a
            // null configuration stored as "". A repeated pd_no keeps the last row.
            var map = new Dictionary<int, global::WELVAVEX.Client.Contract.ProductInfoDataModel>();
            foreach (var r in rows)
            {
                map[r.pd_no] = new global::WELVAVEX.Client.Contract.ProductInfoDataModel { pd_name = r.pd_name, pd_flname = r.pd_flname, pd_status = r.pd_status, busi_config_str = r.busi_config_str ?? "" };
            }
            lock (sync)
            {
                products = map;
            }
        }

        /// <summary>
        /// Keeps the products' workflows: a product's own row (node 0) under "product", each node
        /// under "product-node", as the command screens look them up.
        /// </summary>
        public void SetWorkFlows(IEnumerable<global::WELVAVEX.Client.DataCenter.Data.Request.FuncpubL_2_7Model> rows)
        {
            var map = new Dictionary<string, global::WELVAVEX.Client.Commom.ProductWorkFlowModel>();
            foreach (var r in rows)
            {
                // The operator list is split on ';' or ',', with empty pieces dropped, and each
                // piece trimmed and converted. Non-numbers are skipped, so "3; 5,,x" gives [3, 5].
                var operators = new List<int>();
                foreach (string no in (r.opor_no_str ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int? opno = NumberOf(no.Trim());
                    if (opno.HasValue)
                    {
                        operators.Add(opno.Value);
                    }
                }
                // Product 12 at node 0 is stored under "12", and at node 3 under "12-3". A
                // repeated key keeps the last row.
                map[r.workflow_node == 0 ? r.pd_no.ToString() : r.pd_no + "-" + r.workflow_node] = new global::WELVAVEX.Client.Commom.ProductWorkFlowModel { workflow_type = r.workflow_type, opor_noList = operators.ToArray() };
            }
            lock (sync)
            {
                workFlows = map;
            }
        }

        /// <summary>Whether the operator is one the signed-in operator sees (one of its exchange groups' operators).</summary>
        public bool CanSeeOperatorByOperatorNo(int opno)
        {
            // Visibility rests only on the names SetOperatorNames kept, so any operator missing
            // from that map counts as not visible.
            lock (sync)
            {
                return operatorNames.ContainsKey(opno);
            }
        }

        /// <summary>
        /// The asset account number may be any type NumberOf converts, and an unknown number gives
        /// null.
        /// </summary>
        public AssetInfoModel GetAssetAccountByNo(object asset_acco_no)
        {
            lock (sync)
            {
                return Find(assetAccounts, asset_acco_no);
            }
        }

        public ContractCodeInfo GetContractCodeInfo(object contract_code_no)
        {
            lock (sync)
            {
                return Find(contractByNo, contract_code_no);
            }
        }

        /// <summary>The contract with this code on this exchange.</summary>
        public ContractCodeInfo GetContractCodeInfo(object exchangeNo, string contractCode)
        {
            // NumberOf rebuilds the "exchange|code" key that IndexCodes stored. A non-numeric
            // exchange gives the key "|" followed by the code.
            lock (sync)
            {
                return Find(contractByExchangeAndCode, NumberOf(exchangeNo) + "|" + contractCode);
            }
        }

        public ExchGroupInfoDatasModel GetExchGroupByNo(object exch_group_No)
        {
            lock (sync)
            {
                return Find(exchGroups, exch_group_No);
            }
        }

        /// <summary>The operator's name; "" for an unknown operator.</summary>
        public string GetOperatorNameByOperatorNo(object opno)
        {
            // An unknown or non-numeric number gives "" rather than null, so callers can show the
            // result directly.
            lock (sync)
            {
                string name = Find(operatorNames, opno);
                return name ?? "";
            }
        }

        public global::WELVAVEX.Client.Contract.ProductInfoDataModel GetProductInfoByNo(object pd_no)
        {
            lock (sync)
            {
                return Find(products, pd_no);
            }
        }

        /// <summary>The product's workflow (its type); null for a product with none.</summary>
        public global::WELVAVEX.Client.Commom.ProductWorkFlowModel GetProductWorkFlowByNo(object productNo)
        {
            // The number becomes its text, so 12 or "12" looks up "12", the product's node 0 row.
            // A value that does not convert gives null without taking the lock.
            int? no = NumberOf(productNo);
            return no.HasValue ? GetProductWorkFlowByStr(no.Value.ToString()) : null;
        }

        /// <summary>A workflow node by "product-node" (its operators); a node not loaded has none.</summary>
        public global::WELVAVEX.Client.Commom.ProductWorkFlowModel GetProductWorkFlowByStr(string pownm)
        {
            lock (sync)
            {
                // A missing "product-node" key yields a model with an empty operator list and no
                // workflow type, while a missing plain product key yields null. For example,
                // "12-9" not loaded gives no operators, but "12" not loaded gives null.
                global::WELVAVEX.Client.Commom.ProductWorkFlowModel model = Find(workFlows, pownm);
                if (model == null && pownm != null && pownm.Contains("-"))
                {
                    model = new global::WELVAVEX.Client.Commom.ProductWorkFlowModel { opor_noList = new int[0] };
                }
                return model;
            }
        }

        public dynamic GetStockAccountByNo(dynamic stock_acco_no) { return default; }

        /// <summary>The first stock with this code, whatever its exchange.</summary>
        public StockCodeInfo GetStockCodeByCode(string stockCode)
        {
            // This reads the code-only table, which holds the first stock indexed for each code.
            lock (sync)
            {
                return Find(stockByCode, stockCode);
            }
        }

        public StockCodeInfo GetStockCodeByNo(object stockCodeNo)
        {
            lock (sync)
            {
                return Find(stockByNo, stockCodeNo);
            }
        }

        /// <summary>The stock with this code on this exchange.</summary>
        public StockCodeInfo GetStockCodeByStr(int exchangeNo, string stockCode)
        {
            // The exchange is formatted straight from the int, so 1 and "X" look up "1|X", the
            // text IndexCodes built from Exchange_no.
            lock (sync)
            {
                return Find(stockByExchangeAndCode, exchangeNo + "|" + stockCode);
            }
        }

        /// <summary>
        /// This reads the same table as GetExchGroupByNo, because no separate full set of exchange
        /// groups is kept.
        /// </summary>
        public ExchGroupInfoDatasModel GetTotalExchGroupByNo(object exch_group_no)
        {
            return GetExchGroupByNo(exch_group_no);
        }

        /// <summary>
        /// This reads the same product table as GetProductInfoByNo.
        /// </summary>
        public global::WELVAVEX.Client.Contract.ProductInfoDataModel GetTotalProductInfoByNo(object pd_no)
        {
            return GetProductInfoByNo(pd_no);
        }

        /// <summary>
        /// This returns the same first-per-code stock as GetStockCodeByCode.
        /// </summary>
        public StockCodeInfo GetTradeStockCodeByCode(string stockcode)
        {
            return GetStockCodeByCode(stockcode);
        }
    }
}
