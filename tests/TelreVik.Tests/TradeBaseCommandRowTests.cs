using System.Collections.ObjectModel;
using TradeBase;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The sell and buy rows of TradeBase (023) made from a calculated position on the Hong Kong
    /// connect: the limit price is put on the tick of the price band kept for the position's stock
    /// type (the bands as the trading-server stand-in stores them, for stock type 1).
    /// </summary>
    public class TradeBaseCommandRowTests
    {
        private static ObservableCollection<HKMinimumPriceModel> StoredBands()
        {
            return new ObservableCollection<HKMinimumPriceModel>
            {
                new HKMinimumPriceModel { begin_price = 0.5, end_price = 10, step_price = 0.01, stock_type = 1 },
                new HKMinimumPriceModel { begin_price = 10, end_price = 20, step_price = 0.02, stock_type = 1 },
            };
        }

        private static CalcPositionInfo Position()
        {
            return new CalcPositionInfo { Product_No = 1, AssetAccoNo = 11, Exch_group_No = 101, Exchange_no = 3, Stock_type = 1, step_price = 0.001f, LimtPrice = 10.234 };
        }

        [Fact]
        public void ASellRowOnTheShanghaiConnectTakesTheTickOfItsStockTypesBand()
        {
            ObservableCollection<HKMinimumPriceModel> kept = HKMinimumPriceDataCenter.Instance.InfoDatas;
            HKMinimumPriceDataCenter.Instance.InfoDatas = StoredBands();
            try
            {
                Assert.Equal(10.24, new SellCommandInfo(Position(), true).Price, 6);
            }
            finally
            {
                HKMinimumPriceDataCenter.Instance.InfoDatas = kept;
            }
        }

        [Fact]
        public void ABuyRowOnTheShanghaiConnectTakesTheTickOfItsStockTypesBand()
        {
            ObservableCollection<HKMinimumPriceModel> kept = HKMinimumPriceDataCenter.Instance.InfoDatas;
            HKMinimumPriceDataCenter.Instance.InfoDatas = StoredBands();
            try
            {
                Assert.Equal(10.24, new BuyCommandInfo(Position()).Price, 6);
            }
            finally
            {
                HKMinimumPriceDataCenter.Instance.InfoDatas = kept;
            }
        }
    }
}
