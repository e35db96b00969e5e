/*
 * Holds one futures contract of the code table; CodeDC.Load copies its fields into a CodeInfo that
 * it marks IsFutu.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ContractCodeInfo
    {
        public string Contract_code { get; set; }
        public string Contract_name { get; set; }
        /// <summary>
        /// Copied into CodeInfo.MinUnit.
        /// </summary>
        public int Contract_unit { get; set; }
        /// <summary>
        /// Becomes CodeInfo.CodeNo, the number CodeDC keys its codes by.
        /// </summary>
        public int Contrc_code_no { get; set; }
        public int Contrc_type { get; set; }
        public int EndDeliDate { get; set; }
        public string Exchange_name { get; set; }
        public int Exchange_no { get; set; }
        public bool IsTipsCloseToday { get; set; }
        public long MaxQty { get; set; }
        public int Precision { get; set; }
        /// <summary>
        /// Narrowed to float for CodeInfo.StepPrice.
        /// </summary>
        public double Step_price { get; set; }

        /// <summary>The contract's code and name, as the code boxes list and search them.</summary>
        public override string ToString()
        {
            // A null Contract_code adds nothing, so the text then starts with the space.
            return Contract_code + " " + Contract_name;
        }
    }
}
