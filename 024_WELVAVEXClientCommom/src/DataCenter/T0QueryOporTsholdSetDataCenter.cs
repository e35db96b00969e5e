using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.EventArgs;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The signed-in operator's T0 thresholds (tdsecuL.6.31: the position time limit in SetInfo,
    /// the largest position market value in T0MAXPositionMarketValue; null until loaded) and the
    /// accounts' T0 operating capital (tdsecuL.6.33), reloaded by QuerT0OperateExchangeCapital,
    /// which raises OnT0OperateExchangeCapitalChangedAction(success).
    /// </summary>
    public partial class T0QueryOporTsholdSetDataCenter
    {
        private List<FunctdsecuL_6_33Model> capitals = new List<FunctdsecuL_6_33Model>();

        public static global::WELVAVEX.Client.DataCenter.T0QueryOporTsholdSetDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.T0QueryOporTsholdSetDataCenter();
        public FunctdsecuL_6_31Model SetInfo { get; set; }
        public FunctdsecuL_6_31Model T0MAXPositionMarketValue { get; set; }
        /// <summary>The accounts' T0 operating capital as loaded.</summary>
        public IEnumerable<FunctdsecuL_6_33Model> Capitals { get { return capitals; } }
        public event global::System.Action<bool> OnFinancingBuySetAction;
        public event global::System.Action<bool> OnT0OperateExchangeCapitalChangedAction;

        /// <summary>The account's T0 operating capital, or null when none is kept.</summary>
        public global::WELVAVEX.Client.DataCenter.EventArgs.FunctdsecuL_6_33Model GetT0OperateExchangeCapitalByNo(int pd_no, int exch_group_no, int asset_acco_no)
        {
            return capitals.FirstOrDefault(c => c.pd_no == pd_no && c.exch_group_no == exch_group_no && c.asset_acco_no == asset_acco_no);
        }

        public void Init()
        {
            DcService.Ins.Query<FunctdsecuL_6_31Model>(new ReqFunctdsecuL_6_31DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok && rows.Count > 0)
                {
                    SetInfo = rows[0];
                    T0MAXPositionMarketValue = rows[0];
                }
                else if (!ok)
                {
                    Logger.Error("T0阈值设置加载失败：" + error);
                }
            });
            QuerT0OperateExchangeCapital();
        }

        public void QuerT0OperateExchangeCapital()
        {
            DcService.Ins.Query<FunctdsecuL_6_33Model>(new ReqFunctdsecuL_6_33DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    capitals = rows;
                }
                else
                {
                    Logger.Error("T0交易所资金加载失败：" + error);
                }
                OnT0OperateExchangeCapitalChangedAction?.Invoke(ok);
            });
        }

        /// <summary>The T0 algorithm settings were saved: the T0 windows check their financing buy again (OnFinancingBuySetAction).</summary>
        public void ReSetFinancingBuy()
        {
            OnFinancingBuySetAction?.Invoke(true);
        }
    }
}
