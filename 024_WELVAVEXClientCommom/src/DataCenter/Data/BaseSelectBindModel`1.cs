// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class BaseSelectBindModel<T>
    {
        public virtual bool Compare(global::WELVAVEX.Client.DataCenter.Data.DocumentCommandData newInfo) { return default; }
        public virtual void Create(global::WELVAVEX.Client.DataCenter.Data.DocumentCommandData newInfo) { }
        public void SetProperty(ref object returnFlag, object arg1) { }
        public virtual void Update(global::WELVAVEX.Client.DataCenter.Data.DocumentCommandData newInfo) { }
    }
}
