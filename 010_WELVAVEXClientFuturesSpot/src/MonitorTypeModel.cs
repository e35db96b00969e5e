/*
 * Pairs an int monitor type number with its display name as a bindable item. Setters notify only
 * on real changes, and ToString returns only the name, so a list showing items as text displays
 * the name, or blank while it is null.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 监控类型
    /// </summary>
    public class MonitorTypeModel : BindableBase
    {

        /// <summary>
        /// Same int type as the MonitorType property of both monitor models, which store the number
        /// and name separately.
        /// </summary>
        private int _MonitorTypeNo;
        /// <summary>
        /// 监控类型序号
        /// </summary>
        public int MonitorTypeNo
        {
            get { return _MonitorTypeNo; }
            set
            {
                if (_MonitorTypeNo != value)
                {
                    this.SetProperty(ref _MonitorTypeNo, value);
                }
            }
        }

        private string _MonitorTypeName;
        /// <summary>
        /// 监控类型名称
        /// </summary>
        public string MonitorTypeName
        {
            get { return _MonitorTypeName; }
            set
            {
                if (_MonitorTypeName != value)
                {
                    this.SetProperty(ref _MonitorTypeName, value);
                }
            }
        }

        /// <summary>
        /// Returns the name as is, so a null name makes ToString return null.
        /// </summary>
        public override string ToString()
        {
            return MonitorTypeName;
        }
    }
}
