using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    /// <summary>
    /// One batch of changed records of type T, as a data center publishes it after a load or a
    /// pushed update. FilterType names the subscribers it is meant for (None: all of them).
    /// </summary>
    public partial class DataChangedEventArgs<T>
    {
        public DataChangedEventArgs()
        {
            Datas = new List<T>();
        }

        public DataChangedEventArgs(List<T> datas, FilterData filterType = FilterData.None)
        {
            Datas = datas ?? new List<T>();
            FilterType = filterType;
        }

        public List<T> Datas { get; set; }

        public FilterData FilterType { get; set; }

        public override string ToString()
        {
            return typeof(T).Name + "[" + Datas.Count + "]";
        }
    }
}
