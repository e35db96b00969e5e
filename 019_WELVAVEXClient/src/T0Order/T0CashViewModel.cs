/*
 * Holds the T0 fund-account summary shown by T0CashView and keeps it in step with
 * T0SourceSumDataCenter. Add and Query events replace T0SourceSumInfo with the data center's
 * InfoData object. Update events copy selected fields into the current object, and market-value
 * pushes set Holding_amt. Each replacement also stores the object in a static field that
 * GetT0SourceSum reads, and publishes this view model on the event aggregator. DoRefurbish
 * re-queries the summary and asks positions, trades, orders, sources, exchange capital and the
 * cash account to reload. UnInit detaches the four data-center handlers hooked in the constructor.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Runtime.CompilerServices;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.ClientPlugin;
using System.Windows.Input;
namespace WELVAVEX.Client.T0Order
{
    public class T0CashViewModel : LDWindowViewModel
    {

        public T0CashViewModel()
        {
            // The summary starts as an empty model, so bindings and the Update handler have an
            // object to work on before the first query returns.
            T0SourceSumInfo = new T0SourceSumModel();
            //绑定金账户事件

            T0SourceSumDataCenter.Instance.OnAction_Add += new Action<T0SourceSumModel>(Instance_OnAction_Add);
            T0SourceSumDataCenter.Instance.OnAction_Update += new Action<T0SourceSumModel>(Instance_OnAction_Update);
            T0SourceSumDataCenter.Instance.OnAction_Query += new Action<bool, string>(Instance_OnAction_Query);
            T0SourceSumDataCenter.Instance.UpdateSourceMarketValue += new Action<double>(UpdateSourceMarketValue);
        }
        void UpdateSourceMarketValue(double obj)
        {
            // Only the holding amount changes and the object itself is kept, so the property
            // setter, with its static store and publish, does not run.
            T0SourceSumInfo.Holding_amt = obj;
        }

        public void Init()
        {
            // The data center is initialized before DoRefurbish sends its summary query. The view
            // calls this method on a worker thread.
            T0SourceSumDataCenter.Instance.Init();
            DoRefurbish();
        }

        private void Instance_OnAction_Add(T0SourceSumModel obj)
        {
            // The pushed argument is ignored and the summary is reread from InfoData. Assigning
            // the property runs the setter, which notifies bindings and publishes.
            T0SourceSumInfo = T0SourceSumDataCenter.Instance.InfoData;
        }

        private void Instance_OnAction_Update(T0SourceSumModel obj)
        {
            // Copies eight fields into the existing object instead of replacing it.
            // T0SourceSumInfo keeps the same instance, and the setter's static store and publish
            // are not triggered.
            T0SourceSumInfo.trade_amt = T0SourceSumDataCenter.Instance.InfoData.trade_amt;
            T0SourceSumInfo.trade_qty = T0SourceSumDataCenter.Instance.InfoData.trade_qty;
            T0SourceSumInfo.realize_pandl = T0SourceSumDataCenter.Instance.InfoData.realize_pandl;
            T0SourceSumInfo.yield_rate = T0SourceSumDataCenter.Instance.InfoData.yield_rate;
            T0SourceSumInfo.all_fee = T0SourceSumDataCenter.Instance.InfoData.all_fee;
            T0SourceSumInfo.avail_amt = T0SourceSumDataCenter.Instance.InfoData.avail_amt;
            T0SourceSumInfo.over_night_pandl = T0SourceSumDataCenter.Instance.InfoData.over_night_pandl;
            T0SourceSumInfo.sum_realize_pandl = T0SourceSumDataCenter.Instance.InfoData.sum_realize_pandl;
        }
        private void Instance_OnAction_Query(bool arg1, string arg2)
        {
            // The success flag and the message are not checked; InfoData is taken in either case.
            T0SourceSumInfo = T0SourceSumDataCenter.Instance.InfoData;
        }

        ICommand refurbishCommand;
        /// <summary>
        /// 刷新命令公开属性
        /// </summary>
        public ICommand RefurbishCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                if (refurbishCommand == null)
                {
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                }
                return refurbishCommand;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void DoRefurbish()
        {                     
            // The summary reply comes back through the Query and Add handlers above. The position
            // event is published with a null payload because T0PositionInfoViewwModel's
            // DoQueryT0Position ignores its argument and simply clears and re-queries.
            T0SourceSumDataCenter.Instance.QueryInfos(false);
            //刷新持仓
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<T0PositionQueryEventArg>>().Publish(null);
            //刷新成交
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
            //刷新报单
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
            //刷新券源
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryT0SourceInfo();
            //刷新交易所资金信息
            T0QueryOporTsholdSetDataCenter.Instance.QuerT0OperateExchangeCapital();
            //刷新资金账户
            AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqSecuCash();            
        }

        private T0SourceSumModel _T0SourceSumInfo;
        /// <summary>
        /// T0资金账户信息
        /// </summary>
        public T0SourceSumModel T0SourceSumInfo
        {
            get { return _T0SourceSumInfo; }
            set
            {
                // SetProperty notifies bindings. The static copy and the publish below run on
                // every assignment, even when the same object is assigned again.
                SetProperty(ref _T0SourceSumInfo, value, "T0SourceSumInfo");
                _T0SourceSum = value;
                // Subscribers receive this whole view model, not only the summary object.
                EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<T0CashViewModel>>().Publish(this);
            }
        }

        public override void UnInit()
        {
            // Removing a handler with a new delegate object works because delegates compare equal
            // by target and method.
            T0SourceSumDataCenter.Instance.OnAction_Add -= new Action<T0SourceSumModel>(Instance_OnAction_Add);
            T0SourceSumDataCenter.Instance.OnAction_Update -= new Action<T0SourceSumModel>(Instance_OnAction_Update);
            T0SourceSumDataCenter.Instance.OnAction_Query -= new Action<bool, string>(Instance_OnAction_Query);
            T0SourceSumDataCenter.Instance.UpdateSourceMarketValue -= new Action<double>(UpdateSourceMarketValue);
            base.UnInit();
        }
        /// <summary>
        /// This field is static, so it holds whichever summary object any instance assigned last,
        /// starting with the constructor's empty model.
        /// </summary>
        private static T0SourceSumModel _T0SourceSum;
        public static T0SourceSumModel GetT0SourceSum()
        {
            return _T0SourceSum;
        }
    }
}
