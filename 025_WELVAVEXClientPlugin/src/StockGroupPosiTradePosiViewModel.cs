using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// The group position trade screen's position list (StockGroupPosiTradePosiView): the groups
    /// held (StockGroupInComeModel), each with its stock positions, from the securities desk's kept
    /// records, as the group buy screen's position list shows them. A load or a pushed group or
    /// position rebuilds or updates the rows; quotes value the positions and the group's sums.
    /// </summary>
    public partial class StockGroupPosiTradePosiViewModel : LDWindowViewModel, IQuotaCallBack
    {
        private static readonly object stockgroupincomeinfoLock = new object();
        private List<SubQuotationCode> subLists = new List<SubQuotationCode>();

        /// <summary>Raised when a position's holding changes: the view recalculates its grids' sums.</summary>
        public event global::System.Action OnGridViewDateChange;

        private ObservableCollection<StockGroupInComeModel> _StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModel>();
        public ObservableCollection<StockGroupInComeModel> StockGroupInComeInfos
        {
            get { return _StockGroupInComeInfos; }
            set { SetProperty(ref _StockGroupInComeInfos, value); }
        }

        private StockTradingDataCenter Center
        {
            get { return TraderDataCenterManager.Instance.InStockTradingDataCenter; }
        }

        public void Init()
        {
            GetStockGroupInComeInfos();

            Center.OnStockGroupInComeRecevied += Center_OnStockGroupInComeRecevied;
            Center.OnStockGroupInComeUpdate += Center_OnStockGroupInComeUpdate;
            Center.OnStockGroupPositionRecevied += Center_OnStockGroupPositionRecevied;
            Center.OnStockGroupPositionUpdate += Center_OnStockGroupPositionUpdate;
        }

        /// <summary>
        /// The kept groups, each with the kept positions of the same group, open date, product and
        /// exchange group; a group without positions is left out, as on the group buy screen.
        /// </summary>
        private void GetStockGroupInComeInfos()
        {
            lock (stockgroupincomeinfoLock)
            {
                List<StockGroupInComeModel> incomes = new List<StockGroupInComeModel>();
                List<StockGroupPositionModel> positions = Center.GetStockGroupPosiInfos() ?? new List<StockGroupPositionModel>();
                List<SubQuotationCode> subs = new List<SubQuotationCode>();

                foreach (StockGroupInComeModel item in Center.GetStockGroupInComeInfos() ?? new List<StockGroupInComeModel>())
                {
                    if (string.IsNullOrEmpty(item.ComboCode))
                    {
                        continue;
                    }
                    StockGroupInComeModel income = new StockGroupInComeModel();
                    income.UpDateByNewInfo(item);
                    income.RowId = item.RowId;
                    List<StockGroupPositionModelForTrade> rows = new List<StockGroupPositionModelForTrade>();
                    foreach (StockGroupPositionModel posi in positions.Where(p => IsOfInCome(income, p)))
                    {
                        StockGroupPositionModelForTrade row = NewRow(income, posi);
                        rows.Add(row);
                        if (subs.FirstOrDefault(o => o.StockCodeNo == SubOf(row).StockCodeNo) == null)
                        {
                            subs.Add(SubOf(row));
                        }
                    }
                    if (rows.Count > 0)
                    {
                        income.StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>(rows.OrderByDescending(p => p.RowId));
                        incomes.Add(income);
                    }
                }

                subLists = subs;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModel>(incomes.OrderByDescending(p => p.RowId));
                    QuotationDataCenter.Instance.SubQuotation(subLists, this);
                }), "GetStockGroupInComeInfos", 90);
            }
        }

        private StockGroupPositionModelForTrade NewRow(StockGroupInComeModel income, StockGroupPositionModel posi)
        {
            StockGroupPositionModelForTrade row = new StockGroupPositionModelForTrade(posi);
            row.HoldingAmtChanged += DoRefreshDetialDate;
            row.OnFloatPandlChange += income.CalcTotalFloatPandl;
            row.OnPosiConstChange += income.CalcTotalComboCost;
            return row;
        }

        // A position's quote subscription; a code not in the code table has no exchange yet (0).
        private static SubQuotationCode SubOf(StockGroupPositionModelForTrade row)
        {
            return new SubQuotationCode
            {
                Code = row.StockCode,
                ExchangeNo = row.ExchangeNo == null ? 0 : (int)row.ExchangeNo,
                StockCodeNo = row.StockCodeNo == null ? 0 : (int)row.StockCodeNo
            };
        }

        private static bool IsOfInCome(StockGroupInComeModel income, StockGroupPositionModel posi)
        {
            return income.ComboCode == posi.ComboCode && income.OpenPosiDate == posi.OpenPosiDate
                && income.ExchGroupNo == posi.ExchGroupNo && income.ProductNo == posi.ProductNo;
        }

        private void Center_OnStockGroupInComeRecevied(List<StockGroupInComeModel> obj)
        {
            GetStockGroupInComeInfos();
        }

        private void Center_OnStockGroupPositionRecevied(List<StockGroupPositionModel> obj)
        {
            GetStockGroupInComeInfos();
        }

        /// <summary>A pushed group updates its row; a group not shown yet rebuilds the list.</summary>
        private void Center_OnStockGroupInComeUpdate(StockGroupInComeModel obj)
        {
            StockGroupInComeModel findinfo;
            lock (stockgroupincomeinfoLock)
            {
                findinfo = StockGroupInComeInfos.FirstOrDefault(o => o.RowId == obj.RowId);
            }
            if (findinfo == null)
            {
                GetStockGroupInComeInfos();
                return;
            }
            Dispatcher.BeginInvoke(new Action(() => findinfo.UpDateByNewInfo(obj)), "Center_OnStockGroupInComeUpdate", 133);
        }

        /// <summary>A pushed position updates its row; a new one is added to its group's rows.</summary>
        private void Center_OnStockGroupPositionUpdate(StockGroupPositionModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                StockGroupInComeModel income = StockGroupInComeInfos.FirstOrDefault(o => IsOfInCome(o, obj));
                if (income == null)
                {
                    GetStockGroupInComeInfos();
                    return;
                }
                StockGroupPositionModelForTrade findinfo = income.StockGroupPositionInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                Dispatcher.Invoke(new Action(() =>
                {
                    if (findinfo != null)
                    {
                        findinfo.UpdateByNewInfo(obj);
                        return;
                    }
                    StockGroupPositionModelForTrade row = NewRow(income, obj);
                    income.StockGroupPositionInfos.Add(row);
                    if (subLists.FirstOrDefault(o => o.StockCodeNo == SubOf(row).StockCodeNo) == null)
                    {
                        subLists.Add(SubOf(row));
                        QuotationDataCenter.Instance.SubQuotation(subLists, this);
                    }
                }), "Center_OnStockGroupPositionUpdate", 159);
            }
        }

        /// <summary>F5: asks for the groups and positions again; the rows follow when they arrive.</summary>
        public void DoRefreshCommand()
        {
            Center.QueryStockGroupInComeInfo();
            Center.QueryStockGroupPositionInfo();
        }

        /// <summary>A quote values the positions of its code (and so their groups' sums).</summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null) return;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (StockGroupInComeModel income in StockGroupInComeInfos)
                {
                    foreach (StockGroupPositionModelForTrade item in income.StockGroupPositionInfos.Where(o => o.StockCode == obj.Code))
                    {
                        item.CalcPosiByQuo(obj);
                    }
                }
            }), "OnQuotationRecevied", 184);
        }

        public override void UnInit()
        {
            Center.OnStockGroupInComeRecevied -= Center_OnStockGroupInComeRecevied;
            Center.OnStockGroupInComeUpdate -= Center_OnStockGroupInComeUpdate;
            Center.OnStockGroupPositionRecevied -= Center_OnStockGroupPositionRecevied;
            Center.OnStockGroupPositionUpdate -= Center_OnStockGroupPositionUpdate;

            base.UnInit();
        }

        private void DoRefreshDetialDate()
        {
            Dispatcher.BeginInvoke(new Action(() => OnGridViewDateChange?.Invoke()), "DoRefreshDetialDate", 202);
        }
    }
}
