/*
 * Carries one observable list of ComposeTraderInfoSumModel rows, which tells bound views when rows
 * are added or removed.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ComposeStrikeEntity
    {
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.ComposeTraderInfoSumModel> ComposeStrikeModelList { get; set; }
    }
}
