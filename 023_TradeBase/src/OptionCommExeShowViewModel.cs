/*
 * Builds the rows of executable orders for futures commands in the selected batches, pricing each
 * row from the latest quotation and sizing it from shared calculation parameters. Two pub/sub
 * events drive it. A batch selection change rebuilds the whole list and subscribes quotations for
 * contracts not seen before. A parameter change rebuilds, reprices or resizes the existing rows,
 * depending on ParamType. After each recalculation a copy of the list is published to
 * OptionSelectedOrderCenter, a per-client-type singleton store that also holds the calculation
 * parameters and hands readers property-by-property clones; UnInit removes this client type's
 * entry.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.GridViewPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// 执行指令-公用-期指-期货-指令汇总
    /// </summary>
    public class OptionCommExeShowViewModel : BaseGridViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Starts as whatever the center holds for this client type and is replaced by each
        /// matching parameter-change event.
        /// </summary>
        private OptionCalcParamChangedEventArgs _calcParamChange;
        private ObservableCollectionEx<Option.Model.OptionOrderShowInfo> _infoList = new ObservableCollectionEx<Option.Model.OptionOrderShowInfo>();
        /// <summary>
        /// Contracts already sent for quotation subscription; entries are only added, so the list
        /// grows across batch selections and is resubmitted whole on every rebuild.
        /// </summary>
        private List<SubQuotationCode> _subList = new List<SubQuotationCode>();
        /// <summary>
        /// Batch numbers chosen in the command summary; empty until the first selection event, so a
        /// rebuild before then yields no rows.
        /// </summary>
        private List<int> _commandBatchNos = new List<int>();
        public OptionCommExeShowViewModel(BaseGridViewModelInitParam param) : base(param)
        {
            this._calcParamChange = OptionSelectedOrderCenter.GetInstance().GetOptionCalcParamChangedArgs(_clientType);
        }
        public ObservableCollectionEx<Option.Model.OptionOrderShowInfo> InfoList
        {
            get { return _infoList; }
            set
            {
                SetProperty(ref _infoList, value);
            }
        }
        /// <summary>
        /// 计算数量
        /// </summary>
        /// <param name="calcParam"></param>
        private void DoCalcQty(CalcParamChangedEnum calcParam = CalcParamChangedEnum.All)
        {
            // All (the default) rebuilds from scratch by scanning every futures command and
            // keeping those that pass Filter.
            if (calcParam == CalcParamChangedEnum.All)
            {
                var lstData = new List<Option.Model.OptionOrderShowInfo>();
                foreach (CommandData order in DC.CommandDC.Futu.AllData())
                {
                    //收集有增量指令
                    if (Filter(order))
                    {
                        lstData.Add(CreateShowInfo(order));
                        // Deduplicates on code plus exchange number, so each contract is added to
                        // the subscription list once.
                        if (_subList.FirstOrDefault(o => o.Code == order.Code.CodeInfo.Code
                        && o.ExchangeNo == order.Code.CodeInfo.ExchangeNo) == null)
                        {
                            _subList.Add(new SubQuotationCode
                            {
                                Code = order.Code.CodeInfo.Code,
                                StockCodeNo = order.Code.CodeInfo.CodeNo,
                                ExchangeNo = order.Code.CodeInfo.ExchangeNo
                            });
                        }
                    }
                }

                //更新下分数据
                InfoList = new ObservableCollectionEx<Option.Model.OptionOrderShowInfo>(lstData);

                if (_subList != null && _subList.Count > 0)
                {
                    // Passes this as the quotation callback, but OnQuotationRecevied is empty, so
                    // row prices change only when parameters change or the list is rebuilt.
                    DC.QuotationDC.Instance.SubBatchQuotation(_subList, this);
                }
            }
            //价格方式变更时
            else if (calcParam == CalcParamChangedEnum.PriceType || calcParam == CalcParamChangedEnum.PriceDiff)
            {
                // A price-type or price-offset change only reprices the existing rows; quantities
                // and membership stay as they are.
                foreach (var item in this.InfoList)
                {
                    var curprice = GetPrice(item.ExchNo, item.ContrcCode, item.OrderDir == 1);
                    item.Price = curprice;
                }
            }
            //数量或量的方式变更时
            else if (calcParam == CalcParamChangedEnum.QtyType || calcParam == CalcParamChangedEnum.Volume)
            {
                // A quantity-type or volume change only recomputes Qty from each command's current
                // filled and cancelled amounts.
                foreach (var item in this.InfoList)
                {
                    item.Qty = CalcQty(item.CommandId);
                }
            }
            //更新组单指令里传递的对象值
            var tempList = new List<Option.Model.OptionOrderShowInfo>(this.InfoList);
            // Runs for every ParamType, including values that change nothing; the list is copied
            // but its row objects are shared with InfoList.
            OptionSelectedOrderCenter.GetInstance().SetOrderData(_clientType, tempList);
        }

        /// <summary>
        /// A command is kept only when its ExterCommFlag is not 2, its approval status is "2" or
        /// "4", its batch is among the selected ones, and its executor is the current operator.
        /// </summary>
        protected bool Filter(CommandData data)
        {
            //外部指令
            if (data.ExterCommFlag == 2)
            {
                return false;
            }
            if (data.ApprStatus != "2" && data.ApprStatus != "4")
            {
                return false;
            }
            if (!_commandBatchNos.Contains(data.BatchNo))
            {
                return false;
            }
            if (data.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies identity, contract and account fields; when the command has no code info, the
        /// contract fields keep their defaults and the price stays 0. Qty is computed by looking
        /// the command up again by id.
        /// </summary>
        private Option.Model.OptionOrderShowInfo CreateShowInfo(CommandData comm)
        {
            double price = 0;
            Option.Model.OptionOrderShowInfo item = new Option.Model.OptionOrderShowInfo();
            item.CommandId = comm.CommandId;
            item.CommandBatchNo = comm.BatchNo;
            if (comm.Code != null && comm.Code.CodeInfo != null)
            {
                item.ContrcCodeNo = comm.Code.CodeInfo.CodeNo;
                item.ContrcName = comm.Code.CodeInfo.Name;
                item.ContrcUnit = comm.Code.CodeInfo.MinUnit;
                item.ContrcCode = comm.Code.CodeInfo.StockCode;
                item.ExchNo = comm.Code.CodeInfo.ExchangeNo;
                price = GetPrice(comm.Code.CodeInfo.ExchangeNo, comm.Code.CodeInfo.StockCode, comm.CommDir == 1);
            }
            item.OrderDir = comm.CommDir;
            item.ContrcDir = comm.ContrcDir;
            item.Price = price;
            item.ProductNo = comm.ProductNo;
            item.ProductName = comm.ProductName;
            item.ExchGroupNo = comm.ExchGroupNo;
            item.ExchGroupName = comm.ExchGroupName;
            item.AssetAccoNo = comm.AssetAccoNo;
            item.AssetAccoName = comm.AssetAccountName;
            item.Qty = CalcQty(item.CommandId);
            return item;
        }
        /// <summary>
        /// 获取价格
        /// </summary>
        private double GetPrice(int exchNo, string contrcCode, bool isBuy)
        {
            // For a buy, type 31 takes bid 1 and type 32 ask 1; for a sell the two are swapped;
            // type 0 and any other value use the last price. With no quotation the base stays 0.
            double resultPrice = 0;
            var quotation = DC.QuotationDC.Instance.GetLastQuotationData(exchNo, contrcCode, 5000);
            if (quotation != null)
            {
                //买
                if (isBuy)
                {
                    //基准价
                    if (_calcParamChange.PriceType == 0)
                    {
                        resultPrice = quotation.futuData.LastPrice;
                    }
                    //买1价
                    else if (_calcParamChange.PriceType == 31)
                    {
                        resultPrice = quotation.futuData.BidPrice1;
                    }
                    //卖1价
                    else if (_calcParamChange.PriceType == 32)
                    {
                        resultPrice = quotation.futuData.AskPrice1;
                    }
                    else
                    {
                        resultPrice = quotation.futuData.LastPrice;
                    }
                }
                //卖
                else
                {
                    //基准价
                    if (_calcParamChange.PriceType == 0)
                    {
                        resultPrice = quotation.futuData.LastPrice;
                    }
                    //买1价
                    else if (_calcParamChange.PriceType == 31)
                    {
                        resultPrice = quotation.futuData.AskPrice1;
                    }
                    //卖1价
                    else if (_calcParamChange.PriceType == 32)
                    {
                        resultPrice = quotation.futuData.BidPrice1;
                    }
                    else
                    {
                        resultPrice = quotation.futuData.LastPrice;
                    }
                }
            }
            // The offset is PriceDiff ticks of the contract's StepPrice and is applied even
            // without a quotation; e.g. last 3500.2, PriceDiff -2, step 0.2 gives 3499.8.
            var tempCode = DC.CodeDC.Ins.FastFindFirst(exchNo, contrcCode);
            if (tempCode != null && tempCode.CodeInfo != null)
            {
                resultPrice = resultPrice + _calcParamChange.PriceDiff * tempCode.CodeInfo.StepPrice;
            }
            // Negative results become 0; others are rounded to four decimals.
            return resultPrice < 0 ? 0 : Math.Round(resultPrice, 4);
        }
        /// <summary>
        /// 计算数量
        /// </summary>
        private int CalcQty(ulong commandId)
        {
            // Available = command qty − cancelled − ordered − strategy-captured +
            // strategy-ordered; e.g. 1000 − 100 − 300 − 0 + 0 = 600.
            var comm = DC.CommandDC.Futu.FastFindFirst(commandId);
            //挂载可供使用的单量
            int avaQty = (int)(comm.CommandQty - comm.CancelQty
                                   - comm.OrderQty - comm.StrategyCaptQty + comm.StrategyOrderQty);
            int resultQty = 0;
            //剩余量
            if (_calcParamChange.QtyType == 3)
            {
                resultQty = avaQty > 0 ?
                    (int)(_calcParamChange.Volume / 100.0 * avaQty) : 0;
            }
            //指令量
            else if (_calcParamChange.QtyType == 4)
            {
                // QtyType 4 takes Volume percent of the full command qty, then caps it at the
                // available amount; with 1000 commanded, 600 available and Volume 50, 500 stays,
                // while Volume 80 gives 800, which is cut to 600.
                resultQty = (int)(_calcParamChange.Volume / 100.0 * comm.CommandQty);
                if (resultQty > avaQty)
                {
                    resultQty = avaQty;
                }
            }
            //默认可用剩余量
            else
            {
                // Any other QtyType behaves like type 3.
                resultQty = avaQty > 0 ? (int)(_calcParamChange.Volume / 100.0 * avaQty) : 0;
            }
            return resultQty;
        }
        #region 方法
        /// <summary>
        /// 显示和加载
        /// </summary>
        public override void Init()
        {
            base.Init();
        }
        #endregion

        #region 继承重写方法
        protected override void Subscribe()
        {
            // The same handler references are passed to Unsubscribe in UnSubscribe, so the pairs
            // must stay matched.
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Subscribe(UpdateSelectCommandSum);
            EventAggregator.GetEvent<PubSubEvent<OptionCalcParamChangedEventArgs>>().Subscribe(UpdateCalcParam);
            base.Subscribe();
        }
        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<ExeCommandSumSelectionChangedEventArgs>>().Unsubscribe(UpdateSelectCommandSum);
            EventAggregator.GetEvent<PubSubEvent<OptionCalcParamChangedEventArgs>>().Unsubscribe(UpdateCalcParam);
            base.UnSubscribe();
        }
        private void UpdateSelectCommandSum(ExeCommandSumSelectionChangedEventArgs args)
        {
            // These events reach every subscriber, so only events for this view's client type are
            // handled.
            if (args == null || args.ClientType != this._clientType)
            {
                return;
            }
            // A new batch selection always triggers a full rebuild.
            this._commandBatchNos = args.CommandBatchNos;
            DoCalcQty();
        }
        private void UpdateCalcParam(OptionCalcParamChangedEventArgs args)
        {
            if (args == null || args.ClientType != this._clientType)
            {
                return;
            }
            // The whole event object becomes the new parameter set; its ParamType decides whether
            // the update is partial or full.
            this._calcParamChange = args;
            DoCalcQty(_calcParamChange.ParamType);
        }
        /// <summary>
        /// 释放方法
        /// </summary>
        public override void UnInit()
        {
            // Removes this client type's published rows so readers get an empty list once this
            // view is released.
            OptionSelectedOrderCenter.GetInstance().CleanOrderData(_clientType);
            base.UnInit();
        }
        public void OnQuotationRecevied(QuotationData obj)
        {

        }
        #endregion
    }

    #region 全局事件
    /// <summary>
    /// 期指计算参数变化的消息
    /// </summary>
    public class OptionCalcParamChangedEventArgs : BaseEventArgs
    {
        /// <summary>
        /// 变化的参数类型
        /// </summary>
        public CalcParamChangedEnum ParamType { get; set; }
        /// <summary>
        /// 合约方向
        /// </summary>
        public int ContrcDir { get; set; }
        /// <summary>
        /// 价格方式
        /// </summary>
        public int PriceType { get; set; } = -1;
        /// <summary>
        /// 价格变动
        /// </summary>
        public int PriceDiff { get; set; }
        /// <summary>
        /// 数量方式
        /// </summary>
        public int QtyType { get; set; }
        /// <summary>
        /// 量
        /// </summary>
        public double Volume { get; set; }
        /// <summary>
        /// 分配类型
        /// </summary>
        public int AllotType { get; set; }
        /// <summary>
        /// 账户信息列表
        /// </summary>
        public List<AccountItem> Accounts { set; get; }
    }
    /// <summary>
    /// 期指计算参数及选中指令数据中心
    /// </summary>
    public class OptionSelectedOrderCenter
    {
        /// <summary>
        /// Lazy singleton created with double-checked locking; only creation is locked, not the
        /// dictionaries inside.
        /// </summary>
        private static object locker = new object();
        static OptionSelectedOrderCenter instance;

        public static OptionSelectedOrderCenter GetInstance()
        {
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new OptionSelectedOrderCenter();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// 期指计算参数
        /// </summary>
        private Dictionary<WELVAVEX.Client.Commom.Enums.ClientType, OptionCalcParamChangedEventArgs> _argsData = new Dictionary<WELVAVEX.Client.Commom.Enums.ClientType, OptionCalcParamChangedEventArgs>();

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="clientType"></param>
        /// <param name="args"></param>
        public void SetOptionCalcParamChangedArgs(WELVAVEX.Client.Commom.Enums.ClientType clientType, OptionCalcParamChangedEventArgs args)
        {
            // Adds the entry or overwrites an existing one for the client type.
            OptionCalcParamChangedEventArgs data;
            if (_argsData.TryGetValue(clientType, out data))
            {
                _argsData[clientType] = args;
                return;
            }
            _argsData.Add(clientType, args);
        }
        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public OptionCalcParamChangedEventArgs GetOptionCalcParamChangedArgs(WELVAVEX.Client.Commom.Enums.ClientType clientType)
        {
            // Returns null when nothing has been stored for the client type.
            OptionCalcParamChangedEventArgs rValue = null;
            _argsData.TryGetValue(clientType, out rValue);
            return rValue;
        }


        private Dictionary<WELVAVEX.Client.Commom.Enums.ClientType, List<Option.Model.OptionOrderShowInfo>> _dicOrderData
              = new Dictionary<WELVAVEX.Client.Commom.Enums.ClientType, List<Option.Model.OptionOrderShowInfo>>();
        /// <summary>
        /// Stores the list reference passed in; DoCalcQty passes a fresh list on each call.
        /// </summary>
        public void SetOrderData(WELVAVEX.Client.Commom.Enums.ClientType clientType, List<Option.Model.OptionOrderShowInfo> selectedData)
        {
            List<Option.Model.OptionOrderShowInfo> lstData = new List<Option.Model.OptionOrderShowInfo>();
            if (_dicOrderData.TryGetValue(clientType, out lstData))
            {
                _dicOrderData[clientType] = selectedData;
                return;
            }
            _dicOrderData.Add(clientType, selectedData);
        }
        /// <summary>
        /// 组单界面关闭时清理相关数据
        /// </summary>
        /// <param name="clientType"></param>
        public void CleanOrderData(WELVAVEX.Client.Commom.Enums.ClientType clientType)
        {
            // Removing an absent client type is a no-op.
            List<Option.Model.OptionOrderShowInfo> lstData = new List<Option.Model.OptionOrderShowInfo>();
            if (_dicOrderData.TryGetValue(clientType, out lstData))
            {
                _dicOrderData.Remove(clientType);
            }
        }

        /// <summary>
        /// 克隆数据，不然会影响整体逻辑
        /// </summary>
        /// <param name="clientType"></param>
        /// <returns></returns>
        public List<Option.Model.OptionOrderShowInfo> GetOrderData(WELVAVEX.Client.Commom.Enums.ClientType clientType)
        {
            // Returns clones so callers can change rows without affecting the stored ones; if no
            // entry exists, the result is an empty list.
            List<Option.Model.OptionOrderShowInfo> lstData = new List<Option.Model.OptionOrderShowInfo>();
            List<Option.Model.OptionOrderShowInfo> tempData = new List<Option.Model.OptionOrderShowInfo>();
            if (_dicOrderData.TryGetValue(clientType, out tempData))
            {
                foreach (var item in tempData)
                {
                    lstData.Add(CloneModel(item));
                }
            }
            return lstData;
        }

        /// <summary>
        /// 克隆模型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oModel"></param>
        /// <returns></returns>
        private T CloneModel<T>(T oModel)
        {
            // Shallow copy: needs a parameterless constructor, copies public instance properties
            // and fields by reference, and any member whose get or set throws is skipped and keeps
            // its default.
            var result = default(T);
            var ss = typeof(T);
            result = (T)Activator.CreateInstance(ss);
            foreach (PropertyInfo p in ss.GetProperties())
            {
                try
                {
                    object value = p.GetValue(oModel, null);
                    p.SetValue(result, value, null);
                }
                catch
                {
                    continue;
                }
            }
            foreach (FieldInfo f in ss.GetFields())
            {
                try
                {
                    object value = f.GetValue(oModel);
                    f.SetValue(result, value);
                }
                catch
                {
                    continue;
                }
            }
            return result;
        }
    }
    #endregion
}
