using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.HomePage.Model;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.HomePage
{
    public partial class ToDoListViewModel
    {
        /// <summary>
        /// 分红信息字典 key为除权、登记、到账+证券代码生成唯一的hash code
        /// </summary>
        private ConcurrentDictionary<int, TradingInfo.Dialogs.DiviInfo> diviInfoDic = new ConcurrentDictionary<int, TradingInfo.Dialogs.DiviInfo>();

        /// <summary>
        /// 除权分红送股操作
        /// </summary>
        private List<FuncpdsecuL_3_647Model> DiviQtyCache = new List<FuncpdsecuL_3_647Model>();
        /// <summary>
        /// 到账红利操作
        /// </summary>
        private List<FuncpdsecuL_3_648Model> DiviAmtCache = new List<FuncpdsecuL_3_648Model>();

        /// <summary>
        /// Holds the tag of the latest 3_204 request, a minute-second-millisecond stamp. It stays
        /// -1 until GetPlacementInfo first runs.
        /// </summary>
        private int SendTime_3_204 = -1;

        /// <summary>
        /// 新股的分红和配股通知(除权，到账，登记)
        /// </summary>
        private void GetNewDiviArriTask()
        {
            //清空历史信息，重新查
            DiviQtyCache.Clear();
            // Both caches are emptied first so a repeated call does not double the sums below.
            // diviInfoDic is not cleared, so entries from earlier calls remain and matching keys
            // are updated in place.
            DiviAmtCache.Clear();

            //3_648到账信息，3_647除权登记信息
            System.Threading.ManualResetEvent t1 = new System.Threading.ManualResetEvent(false);
            // Each query runs on its own thread and fills only its own list. WaitAll blocks until
            // both have signalled, so both lists are complete before they are read. A query that
            // returns early (no connection, failed send or message text) still signals, because
            // Set follows the call.
            System.Threading.ManualResetEvent t2 = new System.Threading.ManualResetEvent(false);
            new Thread(() =>
            {
                SendToGetDiviQty();
                t1.Set();
            }).Start();
            new Thread(() =>
            {
                SendToGetDiviAmt();
                t2.Set();
            }).Start();
            WaitHandle.WaitAll(new WaitHandle[] { t1, t2 });


            // Security numbers from both sources are pooled here; duplicates are removed below so
            // each security gets one line.
            List<int> stock_code_no_list = new List<int>();
            //除权和到账信息
            if (DiviQtyCache != null && DiviQtyCache.Count > 0)
            {
                stock_code_no_list.AddRange(DiviQtyCache.Select(o => o.stock_code_no));
                foreach (var item in DiviQtyCache)
                {
                    TradingInfo.Dialogs.DiviInfo divi = new TradingInfo.Dialogs.DiviInfo(item);
                    // Every cached row also becomes a DiviInfo keyed by DiviInfo.GetKey. A row
                    // whose key already exists updates that entry with the raw cache item.
                    SetDiviInfoToDic(item, divi);
                }
            }
            if (DiviAmtCache != null && DiviAmtCache.Count > 0)
            {
                stock_code_no_list.AddRange(DiviAmtCache.Select(o => o.stock_code_no));
                foreach (var item in DiviAmtCache)
                {
                    TradingInfo.Dialogs.DiviInfo divi = new TradingInfo.Dialogs.DiviInfo(item);
                    SetDiviInfoToDic(item, divi);
                }
            }


            //stock_code_no_list去重
            stock_code_no_list = stock_code_no_list.Distinct().ToList();
            List<string> tipList = new List<string>();
            if (stock_code_no_list != null && stock_code_no_list.Count > 0)
            {
                for (int i = 0; i < stock_code_no_list.Count; i++)
                {
                    // Share and cash amounts are summed per security across all accounts. Example:
                    // occur_qty rows of 100 and 50 plus one realize_pandl row of 12.5 give cash
                    // 12.50 and shares 150.00.
                    double qty = DiviQtyCache.Where(o => o.stock_code_no == stock_code_no_list[i]).Sum(o => o.occur_qty);
                    double ramt = DiviAmtCache.Where(o => o.stock_code_no == stock_code_no_list[i]).Sum(o => o.realize_pandl);
                    string stock_code = "";
                    var stockcode = DataToNoMap.Instance.GetStockCodeByNo(stock_code_no_list[i]);
                    if (stockcode != null)
                    {
                        stock_code = stockcode.StockCode;
                    }
                    // The text depends on the totals. Both positive gives both figures, cash alone
                    // gives the cash figure, and every other case, including both zero or
                    // negative, reports the share figure.
                    if (qty > 0 && ramt > 0)
                    {
                        tipList.Add("证券代码:" + stock_code + "(分红:" + ramt.ToString("f2") + "元,送股:" + qty.ToString("f2") + "股)");
                    }
                    else if (ramt > 0)
                    {
                        tipList.Add("证券代码:" + stock_code + "(分红:" + ramt.ToString("f2") + "元)");
                    }
                    else
                    {
                        tipList.Add("证券代码:" + stock_code + "(送股:" + qty.ToString("f2") + "股)");
                    }
                }
            }
            // Posted under the 到账 type, which ShowNewDiviInfo files as row 9899.
            ShowNewDiviInfo("到账", tipList);
        }

        /// <summary>
        /// 查询送股信息
        /// </summary>
        private void SendToGetDiviQty()
        {

            // Without a trade connection nothing is queried. The cache then stays empty, and the
            // caller still proceeds once this thread signals.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (!op.TradeConnect)
                return;

            var req = new ReqFuncpdsecuL_3_647DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            string aRetMsg = null;
            LDFastMessageAdapter aMessage = null;

            // A failed send, or any non-blank message text, leaves the cache untouched.
            if (!(op.TradeLogic.SyncSend(req, ref aRetMsg, ref aMessage)))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(aRetMsg))
            {
                return;
            }

            var list = ProductSecuPosi.GetFuncpdsecuL_3_647Models(req, aMessage);
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Rows whose product, exchange group and asset account do not pass
                    // CheckAccoEffiective are dropped.
                    if (CheckAccoEffiective(item.pd_no, item.exch_group_no, item.asset_acco_no))
                        DiviQtyCache.Add(item);
                }
            }
        }

        /// <summary>
        /// 到账红利信息
        /// </summary>
        private void SendToGetDiviAmt()
        {
            bool isWork = false;
            // The 3_648 query is limited to init_date equal to the last trading day reported by
            // ConfigCenter.
            int yesterday = ConfigCenter.Instance.GetLastTradingDay(ref isWork);
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (!op.TradeConnect)
                return;

            var req = new ReqFuncpdsecuL_3_648DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.init_date = yesterday;

            string aRetMsg = null;
            LDFastMessageAdapter aMessage = null;

            if (!(op.TradeLogic.SyncSend(req, ref aRetMsg, ref aMessage)))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(aRetMsg))
            {
                return;
            }
            var list = ProductSecuPosi.GetFuncpdsecuL_3_648Models(req, aMessage);
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    if (CheckAccoEffiective(item.pd_no, item.exch_group_no, item.asset_acco_no))
                        DiviAmtCache.Add(item);
                }
            }
        }

        /// <summary>
        /// 检查账户的有效性
        /// </summary>
        /// <param name="pd_no"></param>
        /// <param name="exch_group_no"></param>
        /// <param name="asset_acco_no"></param>
        /// <returns></returns>
        private bool CheckAccoEffiective(int pd_no, int exch_group_no, int asset_acco_no)
        {
            // An account qualifies when a single AccountDC record matches the product, exchange
            // group and asset account numbers together, and each of the three has status "1" or
            // "2". Any other status, or no matching record, gives false.
            var accedata = DC.AccountDC.Ins.Find(o =>
            {
                if (pd_no == o.Product.No)
                {
                    if (o.Product.Status == "1" || o.Product.Status == "2")
                    {
                        if (exch_group_no == o.ExchGroup.No)
                        {
                            if (o.ExchGroup.Status == "1" || o.ExchGroup.Status == "2")
                            {
                                if (asset_acco_no == o.AssetAccount.No)
                                {
                                    if (o.AssetAccount.Status == "1" || o.AssetAccount.Status == "2")
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            });
            return accedata != null;
        }

        /// <summary>
        /// 除权(1) 登记(16)
        /// </summary>
        /// <param name="dateTypeStr"></param>
        private void GetNewDiviTask(string dateTypeStr)
        {
            // Records are fetched for today, and only those with a positive divi_amt or divi_qty
            // come back. A null or empty result ends the task without posting anything.
            var list = SendToGetDiviInfo(dateTypeStr, DateTime.Now);
            if (list == null || list.Length == 0)
            {
                return;
            }

            // The distinct exchange and security numbers narrow the position query to the
            // securities in these records.
            int[] exch_no_list = list.Select(o => o.exch_no).Distinct().ToArray();
            int[] stock_code_no_list = list.Select(o => o.stock_code_no).Distinct().ToArray();

            DateTime dt = DateTime.Now;
            // For 除权, the position date is the reg_date of the first record, converted through
            // DateTimeTransformHelper, so every record in the batch is valued at that single date.
            // Other types use today.
            if (dateTypeStr == "除权")
            {
                dt = DateTimeTransformHelper.SetDatePicker(list.Select(o => o.reg_date).FirstOrDefault());
            }

            // Each entry is (hash of exchange and security, account, position quantity). The hash
            // below uses the same formula, so the lookup lines up with GetStockByDate.
            var StockByDateList = GetStockByDate(exch_no_list, stock_code_no_list, dt);
            List<string> tipList = new List<string>();
            for (int i = 0; i < list.Length; i++)
            {
                double amt = list[i].divi_amt;
                //送红股数量
                double qty = list[i].divi_qty;
                //发放比例数
                int divi_cacl_num = list[i].divi_cacl_num;
                Dictionary<AccountKey, double> qtydic = new Dictionary<AccountKey, double>();

                double stockqty = 0.00d;
                int hash = (list[i].exch_no.ToString() + list[i].stock_code_no.ToString()).GetHashCode();
                // Every account holding this security contributes: its quantity goes into qtydic
                // per account and into the stockqty total.
                if (StockByDateList != null && StockByDateList.Count > 0 && StockByDateList.Exists(o => o.Item1 == hash))
                {
                    var findx = StockByDateList.Where(o => o.Item1 == hash);
                    if (findx != null && findx.Count() > 0)
                    {
                        qtydic = findx.ToDictionary(o => o.Item2, o => o.Item3);
                        stockqty = findx.Sum(o => o.Item3);
                    }
                }


                // A security with no positive holding produces neither a notice line nor dialog
                // entries.
                if (stockqty <= 0)
                {
                    continue;
                }

                // The holding is scaled by the payout base. Shares = Round(holding / divi_cacl_num
                // × divi_qty) and cash = holding / divi_cacl_num × divi_amt. Example: 1000 held,
                // base 10, 3 shares and 1.5 per base give 300 shares and 150.00. Math.Round here
                // sends a .5 to the even neighbour, so 2.5 becomes 2.
                double a1 = Math.Round((stockqty / divi_cacl_num) * qty, 0);
                double a2 = (stockqty / divi_cacl_num) * amt;//总分红数量

                string stock_code = "";
                var stockcode = DataToNoMap.Instance.GetStockCodeByNo(list[i].stock_code_no);
                if (stockcode != null)
                {
                    stock_code = stockcode.StockCode;
                }

                //红利生成新的数据
                if (qtydic != null && qtydic.Count > 0)
                {
                    // One DiviInfo per holding account is built from the record, account, quantity
                    // and type. No cache item is passed, so an existing key is updated with null.
                    foreach (var item in qtydic)
                    {
                        var divi = new TradingInfo.Dialogs.DiviInfo(list[i], item.Key, item.Value, dateTypeStr);
                        SetDiviInfoToDic(null, divi);
                    }
                }

                // Uses the same text choice as the arrival notice: both positive, cash only, or
                // otherwise shares.
                if (a1 > 0 && a2 > 0)
                {
                    tipList.Add("证券代码:" + stock_code + "(可登记分红:" + a2.ToString("f2") + "元,可登记送股:" + a1.ToString("f2") + "股)");
                }
                else
                {
                    if (a2 > 0)
                    {
                        tipList.Add("证券代码:" + stock_code + "(可登记分红:" + a2.ToString("f2") + "元)");
                    }
                    else
                    {
                        tipList.Add("证券代码:" + stock_code + "(可登记送股:" + a1.ToString("f2") + "股)");
                    }
                }
            }

            // ShowNewDiviInfo files 除权 as row 9898 and any other type, such as 登记, as row 9897.
            ShowNewDiviInfo(dateTypeStr, tipList);
        }

        /// <summary>
        /// 发送除权、登记
        /// </summary>
        /// <param name="dateTypeStr"></param>
        private FuncclsecuL_3_4Model[] SendToGetDiviInfo(string dateTypeStr, DateTime date)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (!op.TradeConnect)
                return null;

            // Today's date goes through the 3_4 request and any other date through 3_214. The type
            // string decides whether the date filters ex_date or reg_date; a type other than these
            // two sets neither.
            if (date.Date == DateTime.Now.Date)
            {
                var req = new ReqFuncclsecuL_3_4DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                //当天以前的金额查3_4，查不到查3_214
                if (dateTypeStr == "除权")
                {
                    // Dates are sent as yyyyMMdd integers.
                    req.ex_date = int.Parse(date.ToString("yyyyMMdd"));
                }
                else if (dateTypeStr == "登记")
                {
                    req.reg_date = int.Parse(date.ToString("yyyyMMdd"));
                }

                string aRetMsg = null;
                LDFastMessageAdapter aMessage = null;
                if ((op.TradeLogic.SyncSend(req, ref aRetMsg, ref aMessage)))
                {
                    if (string.IsNullOrWhiteSpace(aRetMsg))
                    {
                        var list = ClearSecuSett.GetFuncclsecuL_3_4Models(req, aMessage);
                        if (list != null && list.Count > 0)
                        {
                            // Records with neither a positive cash amount nor positive shares are
                            // discarded. If none remain, the method falls through to return null.
                            var lists = list.Where(o => o.divi_amt > 0 || o.divi_qty > 0);
                            if (lists != null && lists.Count() > 0)
                            {
                                return lists.ToArray();
                            }
                        }
                    }
                }
            }
            else
            {
                //当天以后的应查3_214号协议
                var req = new ReqFuncclsecuL_3_214DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                if (dateTypeStr == "除权")
                {
                    req.ex_date = int.Parse(date.ToString("yyyyMMdd"));
                }
                else if (dateTypeStr == "登记")
                {
                    req.reg_date = int.Parse(date.ToString("yyyyMMdd"));
                }

                string aRetMsg = null;
                LDFastMessageAdapter aMessage = null;
                if ((op.TradeLogic.SyncSend(req, ref aRetMsg, ref aMessage)))
                {
                    if (string.IsNullOrWhiteSpace(aRetMsg))
                    {
                        var list = ClearSecuSett.GetFuncclsecuL_3_4Models(req, aMessage);
                        if (list != null && list.Count > 0)
                        {
                            var lists = list.Where(o => o.divi_amt > 0 || o.divi_qty > 0);
                            if (lists != null && lists.Count() > 0)
                            {
                                return lists.ToArray();
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 新股的分红和配股通知(除权，到账，登记)
        /// </summary>
        private void SetDiviInfoToDic(object cache_item, TradingInfo.Dialogs.DiviInfo divi)
        {
            // Insert-or-update keyed by DiviInfo.GetKey. A new key stores this instance; an
            // existing key keeps the stored instance and passes cache_item to its Update.
            int key = divi.GetKey();
            if (!diviInfoDic.ContainsKey(key))
            {
                diviInfoDic.TryAdd(key, divi);
            }
            else
            {
                diviInfoDic[key].Update(cache_item);
            }
        }

        /// <summary>
        /// 新股的分红和配股通知(除权，到账，登记)
        /// </summary>
        private void ShowNewDiviInfo(string typeStr, List<string> tipList)
        {
            // An empty list posts nothing.
            if (tipList.Count > 0)
            {
                // Each type has a fixed row id: 9899 for 到账, 9898 for 除权, 9897 otherwise.
                // DoOpenMenu reverses this mapping to choose which DiviInfo entries its dialog
                // shows. The row is always inserted and never looked up first, so each call adds a
                // new row.
                int key = 9897;
                if (typeStr == "到账")
                {
                    key = 9899;
                }
                else if (typeStr == "除权")
                {
                    key = 9898;
                }

                var findmc = new RemandModel()
                {
                    RowId = key,
                    MarkInfo = "今日有" + tipList.Count + "条分红送股即将" + typeStr + "," + string.Join(",", tipList),
                    BusiMenuNo = 14000000,
                    BusiMenuName = MenuHelper.Instance.GetMenuName(14000000),
                    IsHaveConfirm = false
                };
                Dispatcher.Invoke(() =>
                {
                    ToDoList.Insert(0, findmc);
                }, "ShowNewDiviInfo");
            }
        }


        /// <summary>
        /// 通过业务时间获取除权、登记股票信息
        /// </summary>
        /// <param name="exch_no_list"></param>
        /// <param name="stock_code_no_list"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        private List<Tuple<int, AccountKey, double>> GetStockByDate(int[] exch_no_list, int[] stock_code_no_list, DateTime date)
        {
            // Number lists are encoded for the request. Null or empty becomes a single space, one
            // value is sent bare, and several are wrapped in semicolons, so 3 and 7 give ";3;7;".
            string exch_noStr = " ";
            if (exch_no_list != null && exch_no_list.Length == 1)
            {
                exch_noStr = exch_no_list[0].ToString();
            }
            else if (exch_no_list != null && exch_no_list.Length > 1)
            {
                exch_noStr = ";" + string.Join(";", exch_no_list) + ";";
            }

            string stock_code_noStr = " ";
            if (stock_code_no_list != null && stock_code_no_list.Length == 1)
            {
                stock_code_noStr = stock_code_no_list[0].ToString();
            }
            else if (stock_code_no_list != null && stock_code_no_list.Length > 1)
            {
                stock_code_noStr = ";" + string.Join(";", stock_code_no_list) + ";";
            }

            List<Tuple<int, AccountKey, double>> list = new List<Tuple<int, AccountKey, double>>();
            // Today's holdings combine two live sources fetched in parallel. Any other date reads
            // the 3_22 positions as of that day.
            if (date.Date == DateTime.Now.Date)
            {
                List<FunctdsecuL_2_7Model> stockcache_exgi01 = null;
                List<FuncpdsecuL_3_649Model> stockcache_exgi02 = null;


                //交易所对接头寸
                System.Threading.ManualResetEvent t1 = new System.Threading.ManualResetEvent(false);
                //交易前台头寸
                System.Threading.ManualResetEvent t2 = new System.Threading.ManualResetEvent(false);
                new Thread(() =>
                {
                    stockcache_exgi02 = GetPosiExgi02(exch_noStr, stock_code_noStr);
                    t1.Set();
                }).Start();
                new Thread(() =>
                {
                    stockcache_exgi01 = GetPosiExgi01(exch_noStr, stock_code_noStr);
                    t2.Set();
                }).Start();
                // Both threads signal after their query returns, so both variables are assigned
                // (possibly null) before they are read.
                WaitHandle.WaitAll(new WaitHandle[] { t1, t2 });


                //3_649优先处理
                if (stockcache_exgi02 != null && stockcache_exgi02.Count > 0)
                {
                    // 3_649 rows are grouped per account and security. Each group's quantity is
                    // curr_qty + pre_settle_qty + posi_qty_check_diff, plus strike_releas_qty −
                    // strike_capt_qty from matching 2_7 rows. Example: 1000 + 0 + 0 with 200
                    // released and 50 captured gives 1150.
                    foreach (var item in stockcache_exgi02.GroupBy(o => new { o.pd_no, o.exch_group_no, o.asset_acco_no, o.exch_no, o.stock_code_no }))
                    {
                        //持仓数
                        var pd_no = item.FirstOrDefault().pd_no;
                        var exch_group_no = item.FirstOrDefault().exch_group_no;
                        var asset_acco_no = item.FirstOrDefault().asset_acco_no;
                        var stock_code_no = item.FirstOrDefault().stock_code_no;
                        var exch_no = item.FirstOrDefault().exch_no;
                        if (CheckAccoEffiective(pd_no, exch_group_no, asset_acco_no))
                        {
                            double posi_qty = item.Sum(o => o.curr_qty + o.pre_settle_qty + o.posi_qty_check_diff);
                            var exgi01Posis = stockcache_exgi01?.Where(o => o.stock_code_no == stock_code_no && o.exch_no == exch_no && o.pd_no == pd_no && o.exch_group_no == exch_group_no && o.asset_acco_no == asset_acco_no);
                            if (exgi01Posis != null && exgi01Posis.Count() > 0)
                            {
                                posi_qty += exgi01Posis.Sum(o => o.strike_releas_qty - o.strike_capt_qty);
                            }

                            int hash = (exch_no.ToString() + stock_code_no.ToString()).GetHashCode();
                            // If an entry with the same hash and account is already present, its
                            // quantity is added to this one and the old entry is replaced. Each
                            // hash-account pair therefore appears once.
                            if (list.Exists(o => o.Item1 == hash && o.Item2.ProductNo == pd_no && o.Item2.ExchGroupNo == exch_group_no && o.Item2.AssetAccountNo == asset_acco_no))
                            {
                                var itemx = list.FirstOrDefault(o => o.Item1 == hash && o.Item2.ProductNo == pd_no && o.Item2.ExchGroupNo == exch_group_no && o.Item2.AssetAccountNo == asset_acco_no);
                                list.Remove(itemx);
                                posi_qty += itemx.Item3;
                            }
                            list.Add(new Tuple<int, AccountKey, double>(hash, new AccountKey(pd_no, asset_acco_no, exch_group_no), posi_qty));
                        }
                    }
                }

                //2_7的持仓数
                if (stockcache_exgi01 != null && stockcache_exgi01.Count > 0)
                {
                    // 2_7 rows only fill gaps: a pair already produced from 3_649 is skipped.
                    // Otherwise the quantity is curr_qty + strike_releas_qty − strike_capt_qty, so
                    // 500 current, 0 released and 100 captured gives 400.
                    foreach (var item in stockcache_exgi01.GroupBy(o => new { o.pd_no, o.exch_group_no, o.asset_acco_no, o.exch_no, o.stock_code_no }))
                    {
                        var pd_no = item.FirstOrDefault().pd_no;
                        var exch_group_no = item.FirstOrDefault().exch_group_no;
                        var asset_acco_no = item.FirstOrDefault().asset_acco_no;
                        var stock_code_no = item.FirstOrDefault().stock_code_no;
                        var exch_no = item.FirstOrDefault().exch_no;
                        if (CheckAccoEffiective(pd_no, exch_group_no, asset_acco_no))
                        {
                            int hash = (exch_no.ToString() + stock_code_no.ToString()).GetHashCode();
                            if (list.Exists(o => o.Item1 == hash && o.Item2.ProductNo == pd_no && o.Item2.ExchGroupNo == exch_group_no && o.Item2.AssetAccountNo == asset_acco_no) == false)
                            {
                                double posi_qty = item.Sum(o => o.curr_qty + o.strike_releas_qty - o.strike_capt_qty);
                                list.Add(new Tuple<int, AccountKey, double>(hash, new AccountKey(pd_no, asset_acco_no, exch_group_no), posi_qty));
                            }
                        }
                    }
                }
            }
            else
            {
                var stockcache_exgi01 = GetPosiExgiHis(exch_noStr, stock_code_noStr, date);
                if (stockcache_exgi01 != null && stockcache_exgi01.Count > 0)
                {
                    foreach (var item in stockcache_exgi01.GroupBy(o => new { o.pd_no, o.exch_group_no, o.asset_acco_no, o.exch_no, o.stock_code_no }))
                    {
                        //持仓数
                        var pd_no = item.FirstOrDefault().pd_no;
                        var exch_group_no = item.FirstOrDefault().exch_group_no;
                        var asset_acco_no = item.FirstOrDefault().asset_acco_no;
                        var stock_code_no = item.FirstOrDefault().stock_code_no;
                        var exch_no = item.FirstOrDefault().exch_no;
                        if (CheckAccoEffiective(pd_no, exch_group_no, asset_acco_no))
                        {
                            // Historical quantities use the 3_649 formula without the 2_7 exercise
                            // adjustment.
                            double posi_qty = item.Sum(o => o.curr_qty + o.pre_settle_qty + o.posi_qty_check_diff);
                            int hash = (exch_no.ToString() + stock_code_no.ToString()).GetHashCode();
                            if (list.Exists(o => o.Item1 == hash && o.Item2.ProductNo == pd_no && o.Item2.ExchGroupNo == exch_group_no && o.Item2.AssetAccountNo == asset_acco_no))
                            {
                                var itemx = list.FirstOrDefault(o => o.Item1 == hash && o.Item2.ProductNo == pd_no && o.Item2.ExchGroupNo == exch_group_no && o.Item2.AssetAccountNo == asset_acco_no);
                                list.Remove(itemx);
                                posi_qty += itemx.Item3;
                            }
                            list.Add(new Tuple<int, AccountKey, double>(hash, new AccountKey(pd_no, asset_acco_no, exch_group_no), posi_qty));
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// 交易所对接头寸
        /// </summary>
        /// <returns></returns>
        private List<FuncpdsecuL_3_649Model> GetPosiExgi02(string exch_noStr, string stock_code_noStr)
        {
            // Returns null when there is no connection, when the send fails, or when the reply
            // carries message text. GetStockByDate treats null as no positions from this source.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (!op.TradeConnect)
                return null;

            var req = new ReqFuncpdsecuL_3_649DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

            req.stock_code_no_str = stock_code_noStr;
            req.exch_no_str = exch_noStr;
            string aRetMsg = null;
            LDFastMessageAdapter aMessage = null;

            if (op.TradeLogic.SyncSend(req, ref aRetMsg, ref aMessage))
            {
                if (!string.IsNullOrWhiteSpace(aRetMsg))
                {
                    return null;
                }

                return ProductSecuPosi.GetFuncpdsecuL_3_649Models(req, aMessage);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 交易前台头寸
        /// </summary>
        /// <returns></returns>
        private List<FunctdsecuL_2_7Model> GetPosiExgi01(string exch_noStr, string stock_code_noStr)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (!op.TradeConnect)
                return null;

            var req = new ReqFunctdsecuL_2_7DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // Unlike the other position queries, 2_7 is also restricted to the operator's company
            // through co_no.
            req.co_no = op.CommonDTO.opor_co_no;
            req.exch_no_str = exch_noStr;
            req.stock_code_no_str = stock_code_noStr;
            string aRetMsg = null;
            LDFastMessageAdapter aMessage = null;

            if (op.TradeLogic.SyncSend(req, ref aRetMsg, ref aMessage))
            {
                if (!string.IsNullOrWhiteSpace(aRetMsg))
                {
                    return null;
                }

                return TrdSecuAcco.GetFunctdsecuL_2_7Models(req, aMessage);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 历史交易所对接头寸
        /// </summary>
        /// <returns></returns>
        private List<FuncpdsecuL_3_22Model> GetPosiExgiHis(string exch_noStr, string stock_code_noStr, DateTime date)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            if (!op.TradeConnect)
                return null;

            var req = new ReqFuncpdsecuL_3_22DTO(op.CommonDTO);//历史查询对接头寸项目
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

            req.stock_code_no_str = stock_code_noStr;
            req.exch_no_str = exch_noStr;
            // end_date bounds the historical query at the requested day, in yyyyMMdd form.
            req.end_date = int.Parse(date.ToString("yyyyMMdd"));
            string aRetMsg = null;
            LDFastMessageAdapter aMessage = null;

            if (op.TradeLogic.SyncSend(req, ref aRetMsg, ref aMessage))
            {
                if (!string.IsNullOrWhiteSpace(aRetMsg))
                {
                    return null;
                }

                return ProductSecuPosi.GetFuncpdsecuL_3_22Models(req, aMessage);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 配股
        /// </summary>
        private void GetPlacementInfo()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFuncclsecuL_3_204DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.co_no = op.CommonDTO.operator_company_no;
            // placement_status is sent as a single space; the trailing comment marks this as the
            // pre-placement query.
            req.placement_status = " ";//预配股

            // The tag is the current minute, second and millisecond read as one number, so
            // 12:34:56.789 gives 3456789. It is stored in SendTime_3_204 and set on the request.
            SendTime_3_204 = int.Parse(DateTime.Now.ToString("mmssfff"));
            req.IntTag = SendTime_3_204;
            string aRetMsg = null;
            LDFastMessageAdapter aMessage = null;
            if (op.TradeLogic.SyncSend(req, ref aRetMsg, ref aMessage))
            {
                if (!string.IsNullOrWhiteSpace(aRetMsg))
                {
                    return;
                }

                // Results reach ShowPlacementInfo only when the send succeeds with no message
                // text.
                List<FuncclsecuL_3_204Model> list = ClearSecuSett.GetFuncclsecuL_3_204Models(req, aMessage);
                ShowPlacementInfo(list);
            }
        }

        /// <summary>
        /// 显示配股内容信息
        /// </summary>
        /// <param name="lists"></param>
        private void ShowPlacementInfo(List<FuncclsecuL_3_204Model> lists)
        {
            if (lists.Count <= 0)
                return;

            List<string> infoList = new List<string>();
            // Rows are grouped per exchange and security, so each line summarises all accounts for
            // one security.
            var result = lists.GroupBy(o => new { o.exch_no, o.stock_code_no });
            int[] exch_no_list = lists.Select(o => o.exch_no).Distinct().ToArray();
            int[] stock_code_no_list = lists.Select(o => o.stock_code_no).Distinct().ToArray();
            foreach (var item in result)
            {
                //预配股


                var placement_status = item.FirstOrDefault()?.placement_status;
                int stock_code_no = item.FirstOrDefault().stock_code_no;
                int exch_no = item.FirstOrDefault().exch_no;
                //预配股可配数量
                double qty = item.Sum(o => o.avail_pla_qty);
                //持仓数量
                double qty1 = item.Sum(o => o.curr_qty);

                // A security is reported only if its total avail_pla_qty is positive and its
                // number resolves to a code.
                if (qty > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    var stockcode = DataToNoMap.Instance.GetStockCodeByNo(item.FirstOrDefault().stock_code_no);
                    if (stockcode != null)
                    {
                        sb.Append("[" + stockcode.StockCode + "]" + stockcode.StockName + "可配股:");
                        sb.Append("机构汇总持仓数量:" + qty1 + "股,");
                        // The ratio is the mean of rights_issue_qty / 10, rounded to two places,
                        // so 3 gives 0.3. The amount sums avail_pla_qty × placement_price per row,
                        // so 300 at 5.2 gives 1560.
                        sb.Append("配股比例:" + (Math.Round(item.Average(o => o.rights_issue_qty / 10d),2)) + ",");
                        sb.Append("汇总可配股数量:" + qty + "股,");
                        sb.Append("配股金额:" + item.Sum(o => o.avail_pla_qty * o.placement_price) + "元,");
                        sb.Append("配股日期:" + item.FirstOrDefault().reg_date);
                        infoList.Add(sb.ToString());
                    }
                }
            }

            if (infoList.Count > 0)
            {

                // All lines are joined with semicolons into one row with fixed id 9896, inserted
                // at the top. Like the dividend notices, it is never replaced.
                string info = string.Join(";", infoList);
                //配股信息
                var findmc = new RemandModel()
                {
                    RowId = 9896,
                    MarkInfo = info,
                    BusiMenuNo = 11025030,
                    BusiMenuName = MenuHelper.Instance.GetMenuName(11025030),
                    IsHaveConfirm = false
                };
                Dispatcher.Invoke(() =>
                {
                    ToDoList.Insert(0, findmc);
                }, "ShowPlacementInfo");
            }
        }
    }
}
