using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// The T0 screens' summary bar. QueryInfos loads the operator's T0 profit and loss of the day
    /// (rptL.4.14, one row an account) into InfoData: the rows' sums, the yield as realised profit
    /// over closing value (as the T0 account report sums it), the T0 capital available as the sum
    /// of the loaded accounts' (T0QueryOporTsholdSetDataCenter); the source list's market value
    /// (Holding_amt) comes from the source screens (PublishSourceMarketValue) and is kept across
    /// loads. Init loads it once; the first load is announced as added, a reload as queried; a
    /// reload of the T0 capital sets the loaded summary's capital available anew (OnAction_Update).
    /// </summary>
    public partial class T0SourceSumDataCenter
    {
        public global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel InfoData { get; set; }
        public static global::WELVAVEX.Client.Commom.Extensions.T0SourceSumDataCenter Instance { get; set; } = new global::WELVAVEX.Client.Commom.Extensions.T0SourceSumDataCenter();
        public event global::System.Action<global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel> OnAction_Add;
        public event global::System.Action<bool, string> OnAction_Query;
        public event global::System.Action<global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel> OnAction_Update;
        public event global::System.Action<double> UpdateSourceMarketValue;

        private bool loading;

        public T0SourceSumDataCenter()
        {
            T0QueryOporTsholdSetDataCenter.Instance.OnT0OperateExchangeCapitalChangedAction += OnCapitalChanged;
        }

        private void OnCapitalChanged(bool ok)
        {
            T0SourceSumModel info = InfoData;
            if (ok && info != null)
            {
                info.avail_amt = T0QueryOporTsholdSetDataCenter.Instance.Capitals.Sum(c => c.avail_amt);
                OnAction_Update?.Invoke(info);
            }
        }

        public void Init()
        {
            if (InfoData == null && !loading)
            {
                QueryInfos(true);
            }
        }

        /// <summary>The T0 source list's market value (the sum of its rows), for the T0 cash bar.</summary>
        public void PublishSourceMarketValue(double marketValue)
        {
            if (InfoData != null)
            {
                InfoData.Holding_amt = marketValue;
            }
            UpdateSourceMarketValue?.Invoke(marketValue);
        }

        public void QueryInfos(bool isFirst)
        {
            loading = true;
            DcService.Ins.Query<FuncrptL_4_14Model>(new ReqFuncrptL_4_14DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                loading = false;
                if (!ok)
                {
                    Logger.Error("T0汇总加载失败：" + error);
                    OnAction_Query?.Invoke(false, error);
                    return;
                }
                double closeValue = rows.Sum(r => r.close_posi_market_value);
                var info = new T0SourceSumModel
                {
                    avail_amt = T0QueryOporTsholdSetDataCenter.Instance.Capitals.Sum(c => c.avail_amt),
                    Holding_amt = InfoData == null ? 0 : InfoData.Holding_amt,
                    trade_amt = rows.Sum(r => r.trade_amt),
                    trade_qty = rows.Sum(r => r.trade_qty),
                    realize_pandl = rows.Sum(r => r.realize_pandl),
                    sum_realize_pandl = rows.Sum(r => r.sum_realize_pandl),
                    over_night_pandl = rows.Sum(r => r.over_night_pandl),
                    all_fee = rows.Sum(r => r.all_fee),
                };
                info.yield_rate = closeValue == 0 ? 0 : info.realize_pandl / closeValue;
                InfoData = info;
                if (isFirst)
                {
                    OnAction_Add?.Invoke(info);
                }
                else
                {
                    OnAction_Query?.Invoke(true, "");
                }
            });
        }
    }
}
