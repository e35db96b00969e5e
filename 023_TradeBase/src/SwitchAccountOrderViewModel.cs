/*
 * Turns the rows a user selects in a buy list and a sell list into OrderInfo records and stores
 * them in the shared SwitchSelectedDataCenter, keyed by client type and a side code (1 for buy, 2
 * for sell). Selection commands replace a side's whole record set, quantity edits update one
 * record, and a clear event, CleanList and UnInit empty the sides. When a position list changes,
 * the view model adds the list's stock codes to a subscription set and registers itself as the
 * quotation callback. Quotes that arrive then refresh each matching row's limit-up flag and its
 * gains, with gains updated at most once per three-second window.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.EventArgs;

namespace TradeBase
{
    public class SwitchAccountOrderViewModel : SwitchAccountViewModel, WELVAVEX.Client.Commom.Interface.IQuotaCallBack
    {
        #region 构造函数
        /// <summary>
        /// Only the list visibility flags depend on the client type. Any client type other than the
        /// three handled here leaves all four flags at their false defaults.
        /// </summary>
        public SwitchAccountOrderViewModel(TradeBase.AccountViewParam param)
            : base(param)
        {

            // The buy-only and sell-only branches never set TargetListVisiable, so it stays false
            // for those client types.
            if (_clientType == WELVAVEX.Client.Commom.Enums.ClientType.JHTradeModule)
            {
                // A chained assignment, so all four lists are shown for the full trading module.
                TargetListVisiable = ChangeListVisiable = BuyListVisiable = SellListVisiable = true;
            }
            else if (_clientType == WELVAVEX.Client.Commom.Enums.ClientType.JHTradeModule_Buy)
            {
                BuyListVisiable = true;
                SellListVisiable = false;
                ChangeListVisiable = false;
            }
            else if (_clientType == WELVAVEX.Client.Commom.Enums.ClientType.JHTradeModule_Sell)
            {
                BuyListVisiable = false;
                SellListVisiable = true;
                ChangeListVisiable = false;
            }
        }
        #endregion
        #region 属性

        /// <summary>
        /// 买入清单列宽
        /// </summary>
        private double buyWidth;
        public double BuyWidth
        {
            get { return buyWidth; }
            set { SetProperty(ref buyWidth, value, "BuyWidth"); }
        }
        /// <summary>
        /// 卖出清单列宽
        /// </summary>
        private double sellWidth;
        public double SellWidth
        {
            get { return sellWidth; }
            set { SetProperty(ref sellWidth, value, "SellWidth"); }
        }
        /// <summary>
        /// 买入清单是否显示
        /// </summary>
        private bool buyListVisiable = false;
        public bool BuyListVisiable
        {
            get { return buyListVisiable; }
            set { SetProperty(ref buyListVisiable, value, "BuyListVisiable"); }
        }
        /// <summary>
        /// 卖出清单是否显示
        /// </summary>
        private bool sellListVisiable = false;
        public bool SellListVisiable
        {
            get { return sellListVisiable; }
            set { SetProperty(ref sellListVisiable, value, "SellListVisiable"); }
        }
        /// <summary>
        /// 目标持仓是否显示
        /// </summary>
        private bool targetListVisiable = false;
        public bool TargetListVisiable
        {
            get { return targetListVisiable; }
            set { SetProperty(ref targetListVisiable, value, "TargetListVisiable"); }
        }
        /// <summary>
        /// 变动清单是否显示
        /// </summary>
        private bool changeListVisiable = false;
        public bool ChangeListVisiable
        {
            get { return changeListVisiable; }
            set { SetProperty(ref changeListVisiable, value, "ChangeListVisiable"); }
        }

        private SellCommandInfo _sellPosition;
        /// <summary>
        /// 当前选择卖出调仓行情信息对象
        /// </summary>
        public SellCommandInfo SellPosition
        {
            get { return _sellPosition; }
            set { SetProperty(ref _sellPosition, value, "SellPosition"); }
        }

        /// <summary>
        /// The two selected collections are cleared in place by DoUnSelectAccount, so a bound grid
        /// keeps the same instance unless the setter replaces it.
        /// </summary>
        private ObservableCollection<SellCommandInfo> _selectedSellPositions = new ObservableCollection<SellCommandInfo>();
        /// <summary>
        /// 当前选择卖出调仓行情信息集合
        /// </summary>
        public ObservableCollection<SellCommandInfo> SelectedSellPositions
        {
            get { return _selectedSellPositions; }
            set { SetProperty(ref _selectedSellPositions, value, "SelectedSellPositions"); }
        }

        private BuyCommandInfo buyPosition;
        /// <summary>
        /// 当前选择买入调仓行情信息对象
        /// </summary>
        public BuyCommandInfo BuyPosition
        {
            get { return buyPosition; }
            set { SetProperty(ref buyPosition, value, "BuyPosition"); }
        }

        private ObservableCollection<BuyCommandInfo> _selectedBuyPositions = new ObservableCollection<BuyCommandInfo>();
        /// <summary>
        /// 当前选择买入调仓行情信息集合
        /// </summary>
        public ObservableCollection<BuyCommandInfo> SelectedBuyPositions
        {
            get { return _selectedBuyPositions; }
            set { SetProperty(ref _selectedBuyPositions, value, "SelectedBuyPositions"); }
        }
        /// <summary>
        /// Codes sent to the quotation subscription, deduplicated by StockCodeNo. The shown code
        /// only adds entries, so codes from earlier buy and sell lists stay in the set passed to
        /// ResetSubQuotation.
        /// </summary>
        private List<WELVAVEX.Client.DataCenter.SubQuotationCode> recvUpdateSubCodes = new List<WELVAVEX.Client.DataCenter.SubQuotationCode>();
        #endregion
        #region 命令
        /// <summary>
        /// 买入列表选择改变
        /// </summary>
        private ICommand buyselectionChangedCommand;

        /// <summary>
        /// The command is created on first access and cached, so every binding gets the same
        /// DelegateCommand instance.
        /// </summary>
        public ICommand BuySelectionChangedCommand
        {
            get
            {
                if (buyselectionChangedCommand == null)
                {
                    buyselectionChangedCommand = new DelegateCommand(BuySelectionChanged);
                }
                return buyselectionChangedCommand;
            }
        }
        /// <summary>
        /// The buy and sell commands share one handler, which the flag steers to side code 1 or 2
        /// in the data center.
        /// </summary>
        private void BuySelectionChanged(object obj)
        {
            SelectionChanged(obj, true);
        }
        /// <summary>
        /// 卖出列表选择改变
        /// </summary>
        private ICommand sellselectionChangedCommand;

        public ICommand SellSelectionChangedCommand
        {
            get
            {
                if (sellselectionChangedCommand == null)
                {
                    sellselectionChangedCommand = new DelegateCommand(SellSelectionChanged);
                }
                return sellselectionChangedCommand;
            }
        }
        private void SellSelectionChanged(object obj)
        {
            SelectionChanged(obj, false);
        }

        /// <summary>
        /// 列表选择改变
        /// </summary>
        /// <param name="obj"></param>
        private void SelectionChanged(object obj, bool IsBuy)
        {
            // The argument is the grid's selected items as an ObservableCollection<object>. Any
            // other type, including null, is ignored and leaves the stored order data untouched.
            var selected = obj as System.Collections.ObjectModel.ObservableCollection<object>;
            if (selected == null)
            {
                return;
            }
            if (IsBuy)
            {
                // The list is rebuilt from the full current selection on every change, so it
                // always mirrors what is selected rather than the difference from the last change.
                List<WELVAVEX.Client.DataCenter.OrderInfo> orderlist = new List<WELVAVEX.Client.DataCenter.OrderInfo>();
                foreach (var item in selected)
                {
                    var con = item as BuyCommandInfo;
                    // Direction and ContrcDir both take the row's OrderDir. When Qty holds a
                    // fractional value, Convert.ToInt64 rounds it to the nearest whole number with
                    // ties to even (150.5 becomes 150, 151.5 becomes 152) rather than truncating
                    // it.
                    WELVAVEX.Client.DataCenter.OrderInfo newinfo = new WELVAVEX.Client.DataCenter.OrderInfo()
                    {
                        Asset_account_No = con.AssetAccoNo,

                        Asset_Account_Name = con.AssetAccoName,
                        OrderAmt = con.Amt_RMB,
                        Direction = con.OrderDir,
                        ContrcDir = con.OrderDir,
                        StockCodeNo = con.StockCodeNo,
                        StockCode = con.StockCode,
                        StockName = con.StockName,
                        Precision = con.Precision,
                        LimitPrice = con.Price,

                        Product_No = con.Product_No,
                        Product_Name = con.Product_Name,
                        Exch_group_No = con.Exch_group_No,
                        Exch_Group_Name = con.ExchGroupName,
                        VolumeTotalOriginal = Convert.ToInt64(con.Qty),
                        Exchange_no = con.Exchange_no,
                        MinUnit = con.Min_Qty,
                        StockType = con.StockType,
                        Step_price = (double)con.step_price,
                        MinQty = (double)con.Min_Qty
                    };
                    orderlist.Add(newinfo);
                    WELVAVEX.Client.Commom.LogHelper.Logger.Debug("调仓计算 买入清单选中列表增加:" + newinfo.Product_No + "_" + newinfo.Asset_account_No + "_" + newinfo.Exch_group_No + ":" + newinfo.Exchange_no + "_" + newinfo.StockCode + "_" + newinfo.Direction + ":" + newinfo.VolumeTotalOriginal + "_" + newinfo.LimitPrice);
                }
                // Logged after the loop so the count reflects every converted row.
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("调仓计算 买入清单选中列表数量:" + orderlist.Count);
                // An empty selection clears side 1 instead of storing an empty list, so
                // deselecting every row removes the previously stored buy orders.
                if (orderlist.Count > 0)
                {
                    WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().SetOrderData(_clientType, 1, orderlist);
                }
                else
                {
                    WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().CleanOrderData(_clientType, 1);
                }
            }
            else
            {
                // The sell branch mirrors the buy branch, but it skips any item that is not a
                // SellCommandInfo rather than converting it.
                List<WELVAVEX.Client.DataCenter.OrderInfo> orderlist = new List<WELVAVEX.Client.DataCenter.OrderInfo>();
                foreach (var item in selected)
                {
                    var con = item as SellCommandInfo;
                    if (con is SellCommandInfo)
                    {
                        WELVAVEX.Client.DataCenter.OrderInfo newinfo = new WELVAVEX.Client.DataCenter.OrderInfo()
                        {
                            Asset_account_No = con.AssetAccoNo,

                            Asset_Account_Name = con.AssetAccoName,
                            Direction = con.OrderDir,
                            ContrcDir = con.OrderDir,
                            StockCodeNo = con.StockCodeNo,
                            StockCode = con.StockCode,
                            StockName = con.StockName,
                            Precision = con.Precision,
                            LimitPrice = con.Price,

                            Product_No = con.Product_No,
                            Product_Name = con.Product_Name,
                            Exch_group_No = con.Exch_group_No,
                            Exch_Group_Name = con.ExchGroupName,
                            VolumeTotalOriginal = Convert.ToInt64(con.Qty),
                            Exchange_no = con.Exchange_no,
                            OrderAmt = con.Amt_RMB,
                            MinUnit = con.Min_Qty,
                            StockType = con.StockType,
                            Step_price = (double)con.step_price,
                            MinQty = (double)con.Min_Qty
                        };
                        orderlist.Add(newinfo);
                        WELVAVEX.Client.Commom.LogHelper.Logger.Debug("调仓计算 卖出清单选中列表增加:" + newinfo.Product_No + "_" + newinfo.Asset_account_No + "_" + newinfo.Exch_group_No + ":" + newinfo.Exchange_no + "_" + newinfo.StockCode + "_" + newinfo.Direction + ":" + newinfo.VolumeTotalOriginal + "_" + newinfo.LimitPrice);
                    }
                }
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("调仓计算 卖出清单选中列表数量:" + orderlist.Count);
                // Same rule as the buy side: with nothing selected, side 2 is cleared in the data
                // center.
                if (orderlist.Count > 0)
                {
                    WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().SetOrderData(_clientType, 2, orderlist);
                }
                else
                {
                    WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().CleanOrderData(_clientType, 2);
                }
            }
        }
        /// <summary>
        /// Clears only the data center entries for this client type and the given side. The bound
        /// position and selection collections are left as they are.
        /// </summary>
        public override void CleanList(bool isBuy)
        {
            if (isBuy)
            {
                WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().CleanOrderData(_clientType, 1);
            }
            else
            {
                WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().CleanOrderData(_clientType, 2);
            }
        }
        #endregion

        #region 重份函数
        /// <summary>
        /// Besides the base subscriptions, listens for the after-order clear event. UnSubscribed
        /// removes the same handler, so both must be called in pairs to avoid duplicate handling.
        /// </summary>
        public override void Subscribed()
        {
            base.Subscribed();
            this.EventAggregator.GetEvent<PubSubEvent<SwitchAfterOrderClearEventArgs>>().Subscribe(DoUnSelectAccount);
        }

        /// <summary>
        /// The event reaches every instance, so the client type check limits the reset to views of
        /// the same module.
        /// </summary>
        private void DoUnSelectAccount(SwitchAfterOrderClearEventArgs arg)
        {
            if (arg.ClientType != _clientType)
            {
                return;
            }
            // The collections are bound to the UI, so clearing them is queued on the dispatcher
            // rather than done on the publishing thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each collection is null-checked because the base class or a binding may not have
                // created it yet.
                if (BuyPositions != null)
                {
                    BuyPositions.Clear();
                }
                if (SellPositions != null)
                {
                    SellPositions.Clear();
                }
                if (SelectedBuyPositions != null)
                {
                    SelectedBuyPositions.Clear();
                }
                if (SelectedSellPositions != null)
                {
                    SelectedSellPositions.Clear();
                }
                // After the visible lists are emptied, both sides are also removed from the data
                // center so that no stale orders remain for this client type.
                CleanList(true);
                CleanList(false);
            }), "DoUnSelectAccount");
        }

        public override void UnSubscribed()
        {
            base.UnSubscribed();
            // Unsubscribing with the same method group matches the delegate that Subscribed
            // registered.
            this.EventAggregator.GetEvent<PubSubEvent<SwitchAfterOrderClearEventArgs>>().Unsubscribe(DoUnSelectAccount);
        }

        /// <summary>
        /// 为买入对象添加相关数据
        /// </summary>
        /// <param name="Info"></param>
        protected override void OnInsertBuyInfo(BuyCommandInfo Info)
        {
            // The base class fills the row first, then gains are seeded from whatever quotation is
            // already cached. With no cached quote, gains start at 0 until OnQuotationRecevied
            // updates them.
            base.OnInsertBuyInfo(Info);
            WELVAVEX.Client.Commom.Extensions.QuotationData qn = WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.GetQuotationData(Info.StockCodeNo, Info.StockCode, Info.Exchange_no);
            double gains = 0;
            if (qn != null)
            {
                gains = WELVAVEX.Client.Commom.Extensions.QuotationExtensions.Get_CalcGains(qn.stockData);
            }
            Info.Stock_gains = gains;
        }

        /// <summary>
        /// 为卖出对象添加相关数据
        /// </summary>
        /// <param name="Info"></param>
        protected override void OnInsertSellInfo(SellCommandInfo Info)
        {
            base.OnInsertSellInfo(Info);
            // Same seeding as for buy rows: a missing cached quote leaves Stock_gains at 0.
            WELVAVEX.Client.Commom.Extensions.QuotationData qn = WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.GetQuotationData(Info.StockCodeNo, Info.StockCode, Info.Exchange_no);
            double gains = 0;
            if (qn != null)
            {
                gains = WELVAVEX.Client.Commom.Extensions.QuotationExtensions.Get_CalcGains(qn.stockData);
            }
            Info.Stock_gains = gains;
        }
        /// <summary>
        /// 调仓清单变动
        /// </summary>
        /// <param name="isbuy"></param>
        public override void PositionsChanged(bool isbuy)
        {
            // The order matters: the new codes are subscribed before the zero-price warning runs,
            // and the base processing comes last.
            SubQuto(isbuy);
            AlterPriceForZero(isbuy);
            base.PositionsChanged(isbuy);
        }
        /// <summary>
        /// 买入清单订单数量发生变化
        /// </summary>
        /// <param name="Info"></param>
        protected override void OnBuyQtyChanged(BuyCommandInfo Info)
        {
            // Unlike SelectionChanged, this sends only the edited row to the data center through
            // UpdateOrderData under side 1. The field mapping matches the selection path, so the
            // stored record has the same shape either way.
            WELVAVEX.Client.DataCenter.OrderInfo newinfo = new WELVAVEX.Client.DataCenter.OrderInfo()
            {
                Asset_account_No = Info.AssetAccoNo,

                Asset_Account_Name = Info.AssetAccoName,
                Direction = Info.OrderDir,
                ContrcDir = Info.OrderDir,
                StockCodeNo = Info.StockCodeNo,
                StockCode = Info.StockCode,
                StockName = Info.StockName,
                Precision = Info.Precision,
                LimitPrice = Info.Price,
                OrderAmt = Info.Amt_RMB,
                Product_No = Info.Product_No,
                Product_Name = Info.Product_Name,
                Exch_group_No = Info.Exch_group_No,
                Exch_Group_Name = Info.ExchGroupName,
                VolumeTotalOriginal = Convert.ToInt64(Info.Qty),
                Exchange_no = Info.Exchange_no,
                MinUnit = Info.Min_Qty,
                StockType = Info.StockType,
                Step_price = (double)Info.step_price,
                MinQty = (double)Info.Min_Qty
            };
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("调仓计算 买入清单选中列表数量变化:" + newinfo.Product_No + "_" + newinfo.Asset_account_No + "_" + newinfo.Exch_group_No + ":" + newinfo.Exchange_no + "_" + newinfo.StockCode + "_" + newinfo.Direction + ":" + newinfo.VolumeTotalOriginal + "_" + newinfo.LimitPrice);
            // Side code 1 matches the code that SelectionChanged and CleanList use for buy data.
            WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().UpdateOrderData(_clientType, 1, newinfo);
        }
        /// <summary>
        /// 卖出清单订单数量发生变化
        /// </summary>
        /// <param name="Info"></param>
        protected override void OnSellQtyChanged(SellCommandInfo Info)
        {
            // The sell counterpart: only the edited row is sent, under side code 2.
            WELVAVEX.Client.DataCenter.OrderInfo newinfo = new WELVAVEX.Client.DataCenter.OrderInfo()
            {
                Asset_account_No = Info.AssetAccoNo,

                Asset_Account_Name = Info.AssetAccoName,
                Direction = Info.OrderDir,
                ContrcDir = Info.OrderDir,
                StockCodeNo = Info.StockCodeNo,
                StockCode = Info.StockCode,
                StockName = Info.StockName,
                Precision = Info.Precision,
                LimitPrice = Info.Price,

                Product_No = Info.Product_No,
                Product_Name = Info.Product_Name,
                Exch_group_No = Info.Exch_group_No,
                Exch_Group_Name = Info.ExchGroupName,
                VolumeTotalOriginal = Convert.ToInt64(Info.Qty),
                Exchange_no = Info.Exchange_no,
                OrderAmt = Info.Amt_RMB,
                MinUnit = Info.Min_Qty,
                StockType = Info.StockType,
                Step_price = (double)Info.step_price,
                MinQty = (double)Info.Min_Qty
            };
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("调仓计算 卖出清单选中列表数量变化:" + newinfo.Product_No + "_" + newinfo.Asset_account_No + "_" + newinfo.Exch_group_No + ":" + newinfo.Exchange_no + "_" + newinfo.StockCode + "_" + newinfo.Direction + ":" + newinfo.VolumeTotalOriginal + "_" + newinfo.LimitPrice);
            WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().UpdateOrderData(_clientType, 2, newinfo);
        }
        /// <summary>
        /// 反初始化操作(指非用户操作)
        /// </summary>
        public override void UnInit()
        {
            // Both sides are removed from the data center before base teardown, so no orders for
            // this client type outlive the view model.
            WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().CleanOrderData(_clientType, 1);
            WELVAVEX.Client.DataCenter.SwitchSelectedDataCenter.GetInstance().CleanOrderData(_clientType, 2);
            base.UnInit();
        }
        /// <summary>
        /// One counter shared by the buy and sell warnings. It is never reset, so it caps warnings
        /// for the lifetime of this instance.
        /// </summary>
        private int AlterTimes = 0;
        /// <summary>
        /// 修改参考价为0的记录
        /// </summary>
        /// <param name="isbuy"></param>
        private void AlterPriceForZero(bool isbuy)
        {
            // Only posts a warning and changes no prices. The message says amounts fall back to
            // the latest price.
            if (isbuy)
            {
                if (BuyPositions != null)
                {
                    // Prices below 1e-5 count as zero, so negative prices also trigger the
                    // warning.
                    if (BuyPositions.Where(p => p.Price < 1e-5).Count() > 0)
                    {
                        // The check is <= 3, so the counter values 0, 1, 2 and 3 each pass. At
                        // most four warnings are posted in total across both sides, for example
                        // three buy warnings and one sell warning, and later calls stay silent.
                        if (AlterTimes <= 3)
                        {
                            MessageLogCenter.Instance.AddErrorMessage("存在参考价格为0，买入金额采用最新价计算", 0, 1);
                            AlterTimes++;
                        }
                    }
                }
            }
            else
            {
                if (SellPositions != null)
                {
                    if (SellPositions.Where(p => p.Price < 1e-5).Count() > 0)
                    {
                        if (AlterTimes <= 3)
                        {
                            MessageLogCenter.Instance.AddErrorMessage("存在参考价格为0，卖出金额采用最新价计算", 0, 1);
                            AlterTimes++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds every stock in the changed list to the subscription set, then re-submits the whole
        /// set with this instance as the callback, which routes later quotes to
        /// OnQuotationRecevied.
        /// </summary>
        private void SubQuto(bool isbuy)
        {
            if (isbuy)
            {
                foreach (var item in BuyPositions)
                {
                    // StockCodeNo is the deduplication key, so two rows of the same stock in
                    // different accounts add only one subscription entry.
                    if (recvUpdateSubCodes.FirstOrDefault(p => p.StockCodeNo == item.StockCodeNo) == null)
                    {
                        recvUpdateSubCodes.Add(new WELVAVEX.Client.DataCenter.SubQuotationCode() { Code = item.StockCode, ExchangeNo = item.Exchange_no, StockCodeNo = item.StockCodeNo });
                    }
                }
            }
            else
            {
                foreach (var item in SellPositions)
                {
                    if (recvUpdateSubCodes.FirstOrDefault(p => p.StockCodeNo == item.StockCodeNo) == null)
                    {
                        recvUpdateSubCodes.Add(new WELVAVEX.Client.DataCenter.SubQuotationCode() { Code = item.StockCode, ExchangeNo = item.Exchange_no, StockCodeNo = item.StockCodeNo });
                    }
                }
            }
            // The call runs even when no new codes were added, so the complete accumulated set is
            // re-submitted on every position change.
            WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.ResetSubQuotation(recvUpdateSubCodes, this);
        }
        #endregion
        #region 收益计算
        /// <summary>
        /// 更新持有项的收益
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(WELVAVEX.Client.Commom.Extensions.QuotationData obj)
        {
            // A null quote is dropped without touching any row.
            if (obj == null)
            {
                return;
            }
            // The quote's code and exchange number are passed separately because rows are matched
            // by code first and then by exchange.
            UpdatePositionProfitByQuotation(obj.stockData, obj.Code, obj.ExchangeNo);
        }
        /// <summary>
        /// Every buy or sell row with the quoted stock code is updated. A row counts as matching
        /// when its exchange number equals the quote's, or when the quote's exchange number is 3 or
        /// 4, in which case any row with the same code accepts it.
        /// </summary>
        private void UpdatePositionProfitByQuotation(LDsdkDefineEx.StockLevelRealTimeData obj, string StockCode, int ExchangeNo)
        {
            var hang = BuyPositions.Where(p => p.StockCode == StockCode);

            foreach (BuyCommandInfo con in hang)
            {
                //期权买不能计算添加是否涨停
                if (con.StockType >= 21 && con.StockType <= 49)
                {
                    continue;
                }
                if (con.StockCode != StockCode)
                {
                    continue;
                }
                // With a quote from exchange 3 or 4, this check lets rows on any exchange through.
                if (con.Exchange_no != ExchangeNo && ExchangeNo != 3 && ExchangeNo != 4)
                {
                    continue;
                }
                // Rows on exchange 3 or 4 skip the limit flag but still fall through to the gains
                // refresh.
                if (con.Exchange_no != 3 && con.Exchange_no != 4)
                {
                    if (con.StockType < 21 || con.StockType > 49)
                    {
                        //涨停了
                        if (obj.NewPrice >= obj.UpPrice && obj.NewPrice != 0)
                        {
                            con.IslimitUp = true;
                        }
                        else if (obj.NewPrice <= obj.DownPrice && obj.NewPrice != 0)
                        {
                            con.IslimitUp = false;
                        }
                        else
                        {
                            con.IslimitUp = null;
                        }
                    }
                }
                // The value is day of month times 86400 plus the seconds in the current day. On
                // day 5 at 10:30:15 it is 5*86400 + 37815 = 469815. It increases within a month,
                // and a month change makes the difference large, which forces an update.
                TimeSpan ts = new TimeSpan(System.DateTime.Now.Day, System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
                // Gains are refreshed only when more than three seconds have passed since the
                // row's last refresh. A row stamped 469813 skips a quote at 469815, since the
                // difference is 2, but accepts one at 469817. The first quote always applies if
                // Update_Time starts far from the current value.
                if (Math.Abs(ts.TotalSeconds - con.Update_Time) > 3)
                {
                    con.Update_Time = ts.TotalSeconds;
                    con.Stock_gains = obj.Get_CalcGains();
                }
            }
            // Sell rows use the same matching rule as buy rows but have no StockType skip. Their
            // gains are refreshed before the limit flag is set.
            var hangs = SellPositions.Where(p => p.StockCode == StockCode);

            foreach (SellCommandInfo con in hangs)
            {
                if (con.StockCode == StockCode)
                {
                    if (con.Exchange_no == ExchangeNo || ExchangeNo == 3 || ExchangeNo == 4)
                    {
                        TimeSpan ts = new TimeSpan(System.DateTime.Now.Day, System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
                        if (Math.Abs(ts.TotalSeconds - con.Update_Time) > 3)
                        {
                            con.Update_Time = ts.TotalSeconds;
                            // This calls the same gains calculation that the buy loop reaches
                            // through the extension syntax, so buy and sell rows compute gains the
                            // same way.
                            con.Stock_gains = WELVAVEX.Client.Commom.Extensions.QuotationExtensions.Get_CalcGains(obj);
                        }

                        // As on the buy side, rows on exchange 3 or 4 and rows with StockType 21
                        // to 49 keep their previous IslimitUp value.
                        if (con.Exchange_no != 3 && con.Exchange_no != 4)
                        {
                            if (con.StockType < 21 || con.StockType > 49)
                            {
                                //涨停了
                                if (obj.NewPrice >= obj.UpPrice && obj.NewPrice != 0)
                                {
                                    // True marks a sell row whose latest non-zero price has
                                    // reached the up limit. The down-limit and in-between cases
                                    // below set false and null, as for buy rows.
                                    con.IslimitUp = true;
                                }
                                else if (obj.NewPrice <= obj.DownPrice && obj.NewPrice != 0)
                                {
                                    con.IslimitUp = false;
                                }
                                else
                                {
                                    con.IslimitUp = null;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
