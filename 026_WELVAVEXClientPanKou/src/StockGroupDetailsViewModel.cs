using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>
    /// The group securities screen (StockGroupDetailsView): the groups' stocks (StockGroupDetailModel)
    /// kept by the securities desk, loaded at Init and updated by a load or a pushed stock.
    /// DoAddCommand does nothing: the view's stock and quantity boxes bind no value to add.
    /// </summary>
    public partial class StockGroupDetailsViewModel : ViewModelBase
    {
        private static readonly object detailLock = new object();
        private object gridView;

        private ObservableCollection<StockGroupDetailModel> _StockGroupDetailInfos = new ObservableCollection<StockGroupDetailModel>();
        public ObservableCollection<StockGroupDetailModel> StockGroupDetailInfos
        {
            get { return _StockGroupDetailInfos; }
            set { SetProperty(ref _StockGroupDetailInfos, value); }
        }

        private StockTradingDataCenter Center
        {
            get { return TraderDataCenterManager.Instance.InStockTradingDataCenter; }
        }

        public void DoAddCommand() { }

        public void Init()
        {
            GetStockGroupDetailInfos();

            Center.OnStockGroupDetailRecevied += Center_OnStockGroupDetailRecevied;
            Center.OnStockGroupDetailUpdate += Center_OnStockGroupDetailUpdate;
        }

        /// <summary>The view's grid, handed over before Init.</summary>
        public void SetGridView(object grid)
        {
            gridView = grid;
        }

        /// <summary>The kept stocks of the groups, not deleted ones, newest row first.</summary>
        private void GetStockGroupDetailInfos()
        {
            lock (detailLock)
            {
                List<StockGroupDetailModel> rows = (Center.GetStockGroupDetailInfos() ?? new List<StockGroupDetailModel>())
                    .Where(d => !d.IsDelete).OrderByDescending(d => d.RowId).ToList();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    StockGroupDetailInfos = new ObservableCollection<StockGroupDetailModel>(rows);
                }), "GetStockGroupDetailInfos", 60);
            }
        }

        private void Center_OnStockGroupDetailRecevied(List<StockGroupDetailModel> obj)
        {
            GetStockGroupDetailInfos();
        }

        /// <summary>A pushed stock replaces its row (same row, group and code), a deleted one leaves.</summary>
        private void Center_OnStockGroupDetailUpdate(StockGroupDetailModel obj)
        {
            lock (detailLock)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    StockGroupDetailModel findinfo = StockGroupDetailInfos.FirstOrDefault(o => o.RowId == obj.RowId && o.ComboCode == obj.ComboCode && o.StockCodeNo == obj.StockCodeNo);
                    int index = findinfo == null ? 0 : StockGroupDetailInfos.IndexOf(findinfo);
                    if (findinfo != null)
                    {
                        StockGroupDetailInfos.Remove(findinfo);
                    }
                    if (!obj.IsDelete)
                    {
                        StockGroupDetailInfos.Insert(index, obj);
                    }
                }), "Center_OnStockGroupDetailUpdate", 85);
            }
        }

        public override void UnInit()
        {
            Center.OnStockGroupDetailRecevied -= Center_OnStockGroupDetailRecevied;
            Center.OnStockGroupDetailUpdate -= Center_OnStockGroupDetailUpdate;

            base.UnInit();
        }
    }
}
