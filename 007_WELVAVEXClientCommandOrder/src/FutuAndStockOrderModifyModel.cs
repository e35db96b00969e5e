/*
 * Bindable data for changing an existing order: the current order fields alongside the requested
 * NewOrder_qty and NewOrder_price, plus ReturnFlag and OrderMsg for the outcome. Setting
 * NewOrder_price can call an external handler through ChangeAction, gated by IsChangeOthers, so a
 * caller can react to price edits and can suppress that reaction while it writes the price itself.
 * Unlike the cancel and confirm models, ReturnFlag here does not drive any error flag.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 改单
    /// </summary>
    public class FutuAndStockOrderModifyModel : BindableBase
    {
        #region 新委托返回的信息
        private bool returnFlag;
        /// <summary>
        /// 返回的错误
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
        #endregion

        /// <summary>
        /// A public field rather than a property, so assigning it raises no notification; it is
        /// invoked with this model after each NewOrder_price assignment.
        /// </summary>
        public System.Action<FutuAndStockOrderModifyModel> ChangeAction;
        /// <summary>
        /// Defaults to true; setting it to false stops ChangeAction from firing on NewOrder_price
        /// writes until it is set back.
        /// </summary>
        public bool IsChangeOthers = true;

        #region 属性

        public string Product { get; set; }

        public string Account { get; set; }

        public string ExchangeGroup { get; set; }

        private ulong _Order_Id;
        public ulong Order_Id
        {
            get { return _Order_Id; }
            set { if (_Order_Id != value) { SetProperty(ref _Order_Id, value); } }
        }

        private int _OrderBatchNo;
        public int OrderBatchNo
        {
            get { return _OrderBatchNo; }
            set { if (_OrderBatchNo != value) { SetProperty(ref _OrderBatchNo, value); } }
        }

        private int _Order_Date;
        /// <summary>
        /// 委托日期
        /// </summary>
        public int Order_Date
        {
            get { return _Order_Date; }
            set { if (_Order_Date != value) { SetProperty(ref _Order_Date, value); } }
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
            // Exchange_name is looked up under "exch_no" on every assignment, even of an unchanged
            // value.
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

        private int _OpenClose;
        /// <summary>
        /// 开平方向 1:开仓（Open）；2：平仓（Close）；3：强平（ForceClose）；
        /// </summary>
        public int OpenClose
        {
            get { return _OpenClose; }
            set { if (_OpenClose != value) { SetProperty(ref _OpenClose, value); } }
        }

        private double _Order_qty;
        /// <summary>
        /// 委托数量
        /// </summary>
        public double Order_qty
        {
            get { return _Order_qty; }
            set { if (_Order_qty != value) { SetProperty(ref _Order_qty, value); } }
        }

        private double limit_price;

        public double Limit_price
        {
            get { return limit_price; }
            // No equality pre-check; SetProperty alone decides whether to notify.
            set { SetProperty(ref limit_price, value); }
        }

        private double newOrder_qty;
        public double NewOrder_qty
        {
            get { return newOrder_qty; }
            set { if (newOrder_qty != value) { SetProperty(ref newOrder_qty, value); } }
        }

        private double newOrder_price;
        /// <summary>
        /// 委托价格
        /// </summary>
        public double NewOrder_price
        {
            get { return newOrder_price; }
            set { SetProperty(ref newOrder_price, value);
            // ChangeAction runs even when the price is unchanged, because the result of
            // SetProperty is ignored. A handler that writes NewOrder_price again must clear
            // IsChangeOthers first, or the setter calls it again without end.
            if (IsChangeOthers && ChangeAction != null)
                { ChangeAction.Invoke(this); }
            }
        }

        #endregion
    }
}
