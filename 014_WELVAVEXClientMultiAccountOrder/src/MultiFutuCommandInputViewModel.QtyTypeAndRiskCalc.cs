/*
 * Holds the futures multi-account order screen's quantity-type, position, risk-trial and direction
 * logic. Choosing a direction (here the short aim-ratio button) clears the other direction flags,
 * restores the saved quantity type through SelectAmountType and SetLockQtyHelper, and triggers a
 * recalculation with DoChangeAsync. User changes to the quantity type or its lock are written back
 * by OnSaveQtyTypeInfo and OnLockQtyTypeChanged, under keys that depend on the direction group and
 * on ModelCount. SetParameter turns the direction flags into the numeric orderdir/contrcdir codes,
 * which DoRiskCalc then copies into each per-account trial order.
 * Binding_Accounts2FutuPositionInfosEx attaches each account's matching futures position and sums
 * the selected accounts.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using System.CodeDom;
using TradeBase;
using LDsdkDefineEx;

using Application = System.Windows.Application;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuCommandInputViewModel : AccountArea, IQuotaCallBack
    {
        #region 属性
        public bool IsSelectShortAimRatio
        {
            get
            {
                return this.isSelectShortAimRatio;
            }
            set
            {
                // Only a real change does any work, and setting the flag to false only updates the
                // property without touching the others.
                if (isSelectShortAimRatio != value)
                {
                    this.SetProperty(ref isSelectShortAimRatio, value, "IsSelectShortAimRatio");
                    if (value)
                    {
                        SetOrderDir("132");
                        OkContenName = ShortAimRatioBtnContent;
                        BSModelType = "goal";
                        BackgroundBrush = WELVAVEX.Client.Commom.LDStyle.TargetBorderStock;
                        ButtonStyle = (System.Windows.Style)Application.Current.FindResource("GoalButtonStyle");
                        // All other direction flags are cleared before SelectAmountType runs,
                        // because that method picks its config keys from whichever flag is set;
                        // with only this flag true it reads the AimRatio keys.
                        IsSelectBuyOpen = false;
                        IsSelectBuyClose = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectLongAimRatio = false;
                        IsSelectSellOpen = false;
                        IsSelectSellClose = false;
                        IsSelectSellCloseToday = false;
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(8);//设置定价方式按钮显示
                        if (autoPrice)
                        {
                            //自动补价
                            UpdatePriceByConfig(2);
                        }
                        // Recomputes the order quantities for the newly chosen direction.
                        DoChangeAsync(null, true, false);
                    }
                }
            }
        }

        #region 根据本地数据算出totalitem的方法
        //根据本地数据保存情况进行赋值
        private void OnSaveQtyTypeInfo()
        {
            // _needSave is false while SetLockQtyHelper restores saved values, so those restored
            // values are not written back here.
            if (_needSave)
            {
                var config = WELVAVEX.Client.DataCenter.ConfigCenter.Instance;
                // The key depends on the direction group: open uses Buy, any close uses Sell, and
                // aim ratio uses AimRatio, each suffixed with ModelCount. When no direction is
                // set, nothing is stored, but the config is still saved.
                if (IsSelectBuyOpen || IsSelectSellOpen)
                {
                    config.SetConfigInt(configtype, "BuyQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
                else if (IsSelectBuyClose || isSelectSellClose || IsSelectSellCloseToday || IsSelectBuyCloseToday)
                {
                    config.SetConfigInt(configtype, "SellQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
                else if (IsSelectShortAimRatio || IsSelectLongAimRatio)
                {
                    config.SetConfigInt(configtype, "AimRatioQtyType" + ModelCount, qtyTypeInfo.Qty_type);
                }
                 config.SaveConfig(configtype);
            }

        }
        private void OnLockQtyTypeChanged(bool value)
        {
            // With IsSplitLock on, every direction group keeps its own lock flag. Otherwise one
            // shared GenLockQtyType flag, with GenQtyType as its quantity type, covers all
            // directions.
            if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(DataCenter.ConfigType.MultiAccount, "IsSplitLock", false))
            {
                if (IsSelectBuyOpen || IsSelectSellOpen)
                {
                    WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigBool(configtype, "BuyLockQtyType" + ModelCount, value);
                }
                else if (IsSelectBuyClose || isSelectSellClose || IsSelectSellCloseToday || IsSelectBuyCloseToday)
                {
                    WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigBool(configtype, "SellLockQtyType" + ModelCount, value);
                }
                else if (IsSelectShortAimRatio || IsSelectLongAimRatio)
                {
                    WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigBool(configtype, "AimRatioLockQtyType" + ModelCount, value);
                }
            }
            else
            {
                if (_needSave)
                {
                    // Stores the current type next to the shared lock so that SelectAmountType can
                    // restore it for every direction while the lock is on.
                    WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigInt(configtype, "GenQtyType" + ModelCount, QtyTypeInfo.Qty_type);
                }
                WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SetConfigBool(configtype, "GenLockQtyType" + ModelCount, value);
            }
            WELVAVEX.Client.DataCenter.ConfigCenter.Instance.SaveConfig(configtype);
        }
        /// <summary>
        /// Restores a quantity type and its lock flag from config. defaultQty is used only when
        /// valueStr has no stored value.
        /// </summary>
        private void SetLockQtyHelper(string lockStr, string valueStr, int defaultQty)
        {
            var config = WELVAVEX.Client.DataCenter.ConfigCenter.Instance;
            bool isLock = config.GetConfigBool(configtype, lockStr, false);
            int qty = config.GetConfigInt(configtype, valueStr, defaultQty);
            // Clearing _needSave while assigning makes the save paths that check it skip writing
            // these restored values back.
            _needSave = false;
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == qty);
            // Falls back to the first list entry when the stored type isn't in QtyTypeInfos or is
            // 99. For example, a stored 5 missing from the list gives the first entry.
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type == 99)
            {
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
            }
            IsLockQtyType = isLock;
            _needSave = true;
        }
        private void SelectAmountType()
        {
            if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(DataCenter.ConfigType.MultiAccount, "IsSplitLock", false))
            {
                if (IsSelectBuyOpen || IsSelectSellOpen)
                {
                    // Open directions default to st.BuyAmountType and close directions to
                    // st.SellAmountType.
                    SetLockQtyHelper("BuyLockQtyType" + ModelCount, "BuyQtyType" + ModelCount, st.BuyAmountType);
                }
                else if (IsSelectBuyClose || isSelectSellClose || IsSelectSellCloseToday || IsSelectBuyCloseToday)
                {
                    SetLockQtyHelper("SellLockQtyType" + ModelCount, "SellQtyType" + ModelCount, st.SellAmountType);
                }
                // This is a separate if rather than else-if, but the aim-ratio flags are cleared
                // whenever a buy or sell flag is set, so in practice only one branch runs.
                if (IsSelectShortAimRatio || IsSelectLongAimRatio)
                {
                    SetLockQtyHelper("AimRatioLockQtyType" + ModelCount, "AimRatioQtyType" + ModelCount, st.Goal_Qty_type);
                }
            }
            else
            {
                // Under the shared lock, every direction restores GenQtyType, defaulting to
                // st.Goal_Qty_type.
                if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(configtype, "GenLockQtyType" + ModelCount, false))
                {
                    SetLockQtyHelper("GenLockQtyType" + ModelCount, "GenQtyType" + ModelCount, st.Goal_Qty_type);
                }
                else
                {
                    // Without the shared lock, the per-direction saved type is restored, but the
                    // lock state still comes from GenLockQtyType.
                    if (IsSelectBuyOpen || IsSelectSellOpen)
                    {
                        SetLockQtyHelper("GenLockQtyType" + ModelCount, "BuyQtyType" + ModelCount, st.BuyAmountType);
                    }
                    else if (IsSelectBuyClose || isSelectSellClose || IsSelectSellCloseToday || IsSelectBuyCloseToday)
                    {
                        SetLockQtyHelper("GenLockQtyType" + ModelCount, "SellQtyType" + ModelCount, st.SellAmountType);
                    }
                    if (IsSelectShortAimRatio || IsSelectLongAimRatio)
                    {
                        SetLockQtyHelper("GenLockQtyType" + ModelCount, "AimRatioQtyType" + ModelCount, st.Goal_Qty_type);
                    }
                }
            }

        }
        #endregion

        public double PriceStepValue
        {
            get { return priceStepValue; }
            set { this.SetProperty(ref priceStepValue, value, "PriceStepValue"); }
        }
        public int PriceDecimal
        {
            get
            {
                return priceDecimal;
            }
            set
            {
                this.SetProperty(ref priceDecimal, value, "PriceDecimal");
            }
        }

        /// <summary>
        /// Null becomes 0 and the value is rounded to VolumeDecimal with Math.Round's default
        /// to-even rule. With VolumeDecimal 0, 12.6 becomes 13 and 12.5 becomes 12. A recalculation
        /// runs on every set, even when the value is unchanged.
        /// </summary>
        public double? Volume
        {
            get { return volume; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                value = Math.Round(value.Value, VolumeDecimal);
                _ = volume.Value;

                this.SetProperty(ref volume, value, "Volume");
                DoChangeAsync(null, true, false);
            }
        }

        public WELVAVEX.Client.DataCenter.StockRealTime RealTimeData
        {
            get
            {
                return this._realTimeData;
            }
            set
            {
                // Compares references, so only a different object raises the change.
                if (this._realTimeData != value)
                {
                    this.SetProperty(ref this._realTimeData, value, "RealTimeData");
                }
            }
        }


        public ICommand RiskCalcCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                if (riskCalcCommand == null)
                {
                    riskCalcCommand = new DelegateCommand(DoRiskCalc);
                }
                return riskCalcCommand;
            }
        }


        /// <summary>
        /// Builds one trial order per selected account with a positive quantity and shows them in
        /// the risk-trial dialog. If the user confirms, the real order is placed through DoOK.
        /// </summary>
        public void DoRiskCalc()
        {
            // A true result from ValidateControl stops the trial.
            if (ValidateControl())
            {
                return;
            }
            if (OperatorInfo == null)
            {
                // Outside the PB system a trader is always required. In the PB system it is
                // required only if some selected account with a nonzero quantity belongs to a
                // product whose workflow type is not 4.
                if (!ConfigDataCenter.IsPBSystem)
                {
                    base.Alert("请选择交易员！");
                    return;
                }
                else
                {
                    foreach (var p in Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty.Value) > 0))
                    {
                        if (p.IsSelect && DataCenter.DataToNoMap.Instance.GetProductWorkFlowByNo(p.AccountInfo.Product_No).workflow_type != 4)
                        {
                            base.Alert("请选择交易员！");
                            return;
                        }
                    }
                }
            }
            // Comparing a null OrderQty with 0 yields false, so accounts without a quantity are
            // excluded here and in the loop below.
            if (Accounts.Where(p => p.IsSelect && p.OrderQty > 0).Count() <= 0)
            {
                base.Alert("试算数量为0！");
                return;
            }
            List<RiskCalcModel> accountAndOrders = new List<RiskCalcModel>();
            long totalVol = 0;
            double totalAmt = 0;
            foreach (var p in Accounts.Where(p => p.IsSelect && p.OrderQty > 0))
            {
                var order = new RiskCalcModel();
                order.OperatorID = p.AccountInfo.OperatorID;
                order.Product_No = p.AccountInfo.Product_No;
                order.Exch_group_No = p.AccountInfo.Exch_group_No;
                order.Product_Name = p.AccountInfo.Product_Name;
                order.Exch_group_name = p.AccountInfo.ExchGroupName;
                order.StockCode = SelectedContractCode.Contract_code;
                order.StockName = SelectedContractCode.Contract_name;
                order.Exchange_no = SelectedContractCode.Exchange_no;
                // The stock account comes from the account's trade code for the contract's
                // exchange and stays unset when no such code exists.
                var TradeCode = p.AccountInfo.TradeCodes.FirstOrDefault(t => t.Exchange_no == SelectedContractCode.Exchange_no);
                if(TradeCode!=null)
                order.StockAccount = TradeCode.StockAccount;
                order.AssetAccoNo = p.AccountInfo.AssetAccoNo;
                // contrcdir and orderdir are the codes produced by SetParameter, for example 2 and
                // 2 for sell-close.
                order.Direction = contrcdir;
                order.LngshtType = orderdir;
                order.HedgeType = SelectInvestmentType.Qty_type;
                order.LimitPrice = (double)Price;
                order.OrderQty = (double)p.OrderQty;
                order.OrderAmt = p.OrderAmt;
                // The header totals sum the included accounts: quantities 3 and 5 give an OrderQty
                // of "8".
                totalAmt += order.OrderAmt;
                order.CurrencyType = "CNY";
                order.Trig_Stage_Type = 1;
                totalVol += p.OrderQty.Value;
                accountAndOrders.Add(order);
            }

            MultiRiskCalcViewModel viewModel = new MultiRiskCalcViewModel(configtype);
            viewModel.IsStock = false;
            viewModel.OrderPrice = Price.ToString();
            viewModel.StockCode = SelectedContractCode.Contract_code;
            viewModel.StockName = SelectedContractCode.Contract_name;
            viewModel.OrderQty = totalVol.ToString();
            viewModel.OrderAmt = totalAmt.ToString();

            // IsStock is false, which marks this as a futures trial.
            viewModel.ShowCommandInfoRsps(accountAndOrders, 0, 0, 0, 2, false, false);
            if (ShowDialog<MultiRiskCalcView>(viewModel) == true)
            {
                object o = new object();
                // fromrisk tells DoOK that the order comes from a confirmed risk trial.
                fromrisk = true;
                DoOK(o);
            }
        }


        public ICommand QtyCalcCommand
        {
            get
            {
                if (qtyCalcCommand == null)
                {
                    qtyCalcCommand = new DelegateCommand(QtyCalc);
                }
                return qtyCalcCommand;
            }
        }


        /// <summary>
        /// Runs the same asynchronous recalculation that direction and volume changes use.
        /// </summary>
        private void QtyCalc()
        {
            DoChangeAsync(null, true, false);
        }

        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            gridView = grid;
            // Applies the stored column layout saved under the FutuMultiCommandInputViewAcc key to
            // the grid.
            GridFieldManager.InitGridField("FutuMultiCommandInputViewAcc", gridView);
        }

        /// <summary>
        /// Refreshes each account's futures position for the selected contract and direction, then
        /// publishes totals over the selected accounts only.
        /// </summary>
        private void Binding_Accounts2FutuPositionInfosEx(List<Account> newAccounts)
        {

            double TotalCurrentHoldQty = 0;
            double TotalBeginHoldQty = 0;

            double TotalBeginAmt = 0;//资产
            double TotalAvailableQty = 0;
            double TotalWeightRatio = 0;
            double TotalFloatBalance = 0;
            int TotalAccountCount = 0;
            if (newAccounts != null)
            {
                foreach (var item in newAccounts)
                {
                    // IsBuy is true only for the open directions; every close and aim-ratio
                    // direction gives false.
                    if ((IsSelectBuyOpen || IsSelectSellOpen))
                    {
                        item.IsBuy = true;
                    }
                    else
                    {
                        item.IsBuy = false;
                    }
                    //更新FutuPositionInfo
                    if (SelectedContractCode != null)
                    {
                        // A position matches on contract, exchange group, product, asset account
                        // and hedge flag. Its long/short type must be 1 for buy-open, sell-close,
                        // sell-close-today or long aim ratio, and 2 otherwise; for example,
                        // buy-close looks for a type 2 position.
                        DataCenter.PositionInfoModel findItem = DataCenter.TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().FirstOrDefault(
                                p => p.Contract_code_no == SelectedContractCode.Contrc_code_no
                                && p.Exch_group_No == item.AccountInfo.Exch_group_No
                                && p.Product_No == item.AccountInfo.Product_No
                                && p.AssetAccoNo == item.AccountInfo.AssetAccoNo
                                && (IsSelectBuyOpen || IsSelectSellClose || IsSelectSellCloseToday || IsSelectLongAimRatio ? 1 : 2) == p.Longshort_type
                                 && this.SelectInvestmentType.Qty_type == p.HedgeFlag
                                );
                        if (findItem != null && item.FutuPositionInfo != null)
                        {
                            item.FutuPositionInfo.Update(findItem);
                            // Market value is ContractUnit × Current_qty × LastPrice, for example
                            // 300 × 2 × 4000 = 2,400,000. Against a Pd_Nav of 12,000,000 that
                            // gives a ratio of 0.2. A Pd_Nav of 0 gives 0 instead of dividing.
                            item.AccountInfo.MarketValue = findItem.ContractUnit * findItem.Current_qty * LastPrice;
                            item.AccountInfo.MarketValuePropPdNav = item.AccountInfo.Pd_Nav == 0 ? 0 : (findItem.ContractUnit * findItem.Current_qty * LastPrice) / item.AccountInfo.Pd_Nav;

                            // The margin share adds the current and previous receivable margin
                            // before dividing by Pd_Nav.
                            item.AccountInfo.CurrMarginPropPdNav = item.AccountInfo.Pd_Nav == 0 ? 0 : (findItem.Cur_receivable_margin + findItem.Pre_receivable_margin) / item.AccountInfo.Pd_Nav;
                        }
                        else if (findItem != null)
                        {
                            // When the account had no position object yet, a new one is built from
                            // the match, with both ratios set to 0 and MarketValue left unchanged.
                            item.FutuPositionInfo = new PositionInfo(findItem);
                            item.AccountInfo.MarketValuePropPdNav = 0;
                            item.AccountInfo.CurrMarginPropPdNav = 0;
                        }
                        else
                        {
                            item.FutuPositionInfo = new PositionInfo();
                            item.AccountInfo.MarketValuePropPdNav = 0;
                            item.AccountInfo.CurrMarginPropPdNav = 0;
                        }
                    }
                    else
                    {
                        item.FutuPositionInfo = new PositionInfo();
                        item.AccountInfo.MarketValuePropPdNav = 0;
                        item.AccountInfo.CurrMarginPropPdNav = 0;
                    }
                    if (item.IsSelect)
                    {
                        TotalCurrentHoldQty += item.FutuPositionInfo.Current_qty;

                        // A negative floating balance counts as 0, and a negative closable volume
                        // is clipped to 0, so neither can lower the totals.
                        TotalFloatBalance += item.AccountInfo.FloatBalance > 0 ? item.AccountInfo.FloatBalance : 0;
                        TotalWeightRatio += item.WeightRatio;
                        TotalBeginAmt += item.AccountInfo.BeginAmt;
                        TotalAvailableQty += Math.Max(0L, item.FutuPositionInfo.CommandCanCloseVolume);

                        TotalAccountCount++;
                    }
                    // Recomputed for every account, selected or not.
                    item.AccountInfo.CalcFutuAmt();//根据用户输入价格重算资产计算 
                }
            }
            this.TotalCurrentHoldQty = TotalCurrentHoldQty;
            this.TotalBeginHoldQty = TotalBeginHoldQty;

            this.TotalFloatBalance = TotalFloatBalance;
            this.TotalWeightRatio = TotalWeightRatio;
            this.TotalBeginAmt = TotalBeginAmt;
            this.TotalAvailableQty = TotalAvailableQty;
            this.TotalAccountCount = TotalAccountCount;

        }

        /// <summary>
        /// Copies the selected quantity type, allot type and volume into the calculation fields,
        /// and encodes the direction. Nothing is changed when no allot type is chosen.
        /// </summary>
        void SetParameter()
        {
            if (allotTypeInfo == null)
            {
                return;
            }
            intqtytype = qtyTypeInfo.Qty_type;
            intallottype = allotTypeInfo.Qty_type;
            volumeforcalc = volume == null ? 0 : volume.Value;

            contrcdir = 0;//买开标志
            orderdir = 0;
            // Rows are buy and sell, and columns are open, close and close-today. The first set
            // flag wins: sell-close gives orderdir 2 and contrcdir 2, and buy-close-today gives 1
            // and 3. With only an aim-ratio flag set, both stay 0.
            var arr = new bool[2, 3] { { IsSelectBuyOpen, IsSelectBuyClose,IsSelectBuyCloseToday }, { IsSelectSellOpen, IsSelectSellClose, IsSelectSellCloseToday } };
            for (int j = 0; j < 2; ++j)
            {
                bool b = false;
                for (int i = 0; i < 3; ++i)
                {
                    if (arr[j, i])
                    {
                        orderdir = j + 1;
                        contrcdir = i + 1;
                        b = true;
                        break;
                    }
                }
                if (b)
                {
                    break;
                }
            }
        }


        void ItemQtyParameterChanged(object sender, AccountEventArg arg)
        {
            Account account = (Account)sender;
            // Recalculates the quantity of the one account whose parameters changed, not the whole
            // list.
            account.OrderQty = CalcOneQty(account, false);
        }

        #endregion

        /// <summary>
        /// Queries the contract's margin ratio synchronously, waiting up to 5000 ms. Returns 0 for
        /// a null contract, a failed or timed-out send, or an empty result.
        /// </summary>
        private double GetMarginRatioPrefer(DataCenter.ContractCodeInfo SelectedContractCode)
        {
            if (SelectedContractCode == null)
            {
                return 0;
            }
            Operator op = DataCenter.OperatorManager.Instance.GetOperatorInfo();

            ReqFuncpubL_13_161DTO req = new ReqFuncpubL_13_161DTO(op.CommonDTO);
            req.CommonDTO.menu_no = DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.exch_no = SelectedContractCode.Exchange_no;
            req.contrc_code = SelectedContractCode.Contract_code;
            req.contrc_type = SelectedContractCode.Contrc_type;
            // 填充期货的查询条件
            req.row_id = 0;
            req.row_count = -1;
            string err = "";
            LDFastMessageAdapter taskadapter = null;
            if (op.TradeLogic.SyncSend(req, out err, out taskadapter, 5000))
            {
                var ms = BaseFutuData.GetFuncpubL_13_161Models(req, taskadapter);
                if (ms != null && ms.Count > 0)
                {
                    // Only the first returned row's margin_ratio is used.
                    return ms.FirstOrDefault().margin_ratio;
                }
                else { return 0; }
            }
            return 0;
        }
    }

}
