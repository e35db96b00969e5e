using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Holds the trading data centers of the desks: InStockTradingDataCenter is the securities
    /// desk's center, InFutuTradingDataCenter the futures desk's, both typed, so that the screens
    /// subscribe their events with their handlers. Init (after sign-in) gives the securities desk
    /// its position loader (tdsecuL.2.1) and loads the positions once, and loads the trading
    /// records the screens list (TradingRecordLoads) and the centers beside them (CenterLoads); first
    /// it registers the trading server's pushes for the centers (TradePushes).
    /// </summary>
    public partial class TraderDataCenterManager
    {
        public FutuTradingDataCenter InFutuTradingDataCenter { get; set; } = new FutuTradingDataCenter();
        public static global::WELVAVEX.Client.DataCenter.TraderDataCenterManager Instance { get; set; } = new TraderDataCenterManager();
        public StockTradingDataCenter InStockTradingDataCenter { get; set; } = new StockTradingDataCenter();
        public void Init()
        {
            global::WELVAVEX.Client.Connection.TradePushes.Register(OperatorManager.Instance.GetOperatorInfo().TradeConnect.Adapter);
            StockTradingDataCenter stock = InStockTradingDataCenter;
            stock.PositionLoader = () => DcService.Ins.QueryNow<StockPositionInfoModel>(new ReqFunctdsecuL_2_1DTO(DcService.Ins.CommonDTO));
            DcService.Ins.Query<StockPositionInfoModel>(new ReqFunctdsecuL_2_1DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    stock.ReceiveStockPositions("", rows);
                }
                else
                {
                    Logger.Error("持仓加载失败：" + error);
                }
            });
            TradingRecordLoads.Init();
            PendOrderLoads.Init();
            CenterLoads.Init();
            DC.DocumentCommandDC.Init();
        }
    }
}
