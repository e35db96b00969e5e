/*
 * Loads pre-order rows from PreFutuOrderDC on a background work dispatcher, keeps those that pass
 * Filter, and turns each row's multi-part parameter string into condition text with
 * ConvertMultiParam. The finished list is then published to InfoList on the UI dispatcher, sorted
 * by batch number. Filter reads the batch list set by OrderSumSelectionChangedEventArgs and three
 * status checkboxes, so DoUpdateBySelected and DoCheckStatusCommand both end in a full GetInfo
 * reload. Subscribe and UnSubscribe add and remove the same two handlers. DoCancel takes the
 * selected cancellable rows through a confirmation dialog and then a feedback dialog.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo.Dialogs;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuPreOrderInfoViewModel : BaseGridViewModelEx<PreFutuOrderInfo, PreFutuOrderData>
    {
        /// <summary>
        /// Batch numbers a row must belong to in order to pass Filter. It starts empty, so until a
        /// selection event supplies a list no row passes; a null list from an event turns this
        /// check off entirely.
        /// </summary>
        private List<int> _orderBatchNos = new List<int>();

        /// <summary>
        /// When false, Filter hides rows with PreOrderStatus "5".
        /// </summary>
        private bool _isTradInvalidCheck;

        public bool IsTradInvalidCheck
        {
            get { return _isTradInvalidCheck; }
            set { SetProperty(ref _isTradInvalidCheck, value); }
        }

        public FutuPreOrderInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }

        public override void GetInfo()
        {
            // All loading runs on the plugin's work dispatcher, and only the final assignment goes
            // back to the UI Dispatcher.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (InfoList != null && InfoList.Count > 0)
                {
                    foreach (var info in InfoList)
                    {
                        // Old rows are unhooked before the list is cleared, so discarded rows no
                        // longer call InfoIsSelectedChanged.
                        info.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }

                    InfoList.Clear();
                }
                var infoDataList = DC.PreFutuOrderDC.Ins.AllData();

                var tempList = new List<PreFutuOrderInfo>();
                foreach (var infoData in infoDataList)
                {
                    if (Filter(infoData))
                    {
                        var info = new PreFutuOrderInfo();
                        info.Create(infoData);
                        // Each new row gets its condition text before it is shown, just as rows
                        // added later do in OnInsertedInfoEx.
                        ConvertMultiParam(info.PreOrderMultiParam, info);
                        info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                        tempList.Add(info);
                    }
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A new collection replaces InfoList rather than filling the old one, ordered
                    // by BatchNo from highest to lowest, e.g. batches 3, 7, 5 show as 7, 5, 3.
                    InfoList = new ObservableCollectionEx<PreFutuOrderInfo>(tempList.OrderByDescending((o) => { return o.BatchNo; }));
                }), "GetInfo");
            });
        }

        /// <summary>
        ///  前置条件的格式范例:
        ///  param_type:1&pre_order_type:2&trig_type:3&trig_price:111$param_type:1&pre_order_type:3&trig_date:20230412&trig_time:113321
        /// </summary>
        public void ConvertMultiParam(string preOrderMultiParam, PreFutuOrderInfo item)
        {
            // Any exception, for example a KeyNotFoundException when a group lacks a key it is
            // indexed by, or a bad date, ends parsing silently and keeps whatever text was built
            // so far.
            try
            {
                if (string.IsNullOrWhiteSpace(preOrderMultiParam))
                {
                    return;
                }

                // '$' separates parameter groups, '&' separates key:value pairs inside a group,
                // and ':' separates key from value.
                var param_info_list = preOrderMultiParam.Split('$');

                if (param_info_list == null || param_info_list.Length == 0)
                {
                    return;
                }

                // Only TrigCondition is reset here. SPSLCondition and TraceCondition are assigned
                // only when their group appears, so otherwise they keep their earlier value.
                item.TrigCondition = "";

                foreach (var para_info in param_info_list)
                {
                    var para_info_item = para_info.Split('&');

                    if (para_info_item == null || para_info_item.Length == 0)
                    {
                        continue;
                    }

                    var para_info_item_dic = GetParaInfoItemDic(para_info_item);

                    // param_type "1" adds trigger text, "2" sets stop-profit/stop-loss text, "3"
                    // sets trace text, and other values are skipped.
                    if (para_info_item_dic["param_type"] == "1")
                    {
                        switch (para_info_item_dic["pre_order_type"])
                        {
                            case "2":
                                {
                                    // Several type-1 groups are joined with a separator, so two
                                    // trigger groups build one TrigCondition string.
                                    if (!string.IsNullOrWhiteSpace(item.TrigCondition))
                                    {
                                        item.TrigCondition += "且";
                                    }
                                    // trig_type "1", "2" and "3" pick their own wording, and any
                                    // other value falls to the last one. With the summary's first
                                    // group, trig_type:3 and trig_price:111 give the "3" wording
                                    // followed by 111.
                                    var trim_type_name = para_info_item_dic["trig_type"] == "1" ? "大于" :
                                                        para_info_item_dic["trig_type"] == "2" ? "大于等于" :
                                                        para_info_item_dic["trig_type"] == "3" ? "小于" :
                                                        "小于等于";
                                    item.TrigCondition += $"当最新价{trim_type_name}{para_info_item_dic["trig_price"]}";
                                    break;
                                }
                            case "3":
                                {
                                    if (!string.IsNullOrWhiteSpace(item.TrigCondition))
                                    {
                                        item.TrigCondition += "且";
                                    }
                                    // trig_date must be exactly yyyyMMdd and trig_time exactly
                                    // HHmmss, otherwise ParseExact throws into the catch above.
                                    // They are shown as yyyy/MM/dd HH:mm:ss.
                                    item.TrigCondition += $"当交易时间到达{DateTime.ParseExact(para_info_item_dic["trig_date"], "yyyyMMdd", CultureInfo.CurrentCulture.DateTimeFormat).ToString("yyyy/MM/dd")} {DateTime.ParseExact(para_info_item_dic["trig_time"], "HHmmss", CultureInfo.CurrentCulture.DateTimeFormat).ToString("HH:mm:ss")}";
                                    break;
                                }
                        }
                    }
                    else if (para_info_item_dic["param_type"] == "2")
                    {
                        // Types "1" and "2" put the same two values under different labels, and
                        // any other type leaves SPSLCondition unchanged.
                        if (para_info_item_dic["stop_profit_stop_loss_type"] == "1")
                        {
                            item.SPSLCondition = $"止盈跳点：{para_info_item_dic["stop_profit_price"]}，止损跳点：{para_info_item_dic["stop_loss_price"]}";
                        }
                        else if (para_info_item_dic["stop_profit_stop_loss_type"] == "2")
                        {
                            item.SPSLCondition = $"止盈价格：{para_info_item_dic["stop_profit_price"]}，止损价格：{para_info_item_dic["stop_loss_price"]}";
                        }
                    }
                    else if (para_info_item_dic["param_type"] == "3")
                    {
                        // trace_price_type "1" and "2" have their own labels and every other value
                        // uses the third label.
                        item.TraceCondition = $"追单间隔：{para_info_item_dic["seconds"]}，追单价格类型：{(para_info_item_dic["trace_price_type"] == "1" ? "最新价" : para_info_item_dic["trace_price_type"] == "2" ? "对手盘" : "本方盘")}，价格偏移：{para_info_item_dic["float_price"]}，追单次数：{para_info_item_dic["trace_times"]}";
                    }
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// Builds a key/value map from "key:value" pieces, e.g. "trig_price:111" gives trig_price →
        /// "111".
        /// </summary>
        private Dictionary<string, string> GetParaInfoItemDic(string[] para_info_list)
        {
            var res = new Dictionary<string, string>();

            foreach (var para_info_item in para_info_list)
            {
                // Blank parts are dropped before counting, so "k:" (one part) and "a:b:c" (three
                // parts) are both ignored.
                var para_info = para_info_item.Split(':').Where(o => !string.IsNullOrWhiteSpace(o)).ToArray();

                if (para_info != null && para_info.Length == 2)
                {
                    // A repeated key keeps the last value seen.
                    if (res.ContainsKey(para_info[0]))
                    {
                        res[para_info[0]] = para_info[1];
                    }
                    else
                    {
                        res.Add(para_info[0], para_info[1]);
                    }
                }
            }

            return res;
        }

        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        protected override void DoCheckStatusCommand()
        {
            // Reloads everything so that Filter is applied again.
            GetInfo();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // SaveConfig runs when a StopWorkEventArg is published. UnSubscribe removes it and the
            // selection handler with the same arguments, so the two methods must stay paired.
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            Subscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            Unsubscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void OnInsertedInfoEx(PreFutuOrderInfo info, PreFutuOrderData data)
        {
            // Rows inserted after a load get the same condition text as rows built in GetInfo.
            ConvertMultiParam(info.PreOrderMultiParam, info);
        }

        protected override void ReSetSelect()
        {
            // Pushes the select-all state onto every row shown in the grid; any value other than
            // true or false leaves rows as they are.
            if (IsAllSelected == true)
            {
                foreach (PreFutuOrderInfo item in this._gridView.Items)
                {
                    item.MultiChangeIsSelected(true);
                }
            }
            else if (IsAllSelected == false)
            {
                foreach (PreFutuOrderInfo item in this._gridView.Items)
                {
                    item.MultiChangeIsSelected(false);
                }
            }
        }

        private void DoUpdateBySelected(OrderSumSelectionChangedEventArgs args)
        {
            // Events for other client types are ignored. For a match, the batch list is replaced,
            // not merged, and the grid is reloaded.
            if (args.ClientType == _clientType)
            {
                _orderBatchNos = args.OrderBatchNos;
                GetInfo();
            }
        }

        protected override bool Filter(PreFutuOrderData data)
        {
            // A row must pass the base filter, the batch list and each status checkbox in turn;
            // the first failed check excludes it.
            if (!base.Filter(data))
            {
                return false;
            }

            if (_orderBatchNos != null && !_orderBatchNos.Contains(data.BatchNo))
            {
                return false;
            }

            if (!IsTradCancelCheck && data.PreOrderStatus == "3")
            {
                return false;
            }

            if (!IsTradDoneCheck && data.PreOrderStatus == "2")
            {
                return false;
            }

            if (!IsTradInvalidCheck && data.PreOrderStatus == "5")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set only while the cancel feedback dialog is showing and cleared right after it closes.
        /// </summary>
        TradingInfo.Dialogs.DlgPreFutuOrderHintViewModel PrehintCancelVm;

        public override void DoCancel()
        {
            // Only selected rows with status "1", "4", "8" or "11" count as cancellable; if there
            // are none, an alert is shown and nothing else happens.
            if (this.InfoList.Where(o => (o.PreOrderStatus == "1" || o.PreOrderStatus == "4" || o.PreOrderStatus == "8" || o.PreOrderStatus == "11") && o.IsSelected).Count() == 0)
            {
                Alert("没有可以撤销的预埋单！");
                return;
            }

            var DlgVm = new DlgCancelPreFutuOrderConfirmViewModel();
            DlgVm.Header = "条件单取消二次确认";
            DlgVm.ConfirmMsg = "请确认取消该条件单？";
            DlgVm.ShowOrderInfoRsps(
                this.InfoList.Where(o => (o.PreOrderStatus == "1" || o.PreOrderStatus == "4" || o.PreOrderStatus == "8" || o.PreOrderStatus == "11") && o.IsSelected).ToList(),
                       this.InfoList.Where(o => (o.PreOrderStatus == "1" || o.PreOrderStatus == "4" || o.PreOrderStatus == "8" || o.PreOrderStatus == "11") && o.IsSelected).Count()
                     );
            // Any dialog result other than true, including a closed window, stops the cancel
            // before the feedback dialog.
            if (ShowDialog<DlgCancelPreFutuOrderConfirmView>(DlgVm, null) != true)
            {
                return;
            }
            PrehintCancelVm = new DlgPreFutuOrderHintViewModel();
            PrehintCancelVm.Header = "条件单取消反馈";
            // The feedback dialog gets the same filtered selection, taken again from InfoList
            // after the confirmation closes.
            PrehintCancelVm.ShowOrderMonitorInfoRsps(
                this.InfoList.Where(o => (o.PreOrderStatus == "1" || o.PreOrderStatus == "4" || o.PreOrderStatus == "8" || o.PreOrderStatus == "11") && o.IsSelected).ToList(),
                this.InfoList.Where(o => (o.PreOrderStatus == "1" || o.PreOrderStatus == "4" || o.PreOrderStatus == "8" || o.PreOrderStatus == "11") && o.IsSelected).ToList().Count
                 );
            ShowDialog<DlgPreFutuOrderHintView>(PrehintCancelVm, null);
            PrehintCancelVm = null;
        }

        public override void Refresh()
        {
            // Only asks the data center to refresh. The grid itself is rebuilt through GetInfo or
            // the base class's insert handling.
            DC.PreFutuOrderDC.Ins.Refresh();
        }
    }
}
