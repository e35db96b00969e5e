using System;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Model;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// One row of the home page's dividend notice (DlgDiviInfoView): an account's bonus shares and
    /// cash dividend of a stock, under its notice type (Opor: 除权, 登记 or 到账). The arrivals
    /// come from the bonus-share records (pdsecuL.3.647, occur_qty) and the dividend records
    /// (pdsecuL.3.648, realize_pandl); the ex-date and registration rows from a dividend plan
    /// (clsecuL.3.4) and the account's holding, as the notice computes its lines: holding /
    /// divi_cacl_num times divi_qty (rounded) and times divi_amt. A row is kept by notice type,
    /// code and account (GetKey); a second record of the same key adds to it (Update).
    /// </summary>
    public partial class DiviInfo
    {
        public DiviInfo(object item)
        {
            this.Opor = "到账";
            var qty = item as FuncpdsecuL_3_647Model;
            var amt = item as FuncpdsecuL_3_648Model;
            if (qty != null)
            {
                this.SetAccount(qty.pd_no, qty.asset_acco_no, qty.exch_group_no, qty.stock_code_no);
            }
            else if (amt != null)
            {
                this.SetAccount(amt.pd_no, amt.asset_acco_no, amt.exch_group_no, amt.stock_code_no);
            }
            this.Update(item);
        }

        public DiviInfo(global::WELVAVEX.Client.DataCenter.Model.FuncclsecuL_3_4Model arg0, global::WELVAVEX.Client.DataCenter.Data.AccountKey key, double value, string dateTypeStr)
        {
            this.Opor = dateTypeStr;
            this.SetAccount(key.ProductNo, key.AssetAccountNo, key.ExchGroupNo, arg0.stock_code_no);
            this.HoldQty = value;
            this.DiviQty = Math.Round((value / arg0.divi_cacl_num) * arg0.divi_qty, 0);
            this.DiviAmt = (value / arg0.divi_cacl_num) * arg0.divi_amt;
        }

        /// <summary>The notice type: 除权, 登记 or 到账.</summary>
        public string Opor { get; set; }

        public int ProductNo { get; set; }

        public int AssetAccoNo { get; set; }

        public int ExchGroupNo { get; set; }

        public int StockCodeNo { get; set; }

        public string StockCode { get; set; }

        public string StockName { get; set; }

        /// <summary>The holding the ex-date and registration rows are computed from.</summary>
        public double HoldQty { get; set; }

        /// <summary>Bonus shares.</summary>
        public double DiviQty { get; set; }

        /// <summary>Cash dividend.</summary>
        public double DiviAmt { get; set; }

        public int GetKey()
        {
            return (this.Opor + "|" + this.StockCodeNo + "|" + this.ProductNo + "|" + this.AssetAccoNo + "|" + this.ExchGroupNo).GetHashCode();
        }

        /// <summary>Adds a bonus-share or dividend record of the same key (nothing for null).</summary>
        public void Update(object cache_item)
        {
            var qty = cache_item as FuncpdsecuL_3_647Model;
            var amt = cache_item as FuncpdsecuL_3_648Model;
            if (qty != null)
            {
                this.DiviQty += qty.occur_qty;
            }
            else if (amt != null)
            {
                this.DiviAmt += amt.realize_pandl;
            }
        }

        private void SetAccount(int productNo, int assetAccoNo, int exchGroupNo, int stockCodeNo)
        {
            this.ProductNo = productNo;
            this.AssetAccoNo = assetAccoNo;
            this.ExchGroupNo = exchGroupNo;
            this.StockCodeNo = stockCodeNo;
            var code = DataToNoMap.Instance.GetStockCodeByNo(stockCodeNo);
            if (code != null)
            {
                this.StockCode = code.StockCode;
                this.StockName = code.StockName;
            }
        }
    }
}
