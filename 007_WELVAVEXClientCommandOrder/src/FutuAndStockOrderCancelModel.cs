/*
 * Bindable data for one order-cancel request and its result: the order's identifying fields, plus
 * ReturnFlag and OrderMsg reporting the outcome. Setting ReturnFlag also sets IsError to its
 * negation, so a view can bind an error indicator directly. Setting Exchange_no looks up and
 * stores the matching Exchange_name. Product, Account, ExchangeGroup, StockCode, StockName and
 * Order_Date are plain auto-properties and raise no change notification.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 撤单
    /// </summary>
    public class FutuAndStockOrderCancelModel:BindableBase
    {
        #region 新委托返回的信息
        private bool returnFlag;
        /// <summary>
        /// 返回的错误
        /// </summary>
        public bool ReturnFlag
        {
            get { return returnFlag; }
            set { 
                SetProperty(ref returnFlag, value);
                // IsError holds the inverse of the last ReturnFlag assigned; setting IsError
                // directly breaks that pairing until ReturnFlag is set again.
                IsError = !value;
            }
        }

        private string orderMsg;
        public string OrderMsg
        {
            get { return orderMsg; }
            set { 
                SetProperty(ref orderMsg,value); 
            }
        }
        #endregion

        /// <summary>
        /// This defaults to false, so before ReturnFlag is ever set the model reports no error,
        /// even though ReturnFlag is also false.
        /// </summary>
        private bool isError;

        public bool IsError
        {
            get { return isError; }
            set { SetProperty(ref isError, value); }
        }

        #region 属性
        public string Product { get; set; }

        public string Account { get; set; }

        public string ExchangeGroup { get; set; }

        private ulong order_Id;

        public ulong Order_Id
        {
            get { return order_Id; }
            set { if (order_Id != value) { SetProperty(ref order_Id, value); } }
        }

        public string StockCode { get; set; }

        public string StockName { get; set; }

        private int _Exchange_no;
        /// <summary>
        /// 市场编号
        /// </summary>
        public int Exchange_no
        {
            get { return _Exchange_no; }
            // Exchange_name is recomputed on every assignment, even of an unchanged value, by
            // looking up the number's string form (1 becomes "1") under "exch_no".
            set { SetProperty(ref _Exchange_no, value); Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", value.ToString()); }
        }

        private string _Exchange_name;
        public string Exchange_name
        {
            get { return _Exchange_name; }
            set { SetProperty(ref _Exchange_name, value); }
        }


        private int order_dir;
        /// <summary>
        /// 委托方向 1:卖(Sell);	2:买(Buy)；
        /// </summary>
        public int Order_dir
        {
            get { return order_dir; }
            set { if (order_dir != value) { SetProperty(ref order_dir, value); } }
        }

        private int _OpenClose;
        /// <summary>
        /// 开平方向 1:开仓（Open）；2：平仓（Close）；3：强平（ForceClose）；
        /// </summary>
        public int OpenClose
        {
            get { return _OpenClose; }
            set { if (_OpenClose != value) { SetProperty(ref _OpenClose, value); } }
        }

        private double order_qty;
        /// <summary>
        /// 委托数量
        /// </summary>
        public double Order_qty
        {
            get { return order_qty; }
            set { if (order_qty != value) { SetProperty(ref order_qty, value); } }
        }

        private double order_price;
        /// <summary>
        /// 委托价格
        /// </summary>
        public double Order_price
        {
            get { return order_price; }
            // Unlike the other numeric setters, this one has no pre-check; SetProperty alone
            // decides whether to notify.
            set { SetProperty(ref order_price, value); }
        }

        /// <summary>
        /// 委托日期
        /// </summary>
        public int Order_Date { get; set; }

        #endregion

    }
}
