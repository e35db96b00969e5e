/*
 * Holds one row of a basket order as a Prism BindableBase, so each property with a backing field
 * raises PropertyChanged through SetProperty when its value changes. The plain auto-properties
 * (IsStop, IsUp, IsDown and the quantity and amount counters) raise nothing, so a bound view does
 * not refresh when they change. Three setters also notify listeners outside binding: changing
 * IsSelected or OrderPrice raises PriceNumChangeEvent, and changing OrderNumber raises
 * NumChangeEvent. OrderPrice also turns AutoPrice off unless QoutPrice is set, and setting
 * PriceRange keeps PriceRangeStr in step as percentage text.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 篮子交易数据模型
    /// </summary>
    public class SpotBasketModel : BindableBase
    {
        #region 构造函数
        /// <summary>
        /// Empty constructor; every field starts at its type default except _AutoPrice, which
        /// starts true.
        /// </summary>
        public SpotBasketModel()
        {
        }
        #endregion

        #region 公共属性
        private bool _IsSelected;
        /// <summary>
        /// 选中
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            // PriceNumChangeEvent is raised only on a real change and only after the new value is
            // stored, so a handler reading IsSelected sees the new state.
            set
            {
                // SetProperty repeats this comparison with default equality, so assigning an equal
                // value raises neither PropertyChanged nor any event; the same pattern holds in
                // every setter below.
                if (_IsSelected != value)
                {
                    SetProperty<bool>(ref _IsSelected, value);

                    if (PriceNumChangeEvent != null)
                        PriceNumChangeEvent(null, null);
                }
            }
        }
        /// <summary>
        /// 停牌
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 上涨
        /// </summary>
        public bool IsUp { get; set; }
        /// <summary>
        /// 下跌
        /// </summary>
        public bool IsDown { get; set; }

        private int _StockCodeNo;
        public int StockCodeNo
        {
            get { return _StockCodeNo; }
            set
            {
                if (_StockCodeNo != value)
                {
                    SetProperty<int>(ref _StockCodeNo, value);
                }
            }
        }

        private string _StockCode;
        /// <summary>
        /// 股票号
        /// </summary>
        public string StockCode
        {
            get { return _StockCode; }
            set
            {
                if (_StockCode != value)
                {
                    SetProperty<string>(ref _StockCode, value);
                }
            }
        }

        private string _StockName;
        public string StockName
        {
            get { return _StockName; }
            set
            {
                if (_StockName != value)
                {
                    SetProperty<string>(ref _StockName, value);
                }
            }
        }

        private int _ExchangeNo;
        /// <summary>
        /// 市场
        /// </summary>
        public int ExchangeNo
        {
            get { return _ExchangeNo; }
            set
            {
                if (_ExchangeNo != value)
                {
                    SetProperty<int>(ref _ExchangeNo, value);
                }
            }
        }

        private string _StockState;
        /// <summary>
        /// 股票状态
        /// </summary>
        public string StockState
        {
            get { return _StockState; }
            set
            {
                if (_StockState != value)
                {
                    SetProperty<string>(ref _StockState, value);
                }
            }
        }

        private double _LastPrice;
        /// <summary>
        /// 当前价
        /// </summary>
        public double LastPrice
        {
            get { return _LastPrice; }
            set
            {
                // Doubles are compared exactly, so a price that differs only in its last bit still
                // counts as a change and is notified.
                if (_LastPrice != value)
                {
                    SetProperty<double>(ref _LastPrice, value);
                }
            }
        }

        private double _LimitPrice;
        /// <summary>
        /// 定价委托价格
        /// </summary>
        public double LimitPrice
        {
            get { return _LimitPrice; }
            set
            {
                if (_LimitPrice != value)
                {
                    SetProperty<double>(ref _LimitPrice, value);
                }
            }
        }

        /// <summary>
        /// Starts true, so a new row prices automatically until OrderPrice is changed while
        /// QoutPrice is false.
        /// </summary>
        private bool _AutoPrice = true;
        /// <summary>
        /// 自动定价
        /// </summary>
        public bool AutoPrice
        {
            get { return _AutoPrice; }
            set
            {
                if (_AutoPrice != value)
                {
                    SetProperty<bool>(ref _AutoPrice, value);
                }
            }
        }

        private bool _IsPopup;
        /// <summary>
        /// 自动弹出
        /// </summary>
        public bool IsPopup
        {
            get { return _IsPopup; }
            set
            {
                if (_IsPopup != value)
                {
                    SetProperty<bool>(ref _IsPopup, value);
                }
            }
        }

        /// <summary>
        /// While this is true, OrderPrice changes leave AutoPrice as it is; see the OrderPrice
        /// setter.
        /// </summary>
        private bool _QoutPrice;
        /// <summary>
        /// 报价
        /// </summary>
        public bool QoutPrice
        {
            get { return _QoutPrice; }
            set
            {
                if (_QoutPrice != value)
                {
                    SetProperty<bool>(ref _QoutPrice, value);
                }
            }
        }

        private int _Direction;
        /// <summary>
        /// 买卖方向
        /// </summary>
        public int Direction
        {
            get { return _Direction; }
            set
            {
                if (_Direction != value)
                {
                    SetProperty<int>(ref _Direction, value);
                }
            }
        }

        private double _OrderPrice;
        /// <summary>
        /// 委托价格
        /// </summary>
        public double OrderPrice
        {
            get { return _OrderPrice; }
            set
            {
                if (_OrderPrice != value)
                {
                    // With QoutPrice false, AutoPrice is switched off before the price is stored,
                    // so the AutoPrice notification fires before the OrderPrice one. With
                    // QoutPrice true the price is written without touching AutoPrice.
                    if (!QoutPrice)
                        AutoPrice = false;
                    SetProperty<double>(ref _OrderPrice, value);

                    // Raised after both values are updated, with null sender and null arguments,
                    // the same way as from IsSelected.
                    if (PriceNumChangeEvent != null)
                        PriceNumChangeEvent(null, null);
                }
            }
        }

        private double _MaxPrice;
        /// <summary>
        /// 最高限价
        /// </summary>
        public double MaxPrice
        {
            get { return _MaxPrice; }
            set
            {
                if (_MaxPrice != value)
                {
                    SetProperty<double>(ref _MaxPrice, value);
                }
            }
        }

        private double _MinPrice;
        /// <summary>
        /// 最低限价
        /// </summary>
        public double MinPrice
        {
            get { return _MinPrice; }
            set
            {
                if (_MinPrice != value)
                {
                    SetProperty<double>(ref _MinPrice, value);
                }
            }
        }

        private double _ParNumber;
        /// <summary>
        /// 参考数量
        /// </summary>
        public double ParNumber
        {
            get { return _ParNumber; }
            set
            {
                if (_ParNumber != value)
                {
                    SetProperty<double>(ref _ParNumber, value);
                }
            }
        }

        private double _OrderNumber;
        /// <summary>
        /// 委托数量
        /// </summary>
        public double OrderNumber
        {
            get { return _OrderNumber; }
            set
            {
                if (_OrderNumber != value)
                {
                    SetProperty<double>(ref _OrderNumber, value);

                    // Only OrderNumber raises NumChangeEvent, and quantity changes do not raise
                    // PriceNumChangeEvent.
                    if (NumChangeEvent != null)
                        NumChangeEvent(null, null);
                }
            }
        }

        private double _MaxNumber;
        /// <summary>
        /// 最大份额
        /// </summary>
        public double MaxNumber
        {
            get { return _MaxNumber; }
            set
            {
                if (_MaxNumber != value)
                {
                    SetProperty<double>(ref _MaxNumber, value);
                }
            }
        }

        /// <summary>
        /// 已报委托数量
        /// </summary>
        public long Order_qty { get; set; }
        /// <summary>
        /// 已报撤单数量
        /// </summary>
        public long Cancel_qty { get; set; }

        /// <summary>
        /// 待报委托数量
        /// </summary>
        public long Command_qty { get; set; }
        /// <summary>
        /// 待报撤单数量
        /// </summary>
        public long Command_Cancel_qty { get; set; }
        /// <summary>
        /// 成交金额
        /// </summary>
        public double Execution_amt { get; set; }
        /// <summary>
        /// 成交数量
        /// </summary>
        public long Execution_qty { get; set; }

        private double _PriceRange;
        /// <summary>
        /// 限价报价比
        /// </summary>
        public double PriceRange
        {
            get { return _PriceRange; }
            set
            {
                if (_PriceRange != value)
                {
                    SetProperty<double>(ref _PriceRange, value);
                }

                // Runs on every assignment, even an unchanged one, so PriceRangeStr is rewritten
                // whenever PriceRange is set; it stays null until the first assignment. Example:
                // 0.01234 × 100 = 1.234, rounded to 2 places gives 1.23 and the text "1.23%". The
                // number is turned into text with the current culture, so the decimal separator
                // follows it.
                PriceRangeStr = System.Math.Round(PriceRange * 100, 2) + "%";
            }
        }

        private string _PriceRangeStr;
        /// <summary>
        /// 限价报价比
        /// </summary>
        public string PriceRangeStr
        {
            get { return _PriceRangeStr; }
            set
            {
                if (_PriceRangeStr != value)
                {
                    SetProperty<string>(ref _PriceRangeStr, value);
                }
            }
        }

        private string _RemarkInfo;
        /// <summary>
        /// 备注信息，用于报单后的错误信息(撤单失败信息)
        /// </summary>
        public string RemarkInfo
        {
            get { return _RemarkInfo; }
            set
            {
                if (_RemarkInfo != value)
                {
                    SetProperty<string>(ref _RemarkInfo, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Both events are raised with null sender and null arguments, so a handler cannot tell
        /// which row changed from the call itself.
        /// </summary>
        public event EventHandler<SpotBasketModelEventArg> PriceNumChangeEvent;

        public event EventHandler<SpotBasketModelEventArg> NumChangeEvent;
    }

    /// <summary>
    /// Has no members; it only fixes the handler type of the two events.
    /// </summary>
    public class SpotBasketModelEventArg : EventArgs
    {
    }
}
