/*
 * Holds the state of a price-filter window: a percentage ratio and a comparison direction picked
 * from a fixed list of six options. The filter and clear commands both raise the OnPriceFilter
 * callback set by the owner. Clearing first resets the ratio to 0 and the direction to "no
 * comparison". ComparePrice decides for one order whether it stays visible. It compares the order
 * price with the quote's last price scaled by the ratio.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 设置过滤条件
    /// </summary>
    public class PriceFilterViewModel : LDWindowViewModel
    {
        /// <summary>
        /// 按价格过滤委托
        /// </summary>
        public Action OnPriceFilter;

        /// <summary>
        /// Percentage applied as lastPrice * (1 + Ratio / 100); for example, 5 gives a threshold of
        /// 105% of the last price and -5 gives 95%.
        /// </summary>
        private double _ratio;

        /// <summary>
        /// 与当前价比较手动输入的比例
        /// </summary>
        public double Ratio
        {
            get { return _ratio; }
            set
            {
                SetProperty(ref _ratio, value);
            }
        }

        /// <summary>
        /// Returned by DirTypeInfo while no direction has been set; its type 0 makes ComparePrice
        /// pass every order.
        /// </summary>
        readonly OrderQtyTypeInfo _defualtType = new OrderQtyTypeInfo("不比较", 0);
        /// <summary>
        /// 与当前价比较的选择的方向类型
        /// </summary>
        private OrderQtyTypeInfo _dirTypeInfo;
        /// <summary>
        /// 与当前价比较的选择的方向类型
        /// </summary>
        public OrderQtyTypeInfo DirTypeInfo
        {
            get
            {
                if (_dirTypeInfo == null)
                {
                    return _defualtType;
                }

                return _dirTypeInfo;
            }
            set
            {
                SetProperty(ref _dirTypeInfo, value);
            }
        }

        /// <summary>
        /// 比较价格集合 
        /// 大于/大于等于/小于/小于等于/不比较/等于
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _dirTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 比较价格集合 
        /// 大于/大于等于/小于/小于等于/不比较/等于
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> DirTypeInfos
        {
            get { return _dirTypeInfos; }
            set
            {
                SetProperty(ref _dirTypeInfos, value);
            }
        }

        public PriceFilterViewModel()
        {
            // Fills the list and selects its type-0 entry, so a new instance starts with no price
            // comparison.
            CreatDirTypes();
        }

        /// <summary>
        /// 初始化比较价格集合 
        /// 大于/大于等于/小于/小于等于/不比较/等于
        /// </summary>
        private void CreatDirTypes()
        {
            var tempList = new List<OrderQtyTypeInfo>();
            tempList.Add(new OrderQtyTypeInfo("不比较", 0));
            tempList.Add(new OrderQtyTypeInfo("大于", 1));
            tempList.Add(new OrderQtyTypeInfo("大于等于", 2));
            tempList.Add(new OrderQtyTypeInfo("等于", 3));
            tempList.Add(new OrderQtyTypeInfo("小于等于", 4));
            tempList.Add(new OrderQtyTypeInfo("小于", 5));
            DirTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(tempList);
            // Picks the instance held in DirTypeInfos rather than building a new one, so the
            // selection is reference-equal to a list item.
            DirTypeInfo = DirTypeInfos.FirstOrDefault(p => p.Qty_type == 0);
        }

        ICommand _filterCommand;
        /// <summary>
        /// 过虑命令
        /// </summary>
        public ICommand FilterCommand
        {
            get
            {
                if (_filterCommand == null)
                {
                    _filterCommand = new DelegateCommand(DoFilter);
                }
                return _filterCommand;
            }
        }

        /// <summary>
        /// Only raises OnPriceFilter and does nothing when no callback is attached; no orders are
        /// compared here.
        /// </summary>
        public void DoFilter()
        {
            if(OnPriceFilter!= null)
                OnPriceFilter();
        }

        ICommand _clearfilterCommand;
        /// <summary>
        /// 清除过虑条件
        /// </summary>
        public ICommand ClearFilterCommand
        {
            get
            {
                if (_clearfilterCommand == null)
                {
                    _clearfilterCommand = new DelegateCommand(DoClearFilter);
                }
                return _clearfilterCommand;
            }
        }
        private void DoClearFilter()
        {
            // Resetting before raising the callback means the refilter runs with type 0, so every
            // order passes.
            Ratio = 0;
            //比较方法选择不比较
            DirTypeInfo = DirTypeInfos.FirstOrDefault(p => p.Qty_type == 0);
            if (OnPriceFilter != null)
                OnPriceFilter();
        }

        /// <summary>
        /// 按价格比例过滤委托
        /// </summary>
        /// <param name="price"></param>
        /// <param name="exchNo"></param>
        /// <param name="stockCode"></param>
        /// <returns>true显示委托，false 不显示委托</returns>
        public bool ComparePrice(double price, int exchNo, string stockCode)
        {
            // A missing direction, exchange number 0 or blank stock code shows the order without
            // looking up a quote.
            if (DirTypeInfo == null)
            {
                return true;
            }
            if (exchNo == 0)
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(stockCode))
            {
                return true;
            }

            var lastPrice = DC.QuotationDC.Instance.GetLastPrice(exchNo, stockCode, 5000);

            bool pass = false;
            // Example: with price 10.5, last price 10 and Ratio 5, the threshold is 10 * 1.05 =
            // 10.5, so type 1 fails while types 2, 3 and 4 pass and type 5 fails.
            switch (DirTypeInfo.Qty_type)
            {
                case 0:
                    pass = true;
                    break;
                case 1:
                    pass = price > lastPrice * (1 + Ratio / 100);
                    break;
                case 2:
                    pass = price >= lastPrice * (1 + Ratio / 100);
                    break;
                case 3:
                    // Both sides are rounded to three decimals, so a tiny floating error from the
                    // multiply, such as 10.5 against 10.500000001, still counts as equal.
                    pass = Math.Round(price, 3) == Math.Round(lastPrice * (1 + Ratio / 100), 3);
                    break;
                case 4:
                    pass = price <= lastPrice * (1 + Ratio / 100);
                    break;
                case 5:
                    pass = price < lastPrice * (1 + Ratio / 100);
                    break;
                // An unknown type leaves pass false and hides the order, unless the last-price
                // check below overrides it.
                default:
                    break;
            }

            //如果最新价为0，那么不过滤
            if(lastPrice < 1e-07)
            {
                // This overrides the switch result for every type, including unknown ones, so a
                // zero or missing quote never hides an order.
                pass = true;
            }

            if (!pass)
            {
                // Only hidden orders are logged, at debug level, with every input needed to
                // retrace the comparison.
                LogHelper.Logger.Debug("ComparePrice过滤，price:" + price + ",lastPrice:" + lastPrice + ",stockCode:" + stockCode + ",DirTypeInfo.Qty_type:" + DirTypeInfo.Qty_type + ",Ratio:" + Ratio);
            }

            return pass;
        }
    }
}
