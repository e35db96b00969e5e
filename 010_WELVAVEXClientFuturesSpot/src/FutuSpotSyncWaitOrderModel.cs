/*
 * Holds one pending order row for the hedging monitor as bindable properties: a row id, the
 * monitor it belongs to, its batch number and name, and three order quantities. Each setter raises
 * PropertyChanged through Prism's SetProperty only when the value actually changes, so assigning 0
 * or null to a fresh instance notifies nobody.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 期现联动Pro（待下单处理）
    /// </summary>
    public class FutuSpotSyncWaitOrderModel : BindableBase
    {
        /// <summary>
        /// This class does not check that RowId values are unique across rows.
        /// </summary>
        private ulong _RowId;
        /// <summary>
        /// 行号
        /// </summary>
        public ulong RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                if (_RowId != value)
                {
                    SetProperty(ref _RowId, value);
                }
            }
        }

        private ulong _ProjectMonitorNo;
        /// <summary>
        /// 项目监控编码
        /// </summary>
        public ulong ProjectMonitorNo
        {
            get { return _ProjectMonitorNo; }
            set
            {
                if (_ProjectMonitorNo != value)
                {
                    SetProperty(ref _ProjectMonitorNo, value);
                }
            }
        }

        /// <summary>
        /// OrderBatchNo is an int here, while the monitor models hold the batch as the string
        /// OrderBatchNoStr. Matching rows across them needs an explicit conversion.
        /// </summary>
        private int _OrderBatchNo;
        /// <summary>
        /// 委托批号
        /// </summary>
        public int OrderBatchNo
        {
            get { return _OrderBatchNo; }
            set
            {
                if (_OrderBatchNo != value)
                {
                    SetProperty(ref _OrderBatchNo, value);
                }
            }
        }

        private string _ProjectMonitorName;
        /// <summary>
        /// 项目监控名称
        /// </summary>
        public string ProjectMonitorName
        {
            get { return _ProjectMonitorName; }
            set
            {
                if (_ProjectMonitorName != value)
                {
                    SetProperty(ref _ProjectMonitorName, value);
                }
            }
        }

        /// <summary>
        /// OrderQty, FutuOrderQty and SpotOrderQty are stored independently. Nothing here keeps
        /// OrderQty equal to any combination of the other two.
        /// </summary>
        private long _OrderQty;
        /// <summary>
        /// 委托数量
        /// </summary>
        public long OrderQty
        {
            get { return _OrderQty; }
            set
            {
                if (_OrderQty != value)
                {
                    SetProperty(ref _OrderQty, value);
                }
            }
        }

        private long _FutuOrderQty;
        /// <summary>
        /// 委托数量（股指期货）
        /// </summary>
        public long FutuOrderQty
        {
            get { return _FutuOrderQty; }
            set
            {
                if (_FutuOrderQty != value)
                {
                    SetProperty(ref _FutuOrderQty, value);
                }
            }
        }

        private long _SpotOrderQty;

        /// <summary>
        /// 委托数量（股票）
        /// </summary>
        public long SpotOrderQty
        {
            get { return _SpotOrderQty; }
            set
            {
                if (_SpotOrderQty != value)
                {
                    SetProperty(ref _SpotOrderQty, value);
                }
            }
        }
    }
}
