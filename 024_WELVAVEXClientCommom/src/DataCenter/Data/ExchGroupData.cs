/*
 * Holds an exchange group's data as plain settable properties: its numbers (No, PdNo), status, net
 * asset, a NavData breakdown and operator entries, with no logic of its own.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ExchGroupData
    {
        public double NavAsset { get; set; }
        /// <summary>
        /// Starts as an empty NavData, so its figures read as zero rather than failing before any
        /// are set.
        /// </summary>
        public global::WELVAVEX.Client.DataCenter.Data.NavData Nav { get; set; } = new global::WELVAVEX.Client.DataCenter.Data.NavData();
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.OperInfoData> OperatorInfoDatas { get; set; }
        public string Status { get; set; }
        public int No { get; set; }
        public int PdNo { get; set; }
        /// <summary>The group's name, code and first asset, as its exchange group row (pubL.2.4) carries them.</summary>
        public string Name { get; set; }
        public string Code { get; set; }
        public double FirstAsset { get; set; }
    }
}
