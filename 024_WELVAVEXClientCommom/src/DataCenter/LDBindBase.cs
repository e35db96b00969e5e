using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// A bindable row: SetProperty stores a new value and raises PropertyChanged with the name given.
    /// </summary>
    public partial class LDBindBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Stores value and raises PropertyChanged when it differs from the stored one.</summary>
        public bool SetProperty<T>(ref T storage, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
