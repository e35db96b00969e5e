using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ProductData
    {
        public dynamic AssetAccountList { get; set; }
        public int CoNo { get; set; }
        public int comm_appr_oper { get; set; }
        public string Name { get; set; }
        public int No { get; set; }
        public double NavAsset { get; set; }
        public global::WELVAVEX.Client.DataCenter.Data.NavData Nav { get; set; } = new global::WELVAVEX.Client.DataCenter.Data.NavData();
        public string Status { get; set; }
        public bool Visiable { get; set; }
        /// <summary>The product's code, first asset, commands' no-limit price ratio and business settings, as its product row (pubL.2.2) carries them.</summary>
        public string Code { get; set; }
        public double FirstAsset { get; set; }
        public double CommNoLimitPriceRatio { get; set; }
        public string BusiConfigStr { get; set; }
        /// <summary>Whether the product's commands are held to the command-available capital, as its command screens' look-up (ProductInfoDataModel) says.</summary>
        public bool CheckValidCommandCapitl(object busi_config_str)
        {
            var product = DataToNoMap.Instance.GetProductInfoByNo(No);
            return product != null && product.CheckValidCommandCapit(busi_config_str);
        }

        /// <summary>Whether the product's commands are held to the command-available position, as CheckValidCommandCapitl.</summary>
        public bool CheckValidCommandPosi(object busi_config_str)
        {
            var product = DataToNoMap.Instance.GetProductInfoByNo(No);
            return product != null && product.CheckValidCommandPosi(busi_config_str);
        }
    }
}
