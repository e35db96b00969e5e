using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The parts of the kept accounts (asset account, exchange group, product) and their names, by number.</summary>
    public partial class AccountDC
    {
        /// <summary>The asset account with this number (of the first kept account that has it), or null.</summary>
        public dynamic FindAsset(int assetAccoNo)
        {
            AccountData account = Find(a => a.AssetAccount != null && (int)a.AssetAccount.No == assetAccoNo);
            return account == null ? null : account.AssetAccount;
        }

        /// <summary>The exchange group with this number (of the first kept account that has it), or null.</summary>
        public dynamic FindExchGroup(int exchGroupNo)
        {
            AccountData account = Find(a => a.ExchGroup != null && (int)a.ExchGroup.No == exchGroupNo);
            return account == null ? null : account.ExchGroup;
        }

        public string GetProductName(int productNo)
        {
            ProductData product = Prodc.FastFindFirst(productNo) ?? ProductDatas.FirstOrDefault(p => p.No == productNo);
            return product == null ? "" : product.Name;
        }

        /// <summary>The name of the exchange group with this number, as the exchange groups loaded after sign-in (pubL.2.4) name it.</summary>
        public string GetExchGroupName(int exchGroupNo)
        {
            ExchGroupInfoDatasModel group = ExchGroupInfoDatasCenter.Instance.ExchGroupDatas.FirstOrDefault(g => g.exch_group_no == exchGroupNo);
            return group == null ? "" : group.exch_group_name;
        }

        public string GetAssetName(int assetAccoNo)
        {
            dynamic asset = FindAsset(assetAccoNo);
            return asset == null ? "" : (string)asset.Name;
        }
    }
}
