// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ClientPlugin
{
    public partial class LDViewModelBase
    {
        public void Alert(string arg0) { }
        public void SetProperty(ref object totalAccountCount, object arg1) { }
        public void SetProperty(ref object realTimeData, object arg1, string arg2) { }
        public bool? ShowDialog<T>(object vm) { return default; }
        public virtual void UnInit() { }
    }
}
