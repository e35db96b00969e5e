/*
 * Holds one row of a spot basket order for data binding. Each property setter compares the new
 * value with the stored one and calls Prism's SetProperty only on a change, so bindings get a
 * change notice only for real changes. Three events let an owner react to selection, price and
 * quantity changes. NeedSelectedChangeEvent and QoutPrice steer which side effects a change has,
 * so callers set them before they change IsSelected or OrderPrice.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.FuturesSpot
{
    public class SpotBasketModel:BindableBase
    {
        public bool IsCommand { get; set; }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            // The field is stored before either event fires, so handlers read the new selection.
            // PriceNumChangeEvent fires on every real change, while SelectedChangeEvent is skipped
            // when NeedSelectedChangeEvent is false.
            set
            {
                if (_IsSelected != value)
                {
                    SetProperty(ref _IsSelected, value);

                    if (PriceNumChangeEvent != null)
                    {
                        // Every event in this class is raised with a null sender and null
                        // arguments, so handlers cannot tell which row raised it from the
                        // parameters.
                        PriceNumChangeEvent(null,null);
                    }
                    // 多合约切换时, 不用触发此事件
                    if (SelectedChangeEvent != null && NeedSelectedChangeEvent)
                    {
                        SelectedChangeEvent(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// SpotBasketModelEventArg carries no data, and these events are only raised here with null
        /// arguments.
        /// </summary>
        public event EventHandler<SpotBasketModelEventArg> SelectedChangeEvent;
        public event EventHandler<SpotBasketModelEventArg> PriceNumChangeEvent;
        public event EventHandler<SpotBasketModelEventArg> NumChangeEvent;

        public bool IsStop { get; set; }
        public bool IsUp { get; set; }
        public bool IsDown { get; set; }
        // 合约编号
        private int _StockCodeNo;
        public int StockCodeNo
        {
            get { return _StockCodeNo; }
            set { if (_StockCodeNo != value) { SetProperty(ref _StockCodeNo, value); } }
        }
        // 合约代码
        private string _StockCode;
        public string StockCode
        {
            get { return _StockCode; }
            set { if (_StockCode != value) { SetProperty(ref _StockCode, value); } }
        }
        // 合约名称
        private string _StockName;
        public string StockName
        {
            get { return _StockName; }
            set { if (_StockName != value) { SetProperty(ref _StockName, value); } }
        }

        // 市场代码
        private int _ExchangeNo;
        public int ExchangeNo
        {
            get { return _ExchangeNo; }
            set { if (_ExchangeNo != value) { SetProperty(ref _ExchangeNo, value); } }
        }

        // 合约状态
        private string _StockState;
        public string StockState
        {
            get { return _StockState; }
            set { if (_StockState != value) { SetProperty(ref _StockState, value); } }
        }

        // 现价
        private double _LastPrice;
        public double LastPrice
        {
            get { return _LastPrice; }
            set { if (_LastPrice != value) { SetProperty(ref _LastPrice, value); } }
        }
        /// <summary>
        /// Starts as true. The OrderPrice setter clears it whenever a price is set while QoutPrice
        /// is false.
        /// </summary>
        private bool _AutoPrice = true;
        public bool AutoPrice
        {
            get { return _AutoPrice; }
            set { if (_AutoPrice!=value) { SetProperty(ref _AutoPrice,value);} }
        }

        /// <summary>
        /// 弹出价格
        /// </summary>
        bool _IsPopup;
        public bool IsPopup
        {
            get { return _IsPopup; }
            set { if (_IsPopup!=value) { SetProperty(ref _IsPopup,value);} }
        }

        private bool _QoutPrice;
        /// <summary>
        /// Decides whether setting OrderPrice keeps AutoPrice. While it is true, a new order price
        /// leaves AutoPrice unchanged.
        /// </summary>
        public bool QoutPrice
        {
            get { return _QoutPrice; }
            set { if (_QoutPrice != value) { SetProperty(ref _QoutPrice, value); } }
        }

        // 合约方向 : 0 买; 1 卖
        private int _Direction;
        public int Direction
        {
            get { return _Direction; }
            set { if (_Direction != value) { SetProperty(ref _Direction, value); } }
        }

        // 报价
        private double _OrderPrice;
        public double OrderPrice
        {
            get { return _OrderPrice; }
            // AutoPrice is cleared before the price is stored. For example, with QoutPrice false,
            // setting 12.5 over 12.0 turns AutoPrice off and then raises PriceNumChangeEvent. With
            // QoutPrice true, AutoPrice keeps its value. Setting the same price again does
            // nothing.
            set { if (_OrderPrice != value)
            {
                if (!QoutPrice)
                    AutoPrice = false;
                SetProperty(ref _OrderPrice, value);

                if (PriceNumChangeEvent!=null)
                {
                    PriceNumChangeEvent(null,null);
                }
            } }
        }
        // 最大价格
        private double _MaxPrice;
        public double MaxPrice
        {
            get { return _MaxPrice; }
            set { if (_MaxPrice != value) { SetProperty(ref _MaxPrice, value); } }
        }
        // 最小价格
        private double _MinPrice;
        public double MinPrice
        {
            get { return _MinPrice; }
            set { if (_MinPrice != value) { SetProperty(ref _MinPrice, value); } }
        }
        // 合约单位
        private int _UnitQty;
        public int UnitQty
        {
            get { return _UnitQty; }
            set { if (_UnitQty != value) { SetProperty(ref _UnitQty, value); } }
        }

        // 手中拥有的数量
        /// <summary>
        /// 手中拥有的吨数
        /// </summary>
        private double _ParNumber;
        public double ParNumber
        {
            get { return _ParNumber; }
            set { if (_ParNumber != value) { SetProperty(ref _ParNumber, value); } }
        }
        // 委托数量
        private double _OrderNumber;
        public double OrderNumber
        {
            get { return _OrderNumber; }
            // Only a real change to the quantity raises NumChangeEvent. Setting an equal value
            // raises no notification and no event.
            set { if (_OrderNumber != value)
            {
                SetProperty(ref _OrderNumber, value);

                if (NumChangeEvent != null)
                    NumChangeEvent(null, null);
            } }
        }

        // 最大可用数量
        private double _MaxNumber;
        public double MaxNumber
        {
            get { return _MaxNumber; }
            set { if (_MaxNumber != value) { SetProperty(ref _MaxNumber, value); } }
        }

        // 波动范围
        private double _PriceRange;
        /// <summary>
        /// 波动范围
        /// </summary>
        public double PriceRange
        {
            get { return _PriceRange; }
            // PriceRangeStr is rebuilt on every set, even when the range is unchanged. The value
            // is read as a fraction: 0.0534 becomes Math.Round(5.34, 2) and gives "5.34%", and 0.1
            // gives "10%". The number is formatted with the current culture.
            set { if (_PriceRange != value) { SetProperty(ref _PriceRange, value); } PriceRangeStr = (Math.Round((PriceRange) * 100, 2)) + "%"; }
        }

        // 波动范围内容
        private string _PriceRangeStr;
        public string PriceRangeStr
        {
            get { return _PriceRangeStr; }
            set { if (_PriceRangeStr != value) { SetProperty(ref _PriceRangeStr, value); } }
        }

        private string _RemarkInfo;
        public string RemarkInfo
        {
            get { return _RemarkInfo; }
            set
            {
                if (_RemarkInfo != value)
                {
                    SetProperty(ref _RemarkInfo, value);
                }
            }
        }

        /// <summary>
        /// A public field, not a notifying property. A caller can set it to false to change
        /// IsSelected without raising SelectedChangeEvent, but PriceNumChangeEvent still fires. It
        /// stays false until it is set back to true.
        /// </summary>
        public bool NeedSelectedChangeEvent = true;
    }

    /// <summary>
    /// An empty argument type used only to type the three events.
    /// </summary>
    public class SpotBasketModelEventArg : EventArgs
    {
    }
}
