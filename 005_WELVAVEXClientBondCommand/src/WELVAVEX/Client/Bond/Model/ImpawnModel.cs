/*
 * Wraps one position row for claiming repurchase pledge quantity. The constructor copies the
 * position into a StockPositionInfo and fills the pledge code, ratio and minimum step from the
 * stock-code lookup. UpdateInfo refreshes the position and caps the entered quantity, and CopyInfo
 * clones public properties from another instance. Every assignment to PutImpawnQty recomputes
 * ConversionStandardStock as quantity times ratio. It then rounds the quantity down to a multiple
 * of MinStep and calls the callback registered through SetExpandInfo.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using System;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Practices.Prism.Mvvm;
namespace WELVAVEX.Client.Bond.Model
{
    /// <summary>
    /// 领取回购质押可用数量
    /// </summary>
    public class ImpawnModel : BindableBase
    {
        private Action<ImpawnModel> OnPutImpawnQtyChange;
        private StockPositionInfo _PositionInfo;
        public string ImpawnCode = string.Empty;
        public string SendID;
        private long? _putImpawnQty = 0;
        public int ImpawnCodeNo;
        private double _ConversionStandardStock = 0;
        private List<OperatorInfoModel> operatorList = new List<OperatorInfoModel>();
        private OperatorInfoModel selectedOperator;
        private bool needOperator = true;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="baseinfo"></param>
        public ImpawnModel(StockPositionInfoModel baseinfo)
        {
            this.PositionInfo = new StockPositionInfo(baseinfo);
            // If no code info is found, ImpawnCode stays empty and ImpawnRatio stays 0, so every
            // ConversionStandardStock computed later is 0.
            StockCodeInfo stinfo = DataToNoMap.Instance.GetStockCodeByNo(baseinfo.StockCodeNo);
            if (stinfo != null)
            {
                ImpawnCode = stinfo.ImpawnCode;
                this.ImpawnRatio = stinfo.ImpawnRatio;
                this.ImpawnCodeNo = stinfo.ImpawnCodeNo;
                // A ratio of 0.95 becomes 95 and is shown as "95%"; the N0 format drops all
                // decimals.
                this.StrImpawnRatio = ((this.ImpawnRatio) * 100).ToString("N0") + "%";
                this.MinStep = stinfo.MinUnit;
            }
        }
        public void SetExpandInfo(Action<ImpawnModel> action)
        {
            // Only one callback is kept; a later call replaces the earlier one.
            OnPutImpawnQtyChange = action;
        }
        /// <summary>
        /// 更新数量信息
        /// </summary>
        /// <param name="baseinfo"></param>
        public void UpdateInfo(StockPositionInfoModel baseinfo)
        {
            PositionInfo.Update(baseinfo);
            //重新选择用户时，判断一下输入的数量是否符合要求
            if (PutImpawnQty > PositionInfo.Command_available_qty)
            {
                PutImpawnQty = (long)PositionInfo.Command_available_qty;
            }
        }

        /// <summary>
        /// 复制信息
        /// </summary>
        /// <param name="baseinfo"></param>
        public void CopyInfo(ImpawnModel baseinfo)
        {
            // Only public properties with both accessors are copied. The public fields ImpawnCode,
            // SendID and ImpawnCodeNo and the callback are not, and reference values such as
            // PositionInfo and OperatorList end up shared with the source.
            var type = typeof(ImpawnModel);
            PropertyInfo[] pis =  type.GetProperties();
            foreach (var pi in pis)
            {

                if (pi.CanRead && pi.CanWrite)
                {
                    // Each copy runs the property setter, so PutImpawnQty is rounded with whatever
                    // MinStep this instance holds at that moment; GetProperties returns properties
                    // in no set order.
                    pi.SetValue(this, pi.GetValue(baseinfo, null), null);
                }
            }
        }

        //持仓信息
        public StockPositionInfo PositionInfo
        {
            get { return _PositionInfo; }
            set
            {
                SetProperty(ref _PositionInfo, value);
            }
        }
        //质押折算率
        public double ImpawnRatio { get; set; }
        public string StrImpawnRatio { get; set; }
        /// <summary>
        /// 领取数量
        /// </summary>
        public long? PutImpawnQty
        {
            get { return _putImpawnQty; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref _putImpawnQty, value);
                // Computed from the unrounded value; when rounding follows, the nested assignment
                // below recomputes it from the rounded quantity.
                this.ConversionStandardStock = PutImpawnQty.Value * this.ImpawnRatio;
                // Rounding is skipped while MinStep is 0, as when no code info was found in
                // the constructor.
                if (MinStep != 0 && PutImpawnQty % MinStep != 0)
                {
                    // Rounds toward zero through a nested assignment. With MinStep 10, 125 becomes
                    // 120 and -15 becomes -10, because C# % keeps the sign of the dividend.
                    PutImpawnQty = PutImpawnQty - PutImpawnQty % MinStep;

                }
                if (OnPutImpawnQtyChange != null)
                {
                    // When rounding happened, the nested assignment has already run the callback
                    // with the rounded value, so it runs a second time here.
                    OnPutImpawnQtyChange(this);
                }
            }
        }
        //标准券
        public double ConversionStandardStock
        {
            get { return _ConversionStandardStock; }
            set { SetProperty(ref _ConversionStandardStock, value); }
        }
        public int MinStep { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public List<OperatorInfoModel> OperatorList
        {
            get { return operatorList; }
            set { SetProperty(ref operatorList, value); }
        }
        /// <summary>
        /// 指定操作员
        /// </summary>
        public OperatorInfoModel SelectedOperator
        {
            get { return selectedOperator; }
            set { SetProperty(ref selectedOperator, value); }
        }
        /// <summary>
        /// 是否需要指定操作员
        /// </summary>
        public bool NeedOperator
        {
            get { return needOperator; }
            set { SetProperty(ref needOperator, value); }
        }
    }
}
