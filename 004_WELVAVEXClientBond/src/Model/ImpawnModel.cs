/*
 * Represents one position line for a pledge declaration. The constructor wraps the position data
 * and looks up the pledge code, ratio, lot size and maximum quantity for its stock. Setting
 * PutImpawnQty recomputes the converted standard amount, rounds down to whole lots and notifies
 * the action registered through SetExpandInfo. UpdateInfo refreshes the position and clamps the
 * declared quantity to the available amount. CopyInfo copies read-write properties by reflection.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.Bond.Model
{
    public class ImpawnModel : BindableBase
    {
        /// <summary>
        /// Callback registered through SetExpandInfo and run by the PutImpawnQty setter; it stays
        /// null until then.
        /// </summary>
        Action<ImpawnModel> OnPutImpawnQtyChange;

        private StockPositionInfo _PositionInfo;
        public StockPositionInfo PositionInfo
        {
            get { return _PositionInfo; }
            set
            {
                SetProperty(ref _PositionInfo, value);
            }
        }

        /// <summary>
        /// Empty unless the constructor's stock lookup succeeds. As a plain field it is not touched
        /// by CopyInfo.
        /// </summary>
        public string ImpawnCode = string.Empty;
        /// <summary>
        /// 质押比例
        /// </summary>
        public double ImpawnRatio { get; set; }
        /// <summary>
        /// 质押比例(string)
        /// </summary>
        public string StrImpawnRatio { get; set; }
        /// <summary>
        /// Nullable, but the setter turns null into 0, so the property holds a value after any
        /// assignment.
        /// </summary>
        private long? _putImpawnQty = 0;
        /// <summary>
        /// 申报质押数量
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
                // Computed from the raw value before any rounding; a rounded reassignment below
                // recomputes it.
                ConversionStandardStock = PutImpawnQty.Value * ImpawnRatio;

                // 申报数不是整手数时，向下取整到整手
                if (MinStep > 0 && PutImpawnQty % MinStep != 0)
                {
                    // Assigning the property re-enters this setter. With MinStep 100 and value
                    // 250, the inner call stores 200, recomputes the converted amount and fires
                    // the callback. The outer call then fires the callback again, so it runs
                    // twice.
                    PutImpawnQty = PutImpawnQty - PutImpawnQty % MinStep;
                }

                if (OnPutImpawnQtyChange != null)
                {
                    OnPutImpawnQtyChange.Invoke(this);
                }
            }
        }
        /// <summary>
        /// 折合标准券
        /// </summary>
        public double ConversionStandardStock { get { return _ConversionStandardStock; } set { SetProperty(ref _ConversionStandardStock, value); } }
        private double _ConversionStandardStock;

        /// <summary>
        /// 最小交易单位 整手数
        /// </summary>
        public int MinStep { get; set; }
        /// <summary>
        /// 最大申报数
        /// </summary>
        public long MaxQty { get; set; }
        /// <summary>
        /// Plain fields such as this one, SendID and ImpawnCode are not copied by CopyInfo.
        /// </summary>
        public int ImpawnCodeNo;
        /// <summary>
        /// 报价号
        /// </summary>
        public string SendID;

        public ImpawnModel(WELVAVEX.Client.DataCenter.StockPositionInfoModel baseinfo)
        {
            this.PositionInfo = new StockPositionInfo(baseinfo);

            // When the stock number is unknown, the pledge fields keep their defaults: an empty
            // code, ratio 0, MinStep 0 (so no rounding) and MaxQty 0.
            var temp = DataToNoMap.Instance.GetStockCodeByNo(baseinfo.StockCodeNo);
            if (temp != null)
            {
                ImpawnCode = temp.ImpawnCode;
                ImpawnRatio = temp.ImpawnRatio;
                ImpawnCodeNo = temp.ImpawnCodeNo;
                // A ratio of 0.9 gives 90%, and the N0 format shows no decimals.
                StrImpawnRatio = (ImpawnRatio * 100).ToString("N0") + "%";
                MinStep = temp.MinUnit;
                MaxQty = (long)temp.MaxQty;
            }
        }

        /// <summary>
        /// 扩展信息
        /// </summary>
        public void SetExpandInfo(System.Action<ImpawnModel> action)
        {
            // Replaces any earlier callback, and passing null stops the notifications.
            OnPutImpawnQtyChange = action;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="baseinfo"></param>
        public void UpdateInfo(WELVAVEX.Client.DataCenter.StockPositionInfoModel baseinfo)
        {
            PositionInfo.Update(baseinfo);

            // 如果申报数量大于最大可用数，更新申报数
            if (this.PutImpawnQty > PositionInfo.Order_available_qty)
            {
                // The clamped value goes through the setter, so it is also rounded down to whole
                // lots. For example, 500 declared with 320 available and MinStep 100 ends at 300.
                this.PutImpawnQty = (long)PositionInfo.Order_available_qty;
            }
        }

        /// <summary>
        /// 拷贝数据
        /// </summary>
        /// <param name="baseinfo"></param>
        public void CopyInfo(ImpawnModel baseinfo)
        {
            Type t = typeof(ImpawnModel);

            // Reference-typed properties such as PositionInfo and OperatorList end up shared with
            // the source. Setting PutImpawnQty runs its full setter, including rounding and the
            // callback.
            foreach (System.Reflection.PropertyInfo item in t.GetProperties())
            {
                // 判断属性是否可读写 
                if (item.CanRead && item.CanWrite)
                    item.SetValue(this, item.GetValue(baseinfo, null), null);
            }
        }

        private List<OperatorInfoModel> operatorList = new List<OperatorInfoModel>();
        private OperatorInfoModel selectedOperator;
        /// <summary>
        /// Operator selection is required by default.
        /// </summary>
        private bool needOperator = true;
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
