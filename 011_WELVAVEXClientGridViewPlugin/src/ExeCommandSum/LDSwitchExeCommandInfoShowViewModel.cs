/*
 * A view model for a summary panel that shows batch, operator, times, command amounts and deal
 * ratios for the command batches selected in a command-sum grid. It learns the selected batch
 * numbers from a selection event addressed to its client type. It recomputes when the selection
 * changes, or when a private SumCommandData change touches one of those batches. CalcAmount reads
 * the matching summary rows and picks one of three cases: no rows clears every field, one row
 * shows that row's details, and several rows show "-" for identity fields and sum quantities and
 * amounts. The amount-weighted ratios come from the SetDealRatioAmt overloads, which walk the
 * individual command rows and convert amounts with a rate chosen by direction, while UnInit
 * releases both subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Util.Converters;
using System.Collections;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin.ExeCommandSum
{
    public class LDSwitchExeCommandInfoShowViewModel : ViewModelBase
    {
        #region DataChangedevetArgs
        /// <summary>
        /// This token from the data-change subscription is needed to unsubscribe in UnInit; the
        /// selection event is unsubscribed by delegate instead.
        /// </summary>
        private SubscriptionToken _subsriToken;
        #endregion
        #region 属性

        private String _batchNo;
        public String BatchNo
        {
            get { return _batchNo; }
            set { SetProperty(ref _batchNo, value, "BatchNo"); }
        }

        private String _commandOperatorName;
        public String CommandOperatorName
        {
            get { return _commandOperatorName; }
            set { SetProperty(ref _commandOperatorName, value, "CommandOperatorName"); }
        }

        private String _commandTime ;
        public String CommandTime
        {
            get { return _commandTime; }
            set { SetProperty(ref _commandTime, value, "CommandTime"); }
        }

        private String _commandEndTime;
        public String CommandEndTime
        {
            get { return _commandEndTime; }
            set { SetProperty(ref _commandEndTime, value, "CommandEndTime"); }
        }

        private Double _buyCommAmt;
        public Double BuyCommAmt
        {
            get { return _buyCommAmt; }
            set { SetProperty(ref _buyCommAmt, value, "BuyCommAmt"); }
        }

        private Double _sellCommAmt;
        public Double SellCommAmt
        {
            get { return _sellCommAmt; }
            set { SetProperty(ref _sellCommAmt, value, "SellCommAmt"); }
        }

        /// <summary>
        /// These quantity ratios are set by CalcAmount: strike quantity over command quantity per
        /// side. DealRatio instead uses executed quantity over command minus cancelled quantity.
        /// </summary>
        private Double _sellDealRatio;
        public Double SellDealRatio
        {
            get { return _sellDealRatio; }
            set { SetProperty(ref _sellDealRatio, value, "SellDealRatio"); }
        }

        private Double _buyDealRatio;
        public Double BuyDealRatio
        {
            get { return _buyDealRatio; }
            set { SetProperty(ref _buyDealRatio, value, "BuyDealRatio"); }
        }

        private Double _dealRatio;
        public Double DealRatio
        {
            get { return _dealRatio; }
            set { SetProperty(ref _dealRatio, value, "DealRatio"); }
        }

        /// <summary>
        /// These amount-weighted ratios are filled only by the SetDealRatioAmt overloads.
        /// </summary>
        private Double _sellDealRatioAmt;
        public Double SellDealRatioAmt
        {
            get { return _sellDealRatioAmt; }
            set { SetProperty(ref _sellDealRatioAmt, value, "SellDealRatioAmt"); }
        }

        private Double _buyDealRatioAmt;
        public Double BuyDealRatioAmt
        {
            get { return _buyDealRatioAmt; }
            set { SetProperty(ref _buyDealRatioAmt, value, "BuyDealRatioAmt"); }
        }

        private Double _dealRatioAmt;
        public Double DealRatioAmt
        {
            get { return _dealRatioAmt; }
            set { SetProperty(ref _dealRatioAmt, value, "DealRatioAmt"); }
        }

        /// <summary>
        /// The converter is used only to format CommandTime and EndTime in the single-row case, and
        /// is called with a null target type and parameter.
        /// </summary>
        TimeToFormatStrDefaultValueConverter timeConverter = new TimeToFormatStrDefaultValueConverter();
        #endregion
        /// <summary>
        /// The list starts empty, so data changes that arrive before any selection never match and
        /// CalcAmount would find no rows.
        /// </summary>
        List<int> _commBatchNos = new List<int>();

        public LDSwitchExeCommandInfoShowViewModel()
        {
            // This subscription is by delegate with no token kept; UnInit removes it by the same
            // delegate.
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Subscribe(DoUpdateBySelected);
            _subsriToken = DataChangedHelper.Subscribe<SumCommandData>(FilterData.Private, this.OnDataChanged);
        }

        private void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            // The event carries a client type, and events tagged with any other type are ignored.
            if (args.ClientType == ClientType.LDSwitchExeCommandInfoShowView)
            {
                // The selection's batch list replaces the current one, and the panel is recomputed
                // at once.
                _commBatchNos = args.CommandBatchNos;
                CalcAmount();
            }
        }

        private void OnDataChanged(DataChangedEventArgs<SumCommandData> obj)
        {
            // Null or empty notifications cause no recompute.
            if (obj == null || obj.Datas == null || obj.Datas.Count == 0)
            {
                return;
            }

            // At most one recompute happens per notification, because CalcAmount re-reads all
            // selected rows anyway, so the loop stops at the first changed row whose batch is
            // selected.
            foreach (SumCommandData data in obj.Datas)
            {
                if(_commBatchNos.Contains(data.BatchNo))
                {
                    CalcAmount();
                    break;
                }
            }
        }

        private void CalcAmount()
        {

            // The summary store is searched on every call for rows whose batch number is in the
            // current selection.
            IList<SumCommandData> sumCommandList = DC.SumCommandDC.Secu.FindAll(o => _commBatchNos.Contains(o.BatchNo));//找到表格所有显示数据
            
            // With no rows, for example an empty selection, strings reset to "" and numbers to 0.
            if (sumCommandList == null || sumCommandList.Count == 0)
            {
                BatchNo = "";
                CommandOperatorName = "";
                CommandTime = "";
                CommandEndTime = "";
                SellCommAmt = 0;
                BuyCommAmt = 0;
                BuyDealRatio = 0;
                SellDealRatio = 0;
                DealRatio = 0;
                BuyDealRatioAmt = 0;
                SellDealRatioAmt = 0;
                DealRatioAmt = 0;
                return;
            }


            if (sumCommandList.Count == 1)
            {
                //仅有一条数据时，显示批号、指令操作员、开始委托时间、结束委托时间
                BatchNo = sumCommandList.FirstOrDefault().BatchNo.ToString();
                CommandOperatorName = sumCommandList.FirstOrDefault().CommandOperatorName;
                CommandTime = timeConverter.Convert(sumCommandList.FirstOrDefault().CommandTime, null, null, System.Globalization.CultureInfo.CurrentCulture).ToString();
                CommandEndTime = timeConverter.Convert(sumCommandList.FirstOrDefault().EndTime, null, null, System.Globalization.CultureInfo.CurrentCulture).ToString();
                
                SellCommAmt = sumCommandList.FirstOrDefault().SellCommAmt;
                BuyCommAmt = sumCommandList.FirstOrDefault().BuyCommAmt;

                // The 0.000001 threshold keeps a zero or near-zero quantity from being used as a
                // divisor. For example, BuyStrikeQty 300 over BuyCommQty 1000 gives 0.3.
                BuyDealRatio = (sumCommandList.FirstOrDefault().BuyCommQty < 0.000001) ? 0 : (sumCommandList.FirstOrDefault().BuyStrikeQty / sumCommandList.FirstOrDefault().BuyCommQty);

                SellDealRatio = (sumCommandList.FirstOrDefault().SellCommQty < 0.000001) ? 0 : (sumCommandList.FirstOrDefault().SellStrikeQty / sumCommandList.FirstOrDefault().SellCommQty);

                // The divisor excludes cancelled quantity. For example, CommandQty 1000, CancelQty
                // 200 and ExecutionQty 400 give 400 / 800 = 0.5.
                DealRatio = (sumCommandList.FirstOrDefault().CommandQty - sumCommandList.FirstOrDefault().CancelQty < 0.000001) ? 0 : (sumCommandList.FirstOrDefault().ExecutionQty / (sumCommandList.FirstOrDefault().CommandQty - sumCommandList.FirstOrDefault().CancelQty));

                SetDealRatioAmt(sumCommandList.FirstOrDefault());
            }
            else
            {
                // Several rows have no single batch, operator or time, so these fields show "-".
                BatchNo = "-";
                CommandOperatorName = "-";
                CommandTime ="-";
                CommandEndTime = "-";
                

                SellCommAmt = sumCommandList.Sum(o => o.SellCommAmt);
                BuyCommAmt = sumCommandList.Sum(o => o.BuyCommAmt);

                // These are ratios of sums, not averages of ratios. For example, rows 0/100 and
                // 900/1000 give 900 / 1100 ≈ 0.818 rather than 0.45.
                BuyDealRatio = (sumCommandList.Sum(o => o.BuyCommQty) < 0.000001) ? 0 : (sumCommandList.Sum(o => o.BuyStrikeQty) / sumCommandList.Sum(o => o.BuyCommQty));

                SellDealRatio = (sumCommandList.Sum(o => o.SellCommQty) < 0.000001) ? 0 : (sumCommandList.Sum(o => o.SellStrikeQty) / sumCommandList.Sum(o => o.SellCommQty));

                DealRatio = (sumCommandList.Sum(o => (o.CommandQty - o.CancelQty)) < 0.000001) ? 0 : (sumCommandList.Sum(o => o.ExecutionQty) / sumCommandList.Sum(o => (o.CommandQty - o.CancelQty)));
                // ToList produces a List, so the multi-row overload is the one called.
                SetDealRatioAmt(sumCommandList.ToList());
            }
            
        }

        /// <summary>
        /// 比例金额的填充
        /// </summary>
        /// <param name="sumCommand">只有一条数据使用</param>
        private void SetDealRatioAmt(SumCommandData sumCommand)
        {
            // A null row zeroes the three amount ratios.
            if (sumCommand == null)
            {
                BuyDealRatioAmt = 0;
                SellDealRatioAmt = 0;
                DealRatioAmt = 0;
                return;
            }
            double buyDealAmt = 0;// 买入成交金额   分子
            double sellDealAmt = 0;//卖出成交金额 分子
            double buyDenominatorAmt = 0;//买入金额  分母
            double sellDenominatorAmt = 0;//卖出金额  分母

            // Command rows must match the summary row on both executor and batch number; the list
            // overload matches on batch number only.
            IList<CommandData> commandDatas = DC.CommandDC.Secu.FindAll(o => sumCommand.CommExecutor == o.CommExecutor && sumCommand.BatchNo == o.BatchNo);//找到表格所有显示数据
            if (commandDatas != null && commandDatas.Count > 0)
            {
                foreach (CommandData item in commandDatas)
                {
                    // Commands on HK_GEM or SH_STAR are skipped when that exchange is not on a
                    // trade date, so they add to neither numerator nor base.
                    if ((!ConfigCenter.Instance.isTradeDate((int)ExchangeNo.HK_GEM)) && item.Code.CodeInfo.ExchangeNo == (int)ExchangeNo.HK_GEM)
                        continue;
                    if (!ConfigCenter.Instance.isTradeDate((int)ExchangeNo.SH_STAR) && item.Code.CodeInfo.ExchangeNo == (int)ExchangeNo.SH_STAR)
                        continue;
                    // CommandQty is the divisor of the executed share below, so rows where it is
                    // zero are skipped.
                    if (item.CommandQty == 0)
                        continue;
                    Double strikeQty = item.ExecutionQty;
                    // Directions in PositiveOMDir_1 count as buy; every other direction counts as
                    // sell.
                    if (DirectionConst.PositiveOMDir_1.Contains(item.CommDir))//买入方向
                    {
                        // The rate is looked up per command from its date, account key and
                        // exchange, with 1 passed on the buy side and 2 on the sell side.
                        double rate = DC.HKRateDC.Ins.GetRate(item.CommandDate, new AccountKey(item.ProductNo, item.AssetAccoNo, item.ExchGroupNo), item.Code.CodeInfo.ExchangeNo, 1);
                        // The numerator adds the executed share of the converted amount. For
                        // example, ExecutionQty 300, CommandQty 1000, CommandAmt 50000 and rate 1
                        // add 15000 here and 50000 to the base.
                        buyDealAmt += strikeQty / item.CommandQty * item.CommandAmt * rate;
                        buyDenominatorAmt += item.CommandAmt * rate;
                    }
                    else//卖出
                    {
                        double rate = DC.HKRateDC.Ins.GetRate(item.CommandDate, new AccountKey(item.ProductNo, item.AssetAccoNo, item.ExchGroupNo), item.Code.CodeInfo.ExchangeNo, 2);
                        sellDealAmt += strikeQty / item.CommandQty * item.CommandAmt * rate;
                        sellDenominatorAmt += item.CommandAmt * rate;
                    }
                }
            }

            //按照指令批号进行赋值

            BuyDealRatioAmt = (0 == buyDenominatorAmt) ? 0 : buyDealAmt/ buyDenominatorAmt ;
            // Each side is checked only for an exact zero base, and a side with no counted
            // commands stays 0.
            SellDealRatioAmt = (0 == sellDenominatorAmt) ? 0 : sellDealAmt / sellDenominatorAmt ;
            // The overall base is the rate-converted amount of the counted commands, scaled by the
            // share of command amount left after cancelled quantity valued at the limit price, so
            // numerator and base use the same units.
            double baseAmt = sumCommand.CommandAmt - sumCommand.CancelQty * sumCommand.LimitPrice;
            // Continuing the buy example with CancelQty 100 and LimitPrice 50: baseAmt is 45000,
            // the scaled base is 50000 × 45000 / 50000 = 45000, and the ratio is 15000 / 45000 ≈
            // 0.333.
            DealRatioAmt = (baseAmt < 0.000001 || 0 == buyDenominatorAmt + sellDenominatorAmt) ? 0 : ((buyDealAmt + sellDealAmt) / ((buyDenominatorAmt + sellDenominatorAmt) * baseAmt / sumCommand.CommandAmt));
        }
        private void SetDealRatioAmt(List<SumCommandData> sumCommand)
        {
            // A null or empty list zeroes the three amount ratios.
            if (sumCommand == null || sumCommand.Count <= 0)
            {
                BuyDealRatioAmt = 0;
                SellDealRatioAmt = 0;
                DealRatioAmt =  0;
                return;
            }
            double buyDealAmt = 0;// 买入成交金额   分子
            double sellDealAmt = 0;//卖出成交金额 分子
            double buyDenominatorAmt = 0;//买入金额  分母
            double sellDenominatorAmt = 0;//卖出金额  分母

            // This takes command rows from every selected batch, for any executor.
            IList<CommandData> commandDatas = DC.CommandDC.Secu.FindAll(o => sumCommand.Exists(s => s.BatchNo == o.BatchNo));//使用这个数据集判断弹框显示数据考虑的范围更广
            if (commandDatas != null && commandDatas.Count > 0)
            {
                foreach (CommandData item in commandDatas)
                {
                    // The same trade-date exclusions and zero-quantity skip apply as in the
                    // single-row overload, so both overloads count the same commands.
                    if ((!ConfigCenter.Instance.isTradeDate((int)ExchangeNo.HK_GEM)) && item.Code.CodeInfo.ExchangeNo == (int)ExchangeNo.HK_GEM)
                        continue;
                    if (!ConfigCenter.Instance.isTradeDate((int)ExchangeNo.SH_STAR) && item.Code.CodeInfo.ExchangeNo == (int)ExchangeNo.SH_STAR)
                        continue;
                    if (item.CommandQty == 0)
                        continue;

                    Double strikeQty = item.ExecutionQty;
                    if (DirectionConst.PositiveOMDir_1.Contains(item.CommDir))//买入方向
                    {
                        // The rate and the accumulation follow the single-row overload, summed
                        // across all selected batches.
                        double rate = DC.HKRateDC.Ins.GetRate(item.CommandDate, new AccountKey(item.ProductNo, item.AssetAccoNo, item.ExchGroupNo), item.Code.CodeInfo.ExchangeNo, 1);
                        buyDealAmt += strikeQty / item.CommandQty * item.CommandAmt * rate;
                        buyDenominatorAmt += item.CommandAmt * rate;
                    }
                    else//卖出
                    {
                        double rate = DC.HKRateDC.Ins.GetRate(item.CommandDate, new AccountKey(item.ProductNo, item.AssetAccoNo, item.ExchGroupNo), item.Code.CodeInfo.ExchangeNo, 2);
                        sellDealAmt += strikeQty / item.CommandQty * item.CommandAmt * rate;
                        sellDenominatorAmt += item.CommandAmt * rate;
                    }
                }
            }
            //按照复选框选中进行赋值

            BuyDealRatioAmt = (0 == buyDenominatorAmt) ? 0 : buyDealAmt / buyDenominatorAmt;
            // Each side is 0 when its converted base is exactly zero.
            SellDealRatioAmt = (0 == sellDenominatorAmt) ? 0 : sellDealAmt / sellDenominatorAmt ;
            // Base is the rate-converted amount of the counted commands, scaled by the summed share
            // of command amount left after cancelled quantity times limit price; totals below
            // 0.000001 give 0.
            double baseAmt = sumCommand.Sum(o => o.CommandAmt - o.CancelQty * o.LimitPrice);
            // The scale divides by the summed CommandAmt of the selected rows. For example, rows
            // with CommandAmt 50000 and 30000 and cancelled values 5000 and 0 give 75000 / 80000.
            DealRatioAmt = (baseAmt < 0.000001 || 0 == buyDenominatorAmt + sellDenominatorAmt) ? 0 : (buyDealAmt + sellDealAmt) / ((buyDenominatorAmt + sellDenominatorAmt) * baseAmt / sumCommand.Sum(o => o.CommandAmt));
        }

        public override void UnInit()
        {
            // Both subscriptions are removed, so the panel stops recomputing before base teardown.
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Unsubscribe(DoUpdateBySelected);
            DataChangedHelper.Unsubscribe<SumCommandData>(_subsriToken);
            base.UnInit();
        }
    }
}
