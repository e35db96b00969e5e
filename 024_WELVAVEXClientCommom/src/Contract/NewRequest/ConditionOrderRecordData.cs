using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// One condition order: its number and the account it is for; its product's name, unless set,
    /// is the loaded product's (the products may load after the condition orders).
    /// </summary>
    public partial class ConditionOrderRecordData
    {
        private string productName;

        public string ProductName
        {
            get { return string.IsNullOrEmpty(productName) ? AccountDC.Ins.GetProductName(ProductNo) : productName; }
            set { productName = value; }
        }

        public int ProductNo { get; set; }
        public int AssetAccoNo { get; set; }
        public int ExchGroupNo { get; set; }
        public int OrderNo { get; set; }
    }
}
