/*
 * Bundles a selected command summary's direction, exchange, stock code and command infos, all
 * dynamic, with flags for detail, double-click and Hong Kong commands.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class SelectDirectReturnCommandSumEventArg
    {
        public dynamic Command_Dir { get; set; }
        public dynamic CommInfos { get; set; }
        public dynamic ExchangeNo { get; set; }
        public bool IsDetilCommand { get; set; }
        public bool IsDoubleClick { get; set; }
        public bool IsHKCommand { get; set; }
        public dynamic StockCode { get; set; }
    }
}
