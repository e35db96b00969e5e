using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The base of the grid rows (BaseSelectBindModel): Compare tells whether another row stands
    /// for the same record, so that a grid can find a row again (single selection, refresh).
    /// </summary>
    public partial class BaseBindModel<T> : BindableBase
    {
        public virtual bool Compare(BaseBindModel<T> newInfo)
        {
            return ReferenceEquals(this, newInfo);
        }
    }
}
