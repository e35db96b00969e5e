/*
 * Bindable model for changing an existing order: its identifiers, names, existing quantity and
 * prices, and the NewOrder_qty and NewOrder_price entered for it. Setters go through Prism's
 * SetProperty for change notification. Setting Exchange_no fills Exchange_name from a dictionary
 * lookup. Setting NewOrder_price calls ChangeAction with this instance unless IsChangeOthers is
 * false. Numeric ids, the hedge type, amounts and the unit are public fields that callers set
 * directly.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotOrderModifyModel : BindableBase
    {
        /// <summary>
        /// Called with this instance after each NewOrder_price assignment while IsChangeOthers is
        /// true; null means no callback, and combined handlers run in subscription order.
        /// </summary>
        public Action<FutuSpotOrderModifyModel> ChangeAction;

        private bool returnFlag;
        public bool ReturnFlag
        {
            get { return returnFlag; }
            // Setting this flag has no side effect, unlike the cancel and confirm models.
            set { SetProperty(ref returnFlag, value); }
        }

        private string orderMsg;
        public string OrderMsg
        {
            get { return orderMsg; }
            set { SetProperty(ref orderMsg, value); }
        }

        /// <summary>
        /// Plain auto-properties, so views bound to these names are not notified of later changes.
        /// </summary>
        public string Product { get; set; }
        public string Account { get; set; }
        public string ExchangeGroup { get; set; }
        /// <summary>
        /// Public fields rather than properties: assigning them raises no PropertyChanged, and they
        /// only carry values for the caller.
        /// </summary>
        public int Product_No;
        public int Asset_account_No;
        public int Exch_group_No;
        public int StockCodeNo;
        public int HedgeType;
        public double Execution_amt;
        /// <summary>
        /// A field separate from NewOrder_price and Limit_price; nothing in this class keeps them
        /// in step.
        /// </summary>
        public double Order_price;
        /// <summary>
        /// Starts as an empty string rather than null, so callers can read it without a null check.
        /// </summary>
        public string Qty_Unit = "";
        private ulong _Order_Id;
        /// <summary>
        /// The guard means PropertyChanged is raised only when the id changes; the same pattern
        /// repeats for the batch number, date, direction, open/close flag and quantities.
        /// </summary>
        public ulong Order_Id
        {
            get { return _Order_Id; }
            set
            {
                if (_Order_Id != value)
                {
                    SetProperty(ref _Order_Id, value);
                }
            }
        }
        private int _OrderBatchNo;
        public int OrderBatchNo
        {
            get { return _OrderBatchNo; }
            set
            {
                if (_OrderBatchNo != value)
                {
                    SetProperty(ref _OrderBatchNo, value);
                }
            }
        }
        private int _Order_Date;
        public int Order_Date
        {
            get { return _Order_Date; }
            set
            {
                if (_Order_Date != value)
                {
                    SetProperty(ref _Order_Date, value);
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
                // Runs on every assignment, even unchanged, looking up the number's decimal text
                // under the "exch_no" field.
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
        private double _Order_qty;
        public double Order_qty
        {
            get { return _Order_qty; }
            set
            {
                if (_Order_qty != value)
                {
                    SetProperty(ref _Order_qty, value);
                }
            }
        }
        /// <summary>
        /// No guard here; SetProperty's own comparison decides whether a notification is raised.
        /// </summary>
        private double limit_price;
        public double Limit_price
        {
            get { return limit_price; }
            set
            {
                SetProperty(ref limit_price, value);
            }
        }
        private double step_price;
        public double Step_price
        {
            get { return step_price; }
            set
            {
                SetProperty(ref step_price, value);
            }
        }
        private double newOrder_qty;
        public double NewOrder_qty
        {
            get { return newOrder_qty; }
            set
            {
                if (newOrder_qty != value)
                {
                    SetProperty(ref newOrder_qty, value);
                }
            }
        }
        private double newOrder_price;
        public double NewOrder_price
        {
            get { return newOrder_price; }
            set
            {
                // Stored and notified first, so ChangeAction sees the new price; the callback runs
                // even when the same price is assigned again.
                SetProperty(ref newOrder_price, value);
                if (IsChangeOthers && ChangeAction != null)
                {
                    ChangeAction(this);
                }
            }
        }
        /// <summary>
        /// Clear it to update NewOrder_price without triggering ChangeAction, as a handler that
        /// writes the price back must do to avoid calling itself again.
        /// </summary>
        public bool IsChangeOthers = true;
    }
}
