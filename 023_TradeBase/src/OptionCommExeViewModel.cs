/*
 * Drives the option command-exercise panel. It holds the calculation parameters: price type, price
 * difference, quantity mode (remaining or total ratio) and volume. After Init, each change
 * publishes an OptionCalcParamChangedEventArgs through the event aggregator, and full pushes are
 * also stored in OptionSelectedOrderCenter. DoOK calls DoOrder, which reads this client type's
 * selected rows from that center and splits each row into OrderInfo chunks no larger than the
 * contract's MaxQty. OrderConfirm can show a confirmation dialog, then gives one batch number to
 * every order, shows the feedback view and resets the inputs. UnInit unsubscribes and saves the
 * configuration.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Messages;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TradeBase.Dialogs;
using TradeBase.Option.Model;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public class OptionCommExeViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Backing field for the quantity mode; it is pushed as QtyType 3 when true and 4 when
        /// false.
        /// </summary>
        private bool _byRemainRatio;

        public bool ByRemainRatio
        {
            get { return _byRemainRatio; }
            set
            {
                // Only a real change of this property publishes a QtyType push, and only after
                // Init has set _isInited.
                bool changed = SetProperty(ref _byRemainRatio, value);
                if (changed)
                {
                    OnQtyTypeChanged(changed);
                }
            }
        }

        /// <summary>
        /// Changing this property publishes nothing. LoadConfig sets ByRemainRatio to its
        /// complement, and that property drives the push.
        /// </summary>
        private bool _byTotalRatio;

        public bool ByTotalRatio
        {
            get { return _byTotalRatio; }
            set
            {
                // SetProperty raises the change notification only; no calculation parameters are
                // pushed from here.
                SetProperty(ref _byTotalRatio, value);
            }
        }

        /// <summary>
        /// Whole-number price offset sent as arg.PriceDiff. CleanAfterOrder resets it to 0 when
        /// CleanPrice is set.
        /// </summary>
        private int _priceDiff;

        public int PriceDiff
        {
            get { return _priceDiff; }
            set
            {
                // Publishes a PriceDiff push only when the value actually changed.
                bool changed = SetProperty(ref _priceDiff, value);

                if (changed)
                {
                    OnPriceDiffChanged(changed);
                }
            }
        }

        /// <summary>
        /// Label text for the first quick-quantity button. It is the configured shortcut value plus
        /// "%", so the default 100 becomes "100%".
        /// </summary>
        private string _quantityButtonInfo_1;

        public string QuantityButtonInfo_1
        {
            get { return _quantityButtonInfo_1; }
            set { SetProperty(ref _quantityButtonInfo_1, value); }
        }

        private string _quantityButtonInfo_2;

        public string QuantityButtonInfo_2
        {
            get { return _quantityButtonInfo_2; }
            set { SetProperty(ref _quantityButtonInfo_2, value); }
        }

        private string _quantityButtonInfo_3;

        public string QuantityButtonInfo_3
        {
            get { return _quantityButtonInfo_3; }
            set { SetProperty(ref _quantityButtonInfo_3, value); }
        }

        private string _quantityButtonInfo_4;

        public string QuantityButtonInfo_4
        {
            get { return _quantityButtonInfo_4; }
            set { SetProperty(ref _quantityButtonInfo_4, value); }
        }

        /// <summary>
        /// Blocks CalcParamChangedPush until Init has finished, so properties set while the config
        /// loads publish nothing.
        /// </summary>
        private bool _isInited;

        /// <summary>
        /// Client and config types are set here because Init, LoadConfig and every push read them.
        /// </summary>
        public OptionCommExeViewModel()
        {
            _clientType = Commom.Enums.ClientType.OPTION_COMM_EXE;
            _configType = ConfigType.Deliver_Option_Exercise;
            Volume = 0;
        }                

        /// <summary>
        /// Order matters: subscribe, run the base Init (which calls LoadConfig and sets
        /// ByRemainRatio while pushes are still blocked), add the price types, then set the flag
        /// and send one All push with the complete parameter set.
        /// </summary>
        public void Init()
        {
            Subscribe();             

            Init(_configType, false, false, ConfigType.AnXuanOptionExecuteParam);

            InitPriceType();
            _isInited = true;
            CalcParamChangedPush(CalcParamChangedEnum.All);
        }

        //加载配置，并初始化设置菜单
        protected override void LoadConfig(ConfigType configType)
        {
            // Also rerun by ReLoadViewByConfigChange after the settings dialog is confirmed, so
            // the labels and quantity mode follow the saved settings.
            base.LoadConfig(configType);

            // Reads the same keys and defaults that SetKJCommand uses, so each label matches the
            // volume its shortcut sets.
            QuantityButtonInfo_1 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value1", 100) + "%";
            QuantityButtonInfo_2 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value2", 50) + "%";
            QuantityButtonInfo_3 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value3", 33) + "%";
            QuantityButtonInfo_4 = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value4", 25) + "%";


            // With IsSelectAll missing, the default true gives ByTotalRatio true and ByRemainRatio
            // false.
            ByTotalRatio = ConfigCenter.Instance.GetConfigBool(_configType, "IsSelectAll", true);

            ByRemainRatio = !ByTotalRatio;
        }

        protected override void InitPriceType()
        {
            // The tags 0, 31 and 32 are what the price-type push sends as arg.PriceType.
            PriceTypes.Add(new ParamNameValue("最新价", "0", 0));
            PriceTypes.Add(new ParamNameValue("对手价", "31", 31)); //对手价
            PriceTypes.Add(new ParamNameValue("本方价", "32", 32)); //本方价

            // The saved InputPriceType is used if a tag matches it. Otherwise the first entry (tag
            // 0) is chosen.
            var pricetype = _localConfig.InputPriceType;

            if (PriceTypes.FirstOrDefault(p => p.ParamTag == pricetype) != null)
            {
                PriceType = PriceTypes.FirstOrDefault(p => p.ParamTag == pricetype);
            }
            else
            {
                PriceType = PriceTypes.FirstOrDefault();
            }
        }

        protected override void Subscribe()
        {
            // On a StopWorkEventArg, ForceToSave writes both the panel and view configuration.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        protected override void UnSubscribe()
        {
            // Must detach the same handler that Subscribe attached, or ForceToSave would still run
            // after UnInit.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
        }

        /// <summary>
        /// Builds the parameter snapshot from the current properties. paramType only tells
        /// listeners which field caused the push.
        /// </summary>
        private void CalcParamChangedPush(CalcParamChangedEnum paramType= CalcParamChangedEnum.All)
        {
            if (!_isInited)
            {
                return;
            }

            OptionCalcParamChangedEventArgs arg = new OptionCalcParamChangedEventArgs();
            arg.ClientType = _clientType;
            arg.ParamType = paramType;
            // When no price type is selected, arg.PriceType keeps its default value.
            if (PriceType != null)
            {
                arg.PriceType = PriceType.ParamTag;
            }
            arg.PriceDiff = PriceDiff;
            // OptionCommExeShowViewModel.CalcQty reads 3 as the remaining quantity and 4 as the
            // command quantity (the total ratio).
            arg.QtyType = ByRemainRatio? 3: 4;
            // Volume is cast to double for the event argument.
            arg.Volume = (double)Volume;
            EventAggregator.GetEvent<PubSubEvent<OptionCalcParamChangedEventArgs>>().Publish(arg);

            // Only All pushes are stored in OptionSelectedOrderCenter. Single-field pushes are
            // only published.
            if (paramType == CalcParamChangedEnum.All)
            {
                OptionSelectedOrderCenter.GetInstance().SetOptionCalcParamChangedArgs(_clientType, arg);
            }
        }
        

        ////设置键
        public override void DoSetParam()
        {
            // A new dialog model is built on each call. The configuration is reloaded only when
            // the dialog returns true.
            OptionCommandExeParamDlgViewModel vm = new OptionCommandExeParamDlgViewModel();

            bool? result = ShowDialog<OptionCommandExeParamDlgView>(vm);

            //确定设置，重新加载配置，刷新view
            if (result == true)
            {
                ReLoadViewByConfigChange();
            }
        }

        private void ReLoadViewByConfigChange()
        {
            // Reloads the config values into this view model, then tells listeners for this client
            // type that parameters changed.
            LoadConfig(_configType);

            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs() { ClientType = _clientType });
        }

        public override bool ValidateControl()
        {
            return false;
        }

        public override void DoOK()
        {
            // The order button stays disabled while DoOrder runs. That includes any confirmation
            // and feedback dialogs it opens.
            IsOrderEnable = false;

            LogHelper.Logger.Debug("期权指令交易下单开始");

            DoOrder();

            IsOrderEnable = true;
        }

        public override void DoOrder()
        {
            base.DoOrder();   
            
            // The rows come from OptionSelectedOrderCenter for this client type, already priced
            // and sized by the calculation side.
            var selectList = OptionSelectedOrderCenter.GetInstance().GetOrderData(_clientType);

            List<OrderInfo> reqList = new List<OrderInfo>();

            foreach (var item in selectList)
            {
                // Rows whose quantity or price is below 0.000001, including zero and negative
                // values, are skipped.
                if ((item.Qty < 0.000001) || (item.Price < 0.000001))
                {
                    continue;
                }

                // Any fractional part of the quantity is dropped here.
                long remainOrderQty = (long)item.Qty;

                CodeData codeData = DC.CodeDC.Ins.FastFindFirst(item.ContrcCodeNo);
                // A missing contract returns from DoOrder itself. OrderConfirm is never reached,
                // so no orders are sent, including those built for earlier rows.
                if (codeData == null || codeData.CodeInfo == null)
                {
                    LogHelper.Logger.Error("获取期权基础信息出错！代码编号：" + item.ContrcCodeNo);
                    return;
                }

                long MaxQty = (long)codeData.CodeInfo.MaxQty;

                // A MaxQty of zero or less would break the modulo split below. This exit also
                // drops every order built so far.
                if (MaxQty <= 0)
                {
                    LogHelper.Logger.Error("期权最大数量有误！最大数量：" + MaxQty);
                    return;
                }

                // Each row gets at least one chunk. The first chunk takes the remainder and the
                // rest take MaxQty each. For quantity 250 and MaxQty 100: 250 % 100 = 50 gives 50,
                // leaving 200; 200 % 100 = 0 gives 100, leaving 100; then 100 again, leaving 0,
                // and the loop ends.
                do
                {
                    OrderInfo oi = new OrderInfo();

                    oi.Command_id = item.CommandId;
                    oi.Command_Batch_no = item.CommandBatchNo;
                    oi.Product_No = item.ProductNo;
                    oi.Product_Name = item.ProductName;
                    oi.Asset_account_No = item.AssetAccoNo;
                    oi.Asset_Account_Name = item.AssetAccoName;
                    oi.Exch_group_No = item.ExchGroupNo;
                    oi.Exch_Group_Name = item.ExchGroupName;
                    oi.StockCodeNo = item.ContrcCodeNo;
                    oi.StockCode = item.ContrcCode;
                    oi.StockName = item.ContrcName;
                    oi.Exchange_no = item.ExchNo;
                    oi.Direction = item.OrderDir;
                    oi.ContrcDir = item.ContrcDir;
                    oi.Order_oper_way = "98";
                    oi.LimitPrice = item.Price;
                    oi.VolumeTotalOriginal = remainOrderQty % MaxQty == 0? MaxQty : remainOrderQty % MaxQty;
                    // The amount is the limit price times this chunk's volume, not the row's full
                    // quantity.
                    oi.OrderAmt = oi.LimitPrice * oi.VolumeTotalOriginal;
                    oi.PriceType = OrderPriceType.Fixed;
                    oi.HedgeType = (int)HedgeTag.Speculation;

                    reqList.Add(oi);

                    remainOrderQty = remainOrderQty - oi.VolumeTotalOriginal;

                } while (remainOrderQty >= MaxQty);                

            }

            OrderConfirm(reqList);

        }

        public bool OrderConfirm(List<OrderInfo> sendList)
        {
            // An empty list, for example when every row was skipped, raises an alert on the UI
            // dispatcher and returns false.
            if (sendList.Count == 0)
            {
                Dispatcher.Invoke(() =>
                {
                    Alert("没有可下达的订单！");
                });
                return false;
            }

            // When BeforConfirm is set, anything but a true result from the confirmation dialog
            // cancels the whole list before a batch number is taken.
            if (_localConfig.BeforConfirm)
            {
                DlgMultiCodeOrderConfirmViewModel vm = new DlgMultiCodeOrderConfirmViewModel();
                vm.CallType = _configType;
                vm.ShowConfirm(sendList);
                bool? result = ShowDialog<DlgMultiCodeOrderConfirmView>(vm);
                if (result != true)
                {
                    LogHelper.Logger.Warn("下单确认框时取消");
                    return false;
                }
            }

            // One OWN_CONTRACT batch number is shared by every order in this submission.
            int batch_no = CommomDC.Ins.GetBizBatchNo(BizNoType.OWN_CONTRACT);
            foreach (var sendItem in sendList)
            {
                sendItem.Batch_no = batch_no;
            }

            // The inputs are cleared after SendOrder, and the method returns true whatever the
            // feedback counts are.
            SendOrder(sendList);
            CleanAfterOrder();
            return true;
        }

        private void SendOrder(List<OrderInfo> sendList)
        {
            // The feedback view model is filled with the list and the success and failure counts.
            // The dialog is shown only when AfterConfirm is set.
            LDStockOrderHintViewModel viewModel = new LDStockOrderHintViewModel();
            viewModel.TitilText = "订单下达反馈";
            viewModel.IsStock = false;

            viewModel.ShowOrderInfos(sendList, SuccessCount, FailCount, null);

            if (_localConfig.AfterConfirm)
            {
                ShowDialog<NewStockOrderHintView>(viewModel);
            }
        }

        protected override void CleanAfterOrder()
        {
            // Re-enables ordering. Clearing PriceDiff through its setter publishes a PriceDiff
            // push when its value was not already 0.
            IsOrderEnable = true;

            if (_localConfig.CleanPrice)
            {
                PriceDiff = 0;
            }
            if (_localConfig.CleanQty)
            {
                Volume = 0;
            }
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            // Panel and view configuration are written in this order when work stops.
            SaveConfig(_configType);
            SaveViewConfig(_viewConfigType);
        }


        public override void F5Refresh()
        {
            base.F5Refresh();
        }

        public override void UnInit()
        {
            // Unsubscribes first, so a late StopWorkEventArg cannot start a second save while this
            // one runs.
            UnSubscribe();

            SaveViewConfig(_viewConfigType);
            SaveConfig(_configType);
        }

        private void OnPriceDiffChanged(bool isChanged)
        {
            CalcParamChangedPush(CalcParamChangedEnum.PriceDiff);
        }

        /// <summary>
        /// A price change is pushed as a PriceType change, after the base class has handled it.
        /// </summary>
        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);
            CalcParamChangedPush(CalcParamChangedEnum.PriceType);
        }

        protected void OnQtyTypeChanged(bool isChanged)
        {
            if (isChanged)
            {
                CalcParamChangedPush(CalcParamChangedEnum.QtyType);
            }
        }

        public override void OnVolumeChanged(bool isChanged, double value)
        {
            if (isChanged)
            {
                CalcParamChangedPush(CalcParamChangedEnum.Volume);
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards. Each execution passes its string parameter
        /// to SetKJCommand.
        /// </summary>
        private ICommand choseCountCmd;
        public ICommand ChoseCountCmd
        {
            get
            {
                if (choseCountCmd == null)
                {
                    choseCountCmd = new DelegateCommand<string>(SetKJCommand);
                }
                return choseCountCmd;
            }
        }

        /// <summary>
        ///  快捷键设置
        /// </summary>
        /// <param name="arg"></param>
        private void SetKJCommand(string arg)
        {
            // arg must not be null, because CompareTo is called on it. Only "1" to "4" set a
            // volume; any other string changes nothing.
            if (arg.CompareTo("1") == 0)// ctrl+1
            {
                // Volume gets the raw shortcut number, 100 by default, not an amount derived from
                // it.
                Volume = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value1", 100);
            }
            else if (arg.CompareTo("2") == 0)// ctrl+2
            {
                Volume = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value2", 50);
            }
            else if (arg.CompareTo("3") == 0)// ctrl+3
            {
                Volume = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value3", 33);
            }
            else if (arg.CompareTo("4") == 0)// ctrl+4
            {
                Volume = ConfigCenter.Instance.GetConfigDouble(_configType, "shortcut_value4", 25);
            }
        }
    }
}
