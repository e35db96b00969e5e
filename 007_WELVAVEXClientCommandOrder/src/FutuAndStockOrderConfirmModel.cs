/*
 * Bindable data for a new order awaiting confirmation, and for the result of sending it.
 * ReturnFlag drives IsError as its negation. Order_amt is kept equal to Order_price × Order_qty by
 * recomputing it whenever either input is set. Exchange_name is derived from Exchange_no. The
 * numeric *_No fields, StockCode and StockName are plain auto-properties with no notifications.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 委托
    /// </summary>
    public class FutuAndStockOrderConfirmModel : BindableBase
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
                // Keeps IsError the negation of the last ReturnFlag assigned.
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
        /// This is false by default, so a model that has not been sent shows no error.
        /// </summary>
        private bool isError;

        public bool IsError
        {
            get { return isError; }
            set { SetProperty(ref isError, value); }
        }

        #region 属性
        public int Product_No { get; set; }

        public int AssetAccoNo { get; set; }

        public int Exch_group_No { get; set; }

        public int StockCodeNo { get; set; }

        public string StockCode { get; set; }
        public string StockName { get; set; }

        private int _Exchange_no;
        /// <summary>
        /// 市场编号
        /// </summary>
        public int Exchange_no
        {
            get { return _Exchange_no; }
            // Exchange_name is looked up under "exch_no" on every assignment.
            set { SetProperty(ref _Exchange_no, value); Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", value.ToString()); }
        }

        private string _Exchange_name;
        public string Exchange_name
        {
            get { return _Exchange_name; }
            set { SetProperty(ref _Exchange_name, value); }
        }


        private int _Order_dir;
        /// <summary>
        /// 委托方向 1:卖(Sell);	2:买(Buy)；
        /// </summary>
        public int Order_dir
        {
            get { return _Order_dir; }
            set { if (_Order_dir != value) { SetProperty(ref _Order_dir, value); } }
        }

        private ulong _comm_id;
        /// <summary>
        /// 套装编号
        /// </summary>
        public ulong comm_id
        {
            get { return _comm_id; }
            set { if (_comm_id != value) { SetProperty(ref _comm_id, value); } }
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

        private int _PriceTypeNo;
        /// <summary>
        /// 价格类型编号
        /// </summary>
        public int PriceTypeNo
        {
            get { return _PriceTypeNo; }
            set { if (_PriceTypeNo != value) { SetProperty(ref _PriceTypeNo, value); } }
        }

        private double _Order_qty;
        /// <summary>
        /// 委托数量
        /// </summary>
        public double Order_qty
        {
            get { return _Order_qty; }
            // Order_amt is recomputed only when the quantity actually changes; for example, price
            // 10.5 and quantity 200 give 2100.
            set { if (_Order_qty != value) { SetProperty(ref _Order_qty, value);Order_amt = Order_price * Order_qty; } }
        }

        private double _Order_price;
        /// <summary>
        /// 委托价格
        /// </summary>
        public double Order_price
        {
            get { return _Order_price; }
            // Order_amt is recomputed on every price assignment. The price starts at 0, so setting
            // quantity 200 first leaves Order_amt at 0 until price 10.5 is set, which moves it to
            // 2100.
            set { SetProperty(ref _Order_price, value); Order_amt = Order_price * Order_qty;
            }
        }

        private double _Order_amt;
        /// <summary>
        /// 委托金额
        /// 默认=委托数量*委托价格，但是当价格类型为市价时，
        /// 委托金额不填，则委托金额为经纪机构在市场上抛单量小于委托数量的情况的总金额。
        /// </summary>
         public double Order_amt
        {
            get { return _Order_amt; }
            // A direct write to Order_amt lasts only until the next price or quantity assignment
            // replaces it with the product.
            set { if (_Order_amt != value) { SetProperty(ref _Order_amt, value); } }
        }

        private double _MarginFee;
        /// <summary>
        /// 大宗证券的手续费
        /// </summary>
        public double MarginFee
        {
            get { return _MarginFee; }
            set { if (_MarginFee != value) { SetProperty(ref _MarginFee, value); } }
        }


        #endregion

        /// <summary>
        /// A plain auto-property with no notification; nothing in this class reads it.
        /// </summary>
        public string SendId { get; set; }
    }
}
