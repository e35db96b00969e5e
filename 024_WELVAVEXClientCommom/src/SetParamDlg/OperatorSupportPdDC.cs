using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// What the signed-in operator may act for, as the server tells it (Update): the operators
    /// whose orders it may handle, the operators whose commands it may handle, and the products
    /// each operator may trade.
    /// </summary>
    public partial class OperatorSupportPdDC
    {
        private readonly object sync = new object();
        private int[] allowOperOporNos = new int[0];
        private int[] allowOporNos = new int[0];
        private HashSet<string> operatorProducts = new HashSet<string>();

        public static OperatorSupportPdDC Ins { get; set; } = new OperatorSupportPdDC();

        /// <summary>
        /// Keeps the server's answer: the operators of the orders, of the commands, and the
        /// (operator, product) pairs.
        /// </summary>
        public void Update(IEnumerable<int> allowOperOporNos, IEnumerable<int> allowOporNos, IEnumerable<KeyValuePair<string, int>> operatorProducts)
        {
            lock (sync)
            {
                this.allowOperOporNos = (allowOperOporNos ?? Enumerable.Empty<int>()).Distinct().ToArray();
                this.allowOporNos = (allowOporNos ?? Enumerable.Empty<int>()).Distinct().ToArray();
                this.operatorProducts = new HashSet<string>((operatorProducts ?? Enumerable.Empty<KeyValuePair<string, int>>()).Select(p => Key(p.Key, p.Value)));
            }
        }

        /// <summary>The operators whose orders the signed-in operator may handle.</summary>
        public int[] GetAllowOperOporNoList()
        {
            lock (sync)
            {
                return (int[])allowOperOporNos.Clone();
            }
        }

        /// <summary>The operators whose commands the signed-in operator may handle.</summary>
        public int[] GetAllowOporNoList()
        {
            lock (sync)
            {
                return (int[])allowOporNos.Clone();
            }
        }

        /// <summary>Whether the operator may trade the product.</summary>
        public bool ExistsOpertorPd(string operatorNo, int product_No)
        {
            lock (sync)
            {
                return operatorProducts.Contains(Key(operatorNo, product_No));
            }
        }

        private static string Key(string operatorNo, int productNo)
        {
            return (operatorNo ?? "").Trim() + "|" + productNo;
        }
    }
}
