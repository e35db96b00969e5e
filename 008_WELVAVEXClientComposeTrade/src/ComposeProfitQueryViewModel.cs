/*
 * Builds a grid of combination position profit for the current operator, shown either as one row
 * per combination, product, exchange group and asset account, or as one summed row per
 * combination. Raw position rows from the trading data center pass FilterSourceInfo into
 * tmpComposeProfitInfos. They get their quotes from the quotation cache, from a synchronous
 * request or from pushed callbacks. ReLoadSource or UpdateDate then sums them into the displayed
 * ComposeProfitInfos. After Init subscribes, position and profit events, quote pushes and a timer
 * keep those rows current, and UnInit detaches them all. The filters are copied into fields only
 * by DoQuery and the grouping toggle, so the handlers work with the last applied choice and not
 * with the live selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Timers;


namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// View model behind the query view. As an IQuotaCallBack it receives pushed quotes in
    /// OnQuotationRecevied, because every SubQuotation call here passes this instance.
    /// </summary>
    public class ComposeProfitQueryViewModel : LDViewModelBase, IQuotaCallBack
    {
        /// <summary>
        /// 产品编号
        /// </summary>
        int pd_no = 0;

        /// <summary>
        /// 组合编号
        /// </summary>
        string combocode = "";

        /// <summary>
        /// 是否按组合汇总
        /// </summary>
        bool isgroupbycombo = false;

        /// <summary>
        /// Filtered raw position rows that every displayed aggregate is summed from.
        /// GetComposeProfitInfos replaces the list, the position handlers add, update or remove
        /// rows in place, and DoQuery clears it.
        /// </summary>
        List<ComboPositionProfitInfoModel> tmpComposeProfitInfos = new List<ComboPositionProfitInfoModel>();

        /// <summary>
        /// The per-account list last built by ReLoadSource outside grouped mode. Grouped rows take
        /// their Children from it. It stays null until a per-account build has run, and until then
        /// grouped rows get no Children.
        /// </summary>
        List<ComboPositionProfitInfoModel> ComposeProfitInfosTmp;

        /// <summary>
        /// Codes handed to SubQuotation, kept unique by stock_code_no through AddQuotSubList. No
        /// method here removes entries, so the list keeps codes from earlier queries.
        /// </summary>
        List<SubQuotationCode> sublist = new List<SubQuotationCode>();

        /// <summary>
        /// Product choices built by Init: an "all" entry first, then one entry per distinct product
        /// number among the operator's accounts.
        /// </summary>
        private ObservableCollection<AccountInfoViewModel> _ProductInfos = new ObservableCollection<AccountInfoViewModel>();
        /// <summary>
        /// 产品名称列表
        /// </summary>
        public ObservableCollection<AccountInfoViewModel> ProductInfos
        {
            get { return _ProductInfos; }
            set
            {
                SetProperty(ref _ProductInfos, value);
            }
        }

        /// <summary>
        /// Read only by DoQuery, so picking another product filters nothing until the next query.
        /// </summary>
        private AccountInfoViewModel _SelectProductInfo;
        /// <summary>
        /// 选中产品名称
        /// </summary>
        public AccountInfoViewModel SelectProductInfo
        {
            get { return _SelectProductInfo; }
            set { SetProperty(ref _SelectProductInfo, value); }
        }

        /// <summary>
        /// Combination choices: an "all" entry inserted at index 0, then the public combinations
        /// and those whose OporNo matches the current operator account.
        /// </summary>
        private ObservableCollection<StockGroupUnitModel> _ComboInfos = new ObservableCollection<StockGroupUnitModel>();
        /// <summary>
        /// 组合列表
        /// </summary>
        public ObservableCollection<StockGroupUnitModel> ComboInfos
        {
            get { return _ComboInfos; }
            set
            {
                SetProperty(ref _ComboInfos, value);
            }
        }

        /// <summary>
        /// Read only by DoQuery. The "all" entry sets no ComboCode, and FilterSourceInfo skips the
        /// combination filter when combocode is null or blank.
        /// </summary>
        private StockGroupUnitModel _SelectComboInfo;
        /// <summary>
        /// 选中组合信息
        /// </summary>
        public StockGroupUnitModel SelectComboInfo
        {
            get { return _SelectComboInfo; }
            set { SetProperty(ref _SelectComboInfo, value); }
        }



        /// <summary>
        /// Unlike the two selections, this takes effect at once. When SetProperty raises
        /// PropertyChanged, the constructor's handler copies the value into isgroupbycombo and
        /// rebuilds the grid from the rows already loaded.
        /// </summary>
        private bool _IsGroupByCombo;
        /// <summary>
        /// 按照组合汇总
        /// </summary>
        public bool IsGroupByCombo
        {
            get { return _IsGroupByCombo; }
            set
            {
                SetProperty(ref _IsGroupByCombo, value);
            }
        }

        /// <summary>
        /// Displayed rows. These are always aggregate objects built by ReLoadSource or UpdateDate,
        /// never the raw rows themselves. A quote applied to raw rows therefore shows here only
        /// after UpdateDate re-sums them, for example on the next timer tick.
        /// </summary>
        ObservableCollection<ComboPositionProfitInfoModel> _ComposeProfitInfos = new ObservableCollection<ComboPositionProfitInfoModel>();
        /// <summary>
        /// 组合盈亏概览
        /// </summary>
        public ObservableCollection<ComboPositionProfitInfoModel> ComposeProfitInfos
        {
            get { return _ComposeProfitInfos; }
            set
            {
                SetProperty(ref _ComposeProfitInfos, value);
            }
        }

        ComboPositionProfitInfoModel _SelectComposeProfitInfo;
        /// <summary>
        /// 选中组合概览信息
        /// </summary>
        public ComboPositionProfitInfoModel SelectComposeProfitInfo
        {
            get { return _SelectComposeProfitInfo; }
            set
            {
                SetProperty(ref _SelectComposeProfitInfo, value);
                // Clearing the selection publishes nothing. Only a non-null row triggers the two
                // events below.
                if (value != null)
                {
                    // Publishes a plugin selection first, then, through myDispatachInvoke, the
                    // four keys of the chosen row. Group rows set only combination code and name,
                    // so their product, exchange-group and asset-account keys carry the model's
                    // default values.
                    EventAggregator.GetEvent<PubSubEvent<SelectPluginEventArg>>()
                        .Publish(new SelectPluginEventArg()
                        {
                            PluginId = 112700011,
                        });
                    myDispatachInvoke(() =>
                    {
                        //发送消息
                        EventAggregator.GetEvent<PubSubEvent<SelectComposeProfitEventArg>>()
                            .Publish(new SelectComposeProfitEventArg()
                            {
                                ComboCode = value.combo_code,
                                ProductNo = value.pd_no,
                                ExchGroupNo = value.exch_group_no,
                                AccountAssetNo = value.asset_acco_no,
                            });
                    });
                }
            }
        }



        public ComposeProfitQueryViewModel()
        {

            // The constructor only hooks the grouping toggle. Loading, subscriptions and the timer
            // start in Init, so nothing appears until Init runs.
            PropertyChanged += ComposeProfitQueryViewModel_PropertyChanged;
        }

        private void ComposeProfitQueryViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The string must match the property name exactly, or toggling grouping will no longer
            // rebuild the grid.
            if (e.PropertyName == "IsGroupByCombo")
            {//是否展开                
                // The field is what the handlers and FilterSourceInfo read, so it must be set
                // before ReLoadSource.
                isgroupbycombo = IsGroupByCombo;
                ReLoadSource();
            }
        }

        /// <summary>
        /// 初次调用
        /// </summary>
        public void Init()
        {
            // Loads what the data center already holds before subscribing to its events. Unless
            // DoQuery ran earlier, pd_no is still 0 and combocode still empty, so only the
            // visibility and zero-quantity checks of FilterSourceInfo apply.
            GetComposeProfitInfos();           
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionRecevied += InStockTradingDataCenter_OnComboPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionUpdate += InStockTradingDataCenter_OnComboPositionUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboProfitRecevied += InStockTradingDataCenter_OnComboProfitRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboProfitUpdate += InStockTradingDataCenter_OnComboProfitUpdate;
            List<AccountInfoViewModel> tmpproductlist = new List<AccountInfoViewModel>();
            AccountInfoViewModel all = new AccountInfoViewModel();
            all.Product_Name = "全部";
            tmpproductlist.Add(all);
            // Groups accounts by company, product number and name. The same product number can
            // therefore come back more than once, for example under two companies.
            var groups = from l in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts()
                         group l by new { l.CoNo, l.Product_No, l.Product_Name } into g
                         select new { g.Key };
            foreach (var item in groups)
            {
                AccountInfoViewModel product = new AccountInfoViewModel();
                product.Product_Name = item.Key.Product_Name;
                product.Product_No = item.Key.Product_No;
                product.NeedShowExch_group = false;
                // Keeps only the first entry per Product_No. Two groups with product 5 yield one
                // choice, with the name from the first group.
                if (tmpproductlist.FirstOrDefault(p => p.Product_No == item.Key.Product_No) == null)
                { tmpproductlist.Add(product); }
            }
            ProductInfos = new ObservableCollection<AccountInfoViewModel>(tmpproductlist);//产品名称
            // Selects the "all" entry, since it was added before any product.
            SelectProductInfo = ProductInfos.FirstOrDefault();
            // The same visibility rule FilterSourceInfo applies to rows (public, or created by
            // this operator), so the choices match the rows that can pass the filter.
            ComboInfos = new ObservableCollection<StockGroupUnitModel>(TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos().Where(o => o.IsPublic == 1 || o.OporNo.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
            var allcombo = new StockGroupUnitModel();
            allcombo.CombName = "全部";
            allcombo.IsAll = true;
            // Inserted after the collection is built, so "all" sits at index 0 ahead of every real
            // combination.
            ComboInfos.Insert(0, allcombo);
            SelectComboInfo = ComboInfos.FirstOrDefault();

            pTimer = new System.Timers.Timer();
            int tmpvalue = 0;
            int.TryParse(System.DateTime.Now.Ticks.ToString(), out tmpvalue);
            // Random.Next(2000) returns 0 to 1999, so each instance refreshes every 1000 to 2999
            // ms. The spread offsets the ticks of several open views.
            pTimer.Interval = 1000 + new Random(tmpvalue).Next(2000);//间隔1000~3000毫秒
            pTimer.Elapsed += pTimer_Elapsed;
            pTimer.AutoReset = true;//设置为可以重复,到达时间重新设置时间再运行一次
            pTimer.Enabled = true;//获取或设置一个值，该值指示 Timer 是否应引发 Elapsed 事件。
        }

        /// <summary>
        /// Each tick runs a full UpdateDate with no argument, which re-sums every displayed row
        /// from the raw rows and their latest quotes.
        /// </summary>
        private void pTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exchange returns the previous value, so only the caller that changes the flag from 0
            // to 1 goes on, and an overlapping tick is skipped rather than queued.
            if (System.Threading.Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                myDispatachInvoke(() =>
                {
                    UpdateDate();
                });

                // Cleared once myDispatachInvoke returns, which lets the next tick run.
                System.Threading.Interlocked.Exchange(ref intTimer, 0);
            }
        }

        ICommand _QueryCommand;
        /// <summary>
        /// 查询
        /// </summary>
        public ICommand QueryCommand
        {
            get
            {
                if (_QueryCommand == null)
                {
                    // Created on first access. It can execute only while IsBusy is false.
                    _QueryCommand =
                        new DelegateCommand(DoQuery, () => { return !IsBusy; });
                }
                return _QueryCommand;
            }
        }
        private void DoQuery()
        {
            // Stays true until one of the four data-center handlers sets IsBusy back to false.
            IsBusy = true;
            tmpComposeProfitInfos.Clear();
            // Both lists are emptied before the query, so rows of the previous filter cannot
            // remain on screen.
            ComposeProfitInfos.Clear();
            // Takes the current selections as the filter for this query and for every later event,
            // until the next DoQuery.
            pd_no = SelectProductInfo == null ? 0 : SelectProductInfo.Product_No;
            combocode = SelectComboInfo == null ? "" : SelectComboInfo.ComboCode;
            isgroupbycombo = IsGroupByCombo;
            // No rows are built here. The grid is filled by the position handlers subscribed in
            // Init, which merge incoming rows through FilterSourceInfo.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryComboPosition();
        }

        /// <summary>
        /// 设置显示字段
        /// </summary>
        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    // Has no CanExecute check, so it is available while a query is running.
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
            {           
            // gridView comes from SetRadGridView. The key string must match the one used there so
            // the dialog edits the same column layout.
            var pdialogViewModel = new GridParamDlgViewModel("ComposeProfitQueryView", gridView);
            ShowDialog<GridParamDlgView>(pdialogViewModel);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        void GetComposeProfitInfos()
        {
            // Rebuilds the raw rows from the data center's current snapshot and then the display.
            // Any exception is logged and leaves the grid as it was before the failing step.
            myDispatachInvoke(() =>
            {
                try
                {
                    // A new list object, not a cleared one, so anything holding the old list keeps
                    // its old rows.
                    tmpComposeProfitInfos = new List<ComboPositionProfitInfoModel>();
                    List<SubQuotationCode> tmpquotaList = new List<SubQuotationCode>();
                    var tmplist = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboPositionInfo();
                    if (tmplist != null)
                    {
                        foreach (var item in tmplist)
                        {
                            if (FilterSourceInfo(item))//过滤条件
                            {
                                ComboPositionProfitInfoModel tmpmodel = new ComboPositionProfitInfoModel(item);
                                tmpComposeProfitInfos.Add(tmpmodel);
                                //查询行情                            
                                var q = QuotationDataCenter.Instance.GetLastQuotation(item.stock_code_no, item.exch_no, item.stock_code);
                                // Uses the cached quote when there is one. Otherwise the code
                                // joins one batch for a single synchronous request, deduplicated
                                // by stock_code_no, so ten rows of one stock cause one request.
                                if (q != null)
                                {
                                    tmpmodel.UpdateQuot(q);
                                }
                                else
                                {
                                    if (tmpquotaList.FirstOrDefault(o => o.StockCodeNo == item.stock_code_no) == null)
                                    {
                                        tmpquotaList.Add(new SubQuotationCode()
                                        {
                                            Code = item.stock_code,
                                            ExchangeNo = item.exch_no,
                                            StockCodeNo = item.stock_code_no
                                        });
                                    }
                                }
                                // Every kept row's code is subscribed for pushes, whether or not a
                                // cached quote was found.
                                AddQuotSubList(item);
                            }
                        }
                        //订阅行情
                        QuotationDataCenter.Instance.SubQuotation(sublist, this);
                        // Quotes are matched back by Code and ExchangeNo, so every raw row of that
                        // stock gets the quote, including rows that already had a cached one.
                        var quotlist = QuotationDataCenter.Instance.SyncRequestStockQuotation(tmpquotaList);
                        if (quotlist != null)
                        {
                            foreach (var item in quotlist)
                            {
                                foreach (var item1 in tmpComposeProfitInfos.Where(o => o.stock_code == item.Code && o.exch_no == item.ExchangeNo))
                                {
                                    item1.UpdateQuot(item);
                                }
                            }
                        }
                    }
                    // Runs even when the snapshot is null. The raw list is then empty and the
                    // display is rebuilt as an empty grid.
                    ReLoadSource();
                }
                catch (Exception ex)
                {
                    // Only the exception is logged; the caller is not told.
                    LogHelper.Logger.Error(ex.ToString());
                }
            });                    
        }


        /// <summary>
        /// 订阅组合盈亏持仓推送
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnComboPositionUpdate(ComboPositionInfoModel obj)
        {
            // Handles a single changed position: merges it into the raw rows, re-subscribes with
            // any new code, and refreshes only the displayed row(s) for that row's keys.
            myDispatachInvoke(() =>
           {
               UpDateStockGroupUnitInfo(obj);
               // Passes the whole sublist again, so a code added by UpDateStockGroupUnitInfo gets
               // subscribed.
               QuotationDataCenter.Instance.SubQuotation(sublist, this);
               var tmplist = new List<ComboPositionInfoModel>();
               tmplist.Add(obj);
               // A one-element list limits UpdateDate to that row's combination (grouped) or four
               // keys (per account).
               UpdateDate(tmplist);
               IsBusy = false;
           });
        }

        /// <summary>
        /// 订阅组合持仓推送
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnComboPositionRecevied(List<ComboPositionInfoModel> obj)
        {
            // Handles a batch of positions. It merges each one into the raw rows, requests missing
            // quotes in one synchronous call, re-subscribes, then refreshes only the keys present
            // in the batch.
            myDispatachInvoke(() =>
            {
                List<SubQuotationCode> tmpquotaList = new List<SubQuotationCode>();
                foreach (var item in obj)
                {

                    // Rows are matched by row_id, so a row already held is updated in place
                    // instead of added twice.
                    var nowinfo = tmpComposeProfitInfos.FirstOrDefault(o => o.row_id == item.row_id);
                    if (nowinfo != null)
                    {
                        if (FilterSourceInfo(item))
                        {
                            nowinfo.Update(item);
                        }
                        else
                        {
                            // A known row that no longer passes the filter is dropped, for example
                            // when both quantities reach 0. UpdateDate then removes its displayed
                            // row if nothing else shares the key.
                            tmpComposeProfitInfos.Remove(nowinfo);
                        }
                    }
                    else
                    {
                        if (FilterSourceInfo(item))
                        {
                            ComboPositionProfitInfoModel tmpmodel = new ComboPositionProfitInfoModel(item);
                            tmpComposeProfitInfos.Add(tmpmodel);
                            //查询行情                            
                            var q = QuotationDataCenter.Instance.GetLastQuotation(item.stock_code_no, item.exch_no, item.stock_code);
                            if (q != null)
                            {
                                tmpmodel.UpdateQuot(q);
                            }
                            else
                            {
                                if (tmpquotaList.FirstOrDefault(o => o.StockCodeNo == item.stock_code_no) == null)
                                {
                                    tmpquotaList.Add(new SubQuotationCode()
                                    {
                                        Code = item.stock_code,
                                        ExchangeNo = item.exch_no,
                                        StockCodeNo = item.stock_code_no
                                    });
                                }
                            }
                            AddQuotSubList(item);
                        }
                    }
                }

                // Quotes for new rows without a cached quote, requested together. Rows found in
                // the cache are already priced.
                var quotlist = QuotationDataCenter.Instance.SyncRequestStockQuotation(tmpquotaList);//行情同步数据
                if (quotlist != null)
                {
                    foreach (var item in quotlist)
                    {
                        foreach (var item1 in tmpComposeProfitInfos.Where(o => o.stock_code == item.Code && o.exch_no == item.ExchangeNo))
                        {
                            item1.UpdateQuot(item);
                        }
                    }

                }
                QuotationDataCenter.Instance.SubQuotation(sublist, this);
                // Uses the received batch, not the raw list, so only combinations or keys that
                // appear in the batch are refreshed or removed.
                UpdateDate(obj);
                IsBusy = false;
            });
        }
        /// <summary>
        /// Adds the row's code to the subscription list unless a code with the same stock_code_no
        /// is already there.
        /// </summary>
        void AddQuotSubList(ComboPositionInfoModel item)
        {
            if (sublist.FirstOrDefault(o => o.StockCodeNo == item.stock_code_no) == null)
            {
                sublist.Add(new SubQuotationCode()
                {
                    Code = item.stock_code,
                    ExchangeNo = item.exch_no,
                    StockCodeNo = item.stock_code_no
                });
            }
        }

        /// <summary>
        /// 更新组合信息
        /// </summary>
        /// <param name="obj"></param>
        void UpDateStockGroupUnitInfo(ComboPositionInfoModel obj)
        {
            // Single-row form of the merge in the batch handler. A missing quote is requested at
            // once for this one code instead of being batched.
            ComboPositionProfitInfoModel oldmodel = tmpComposeProfitInfos.FirstOrDefault(o => o.row_id == obj.row_id);
            if (oldmodel != null)//如果本地数据集合里面存在旧的数据
            {
                if (FilterSourceInfo(obj))//并且满足条件
                {
                    oldmodel.Update(obj);
                }
                else//不存在满足条件的行
                {
                    tmpComposeProfitInfos.Remove(oldmodel);
                }
            }
            else//如果本地数据集合里面不存在旧的数据
            {
                if (FilterSourceInfo(obj))//并且满足条件
                {
                    //增加新的数据行
                    ComboPositionProfitInfoModel tmpmodel = new ComboPositionProfitInfoModel(obj);
                    tmpComposeProfitInfos.Add(tmpmodel);
                    //查询行情                    
                    var q = QuotationDataCenter.Instance.GetLastQuotation(obj.stock_code_no, obj.exch_no, obj.stock_code);
                    if (q != null)
                    {
                        tmpmodel.UpdateQuot(q);
                    }
                    else
                    {
                        // Only new rows are priced here. An updated existing row keeps its quote
                        // until a push or the next sync request.
                        q = QuotationDataCenter.Instance.SyncRequestStockQuotation(obj.exch_no, obj.stock_code);//行情同步数据
                        if (q != null)
                        {
                            tmpmodel.UpdateQuot(q);
                        }
                    }
                    AddQuotSubList(obj);
                }
            }
        }

        /// <summary>
        /// The combo's profit records of the filtered product (of every product without a
        /// filter). The filter is read when the result is enumerated, as before.
        /// </summary>
        IEnumerable<ComboProfitInfoModel> ComboProfitsOfFilteredProduct(string combo_code)
        {
            // Only pd_no is applied, because the combo_code argument already fixes the
            // combination. Exchange group and asset account are not matched, which is what makes
            // this fit grouped rows.
            return TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboProfitInfo().Where(o => o.combo_code == combo_code && (pd_no == 0 || o.pd_no == pd_no));
        }

        /// <summary>
        /// 订阅组合盈亏变化推送
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnComboProfitUpdate(ComboProfitInfoModel obj)
        {
            // Refreshes buy and sell totals for the displayed row of the changed combination or
            // account. It always clears IsBusy, even when the pushed record is null.
            myDispatachInvoke(() =>
            {
                if (obj != null)//有数据
                {
                    // In grouped mode, amounts are summed over the combo's profit records of the
                    // filtered product (of every product without a filter). In per-account mode,
                    // they are summed only over records with the same four keys.
                    if (isgroupbycombo)
                    {
                        // Grouped rows hold one row per combination code, so the first match is
                        // the only one and the loop stops there.
                        foreach (var item in ComposeProfitInfos)
                        {
                            if (item.combo_code == obj.combo_code)
                            {
                                var profitinfo = ComboProfitsOfFilteredProduct(item.combo_code);
                                // Recomputes from every stored profit record of the combination,
                                // not only the pushed one, so the totals stay complete even if
                                // pushes arrive out of order.
                                item.buy_posi_market_value = profitinfo.Sum(o => o.today_buy_amt);//买方市值
                                item.sell_posi_market_value = profitinfo.Sum(o => o.today_sell_amt);//卖方市值
                                if (item.pre_posi_market_value > 0)
                                {
                                    // Change against the previous market value with today's buys
                                    // taken out and sells added back: posi 1100, buy 200, sell 50,
                                    // pre 1000 gives (1100 − 200 + 50 − 1000) / 1000 = −0.05. It
                                    // is skipped when pre is 0 or negative, which keeps the old
                                    // rate.
                                    item.volatility_rate = ((item.posi_market_value - item.buy_posi_market_value + item.sell_posi_market_value) - item.pre_posi_market_value) / item.pre_posi_market_value;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in ComposeProfitInfos)
                        {
                            // Per-account rows are matched on all four keys, so a record of
                            // another account in the same combination leaves this row alone.
                            if (item.combo_code == obj.combo_code && item.pd_no == obj.pd_no && item.exch_group_no == obj.exch_group_no && item.asset_acco_no == obj.asset_acco_no)
                            {
                                //组合扩展信息更新
                                var profitinfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboProfitInfo().Where(o => o.combo_code == item.combo_code && item.pd_no == o.pd_no && item.exch_group_no == o.exch_group_no && item.asset_acco_no == o.asset_acco_no);
                                item.buy_posi_market_value = profitinfo.Sum(o => o.today_buy_amt);//买方市值
                                item.sell_posi_market_value = profitinfo.Sum(o => o.today_sell_amt);//卖方市值
                                if (item.pre_posi_market_value > 0)
                                {
                                    item.volatility_rate = ((item.posi_market_value - item.buy_posi_market_value + item.sell_posi_market_value) - item.pre_posi_market_value) / item.pre_posi_market_value;
                                }
                                break;
                            }
                        }
                    }
                }
                IsBusy = false;
            });
        }

        /// <summary>
        /// 订阅组合盈亏变化推送
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnComboProfitRecevied(List<ComboProfitInfoModel> obj)
        {
            // Batch form of the profit handler. Each displayed row that any received record
            // matches gets its totals recomputed from the data center's full profit set, not only
            // from the batch.
            myDispatachInvoke(() =>
            {
                if (isgroupbycombo)
                {
                    foreach (var item in ComposeProfitInfos)
                    {
                        // Matches on combination code alone, as grouped rows have no account keys
                        // of their own.
                        if (obj.FirstOrDefault(o => o.combo_code == item.combo_code) != null)
                        {
                            var profitinfo = ComboProfitsOfFilteredProduct(item.combo_code);
                            item.buy_posi_market_value = profitinfo.Sum(o => o.today_buy_amt);//买方市值
                            item.sell_posi_market_value = profitinfo.Sum(o => o.today_sell_amt);//卖方市值                        
                            if (item.pre_posi_market_value > 0)
                            {
                                item.volatility_rate = ((item.posi_market_value - item.buy_posi_market_value + item.sell_posi_market_value) - item.pre_posi_market_value) / item.pre_posi_market_value;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in ComposeProfitInfos)
                    {
                        if (obj.FirstOrDefault(o => o.combo_code == item.combo_code && item.pd_no == o.pd_no && item.exch_group_no == o.exch_group_no && item.asset_acco_no == o.asset_acco_no) != null)
                        {
                            //组合扩展信息更新
                            var profitinfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboProfitInfo().Where(o => o.combo_code == item.combo_code && item.pd_no == o.pd_no && item.exch_group_no == o.exch_group_no && item.asset_acco_no == o.asset_acco_no);
                            item.buy_posi_market_value = profitinfo.Sum(o => o.today_buy_amt);//买方市值
                            item.sell_posi_market_value = profitinfo.Sum(o => o.today_sell_amt);//卖方市值                        
                            if (item.pre_posi_market_value > 0)
                            {
                                item.volatility_rate = ((item.posi_market_value - item.buy_posi_market_value + item.sell_posi_market_value) - item.pre_posi_market_value) / item.pre_posi_market_value;
                            }
                        }
                    }
                }
                IsBusy = false;
            });
        }

        /// <summary>
        /// 按照组合重新加载
        /// </summary>
        void ReLoadSource()
        {
            // Grouped mode: builds one row per distinct combination code in the raw rows. Two raw
            // rows of combination A with cost 600 and 400 become one row with cost 1000.
            if (isgroupbycombo)
            {
                var combolist = tmpComposeProfitInfos.Select(o => o.combo_code).Distinct().ToList();
                List<ComboPositionProfitInfoModel> tmpcombolist = new List<ComboPositionProfitInfoModel>();
                foreach (var item in combolist)
                {
                    var tmp = tmpComposeProfitInfos.Where(o => o.combo_code == item).ToList();
                    if (tmp != null && tmp.Count > 0)
                    {
                        ComboPositionProfitInfoModel tmpgroup = new ComboPositionProfitInfoModel();
                        tmpgroup.combo_code = tmp.First().combo_code;
                        // Group rows span several products and accounts, so the name columns show
                        // "/" and the number keys are left unset.
                        tmpgroup.pd_name = "/";
                        tmpgroup.exch_group_name = "/";
                        tmpgroup.asset_acco_name = "/";
                        tmpgroup.combo_name = tmp.First().combo_name;//第一项组合名称
                        tmpgroup.cost_amt = tmp.Sum(o => o.cost_amt);
                        tmpgroup.realize_pandl = tmp.Sum(o => o.realize_pandl);
                        tmpgroup.sum_realize_pandl = tmp.Sum(o => o.sum_realize_pandl);
                        tmpgroup.achieving_profit = tmp.Sum(o => o.achieving_profit);
                        tmpgroup.floating_profit = tmp.Sum(o => o.floating_profit);
                        tmpgroup.posi_market_value = tmp.Sum(o => o.posi_market_value);
                        tmpgroup.stock_market_value = tmp.Sum(o => o.stock_market_value);
                        tmpgroup.futu_market_value = tmp.Sum(o => o.futu_market_value);
                        tmpgroup.pre_posi_market_value = tmp.Sum(o => o.pre_posi_market_value);
                        // Buy and sell totals come from profit records, not position rows,
                        // filtered by the queried product.
                        var profitinfo = ComboProfitsOfFilteredProduct(tmpgroup.combo_code);
                        tmpgroup.buy_posi_market_value = profitinfo.Sum(o => o.today_buy_amt);//买方市值
                        tmpgroup.sell_posi_market_value = profitinfo.Sum(o => o.today_sell_amt);//卖方市值
                        if (tmpgroup.pre_posi_market_value > 0)
                        {
                            tmpgroup.volatility_rate = ((tmpgroup.posi_market_value - tmpgroup.buy_posi_market_value + tmpgroup.sell_posi_market_value) - tmpgroup.pre_posi_market_value) / tmpgroup.pre_posi_market_value;
                        }
                        // Yield is the return on cost: market value 1100 over cost 1000 gives
                        // (1100 − 1000) / 1000 = 0.1. It is skipped when cost is 0 or below.
                        if (tmp.Sum(o => o.cost_amt) > 0)
                        {
                            tmpgroup.yields = (tmp.Sum(o => o.posi_market_value) - tmp.Sum(o => o.cost_amt)) / tmp.Sum(o => o.cost_amt);
                        }
                        if (ComposeProfitInfosTmp != null && ComposeProfitInfosTmp.Count > 0)
                        {
                            // Children are the per-account rows of the same combination, taken
                            // from the last per-account build and not from the raw rows.
                            tmpgroup.Children = ComposeProfitInfosTmp.Where(o => o.combo_code == tmpgroup.combo_code);
                        }
                        tmpgroup.CalcNAVRatio();
                        tmpcombolist.Add(tmpgroup);
                    }
                }
                // The replacement is queued with BeginInvoke, so ComposeProfitInfos still holds
                // the old rows when this method returns.
                Dispatcher.BeginInvoke(new Action(() => {
                    ComposeProfitInfos = new ObservableCollection<ComboPositionProfitInfoModel>(tmpcombolist.OrderBy(p => p.combo_code));
                }));

            }
            else
            {
                var tmpcombolist = GetTmpComboList();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Kept alongside the display so a later switch to grouped mode can attach
                    // these rows as Children.
                    ComposeProfitInfosTmp = tmpcombolist.OrderBy(p => p.combo_code).ToList();
                    ComposeProfitInfos = new ObservableCollection<ComboPositionProfitInfoModel>(tmpcombolist.OrderBy(p => p.combo_code));
                }));
            }
        }

        /// <summary>
        /// 获取汇总的组合持仓概览
        /// </summary>
        /// <returns></returns>
        List<ComboPositionProfitInfoModel> GetTmpComboList()
        {
            // Groups raw rows by combination, product, exchange group and asset account; each
            // group becomes one displayed row.
            var groups = from l in tmpComposeProfitInfos
                         group l by new { l.combo_code, l.pd_no, l.exch_group_no, l.asset_acco_no } into g
                         select new { g.Key };
            List<ComboPositionProfitInfoModel> tmpcombolist = new List<ComboPositionProfitInfoModel>();
            foreach (var item in groups)
            {
                var tmp = tmpComposeProfitInfos.Where(o => o.combo_code == item.Key.combo_code && o.pd_no == item.Key.pd_no && o.exch_group_no == item.Key.exch_group_no && o.asset_acco_no == item.Key.asset_acco_no).ToList();
                if (tmp != null && tmp.Count > 0)
                {
                    ComboPositionProfitInfoModel info = new ComboPositionProfitInfoModel();
                    // Names and numbers come from the group's first row; the money fields are
                    // summed over the group.
                    info.pd_name = tmp.First().pd_name;
                    info.pd_no = tmp.First().pd_no;
                    info.exch_group_name = tmp.First().exch_group_name;
                    info.exch_group_no = tmp.First().exch_group_no;
                    info.asset_acco_name = tmp.First().asset_acco_name;
                    info.asset_acco_no = tmp.First().asset_acco_no;
                    info.combo_code = item.Key.combo_code;
                    info.combo_name = tmp.First().combo_name;//第一项组合名称
                    info.cost_amt = tmp.Sum(o => o.cost_amt);
                    info.realize_pandl = tmp.Sum(o => o.realize_pandl);
                    info.sum_realize_pandl = tmp.Sum(o => o.sum_realize_pandl);
                    info.achieving_profit = tmp.Sum(o => o.achieving_profit);
                    info.floating_profit = tmp.Sum(o => o.floating_profit);
                    info.posi_market_value = tmp.Sum(o => o.posi_market_value);
                    info.stock_market_value = tmp.Sum(o => o.stock_market_value);
                    info.futu_market_value = tmp.Sum(o => o.futu_market_value);
                    info.pre_posi_market_value = tmp.Sum(o => o.pre_posi_market_value);

                    // Unlike grouped rows, buy and sell totals here use only profit records with
                    // the same four keys.
                    var profitinfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboProfitInfo().Where(o => o.combo_code == info.combo_code && info.pd_no == o.pd_no && info.exch_group_no == o.exch_group_no && info.asset_acco_no == o.asset_acco_no);
                    info.buy_posi_market_value = profitinfo.Sum(o => o.today_buy_amt);//买方市值
                    info.sell_posi_market_value = profitinfo.Sum(o => o.today_sell_amt);//卖方市值                        
                    {
                        if (info.pre_posi_market_value > 0)
                        {
                            info.volatility_rate = ((info.posi_market_value - info.buy_posi_market_value + info.sell_posi_market_value) - info.pre_posi_market_value) / info.pre_posi_market_value;
                        }
                        if (tmp.Sum(o => o.cost_amt) > 0)
                        {
                            info.yields = (tmp.Sum(o => o.posi_market_value) - tmp.Sum(o => o.cost_amt)) / tmp.Sum(o => o.cost_amt);
                        }
                    }
                    tmpcombolist.Add(info);
                }
            }
            return tmpcombolist;
        }


        /// <summary>
        /// 更新组合数据
        /// </summary>
        void UpdateDate(List<ComboPositionInfoModel> combocodelist = null)
        {
            // Refreshes displayed rows in place instead of replacing the collection. With no
            // argument it covers every key in the raw rows; with a list it covers only the keys in
            // that list.
            if (isgroupbycombo)
            {

                List<string> combolist = new List<string>();
                if (combocodelist == null)
                {
                    combolist = tmpComposeProfitInfos.Select(o => o.combo_code).Distinct().ToList();
                }
                else
                {
                    // Only combinations named in the changed rows are revisited, even when a row
                    // was removed, because a removed row still carries its code.
                    combolist = combocodelist.Select(o => o.combo_code).Distinct().ToList();
                }
                foreach (var item in combolist)
                {
                    var tmp = tmpComposeProfitInfos.Where(o => o.combo_code == item).ToList();
                    ComboPositionProfitInfoModel oldmodel = ComposeProfitInfos.FirstOrDefault(o => o.combo_code == item);

                    // No raw rows left for the combination, so its displayed row is removed on the
                    // dispatcher.
                    if (tmp == null || tmp.Count == 0)
                    {
                        if (oldmodel != null)
                        {
                            Dispatcher.BeginInvoke(new Action(() => {
                                ComposeProfitInfos.Remove(oldmodel);
                            }));
                        }
                    }
                    else if (tmp != null && tmp.Count > 0)
                    {
                        // An existing group row gets new sums and ratios but keeps its buy and
                        // sell totals, which only the profit handlers and row creation set.
                        if (oldmodel != null)
                        {
                            oldmodel.cost_amt = tmp.Sum(o => o.cost_amt);
                            oldmodel.realize_pandl = tmp.Sum(o => o.realize_pandl);
                            oldmodel.sum_realize_pandl = tmp.Sum(o => o.sum_realize_pandl);
                            oldmodel.achieving_profit = tmp.Sum(o => o.achieving_profit);
                            oldmodel.floating_profit = tmp.Sum(o => o.floating_profit);
                            oldmodel.posi_market_value = tmp.Sum(o => o.posi_market_value);
                            oldmodel.stock_market_value = tmp.Sum(o => o.stock_market_value);
                            oldmodel.futu_market_value = tmp.Sum(o => o.futu_market_value);
                            oldmodel.pre_posi_market_value = tmp.Sum(o => o.pre_posi_market_value);
                            if (oldmodel.pre_posi_market_value > 0)
                            {
                                oldmodel.volatility_rate = ((oldmodel.posi_market_value - oldmodel.buy_posi_market_value + oldmodel.sell_posi_market_value) - oldmodel.pre_posi_market_value) / oldmodel.pre_posi_market_value;
                            }
                            if (oldmodel.cost_amt > 0)
                            {
                                oldmodel.yields = (oldmodel.posi_market_value - oldmodel.cost_amt) / oldmodel.cost_amt;
                            }
                        }
                        else
                        {
                            // A combination that has only just appeared gets a new group row built
                            // the same way ReLoadSource builds one.
                            var info = new ComboPositionProfitInfoModel();
                            info.pd_name = "/";
                            info.exch_group_name = "/";
                            info.asset_acco_name = "/";
                            info.combo_code = item; 
                            info.combo_name = tmp.First().combo_name;//第一项组合名称
                            info.cost_amt = tmp.Sum(o => o.cost_amt);
                            info.realize_pandl = tmp.Sum(o => o.realize_pandl);
                            info.sum_realize_pandl = tmp.Sum(o => o.sum_realize_pandl);
                            info.achieving_profit = tmp.Sum(o => o.achieving_profit);
                            info.floating_profit = tmp.Sum(o => o.floating_profit);
                            info.posi_market_value = tmp.Sum(o => o.posi_market_value);
                            info.stock_market_value = tmp.Sum(o => o.stock_market_value);
                            info.futu_market_value = tmp.Sum(o => o.futu_market_value);
                            info.pre_posi_market_value = tmp.Sum(o => o.pre_posi_market_value);

                            var profitinfo = ComboProfitsOfFilteredProduct(info.combo_code);
                            info.buy_posi_market_value = profitinfo.Sum(o => o.today_buy_amt);//买方市值
                            info.sell_posi_market_value = profitinfo.Sum(o => o.today_sell_amt);//卖方市值                        
                            {
                                if (info.pre_posi_market_value > 0)
                                {
                                    info.volatility_rate = ((info.posi_market_value - info.buy_posi_market_value + info.sell_posi_market_value) - info.pre_posi_market_value) / info.pre_posi_market_value;
                                }
                                if (info.cost_amt > 0)
                                {
                                    info.yields = (info.posi_market_value - info.cost_amt) / info.cost_amt;
                                }
                                if (ComposeProfitInfosTmp != null && ComposeProfitInfosTmp.Count > 0)
                                {
                                    info.Children = ComposeProfitInfosTmp.Where(o => o.combo_code == item);
                                }
                                info.CalcNAVRatio();
                                // Invoke runs synchronously, so the row is in ComposeProfitInfos
                                // before the next combination is looked up.
                                Dispatcher.Invoke(new Action(() => {
                                    ComposeProfitInfos.Add(info);
                                }));
                            }
                        }
                    }

                }
            }
            else
            {
                var groups = from l in tmpComposeProfitInfos
                             group l by new { l.combo_code, l.pd_no, l.exch_group_no, l.asset_acco_no } into g
                             select new { g.Key };

                // With changed rows given, only their four-key groups are refreshed; groups of
                // other accounts keep their current values.
                if (combocodelist != null)
                {
                    groups = from l in combocodelist
                             group l by new { l.combo_code, l.pd_no, l.exch_group_no, l.asset_acco_no } into g
                             select new { g.Key };
                }

                foreach (var item in groups)
                {
                    var tmp = tmpComposeProfitInfos.Where(o => o.combo_code == item.Key.combo_code && o.pd_no == item.Key.pd_no && o.exch_group_no == item.Key.exch_group_no && o.asset_acco_no == item.Key.asset_acco_no).ToList();
                    // Looks for the displayed row with the same four keys. A row queued by
                    // BeginInvoke but not yet added is not found.
                    ComboPositionProfitInfoModel oldmodel = ComposeProfitInfos.FirstOrDefault(o => o.combo_code == item.Key.combo_code && o.pd_no == item.Key.pd_no && o.exch_group_no == item.Key.exch_group_no && o.asset_acco_no == item.Key.asset_acco_no);
                    if (tmp == null || tmp.Count == 0)
                    {
                        if (oldmodel != null)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ComposeProfitInfos.Remove(oldmodel);
                            }));
                        }
                    }
                    else if (tmp != null && tmp.Count > 0)
                    {
                        if (oldmodel != null)
                        {
                            oldmodel.cost_amt = tmp.Sum(o => o.cost_amt);
                            oldmodel.realize_pandl = tmp.Sum(o => o.realize_pandl);
                            oldmodel.sum_realize_pandl = tmp.Sum(o => o.sum_realize_pandl);
                            oldmodel.achieving_profit = tmp.Sum(o => o.achieving_profit);
                            oldmodel.floating_profit = tmp.Sum(o => o.floating_profit);
                            oldmodel.posi_market_value = tmp.Sum(o => o.posi_market_value);
                            oldmodel.stock_market_value = tmp.Sum(o => o.stock_market_value);
                            oldmodel.futu_market_value = tmp.Sum(o => o.futu_market_value);
                            oldmodel.pre_posi_market_value = tmp.Sum(o => o.pre_posi_market_value);
                            if (oldmodel.pre_posi_market_value > 0)
                            {
                                oldmodel.volatility_rate = ((oldmodel.posi_market_value - oldmodel.buy_posi_market_value + oldmodel.sell_posi_market_value) - oldmodel.pre_posi_market_value) / oldmodel.pre_posi_market_value;
                            }
                            if (oldmodel.cost_amt > 0)
                            {
                                oldmodel.yields = (oldmodel.posi_market_value - oldmodel.cost_amt) / oldmodel.cost_amt;
                            }
                            // Recomputes the ratio after the new sums, which is how quote changes
                            // on raw rows reach per-account rows.
                            oldmodel.CalcNAVRatio();
                        }
                        else
                        {                            
                            var info = new ComboPositionProfitInfoModel();
                            info.pd_name = tmp.First().pd_name;
                            info.pd_no = tmp.First().pd_no;
                            info.exch_group_name = tmp.First().exch_group_name;
                            info.exch_group_no = tmp.First().exch_group_no;
                            info.asset_acco_name = tmp.First().asset_acco_name;
                            info.asset_acco_no = tmp.First().asset_acco_no;
                            info.combo_code = item.Key.combo_code;
                            info.combo_name = tmp.First().combo_name;//第一项组合名称
                            info.cost_amt = tmp.Sum(o => o.cost_amt);
                            info.realize_pandl = tmp.Sum(o => o.realize_pandl);
                            info.sum_realize_pandl = tmp.Sum(o => o.sum_realize_pandl);
                            info.achieving_profit = tmp.Sum(o => o.achieving_profit);
                            info.floating_profit = tmp.Sum(o => o.floating_profit);
                            info.posi_market_value = tmp.Sum(o => o.posi_market_value);
                            info.stock_market_value = tmp.Sum(o => o.stock_market_value);
                            info.futu_market_value = tmp.Sum(o => o.futu_market_value);
                            info.pre_posi_market_value = tmp.Sum(o => o.pre_posi_market_value);

                            var profitinfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboProfitInfo().Where(o => o.combo_code == info.combo_code && info.pd_no == o.pd_no && info.exch_group_no == o.exch_group_no && info.asset_acco_no == o.asset_acco_no);
                            info.buy_posi_market_value = profitinfo.Sum(o => o.today_buy_amt);//买方市值
                            info.sell_posi_market_value = profitinfo.Sum(o => o.today_sell_amt);//卖方市值                        
                            {
                                if (info.pre_posi_market_value > 0)
                                {
                                    info.volatility_rate = ((info.posi_market_value - info.buy_posi_market_value + info.sell_posi_market_value) - info.pre_posi_market_value) / info.pre_posi_market_value;
                                }
                                if (info.cost_amt > 0)
                                {
                                    info.yields = (info.posi_market_value - info.cost_amt) / info.cost_amt;
                                }
                                info.CalcNAVRatio();
                                // Queued with BeginInvoke, unlike the synchronous add in grouped
                                // mode.
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ComposeProfitInfos.Add(info);
                                }));
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Decides whether a raw position row belongs in the grid. It uses the filter fields set by
        /// DoQuery and the same visibility rule as the combination list.
        /// </summary>
        bool FilterSourceInfo(ComboPositionInfoModel obj)
        {
            //此处过滤掉了公共和自己创建的条件
            var groupunit = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos().FirstOrDefault(o => o.ComboCode == obj.combo_code && o.CoNo == obj.co_no);
            // && binds tighter than ||, so a row is rejected when its combination and company
            // match no group unit, or when that unit is neither public nor owned by the current
            // operator.
            if (groupunit == null || groupunit.IsPublic != 1 && groupunit.OporNo.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }
            //产品过滤
            if (pd_no != 0 && pd_no != obj.pd_no)
            {
                // Product 0 means all products; otherwise only rows of the queried product pass.
                return false;
            }
            //组合过滤
            if (!string.IsNullOrWhiteSpace(combocode) && combocode != obj.combo_code)
            {
                // A null or blank combination code means all combinations.
                return false;
            }
            //持仓过滤
            if (obj.curr_qty == 0 && obj.hold_qty == 0)
            {
                // Rows with both current and held quantity at 0 are dropped. A row with just one
                // of them non-zero passes.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Detaches the four data-center events and the quote subscription before stopping the
        /// timer, so no handler runs into a torn-down view model.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionRecevied -= InStockTradingDataCenter_OnComboPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionUpdate -= InStockTradingDataCenter_OnComboPositionUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboProfitRecevied -= InStockTradingDataCenter_OnComboProfitRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboProfitUpdate -= InStockTradingDataCenter_OnComboProfitUpdate;
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            StoppTimer();
            base.UnInit();
        }

        /// <summary>
        /// 行情回调
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Applies a pushed quote to every raw row of that code and exchange. The displayed
            // aggregates pick it up when UpdateDate next re-sums them.
            myDispatachInvoke(() =>
            {
                foreach (var item in tmpComposeProfitInfos.Where(o => o.stock_code == obj.Code && o.exch_no == obj.ExchangeNo))
                {
                    item.UpdateQuot(obj);
                    item.CalcNAVRatio();
                }
            });
        }

        /// <summary>
        /// Created and started in Init and stopped in StoppTimer; it stays null if Init never ran.
        /// </summary>
        System.Timers.Timer pTimer;
        /// <summary>
        /// Set by SetRadGridView. DoCustomColumn passes it to the column dialog, so that call must
        /// come first.
        /// </summary>
        private Telerik.Windows.Controls.RadGridView gridView;

        /// <summary>
        /// Static, so one busy flag is shared by every instance: a tick in one view skips the ticks
        /// of others while it runs.
        /// </summary>
        static int intTimer = 0;  //0：未加载；1：加载中

        /// <summary>
        /// 设置显示字段的表格控件
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            // Stores the grid for the column dialog and loads its saved column layout under the
            // same key that DoCustomColumn uses.
            gridView = grid;
            GridFieldManager.InitGridField("ComposeProfitQueryView", gridView);
        }

        /// <summary>
        /// Stops the timer and detaches its handler; any error is logged with its message only.
        /// </summary>
        void StoppTimer()
        {
            try
            {
                if (pTimer != null)
                {
                    pTimer.Stop();
                    pTimer.Elapsed -= pTimer_Elapsed;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
        }
    }
}
