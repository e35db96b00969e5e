/*
 * Holds one order row for a basket preview. It uses double amounts and a nullable price, and adds
 * quotation data, command identifiers and a risk status. As in the basket composition row, setting
 * price or order_qty recomputes order_value as quantity times price. The result is negated when
 * the display mode is 1 and order_dir is 2, and each real change of order_value raises
 * OnOrderValueChanged. The display mode defaults to 1 here, so the parameterless constructor
 * already applies the negation for order_dir 2.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.ClientPlugin;
using System;

namespace WELVAVEX.Client.Basket.Model
{
    public class OrdersForPreviewModel : LDViewModelBase
    {
        /// <summary>
        /// Defaults to 1, so order_qty 100 at price 9.5 with order_dir 2 gives -950 even without
        /// the mode argument.
        /// </summary>
        private int intOrderAmountDisplayMode = 1;

        public OrdersForPreviewModel()
        {
            
        }
        public OrdersForPreviewModel(int OrderAmountDisplayMode)
        {
            this.intOrderAmountDisplayMode = OrderAmountDisplayMode;
        }

        /// <summary>
        /// Carries a double, matching this row's double amounts.
        /// </summary>
        public event Action<double> OnOrderValueChanged;

        private int _StockCodeNo;

        public int StockCodeNo
        {
            get { return _StockCodeNo; }
            set { SetProperty(ref _StockCodeNo, value); }
        }

        private string _StockCode;

        public string StockCode
        {
            get { return _StockCode; }
            set { SetProperty(ref _StockCode, value); }
        }

        private string _StockName;

        public string StockName
        {
            get { return _StockName; }
            set { SetProperty(ref _StockName, value); }
        }

        public int Exchange_no
        {
            get;
            set;
        }
        string _Exchange_name;

        public string Exchange_name
        {
            get { return _Exchange_name; }
            set { SetProperty(ref _Exchange_name, value); }
        }

        private int _StockType;

        public int StockType
        {
            get { return _StockType; }

            set { SetProperty(ref _StockType, value); }
        }

        private double _pre_close_price;

        public double pre_close_price
        {
            get { return _pre_close_price; }
            set { SetProperty(ref _pre_close_price, value); }
        }

        private double _last_price;

        public double last_price
        {
            get { return _last_price; }

            set { SetProperty(ref _last_price, value); }
        }

        /// <summary>
        /// Starts at 0 rather than null. Because the setter also turns null into 0, price.Value in
        /// the order_qty and price setters always finds a value.
        /// </summary>
        private double? _price = 0d;

        public double? price
        {
            get { return _price; }
            set
            {
                // A cleared price is stored as 0. For example, setting null on a row with
                // order_qty 200 stores 0 and recomputes order_value to 0.
                if (!value.HasValue)
                {
                    value = 0d;
                }
                // Nullable comparison. Re-setting an equal price, or null when the price is
                // already 0, changes nothing and fires nothing.
                if (_price != value)
                {
                    SetProperty(ref _price, value);
                    if (this.intOrderAmountDisplayMode == 1 && order_dir == 2)
                    {
                        order_value = _order_qty * (double)price.Value * -1;
                    }
                    else
                    {
                        order_value = _order_qty * (double)price.Value;
                    }
                }
            }
        }

        private int _order_dir;

        public int order_dir
        {
            get { return _order_dir; }
            set { SetProperty(ref _order_dir, value); }
        }

        private double _order_qty;

        public double order_qty
        {
            get { return _order_qty; }
            set
            {
                // The same recompute as the price setter, using the stored price. order_dir
                // changes alone do not update order_value.
                if (_order_qty != value)
                {
                    SetProperty(ref _order_qty, value);
                    if (this.intOrderAmountDisplayMode == 1 && order_dir == 2)
                    {
                        order_value = _order_qty * (double)price.Value * -1;
                    }
                    else
                    {
                        order_value = _order_qty * (double)price.Value;
                    }
                }
            }
        }

        private double _order_value;

        public double order_value
        {
            get { return _order_value; }
            set
            {
                // This guard prevents duplicate OnOrderValueChanged notifications when the
                // recomputed amount is unchanged.
                if (_order_value != value)
                {
                    SetProperty(ref _order_value, value);
                    if (OnOrderValueChanged != null) OnOrderValueChanged(_order_value);
                }
            }
        }

        private string _StopStatus;

        public string StopStatus
        {
            get { return _StopStatus; }
            set { SetProperty(ref _StopStatus, value); }
        }

        private bool _IsSelected;

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetProperty(ref _IsSelected, value); }
        }

        private QuotationData _QuotationDataInfo;

        public QuotationData QuotationDataInfo
        {
            get { return _QuotationDataInfo; }
            set { SetProperty(ref _QuotationDataInfo, value); }
        }

        /// <summary>
        /// Command_id, NonExecutionAmount and Command_qty are plain auto-properties. Assigning them
        /// bypasses SetProperty, and no other value is derived from them.
        /// </summary>
        public ulong Command_id { get; set; }

        public long NonExecutionAmount { get; set; }

        public long Command_qty { get; set; }

        private string riskStatus;

        public string RiskStatus
        {
            get { return riskStatus; }
            set { SetProperty(ref riskStatus, value); }
        }
    }
}
