/*
 * Bindable record of one order being cancelled: its identifiers, names, direction, open/close
 * flag, quantity and price, plus the outcome in ReturnFlag, OrderMsg and IsError. Setters use
 * Prism's SetProperty for change notification. Setting ReturnFlag also sets the error flag to its
 * opposite, and setting Exchange_no fills Exchange_name from a dictionary lookup.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotOrderCancelModel : BindableBase
    {
        private bool returnFlag;
        public bool ReturnFlag
        {
            get { return returnFlag; }
            set {
                // After storing the flag the setter writes the backing field isError directly, so
                // IsError takes the opposite value (true result gives false) without raising its
                // own PropertyChanged.
                SetProperty(ref returnFlag, value);
                isError = !value;
            }
        }

        private string orderMsg;
        public string OrderMsg
        {
            get { return orderMsg; }
            set { SetProperty(ref orderMsg, value); }
        }

        /// <summary>
        /// Can also be set on its own through the property, which does notify; a later ReturnFlag
        /// assignment overwrites it silently.
        /// </summary>
        private bool isError;
        public bool IsError
        {
            get { return isError; }
            set { SetProperty(ref isError, value); }
        }

        /// <summary>
        /// Plain auto-properties: a view bound to these names is not notified if they change after
        /// binding.
        /// </summary>
        public string Product { get; set; }
        public string Account { get; set; }
        public string ExchangeGroup { get; set; }

        private ulong order_Id;
        public ulong Order_Id
        {
            get { return order_Id; }
            set
            {
                if (order_Id != value)
                {
                    SetProperty(ref order_Id, value);
                }
            }
        }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        private int _Exchange_no;
        public int Exchange_no
        {
            get { return _Exchange_no; }
            set
            {
                SetProperty(ref _Exchange_no, value);
                // Runs on every assignment, even an unchanged one, keying the lookup on the
                // decimal text of the number under the "exch_no" field.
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
        private int order_dir;
        public int Order_dir
        {
            get { return order_dir; }
            set
            {
                if (order_dir != value)
                {
                    SetProperty(ref order_dir, value);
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


        private double order_qty;
        public double Order_qty
        {
            get { return order_qty; }
            set
            {
                // Guarded like the id and direction above, so PropertyChanged fires only when the
                // quantity differs.
                if (order_qty != value)
                {
                    SetProperty(ref order_qty, value);
                }
            }
        }

        private double order_price;
        public double Order_price
        {
            get { return order_price; }
            set
            {
                SetProperty(ref order_price, value);
            }
        }
        /// <summary>
        /// Plain auto-property, so unlike the guarded properties above it raises no change
        /// notification.
        /// </summary>
        public int Order_Date { get; set; }
    }
}
