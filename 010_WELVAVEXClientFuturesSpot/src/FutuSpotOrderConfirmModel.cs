/*
 * Bindable summary of an order awaiting confirmation: batch, product, account, exchange group and
 * stock ids, direction, open/close flag, price type, quantity, price, a derived amount and a
 * margin fee. Setting ReturnFlag keeps IsError as its opposite through the notifying property.
 * Setting Exchange_no fills Exchange_name from a dictionary lookup. Order_amt is recomputed as
 * price times quantity whenever Order_qty changes or Order_price is assigned.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotOrderConfirmModel : BindableBase
    {
        private bool returnFlag;
        public bool ReturnFlag
        {
            get { return returnFlag; }
            set { 
                SetProperty(ref returnFlag, value);
                // Goes through the IsError property, so bound views are notified of both flags;
                // true gives IsError false and false gives true.
                IsError = !value;
            }
        }

        private string orderMsg;
        public string OrderMsg
        {
            get { return orderMsg; }
            set { SetProperty(ref orderMsg, value); }
        }

        private bool isError;
        public bool IsError
        {
            get { return isError; }
            set { SetProperty(ref isError, value); }
        }

        /// <summary>
        /// Numeric ids and codes are plain auto-properties with no change notification.
        /// </summary>
        public int BatchNo { get; set; }
        public int Product_No { get; set; }
        public int AssetAccoNo { get; set; }
        public int Exch_group_No { get; set; }
        public int StockCodeNo { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        private int _Exchange_no;
        public int Exchange_no
        {
            get { return _Exchange_no; }
            set
            {
                SetProperty(ref _Exchange_no, value);
                // Looked up on every assignment, using the number's decimal text as the key under
                // the "exch_no" field.
                Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", value.ToString());
            }
        }
        private string _Exchange_name;
        public string Exchange_name
        {
            get { return _Exchange_name; }
            set
            {
                SetProperty(ref _Exchange_name, value);
            }
        }
        private int _Order_dir;
        public int Order_dir
        {
            get { return _Order_dir; }
            set
            {
                if (_Order_dir != value)
                {
                    SetProperty(ref _Order_dir, value);
                }
            }
        }
        private int _OpenClose;
        public int OpenClose
        {
            get { return _OpenClose; }
            set
            {
                if (_OpenClose != value)
                {
                    SetProperty(ref _OpenClose, value);
                }
            }
        }
        private int _PriceTypeNo;
        public int PriceTypeNo
        {
            get { return _PriceTypeNo; }
            set
            {
                if (_PriceTypeNo != value)
                {
                    SetProperty(ref _PriceTypeNo, value);
                }
            }
        }

        private double _Order_qty;
        public double Order_qty
        {
            get { return _Order_qty; }
            set
            {
                if (_Order_qty != value)
                {
                    SetProperty(ref _Order_qty, value);
                    // Computed after the new quantity is stored, so it uses the new value; e.g.
                    // price 10.5 and quantity 200 give 2100. Assigning the same quantity again
                    // skips this step.
                    Order_amt = Order_price * Order_qty;
                }
            }
        }
        private double _Order_price;
        public double Order_price
        {
            get { return _Order_price; }
            set
            {
                SetProperty(ref _Order_price, value);
                // Recomputed on every assignment, even the same price; with quantity still 0 the
                // amount stays 0.
                Order_amt = Order_price * Order_qty;
            }
        }
        private double _Order_amt;
        public double Order_amt
        {
            get { return _Order_amt; }
            set
            {
                // The guard means a recomputation that yields the same product raises no
                // notification.
                if (_Order_amt != value)
                {
                    SetProperty(ref _Order_amt, value);
                }
            }
        }
        private double _MarginFee;
        public double MarginFee
        {
            get { return _MarginFee; }
            set
            {
                if (_MarginFee != value)
                {
                    // Only stored here; no amount or price in this class is derived from it.
                    SetProperty(ref _MarginFee, value);
                }
            }
        }

        /// <summary>
        /// Plain auto-property carried with the model; nothing in this class reads it.
        /// </summary>
        public string SendId { get; set; }
    }
}
