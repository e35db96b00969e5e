/*
 * Computes, for each account in a margin-trading multi-account instruction editor, the
 * order-quantity parameter, and manages the quantity-type shortcut properties.
 * ItemOrderQtyChanged2 first works out a price: the entered price, or one derived from the last
 * price and the account's limit ratio and clamped to the limit prices. It then uses the selected
 * quantity type intqtytype to turn the account's OrderQty into a money amount or a percentage of a
 * base value. GetNAVByQtyType supplies NAV-like bases and MarginLevelValue supplies margin levels.
 * Selecting a QtyTypeInfo reconfigures the volume input, records the type per direction in st and
 * resets Volume. InitKJParam loads the five shortcut percentages and their labels from
 * configuration.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;


namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    ///     融资融券多账户指令编辑器ViewModel
    /// </summary>
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// 订单数量变化带入参数
        /// </summary>
        public void ItemOrderQtyChanged2(object sender, AccountEventArg arg)
        {
            // Starts from the price field; the block below replaces it only when the Price
            // property is effectively zero and a contract is selected.
            var price = (double)this.price;
            var priceratio = ((Account)sender).Comm_No_Limit_Price_Ratio; //非指令限价单比例
            #region 单价计算处理

            if (SelectedContractCode != null)
            {
                //单价为空，采用非指令限价单方式计算单价
                if (Price < 0.00001)
                {
                    // Buy sides move the last price up by the ratio and every other side moves it
                    // down, rounded to the contract's precision. Example: LastPrice 10.00, ratio
                    // 0.02, precision 2: a buy gives 10.20 and a sell gives 9.80.
                    price = Math.Round(LastPrice * (1 + priceratio * (IsSelectBuy||IsCollateralSelectBuy ? 1 : -1)),SelectedContractCode.Precision);
                    if (IsSelectBuy||IsCollateralSelectBuy)
                    {

                        // A zero UpPrice means no limit is known, so no clamp applies. Example:
                        // 10.20 with UpPrice 10.15 becomes 10.15.
                        if (UpPrice != 0)//买入不触及涨跌停
                            price = Math.Min(price,UpPrice);
                    }
                    else if (IsSelectSell)
                    {
                        // The floor clamp applies only when IsSelectSell is set; a collateral sell
                        // keeps the unclamped price. Example: 9.80 with DownPrice 9.90 becomes
                        // 9.90.
                        if (DownPrice != 0) //卖出不触及跌停板
                            price = Math.Max(price,DownPrice);
                    }
                }
            }

            #endregion

            // Without a contract nothing is computed and QtyParameter keeps its previous value.
            if (SelectedContractCode == null)
                return;

            // Quantity types that match no case, such as 1, 14, 31 or 32, leave QtyParameter
            // untouched.
            switch (intqtytype)
            {
                // Gives the order value in units of 10,000, matching the 万元 unit that the
                // QtyTypeInfo setter shows for type 2. Example: 5,000 × 10.20 / 10000 = 5.1.
                case 2://$
                    ((Account)sender).QtyParameter = ((Account)sender).OrderQty * price/10000;
                    LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,计算单价" + price + "订单数量" + intqtytype + ":" + ((Account)sender).OrderQty);
                    break;
                // These types express the order as a percentage of the shares the base value could
                // buy at the price. Example: base 1,000,000 at price 10 affords 100,000 shares, so
                // OrderQty 5,000 gives 5.
                case 3://账户净值
                case 8:
                case 11:
                case 17:
                case 19:
                case 27:
                    {
                        // GetNAVByQtyType returns 0 for a type it does not map, which sends the
                        // calculation to the zero branch below.
                        var account = GetNAVByQtyType((Account)sender, intqtytype);
                        if ((isSelectBuy || IsCollateralSelectBuy) && price > 0 && account != 0)
                        {
                            ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) / (account / price);
                        }
                        else if ((isSelectSell || IsCollateralSelectSell) && price > 0 && account != 0)
                        {
                            ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) / (account / price);
                        }
                        else
                        {
                            ((Account)sender).QtyParameter = 0;
                        }
                        // The logged quantity is 100 × OrderQty, not the raw OrderQty logged by
                        // the other cases.
                        LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,账户净值" + account + "计算单价" + price + "订单数量" + intqtytype + ":" + 100 * ((Account)sender).OrderQty);
                    }
                    break;
                // Gives the order as a percentage of the current holding. Example: OrderQty 500
                // against Current_qty 2,000 gives 25.
                case 4://持仓数量
                    if (((Account)sender).Current_qty > 0.000001)
                    {
                        Account account = (Account)sender;
                        if (account.Current_qty != 0)
                            account.QtyParameter = (100 * account.OrderQty) / account.Current_qty;
                    }
                    else
                    {
                        ((Account)sender).QtyParameter = 0;
                    }
                    // Logged whether or not a value was computed, so the log also shows the
                    // holding that led to a zero.
                    LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,持仓数量" + ((Account)sender).Current_qty + "订单数量" + intqtytype + ":" + ((Account)sender).OrderQty);
                    break;
                // Buy sides measure the order against the shares AvailableCommand buys at the
                // price. Sell sides measure it against Command_available_qty.
                case 5://可用保证金
                    // For a buy, an AvailableCommand of 0 sets QtyParameter to 0, which avoids a
                    // division by zero.
                    if (price > 0 && (IsSelectBuy || IsCollateralSelectBuy))
                    {
                        ((Account)sender).QtyParameter = ((Account)sender).AvailableCommand != 0 ? (100 * ((Account)sender).OrderQty) / (((Account)sender).AvailableCommand / price) : 0;
                    }
                    else if (((Account)sender).Command_available_qty > 0)
                    {
                        // With no sell side selected, this branch writes nothing even when
                        // sellable quantity exists.
                        if (isSelectSell || IsCollateralSelectSell)
                        {
                            ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) / ((Account)sender).Command_available_qty;
                        }
                    }
                    // FreeMargin is logged for reference only; this case does not use it.
                    LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,可用保证金" + ((Account)sender).FreeMargin + "计算单价" + price + "可用资金" + ((Account)sender).AvailableCommand + "订单可用数量" + ((Account)sender).Command_available_qty + "订单数量" + intqtytype + ":" + ((Account)sender).OrderQty);
                    break;
                // Gives the order as a percentage of the opening quantity. Example: OrderQty 300
                // against Begin_qty 1,200 gives 25.
                case 7://期初数量
                    if (((Account)sender).Begin_qty > 0.000001)
                    {
                        if (((Account)sender).Begin_qty != 0)
                            ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) / ((Account)sender).Begin_qty;
                    }
                    else
                    {
                        ((Account)sender).QtyParameter = 0;
                    }
                    // Logged after either branch, with the opening quantity that was used.
                    LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,期初数量" + ((Account)sender).Begin_qty + "订单数量" + intqtytype + ":" + ((Account)sender).OrderQty);
                    break;
                // Same percentage-of-affordable-shares formula as types 3 and 8, but the result is
                // cast to long, so fractions are truncated. Example: base 2,000,000 at price 10
                // affords 200,000 shares; OrderQty 5,000 gives 2.5, stored as 2.
                case 9://期初估值净值
                    {
                        // Only a strictly positive base is used; zero or negative gives 0.
                        var bg_eva_nav = ((Account)sender).BeginEvaluNAVAsset;
                        if ((IsSelectBuy || IsCollateralSelectBuy) && price > 0 && bg_eva_nav > 0)
                        {
                            ((Account)sender).QtyParameter = (long)((100 * ((Account)sender).OrderQty) / (bg_eva_nav / price));
                        }
                        else if ((isSelectSell || IsCollateralSelectSell) && price > 0 && bg_eva_nav > 0)
                        {
                            ((Account)sender).QtyParameter = (long)((100.0 * ((Account)sender).OrderQty) / (bg_eva_nav / price));
                        }
                        else
                        {
                            ((Account)sender).QtyParameter = 0;
                        }
                        // Logs the opening evaluated NAV base and the price used.
                        LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,期初估值净值" + bg_eva_nav + "计算单价" + price + "订单数量" + intqtytype + ":" + ((Account)sender).OrderQty);
                    }
                    break;
                // Same truncating formula as type 9, using the product's previous-day evaluated
                // NAV as the base.
                case 10://产品昨日估值净值
                    {
                        var p_yes_navasset = ((Account)sender).PD_Begin_Evalu_Nav_Asset;
                        if ((IsSelectBuy || IsCollateralSelectBuy) && price > 0 && p_yes_navasset > 0)
                        {
                            ((Account)sender).QtyParameter = (long)((100 * ((Account)sender).OrderQty) / (p_yes_navasset / price));
                        }
                        else if ((isSelectSell || IsCollateralSelectSell) && price > 0 && p_yes_navasset > 0)
                        {
                            ((Account)sender).QtyParameter = (long)((100.0 * ((Account)sender).OrderQty) / (p_yes_navasset / price));
                        }
                        else
                        {
                            ((Account)sender).QtyParameter = 0;
                        }
                        // Logs the product NAV base and the price used.
                        LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,产品昨日估值净值" + p_yes_navasset + "计算单价" + price + "订单数量" + intqtytype + ":" + ((Account)sender).OrderQty);
                    }
                    break;
                // Free margin divided by the margin level gives buying power, and dividing that by
                // price gives shares. Example: FreeMargin 100,000 at level 0.5 gives 200,000; at
                // price 10 that is 20,000 shares, so OrderQty 2,000 gives 10.
                case 28://可用保证金比例
                    if (((Account)sender).FreeMargin > 0.000001 && price > 0)
                    {
                        ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) / (((Account)sender).FreeMargin / MarginLevelValue((Account)sender) / price);
                    }
                    else
                    {
                        ((Account)sender).QtyParameter = 0;
                    }
                    // Calls MarginLevelValue again to log the level the calculation used.
                    LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,可用保证金" + ((Account)sender).FreeMargin + "计算单价" + price + "保证金比例" + MarginLevelValue((Account)sender) + "订单数量" + intqtytype + ":" + ((Account)sender).OrderQty);
                    break;
                // Only plain buy and sell are tested here; collateral directions match neither
                // branch.
                case 12://融券负债
                    // A buy is measured against MarginDebt. Example: OrderQty 1,000 against
                    // MarginDebt 4,000 gives 25.
                    if (IsSelectBuy)
                    {
                        if (((Account)sender).MarginDebt > 0)
                        {
                            if (((Account)sender).MarginDebt != 0)
                                ((Account)sender).QtyParameter = (100 * ((Account)sender).OrderQty) /
                                                                 ((Account)sender).MarginDebt;
                        }
                        else
                        {
                            ((Account)sender).QtyParameter = 0;
                        }
                    }
                    else if (IsSelectSell)
                    {
                        // A sell uses FinancingLiabilities; a non-positive value gives 0.
                        if (((Account)sender).FinancingLiabilities > 0)
                        {
                            ((Account)sender).QtyParameter = (100.0 * ((Account)sender).OrderQty) /
                                                             ((Account)sender).FinancingLiabilities * price;
                        }
                        else
                        {
                            ((Account)sender).QtyParameter = 0;
                        }
                    }
                    // Logs both liability figures whichever side was used.
                    LogHelper.Logger.Debug("融资融券多账户指令目标计算aoq,融券负债" + ((Account)sender).MarginDebt + "融资负债" + ((Account)sender).FinancingLiabilities + "订单数量" + intqtytype + ":" +
                                           ((Account)sender).OrderQty);
                    break;
            }
        }

        /// <summary>
        /// 根据指令编辑数量类型获取账户净值
        /// </summary>
        public double GetNAVByQtyType(Account account, int QtyType)
        {
            // Maps the NAV-like quantity types used by ItemOrderQtyChanged2 to the matching
            // account value.
            switch (QtyType)
            {
                case 3://账户净值
                    return account.NAV;
                case 17://资产总额
                    return account.AllAsset;
                case 8://期初资产
                    return account.BeginNAV;
                case 11://产品净值
                    return account.ProductNAV;
                case 19://常规产品资产总额
                    return account.PdAllAsset;
                case 27://资产变动数量
                    // Type 27 is read from ProductAssetChangeDC by the account's product number,
                    // not from the account itself.
                    return ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.Product_No);
            }

            // Any unmapped type yields 0, which callers treat as no usable base.
            return 0;
        }

        /// <summary>
        /// 获取账户保证金水平，传入账户对象，须保证Account对象的FinaMarginLevel和LoanMarginLevel已被赋值
        /// </summary>
        /// <returns></returns>
        private double MarginLevelValue(Account item)
        {
            // Direction 5 uses FinaMarginLevel and 6 uses LoanMarginLevel. A zero level, or any
            // other direction, falls back to 1, so the divisor used in case 28 is never zero.
            if (item.Direction == 5)//融资
            {
                return item.FinaMarginLevel != 0 ? item.FinaMarginLevel : 1;
            }
            else if (item.Direction == 6)//融券
            {
                return item.LoanMarginLevel != 0 ? item.LoanMarginLevel : 1;
            }
            return 1;
        }

        #region 扩展属性
        /// <summary>
        /// 是否锁定账户
        /// </summary>
        public bool IsLockAccount
        {
            // Skips SetProperty when the value is unchanged, so no change notification is raised.
            set
            {
                if (_IsLockAccount != value)
                {
                    SetProperty(ref _IsLockAccount, value);
                }
            }
            get { return _IsLockAccount; }
        }

        /// <summary>
        /// 快捷方式数组
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return qtyTypeInfos; }
            set { SetProperty(ref qtyTypeInfos, value); }
        }

        /// <summary>
        /// 快捷方式
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return qtyTypeInfo; }
            set
            {
                // The new value is stored first, because the branches below read it back through
                // QtyTypeInfo.
                SetProperty(ref qtyTypeInfo, value);
                // For a null selection, only VerifyChangeConfig at the end runs.
                if (value != null)
                {
                    //分摊交易方式
                    if (IsRZRQChecked && (IsCollateralSelectBuy || IsCollateralSelectSell) && (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2 || QtyTypeInfo.Qty_type == 14))
                    {
                        // Branches are tested in order and the first match wins. A collateral buy
                        // or sell under RZRQ is therefore caught before the general RZRQ branch,
                        // and it labels allocation by available funds or sellable quantity.
                        IsShowAllot = true;
                        ShortCutName = IsCollateralSelectBuy ? "可用资金" : "可卖数量";
                    }
                    else if (IsRZRQChecked && (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2 || QtyTypeInfo.Qty_type == 14))
                    {
                        IsShowAllot = true;
                        ShortCutName = "可用保证金";
                    }
                    else if (IsHKHQChecked && (IsSelectBuy || IsCollateralSelectBuy) && (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2))
                    {
                        // The HK branches cover only types 1 and 2, not type 14.
                        IsShowAllot = true;
                        ShortCutName = "可用资金";
                    }
                    else if (IsHKHQChecked && (IsSelectSell || IsCollateralSelectSell) && (QtyTypeInfo.Qty_type == 1 || QtyTypeInfo.Qty_type == 2))
                    {
                        IsShowAllot = true;
                        ShortCutName = "可卖数量";
                    }
                    else
                    {
                        // All other combinations hide allocation and show the generic shortcut
                        // label.
                        IsShowAllot = false;
                        ShortCutName = "快捷比例";
                    }


                    //数量类型
                    if (1 == value.Qty_type || 31 == value.Qty_type)
                    {
                        // Types 1 and 31 are share counts. They step by the contract's minimum
                        // unit, or 100 when no contract is selected, and have no decimals.
                        this.VolumeStepValue = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
                        this.VolumeDecimal = 0;//保留小数
                        this.VolumeMaxnum = long.MaxValue;//最多
                        this.VolumeUnit = "股";//单位
                    }
                    else
                    {
                        // Every other type is entered with two decimals in steps of 1.
                        this.VolumeStepValue = 1;
                        this.VolumeDecimal = 2;
                        if (2 == value.Qty_type || 32 == value.Qty_type || 14 == value.Qty_type)
                        {
                            this.VolumeMaxnum = long.MaxValue;//最多
                            this.VolumeUnit = "万元";//单位
                        }
                        else
                        {
                            // Percentage types are capped at 100.
                            this.VolumeMaxnum = 100;//最多
                            this.VolumeUnit = "%";//单位
                        }
                    }

                    //是否选择了资产变动数量
                    IsAssetChange = value?.Qty_type == 27;

                    // Saves the choice before recording it per direction in st.
                    OnSaveQtyTypeInfo();
                    // Nothing is recorded while the type is locked. The buy/sell pair and the
                    // collateral pair are separate checks, so one selection can update one field
                    // from each pair.
                    if (isSelectBuy && !IsLockQtyType)
                    {
                        st.BuyAmountType = QtyTypeInfo.Qty_type;
                    }
                    else if (isSelectSell && !IsLockQtyType)
                    {
                        st.SellAmountType = QtyTypeInfo.Qty_type;
                    }
                    if (IsCollateralSelectBuy && !IsLockQtyType)
                    {
                        st.CollateralBuyType = QtyTypeInfo.Qty_type;
                    }
                    else if (IsCollateralSelectSell && !IsLockQtyType)
                    {
                        st.CollateralSellType = QtyTypeInfo.Qty_type;
                    }
                    // Clears the volume so that a figure entered in the old unit is not read in
                    // the new one.
                    Volume = 0;

                    //如果选择了根据基金计算
                    if (QtyTypeInfo != null && (QtyTypeInfo.Qty_type == 31 || QtyTypeInfo.Qty_type == 32))
                    {
                        // The fund picker is shown only for the fund-based types 31 and 32.
                        BaseProdVisi = Visibility.Visible;
                    }
                    else BaseProdVisi = Visibility.Collapsed;
                }

                // Runs for every assignment, including null.
                this.VerifyChangeConfig();
            }
        }

        /// <summary>
        /// 锁定快捷方式
        /// </summary>
        public bool IsLockQtyType
        {
            set
            {
                SetProperty(ref _IsLockQtyType, value);

                // Before isLoaded is set, the flag is stored but st.LockQty_type is not written
                // and OnLockQtyTypeChanged is not raised. Restoring the flag during loading
                // therefore does not overwrite the saved lock.
                if (isLoaded)
                {
                    if (value)
                    {
                        // Locking with no selected type leaves st.LockQty_type as it was.
                        if (this.QtyTypeInfo != null)
                            st.LockQty_type = this.QtyTypeInfo.Qty_type;
                    }
                    else
                    {
                        // Unlocking stores 0 as the locked type.
                        st.LockQty_type = 0;
                    }

                    OnLockQtyTypeChanged(value);
                }
            }
            get { return _IsLockQtyType; }
        }

        /// <summary>
        /// 是否显示基金信息
        /// </summary>
        public Visibility BaseProdVisi
        {
            get { return _baseProdVisi; }
            set { SetProperty(ref _baseProdVisi, value); }
        }

        /// <summary>
        /// 基金信息
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> BaseProdInfos
        {
            get { return _baseProdInfos; }
            set { SetProperty(ref _baseProdInfos, value); }
        }

        /// <summary>
        /// 基金信息
        /// </summary>
        public OrderQtyTypeInfo BaseProdInfo
        {
            get { return _baseProdInfo; }
            set
            {
                SetProperty(ref _baseProdInfo, value);
                // Every assignment recalculates quantities through DoCalcQty(true), even when the
                // same fund is set again.
                DoCalcQty(true);
            }
        }
        
        /// <summary>
        /// 快捷方式名称
        /// </summary>
        public string ShortCutName
        {
            get { return _shortcutName; }
            set { SetProperty(ref _shortcutName, value); }
        }

        /// <summary>
        /// 账户类型
        /// </summary>
        public string BSModelType
        {
            get { return _bsModelType; }
            set { SetProperty(ref _bsModelType, value); }
        }

        /// <summary>
        /// 快捷键显示内容
        /// </summary>
        public string KJQty1_Content
        {
            get { return kJQty1_Content; }
            set { SetProperty(ref kJQty1_Content, value); }
        }
        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set { SetProperty(ref kJQty2_Content, value); }
        }
        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set { SetProperty(ref kJQty3_Content, value); }
        }
        public string KJQty4_Content
        {
            get { return kJQty4_Content; }
            set { SetProperty(ref kJQty4_Content, value); }
        }
        public string KJQty5_Content
        {
            get { return kJQty5_Content; }
            set { SetProperty(ref kJQty5_Content, value); }
        }

        public bool IsSelectKJQ1
        {
            get { return _isSelectKJQ1; }
            set { SetProperty(ref _isSelectKJQ1, value); }
        }

        public bool IsSelectKJQ2
        {
            get { return _isSelectKJQ2; }
            set { SetProperty(ref _isSelectKJQ2, value); }
        }

        public bool IsSelectKJQ3
        {
            get { return _isSelectKJQ3; }
            set { SetProperty(ref _isSelectKJQ3, value); }
        }

        public bool IsSelectKJQ4
        {
            get { return _isSelectKJQ4; }
            set { SetProperty(ref _isSelectKJQ4, value); }
        }

        public bool IsSelectKJQ5
        {
            get { return _isSelectKJQ5; }
            set { SetProperty(ref _isSelectKJQ5, value); }
        }

        /// <summary>
        /// 初始化KJParam
        /// </summary>
        private void InitKJParam()
        {
            // All values are read under the configtype section, each with its own default when the
            // key is absent.
            iskjq = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(configtype, "is_KJQ", true);
            // The five shortcut percentages default to 20, 25, 33, 50 and 100 and are rounded to
            // KJQtyDec decimals. Example: a stored 33.333 with KJQtyDec 1 becomes 33.3.
            KJQty1 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20),KJQtyDec);
            KJQty2 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25), KJQtyDec);
            KJQty3 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33), KJQtyDec);
            KJQty4 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50), KJQtyDec);
            KJQty5 = Math.Round(WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100), KJQtyDec);
            // Labels are the rounded values with a percent sign. Example: 33.3 gives "33.3%";
            // rounding again does not change an already rounded value.
            KJQty1_Content = Math.Round(KJQty1,KJQtyDec) + "%";
            KJQty2_Content = Math.Round(KJQty2, KJQtyDec) + "%";
            KJQty3_Content = Math.Round(KJQty3, KJQtyDec) + "%";
            KJQty4_Content = Math.Round(KJQty4, KJQtyDec) + "%";
            KJQty5_Content = Math.Round(KJQty5, KJQtyDec) + "%";
        }
        #endregion //扩展属性
    }
}
