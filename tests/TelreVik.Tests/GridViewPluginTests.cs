/*
 * Builds RiskListInfo rows from RiskOrderData records in two ways: through the record constructor
 * followed by a pushed Update and a user edit, and through the parameterless constructor followed
 * by Create. The first test seeds product 9011 into the shared AccountDC product store so the row
 * can resolve its product name, and removes it afterwards.
 */
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.GridViewPlugin.RiskListOrder;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The risk list screen's rows (011): a row made from a risk-exemption record, as the screen
    /// builds its list and takes pushed changes.
    /// </summary>
    public class GridViewPluginTests
    {
        [Fact]
        public void RiskRowNamesItsProductAndRaisesRemarkChangesOnlyForEdits()
        {
            // The row looks up its product name in this store, so the product must exist before
            // the row is built.
            AccountDC.Ins.Prodc.Update(new ProductData { No = 9011, Name = "Fund 9011" });
            try
            {
                var row = new RiskListInfo(new RiskOrderData { risk_exempt_id = 5, pd_no = 9011, stock_code = "600000", comm_qty = 1000, risk_exempt_remark = "sent" });
                int remarkChanges = 0;
                row.OnRemarkChanged = r => remarkChanges++;

                // This push changes the quantity from 1000 to 800 and the remark from "sent" to
                // "pushed", yet no remark change is expected; only the setter on the next line
                // counts.
                row.Update(new RiskOrderData { risk_exempt_id = 5, pd_no = 9011, stock_code = "600000", comm_qty = 800, risk_exempt_remark = "pushed" });
                Assert.Equal(0, remarkChanges);
                row.Risk_exempt_remark = "edited";

                Assert.Equal("Fund 9011", row.pd_no_name);
                Assert.Equal(800, row.comm_qty);
                Assert.Equal(1, remarkChanges);
                // Compare matches a record that carries only the same risk_exempt_id, with every
                // other field left at its default.
                Assert.True(row.Compare(new RiskOrderData { risk_exempt_id = 5 }));
            }
            finally
            {
                // Removal sits in finally so that a failed assert still leaves the shared product
                // store without 9011.
                AccountDC.Ins.Prodc.Remove(new[] { 9011 });
            }
        }

        [Fact]
        public void RiskRowCreatedFromARecordHoldsTheRecord()
        {
            // A grid builds a new row with the parameterless constructor and then Create.
            var row = new RiskListInfo();
            row.Create(new RiskOrderData { risk_exempt_id = 6, stock_code = "600000", comm_qty = 300 });

            Assert.Equal(6UL, row.risk_exempt_id);
            Assert.Equal(300, row.comm_qty);
            Assert.True(row.Compare(new RiskOrderData { risk_exempt_id = 6 }));
        }
    }
}
