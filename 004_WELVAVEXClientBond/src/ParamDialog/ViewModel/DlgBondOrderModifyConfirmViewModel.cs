/*
 * Lets the user review a set of orders, edit their new prices and confirm the modification.
 * ShowOrderInfos wraps each order in a ModifyOrderInfo that holds a callback to ChangeOthersPrice,
 * lists them sorted by product and selects all of them. Changing one order's price can then copy
 * that price to other orders, depending on the IsAllLinkPrice and IsLinkPrice flags. When the user
 * confirms, an optional configured check compares the money or position each account needs after
 * the change with what is available. Only if that check passes or is off does the dialog close
 * with true, after which the caller reads the result through GetNewOrderInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgBondOrderModifyConfirmViewModel : LDWindowViewModel
    {
        /// <summary>
        /// By default a price change is copied only to orders in the same direction and stock, not
        /// to every order.
        /// </summary>
        public DlgBondOrderModifyConfirmViewModel()
        {
            this.IsAllLinkPrice = false;
            this.IsLinkPrice = true;
        }
        #region 属性
        private bool isLinkPrice;
        /// <summary>
        /// 同向改价至其他委托
        /// </summary>
        public bool IsLinkPrice
        {
            get { return this.isLinkPrice; }
            set { this.SetProperty(ref this.isLinkPrice, value, () => this.IsLinkPrice); }
        }
        private bool _isAllLinkPrice;

        /// <summary>
        /// Copies one order's new price to every listed order; in ChangeOthersPrice it takes
        /// precedence over IsLinkPrice.
        /// </summary>
        public bool IsAllLinkPrice
        {
            get { return _isAllLinkPrice; }
            set { this.SetProperty(ref this._isAllLinkPrice ,value, () =>this.IsAllLinkPrice); }
        }

        private int totalCount;
        /// <summary>
        /// Set from the total passed to ShowOrderInfos, not counted from the listed orders.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set { this.SetProperty(ref totalCount, value, () => this.TotalCount); }
        }
        #region Reject事件
        public ObservableCollection<ModifyOrderInfo> StockOrderHints
        {
            get { return stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value, () => this.StockOrderHints); }
        }
        private ObservableCollection<ModifyOrderInfo> stockOrderHints = new ObservableCollection<ModifyOrderInfo>();
        /// <summary>
        /// Has no setter, so items are only added to or removed from this one instance;
        /// ShowOrderInfos adds every listed order to it.
        /// </summary>
        public ObservableCollection<ModifyOrderInfo> SelectedItems
        {
            get { return this.selectedItems; }
        }

        private ObservableCollection<ModifyOrderInfo> selectedItems = new ObservableCollection<ModifyOrderInfo>();
        #endregion
        #endregion
        #region 方法
        // 确认
        public DelegateCommand ConfirmCommand
        {
            // Each read builds a new DelegateCommand bound to DoConfirm.
            get { return new DelegateCommand(this.DoConfirm); }
        }
        private void DoConfirm()
        {
            string msg = "";
            // The check runs only when the OtherSetting flag "IsModifyOrderAvaiCheck" is true
            // (default false); if it fails, the joined message is shown and the dialog stays open.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.OtherSetting, "IsModifyOrderAvaiCheck", false)
                && !this.CheckAvail(out msg))
            {
                this.Alert(msg);
                return;
            }
            this.Close(true);
        }

        /// <summary>
        /// Returns a new list, so later changes to the selection do not alter the list that was
        /// returned.
        /// </summary>
        public List<ModifyOrderInfo> GetNewOrderInfo()
        {
            return this.SelectedItems.ToList();
        }
        public void ShowOrderInfos(List<OrderInfoRsp> orderInfos, int Total)
        {
            StockOrderHints.Clear();
            var mordList = new List<ModifyOrderInfo>();
            foreach (var v in orderInfos)
            {
                // Each wrapper gets ChangeOthersPrice as its callback, which is how editing one
                // order's price reaches the link logic below.
                var mord = new ModifyOrderInfo(v, pr => this.ChangeOthersPrice(pr));
                mordList.Add(mord);
                mord.IsChangeOthers = true;
            }
            this.TotalCount = Total;
            this.StockOrderHints = new ObservableCollection<ModifyOrderInfo>(from p in mordList orderby p.Product_No select p);

            // Every listed order starts out selected, so with no user action all of them are part
            // of the check and the result.
            foreach (var selItem in StockOrderHints)
            {
                this.selectedItems.Add(selItem);
            }

            DataCenter.OperatorManager.Instance.GetOperatorInfo();
        }

        /// <summary>
        /// 改价 提供 编辑中委托界面的改价联动
        /// </summary>
        /// <param name="newprice"></param>
        public void ChangeOthersPrice(ModifyOrderInfo newprice)
        {
            // A price change on an order that is not selected is not passed on to other orders.
            if (!(this.SelectedItems.Contains(newprice))) return;
            // 是否改全部
            if (IsAllLinkPrice)
            {
                // This branch also writes to the edited order itself and ignores the selection, so
                // unselected orders take the price as well.
                foreach (var item in this.StockOrderHints)
                {
                    item.IsChangeOthers = false;
                    item.NewOrderPrice = newprice.NewOrderPrice;
                    item.IsChangeOthers = true;
                }
            }

            // 连动
            else if (IsLinkPrice)
            {
                foreach (var item in this.StockOrderHints)
                {
                    // Example: editing a buy order for code X updates the other buy orders for X
                    // and leaves sell orders for X and buy orders for other codes unchanged.
                    if (item != newprice && item.Direction == newprice.Direction && item.StockCode == newprice.StockCode)
                    {
                        // The target's IsChangeOthers is false while its price is written and true
                        // again afterwards, the same value ShowOrderInfos gives each item.
                        item.IsChangeOthers = false;
                        item.NewOrderPrice = newprice.NewOrderPrice;
                        item.IsChangeOthers = true;
                    }
                }
            }
            
        }

        private bool CheckAvail(out string errmsg)
        {
            string msg = "";
            // An empty selection fails at once with the message that at least one item must be
            // chosen.
            if (this.SelectedItems == null || this.SelectedItems.Count <= 0) msg = "需至少选中一项";
            if (!string.IsNullOrWhiteSpace(msg))
            {
                errmsg = msg;
                return false;
            }
            List<string> res = new List<string>();
            // Orders are grouped by the account they belong to (product, exchange group, asset
            // account), so each account is checked once.
            var accoGroups = this.SelectedItems.Where(o => o != null)
                                               .Select(o => o.GetAccount())
                                               .GroupBy(o => new { o.Product_No, o.Exch_group_No, o.AssetAccoNo })
                                               .ToList();
            if (accoGroups != null && accoGroups.Count() > 0)
            {
                foreach (var accoGroup in accoGroups)
                {
                    var acco = accoGroup.First();
                    // Each check receives the full selection and filters it down to the orders of
                    // the current account itself.
                    string buyStockMsg = this.CheckAvailBuyStock(this.SelectedItems.ToArray(), acco);
                    if (!string.IsNullOrWhiteSpace(buyStockMsg)) res.Add(buyStockMsg);
                    string buyHKMsg = this.CheckAvailBuyHK(this.SelectedItems.ToArray(), acco);
                    if (!string.IsNullOrWhiteSpace(buyHKMsg)) res.Add(buyHKMsg);
                    string sellMsg = this.CheckAvailSell(this.SelectedItems.ToArray(), acco);
                    if (!string.IsNullOrWhiteSpace(sellMsg)) res.Add(sellMsg);
                }
            }
            // Messages from all accounts and all three checks are joined with "、"; the check
            // passes only when there are none.
            msg = string.Join("、", res);
            errmsg = msg;
            return string.IsNullOrWhiteSpace(errmsg);
        }

        private string CheckAvailBuyStock(ModifyOrderInfo[] list, AccountModel acco)
        {
            // Selects this account's buy-side orders, meaning directions in PositiveOMDir, on
            // exchanges other than 3 and 4.
            var grp = from z in list
                      where
                       z.Product_No == acco.Product_No &&
                       z.Exch_group_No == acco.Exch_group_No &&
                       z.Asset_account_No == acco.AssetAccoNo &&
                       DirectionConst.PositiveOMDir.Contains(z.Direction) &&
                       z.Exchange_no != 3 && z.Exchange_no != 4
                      select z;
            if (grp == null && grp.Count() <= 0) return "";

            // Example: 100 at a new price of 10.5 plus 200 at 9 gives 1050 + 1800 = 2850.
            var limit = grp.Sum(o => o.ExpectOrderVolume * o.NewOrderPrice);
            if (limit == null || limit == 0) return "";


            // Adds back the value of the part of each order that is still open, at its current
            // limit price. Example: 100 open at 10 plus 150 of 200 still open at 9 gives 1000 +
            // 1350 = 2350.
            double availsell = grp.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded) * o.LimitPrice);
            // Continuing the example with Available 400: 2850 - (400 + 2350) = 100, which is above
            // the 0.0001 tolerance, so the message reports a shortfall of 100.0000 yuan.
            var lack = limit.Value - (acco.Available + availsell);
            if (lack > 0.0001)
            {
                return acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-可用不足，差" + lack.ToString("f4") + "元";
            }
            return "";
        }
        private string CheckAvailBuyHK(OrderInfo[] list, AccountModel acco)
        {
            List<string> res = new List<string>();
            // These orders are checked against the account's capital record rather than
            // acco.Available; if no record is found, no message is produced.
            var cap = DataCenter.DC.AccountDC.Ins.FastFindFirst(new AccountKey(acco.Product_No, acco.AssetAccoNo, acco.Exch_group_No));
            if (cap == null) return "";
            // Selects buy-side orders on exchange 3 or 4, leaving out directions 5 through 8.
            var grp = from z in list
                      where
                       z.Product_No == acco.Product_No &&
                       z.Exch_group_No == acco.Exch_group_No &&
                       z.Asset_account_No == acco.AssetAccoNo &&
                       DirectionConst.PositiveOMDir.Contains(z.Direction) &&
                       z.Direction != 5 && z.Direction != 6 && z.Direction != 7 && z.Direction != 8 &&
                       (z.Exchange_no == 3 || z.Exchange_no == 4)
                      select z;
            if (grp == null || grp.Count() <= 0) return "";
            // New and old amounts are both converted with GetRMBPrice before they are compared
            // with HkAvailable.
            var limit = grp.Sum(o => o.ExpectOrderVolume * GetRMBPrice(new AccountKey(o.Product_No, o.Asset_account_No, o.Exchange_no), o.NewOrderPrice, o.Exchange_no, 1));
            if (limit == null) return "";
            double availsell = grp.Sum(o => GetRMBPrice(new AccountKey(o.Product_No, o.Asset_account_No, o.Exchange_no), o.LimitPrice, o.Exchange_no, 1) * (o.VolumeTotalOriginal - o.VolumeTraded));
            var lack = limit.Value - (cap.Capital.HkAvailable + availsell);//当前可买, 帐户分组的买入类
            if (lack > 0.0001)
            {
                res.Add(acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-可用不足，差" + lack.ToString("f4") + "元");
            }

            if (res != null && res.Count > 0)
                return string.Join("、", res);
            return "";
        }
        private double GetRMBPrice(AccountKey acco, double? price, int marketID = 3, int dir = 1)
        { 
            // A missing price counts as 0. The price is multiplied by the rate HKRateDC gives for
            // the key, market and direction; for example, 2.0 at a rate of 0.9 gives 1.8.
            if(!price.HasValue)
                price = 0;
            return (double)price.Value * DataCenter.DC.HKRateDC.Ins.GetRate(acco, marketID, dir);
        }
        private string CheckAvailSell(ModifyOrderInfo[] list, AccountModel acco)
        {
            // Sell-side orders, meaning directions outside PositiveOMDir, are grouped by stock,
            // because quantity is checked against each stock's position.
            var grp = from z in list
                      where
                       z.Product_No == acco.Product_No &&
                       z.Exch_group_No == acco.Exch_group_No &&
                       z.Asset_account_No == acco.AssetAccoNo &&
                       !DirectionConst.PositiveOMDir.Contains(z.Direction)
                      group z by new { z.StockCodeNo } into g
                      select g;

            if (grp == null && grp.Count() <= 0) return "";
            List<string> res = new List<string>();
            foreach (var gg in grp)
            {
                var limit = gg.Sum(o => o.ExpectOrderVolume);
                if (limit == null || limit <= 0) continue;

                // Example: new volume 500, and the order being changed has 300 with 100 traded, so
                // 200 is still open.
                double availsell = gg.Sum(o => o.VolumeTotalOriginal - o.VolumeTraded);
                var key = new StockPosiKey(acco.Product_No, acco.AssetAccoNo, acco.Exch_group_No, gg.First().StockCodeNo);

                // 可卖股数
                var ave = DataCenter.DC.PosiDC.Ins.StockPosi.FastFindFirst(key);

                if (ave == null) continue;

                // Continuing the example with OrderAvailableQty 250: 500 - (250 + 200) = 50. Any
                // positive shortfall counts here, with no tolerance, and stocks with no position
                // record are skipped.
                var lack = limit.Value - (ave.OrderAvailableQty + availsell);
                if (lack > 0)
                {
                    // The shortfall is cast to long, so any fractional part is dropped, and it is
                    // shown in the stock's quantity unit.
                    res.Add(acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-["+gg.First().StockCode+"]" + gg.First().StockName + "可用不足，差" + (long)lack + gg.First().Qty_Unit);
                }
            }
            if (res != null && res.Count > 0)
                return string.Join("、", res);

            return "";
        }

        #endregion

    }
}
