// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class ObservableCollectionEx<T>
    {
        public ObservableCollectionEx(object arg0) { }
        public int Count { get; set; }
        public event global::System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;
        public void Add(object item) { }
        public void Clear() { }
        public void Insert(int arg0, global::WELVAVEX.Client.TradingInfo.Dialogs.PreFutuOrderInfo info) { }
        public void Remove(object item) { }
    }
}
