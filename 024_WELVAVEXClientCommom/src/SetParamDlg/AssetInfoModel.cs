/*
 * Pairs an asset account number with its display name, with no logic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class AssetInfoModel
    {
        public string asset_acco_name { get; set; }
        public int asset_acco_no { get; set; }
    }
}
