/*
 * Backs a dialog that changes the price and volume of several stock orders at once.
 * ShowOrderInfoRsps wraps each incoming order in a ModifyOrderInfo and hands it ChangeOthersPrice.
 * For exchanges 3 and 4 it also sets a price step from a tier lookup and a precision of 3. It then
 * publishes the rows sorted by product number. ChangeOthersPrice copies a price edited on a
 * selected row to other selected rows, according to the two link flags. ConfirmCommand runs
 * DoConfirm, which can first check available funds and positions per account group. It then closes
 * the dialog, or lists the order ids whose new volume is invalid.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;

namespace WELVAVEX.Client.GroupTrade.Dialog
{
    /// <summary>
    /// 证券批量改单
    /// </summary>
    public class StockGroupOrderModConfirmViewModel : LDWindowViewModel
    {
        #region 属性
        /// <summary>
        /// Used only when IsAllLinkPrice is false: a price edited on a selected row is then copied
        /// to other selected rows with the same direction and stock code. The constructor turns it
        /// on.
        /// </summary>
        public bool IsLinkPrice
        {
            get { return isLinkPrice; }
            set { SetProperty(ref isLinkPrice, value); }
        }

        /// <summary>
        /// When true, a price edited on a selected row is copied to every selected row, whatever
        /// its stock or direction, and IsLinkPrice is ignored.
        /// </summary>
        public bool IsAllLinkPrice
        {
            get { return _isAllLinkPrice; }
            set { SetProperty(ref _isAllLinkPrice, value); }
        }

        /// <summary>
        /// Taken from the Total argument of ShowOrderInfoRsps, not counted from the rows, so it can
        /// differ from StockOrderHints.Count.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set { SetProperty(ref totalCount, value); }
        }

        /// <summary>
        /// ShowOrderInfoRsps replaces this whole collection instead of refilling it, so SetProperty
        /// raises a change notification for the new instance.
        /// </summary>
        public ObservableCollection<ModifyOrderInfo> StockOrderHints
        {
            get { return stockOrderHints; }
            set { SetProperty(ref stockOrderHints, value); }
        }

        /// <summary>
        /// The shown code only reads this collection. Price linking and the availability checks use
        /// it, while CheckChange and GetNewOrderInfo use each row's IsSelected flag instead.
        /// </summary>
        public ObservableCollection<ModifyOrderInfo> SelectedItems
        {
            get { return selectedItems; }
        }
        #endregion

        #region 变量
        /// <summary>
        /// Orders on these two exchange numbers get a tiered price step and precision 3. Their buys
        /// are checked against Capital.HkAvailable after rate conversion.
        /// </summary>
        private const int HkExchangeNo = 3;
        private const int UsaExchangeNo = 4;
        private ObservableCollection<ModifyOrderInfo> stockOrderHints = new ObservableCollection<ModifyOrderInfo>();
        private ObservableCollection<ModifyOrderInfo> selectedItems = new ObservableCollection<ModifyOrderInfo>();
        /// <summary>
        /// Static, so loads into every instance of this view model are serialized by one lock.
        /// </summary>
        private static object orderLock = new object();
        private bool isLinkPrice;
        private bool _isAllLinkPrice;
        private int totalCount;
        #endregion

        #region 构造函数
        public StockGroupOrderModConfirmViewModel()
        {
            IsLinkPrice = true;
            IsAllLinkPrice = false;
        }
        #endregion

        #region 方法
        /// <summary>
        /// Each read builds a new command with no CanExecute, so it is always enabled.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(DoConfirm); }
        }

        /// <summary>
        /// 确认
        /// </summary>
        private void DoConfirm()
        {
            List<ModifyOrderInfo> lst = CheckChange();
            string msg = "";

            //新委托数量有效性检查
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.OptionSetting, "IsModifyOrderAvaiCheck", false))
            {
                // A funds or position shortfall alerts and returns before the volume check, so a
                // volume error is only reported once availability passes.
                if (!CheckAvail(out msg))
                {
                    Alert(msg);
                    return;
                }
            }
            if (lst.Count == 0)
            {
                // Closing with true happens only when no selected row breaks the volume rule.
                Close(true);
                return;
            }
            // Builds the list of invalid order ids joined by "、", e.g. ids 101 and 105 give
            // "101、105 新订单数量…". The dialog stays open so the user can correct them.
            msg = lst.FirstOrDefault().OrderId.ToString();
            for (int i = 1; i < lst.Count(); i++)
            {
                msg += "、" + lst[i].OrderId.ToString();
            }
            msg += " 新订单数量不能小于已成交数量或最小变动单位!";
            Alert(msg);
        }

        /// <summary>
        /// 检查修改项
        /// 1)	勾选
        /// 2)	数量不大于成交量，或未成交时小于最少委托数
        /// </summary>
        /// <returns></returns> 
        public List<ModifyOrderInfo> CheckChange()
        {
            List<ModifyOrderInfo> lst = new List<ModifyOrderInfo>();
            foreach (var item in StockOrderHints)
            {
                // Unselected rows are never flagged. With nothing traded and MinUnit 100, a new
                // volume of 50 is flagged. With 200 traded, a new volume of 200 is flagged and 300
                // passes. A new volume of 0 on an untraded order is also flagged, because 0 <= 0.
                if (item.IsSelected && ((item.VolumeTraded == 0 && item.NewOrderVolume < item.MinUnit) || item.NewOrderVolume <= item.VolumeTraded))
                {
                    lst.Add(item);
                }
            }
            return lst.ToList();
        }

        /// <summary>
        /// 获取修改项
        /// 1、勾选
        /// 2、数量 不为null 且大于0
        /// </summary>
        /// <returns></returns>
        public List<ModifyOrderInfo> GetNewOrderInfo()
        {
            // Applies none of CheckChange's volume rules, only selection and a positive new
            // volume.
            return StockOrderHints.Where(p => p.IsSelected && p.NewOrderVolume > 0).ToList();
        }

        /// <summary>
        /// 显示委托单
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        /// <param name="Total"></param>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps, int Total)
        {
            lock (orderLock)
            {
                // Clears the old collection before the replacement at the end of the lock, so the
                // old instance is left empty.
                StockOrderHints.Clear();
                List<ModifyOrderInfo> lst = new List<ModifyOrderInfo>();
                foreach (OrderInfoRsp item in orderInfoRsps)
                {
                    var info = new ModifyOrderInfo(item, ChangeOthersPrice);
                    if (info.Exchange_no == HkExchangeNo || info.Exchange_no == UsaExchangeNo)
                    {
                        // Picks the first tier whose half-open range [begin_price, end_price)
                        // holds the original limit price and whose stock type matches. With a tier
                        // of 10 to 20, a price of 10 matches and a price of 20 does not.
                        var dt = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= info.LimitPrice
                          && info.LimitPrice < o.end_price && info.StockType == o.stock_type);//获取最小变动价位
                        if (dt != null)
                        {
                            info.Step_price = dt.step_price;
                        }
                        else
                        {
                            // No matching tier falls back to a step of 0.001.
                            info.Step_price = 0.001;
                        }
                        info.Precision = 3;
                    }

                    lst.Add(info);
                    // ChangeOthersPrice clears this flag on a row while writing that row's price
                    // and sets it back afterwards.
                    info.IsChangeOthers = true;
                }
                TotalCount = Total;
                // OrderBy is stable, so rows with the same Product_No keep the order in which they
                // arrived.
                StockOrderHints = new ObservableCollection<ModifyOrderInfo>(lst.OrderBy(p => p.Product_No));
            }
        }

        /// <summary>
        /// 价格改变时，同时改变其他行
        /// 修改时：
        /// 1、列表未选中改价格，不联动
        /// 2、本行选中，下面跟着选中是否联动，根据[同价联动]是否联动；
        /// 3、选中[全部联动]则选中均联动
        /// </summary>
        /// <param name="newprice"></param>
        public void ChangeOthersPrice(ModifyOrderInfo newprice)
        {
            // Edits on rows outside SelectedItems never spread to other rows.
            if (!SelectedItems.Contains(newprice))
            {
                return;
            }
            if (IsAllLinkPrice)
            {
                // This loop also covers the edited row itself, which just gets its own price
                // written back.
                foreach (var item in SelectedItems)
                {
                    item.IsChangeOthers = false;
                    item.NewOrderPrice = newprice.NewOrderPrice;
                    item.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {
                foreach (var item in SelectedItems)
                {
                    // Skips the edited row and copies only to rows with the same direction and
                    // stock code.
                    if (item != newprice && item.Direction == newprice.Direction && item.StockCode == newprice.StockCode)
                    {
                        item.IsChangeOthers = false;
                        item.NewOrderPrice = newprice.NewOrderPrice;
                        item.IsChangeOthers = true;
                    }
                }
            }
        }

        /// <summary>
        /// Groups the selected rows by product, exchange group and asset account through
        /// GetAccount. It runs the stock-buy, HK-buy and sell checks once per group and joins their
        /// messages with "、". It returns true only when the joined message is blank.
        /// </summary>
        private bool CheckAvail(out string errmsg)
        {
            string msg = "";
            //未选中委托
            if (SelectedItems == null || SelectedItems.Count <= 0)
            {
                msg = "需至少选中一项";
            }

            //按产品、交易组、资产账户分组进行检查
            List<string> lst = new List<string>();
            var aoccounts = SelectedItems.Where(o => o != null).Select(o => o.GetAccount()).GroupBy(o => new
            {
                o.Product_No,
                o.Exch_group_No,
                o.AssetAccoNo
            }).ToList();
            if (aoccounts != null && aoccounts.Count() > 0)
            {
                foreach (var item in aoccounts)
                {
                    // The first account of each group stands for the whole group. Each check
                    // filters the full selection down to that account again.
                    AccountModel ac = item.First();
                    string buystock = CheckAvailBuyStock(SelectedItems.ToArray(), ac);
                    if (!string.IsNullOrWhiteSpace(buystock))
                    {
                        lst.Add(buystock);
                    }
                    string buyhk = CheckAvailBuyHK(SelectedItems.ToArray(), ac);
                    if (!string.IsNullOrWhiteSpace(buyhk))
                    {
                        lst.Add(buyhk);
                    }
                    string sell = CheckAvailSell(SelectedItems.ToArray(), ac);
                    if (!string.IsNullOrWhiteSpace(sell))
                    {
                        lst.Add(sell);
                    }
                }
            }
            msg = string.Join("、", lst);
            errmsg = msg;
            return string.IsNullOrWhiteSpace(errmsg);
        }

        /// <summary>
        /// 检查股基买入可用
        /// </summary>
        private string CheckAvailBuyStock(ModifyOrderInfo[] list, AccountModel acco)
        {
            //过滤选中的委托
            var temp = list.Where(z => z.Product_No == acco.Product_No && z.Exch_group_No == acco.Exch_group_No && z.Asset_account_No == acco.AssetAccoNo && DirectionConst.PositiveOMDir.Contains(z.Direction)
                        && (z.Exchange_no != HkExchangeNo && z.Exchange_no != UsaExchangeNo));
            // Covers buy-side directions on exchanges other than 3 and 4. No matching rows, or a
            // zero total, means no message.
            if (temp == null || temp.Count() <= 0)
            {
                return "";
            }
            var total = temp.Sum(o => o.ExpectOrderVolume * o.NewOrderPrice);
            if (total == null || total == 0)
            {
                return "";
            }
            // The frozen amount of the current orders (limit price × untraded volume) is added to
            // the available funds. For example: available 1000; an original order of 100 at 10
            // with nothing traded freezes 1000; a new value of 150 × 15 = 2250 gives d = 2250 −
            // 2000 = 250, reported as "差250.0000元".
            var totalfrz = temp.Sum(o => o.LimitPrice * (o.VolumeTotalOriginal - o.VolumeTraded));
            double d = (double)total - (acco.Available + totalfrz);
            // Shortfalls of 0.0001 or less are ignored.
            if (d > 0.0001)
            {
                return acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-可用不足，差" + d.ToString("f4") + "元";
            }
            return "";

        }

        /// <summary>
        /// 检查港股买入可用
        /// </summary>
        private string CheckAvailBuyHK(OrderInfo[] list, AccountModel acco)
        {
            List<string> lst = new List<string>();
            // If no account record exists for the key, the HK buy check reports nothing.
            AccountData acc = DC.AccountDC.Ins.FastFindFirst(new AccountKey(acco.Product_No, acco.AssetAccoNo, acco.Exch_group_No));
            if (acc == null)
            {
                return "";
            }
            //过滤选中的委托
            var temp = list.Where(z => z.Product_No == acco.Product_No && z.Exch_group_No == acco.Exch_group_No && z.Asset_account_No == acco.AssetAccoNo && DirectionConst.PositiveOMDir.Contains(z.Direction)
                        && z.Direction != (int)DirectionType.Dir5 && z.Direction != (int)DirectionType.Dir6 && z.Direction != (int)DirectionType.Dir7 && z.Direction != (int)DirectionType.Dir8
                        && (z.Exchange_no == HkExchangeNo || z.Exchange_no == UsaExchangeNo));
            // Covers buy-side directions other than Dir5–Dir8, on exchanges 3 and 4 only.
            if (temp != null && temp.Count() > 0)
            {
                // Both the new value and the frozen amount below are converted with GetRMBPrice
                // before they are compared with HkAvailable.
                var total = temp.Sum(o => o.ExpectOrderVolume * GetRMBPrice(new AccountKey(o.Product_No, o.Asset_account_No, o.Exch_group_No), o.NewOrderPrice, o.Exchange_no));
                if (total != null)
                {
                    var totalfrz = temp.Sum(o => GetRMBPrice(new AccountKey(o.Product_No, o.Asset_account_No, o.Exch_group_No), o.LimitPrice, o.Exchange_no) * (o.VolumeTotalOriginal - o.VolumeTraded));
                    double d = (double)total - (acc.Capital.HkAvailable + totalfrz);
                    if (d > 0.0001)
                    {
                        lst.Add(acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-可用不足，差" + d.ToString("f4") + "元");
                    }
                }
            }
            if (lst != null && lst.Count > 0)
            {
                return string.Join("、", lst);
            }
            return "";

        }

        /// <summary>
        /// A null price counts as 0. The result is price × the rate from HKRateDC for the account,
        /// market and direction, which defaults to market HkExchangeNo and direction 1.
        /// </summary>
        private double GetRMBPrice(AccountKey acco, double? price, int marketID = HkExchangeNo, int dir = 1)
        {
            if (price == null)
            {
                price = 0;
            }
            return (double)price * HKRateDC.Ins.GetRate(acco, marketID, dir);
        }

        /// <summary>
        /// 检查卖出可用
        /// </summary>
        private string CheckAvailSell(ModifyOrderInfo[] list, AccountModel acco)
        {
            //过滤选中的委托
            var temp = list.Where(z => z.Product_No == acco.Product_No && z.Exch_group_No == acco.Exch_group_No && z.Asset_account_No == acco.AssetAccoNo
                        && !DirectionConst.PositiveOMDir.Contains(z.Direction));

            //按股票分组
            var group = temp.GroupBy(o => o.StockCodeNo);
            // Sell-side rows are those whose direction is not in PositiveOMDir. They are checked
            // one stock at a time.
            if (group == null || group.Count() <= 0)
            {
                return "";
            }

            List<string> lst = new List<string>();
            foreach (var stocks in group)
            {
                // A stock whose expected volumes sum to zero or less is skipped.
                var total = stocks.Sum(o => o.ExpectOrderVolume);
                if (total > 0)
                {
                    // The untraded volume of the original orders counts as already frozen and is
                    // added to the available quantity.
                    var totalfrz = stocks.Sum(o => o.VolumeTotalOriginal - o.VolumeTraded);
                    int stockcode = stocks.First().StockCodeNo;
                    string stockname = stocks.First().StockName;
                    string stockcodestr = stocks.First().StockCode;
                    string qtyunit = stocks.First().Qty_Unit;
                    // With no position record for the stock, no message is produced for it.
                    var m = DC.PosiDC.Ins.StockPosi.FastFindFirst(new StockPosiKey(acco.Product_No, acco.AssetAccoNo, acco.Exch_group_No, stockcode));
                    if (m != null)
                    {
                        // For example, an available quantity of 300, an untraded original volume
                        // of 200 and an expected volume of 600 give d = 100. The message says
                        // "差100", followed by the stock's quantity unit.
                        double d = (double)total - (m.OrderAvailableQty + totalfrz);
                        if (d > 0)
                        {
                            // The cast to long drops any fractional part of the shortfall.
                            lst.Add(acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-[" + stockcodestr + "]" + stockname + "可用不足，差" + (long)d + qtyunit);
                        }
                    }
                }
            }
            // Messages for several stocks under one account are joined with "、".
            if (lst != null && lst.Count > 0)
            {
                return string.Join("、", lst);
            }
            return "";
        }
        #endregion
    }
}
