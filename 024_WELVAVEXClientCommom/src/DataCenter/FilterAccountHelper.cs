using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The account lists of the order and command screens keep only accounts whose product is one
    /// of the signed-in operator's products (pubL.2.2, kept in AccountDC.Ins.Prodc).
    /// No loaded record tells order products from command products, so both filters are the same.
    /// </summary>
    public partial class FilterAccountHelper
    {
        public static bool filterCommandAccountByPdNo(object no)
        {
            return IsOperatorProduct(no);
        }

        public static bool filterOrderAccountByPdNo(object product_No)
        {
            return IsOperatorProduct(product_No);
        }

        private static bool IsOperatorProduct(object productNo)
        {
            var product = AccountDC.Ins.Prodc.FastFindFirst(Convert.ToInt32(productNo));
            return product != null;
        }
    }
}
