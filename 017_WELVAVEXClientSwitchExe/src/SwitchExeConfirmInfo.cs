/*
 * Holds one order line shown for confirmation, with account, instrument, price and volume fields,
 * as a Prism bindable object. Only VolumeTotalOriginal, VolumeChange, OrderMsg and
 * LogicMaxiPendorder_Qty raise change notifications; the other properties are plain
 * auto-properties. IsWarn and WarnColor are recomputed on each read from the volume and the
 * logical maximum pending quantity. Their setters store a field the getters never read.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Media;

namespace WELVAVEX.Client.SwitchExe
{
    public class SwitchExeConfirmInfo : BindableBase
    {
        #region properties

        public double CalcPrice { get; set; }
        public int OrderBatchNo { get; set; }
        public int OperatorID { get; set; }
        public int Product_No { get; set; }
        public int Exch_group_No { get; set; }
        public int Asset_account_No { get; set; }
        public string ComboCode { get; set; }
        public int Direction { get; set; }
        public double LimitPrice { get; set; }

        private long _VolumeTotalOriginal;
        public long _VolumeChange;
        private string orderMsg;
        /// <summary>
        /// The setter raises PropertyChanged only for this property, and only when the value
        /// changes.
        /// </summary>
        public long VolumeTotalOriginal
        {
            get
            {
                return _VolumeTotalOriginal;
            }
            set
            {
                if (_VolumeTotalOriginal != value)
                {
                    SetProperty(ref _VolumeTotalOriginal, value);
                }
            }
        }
        
        public  long VolumeChange
        {
            get
            {
                return _VolumeChange;
            }
            set
            {
                if (_VolumeChange != value)
                {
                    SetProperty(ref _VolumeChange, value);
                }
            }
        }

        public string OrderMsg
        {
            get
            {
                return orderMsg;
            }
            set
            {
                if (orderMsg != value)
                {
                    SetProperty(ref orderMsg, value);
                }
            }
        }

        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
        public int PriceType { get; set; }
        public string Product_Name { get; set; }
        public string Exch_Group_Name { get; set; }
        public string AssetAccoName { get; set; }
        public int Exchange_no { get; set; }
        public UInt64 Command_id { get; set; }
        public string Str_Temp { get; set; }
        public long Batch_no { get; set; }
        public double Step_price { get; set; }
        public int Precision { get; set; }
        public int MinUnit { get; set; }

        private long _LogicMaxiPendorder_Qty;
        /// <summary>
        /// Upper bound compared against VolumeTotalOriginal by IsWarn and WarnColor.
        /// </summary>
        public long LogicMaxiPendorder_Qty
        {
            get
            {
                return _LogicMaxiPendorder_Qty;
            }
            set
            {
                if (_LogicMaxiPendorder_Qty != value)
                {
                    SetProperty(ref _LogicMaxiPendorder_Qty, value);
                }
            }
        }

        public bool _IsWarn;
        /// <summary>
        /// Reads true only when the original volume exceeds the limit. For example, 500 against 300
        /// gives true, while 300 against 300 gives false.
        /// </summary>
        public bool IsWarn
        {
            // Ignores _IsWarn and whatever the setter stored.
            get
            {
                return VolumeTotalOriginal > LogicMaxiPendorder_Qty;
            }
            set
            {
                if (_IsWarn != value)
                {
                    SetProperty(ref _IsWarn, value);
                }
            }
        }

        private Brush _WarnColor;
        /// <summary>
        /// On each read, builds a new brush from the same comparison as IsWarn. It is red
        /// (237,3,14) when the volume is over the limit and white otherwise.
        /// </summary>
        public Brush WarnColor
        {
            get
            {
                if (VolumeTotalOriginal > LogicMaxiPendorder_Qty)
                {
                    return new SolidColorBrush(Color.FromRgb(237, 3, 14));
                }
                return new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }
            set
            {
                if (_WarnColor != value)
                {
                    SetProperty(ref _WarnColor, value);
                }
            }
        }

        public bool IsBuyMarketPrice { get; set; }
        public bool IsSellMarketPrice { get; set; }

        #endregion

        #region construtor

        public SwitchExeConfirmInfo()
        {
        }

        #endregion
    }
}
