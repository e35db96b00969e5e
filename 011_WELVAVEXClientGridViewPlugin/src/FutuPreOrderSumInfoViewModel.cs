/*
 * Shows conditional futures orders as one summary row per batch number, taken from the
 * PreFutuOrderDC store. GetInfo rebuilds the whole list on the plugin's work dispatcher, and
 * UpdatePreFutuOrderData handles pushed changes by rebuilding only the batches they touch and then
 * updating, removing or inserting those rows on the UI thread. GetPreOrderSumInfo builds each row
 * and calls ConvertMultiParam to turn the trigger parameter string into readable text. Filter
 * decides which batches are shown. Selection changes go through InfoIsSelectedChanged, which sets
 * the tri-state IsAllSelected and publishes the selected batch numbers; DoCancel collects the
 * cancellable orders of the selected batches and shows confirmation and feedback dialogs.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.TradingInfo.Dialogs;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuPreOrderSumInfoViewModel : BaseGridViewModel
    {
        #region 构造函数
        public FutuPreOrderSumInfoViewModel(BaseGridViewModelInitParam param)
           : base(param)
        { }
        #endregion

        #region 属性
        #region InfoList

        /// <summary>
        /// Holds one PreFutuOrderInfo per visible batch. GetInfo replaces the whole collection,
        /// while UpdateOldPreOrderInfo edits it in place through Insert, Remove and Update.
        /// </summary>
        private ObservableCollectionEx<PreFutuOrderInfo> _infoList = new ObservableCollectionEx<PreFutuOrderInfo>();

        public ObservableCollectionEx<PreFutuOrderInfo> InfoList
        {
            get
            {
                return _infoList;
            }
            set
            {
                SetProperty(ref _infoList, value);
            }
        }

        #endregion

        #region IsTradInvalidCheck

        /// <summary>
        /// When false, which is the default for a bool field, Filter hides any batch whose orders
        /// all have status "5".
        /// </summary>
        private bool _isTradInvalidCheck;
        public bool IsTradInvalidCheck
        {
            get
            {
                return _isTradInvalidCheck;
            }
            set
            {
                SetProperty(ref _isTradInvalidCheck, value);
            }
        }

        #endregion
        #endregion

        #region 方法
        #region GetInfo
        /// <summary>
        /// 获取数据
        /// </summary>
        public override void GetInfo()
        {
            // Grouping and filtering run on this plugin's work dispatcher. Only the clearing of
            // the old list and the final assignment go to the UI thread.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Invoke blocks until the UI thread has cleared the old rows. Their
                // IsSelected_ChangedHandler subscriptions are removed first, so discarded rows no
                // longer call InfoIsSelectedChanged.
                Dispatcher.Invoke(new Action(() =>
                {
                    if (InfoList != null && InfoList.Count > 0)
                    {
                        foreach (PreFutuOrderInfo item in InfoList)
                        {
                            item.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                        }
                        InfoList.Clear();
                    }
                }));

                var list = DC.PreFutuOrderDC.Ins.AllData();

                var tempList = new List<PreFutuOrderInfo>();

                // Each group is one batch and becomes one summary row. The groups come from
                // GroupBy, so none of them is empty.
                var datas = list.GroupBy(o => o.BatchNo);
                foreach (var sumData in datas)
                {
                    var info = GetPreOrderSumInfo(sumData);

                    if (Filter(info, sumData))
                    {
                        // The handler is attached only to rows that pass Filter. This pairs with
                        // the detach in the clearing step and in UpdateOldPreOrderInfo.
                        info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                        tempList.Add(info);
                    }
                }

                // BeginInvoke does not wait for the UI thread. Rows are sorted by BatchNo, highest
                // first, and pushed new batches are inserted at index 0, which is also the top.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InfoList = new ObservableCollectionEx<PreFutuOrderInfo>(tempList.OrderByDescending(o => o.BatchNo));
                }));



            });
        }
        #endregion

        #region GetPreOrderSumInfo
        /// <summary>
        /// Any field on which the batch's orders differ is collapsed: names and codes become "混合"
        /// and numeric flags become 0. Price, trigger parameters and the validity dates and times
        /// are taken from the first order only. Quantity is summed, so orders of 3 and 5 give 8.
        /// </summary>
        private PreFutuOrderInfo GetPreOrderSumInfo(IGrouping<int, PreFutuOrderData> sumData)
        {
            PreFutuOrderInfo info = new PreFutuOrderInfo();

            info.BatchNo = sumData.FirstOrDefault().BatchNo;

            //预埋单状态， 3=等待撤销 2=执行成功 7=执行失败 5=失效 1=未触发 4=已触发 8=未运行 12=条件单已执行
            info.PreOrderStatus = GetPreOrderSumStatus(sumData);

            //商品
            if (sumData.Select(o => o.ProductNo).Distinct().Count() > 1)
            {

                info.ProductName = "混合";
            }
            else
            {
                info.ProductName = sumData.FirstOrDefault().ProductName;
            }

            //代码合约
            if (sumData.Select(o => o.Code.CodeInfo.CodeNo).Distinct().Count() > 1)
            {

                info.Code = "混合";
                info.CodeName = "混合";
            }
            else
            {
                info.Code = sumData.FirstOrDefault().Code.CodeInfo.Code;
                info.CodeName =sumData.FirstOrDefault().Code.CodeInfo.Name;
            }

            //买卖方向
            if (sumData.Select(o => o.OrderDir).Distinct().Count() > 1)
            {
                // An OrderDir of 0 marks a batch that contains both directions.
                info.OrderDir = 0;
            }
            else
            {
                info.OrderDir = sumData.FirstOrDefault().OrderDir;
            }

            //备兑标记
            if (sumData.Select(o => o.ContrcDir).Distinct().Count() > 1)
            {
                info.ContrcDir = 0;
            }
            else
            {
                info.ContrcDir = sumData.FirstOrDefault().ContrcDir;
            }




            //预埋单触发类型 PreOrderMultiParam
            ConvertMultiParam(sumData.FirstOrDefault().PreOrderMultiParam, info);


            //委托价格
            info.OrderPrice = sumData.FirstOrDefault().OrderPrice;

            //委托数量：
            info.OrderQty = sumData.Sum(o => o.OrderQty);


            //预埋有效日期
            info.PreBeginDate = sumData.FirstOrDefault().PreBeginDate;


            //预埋有效开始时间
            info.PreBeginTime = sumData.FirstOrDefault().PreBeginTime;


            //预埋有效结束日期
            info.PreEndDate = sumData.FirstOrDefault().PreEndDate;


            //预埋有效结束时间
            info.PreEndTime = sumData.FirstOrDefault().PreEndTime;

            //交易组
            if (sumData.Select(o => o.ExchGroupNo).Distinct().Count() > 1)
            {

                info.ExchGroupName = "混合";
            }
            else
            {
                info.ExchGroupName = sumData.FirstOrDefault().ExchGroupName;
            }

            //资金账号
            if (sumData.Select(o => o.AssetAccoNo).Distinct().Count() > 1)
            {

                info.AssetAccountName = "混合";
            }
            else
            {
                info.AssetAccountName = sumData.FirstOrDefault().AssetAccountName;
            }

            return info;
        }

        /// <summary>
        /// Returns "异常" for a null or empty group. If any order has status "8", the result is just
        /// "未运行". Otherwise it gives the total, followed by a count for each listed status that
        /// occurs, in a fixed order. For example, two status "1" orders and one status "2" order
        /// give "总条数：3，未触发数量：2，已执行数量：1". Statuses not listed here, such as "11", count only toward
        /// the total.
        /// </summary>
        private String GetPreOrderSumStatus(IGrouping<int, PreFutuOrderData> sumData)
        {
            if (sumData == null || sumData.Count()==0)
            {
                return "异常";
            }

            //所有预埋单
            int totalPreOrderNum = sumData.Count();

            //未触发预埋单
            int unTriggerNum = sumData.Where(o => o.PreOrderStatus=="1").Count();
            //执行成功
            int successNum = sumData.Where(o => o.PreOrderStatus == "2").Count();
            //已撤销
            int cancleNum = sumData.Where(o => o.PreOrderStatus == "3").Count();
            //已触发
            int triggerNum = sumData.Where(o => o.PreOrderStatus == "4").Count();
            //已失效
            int invalidNum = sumData.Where(o => o.PreOrderStatus == "5").Count();
            //执行失败
            int failNum = sumData.Where(o => o.PreOrderStatus == "7").Count();
            //未运行
            int unRunNum = sumData.Where(o => o.PreOrderStatus == "8").Count();
            //条件单已执行
            int conditionOrderRunNum = sumData.Where(o => o.PreOrderStatus == "12").Count();

            String sumStr = "";
            if (unRunNum > 0)
            {
                sumStr = "未运行";

            }
            else
            {
                sumStr = "总条数：" + totalPreOrderNum;

                if (unTriggerNum > 0)
                {
                     sumStr = sumStr + "，未触发数量：" + unTriggerNum;
                }
                if (successNum > 0)
                {
                     sumStr = sumStr + "，已执行数量：" + successNum;
                }
                if (conditionOrderRunNum > 0)
                {
                    sumStr = sumStr + "，条件单已执行数量：" + conditionOrderRunNum;
                }
                if (cancleNum > 0)
                {
                     sumStr = sumStr + "，已撤销数量：" + cancleNum;
                }
                if (triggerNum > 0)
                {
                     sumStr = sumStr + "，已触发数量：" + triggerNum;
                }
                if (invalidNum > 0)
                {
                    sumStr = sumStr + "，已失效数量：" + invalidNum;
                }
                if (failNum > 0)
                {
                     sumStr = sumStr + "，执行失败数量：" + failNum;
                }
            }

            return sumStr;
        }
        #endregion

        #region ConvertMultiParam
        /// <summary>
        /// The string holds entries separated by '$', and each entry holds key:value pairs
        /// separated by '&amp;'. For example,
        /// "param_type:1&amp;pre_order_type:2&amp;trig_type:3&amp;trig_price:100" appends
        /// "当最新价小于100". A missing key or a number that fails to parse throws, and the empty catch
        /// stops parsing there, keeping whatever text was built so far.
        /// </summary>
        public void ConvertMultiParam(String preOrderMultiParam, PreFutuOrderInfo item)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(preOrderMultiParam))
                {
                    return;
                }

                var paramList = preOrderMultiParam.Split('$');

                if (paramList == null || paramList.Length == 0)
                {
                    return;
                }

                foreach (var paraStr in paramList)
                {
                    var paraitemArr = paraStr.Split('&');
                    if (paraitemArr == null || paraitemArr.Length == 0)
                    {
                        continue;
                    }

                    var dicPara = GetParaInfoItemDic(paraitemArr);
                    if (dicPara["param_type"] == "1")
                    {
                        if (dicPara["pre_order_type"] == "2")
                        {//最新价条件

                            // Several price or time conditions in one string are joined with "且",
                            // in the order the entries appear.
                            if (!String.IsNullOrWhiteSpace(item.TrigCondition))
                            {
                                item.TrigCondition = item.TrigCondition + "且";
                            }
                            var trigType = dicPara["trig_type"];
                            // trig_type values 1 to 3 map to their comparisons, and any other
                            // value becomes "小于等于".
                            string typeStr = trigType == "1" ? "大于" :
                                trigType == "2" ? "大于等于" :
                                trigType == "3" ? "小于" :
                                "小于等于";

                            item.TrigCondition = item.TrigCondition + "当最新价" + typeStr + dicPara["trig_price"];

                        }
                        else if (dicPara["pre_order_type"] == "3")
                        {//交易时间条件

                            if (!String.IsNullOrWhiteSpace(item.TrigCondition))
                            {
                                item.TrigCondition = item.TrigCondition + "且";
                            }
                            int trigDate = int.Parse(dicPara["trig_date"]);
                            int trigTime = int.Parse(dicPara["trig_time"]);
                            // trig_date is read as digits yyyymmdd and trig_time as hhmmss. Month
                            // and day are not zero-padded, but minutes and seconds are, so a
                            // trig_time of 93005 shows as "9:30:05".
                            item.TrigCondition = item.TrigCondition + "当交易时间到达" + trigDate / 10000 + "/" + trigDate / 100 % 100 + "/" + trigDate % 100 + " " + trigTime / 10000 + ":" + (trigTime / 100 % 100 < 10 ? "0" : "") + trigTime / 100 % 100 + ":" + (trigTime % 100 < 10 ? "0" : "") + trigTime % 100;

                        }
                    }
                    else if (dicPara["param_type"] == "2")
                    {//止盈止损

                        // Type 1 shows the values as tick counts and type 2 as prices. Any other
                        // type leaves SPSLCondition unchanged.
                        if (dicPara["stop_profit_stop_loss_type"] == "1")
                        {
                            item.SPSLCondition = "止盈跳点：" + dicPara["stop_profit_price"] + "，止损跳点：" + dicPara["stop_loss_price"];
                        }
                        else if (dicPara["stop_profit_stop_loss_type"] == "2")
                        {
                            item.SPSLCondition = "止盈价格：" + dicPara["stop_profit_price"] + "，止损价格：" + dicPara["stop_loss_price"];
                        }


                    }
                    else if (dicPara["param_type"] == "3")
                    {//追单条件
                        // trace_price_type 1 is shown as 最新价 and 2 as 对手盘; any other value is
                        // shown as 本方盘.
                        item.TraceCondition = "追单间隔：" + dicPara["seconds"] + "，追单价格类型：" + (dicPara["trace_price_type"] == "1" ? "最新价" : dicPara["trace_price_type"] == "2" ? "对手盘" : "本方盘") + "，价格偏移：" + dicPara["float_price"] + "，追单次数：" + dicPara["trace_times"];
                    }


                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Splits each pair on ':' and drops blank pieces. Only pairs with exactly two pieces are
        /// kept, so an empty value or a value containing ':' is skipped. A repeated key keeps its
        /// last value.
        /// </summary>
        Dictionary<String, String> GetParaInfoItemDic(String[] para_info_list)
        {
            Dictionary<String, String> dic = new Dictionary<string, string>();
            foreach (var info in para_info_list)
            {
                var subItemArr = info.Split(':').Where(o => !string.IsNullOrWhiteSpace(o)).ToArray();
                if (subItemArr == null || subItemArr.Length != 2)
                {
                    continue;
                }

                if (dic.ContainsKey(subItemArr[0]))
                {
                    dic[subItemArr[0]] = subItemArr[1];
                }
                else
                {
                    dic.Add(subItemArr[0], subItemArr[1]);
                }
            }

            return dic;
        }

        #endregion

        #region Init
        /// <summary>
        /// 初始化数据
        /// </summary>
        public override void Init()
        {
            base.Init();
        }
        #endregion

        #region UnInit
        /// <summary>
        /// 反初始化数据
        /// </summary>
        public override void UnInit()
        {
            base.UnInit();
        }
        #endregion

        #region DoCheckStatusCommand
        /// <summary>
        /// Rebuilds the whole list through GetInfo, so current filter settings and data are applied
        /// again.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            GetInfo();
        }
        #endregion

        #region Subscribe
        /// <summary>
        /// 订阅事件
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();

            // The token is stored so that UnSubscribe can remove this same subscription.
            _subsriToken = DataChangedHelper.Subscribe<PreFutuOrderData>(FilterData.All, UpdatePreFutuOrderData);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
        }
        #endregion

        #region UnSubscribe
        /// <summary>
        /// 取消订阅
        /// </summary>
        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            DataChangedHelper.Unsubscribe<PreFutuOrderData>(_subsriToken);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
        }
        #endregion

        #region 重置选中行
        /// <summary>
        /// 重置选中行
        /// </summary>
        protected override void ReSetSelect()
        {
            //重置选中行
            if (IsAllSelected == true)
            {
                // IsAllSelected is tri-state. The null (partial) state changes no rows, but the
                // selection is still published below.
                foreach (PreFutuOrderInfo item in _gridView.Items)
                {
                    item.MultiChangeIsSelected(true);
                }
            }
            else if (IsAllSelected == false)
            {
                foreach (PreFutuOrderInfo item in _gridView.Items)
                {
                    item.MultiChangeIsSelected(false);
                }
            }
            PushMsg();
        }
        #endregion

        #region ClickSelected
        /// <summary>
        /// 单击数据项
        /// </summary>
        /// <param name="obj">选中的数据方法</param>
        protected override void ClickSelected(Object obj)
        {
            if (obj == null)
            {
                return;
            }

            PreFutuOrderInfo data = obj as PreFutuOrderInfo;
            if (data == null)
            {
                return;
            }

            // Clicking a row deselects every other selected batch, so a click always ends with one
            // selected row.
            foreach (var item in InfoList)
            {
                if (item.IsSelected && item.BatchNo != data.BatchNo)
                {
                    item.MultiChangeIsSelected(false);
                }
            }

            if (!data.IsSelected)
            {
                data.IsSelected = true;
            }
            else
            {
                // The row is already selected, so there is no selection change to react to. The
                // handler is called directly so that IsAllSelected is still recomputed and the
                // selection is still published.
                InfoIsSelectedChanged(null, true);
            }



        }
        #endregion

        #region PushMsg
        private void PushMsg()
        {
            // Published even when nothing is selected. In that case OrderBatchNos stays empty, so
            // subscribers also learn of a cleared selection.
            OrderSumSelectionChangedEventArgs arg = new OrderSumSelectionChangedEventArgs();
            arg.ClientType = _clientType;
            if (InfoList.Count(o => o.IsSelected) > 0)
            {
                arg.OrderBatchNos.AddRange(InfoList.Where(o => o.IsSelected).Select(p=>p.BatchNo));
            }

            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<OrderSumSelectionChangedEventArgs>>().Publish(arg);
        }
        #endregion

        #region UpdatePreFutuOrderData
        /// <summary>
        /// Work moves to this plugin's work dispatcher, the same one GetInfo uses. Each distinct
        /// batch in the push is processed once, so batches 7, 7 and 9 lead to two updates.
        /// </summary>
        public void UpdatePreFutuOrderData(DataChangedEventArgs<PreFutuOrderData> args)
        {
            LogHelper.Logger.Debug("收到预埋单主推");

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var preBatchNo in args.Datas.Select(o => o.BatchNo).Distinct().ToList())
                {
                    UpdateOldPreOrderInfo(preBatchNo);
                }
            });
        }

        private void UpdateOldPreOrderInfo(int preBatchNo)
        {
            try
            {
                // After filtering on one batch number, GroupBy yields at most one group. If the
                // batch is no longer in the store, nothing happens and any existing row stays.
                var list = DC.PreFutuOrderDC.Ins.AllData().Where(o => o.BatchNo == preBatchNo).GroupBy(o => o.BatchNo);

                if (list != null && list.Count() > 0)
                {
                    var info = GetPreOrderSumInfo(list.FirstOrDefault());

                    var preOrder = InfoList.FirstOrDefault(o => o.BatchNo == preBatchNo);
                    if (preOrder != null)
                    {
                        if (Filter(info, list.FirstOrDefault()))
                        {
                            // A row that still passes Filter keeps its object and selection; only
                            // its values are copied from the rebuilt summary.
                            preOrder.Update(info);
                        }
                        else
                        {
                            // The batch now fails Filter, for example because all its orders
                            // became cancelled, so the row is unhooked and removed on the UI
                            // thread.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                preOrder.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                                InfoList.Remove(preOrder);

                            }));
                        }
                    }
                    else
                    {
                        if (Filter(info, list.FirstOrDefault()))
                        {
                            // A batch that is new, or newly passes Filter, is hooked up and
                            // inserted at the top.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                InfoList.Insert(0, info);

                            }));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. A failure for one batch does not stop the
                // others in the same push.
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }

        /// <summary>
        /// No selected rows sets false, some sets null, and all sets true. With an empty list the
        /// last check also matches (0 equals 0), so IsAllSelected ends up true.
        /// </summary>
        protected void InfoIsSelectedChanged(Object sender, bool noUse)
        {
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
            }

            if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }

            PushMsg();
        }

        /// <summary>
        /// Hides a batch only when every order in it has the same status and the check for that
        /// status is off. A mixed batch, such as two cancelled orders and one done order, is always
        /// shown.
        /// </summary>
        private bool Filter(PreFutuOrderInfo data, IGrouping<int, PreFutuOrderData> sumData)
        {
            if (!IsTradCancelCheck)
            {//3=已撤销 
                if (sumData.Where(o=>o.PreOrderStatus=="3").Count() == sumData.Count())
                {
                    return false;
                }
            }

            if (!IsTradDoneCheck)
            {//2=执行成功
                if (sumData.Where(o => o.PreOrderStatus == "2").Count() == sumData.Count())
                {
                    return false;
                }
            }

            if (!IsTradInvalidCheck)
            {//5=已失效
                if (sumData.Where(o => o.PreOrderStatus == "5").Count() == sumData.Count())
                {
                    return false;
                }
            }

            return true;
        }

        #endregion


        #region 取消
        /// <summary>
        /// Only orders with status 1, 4, 8 or 11 in the selected batches are offered for
        /// cancellation. They are read fresh from the store and copied into new PreFutuOrderInfo
        /// objects marked "撤单发送中".
        /// </summary>
        public override void DoCancel()
        {
            var preCancleOrders = new List<PreFutuOrderInfo>();
            foreach (var info in InfoList.Where(o => o.IsSelected))
            {
                foreach (var item in DC.PreFutuOrderDC.Ins.AllData().Where(p => p.BatchNo == info.BatchNo && 
                (p.PreOrderStatus == "1" || p.PreOrderStatus == "4" || p.PreOrderStatus == "8" || p.PreOrderStatus == "11")))
                {
                    PreFutuOrderInfo selectFutuItem = new PreFutuOrderInfo();
                    selectFutuItem.Create(item);
                    selectFutuItem.OrderMsg = "撤单发送中";
                    preCancleOrders.Add(selectFutuItem);
                }

            }

            if (preCancleOrders.Count == 0)
            {
                Alert("没有可以撤销的预埋单！");
                return;
            }

            DlgCancelPreFutuOrderConfirmViewModel vm = new DlgCancelPreFutuOrderConfirmViewModel();
            vm.Header = "条件单取消二次确认";
            vm.ConfirmMsg = "请确认取消该条件单？";

            vm.ShowOrderInfoRsps(preCancleOrders, preCancleOrders.Count());

            // Both false and null count as not confirmed, so closing the dialog also cancels.
            if (ShowDialog<Client.TradingInfo.Dialogs.DlgCancelPreFutuOrderConfirmView>(vm) != true)
            {
                return;
            }

            // The field holds the feedback view model only while its dialog is open and is reset
            // to null afterward.
            PrehintCancelVm = new DlgPreFutuOrderHintViewModel();
            PrehintCancelVm.Header = "条件单取消反馈";

            PrehintCancelVm.ShowOrderMonitorInfoRsps(preCancleOrders, preCancleOrders.Count());

            ShowDialog<Client.TradingInfo.Dialogs.DlgPreFutuOrderHintView>(PrehintCancelVm);
            PrehintCancelVm = null;

        }


        DlgPreFutuOrderHintViewModel PrehintCancelVm;

        #endregion

        #region Refresh

        public override void Refresh()
        {

            // Only the store is refreshed. InfoList changes only through GetInfo or the change
            // subscription.
            DC.PreFutuOrderDC.Ins.Refresh();
        }
        #endregion
        #endregion
    }
}
