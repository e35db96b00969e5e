/*
 * Builds sell-and-buy switch plans for a window: it loads the chosen accounts' positions, prices
 * them from quotations, and lets the user add ChangeStockInfo rows that pair a sell code with a
 * buy code, a quantity strategy and a volume. Selecting positions or confirming a row goes through
 * PosiCalc, which links the row to the positions holding its sell code and then runs DoCalc.
 * DoCalc sizes each linked position's sell quantity per row, lot-rounds it with RoundQty, and
 * CalcBuyQty turns each row's sell amount into a rounded buy quantity. totalPositionList holds
 * every loaded position, PositionInfos is the collection bound to the grid, and FiliterPosiItems
 * is the part of it the grid currently shows. PosiOk checks the result and closes the window,
 * after which GetList and GetSwitchList read the selected, visible positions.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.TradingInfo;
using System.Collections;
using WELVAVEX.Client.Commom.TradeModel;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using WELVAVEX.Client.GroupTrade;
using TradeBase.BaseInfo;
using DC = WELVAVEX.Client.DataCenter.DC;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace TradeBase
{
    /// <summary>
    /// Relies on LDWindowViewModel for Alert, Confirm, Close, ShowDialog, Dispatcher and
    /// SetProperty. Calculation state lives in instance fields that are shared between the
    /// selection handlers, PosiCalc, DoCalc and CalcBuyQty.
    /// </summary>
    public class SwitchCreateChangeListViewModel : LDWindowViewModel
    {
        #region 设置查询条件
        /// <summary>
        /// 按钮状态
        /// </summary>
        private bool _showBtn = true;
        /// <summary>
        /// Set from InitParam.IsShowBtn in the constructor; nothing else in this class writes it.
        /// </summary>
        public bool ShowBtn
        {
            get { return _showBtn; }
            set
            {
                SetProperty(ref _showBtn, value);
            }
        }
        #region 账户列表
        /// <summary>
        /// A null or empty list makes InitPosition return early, makes PosiCalc alert "请先选择账户", and
        /// sends PosiOk to a confirmation instead of its checks. It is replaced by LoadAccount or
        /// the constructor.
        /// </summary>
        private List<AccountItem> accounts = null;
        /// <summary>
        /// Config section for the "IsSwitchLinkModify" lookup in OnLinkedValueChanged.
        /// </summary>
        private ConfigType _configType;
        private ClientType _clientType;
        #endregion

        #region 表格规则
        /// <summary>
        /// gridViewPositionInfos
        /// </summary>
        private string positionGridName;
        /// <summary>
        /// Until SetChangeRadGridView assigns the grid, FiliterPosiItems is empty, so select-all,
        /// selection handling, OK and the Get methods see no rows.
        /// </summary>
        private Telerik.Windows.Controls.RadGridView positionGridView;
        #endregion

       
        /// <summary>
        /// Raised with no arguments at the end of every DoCalc run, after quantities and amounts
        /// have been rewritten.
        /// </summary>
        public event GridViewAggregateCaclHandler GridViewAggregateCaclEvent;

        /// <summary>
        /// A value of 1 works on account-level stock positions, and accounts are looked up by
        /// product, asset account and exchange group. Any other value works on product-level
        /// positions found by product number. It is also passed to ChangeStockInfo and to the
        /// command conversions.
        /// </summary>
        private int _dimension;
        /// <summary>
        /// 是否融资买入
        /// </summary>
        private bool _isMarginBuy = false;
        /// <summary>
        /// Read by DoCalc only for margin-type accounts, where it sets the direction to
        /// MarginTrade. Changing it does not recalculate, so the new direction shows only after the
        /// next DoCalc.
        /// </summary>
        public bool IsMarginBuy
        {
            get { return _isMarginBuy; }
            set
            {
                SetProperty(ref _isMarginBuy, value);
                // The two margin flags exclude each other. Setting one to true clears the other;
                // clearing one sets nothing, so the setters do not bounce back and forth.
                if (value)
                {
                    IsDebtMarginBuy = false;
                }
            }
        }

        private bool _isDebtMarginBuy = false;
        /// <summary>
        /// 是否偿还型融资买入
        /// </summary>
        public bool IsDebtMarginBuy
        {
            get { return _isDebtMarginBuy; }
            set
            {
                SetProperty(ref _isDebtMarginBuy, value);
                if (value)
                {
                    IsMarginBuy = false;
                }
            }
        }


        /// <summary>
        /// Switches the calculation between command and order mode. True bounds sell quantities by
        /// Command_available_qty and offsets prices by the product's CommNoLimitPriceRatio. False
        /// bounds them by Order_available_qty and uses the last price. It also picks the "指令" or
        /// "订单" wording in zero-quantity messages.
        /// </summary>
        private bool _isComm = false;
        public bool IsComm
        {
            get { return _isComm; }
            set { SetProperty(ref _isComm, value); }
        }

        private bool _IsOrder = false;
        public bool IsOrder
        {
            get { return _IsOrder; }
            set { SetProperty(ref _IsOrder, value); }
        }
        #endregion

        #region 仓位区gridview
        /// <summary>
        /// 账户仓位信息列表
        /// </summary>
        ObservableCollection<CalcChangePosiInfo> positionInfos = new ObservableCollection<CalcChangePosiInfo>();
        public ObservableCollection<CalcChangePosiInfo> PositionInfos
        {
            get { return positionInfos; }
            set
            {
                SetProperty(ref positionInfos, value);
            }
        }

        /// <summary>
        /// Rows of PositionInfos that the grid's Items collection still contains, that is, rows
        /// left after the grid's own filtering. The query is lazy and runs again on each read.
        /// Without a grid it yields an empty list, so every intersection with it is empty.
        /// </summary>
        public IEnumerable<CalcChangePosiInfo> FiliterPosiItems
        {
            get
            {
                if (positionGridView != null)
                {
                    return PositionInfos.Where(o => positionGridView.Items.Contains(o));
                }
                return new List<CalcChangePosiInfo>();
            }
        }

        /// <summary>
        /// Setting this does not filter anything by itself. Filtering happens when OrderSelectCmd
        /// runs, and again at the end of each DoCalc.
        /// </summary>
        bool isOnlyChangeCheck = false;
        /// <summary>
        /// 仅显示可换股
        /// </summary>
        public bool IsOnlyChangeCheck
        {
            get { return isOnlyChangeCheck; }
            set { SetProperty(ref isOnlyChangeCheck, value); }
        }

        ICommand orderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                if (orderSelectCmd == null)
                {
                    orderSelectCmd = new DelegateCommand(OnOrderSelect);
                }
                return orderSelectCmd;
            }
        }

        /// <summary>
        /// Rebuilds the bound list from totalPositionList rather than from PositionInfos, so
        /// positions hidden by an earlier filter come back when IsOnlyChangeCheck is false. The
        /// position objects are reused, so selections and calculated values survive the rebuild.
        /// </summary>
        private void OnOrderSelect()
        {
            List<CalcChangePosiInfo> infos = new List<CalcChangePosiInfo>();
            foreach (var item in totalPositionList)
            {
                if (FiliterPosi(item))
                {
                    if (item.BuyDirInfo != null)
                    {
                        // Copies the chosen buy direction's Qty_type into Dir, so rows coming back
                        // into the list show the direction stored in BuyDirInfo.
                        item.Dir = item.BuyDirInfo.Qty_type;
                    }
                    infos.Add(item);
                }
            }
            PositionInfos = new ObservableCollection<CalcChangePosiInfo>(infos);
        }

        private bool FiliterPosi(CalcChangePosiInfo item)
        {

            if (IsOnlyChangeCheck)
            {
                // With the filter on, a position is kept only when both its sell quantity and its
                // buy total are at least 0.000001. For example, CalcQty 300 with BuyQtyTotal 0 is
                // dropped; a position that was never calculated has both at 0 and is dropped too.
                if (item.CalcQty < 0.000001 || item.BuyQtyTotal < 0.000001)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 换股代码
        /// <summary>
        /// 换股信息列表
        /// </summary>
        ObservableCollection<ChangeStockInfo> _ChangeStockList = new ObservableCollection<ChangeStockInfo>();
        public ObservableCollection<ChangeStockInfo> ChangeStockList
        {
            get { return _ChangeStockList; }
            set
            {
                SetProperty(ref _ChangeStockList, value);
            }
        }

        bool isPosiAllSelected = false;
        public bool IsPosiAllSelected
        {
            get { return isPosiAllSelected; }
            set
            {
                SetProperty(ref isPosiAllSelected, value);
            }
        }

        ICommand isPosiAllSelectedCommand;
        public ICommand IsPosiAllSelectedCommand
        {
            get
            {
                if (isPosiAllSelectedCommand == null)
                {
                    // Bound to the select-all checkbox. The command reads IsPosiAllSelected after
                    // the binding has already written the new value.
                    isPosiAllSelectedCommand = new DelegateCommand(ReSetPosiSelect);
                }
                return isPosiAllSelectedCommand;
            }
        }
        void ReSetPosiSelect()
        {
            // Select-all sets IsSelect on every row in PositionInfos, including rows the grid
            // hides. Only visible rows also get a ChangeStockInfo row through SetChangeInfo.
            if (IsPosiAllSelected)
            {
                foreach (var item in PositionInfos)
                {
                    item.IsSelect = true;
                    if (FiliterPosiItems.Contains(item))
                    {
                        SetChangeInfo(item);
                    }
                }
            }
            else
            {
                // Clearing select-all only unselects rows. Existing ChangeStockInfo rows and
                // calculated quantities stay as they are.
                foreach (var item in PositionInfos)
                {
                    item.IsSelect = false;
                }
            }
        }

        #endregion

        #region 持仓换股
        /// <summary>
        /// 持股请求
        /// </summary>
        /// <param name="qtyType"></param>
        public void UpdateQtyType(int qtyType, double Volume)
        {
            // Applies one quantity strategy and volume to every change row, then recalculates each
            // row with needAlter false, so a row that cannot be calculated returns without an
            // alert. If a row's QtyTypeInfos has no entry for qtyType, its QtyTypeInfo becomes
            // null and PosiCalc stops at the quantity-strategy check.
            if (ChangeStockList == null)
            {
                return;
            }
            foreach (var item in ChangeStockList)
            {
                // UpdateChange(_dimension) runs before QtyTypeInfo is chosen, so the lookup reads
                // the row's QtyTypeInfos after that call.
                item.UpdateChange(_dimension);
                item.QtyTypeInfo = item.QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qtyType);
                item.Volume = Volume;
                PosiCalc(item, false);
            }
        }

        /// <summary>
        /// 仓位账户变化时加载
        /// </summary>
        /// <param name="accounts"></param>
        public void LoadAccount(List<AccountItem> accounts, int dimension)
        {
            // The dimension is stored before InitPosition runs, because GetPositionsByAccounts
            // picks stock or product positions from it.
            _dimension = dimension;
            this.accounts = accounts;
            InitPosition();
        }
        /// <summary>
        /// 初始化仓位信息
        /// </summary>
        public void InitPosition()
        {
            // With no accounts this returns before touching totalPositionList or PositionInfos, so
            // the lists from the previous load stay in place.
            if (accounts == null || accounts.Count == 0)
            {
                return;
            }
            // A fresh list replaces the old one, so ChangeCodeInfos links and calculated
            // quantities from before are dropped along with the old position objects.
            totalPositionList = new List<CalcChangePosiInfo>();
            foreach (AccountItem account in accounts)
            {
                totalPositionList.AddRange(GetPositionsByAccounts(account));
            }
            
            List<SubQuotationCode> subs = new List<SubQuotationCode>();
            foreach (var item in totalPositionList)
            {
                // The cached quotation is tried first. Positions without one are collected into
                // subs and fetched in a single synchronous batch below.
                QuotationData data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.Exchange_no, item.StockCode);
                if (data != null)
                {
                    // Quotation prices are raw values scaled by PriceUnit. For example, NewPrice
                    // 12340 with PriceUnit 1000 gives Last_price 12.34.
                    item.Last_price = data.stockData.NewPrice / (double)data.stockData.PriceUnit;
                    item.UpdateHolding();
                }
                else
                {
                    subs.Add(new SubQuotationCode { Code = item.StockCode, ExchangeNo = item.Exchange_no, StockCodeNo = item.StockCodeNo });
                }
            }

            if (subs.Count > 0)
            {
                // SyncRequestStockQuotation blocks until the batch returns. A null or empty reply
                // leaves those positions without a price.
                List<QuotationData> qs = QuotationDataCenter.Instance.SyncRequestStockQuotation(subs);
                if (qs != null && qs.Count > 0 && totalPositionList != null)
                {
                    // This loop walks every position, not only those in subs. A position already
                    // priced from the cache is priced again if the batch reply contains its code.
                    foreach (var item in totalPositionList)
                    {
                        QuotationData qd = null;
                        // Replies for exchange numbers 3 and 4 are matched by the code text. All
                        // other exchanges are matched by stock code number.
                        if (item.Exchange_no == 3 || item.Exchange_no == 4)
                        {
                            qd = qs.FirstOrDefault(p => p.Code == item.StockCode);
                        }
                        else
                        {
                            qd = qs.FirstOrDefault(p => p.stockCodeNo == item.StockCodeNo);
                        }
                        if (qd != null)
                        {
                            item.Last_price = qd.stockData.NewPrice / (double)qd.stockData.PriceUnit;
                            item.NewUpdateHolding();
                        }
                    }
                }
            }

            // Publishes every loaded position to the grid, with no IsOnlyChangeCheck filtering at
            // this point.
            PositionInfos = new ObservableCollection<CalcChangePosiInfo>(totalPositionList);
        }


        /// <summary>
        /// Master list of loaded positions. PosiCalc and DoCalc work on it, while PositionInfos may
        /// hold only the filtered part after OnOrderSelect.
        /// </summary>
        List<CalcChangePosiInfo> totalPositionList = new List<CalcChangePosiInfo>();
        /// <summary>
        /// Scratch map from change row to the sell amount that row contributed, filled per position
        /// in DoCalc and read by CalcBuyQty. It is cleared at the start of each position, so
        /// entries never mix positions.
        /// </summary>
        private Dictionary<ChangeStockInfo, double> changeCurAmts = new Dictionary<ChangeStockInfo, double>();
        /// <summary>
        /// 获取仓位信息
        /// </summary>
        /// <param name="account"></param>
        private List<CalcChangePosiInfo> GetPositionsByAccounts(AccountItem account)
        {
            List<CalcChangePosiInfo> posiInfos = new List<CalcChangePosiInfo>();
            if (_dimension == 1)     // 证券持仓
            {
                // A stock position is kept when its account matches the AccountItem on exchange
                // group, product and asset account numbers and its IsShow flag is set.
                var stockPositions = (IList<StockPosiData>)DC.PosiDC.Ins.StockPosi.FindAll(p =>
                        p.Account != null && p.Account.ExchGroup.No == account.ExchGroupNo &&
                        p.Account.Product.No == account.PdNo &&
                        p.Account.AssetAccount.No == account.AssetAccoNo &&
                        p.IsShow);
                if (stockPositions != null)
                {
                    foreach (var posi in stockPositions)
                    {
                        // 股票持仓中，证券类型不能为回购
                        if (posi.Code != null
                            && posi.Code.CodeInfo.StockType != (int)TradingStockTypeEnum.RepurchaseStock)
                        {
                            // Only positions with investment type Speculate or OptionMarket are
                            // kept, and positions on the IB exchange are skipped.
                            if (posi.InvestType == (int)OrderInvestTypeEnum.Speculate
                                || posi.InvestType == (int)OrderInvestTypeEnum.OptionMarket)
                            {
                                if (posi.Code.CodeInfo.ExchangeNo != (int)ExchangeNoEnum.IB)
                                {
                                    var posiInfo = new CalcChangePosiInfo(posi);

                                    // Liability is the sum over debt_type 1 records of the same
                                    // product, exchange group, asset account, exchange and code.
                                    // For example, curr_debt_amt 100000 minus debt_return_amt
                                    // 30000 plus 5000 strike minus 5000 returned strike gives
                                    // 70000. DoCalc later uses LiabilityAmt > 0 to choose
                                    // MarginTrade when IsDebtMarginBuy is set.
                                    posiInfo.LiabilityAmt = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().Where(o =>
                                                o.pd_no == posiInfo.Product_No &&
                                                o.exch_group_no == posiInfo.Exch_group_No &&
                                                o.asset_acco_no == posiInfo.AssetAccoNo &&
                                                o.exch_no == posi.ExchNo &&
                                                o.stock_code_no == posi.codeNo &&
                                                o.debt_type == 1
                                            ).Sum(item => item.curr_debt_amt - item.debt_return_amt + item.debt_fina_buy_strike_amt - item.fina_return_strike_amt);
                                    // The selection and direction callbacks route later checkbox
                                    // and direction edits on this position back to
                                    // OnPosiSelectedChanged and OnDirChanged.
                                    posiInfo.SetHandler(OnPosiSelectedChanged);
                                    posiInfo.SetDirHandler(OnDirChanged);
                                    // InitDir receives whether the position's asset account is the
                                    // margin type. DiscountCoeffi is copied from the account
                                    // because the fund-share strategies in DoCalc multiply by it.
                                    posiInfo.InitDir(posiInfo.AssetAccoType == (int)AssetTypeEnum.MarginType);
                                    posiInfo.DiscountCoeffi = account.DiscountCoeffi;//折价系数
                                    posiInfos.Add(posiInfo);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // At product level, positions are matched on product number and IsShow only, so
                // one AccountItem brings in the product's holdings across its accounts.
                var productPosis = (IList<ProductPosiData>)DC.ProductPosiDC.Ins.FindAll(c => c.ProductNo == account.PdNo && c.IsShow);
                if (productPosis != null)
                {
                    foreach (var posi in productPosis)
                    {
                        // 股票持仓中，证券类型不能为回购
                        if (posi.Code != null
                            && posi.Code.CodeInfo.StockType != (int)TradingStockTypeEnum.RepurchaseStock)
                        {
                            if (posi.InvestType == (int)OrderInvestTypeEnum.Speculate
                                || posi.InvestType == (int)OrderInvestTypeEnum.OptionMarket)
                            {
                                if (posi.Code.CodeInfo.ExchangeNo != (int)ExchangeNoEnum.IB)
                                {
                                    var posiInfo = new CalcChangePosiInfo(posi);
                                    // The product-level liability ignores exchange group and asset
                                    // account, summing debt_type 1 records for the product,
                                    // exchange and code.
                                    posiInfo.LiabilityAmt = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().Where(o =>
                                                 o.pd_no == posiInfo.Product_No && o.exch_no == posi.ExchNo && o.stock_code_no == posi.codeNo && o.debt_type == 1
                                             ).Sum(item => item.curr_debt_amt - item.debt_return_amt + item.debt_fina_buy_strike_amt - item.fina_return_strike_amt);

                                    posiInfo.SetHandler(OnPosiSelectedChanged);
                                    posiInfo.SetDirHandler(OnDirChanged);
                                    posiInfo.InitDir(posiInfo.AssetAccoType == (int)AssetTypeEnum.MarginType);
                                    posiInfo.DiscountCoeffi = account.DiscountCoeffi;//折价系数
                                    posiInfos.Add(posiInfo);
                                }
                            }
                        }
                    }
                }
            }
            return posiInfos;
        }
        /// <summary>
        /// 账户表格项变化触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isSelect"></param>
        void OnPosiSelectedChanged(object sender, bool isSelect)
        {
            // Keeps the select-all checkbox consistent, then adds a change row for the position if
            // it is visible. Unselecting a row does not remove its change row.
            CalcPositionInfo info = sender as CalcPositionInfo;
            // Any unselect turns select-all off.
            if (IsPosiAllSelected && !isSelect)
            {
                IsPosiAllSelected = false;
            }
            else if (!IsPosiAllSelected && isSelect)
            {
                // Select-all turns on only when every visible row is selected. For example, 5
                // visible rows with 5 selected gives true; with 4 selected it stays off.
                if (PositionInfos.Intersect(FiliterPosiItems).Where(o => o.IsSelect).Count()
                    == PositionInfos.Intersect(FiliterPosiItems).Count())
                {
                    IsPosiAllSelected = true;
                }
            }
            // Rows the grid hides never create change rows.
            if (!FiliterPosiItems.Contains(info))
            {
                return;
            }
            SetChangeInfo(info);
        }

        void OnDirChanged(object sender, int dir)
        {
            // Applies a direction edit on a visible position. MarginTrade is refused as soon as
            // one buy target is missing from the margin underlying list.
            var info = sender as CalcChangePosiInfo;
            if (!FiliterPosiItems.Contains(info))
            {
                return;
            }
            info.Dir = dir;
            if (info.BuyInfos != null)
            {
                foreach (var item in info.BuyInfos)
                {
                    // The target is looked up by StockCodeNo in FinaMarginUnderlyList. On the
                    // first miss the user is alerted, the direction is reset to Sell through
                    // SetDir, and the loop stops.
                    if (dir == (int)TQOrderSubTypeEnum.MarginTrade && !RzrqAvailableMarginHelper.AvailableMarginHelper.FinaMarginUnderlyList.Exists(p => p.StockCodeNo == item.BuyStockCodeInfo.StockCodeNo))
                    {
                        Alert("买入证券[" + item.BuyStockCodeInfo.StockCode + "]" + item.BuyStockCodeInfo.StockName + "不是融资融券标的");
                        info.SetDir((int)OrderDirectionEnum.Sell);
                        break;
                    }
                }
            }
        }

        void SetChangeInfo(CalcPositionInfo info)
        {
            if (info == null)
            {
                return;
            }
            // At most one change row is created per sell code, matched on StockCode text alone. A
            // second selected position with the same code reuses the existing row.
            if (ChangeStockList.FirstOrDefault(p => p.SellStockCodeInfo != null && p.SellStockCodeInfo.StockCode == info.StockCode) == null)
            {
                ChangeStockInfo change = new ChangeStockInfo(_dimension);
                // The sell side is filled from the global code list by StockCodeNo. The buy code,
                // strategy and volume are left for the user, so PosiCalc rejects the row until
                // they are set.
                change.SellStockCodeInfo = DC.CodeDC.Ins.StockCodeInfos.FirstOrDefault(p => p.StockCodeNo == info.StockCodeNo);
                // DoOKEventArg routes the row's confirm or remove action to PosiCalc; the other
                // two events keep the rows' bring-in flag and linked values in step.
                change.DoOKEventArg += PosiCalc;
                change.OnCanBringInStockCodeChanged += OnCanBringInStockCodeChanged;
                change.OnLinkedValueChanged += OnLinkedValueChanged;
                ChangeStockList.Add(change);
            }
        }

        /// <summary>
        /// 持股变化通知
        /// </summary>
        void PosiCalc(ChangeStockInfo change, bool needAlter = true, bool isadd = true)
        {
            // With isadd false the row is being removed. Each position holding its sell code is
            // unselected, its sell and buy fields are zeroed, and its link to the row is dropped.
            // Then the rest are recalculated and the row leaves the list.
            if (!isadd)
            {
                if (totalPositionList == null)
                {
                    return;
                }
                foreach (var p in totalPositionList.Where(p => change.SellStockCodeInfo != null &&
        p.StockCode == change.SellStockCodeInfo.StockCode &&
        p.Exchange_no == change.SellStockCodeInfo.Exchange_no &&
        p.StockCodeNo == change.SellStockCodeInfo.StockCodeNo))
                {
                    p.IsSelect = false;
                    p.BuyStockCode = string.Empty;
                    p.BuyStockName = string.Empty;
                    p.CalcQty = 0;
                    p.CalcAmt = 0;
                    p.BuyQty = "0";
                    p.BuyAmt = 0;
                    p.QtyTypeName = string.Empty;
                    p.QtyTypeValue = string.Empty;
                    p.QtyTypeUnit = string.Empty;
                    p.Dir = 0;
                    p.BuyDirInfo = null;
                    // The presence check compares by Id, while Remove uses the row object itself.
                    if (p.ChangeCodeInfos?.FirstOrDefault(x => x.Id == change.Id) != null)
                    {
                        p.ChangeCodeInfos.Remove(change);
                    }
                }
                // DoCalc skips positions whose ChangeCodeInfos is now empty, so the zeroed values
                // written above stay in place for those positions.
                DoCalc();

                ChangeStockList.Remove(change);
                return;
            }


            // The checks run in a fixed order, and the first failure ends the call: accounts, row,
            // sell code, buy code, quantity strategy, then a volume of at least 0.000001.
            // needAlter false skips the alerts but still returns. Alerts go through
            // Dispatcher.Invoke so they show on the window's thread.
            if (accounts == null || accounts.Count == 0)
            {
                if (needAlter)
                {
                    Dispatcher.Invoke(() => Alert("请先选择账户"));
                }
                return;
            }
            if (change == null)
            {
                if (needAlter)
                {
                    Dispatcher.Invoke(() => Alert("请先设置换股"));
                }
                return;
            }
            if (change.SellStockCodeInfo == null)
            {
                if (needAlter)
                {
                    Dispatcher.Invoke(() => Alert("请输入卖出代码"));
                }
                return;
            }
            if (change.BuyStockCodeInfo == null)
            {
                if (needAlter)
                {
                    Dispatcher.Invoke(() => Alert("请输入买入代码"));
                }
                return;
            }
            if (change.QtyTypeInfo == null)
            {
                if (needAlter)
                {
                    Dispatcher.Invoke(() => Alert("请选择数量策略"));
                }
                return;
            }
            if (change.Volume < 0.000001)
            {
                if (needAlter)
                {
                    Dispatcher.Invoke(() => Alert("数量参数不能为0"));
                }
                return;
            }

            #region 遍历所有账户
            // An empty position list only raises a warning here; the method goes on, the loop
            // below finds nothing, and DoCalc still runs.
            if (totalPositionList == null || totalPositionList.Count() == 0)
            {
                // 一条子委托都没有，空算子委托
                if (IsComm)
                {
                    if (needAlter)
                    {
                        Dispatcher.Invoke(() => Alert("可生成指令数量为0"));
                    }
                }
                else
                {
                    if (needAlter)
                    {
                        Dispatcher.Invoke(() => Alert("可生成订单数量为0"));
                    }
                }
            }

            // A position is linked to the row only when code text, exchange number and stock code
            // number all match the row's sell side.
            foreach (var item in totalPositionList.Where(p => p.StockCode == change.SellStockCodeInfo.StockCode &&
                 p.Exchange_no == change.SellStockCodeInfo.Exchange_no &&
                 p.StockCodeNo == change.SellStockCodeInfo.StockCodeNo))
            {
                // When Qty_type is 27, VerifyChangeConfig is queued for the position's product
                // with BeginInvoke. The calculation below does not wait for it.
                if (change.QtyTypeInfo?.Qty_type == 27)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DC.ProductAssetChangeDC.Ins.VerifyChangeConfig(item.Product_No);
                    }));
                }
                if (item.ChangeCodeInfos == null)
                {
                    item.ChangeCodeInfos = new List<ChangeStockInfo>();
                }
                // Links are de-duplicated by Id, so confirming the same row again does not add it
                // twice.
                if (item.ChangeCodeInfos.FirstOrDefault(x => x.Id == change.Id) == null)
                {
                    item.ChangeCodeInfos.Add(change);
                }
            }
            DoCalc();
            #endregion

        }

        /// <summary>
        /// Recalculates every position linked to at least one change row. Each position is
        /// auto-selected, priced, and then sized once per linked row. Sell quantities add up across
        /// rows, and CalcBuyQty derives the buy side after each row.
        /// </summary>
        private void DoCalc()
        {
            // 特别计算情况，逐条处理换股，得到(可换数量*当前价格)=目标价格*换股数量，然后手数约整
            // 第一层隔离，只取换股代码集合不为空的持仓项目
            foreach (var item in totalPositionList.Where(p => p.ChangeCodeInfos != null && p.ChangeCodeInfos.Count > 0))
            {
                {
                    // 默认将所有项自动选择
                    item.IsSelect = true;
                    // Sell and buy totals are reset first, because the row loop below adds to
                    // CalcQty.
                    item.CalcQty = 0;
                    item.CalcAmt = 0;

                    item.BuyQty = "0";
                    item.BuyAmt = 0;

                    var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.Exchange_no, item.StockCode);
                    AccountData AccountInfo = null;

                    if (_dimension == 1)     // 证券持仓
                    {
                        // At dimension 1 the account is found by product, asset account and
                        // exchange group; otherwise by product number alone. AccountInfo is
                        // dereferenced right after, and the quantity strategies read its NAV
                        // values.
                        AccountInfo = DC.AccountDC.Ins.FastFindFirst(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No));
                    }
                    else
                    {
                        AccountInfo = DC.AccountDC.Ins.Find(p => p.Product.No == item.Product_No);
                    }
                    item.AssetAccoType = AccountInfo.AssetAccount.Type;

                    if (data == null)
                    {
                        data = QuotationDataCenter.Instance.SyncRequestStockQuotation(item.Exchange_no, item.StockCode);
                    }
                    if (data != null)
                    {
                        // NewPrice 0 falls back to PrevClose, so a stock that has not traded yet
                        // is still priced. For example, NewPrice 0, PrevClose 9800 and PriceUnit
                        // 1000 give 9.8.
                        item.Last_price = (data.stockData.NewPrice == 0 ? (data.stockData.PrevClose) : (data.stockData.NewPrice)) / (double)data.stockData.PriceUnit;
                    }
                    // In command mode the sell price sits below the last price by
                    // CommNoLimitPriceRatio, then is clamped to the up and down limits that are
                    // greater than zero. For example, 10 × (1 − 0.02) = 9.8; with a down limit of
                    // 9.9 the price becomes 9.9.
                    if (IsComm)
                    {
                        var price = item.Last_price * (1 - AccountInfo.Product.CommNoLimitPriceRatio);
                        if (data != null)
                        {
                            // Stock types 21 to 45 are left unclamped. Any other type is clamped
                            // only to limits greater than zero.
                            if (item.Stock_type < 21 || item.Stock_type > 45)
                            {
                                if (price > data.stockData.UpPrice / (double)data.stockData.PriceUnit && data.stockData.UpPrice > 0)
                                {
                                    price = data.stockData.UpPrice / (double)data.stockData.PriceUnit;
                                }
                                if (price < data.stockData.DownPrice / (double)data.stockData.PriceUnit && data.stockData.DownPrice > 0)
                                {
                                    price = data.stockData.DownPrice / (double)data.stockData.PriceUnit;
                                }
                            }
                        }
                        item.FloatPrice = price;
                    }
                    else
                    {
                        item.FloatPrice = item.Last_price;
                    }
                    item.CalculateHoldPandl();

                    // For exchange numbers 3 and 4 the price snaps to the tick band from
                    // HKMinimumPriceDataCenter whose range holds it and whose stock type matches.
                    // Other exchanges round to the position's Precision.
                    if (item.Exchange_no == 3 || item.Exchange_no == 4)
                    {
                        var hkMinPrice = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o =>
                        o.begin_price <= item.FloatPrice
                        && item.FloatPrice < o.end_price
                        && item.Stock_type == o.stock_type);
                        float HKStepPrice;
                        if (hkMinPrice != null)
                        {
                            HKStepPrice = (float)hkMinPrice.step_price;
                        }
                        else
                        {
                            // When no band matches, a step of 0.001 is used.
                            HKStepPrice = 0.001f;
                        }
                        int HKprecision = CalculateHelper.GetPrecision(HKStepPrice);
                        item.FloatPrice = CalculateHelper.GetHKPrice(item.FloatPrice, HKStepPrice, HKprecision);
                        item.step_price = HKStepPrice;
                    }
                    else
                    {
                        item.FloatPrice = Math.Round(item.FloatPrice, item.Precision);
                    }
                    // MainAmt is the snapped price times the conversion rate for the position's
                    // account, exchange and currency. The amount-based strategies below divide by
                    // it.
                    double HK_Rate = DC.HKRateDC.Ins.GetRate(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No), item.Exchange_no, (int)OrderDirectionEnum.Buy, item.CurrencyType);
                    double MainAmt = item.FloatPrice * HK_Rate;
                    changeCurAmts.Clear();
                    foreach (var curChange in item.ChangeCodeInfos)
                    {
                        long CalcQty = 0;
                        // PositionNum takes Volume as a percentage of Current_qty. For example,
                        // 10000 held at Volume 30 gives 10000 × 30 / 100 = 3000.
                        if (curChange.QtyTypeInfo.Qty_type == (int)BasketStrategyNumTypeEnum.PositionNum)
                        {
                            CalcQty = (long)(item.Current_qty * curChange.Volume / 100);
                            item.PositionQty = item.Current_qty;
                        }
                        else if (curChange.QtyTypeInfo.Qty_type == (int)BasketStrategyNumTypeEnum.FixedAmt)
                        {
                            // FixedAmt reads Volume in units of 10000. For example, Volume 50,
                            // FloatPrice 12.5 and rate 1 give 500000 / 12.5 = 40000. A price below
                            // 0.00001 forces 0.
                            CalcQty = (long)(curChange.Volume * 10000 / MainAmt);
                            if (item.FloatPrice < 0.00001)
                            {
                                CalcQty = 0;
                            }
                        }
                        else if (curChange.QtyTypeInfo.Qty_type == (int)BasketStrategyNumTypeEnum.FundShare)
                        {
                            // Fund-share strategies spend Volume percent of a NAV, scaled by
                            // DiscountCoeffi. For example, NavAsset 10000000, coefficient 1,
                            // Volume 5 and MainAmt 20 give 500000 / 20 = 25000. This one uses the
                            // exchange group's NavAsset.
                            CalcQty = (long)(AccountInfo.ExchGroup.NavAsset * item.DiscountCoeffi * curChange.Volume / 100 / MainAmt);
                            item.ProductNAV = AccountInfo.ExchGroup.NavAsset;
                            if (item.FloatPrice < 0.000001)
                            {
                                CalcQty = 0;
                            }
                        }
                        else if (curChange.QtyTypeInfo.Qty_type == (int)BasketStrategyNumTypeEnum.DailyFundShare)
                        {
                            // Same sizing, based on the exchange group's begin_evalu_nav_asset.
                            CalcQty = (long)(AccountInfo.ExchGroup.Nav.begin_evalu_nav_asset * item.DiscountCoeffi * curChange.Volume / 100 / MainAmt);
                            item.ProductNAV = AccountInfo.ExchGroup.Nav.begin_evalu_nav_asset;
                            if (item.FloatPrice < 0.000001)
                            {
                                CalcQty = 0;
                            }
                        }
                        else if (curChange.QtyTypeInfo.Qty_type == (int)BasketStrategyNumTypeEnum.ProductFundShare)
                        {
                            // Same sizing, based on the product's nav_asset.
                            CalcQty = (long)(AccountInfo.Product.Nav.nav_asset * item.DiscountCoeffi * curChange.Volume / 100 / MainAmt);
                            item.ProductNAV = AccountInfo.Product.Nav.nav_asset;
                            if (item.FloatPrice < 0.000001)
                            {
                                CalcQty = 0;
                            }
                        }
                        else if (curChange.QtyTypeInfo.Qty_type == (int)BasketStrategyNumTypeEnum.SellerPosition)//卖方持仓
                        {
                            // SellerPosition looks up the stock position of this account and sell
                            // code, at either dimension, and takes Volume percent of its
                            // command-available or order-available quantity. If no position is
                            // found, CalcQty stays 0.
                            var pinfo = DC.PosiDC.Ins.StockPosi.Find(o => o.Account.Product.No == AccountInfo.Product.No && o.Account.ExchGroup.No == AccountInfo.ExchGroup.No && o.Account.AssetAccount.No == AccountInfo.AssetAccount.No && o.codeNo == curChange.SellStockCodeInfo.StockCodeNo);
                            if (pinfo != null)
                            {
                                if (IsComm)
                                {
                                    CalcQty = (long)(pinfo.CommAvailableQty * curChange.Volume / 100);
                                    item.Availableamt = pinfo.CommAvailableQty;
                                }
                                else
                                {
                                    CalcQty = (long)(pinfo.OrderAvailableQty * curChange.Volume / 100);
                                    item.Availableamt = pinfo.OrderAvailableQty;
                                }
                            }
                            if (item.FloatPrice < 0.000001)
                            {
                                CalcQty = 0;
                            }
                        }
                        else if (curChange.QtyTypeInfo.Qty_type == (int)BasketStrategyNumTypeEnum.T2Position)//T2持仓
                        {
                            var pinfo = DC.PosiDC.Ins.StockPosi.Find(o => o.Account.Product.No == AccountInfo.Product.No && o.Account.ExchGroup.No == AccountInfo.ExchGroup.No && o.Account.AssetAccount.No == AccountInfo.AssetAccount.No && o.codeNo == curChange.SellStockCodeInfo.StockCodeNo);
                            if (pinfo != null)
                            {
                                // T2Position takes Volume percent of the looked-up position's
                                // BeginQty. For example, 8000 at Volume 50 gives 4000.
                                CalcQty = (long)(pinfo.BeginQty * curChange.Volume / 100);
                                item.Availableamt = pinfo.BeginQty;
                            }
                            if (item.FloatPrice < 0.000001)
                            {
                                CalcQty = 0;
                            }
                        }
                        else if (curChange.QtyTypeInfo.Qty_type == (int)BasketStrategyNumTypeEnum.AssetChange)
                        {
                            // AssetChange spends Volume percent of the product's change value from
                            // ProductAssetChangeDC, divided by MainAmt.
                            CalcQty = (long)(DC.ProductAssetChangeDC.Ins.GetChangeValueByProductNo(item.Product_No) * curChange.Volume / 100 / MainAmt);
                            if (item.FloatPrice < 0.000001)
                            {
                                CalcQty = 0;
                            }
                        }
                        // Each row's quantity is rounded on its own and then added, so two rows of
                        // 1200 each give CalcQty 2400. CurAmt keeps only this row's share for the
                        // buy-side calculation.
                        var roundCalcQty = RoundQty(CalcQty, item, AccountInfo);
                        item.CalcQty += roundCalcQty;
                        item.CalcAmt = item.CalcQty * item.LimtPrice;
                        item.CurAmt = roundCalcQty * item.LimtPrice;

                        // Non-margin accounts always sell. A margin account uses MarginTrade when
                        // IsDebtMarginBuy is set and LiabilityAmt is above 0, or when IsMarginBuy
                        // is set; in every other case it sells.
                        item.SetDir(item.AssetAccoType !=
        (int)AssetTypeEnum.MarginType ? (int)OrderDirectionEnum.Sell : (IsDebtMarginBuy ? (item.LiabilityAmt > 0 ? (int)TQOrderSubTypeEnum.MarginTrade : (int)OrderDirectionEnum.Sell) : (IsMarginBuy ? (int)TQOrderSubTypeEnum.MarginTrade : (int)OrderDirectionEnum.Sell))
        );


                        // When LimtPrice is below 0.000001, both amounts fall back to MainAmt, the
                        // snapped price times the rate.
                        if (item.LimtPrice < 0.000001)
                        {
                            item.CalcAmt = item.CalcQty * MainAmt;
                            item.CurAmt = roundCalcQty * MainAmt;
                        }
                        // The row's sell amount is recorded before CalcBuyQty runs, so that call
                        // can find this row in changeCurAmts.
                        changeCurAmts[curChange] = item.CurAmt;
                        CalcBuyQty(item);
                    }

                }
            }
            // With the filter on, the bound list is rebuilt so positions left with zero quantities
            // drop out at once.
            if (IsOnlyChangeCheck)
            {
                OnOrderSelect();
            }
            GridViewAggregateCaclEvent();
        }

        /// <summary>
        /// 计算
        /// </summary>
        /// <param name="item"></param>
        private void CalcBuyQty(CalcChangePosiInfo item)
        {
            // Rebuilds BuyInfos for every row linked to the position. DoCalc calls it after each
            // row, and the last call sees every row's amount in changeCurAmts.
            var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.Exchange_no, item.StockCode);
            AccountData AccountInfo = null;

            if (_dimension == 1)     // 证券持仓
            {
                AccountInfo = DC.AccountDC.Ins.FastFindFirst(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No));
            }
            else
            {
                AccountInfo = DC.AccountDC.Ins.Find(p => p.Product.No == item.Product_No);
            }
            item.AssetAccoType = AccountInfo.AssetAccount.Type;
            // 下面需计算买入数量
            if (data == null)
            {
                data = QuotationDataCenter.Instance.SyncRequestStockQuotation(item.Exchange_no, item.StockCode);
            }

            // A new list replaces the old one, so buy lines from earlier runs never add up.
            item.BuyInfos = new List<BuyInfo>();

            foreach (var curChange in item.ChangeCodeInfos)
            {
                var buyInfo = new BuyInfo();
                buyInfo.BuyStockName = curChange.BuyStockCodeInfo.StockName;
                buyInfo.BuyStockCode = curChange.BuyStockCodeInfo.StockCode;
                buyInfo.BuyStockCodeInfo = curChange.BuyStockCodeInfo;

                var buyStockData = QuotationDataCenter.Instance.GetLastQuotation(buyInfo.BuyStockCodeInfo.StockCodeNo, buyInfo.BuyStockCodeInfo.Exchange_no, buyInfo.BuyStockCodeInfo.StockCode);
                if (buyStockData == null)
                {
                    buyStockData = QuotationDataCenter.Instance.SyncRequestStockQuotation(buyInfo.BuyStockCodeInfo.Exchange_no, buyInfo.BuyStockCodeInfo.StockCode);
                }

                if (buyStockData != null)
                {
                    // The buy target's price uses the same rule as the sell side: NewPrice, or
                    // PrevClose when NewPrice is 0, divided by PriceUnit.
                    buyInfo.BuyLastPrice = (buyStockData.stockData.NewPrice == 0 ? (buyStockData.stockData.PrevClose) : (buyStockData.stockData.NewPrice)) / (double)buyStockData.stockData.PriceUnit;
                }
                if (IsComm)
                {
                    // In command mode the sell price is recomputed and clamped, and is written to
                    // item.FloatPrice without the tick or precision rounding from DoCalc.
                    var price = item.Last_price * (1 - AccountInfo.Product.CommNoLimitPriceRatio);
                    if (data != null)
                    {
                        if (item.Stock_type < 21 || item.Stock_type > 45)
                        {
                            if (price > data.stockData.UpPrice / (double)data.stockData.PriceUnit && data.stockData.UpPrice > 0)
                            {
                                price = data.stockData.UpPrice / (double)data.stockData.PriceUnit;
                            }
                            if (price < data.stockData.DownPrice / (double)data.stockData.PriceUnit && data.stockData.DownPrice > 0)
                            {
                                price = data.stockData.DownPrice / (double)data.stockData.PriceUnit;
                            }
                        }
                    }
                    item.FloatPrice = price;
                    // The buy price sits above the last price by the same ratio. For example, 10 ×
                    // 1.02 = 10.2; with an up limit of 10.1 it becomes 10.1. Stock types 21 to 45
                    // are left unclamped.
                    price = buyInfo.BuyLastPrice * (1 + AccountInfo.Product.CommNoLimitPriceRatio);
                    if (buyStockData != null)
                    {
                        if (buyInfo.BuyStockCodeInfo.StockType < 21 || buyInfo.BuyStockCodeInfo.StockType > 45)
                        {
                            if (price > buyStockData.stockData.UpPrice / (double)buyStockData.stockData.PriceUnit && buyStockData.stockData.UpPrice > 0)
                            {
                                price = buyStockData.stockData.UpPrice / (double)buyStockData.stockData.PriceUnit;
                            }
                            if (price < buyStockData.stockData.DownPrice / (double)buyStockData.stockData.PriceUnit && buyStockData.stockData.DownPrice > 0)
                            {
                                price = buyStockData.stockData.DownPrice / (double)buyStockData.stockData.PriceUnit;
                            }
                        }
                    }
                    buyInfo.BuyFloatPrice = price;
                }
                else
                {
                    item.FloatPrice = item.Last_price;
                    buyInfo.BuyFloatPrice = buyInfo.BuyLastPrice;
                }
                // The buy price is rounded with the buy stock's own tick band or Precision, not
                // the sell position's.
                if (buyInfo.BuyStockCodeInfo.Exchange_no == 3 || buyInfo.BuyStockCodeInfo.Exchange_no == 4)//交易所是港股交易所
                {
                    // The buy-side tick band is matched by price and stock type, as on the sell
                    // side.
                    var hkMinPrice = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o =>
                    o.begin_price <= buyInfo.BuyFloatPrice
                    && buyInfo.BuyFloatPrice < o.end_price
                    && buyInfo.BuyStockCodeInfo.StockType == o.stock_type);
                    float HKStepPrice;
                    if (hkMinPrice != null)
                    {
                        HKStepPrice = (float)hkMinPrice.step_price;
                    }
                    else
                    {
                        HKStepPrice = 0.001f;
                    }
                    int HKprecision = CalculateHelper.GetPrecision(HKStepPrice);
                    buyInfo.BuyFloatPrice = CalculateHelper.GetHKPrice(buyInfo.BuyFloatPrice, HKStepPrice, HKprecision);
                }
                else
                {
                    buyInfo.BuyFloatPrice = Math.Round(buyInfo.BuyFloatPrice, buyInfo.BuyStockCodeInfo.Precision);
                }


                // MainAmt is the cost of one buy share in the account's currency terms, given by
                // the buy price times the rate for the buy exchange and currency.
                double HK_Rate = DC.HKRateDC.Ins.GetRate(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No), buyInfo.BuyStockCodeInfo.Exchange_no, (int)OrderDirectionEnum.Sell, buyInfo.BuyStockCodeInfo.CurrencyType);
                double MainAmt = buyInfo.BuyFloatPrice * HK_Rate;

                double CalcQty = 0;
                // A zero MainAmt gives a buy quantity of 0, which avoids dividing by zero.
                if (MainAmt == 0)
                {
                    CalcQty = 0;
                }
                else
                {
                    double curAmt;
                    // The buy quantity is the row's sell amount divided by the unit cost. For
                    // example, 50000 / 25 gives 2000 before rounding. If the row has no entry yet,
                    // the position's current CurAmt is used.
                    CalcQty = (changeCurAmts.TryGetValue(curChange, out curAmt) ? curAmt : item.CurAmt) / MainAmt;

                }
                // Rounding follows the buy-side lot rules. BuyAmt is then taken from the rounded
                // quantity, so it can differ slightly from the sell amount.
                CalcQty = RoundBuyQty(item, CalcQty, buyInfo.BuyStockCodeInfo);

                buyInfo.BuyQty = CalcQty;
                buyInfo.BuyAmt = CalcQty * MainAmt;
                item.BuyInfos.Add(buyInfo);
            }

            var buyStockCodes = item.BuyInfos.Select(x => x.BuyStockCode);
            var buyStockNames = item.BuyInfos.Select(x => x.BuyStockName);
            var buyStockQties = item.BuyInfos.Select(x => x.BuyQty);
            // Multiple buy targets are shown joined with ";". For example, two rows give codes
            // "A;B" and quantities such as "2000;300", in the same order as ChangeCodeInfos.
            item.BuyStockCode = string.Join(";", buyStockCodes);
            item.BuyStockName = string.Join(";", buyStockNames);
            item.BuyQty = string.Join(";", buyStockQties);

            // If there are no buy lines, BuyAmt is left unchanged; DoCalc has already set it to 0
            // for linked positions.
            if (item.BuyInfos != null && item.BuyInfos.Count > 0)
            {
                item.BuyAmt = item.BuyInfos.Sum(x => x.BuyAmt);
            }
        }

        /// <summary>
        /// 可用量约整
        /// </summary>
        /// <param name="orderQty"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private long RoundQty(long orderQty, CalcChangePosiInfo item, AccountData account)
        {
            var configType = (ConfigType)1999;
            // The odd-lot policy comes from "sell_zero_deal" under config type 1999, with 0 as the
            // default. Buy rounds to the nearest lot, Sell rounds up, and any other value
            // truncates.
            var zeroDeal = ConfigCenter.Instance.GetConfigInt(configType, "sell_zero_deal", 0);

            if (IsComm)
            {
                long roundCalcQty = orderQty;
                bool isOutCmdPosi = true;
                account.Product.CheckValidCommandPosi(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
                // A quantity at or above what is available is cut to the full available quantity,
                // except for RedemptionFund. For example, a request of 6000 against 5034 available
                // becomes 5034.
                if (roundCalcQty >= item.Command_available_qty & isOutCmdPosi && item.Dir != (int)OrderDirectionEnum.RedemptionFund)
                {
                    // 如果超过可用数量，就输入全部可用
                    // 兼容出可交易区余额
                    roundCalcQty = (long)item.Command_available_qty;
                }
                // STAR market codes follow the single-order minimum KCBMin_Qty instead of lot
                // multiples.
                if (ContractCodeCenter.IsSTARMarketCode(item.Exchange_no, item.StockCode))
                {
                    // When the whole available quantity is below the minimum, Buy and Sell
                    // policies take all of it and the default gives 0. For example, 150 available
                    // with a minimum of 200 gives 150 or 0.
                    if (item.Command_available_qty < item.KCBMin_Qty)
                    {
                        if (zeroDeal == (int)ZeroDealEnum.Buy || zeroDeal == (int)ZeroDealEnum.Sell)
                        {
                            roundCalcQty = Convert.ToInt64(item.Command_available_qty);
                        }
                        else
                        {
                            roundCalcQty = 0;
                        }
                    }
                    else
                    {
                        if (roundCalcQty >= item.KCBMin_Qty)
                        {
                            //超过单笔最小申报数量，OK
                        }
                        else
                        {
                            if (zeroDeal == (int)ZeroDealEnum.Buy)
                            {
                                // Buy rounds to the nearest minimum using banker's rounding. For
                                // example, 130 / 200 = 0.65 gives 200, while 100 / 200 = 0.5
                                // rounds to even and gives 0.
                                roundCalcQty = (long)Math.Round((roundCalcQty * 1.0) / (item.KCBMin_Qty * 1.0), MidpointRounding.ToEven) * item.KCBMin_Qty;
                            }
                            else if (zeroDeal == (int)ZeroDealEnum.Sell)
                            {
                                roundCalcQty = item.KCBMin_Qty;
                            }
                            else
                            {
                                roundCalcQty = 0;
                            }
                        }
                    }
                }
                else
                if (Math.Abs(orderQty % item.Min_Qty) != Math.Abs(item.Command_available_qty % item.Min_Qty))
                {
                    // Outside the STAR market, rounding happens only when the requested quantity's
                    // odd lot differs from the available quantity's odd lot. For example, 1234
                    // against 5034 available (34 and 34) is kept as is, while 1234 against 5000
                    // becomes 1200 under Buy, 1300 under Sell and 1200 by default. The check uses
                    // the unclamped request.
                    if (zeroDeal == (int)ZeroDealEnum.Buy)
                    {
                        roundCalcQty = (long)Math.Round(orderQty / (double)item.Min_Qty, MidpointRounding.ToEven) * item.Min_Qty;
                        if ((roundCalcQty - item.Command_available_qty > 0.000001) & isOutCmdPosi)
                        {
                            roundCalcQty = (long)item.Command_available_qty;
                        }
                        // A leftover smaller than one lot is swallowed. For example, 1200 out of
                        // 1250 available leaves 50 < 100, so the result becomes 1250.
                        if ((item.Command_available_qty - roundCalcQty > 0.000001) && (item.Command_available_qty - roundCalcQty < item.Min_Qty))
                        {
                            roundCalcQty = (long)item.Command_available_qty;
                        }
                    }
                    else if (zeroDeal == (int)ZeroDealEnum.Sell)
                    {
                        roundCalcQty = (long)Math.Ceiling(orderQty / (double)item.Min_Qty) * item.Min_Qty;
                        if ((roundCalcQty - item.Command_available_qty > 0.000001) & isOutCmdPosi)
                        {
                            roundCalcQty = (long)item.Command_available_qty;
                        }
                        if ((item.Command_available_qty - roundCalcQty > 0.000001) && (item.Command_available_qty - roundCalcQty < item.Min_Qty))
                        {
                            roundCalcQty = (long)item.Command_available_qty;
                        }
                    }
                    else
                    {
                        // The default truncates the possibly clamped value. For example, 5034
                        // clamped from 6000 becomes 5000.
                        roundCalcQty = roundCalcQty / item.Min_Qty * item.Min_Qty;
                    }
                }
                return roundCalcQty;
            }
            else
            {
                // Order mode follows the same steps with Order_available_qty as the bound.
                long roundCalcQty = orderQty;

                if (roundCalcQty >= item.Order_available_qty && item.Dir != (int)OrderDirectionEnum.RedemptionFund)
                {
                    roundCalcQty = (long)item.Order_available_qty;
                }
                if (ContractCodeCenter.IsSTARMarketCode(item.Exchange_no, item.StockCode))
                {
                    if (item.Order_available_qty < item.KCBMin_Qty)
                    {
                        if (zeroDeal == (int)ZeroDealEnum.Buy || zeroDeal == (int)ZeroDealEnum.Sell)
                        {
                            roundCalcQty = Convert.ToInt64(item.Order_available_qty);
                        }
                        else
                        {
                            roundCalcQty = 0;
                        }
                    }
                    else
                    {
                        if (roundCalcQty >= item.KCBMin_Qty)
                        {
                            //超过单笔最小申报数量，OK
                        }
                        else
                        {
                            if (zeroDeal == (int)ZeroDealEnum.Buy)
                            {
                                roundCalcQty = (long)Math.Round((roundCalcQty * 1.0) / (item.KCBMin_Qty * 1.0), MidpointRounding.ToEven) * item.KCBMin_Qty;
                            }
                            else if (zeroDeal == (int)ZeroDealEnum.Sell)
                            {
                                roundCalcQty = item.KCBMin_Qty;
                            }
                            else
                            {
                                roundCalcQty = 0;
                            }
                        }
                    }
                }
                else
                if (Math.Abs(orderQty % item.Min_Qty) != Math.Abs(item.Order_available_qty % item.Min_Qty))
                {
                    if (zeroDeal == (int)ZeroDealEnum.Buy)
                    {
                        roundCalcQty = (long)Math.Round(orderQty / (double)item.Min_Qty, MidpointRounding.ToEven) * item.Min_Qty;
                        if ((roundCalcQty - item.Order_available_qty > 0.000001))
                        {
                            roundCalcQty = (long)item.Order_available_qty;
                        }
                        if ((item.Order_available_qty - roundCalcQty > 0.000001) && (item.Order_available_qty - roundCalcQty < item.Min_Qty))
                        {
                            roundCalcQty = (long)item.Order_available_qty;
                        }
                    }
                    else if (zeroDeal == (int)ZeroDealEnum.Sell)
                    {
                        roundCalcQty = (long)Math.Ceiling(orderQty / (double)item.Min_Qty) * item.Min_Qty;
                        if ((roundCalcQty - item.Order_available_qty > 0.000001))
                        {
                            roundCalcQty = (long)item.Order_available_qty;
                        }
                        if ((item.Order_available_qty - roundCalcQty > 0.000001) && (item.Order_available_qty - roundCalcQty < item.Min_Qty))
                        {
                            roundCalcQty = (long)item.Order_available_qty;
                        }
                    }
                    else
                    {
                        roundCalcQty = roundCalcQty / item.Min_Qty * item.Min_Qty;
                    }
                }
                return roundCalcQty;
            }
        }

        /// <summary>
        /// Buy-side rounding. The config key "buy_zero_deal" picks the lot policy. The STAR check
        /// looks at the buy stock and applies only when qty is below its minimum quantity.
        /// </summary>
        private double RoundBuyQty(CalcChangePosiInfo item, double qty, StockCodeInfo buyStockCodeInfo)
        {
            var configType = (ConfigType)1999;
            var zeroDeal = ConfigCenter.Instance.GetConfigInt(configType, "buy_zero_deal", 0);
            // 科创板处理
            if (ContractCodeCenter.IsSTARMarketCode(buyStockCodeInfo.Exchange_no, buyStockCodeInfo.StockCode))
            {
                // The STAR minimum is the buy stock's MinQty, or 200 when that is 0. For example,
                // qty 150 gives 200 under Sell, Round(0.75) × 200 = 200 under Buy, and 0
                // otherwise; qty 100 under Buy rounds 0.5 to even and gives 0.
                int minUnit = buyStockCodeInfo.MinQty != 0 ? (int)buyStockCodeInfo.MinQty : 200;
                if (qty < minUnit)
                {
                    if (zeroDeal == (int)ZeroDealEnum.Sell)
                    {
                        return qty > 0 ? minUnit : 0;
                    }
                    else if (zeroDeal == (int)ZeroDealEnum.Buy)
                    {
                        return (long)Math.Round(qty * 1.0 / minUnit, MidpointRounding.ToEven) * minUnit;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            // 非科创板处理
            //买入标的最小交易单位
            int stockMinUnit = buyStockCodeInfo.MinUnit == 0 ? 100 : buyStockCodeInfo.MinUnit;

            // For example, 1234.5 with a lot of 100 gives 1200 under Buy, 1300 under Sell and 1200
            // by default.
            if (zeroDeal == (int)ZeroDealEnum.Buy)
            {
                return (long)Math.Round(qty / stockMinUnit, MidpointRounding.ToEven) * stockMinUnit;
            }
            else if (zeroDeal == (int)ZeroDealEnum.Sell)
            {
                return (long)Math.Ceiling(qty / stockMinUnit) * stockMinUnit;
            }
            else
            {
                return (long)(qty / stockMinUnit) * stockMinUnit;
            }
        }

        #endregion

        ICommand addNewChangeCommand;
        public ICommand AddNewChangeCommand
        {
            get
            {
                if (addNewChangeCommand == null)
                {
                    addNewChangeCommand = new DelegateCommand(DoAddNewChange);
                }
                return addNewChangeCommand;
            }
        }

        /// <summary>
        /// Adds an empty row with no sell code, wired the same way as rows from SetChangeInfo. It
        /// takes part in PosiCalc only once the user fills in its codes, strategy and volume.
        /// </summary>
        void DoAddNewChange()
        {
            ChangeStockInfo change = new ChangeStockInfo(_dimension);
            change.DoOKEventArg += PosiCalc;
            change.OnCanBringInStockCodeChanged += OnCanBringInStockCodeChanged;
            change.OnLinkedValueChanged += OnLinkedValueChanged;
            ChangeStockList.Add(change);
        }

        ICommand holdOKCommand;
        public ICommand HoldOKCommand
        {
            get
            {
                if (holdOKCommand == null)
                {
                    holdOKCommand = new DelegateCommand(PosiOk);
                }
                return holdOKCommand;
            }
        }

        bool isLinkChanging = false;
        /// <summary>
        /// When "IsSwitchLinkModify" is on, a change to one row's strategy or volume is copied to
        /// every row. A strategy is copied only to rows whose QtyTypeInfos contain the same
        /// Qty_type. The flag makes calls that arrive while copying is under way return at once.
        /// </summary>
        void OnLinkedValueChanged(ChangeStockInfo change, bool isQtyInfoChanged)
        {
            if (ConfigCenter.Instance.GetConfigBool(_configType, "IsSwitchLinkModify", false))
            {
                if (isLinkChanging)
                {
                    return;
                }
                isLinkChanging = true;
                if (isQtyInfoChanged)
                {
                    int qtyType = change.QtyTypeInfo.Qty_type;
                    foreach (var item in ChangeStockList)
                    {
                        var info = item.QtyTypeInfos.FirstOrDefault(x => x.Qty_type == qtyType);
                        if (info != null)
                        {
                            item.QtyTypeInfo = info;
                        }
                    }
                }
                else
                {
                    foreach (var item in ChangeStockList)
                    {
                        item.Volume = change.Volume;
                    }
                }
                isLinkChanging = false;
            }
        }

        bool isCanBringChanging = false;
        /// <summary>
        /// Keeps at most one row with CanBringInStockCode set: every other row is cleared. The flag
        /// ignores the events those clears raise.
        /// </summary>
        void OnCanBringInStockCodeChanged(ChangeStockInfo info)
        {
            if (isCanBringChanging)
            {
                return;
            }
            isCanBringChanging = true;
            foreach (var item in ChangeStockList)
            {
                if (item != info)
                {
                    item.CanBringInStockCode = false;
                }
            }
            isCanBringChanging = false;
        }

        /// <summary>
        /// A position click fills the buy code of the first row that has bring-in enabled. The code
        /// is looked up in BasketDatasCenter by StockCode text alone, and nothing happens if no row
        /// is enabled or no code matches.
        /// </summary>
        public void OnStockClickTrigger(CalcChangePosiInfo info)
        {
            var target = ChangeStockList.FirstOrDefault(x => x.CanBringInStockCode);
            if (target != null)
            {
                var stockCode = BasketDatasCenter.Instance.AllStockCodeInfos.FirstOrDefault(x => x.StockCode == info.StockCode);
                if (stockCode != null)
                {
                    target.BuyStockCodeInfo = stockCode;
                }
            }
        }

        void PosiOk()
        {
            // Starts at true, so the window closes when no check asks the user anything.
            bool? dialogResult = true;
            if (accounts == null || accounts.Count == 0)//账户为空的校验
            {
                string message = "请先选择账户";
                dialogResult = Confirm(message);
            }
            else
            {

                #region 仓位数量校验
                // Selected, visible rows with a positive sell quantity are checked against the
                // available quantity for the current mode. The first one over the limit alerts and
                // stops without closing.
                var vd = PositionInfos.Intersect(FiliterPosiItems).Where(p => p.CalcQty > 0.000001 && p.IsSelect).ToList();
                if (vd != null && vd.Count > 0)
                {
                    foreach (var item in vd)
                    {
                        bool isOutOfRange = false;
                        if (IsComm)
                        {
                            if (item.CalcQty > item.Command_available_qty)
                            {
                                isOutOfRange = true;
                            }
                        }
                        else
                        {
                            if (item.CalcQty > item.Order_available_qty)
                            {
                                isOutOfRange = true;
                            }
                        }
                        if (isOutOfRange)
                        {
                            Alert(string.Format("证券代码:{0},卖出数量超过持仓数量，请重新输入", item.StockCode));
                            return;
                        }
                    }
                }
                #endregion 仓位数量校验

                // For example, 10 selected rows of which 3 have a zero sell quantity or buy total
                // give "选中10条记录，7条…，3条…", and the user confirms whether to go on.
                int PassCount = PositionInfos.Intersect(FiliterPosiItems).Where(p => p.IsSelect).Count();
                int GeneratedCount = PositionInfos.Intersect(FiliterPosiItems).Where(p => (p.CalcQty < 0.000001 || p.BuyQtyTotal < 0.000001) && p.IsSelect).Count();
                if (GeneratedCount > 0)
                {
                    string message = string.Format("选中{0:N0}条记录，{1:N0}条记录生成数量大于0，{2:N0}条记录生成数量为0，是否继续生成？", PassCount, PassCount - GeneratedCount, GeneratedCount);
                    dialogResult = Confirm(message);
                }
                else if (GeneratedCount == 0)
                {
                    // With no zero rows, the user is still asked to confirm when the visible sell
                    // total or buy total sums to zero; this also covers the case where nothing is
                    // selected.
                    if (PositionInfos.Intersect(FiliterPosiItems).Sum(p => p.CalcQty) < 0.000001 | PositionInfos.Intersect(FiliterPosiItems).Sum(p => p.BuyQtyTotal) < 0.000001)
                    {
                        string message = IsComm ? "指令" : "订单";
                        dialogResult = Confirm("生成的" + message + "数量为0，是否继续生成");
                    }
                }
            }
            // Close(true) runs only on an explicit true, so a cancelled or dismissed confirmation
            // keeps the window open.
            if (dialogResult == true)//表示有仓位为0/账户为空，再次确定
            {
                Close(true);
            }
        }
        /// <summary>
        /// Selected rows that are also visible in the grid, in PositionInfos order.
        /// </summary>
        public List<CalcChangePosiInfo> GetList()
        {
            return PositionInfos.Intersect(FiliterPosiItems).Where(p => p.IsSelect).ToList();
        }

        /// <summary>
        /// A position with both a buy total and a sell quantity above 0 yields two entries, its buy
        /// command first and then its sell command. Other selected rows produce nothing.
        /// </summary>
        public List<ProductSwitchInfo> GetSwitchList()
        {
            List<ProductSwitchInfo> ret = new List<ProductSwitchInfo>();

            foreach (var item in PositionInfos.Intersect(FiliterPosiItems).Where(p => p.IsSelect))
            {
                //存在换股买入信息 and 卖出数量大于0
                if (item.BuyQtyTotal > 0 && item.CalcQty > 0)
                {
                    if (item.BuyQtyTotal >= 0)
                    {
                        ProductSwitchInfo buy = item.ConvertoBuyCommand(_dimension);
                        ret.Add(buy);
                    }
                    if (item.CalcQty >= 0)
                    {
                        ProductSwitchInfo sell = item.ConvertoSellCommand(_dimension);
                        ret.Add(sell);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Must be called before selection, OK or export work on anything, since FiliterPosiItems
        /// and the column and export commands read the grid set here.
        /// </summary>
        public void SetChangeRadGridView(string positionViewName, Telerik.Windows.Controls.RadGridView positionGrid)
        {
            this.positionGridName = positionViewName;
            this.positionGridView = positionGrid;
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField(positionGridName, positionGridView);
        }

        #region 仓位设置，导出等

        /// <summary>
        /// 仓位区gridViewPosition列设置
        /// </summary>
        ICommand positionCustomColumnsCommand;
        public ICommand PositionCustomColumnsCommand
        {
            get { return positionCustomColumnsCommand ?? (positionCustomColumnsCommand = new DelegateCommand(DoPositionCustomColumn)); }
        }

        private void DoPositionCustomColumn()
        {
            // Opens the column settings dialog for the same grid name and grid that
            // SetChangeRadGridView registered.
            var viewModel = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel(positionGridName, positionGridView);
            ShowDialog<WELVAVEX.Client.SetParamDlg.GridParamDlgView>(viewModel);
        }

        /// <summary>
        /// 仓位区gridViewPosition导出
        /// </summary>
        ICommand positionExportDataCommand;
        public ICommand PositionExportDataCommand
        {
            get { return positionExportDataCommand ?? (positionExportDataCommand = new DelegateCommand(PositionExportData)); }
        }

        /// <summary>
        /// 仓位导出
        /// </summary>
        private void PositionExportData()
        {
            // Exports whatever positionGridView holds, with this view model passed as the export's
            // owner.
            var exportHelper = new GridViewExportHelper();
            exportHelper.Export(this.positionGridView, this);
        }
        #endregion

        /// <summary>
        /// Copies the settings from InitParam, then loads positions at once. An empty account list
        /// leaves the grid empty until LoadAccount is called.
        /// </summary>
        public SwitchCreateChangeListViewModel(SwitchInitParam InitParam)
        {
            _dimension = InitParam.Dimension;
            ShowBtn = InitParam.IsShowBtn;
            _configType = InitParam.ConfigType;
            _clientType = InitParam.ClientType;
            IsComm = InitParam.IsCommand;
            accounts = InitParam.Accounts;
            InitPosition();
        }

        /// <summary>
        /// Signature of GridViewAggregateCaclEvent; handlers take no arguments and read the view
        /// model's lists themselves.
        /// </summary>
        public delegate void GridViewAggregateCaclHandler();
    }
}
