using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// A grid row built from a record of type T (BaseGridViewModelEx): Create fills a new row,
    /// Update refreshes it from a changed record, Compare tells whether a record is this row's.
    /// IsSelected is the row's check box; a change raises Before_IsSelected_ChangedHandler, then
    /// IsSelected_ChangedHandler (sender, new value), so the grid can recount its selection.
    /// </summary>
    public partial class BaseSelectBindModel<T> : WELVAVEX.Client.DataCenter.DC.BaseBindModel<T>
    {
        private bool isSelected;

        public event EventHandler<object> Before_IsSelected_ChangedHandler;

        public event EventHandler<bool> IsSelected_ChangedHandler;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                Before_IsSelected_ChangedHandler?.Invoke(this, value);
                SetProperty(ref isSelected, value);
                IsSelected_ChangedHandler?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Sets the check box as part of a change of many rows at once (the header check box):
        /// the binding is told, the per-row handlers are not.
        /// </summary>
        public void MultiChangeIsSelected(bool value)
        {
            SetProperty(ref isSelected, value, "IsSelected");
        }

        public virtual void Create(T data)
        {
        }

        public virtual void Update(T data)
        {
        }

        public virtual bool Compare(T data)
        {
            return false;
        }
    }
}
