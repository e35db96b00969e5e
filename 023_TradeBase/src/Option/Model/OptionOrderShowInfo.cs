/*
 * Holds one option order row for binding: product, exchange group, asset account and contract
 * identifiers, a trade direction, and the price, quantity and contract unit from which an amount
 * is derived. Setting Price, Qty or ContrcUnit recomputes Amt as Qty * Price * ContrcUnit. Each of
 * these goes through BindableBase.SetProperty, so bound views are notified of both the changed
 * input and the new amount. A row can also hold child rows of its own type in OrderInfoList.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;

namespace TradeBase.Option.Model
{
    public class OptionOrderShowInfo : BindableBase
    {
        public ObservableCollectionEx<OptionOrderShowInfo> OrderInfoList
        {
            get { return _orderInfoList; }
            set { SetProperty<ObservableCollectionEx<OptionOrderShowInfo>>(ref _orderInfoList, value); }
        }


        /// <summary>
        /// Starts as an empty collection, so OrderInfoList is not null unless a caller assigns
        /// null.
        /// </summary>
        ObservableCollectionEx<OptionOrderShowInfo> _orderInfoList = new ObservableCollectionEx<OptionOrderShowInfo>();




        /// <summary>
        /// 指令id
        /// </summary>
        public ulong CommandId { get; set; }
        /// <summary>
        /// 指令批次
        /// </summary>
        public int CommandBatchNo { get; set; }

        /// <summary>
        /// These plain auto-properties raise no change notification, unlike Price, Qty, ContrcUnit,
        /// ContrcDir and Amt.
        /// </summary>
        public int ProductNo { get; set; }
        public string ProductName { get; set; }
        public int ExchGroupNo { get; set; }
        public string ExchGroupName { get; set; }

        public int AssetAccoNo { get; set; }
        public string AssetAccoName { get; set; }

        public string ContrcName { get; set; }
        public string ContrcCode { get; set; }
        public int ContrcCodeNo { get; set; }
        public int ExchNo { get; set; }

        private int _contrcDir;
        /// <summary>
        /// 交易方向(买入开仓、卖出开仓)
        /// </summary>
        public int OrderDir { get; set; }
        public int ContrcDir
        {
            get { return _contrcDir; }
            set { if (value != _contrcDir) SetProperty<int>(ref _contrcDir, value); }
        }
        /// <summary>
        /// Defaults to 1 so that before a unit is set the amount is simply Qty * Price.
        /// </summary>
        private int _contrcUnit = 1;
        public int ContrcUnit
        {
            get { return _contrcUnit; }
            set
            {
                SetProperty(ref _contrcUnit, value);
                // Recomputed on every set, even when the unit did not change. For example, Qty 10,
                // Price 0.5 and ContrcUnit 10000 give Amt 50000.
                Amt = Qty * Price * ContrcUnit;
            }
        }
        private double price;
        public double Price
        {
            get { return price; }
            set
            {
                // Only Price skips the recompute when the value is unchanged; Qty and ContrcUnit
                // always recompute.
                if (value != price)
                {
                    SetProperty(ref price, value);
                    Amt = Qty * Price * ContrcUnit;
                }

            }
        }
        private double _qty;
        private double _amt;

        /// <summary>
        /// 数量
        /// </summary>
        public double Qty
        {
            get { return _qty; }
            set
            {
                SetProperty(ref _qty, value);
                Amt = Qty * Price * ContrcUnit;
            }
        }
        public double Amt
        {
            get { return _amt; }
            set
            {
                SetProperty(ref _amt, value);
            }
        }
    }
}
