using System;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class AccountDC
    {
        /// <summary>The product with this number, or null.</summary>
        public ProductData FindProduct(int productNo)
        {
            return Prodc.FastFindFirst(productNo);
        }

        /// <summary>
        /// An operator's name: the signed-in operator's name for its own number; no list of the
        /// other operators is kept, so theirs is the number as text.
        /// </summary>
        public string GetOperName(int operNo)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (op != null && op.CommonDTO != null && op.CommonDTO.opor_no == operNo)
            {
                return op.OperatorName;
            }
            return operNo.ToString();
        }
    }
}
