/*
 * Splits one capital query between two AccountDataCenter instances by asset account type and
 * mirrors every row into AccountDC.Ins. Init first points each center's AccountLoader at a
 * blocking re-query filtered to its side, then starts the asynchronous load, whose callback keeps
 * the rows and reports through OnInitEnd. Until Init has run, a center's ReqSecuCash has no loader
 * and leaves its accounts as they are. The mirrored records draw names and statuses from
 * ExchGroupInfoDatasCenter and AssetInfoDatasCenter, so those must be loaded first or the fallback
 * records built from the capital rows are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelviZo;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The account centers of the securities desk and of the futures desk. Init loads the
    /// accounts' capital (pubL.2.5): the futures asset accounts' (type 2) go to
    /// InAccountDataCenter, the others to InStockAccountDataCenter, and every account, with its
    /// product, asset account and exchange group as loaded before, to AccountDC.Ins; then
    /// OnInitEnd(success, error text). The desks' ReqSecuCash reload through the same query.
    /// </summary>
    public partial class AccountDataCenterManager
    {
        /// <summary>
        /// Only this type sends an account to the futures center; every other value, including one
        /// not otherwise known, goes to the stock center.
        /// </summary>
        private const int FutuAssetAccountType = 2;

        public AccountDataCenter InAccountDataCenter { get; set; } = new AccountDataCenter(TopicType.FUTU_ASACCAPITAL, TopicType.FUTU_EXGPCAPITAL);
        public static global::WELVAVEX.Client.DataCenter.AccountDataCenterManager Instance { get; set; } = new AccountDataCenterManager();
        public AccountDataCenter InStockAccountDataCenter { get; set; } = new AccountDataCenter(TopicType.SECU_ASACCAPITAL, TopicType.SECU_EXGPCAPITAL);
        public bool IsLogined { get; set; }
        public event global::System.Action<bool, string> OnInitEnd;

        public void Init()
        {
            // Each loader re-reads all accounts and keeps only its own side, so the two centers
            // never take each other's rows on reload.
            InStockAccountDataCenter.AccountLoader = () => LoadNow(false);
            InAccountDataCenter.AccountLoader = () => LoadNow(true);
            DcService.Ins.Query<AccountModel>(new ReqFuncpubL_2_5DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                // On failure nothing is kept, but OnInitEnd still fires with the error text
                // appended to the message.
                if (ok)
                {
                    Keep(rows);
                }
                OnInitEnd?.Invoke(ok, ok ? "账户信息加载完成" : "账户信息加载失败：" + error);
            });
        }

        /// <summary>The desk's accounts read anew (for ReqSecuCash), or null when the query failed.</summary>
        private static List<AccountModel> LoadNow(bool futures)
        {
            List<AccountModel> rows = DcService.Ins.QueryNow<AccountModel>(new ReqFuncpubL_2_5DTO(DcService.Ins.CommonDTO));
            // A failed query gives null, which ReceiveAccounts turns into an empty list: the kept
            // accounts stay and OnAccountsUpdated fires with no rows.
            return rows == null ? null : rows.Where(a => (a.AssetAccoType == FutuAssetAccountType) == futures).ToList();
        }

        private void Keep(List<AccountModel> rows)
        {
            // The two filters are exact complements, so each row lands in exactly one center.
            InStockAccountDataCenter.ReceiveAccounts(rows.Where(a => a.AssetAccoType != FutuAssetAccountType).ToList());
            InAccountDataCenter.ReceiveAccounts(rows.Where(a => a.AssetAccoType == FutuAssetAccountType).ToList());
            // The group list is rebuilt on each Keep and replaces AccountDC.Ins.ExchGroupDatas
            // before the account update below reads it.
            List<ExchGroupData> groups = ExchGroupInfoDatasCenter.Instance.ExchGroupDatas
                .Select(g => new ExchGroupData { No = g.exch_group_no, PdNo = g.pd_no, Status = g.exch_group_status, Name = g.exch_group_name, Code = g.exch_group_code, FirstAsset = g.first_asset })
                .ToList();
            AccountDC.Ins.ExchGroupDatas = groups;
            AccountDC.Ins.Update(rows.Select(a =>
            {
                // The exchange group's and the product's NAV are the account record's (NAV, Pd_Nav).
                ProductData product = AccountDC.Ins.FindProduct(a.Product_No) ?? new ProductData { No = a.Product_No };
                // A group missing from the list gets a new object with only its number and
                // product; it is not added to groups, so two accounts of such a group get separate
                // objects.
                ExchGroupData group = groups.FirstOrDefault(g => g.No == a.Exch_group_No) ?? new ExchGroupData { No = a.Exch_group_No, PdNo = a.Product_No };
                product.NavAsset = a.Pd_Nav;
                // Listed groups are shared objects, so when several accounts have one group all of
                // them carry the last row's NAV: rows with NAV 1.02 then 1.05 leave 1.05.
                group.NavAsset = a.NAV;
                AccountData account = new AccountData
                {
                    Product = product,
                    AssetAccount = AssetAccountOf(a),
                    ExchGroup = group,
                };
                // Capital is built after the account object exists because CapitalOf takes that
                // object as its second argument.
                account.Capital = TradingRecordLoads.CapitalOf(a, account);
                return account;
            }).ToList());
        }

        private static AssetAccountData AssetAccountOf(AccountModel account)
        {
            // Prefers the loaded asset info with this number; when none matches, the fields come
            // from the capital row itself and Status keeps its default.
            FuncpubL_2_3Model row = AssetInfoDatasCenter.Instance.AssetInfos.FirstOrDefault(r => r.asset_acco_no == account.AssetAccoNo);
            return row == null
                ? new AssetAccountData { No = account.AssetAccoNo, Type = account.AssetAccoType, Name = account.AssetAccoName, AccoCode = account.AssetAcco, ExterComm_flag = account.Exter_Comm_Flag, BusiLimitStr = account.BusiLimitStr }
                : new AssetAccountData { No = row.asset_acco_no, Type = row.asset_acco_type, Status = row.asset_acco_status, Name = row.asset_acco_name, AccoCode = row.asset_acco, ExterComm_flag = row.exter_comm_flag, BusiLimitStr = row.busi_limit_str };
        }
    }
}
