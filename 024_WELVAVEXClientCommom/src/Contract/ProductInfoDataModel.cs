using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A product as the command screens look it up (DataToNoMap.GetProductInfoByNo).
    /// </summary>
    public partial class ProductInfoDataModel
    {
        /// <summary>
        /// The positions of busi_config_str that switch on a command's capital and position checks.
        /// No code names them (the margin screens read 47 and 49 for their own checks): chosen here.
        /// </summary>
        internal const int CommandCapitPosition = 45;
        internal const int CommandPosiPosition = 46;

        public dynamic busi_config_str { get; set; }
        public dynamic pd_flname { get; set; }
        public string pd_name { get; set; }
        public string pd_status { get; set; }

        /// <summary>
        /// Whether a command may not exceed the available capital: the product's and the operator's
        /// business settings (busi_config_str, the operator's as the caller passes it) both have
        /// '1' at the capital check's position, as the margin screens' checks read theirs.
        /// </summary>
        public bool CheckValidCommandCapit(object busi_config_str)
        {
            return IsOn(this.busi_config_str, CommandCapitPosition) && IsOn(busi_config_str, CommandCapitPosition);
        }

        /// <summary>Whether a command may not exceed the available position: as CheckValidCommandCapit at the position check's place.</summary>
        public bool CheckValidCommandPosi(object busi_config_str)
        {
            return IsOn(this.busi_config_str, CommandPosiPosition) && IsOn(busi_config_str, CommandPosiPosition);
        }

        private static bool IsOn(object config, int position)
        {
            string text = Convert.ToString(config) ?? "";
            return text.Length > position && text[position] == '1';
        }
    }
}
