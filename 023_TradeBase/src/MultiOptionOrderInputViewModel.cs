/*
 * Collects the parameters of a multi-account option order (direction, price type, price
 * difference, quantity type, volume, allotment type and selected accounts) and republishes them as
 * an OptionCalcParamChangedEventArgs whenever one of them changes. Init subscribes to events,
 * builds the MultiAccountViewModel, hooks its change events, sets _isInited and finishes with one
 * full push. Only a push of kind All is also stored in OptionSelectedOrderCenter. When ordering,
 * DoOrder reads the rows that the order center holds for this client type, splits each row by the
 * contract's maximum quantity, and OrderConfirm confirms, batches, sends and clears the inputs.
 * UnInit and ForceToSave save the configuration and detach the account handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.LogHelper;
using TradeBase.Option.Model;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.MessageManager;
using System.Collections.ObjectModel;
using TradeBase.Dialogs;
using WELVAVEX.Client.GridViewPlugin;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using StopWorkEventArg = WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg;
using OnParamChangedEventArgs = WELVAVEX.Client.Commom.EventArgs.OnParamChangedEventArgs;
using DC = WELVAVEX.Client.DataCenter.DC;
using PubSubAggregator = WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace TradeBase
{
    /// <summary>
    /// Option order input that fans one set of order parameters out over several selected accounts;
    /// the per-account rows come back through OptionSelectedOrderCenter keyed by _clientType.
    /// </summary>
    public class MultiOptionOrderInputViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Backing field for PriceDiff; PriceDiff is pushed to listeners only when its value
        /// actually changes.
        /// </summary>
        private int _priceDiff;

        /// <summary>
        /// Guards CalcParamChangedPush: pushes requested before Init finishes return immediately,
        /// and Init sends one full push at its end instead.
        /// </summary>
        private bool _isInited;

        public int PriceDiff
        {
            get { return _priceDiff; }
            set
            {
                // SetProperty returns true only for a new value, so assigning the same price
                // difference publishes nothing.
                var flag = SetProperty(ref _priceDiff, value);
                if (flag)
                {
                    this.OnPriceDiffChanged(flag);
                }
            }
        }

        /// <summary>
        /// 账户选择信息
        /// </summary>
        private MultiAccountViewModel _AccountViewModel;

        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set { SetProperty(ref _AccountViewModel, value); }
        }


        /// <summary>
        /// Client and config types are fixed here because Init, the config load and save, and every
        /// published event use them.
        /// </summary>
        public MultiOptionOrderInputViewModel()
        {
            _clientType = ClientType.MultiOptionOrderInput;
            _configType = ConfigType.OptionOrderConfig_MultiOptionOrderInput;
            Volume = 0;
        }

        /// <summary>
        /// Order matters: the grid must be stored and the base Init(_configType) run before the
        /// account view model is built, because that model receives gridView and _localConfig.
        /// </summary>
        public void Init(RadGridView gridview)
        {
            this.Subscribe();
            SetGridNameGridView(gridview);
            Init(_configType);
            // Direction uses 1 for buy and 2 otherwise, the same encoding CalcParamChangedPush
            // puts into ContrcDir.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam
            {
                Config = _localConfig,
                ClientType = this._clientType,
                Direction = IsSelectBuy ? 1 : 2,
                AccountTypeList = new List<int> { 8, 7 },
                AccountGroupTypeList = new List<int> { 2 },
                GridName = this.GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubAccount = true,
                SubPosi = false,
                SubPd = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : "",
                FilterData = PubSubAggregator.FilterData.Option,
            });
            // Reads the group of the freshly built account view model, so AccountGroupInfo must
            // already be set at this point.
            this.GroupID = AccountViewModel.AccountGroupInfo.GroupID;
            AccountViewModel.OnAccountGroupsInfoChanged += this.OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountsSelectedChanged += this.OnAccountsSelectedChanged;
            AccountViewModel.SetGridName(this.GridName, gridview);
            this.SetDefaultDir(this._localConfig.Dir);
            this.InitPriceType();
            this.AllotTypeInfosInit();
            // _isInited must be true before the next call, otherwise CalcParamChangedPush returns
            // at once; the default kind All also stores the arguments in the order center.
            this._isInited = true;
            this.CalcParamChangedPush();
        }

        #region 方法

        /// <summary>
        /// Type 1 is quantity per contract and type 2 is amount per contract; the filtered result
        /// from GetVaildList replaces the list, and ValidateControl refuses to order when it ends
        /// up empty or nothing is selected.
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            List<OrderQtyTypeInfo> qtyInfolist = new List<OrderQtyTypeInfo>();
            qtyInfolist.Add(new OrderQtyTypeInfo("单合约数量", 1));
            qtyInfolist.Add(new OrderQtyTypeInfo("单合约金额", 2));
            qtyInfolist = SystemFunctionCenter.Instance.GetVaildList(qtyInfolist);

            this.QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtyInfolist);
        }

        /// <summary>
        /// Offers equal allocation only and selects it, so AllotTypeInfo is non-null after Init.
        /// </summary>
        protected override void AllotTypeInfosInit()
        {
            List<OrderQtyTypeInfo> qtyInfolist = new List<OrderQtyTypeInfo>();
            qtyInfolist.Add(new OrderQtyTypeInfo("平均分配", 1));

            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtyInfolist);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
        }

        /// <summary>
        /// Tags 0, 31 and 32 are offered; the configured InputPriceType is chosen when a tag
        /// matches it, else the first entry. Example: config 31 selects 对手价, while a config value
        /// of 5 matches nothing and falls back to 最新价.
        /// </summary>
        protected override void InitPriceType()
        {
            PriceTypes.Add(new ParamNameValue("最新价", "0", 0));
            PriceTypes.Add(new ParamNameValue("对手价", "31", 31));
            PriceTypes.Add(new ParamNameValue("本方价", "32", 32));
            var pricetype = this._localConfig.InputPriceType;
            if (PriceTypes.FirstOrDefault(p => p.ParamTag == pricetype) != null)
            {
                PriceType = PriceTypes.FirstOrDefault(p => p.ParamTag == pricetype); ;
            }
            else
            {
                PriceType = PriceTypes.FirstOrDefault();
            }
        }
        
        /// <summary>
        /// StopWork triggers ForceToSave; UnSubscribe removes the same two handlers.
        /// </summary>
        protected override void Subscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Subscribe(OnAccountSetChanged);
        }

        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SysParamAccountSetArg>>().Unsubscribe(OnAccountSetChanged);
        }

        private void SetGridNameGridView(RadGridView gridview)
        {
            this.gridView = gridview;
        }

        /// <summary>
        /// Builds the event from the current input state; PriceType, QtyType and AllotType stay at
        /// the event's defaults when their selection is null.
        /// </summary>
        private void CalcParamChangedPush(CalcParamChangedEnum paramType = CalcParamChangedEnum.All)
        {
            if (!_isInited)
            {
                return;
            }
            //发布计算事件          
            OptionCalcParamChangedEventArgs eventArg = new OptionCalcParamChangedEventArgs();

            eventArg.ClientType = this._clientType;
            eventArg.ParamType = paramType;
            eventArg.ContrcDir = IsSelectBuy ? 1 : 2;
            if (this.PriceType != null)
            {
                eventArg.PriceType = this.PriceType.ParamTag;
            }
            eventArg.PriceDiff = this.PriceDiff;
            if (this.QtyTypeInfo != null)
            {
                eventArg.QtyType = this.QtyTypeInfo.Qty_type;
            }
            eventArg.Volume = this.Volume.Value;
            if (this.AllotTypeInfo != null)
            {
                eventArg.AllotType = this.AllotTypeInfo.Qty_type;
            }

            if (AccountViewModel != null && AccountViewModel.Accounts != null)
            {
                // Only accounts with IsSelect are sent; when the account list is null the event's
                // Accounts is left unset.
                eventArg.Accounts = AccountViewModel.Accounts.Where(o => o.IsSelect).ToList();
            }
            EventAggregator.GetEvent<PubSubEvent<OptionCalcParamChangedEventArgs>>().Publish(eventArg);
            // Partial updates are only published, while the snapshot kept in the order center is
            // replaced only by a full push.
            if (paramType == CalcParamChangedEnum.All)
            {
                OptionSelectedOrderCenter.GetInstance().SetOptionCalcParamChangedArgs(this._clientType, eventArg);
            }

        }
        #endregion


        #region SetParamHandler
        private void OnAccountSetChanged(SysParamAccountSetArg e)
        {
        }
        /// <summary>
        /// The configuration is reloaded only when the dialog returns true; cancelling or closing
        /// leaves the current settings in place.
        /// </summary>
        public override void DoSetParam()
        {
            MultiOptionOrderParamDlgViewModel dlgViewModel = new MultiOptionOrderParamDlgViewModel(ConfigType.OptionOrderConfig_MultiOptionOrderInput);
            var dlgResult = ShowDialog<MultiOptionOrderParamDlgView>(dlgViewModel);
            if (dlgResult == true)
            {
                ReLoadViewByConfigChange();
            }
        }

        /// <summary>
        /// 根据配置更改重新加载界面
        /// </summary>
        private void ReLoadViewByConfigChange()
        {
            this.LoadConfig(this._configType);
            // Tells other views of the same client type that their parameters changed.
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs { ClientType = _clientType });
        }
        #endregion



        #region 校验 发送
        /// <summary>
        /// 控件校验
        /// </summary>
        /// <returns></returns>
        public override bool ValidateControl()
        {
            //验证fundAccouyView是否加载
            if (this.AccountViewModel.AccountGroupInfo == null)
            {
                // Returns true when a check fails and false when ordering may go on; a missing
                // account group or account list fails with only a debug log and no message to the
                // user.
                Logger.Debug("账户组信息为空！");
                return true;
            }

            if (this.AccountViewModel.Accounts == null)
            {
                Logger.Debug("账户显示为空！");
                return true;
            }
            if (QtyTypeInfo == null || QtyTypeInfos == null || QtyTypeInfos.Count == 0)
            {
                // BeginInvoke queues the alert and returns at once, so the caller gets true before
                // the message is shown.
                Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    Alert("未设置数量策略，无法下达订单");
                }));
                return true;
            }
            if (AllotTypeInfo == null || AllotTypeInfos == null || AllotTypeInfos.Count == 0)
            {
                Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    Alert("未设置分配策略，无法下达订单");
                }));
                return true;
            }
            return false;
        }

        /// <summary>
        /// 订单下达
        /// </summary>        
        public override void DoOK()
        {
            // The order button stays disabled while DoOrder runs synchronously; CleanAfterOrder
            // also re-enables it on success.
            IsOrderEnable = false;
            Logger.Debug("期权多账户交易下单开始");
            this.DoOrder();
            this.IsOrderEnable = true;
        }

        /// <summary>
        /// Turns the order center rows for this client type into OrderInfo objects. A missing code
        /// record or a non-positive maximum quantity returns from the whole method, so nothing is
        /// sent, not even orders already built for earlier rows.
        /// </summary>
        public override void DoOrder()
        {
            base.DoOrder();
            List<OptionOrderShowInfo> showlist = OptionSelectedOrderCenter.GetInstance().GetOrderData(this._clientType);
            List<OrderInfo> sendlist = new List<OrderInfo>();
            foreach (var item in showlist)
            {
                // Rows with quantity or price below 0.000001 are treated as empty and skipped.
                if (item.Qty < 0.000001 || item.Price < 0.000001) continue;
                // Casting to long drops any fractional quantity. A quantity below 1 still passes
                // the check above but truncates to 0, so the row is skipped here.
                long surplusqty = (long)item.Qty;
                if (surplusqty <= 0) continue;
                CodeData codedata = DC.CodeDC.Ins.FastFindFirst(item.ContrcCodeNo);
                if (codedata == null || codedata.CodeInfo == null)
                {
                    Logger.Error("获取期权基础信息出错！代码编号：" + item.ContrcCodeNo);
                    return;
                }
                // Maximum lots per single order for the contract; the fractional part is
                // truncated.
                long maxqty = (long)codedata.CodeInfo.MaxQty;
                if (maxqty <= 0)
                {
                    Logger.Error("期权最大数量有误！最大数量：" + maxqty);
                    return;
                }
                // The first order takes the remainder and later ones take full maxqty lots.
                // Example: 250 with max 100 gives 50, 100, 100; 300 gives 100, 100, 100; 80 gives
                // one order of 80.
                do
                {
                    OrderInfo order = new OrderInfo();
                    order.Product_No = item.ProductNo;
                    order.Product_Name = item.ProductName;
                    order.Asset_account_No = item.AssetAccoNo;
                    order.Asset_Account_Name = item.AssetAccoName;
                    order.Exch_group_No = item.ExchGroupNo;
                    order.Exch_Group_Name = item.ExchGroupName;
                    order.StockCodeNo = item.ContrcCodeNo;
                    order.StockCode = item.ContrcCode;
                    order.StockName = item.ContrcName;
                    order.Exchange_no = item.ExchNo;
                    order.Direction = item.OrderDir;
                    order.ContrcDir = item.ContrcDir;
                    order.Order_oper_way = "97";
                    order.LimitPrice = item.Price;
                    // An exact multiple has remainder 0, so the first order takes a full maxqty
                    // instead of an empty order.
                    order.VolumeTotalOriginal = surplusqty % maxqty == 0 ? maxqty : surplusqty % maxqty;
                    // 单个订单上限计算
                    order.OrderAmt = order.LimitPrice * order.VolumeTotalOriginal;
                    order.PriceType = 1;
                    order.HedgeType = 1;
                    sendlist.Add(order);
                    surplusqty -= order.VolumeTotalOriginal;
                }
                while (surplusqty >= maxqty);
            }
            // The returned flag is ignored here; an empty list is reported inside OrderConfirm.
            this.OrderConfirm(sendlist);
        }

        /// <summary>
        /// An empty list alerts synchronously through Dispatcher.Invoke and returns false;
        /// otherwise it may ask for confirmation, stamps a batch number, sends and clears the
        /// inputs before returning true.
        /// </summary>
        public bool OrderConfirm(List<OrderInfo> sendList)
        {
            if (sendList.Count == 0)
            {
                Dispatcher.Invoke((Action)delegate ()
                {
                    Alert("没有可下达的订单！");
                });
                return false;
            }
            //确定前提示
            if (_localConfig.BeforConfirm)
            {
                DlgMultiCodeOrderConfirmViewModel dlgOrderConfirmViewModel = new DlgMultiCodeOrderConfirmViewModel();
                dlgOrderConfirmViewModel.CallType = _configType;
                dlgOrderConfirmViewModel.ShowConfirm(sendList);
                var dlgResult = ShowDialog<DlgMultiCodeOrderConfirmView>(dlgOrderConfirmViewModel);
                // A dialog closed without a result (null) counts as a cancel, the same as false.
                if (dlgResult == null || dlgResult == false)
                {
                    Logger.Warn("下单确认框时取消");
                    return false;
                }
            }
            // A batch number is requested only after confirmation, and every order in this
            // submission shares it.
            int batchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.MultiAcc);
            foreach (OrderInfo order in sendList)
            {
                order.Batch_no = batchNo;
            }
            SendOrder(sendList);
            //下完单后清空
            CleanAfterOrder();
            return true;
        }

        /// <summary>
        /// Hands the list to the hint view model together with the success and failure counters;
        /// the feedback dialog is shown only when AfterConfirm is set.
        /// </summary>
        private void SendOrder(List<OrderInfo> sendList)
        {
            var stockOrderHint = new LDStockOrderHintViewModel();
            ((WELVAVEX.Client.TradingInfo.BaseOrderHintViewModel)stockOrderHint).TitilText = "订单下达反馈";
            ((WELVAVEX.Client.TradingInfo.BaseOrderHintViewModel)stockOrderHint).IsStock = false;
            stockOrderHint.ShowOrderInfos(sendList, this.SuccessCount, this.FailCount);
            if (_localConfig.AfterConfirm == true)
            {
                ShowDialog<WELVAVEX.Client.TradingInfo.NewStockOrderHintView>(stockOrderHint);
            }
        }

        /// <summary>
        /// Resetting PriceDiff goes through its setter, so a non-zero difference also publishes a
        /// PriceDiff change.
        /// </summary>
        protected override void CleanAfterOrder()
        {
            IsOrderEnable = true;
            if (_localConfig.CleanPrice == true)
            {
                PriceDiff = 0;
            }
            if (_localConfig.CleanQty == true)
            {
                Volume = 0;
            }
        }
        #endregion

        #region 其他
        public override void F5Refresh()
        {
            base.F5Refresh();
        }

        /// <summary>
        /// Runs on StopWork: it saves both configurations and detaches the account handlers, but
        /// unlike UnInit it keeps the aggregator subscriptions.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            this.AccountViewModel.UnInit();
            SaveConfig(this._configType);
            SaveViewConfig(this._viewConfigType);
            AccountViewModel.OnAccountGroupsInfoChanged -= this.OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountsSelectedChanged -= this.OnAccountsSelectedChanged;
        }
        /// <summary>
        /// Unsubscribes first, then releases the account view model, saves view and order config,
        /// and detaches the account events.
        /// </summary>
        public override void UnInit()
        {
            this.UnSubscribe();
            this.AccountViewModel.UnInit();
            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
            AccountViewModel.OnAccountGroupsInfoChanged -= this.OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountsSelectedChanged -= this.OnAccountsSelectedChanged;
        }

        protected override void OnDirChanged(int dir)
        {
            // The base handler runs before the push, which then reads IsSelectBuy for ContrcDir.
            base.OnDirChanged(dir);
            this.CalcParamChangedPush(CalcParamChangedEnum.ContrcDir);
        }

        /// <summary>
        /// 价差 变化触发
        /// </summary>
        /// <param name="isChanged"></param>
        private void OnPriceDiffChanged(bool isChanged)
        {
            this.CalcParamChangedPush(CalcParamChangedEnum.PriceDiff);
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            // A change of price is published under the PriceType kind.
            base.OnPriceChanged(isChanged, value);
            this.CalcParamChangedPush(CalcParamChangedEnum.PriceType);
        }

        public void SetAllCheck(bool? isChecked)
        {
            // After checking or unchecking every account, the push resends the selected account
            // list.
            AccountViewModel.SetAllCheck(isChecked);
            this.CalcParamChangedPush(CalcParamChangedEnum.Accounts);
        }

        #region 账户相关事件
        public void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            // Group changes reported as unchanged publish nothing.
            if (isChanged)
            {
                this.CalcParamChangedPush(CalcParamChangedEnum.Accounts);
            }
        }

        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            this.CalcParamChangedPush(CalcParamChangedEnum.Accounts);
        }
        #endregion
        #endregion

        #region 下单控件 事件转移

        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            // A null selection changes nothing and publishes nothing.
            if (qtytype == null)
            {
                return;
            }
            if (isChanged)
            {
                // 1.合约数量 2.金额
                if (1 == qtytype.Qty_type)
                {
                    // Quantity mode counts whole lots (手) with no decimals.
                    this.VolumeStepValue = 1;
                    this.VolumeDecimal = 0;
                    this.VolumeMaxnum = long.MaxValue;
                    this.VolumeUnit = "手";
                }
                else
                {
                    // Amount mode allows two decimals and counts in units of 万元.
                    this.VolumeStepValue = 1;
                    this.VolumeDecimal = 2;
                    this.VolumeMaxnum = long.MaxValue;
                    this.VolumeUnit = "万元";
                }
                this.CalcParamChangedPush(CalcParamChangedEnum.QtyType);
            }
        }

        public override void OnVolumeChanged(bool isChanged, double value)
        {
            if (isChanged)
            {
                // Only real changes to the volume are published.
                this.CalcParamChangedPush(CalcParamChangedEnum.Volume);
            }
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            // The base handler runs first, then the allotment change is published only when the
            // value changed.
            base.OnAllotTypeChanged(isChanged, value);
            if (isChanged)
            {
                this.CalcParamChangedPush(CalcParamChangedEnum.AllotType);
            }
        }


        #endregion
    }
}
