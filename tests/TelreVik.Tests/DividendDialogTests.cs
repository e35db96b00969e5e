using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.TradingInfo.Dialogs;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The home page's dividend notice rows: an account's bonus-share and dividend arrivals of a
    /// stock make one row, as the to-do list keeps them by GetKey; a registration row is computed
    /// from the holding and the plan.
    /// </summary>
    public class DividendDialogTests
    {
        [Fact]
        public void Arrivals_OfOneAccountAndCode_AddUpInOneRow_AndARegistrationRowIsComputedFromTheHolding()
        {
            var shares = new DiviInfo(new FuncpdsecuL_3_647Model { pd_no = 1, asset_acco_no = 11, exch_group_no = 101, stock_code_no = 5, occur_qty = 300 });
            var cash = new DiviInfo(new FuncpdsecuL_3_648Model { pd_no = 1, asset_acco_no = 11, exch_group_no = 101, stock_code_no = 5, realize_pandl = 150 });
            var other = new DiviInfo(new FuncpdsecuL_3_648Model { pd_no = 1, asset_acco_no = 12, exch_group_no = 101, stock_code_no = 5, realize_pandl = 20 });
            Assert.Equal(shares.GetKey(), cash.GetKey());
            Assert.NotEqual(shares.GetKey(), other.GetKey());
            shares.Update(new FuncpdsecuL_3_648Model { realize_pandl = 150 });
            Assert.Equal(300d, shares.DiviQty);
            Assert.Equal(150d, shares.DiviAmt);

            var plan = new FuncclsecuL_3_4Model { stock_code_no = 5, divi_cacl_num = 10, divi_qty = 3, divi_amt = 1.5 };
            var reg = new DiviInfo(plan, new AccountKey(1, 11, 101), 1000, "登记");
            Assert.Equal("登记", reg.Opor);
            Assert.Equal(300d, reg.DiviQty);
            Assert.Equal(150d, reg.DiviAmt);
        }
    }
}
