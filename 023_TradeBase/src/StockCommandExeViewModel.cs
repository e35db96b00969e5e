/*
 * Turns a selection of command batches into executable order rows and sends them. A batch
 * selection event loads the approved commands of those batches as rows, keeps each command's
 * remaining quantity for this operator and the strictest limit price, fills code, direction,
 * quantity and price, and then splits the entered quantity over the selected rows on the plugin
 * work dispatcher. Each split and each pushed command update republishes the rows to the account
 * list. DoOK sends the split as orders of a new batch or as algorithmic orders. It may first
 * detour through DoRiskCalc, which re-enters DoOK with _fromRisk set. Init must run before any of
 * this, and UnInit removes what Subscribe added.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TradeBase.BaseInfo;

namespace TradeBase
{
    /// <summary>
    /// View model of the stock command execution screen. The selected command batches (from the
    /// command summary list) fill the code, direction, remaining quantity and limit price; the
    /// entered price and quantity are split over the selected command rows and sent as orders,
    /// or as algorithmic orders when the strategy panel asks for them.
    /// </summary>
    public class StockCommandExeViewModel : CommandExeBaseViewModel
    {
        /// <summary>
        /// Raised by DoOK with "txtEntrustPrice", so the view can return focus to the price box
        /// after each send.
        /// </summary>
        public delegate void ControlFocusHandler(string controlName);
        public event ControlFocusHandler ControlFocusEvent;

        /// <summary>
        /// Every calculation gets _model and _riskModel through GetCalcParam, so splitting, order
        /// generation and confirmation all work on these same instances.
        /// </summary>
        protected TradeBaseModel _model = new TradeBaseModel();
        protected RiskModel _riskModel = new RiskModel();
        /// <summary>
        /// Remaining quantity per command id, and RemainQty is set to the sum of its values.
        /// Commands that do not count for this operator are kept at 0 rather than removed. A new
        /// batch selection replaces the whole dictionary, and CommandChanged writes into it on the
        /// work dispatcher.
        /// </summary>
        private ConcurrentDictionary<ulong, double> _commRemainQtyDic = new ConcurrentDictionary<ulong, double>();
        /// <summary>
        /// Batches currently loaded. While it is empty, DoOK and CommandChanged do nothing.
        /// Cancel-by-price also uses it to keep only orders of these batches.
        /// </summary>
        private List<int> _batchNos = new List<int>();
        /// <summary>
        /// True only while DoRiskCalc re-enters DoOK after the trial dialog is accepted. DoOK then
        /// skips the pre-order trial, and the flag is passed on to the strategy and the order
        /// confirmation.
        /// </summary>
        private bool _fromRisk;
        /// <summary>
        /// Set by a new batch selection and cleared by the next UpdateAccountList, so the account
        /// list is told only once that its row set was replaced.
        /// </summary>
        private bool _needChange;
        private StrategyParamModel _strategyParamModel;

        public StrategyParamModel StrategyParamModel
        {
            get { return _strategyParamModel; }
            set { SetProperty(ref _strategyParamModel, value, "StrategyParamModel"); }
        }

        /// <summary>Screen settings key; the margin screen overrides it.</summary>
        protected virtual ConfigType ExeConfigType
        {
            get { return ConfigType.CommandOrderConfig; }
        }

        protected virtual ClientType ExeClientType
        {
            get { return ClientType.CommandOrder; }
        }

        /// <summary>
        /// The ways of the screen's orders and strategies, which its order and strategy grids list
        /// (the order way is the one its command summary's single execution sends with, "15").
        /// </summary>
        protected virtual string[] ExeOperWays
        {
            get { return OrderOperKindConstType.CommandOrderView; }
        }

        /// <summary>Whether a command direction buys (limit is a ceiling) rather than sells (limit is a floor).</summary>
        protected virtual bool IsBuyDir(int dir)
        {
            return dir == OrderDir.BUY;
        }

        protected virtual bool IsSellDir(int dir)
        {
            return dir == OrderDir.SELL;
        }

        /// <summary>
        /// _notCalc stays true while the settings, type lists and strategy panel are set up, and is
        /// cleared only at the end. The config and client types must be set before LoadViewConfig
        /// and LoadConfig, and StrategyParamModel is built from _localConfig, so it comes after
        /// LoadConfig.
        /// </summary>
        public virtual void Init()
        {
            _notCalc = true;
            IsShowAllot = true;
            _configType = ExeConfigType;
            _clientType = ExeClientType;
            LoadViewConfig(_configType);
            LoadConfig(_configType);
            Subscribe();
            QtyTypeInfosInit();
            AllotTypeInfosInit();
            ShortCutKeyInit();
            PriceTypeInfosInit();
            _riskModel.IsStock = true;
            StrategyParamModel = new StrategyParamModel(_localConfig, false, 10110011, _clientType);
            StrategyParamModel.CanDoArithmeticCommand();
            _notCalc = false;
        }

        /// <summary>
        /// Only turns order entry back on; it does not reload commands or recalculate.
        /// </summary>
        public void F5Refresh()
        {
            IsOrderEnable = true;
        }

        /// <summary>
        /// Subscriptions are dropped before the settings are saved, in the same save order as
        /// ForceToSave.
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();
            SaveConfig(_configType);
            SaveViewConfig(_configType);
        }

        protected override void Subscribe()
        {
            // The data-changed subscription is kept by token for UnSubscribe; the three aggregator
            // events are removed by handler instead.
            SubscriToken = DataChangedHelper.Subscribe<CommandData>(FilterData._1ST, CommandChanged);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Subscribe(OnSelectedCommandSumInfos);
            EventAggregator.GetEvent<PubSubEvent<CommandSelectedChangeEventArgs>>().Subscribe(OnSelectedCommandDetialInfos);
        }

        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Unsubscribe(OnSelectedCommandSumInfos);
            EventAggregator.GetEvent<PubSubEvent<CommandSelectedChangeEventArgs>>().Unsubscribe(OnSelectedCommandDetialInfos);
            DataChangedHelper.Unsubscribe<CommandData>(SubscriToken);
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);
            // StrategyParamModel is only created near the end of Init, so it may still be null
            // here.
            StrategyParamModel?.CommandPriceChanged(value);
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);
            // A different allotment type changes each row's share, so the split is redone.
            DoCalcQty();
        }

        /// <summary>
        /// The order quantity is split over the selected rows on the plugin dispatcher, only when
        /// the selected code is the commands' code.
        /// </summary>
        public override void DoCalcQty()
        {
            base.DoCalcQty();
            // No rows or no selected code means nothing to split. A code that differs from the
            // first row's code also skips the split, e.g. after the user types another stock.
            if (StockCommandInfos == null || StockCommandInfos.Count == 0 || SelectedContractCode == null)
                return;
            if (SelectedContractCode.CodeNo != StockCommandInfos[0].StockCodeNo)
                return;
            // IsBusy stays true while the queued split runs, and DoOK refuses to send while it is
            // set. Order entry is also off until the split ends.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, new Action(() =>
            {
                IsBusy = true;
                IsOrderEnable = false;
                GetCalcParam();
                // Only rows with IsSelect get quantities, and UpdateAccountList then publishes all
                // rows.
                _model.CommandTradeCalclateQty(StockCommandInfos.Where(p => p.IsSelect), _calcParam);
                UpdateAccountList();
                IsBusy = false;
                IsOrderEnable = true;
            }));
        }

        public override void GetCalcParam()
        {
            base.GetCalcParam();
            _calcParam.Model = _model;
            _calcParam.RiskModel = _riskModel;
            _calcParam.StrategyParamModel = StrategyParamModel;
            _calcParam.IsArithmeticTrade = StrategyParamModel != null && StrategyParamModel.IsArithmeticTrade;
            // Sums cover selected rows only, and AccountCount leaves out rows with status "7".
            // Example: selected rows with remaining 300 and 200, one of them status "7", give
            // RemainQty 500 and AccountCount 1.
            var selected = StockCommandInfos == null ? new List<AccountItem>() : StockCommandInfos.Where(p => p.IsSelect).ToList();
            _calcParam.RemainQty = selected.Sum(p => p.RealRemainingQty);
            _calcParam.CommandQty = selected.Sum(p => p.CommandQty);
            _calcParam.AccountCount = selected.Count(p => p.CommandStatus != "7");
            _calcParam.DeclareType = PriceTypeInfo == null ? 0 : PriceTypeInfo.Price_type;
            _calcParam.IsCommandTrade = true;
            // Index 0 is the order way and index 1 the strategy way, so an override of ExeOperWays
            // needs at least two entries.
            _calcParam.OrderOperWay = ExeOperWays[0];
            _calcParam.StrategyOperWay = ExeOperWays[1];
        }

        /// <summary>
        /// Sends the split quantities of the selected rows: as algorithmic orders when the
        /// strategy panel has an algorithm on, else as orders of one new batch, confirmed through
        /// the risk model. With "befor_order_dorisk" the risk trial comes first.
        /// </summary>
        public override void DoOK()
        {
            if (IsBusy)
            {
                Alert("数据正在计算中，请稍后下单！");
                return;
            }
            base.DoOK();
            // Without loaded batches or rows there is nothing to send.
            if (_batchNos.Count == 0 || StockCommandInfos == null)
                return;
            // With "befor_order_dorisk" on, DoOK hands off to DoRiskCalc and returns. DoRiskCalc
            // calls back with _fromRisk set, which skips this branch.
            if (!_fromRisk && ConfigCenter.Instance.GetConfigBool(_configType, "befor_order_dorisk", false))
            {
                DoRiskCalc();
                return;
            }
            IsOrderEnable = false;
            GetCalcParam();
            // Volume is read before sending, so "auto_save_qty" can restore it afterwards;
            // otherwise it is reset to 0.
            double? volume = Volume;
            var accounts = StockCommandInfos.Where(p => p.IsSelect).ToList();
            // Algorithmic orders need the panel to allow them and have them on. An error is shown
            // only when DoStrategy fails and also returns a message.
            if (StrategyParamModel != null && StrategyParamModel.IsCanDoArithmeticTrade && StrategyParamModel.IsArithmeticTrade)
            {
                string errorMsg = string.Empty;
                if (!StrategyParamModel.DoStrategy(_fromRisk, accounts, _calcParam, ref errorMsg) && !string.IsNullOrWhiteSpace(errorMsg))
                    Alert(errorMsg);
            }
            else
            {
                SendOrders(accounts);
            }
            IsOrderEnable = true;
            Volume = ConfigCenter.Instance.GetConfigBool(_configType, "auto_save_qty", false) ? volume : 0;
            ControlFocusEvent?.Invoke("txtEntrustPrice");
        }

        /// <summary>
        /// Each send draws a new CommandTrading batch number. GenerationMutilOrder fills totalQty
        /// and sendId by ref, and totalQty goes on to OrderConfirm.
        /// </summary>
        protected virtual void SendOrders(List<AccountItem> accounts)
        {
            long totalQty = 0;
            int sendId = 0;
            var orders = _model.GenerationMutilOrder(ref totalQty, ref sendId, CommomDC.Ins.GetBizBatchNo(BizNoType.CommandTrading), accounts, _calcParam);
            _riskModel.OrderConfirm(orders, accounts, _calcParam, totalQty, _fromRisk, _configType);
        }

        public override void DoRiskCalc()
        {
            base.DoRiskCalc();
            if (StockCommandInfos == null)
                return;
            GetCalcParam();
            // Only selected rows without status "7" and with a positive split quantity enter the
            // trial.
            var infos = StockCommandInfos.Where(p => p.IsSelect && p.CommandStatus != "7" && p.OrderQty != null && p.OrderQty > 0).ToList();
            if (infos.Count == 0)
            {
                Alert("试算数量为0！");
                return;
            }
            // The trial infos and ShowCommandInfoRsps share one batch number, and the real send
            // later draws its own in SendOrders.
            int batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.CommandTrading);
            _riskModel.ShowCommandInfoRsps(_model.GetMultiRiskInfos(infos, batchNo, _calcParam), batchNo, 2);
            // _fromRisk is set only around this DoOK call, so the trial is not asked for again; it
            // is cleared afterwards, even when nothing was sent.
            if (ShowDialog<MultiRiskCalcView>(_riskModel) == true)
            {
                _fromRisk = true;
                DoOK();
                _fromRisk = false;
            }
        }

        /// <summary>
        /// A double click on an order book level: the still open orders of the loaded commands at
        /// that price are cancelled (after the confirmation the settings ask for).
        /// </summary>
        public void CancelOrModifyByRightHangVolume(double price)
        {
            GetCalcParam();
            // Kept: orders on the selected code, in a loaded batch, and with one of the five
            // listed statuses.
            var cancelList = _model.FindOrderInfosByPrice(_calcParam, price)
                .Where(o => o.StockCodeNo == SelectedContractCode.CodeNo
                    && _batchNos.Contains(o.Command_Batch_no)
                    && (o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "3" || o.OrderStatus == "5" || o.OrderStatus == "b"))
                .ToList();
            if (cancelList.Count == 0)
                return;
            // The confirmation is on by default when the setting is absent.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.CommandOrderConfig, "is_befor_cancel_confirm", true)
                && Confirm("撤销价格" + price + "上的" + cancelList.Count + "笔委托？") != true)
                return;
            var vm = new LDStockCancelHintViewModel();
            vm.IsStock = true;
            vm.ShowOrderInfoRsps(cancelList, 0, 0);
            ShowDialog<StockCancelHintView>(vm);
        }

        /// <summary>
        /// A new selection of command batches: the approved commands of those batches, executed
        /// by this operator, become the rows; the first fills code, direction and price.
        /// </summary>
        private void OnSelectedCommandSumInfos(ExeCommandSumSelectionChangedEventArgs arg)
        {
            // Several screens publish this event, so selections for another client type are
            // ignored.
            if (arg == null || arg.ClientType != _clientType)
                return;
            // The limit is cleared before rebuilding, so UpdateLimitPrice starts from the new
            // commands only.
            _notCalc = true;
            isLimitPrice = false;
            LimitPrice = 0;
            _batchNos = arg.CommandBatchNos == null ? new List<int>() : new List<int>(arg.CommandBatchNos);
            _commRemainQtyDic = new ConcurrentDictionary<ulong, double>();
            int operatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            // Only commands with ApprStatus "2" or "4" become rows.
            var commands = CommandDC.Secu.FindAll(p => _batchNos.Contains(p.BatchNo) && (p.ApprStatus == "2" || p.ApprStatus == "4"));
            var accounts = new List<AccountItem>();
            foreach (var command in commands)
            {
                var account = new AccountItem(command, 0, true);
                // A row with the same CommandID keeps its OrderQty, so reselecting a batch keeps
                // split quantities already entered.
                var old = StockCommandInfos?.FirstOrDefault(o => o.CommandID == account.CommandID);
                if (old != null)
                    account.OrderQty = old.OrderQty;
                account.AllAMT = AllAMT;
                accounts.Add(account);
                _commRemainQtyDic[command.CommandId] = RemainOf(command, operatorNo);
                UpdateLimitPrice(command);
            }
            StockCommandInfos = accounts;
            RemainQty = _commRemainQtyDic.Sum(p => p.Value);
            // The first command fills the screen. With no commands this is null, and
            // UpdateViewParam returns without changes.
            UpdateViewParam(commands.FirstOrDefault());
            _notCalc = false;
            // _needChange is set so that the publish after the split marks the row set as
            // replaced.
            _needChange = true;
            DoCalcQty();
        }

        /// <summary>
        /// Returns 0 for status "7", for a command executed by another operator, or for ApprStatus
        /// "1"; otherwise the command's RemainQty. RemainQty therefore counts only this operator's
        /// open share.
        /// </summary>
        private static double RemainOf(CommandData command, int operatorNo)
        {
            if (command.CommandStatus == "7" || command.CommExecutor != operatorNo || command.ApprStatus == "1")
                return 0;
            return command.RemainQty;
        }

        /// <summary>The strictest limit of the open commands: the lowest for buys, the highest for sells.</summary>
        private void UpdateLimitPrice(CommandData command)
        {
            // A command without a positive limit, or with status "7", leaves the limit as it is.
            if (command.LimitPrice <= 0 || command.CommandStatus == "7")
                return;
            // A zero LimitPrice means unset, so the first limit is taken. Example: buy limits 10.5
            // then 10.2 give 10.2; sell limits 9.8 then 10.1 give 10.1. LimitPrice is reset only
            // on a new selection, so pushed updates can only make it stricter.
            if (LimitPrice <= 0
                || (IsBuyDir(command.CommDir) && command.LimitPrice < LimitPrice)
                || (!IsBuyDir(command.CommDir) && command.LimitPrice > LimitPrice))
                LimitPrice = command.LimitPrice;
            isLimitPrice = true;
        }

        /// <summary>
        /// Code, direction, quantity and price of the screen from a command: the price is the
        /// limit with auto price on, else the last price held to the limit.
        /// </summary>
        private void UpdateViewParam(CommandData command)
        {
            if (command == null || command.Code == null || command.Code.CodeInfo == null)
                return;
            CodeText = command.Code.CodeInfo.StockCode;
            SelectedContractCode = command.Code.CodeInfo;
            Dir = command.CommDir;
            // Any direction that is neither buy nor sell is tagged "goal".
            TagCommandDir = IsBuyDir(command.CommDir) ? "buy" : (IsSellDir(command.CommDir) ? "sell" : "goal");
            Volume = _localConfig.IsAutoQty ? RemainQty : 0;
            double price = 0;
            // With auto price on, the limit is used even when it is 0, and the price > 0 check
            // below then leaves Price unchanged.
            if (_localConfig.IsAutoPrice)
            {
                price = LimitPrice;
            }
            else if (RealTimeData != null)
            {
                // Falls back to the previous close when there is no last price. Example: a buy at
                // last price 10.6 with limit 10.2 is lowered to 10.2.
                price = RealTimeData.LastPrice > 0 ? RealTimeData.LastPrice : RealTimeData.PrevClose;
                if (LimitPrice > 0 && IsBuyDir(command.CommDir) && price > LimitPrice)
                    price = LimitPrice;
                if (LimitPrice > 0 && IsSellDir(command.CommDir) && price < LimitPrice)
                    price = LimitPrice;
            }
            if (price > 0)
                Price = price;
        }

        /// <summary>Row selection changed in the account list: the remaining quantity follows the selected rows.</summary>
        private void OnSelectedCommandDetialInfos(CommandSelectedChangeEventArgs obj)
        {
            if (obj == null || obj.ClientType != _clientType || StockCommandInfos == null)
                return;
            // Sums RealRemainingQty of the selected rows, whereas a batch load and pushed updates
            // sum the per-operator dictionary.
            double remain = StockCommandInfos.Where(p => p.IsSelect).Sum(p => p.RealRemainingQty);
            bool changed = RemainQty != remain;
            RemainQty = remain;
            // With quantity type 1, the volume is held to the remaining quantity. Example: volume
            // 1000 with 600 remaining becomes 600.
            if (QtyTypeInfo != null && QtyTypeInfo.Qty_type == 1 && Volume > RemainQty)
                Volume = RemainQty;
            // The split is redone only when the remaining quantity actually changed.
            if (changed)
                DoCalcQty();
        }

        /// <summary>Pushed commands of the loaded batches update their rows and the remaining quantity.</summary>
        private void CommandChanged(DataChangedEventArgs<CommandData> infos)
        {
            if (infos == null || infos.Datas == null || _batchNos.Count == 0)
                return;
            // Rows and the dictionary are updated on the same work dispatcher that runs the split.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, new Action(() =>
            {
                int operatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
                // Pushed commands without a row still update the dictionary and the limit, but
                // they are not added as rows.
                foreach (CommandData info in infos.Datas.Where(p => _batchNos.Contains(p.BatchNo)))
                {
                    var row = StockCommandInfos?.FirstOrDefault(p => p.CommandID == info.CommandId);
                    if (row != null)
                        row.Update(info);
                    _commRemainQtyDic[info.CommandId] = RemainOf(info, operatorNo);
                    UpdateLimitPrice(info);
                }
                // The rows are republished, but no new split is calculated.
                RemainQty = _commRemainQtyDic.Sum(p => p.Value);
                UpdateAccountList();
            }));
        }

        /// <summary>Hands the rows to the account list of the same client type.</summary>
        private void UpdateAccountList()
        {
            var arg = new CommandExeAccountEventArgs();
            arg.Price = AllAMT;
            // The list is copied, so subscribers get their own list; the row objects are still
            // shared.
            arg.AccountCommands = StockCommandInfos == null ? new List<AccountItem>() : new List<AccountItem>(StockCommandInfos);
            arg.NeedChange = _needChange;
            arg.ClientType = _clientType;
            _needChange = false;
            EventAggregator.GetEvent<PubSubEvent<CommandExeAccountEventArgs>>().Publish(arg);
        }

        /// <summary>
        /// Saves settings when work stops, without dropping any subscription.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveViewConfig(_configType);
            SaveConfig(_configType);
        }
    }
}
