using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The products' adjusted assets, under the product number: loaded after sign-in
    /// (CenterLoads, pubL.2.31) and read again for the products an order screen selects with the
    /// quantity type 27 (VerifyChangeConfig); each load publishes its ProductAssetChangeData, on
    /// which the account lists redraw the accounts' asset change.
    /// </summary>
    public partial class ProductAssetChangeDC : KeyedDC<int, ProductAssetChangeData>
    {
        public ProductAssetChangeDC()
            : base(d => d.ProductNo)
        {
        }

        public static ProductAssetChangeDC Ins { get; set; } = new ProductAssetChangeDC();

        /// <summary>The product's adjusted asset amount, 0 without a record.</summary>
        public double GetChangeValueByProductNo(int productNo)
        {
            ProductAssetChangeData data = FastFindFirst(productNo);
            return data == null ? 0 : data.ChangeValue;
        }

        /// <summary>The asset change the account lists show for the product (its adjusted asset amount).</summary>
        public double GetChangeDescByProductNo(int productNo)
        {
            return GetChangeValueByProductNo(productNo);
        }

        public void VerifyChangeConfig(int productNo)
        {
            VerifyChangeConfig(new[] { productNo });
        }

        /// <summary>Reads the records of these products anew (one query each) and keeps them.</summary>
        public void VerifyChangeConfig(IEnumerable<int> productNos)
        {
            foreach (int productNo in (productNos ?? Enumerable.Empty<int>()).Where(p => p != 0).Distinct().ToList())
            {
                DcService.Ins.Query<Row>(new ReqFuncpubL_2_31DTO(DcService.Ins.CommonDTO) { pd_no = productNo }, (ok, error, rows) =>
                {
                    if (ok)
                    {
                        Update(rows.Select(r => r.ToData()).ToList());
                    }
                    else
                    {
                        Logger.Error("产品调整资产查询失败：" + error);
                    }
                });
            }
        }

        /// <summary>A row of pubL.2.31.</summary>
        internal sealed class Row
        {
            public int pd_no { get; set; }
            public int pd_change_item { get; set; }
            public double pd_change_asset { get; set; }

            public ProductAssetChangeData ToData()
            {
                return new ProductAssetChangeData { ProductNo = pd_no, ProductChangeItem = pd_change_item, ChangeValue = pd_change_asset };
            }
        }
    }
}
