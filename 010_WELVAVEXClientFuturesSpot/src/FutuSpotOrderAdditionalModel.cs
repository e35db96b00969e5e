/*
 * Bindable model holding one order's identifiers, descriptive names, existing quantity and
 * limit/step prices, plus the NewOrder_qty and NewOrder_price a user enters for it. Most setters
 * go through Prism's SetProperty, so bound views receive PropertyChanged. Setting Exchange_no also
 * fills Exchange_name from a dictionary lookup. Setting NewOrder_price then calls ChangeAction
 * with this instance, unless IsChangeOthers has been cleared.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotOrderAdditionalModel : BindableBase
    {
        /// <summary>
        /// Called with this instance after every NewOrder_price assignment while IsChangeOthers is
        /// true; null disables it. Being a public delegate field, several handlers can be combined
        /// with += and each runs in subscription order.
        /// </summary>
        public Action<FutuSpotOrderAdditionalModel> ChangeAction;

        private bool returnFlag;
        /// <summary>
        /// Setting this flag updates nothing else here, unlike the cancel and confirm models, whose
        /// setters also derive an error flag.
        /// </summary>
        public bool ReturnFlag
        {
            get { return returnFlag; }
            set { SetProperty(ref returnFlag, value); }
        }

        private string orderMsg;
        public string OrderMsg
        {
            get { return orderMsg; }
            set { SetProperty(ref orderMsg, value); }
        }

        /// <summary>
        /// These names and the numeric ids below are plain auto-properties, so a view bound to them
        /// is not notified if they change after binding.
        /// </summary>
        public string Product { get; set; }
        public string Account { get; set; }
        public string ExchangeGroup { get; set; }

        public int ProductNo { get; set; }
        public int AccountNo { get; set; }
        public int ExchangeGroupNo { get; set; }
        public int HedgeType { get; set; }
        private ulong _Order_Id;
        /// <summary>
        /// The inequality guard means PropertyChanged is raised only when the id really changes;
        /// the same guarded pattern is repeated for the batch number, date, direction, open/close
        /// and quantities below.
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
                // Runs on every assignment, even when the number is unchanged, so re-setting
                // Exchange_no re-reads the name; e.g. 1 is looked up as the string "1" under the
                // "exch_no" field.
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
        /// Limit_price and Step_price have no guard and rely only on SetProperty's own comparison.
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
                // The value is stored and notified before the callback, so a handler reading
                // NewOrder_price sees the new price; the callback fires even when the same price
                // is assigned again.
                SetProperty(ref newOrder_price, value);
                if (IsChangeOthers && ChangeAction != null)
                {
                    ChangeAction(this);
                }
            }
        }

        /// <summary>
        /// MaxPrice and MinPrice are only stored; nothing in this class clamps NewOrder_price or
        /// Limit_price to them.
        /// </summary>
        private double _MaxPrice;
        public double MaxPrice
        {
            get { return _MaxPrice; }
            set
            {
                SetProperty(ref _MaxPrice, value);
            }
        }

        private double _MinPrice;
        public double MinPrice
        {
            get { return _MinPrice; }
            set
            {
                SetProperty(ref _MinPrice, value);
            }
        }

        /// <summary>
        /// Defaults to true; clearing it lets code set NewOrder_price without invoking
        /// ChangeAction, which a handler that writes this property back needs to avoid calling
        /// itself again.
        /// </summary>
        public bool IsChangeOthers = true;
    }
}
