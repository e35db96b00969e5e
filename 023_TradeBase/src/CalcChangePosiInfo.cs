/*
 * Extends the calculated position with the buy side of a switch: which security and quantity go
 * in, the list of actual buy legs, and the order direction picked from a small observable list.
 * InitDir fills that list and SetDir picks an entry from it. The BuyDirInfo setter then passes the
 * chosen entry's Qty_type to the handlers added through SetDirHandler or installed through
 * UpdateDirHandler. ConvertoBuyCommand and ConvertoSellCommand turn the object into a
 * ProductSwitchInfo and differ only in the second argument passed to its Update call. BuyInfo is a
 * plain holder for one buy leg.
 */
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using System;
using System.Collections.Generic;
using TradeBase.BaseInfo;

namespace TradeBase
{
    /// <summary>
    /// 计算后的持仓信息
    /// </summary>
    public class CalcChangePosiInfo : CalcPositionInfo
    {
        public CalcChangePosiInfo(StockPositionInfoModel positionInfo)
            : base(positionInfo)
        {
        }

        public CalcChangePosiInfo(StockPosiData positionInfo)
            : base(positionInfo)
        {
            
        }

        public CalcChangePosiInfo(ProductPosiData positionInfo)
            : base(positionInfo)
        {
            
        }

        /// <summary>
        /// Builds a new ProductSwitchInfo from this position with 1 as Update's second argument.
        /// The dimension is assigned after Update, so any value Update might put there is replaced
        /// by the caller's.
        /// </summary>
        public ProductSwitchInfo ConvertoBuyCommand(int dimension)
        {
            ProductSwitchInfo proSwiInfo = new ProductSwitchInfo(true);

            proSwiInfo.Update(this, 1);
            proSwiInfo.MyAccountDimension = dimension;
            return proSwiInfo;
        }

        /// <summary>
        /// Same as ConvertoBuyCommand except that Update receives 2; each call returns a fresh
        /// object, so repeated calls share no state.
        /// </summary>
        public ProductSwitchInfo ConvertoSellCommand(int dimension)
        {
            ProductSwitchInfo proSwiInfo = new ProductSwitchInfo(true);

            proSwiInfo.Update(this, 2);
            proSwiInfo.MyAccountDimension = dimension;
            return proSwiInfo;
        }

        private String _buyStockCode; //入库股票代码
        private String _buyStockName; //入库股票名
        private String _buyQty;       //入库数量

        private Double _buyAmt;       //入库证券委托金额

        private OrderQtyTypeInfo _buyDirInfo;//委托方向


        //委托方向
        private ObservableCollection<OrderQtyTypeInfo> _buyDirInfos = new ObservableCollection<OrderQtyTypeInfo>();


        /// <summary>
        /// 换入替代证券
        /// </summary>
        public List<ChangeStockInfo> ChangeCodeInfos { get; set; }

        /// <summary>
        /// 实际买入证券信息
        /// </summary>
        public List<BuyInfo> BuyInfos { get; set; }
        #region //CRUD
        /// <summary>
        /// 入库股票代码
        /// </summary>
        public String BuyStockCode
        {
            get { return _buyStockCode; }
            set { SetProperty(ref this._buyStockCode, value); }
        }


        /// <summary>
        /// 入库股票名
        /// </summary>
        public String BuyStockName
        {
            get { return _buyStockName; }
            set { SetProperty(ref this._buyStockName, value); }
        }

        /// <summary>
        /// 入库证券变动数量
        /// </summary>
        public String BuyQty
        {
            get { return _buyQty; }
            set { SetProperty(ref this._buyQty, value); }
        }

        //合计买入数量
        public Double BuyQtyTotal
        {
            // Computed from BuyInfos on every read, so it raises no change notification of its
            // own. A null or empty list gives 0; otherwise legs of 300 and 200, for example, give
            // 500.
            get
            {
                if (null == BuyInfos || BuyInfos.Count == 0)
                {
                    return 0;
                }
                return BuyInfos.Sum(x => x.BuyQty);
            }
        }

        /// <summary>
        /// 入库证券委托金额
        /// </summary>
        public Double BuyAmt
        {
            get { return _buyAmt; }
            set { SetProperty(ref this._buyAmt, value); }
        }


        /// <summary>
        /// 委托方向
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> BuyDirInfos
        {
            get { return _buyDirInfos; }
            set { SetProperty(ref this._buyDirInfos, value); }
        }

        /// <summary>
        /// 委托方向
        /// </summary>
        public OrderQtyTypeInfo BuyDirInfo
        {
            get { return _buyDirInfo; }
            set
            {
                SetProperty(ref this._buyDirInfo, value);
                // The handler runs for any non-null value, whether or not SetProperty saw a
                // change, and receives the new Qty_type (1 or 5 when the list came from InitDir).
                // Assigning null updates the property but calls no handler.
                if (value != null)
                {
                    if (this.IsDir_ChangedHandler != null)
                    {
                        this.IsDir_ChangedHandler(this, value.Qty_type);
                    }
                }
            }
        }

        public void InitDir(bool isSupportRzrq = true)
        {
            // Replaces BuyDirInfos with a new collection but leaves BuyDirInfo untouched, so
            // SetDir must be called afterwards to select an entry from the new list.
            List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
            list.Add(new OrderQtyTypeInfo("买入", 1));

            if (isSupportRzrq)
            {
                list.Add(new OrderQtyTypeInfo("融资买入", 5));
            }
            this.BuyDirInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
        }

        /// <summary>
        /// 设置交易方向
        /// </summary>
        /// <param name="dir">买入1 融资买入5</param>
        public void SetDir(int dir = 0)
        {
            // With a null or empty list nothing is selected and BuyDirInfo keeps its old value.
            // Otherwise a code that is not found falls back to the first entry: after
            // InitDir(false), SetDir(5) finds no type 5 and selects the type-1 entry.
            if (BuyDirInfos != null && BuyDirInfos.Count > 0)
            {
                if (dir == 0)
                {
                    BuyDirInfo = BuyDirInfos.FirstOrDefault();
                }
                else
                {
                    var tmpdir = BuyDirInfos.FirstOrDefault(o => o.Qty_type == dir);
                    if (tmpdir != null)
                    {
                        BuyDirInfo = tmpdir;
                    }
                    else
                    {
                        BuyDirInfo = BuyDirInfos.FirstOrDefault();
                    }
                }
            }
        }

        private event EventHandler<int> IsDir_ChangedHandler;
        /// <summary>
        /// 修改委托方向
        /// </summary>
        /// <param name="HandlerInt"></param>
        public void SetDirHandler(EventHandler<int> HandlerInt = null)
        {
            // Adds the handler to those already registered, so registering the same delegate twice
            // makes it run twice per direction change; null is ignored.
            if (HandlerInt != null)
            {
                if (IsDir_ChangedHandler == null)
                {
                    IsDir_ChangedHandler = new EventHandler<int>(HandlerInt);
                }
                else
                {
                    IsDir_ChangedHandler += HandlerInt;
                }
            }
        }

        /// <summary>
        /// 更新委托方向
        /// </summary>
        /// <param name="HandlerInt"></param>
        public void UpdateDirHandler(EventHandler<int> HandlerInt = null)
        {
            // Unlike SetDirHandler, this drops every previously registered handler and keeps only
            // the given one. Passing null leaves the existing handlers in place.
            if (HandlerInt != null)
            {
                IsDir_ChangedHandler = new EventHandler<int>(HandlerInt);
            }
        }
        #endregion
    }

    /// <summary>
    /// 流入证券信息
    /// </summary>
    public class BuyInfo
    {
        /// <summary>
        /// 入库证券变动数量
        /// </summary>
        public Double BuyQty { get; set; }


        /// <summary>
        /// 入库证券委托金额
        /// </summary>
        public Double BuyAmt { get; set; }

        /// <summary>
        /// 入库股票名
        /// </summary>
        public String BuyStockName { get; set; }

        /// <summary>
        /// 入库股票代码
        /// </summary>
        public String BuyStockCode { get; set; }
        /// <summary>
        /// 委托方向
        /// </summary>
        public OrderQtyTypeInfo BuyDirInfo { get; set; }

        public StockCodeInfo BuyStockCodeInfo { get; set; }

        public Double BuyLastPrice { get; set; }

        public Double BuyFloatPrice { get; set; }
    }
}
