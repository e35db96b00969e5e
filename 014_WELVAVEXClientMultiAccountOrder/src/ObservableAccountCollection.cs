/*
 * Keeps Account objects in an observable collection, so views bound to it are told of each change,
 * and names the kinds of account change events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public class ObservableAccountCollection : ObservableCollection<Account>
    {
        public ObservableAccountCollection() : base() { }

        public ObservableAccountCollection(IEnumerable<Account> accountCollection) : base()
        {            
            Clear();
            // A null or empty source leaves the collection empty; otherwise items are added one by
            // one in source order, each raising its own change notification.
            if (accountCollection != null && accountCollection.Count() > 0)
            {
                foreach (var item in accountCollection)
                {
                    this.Add(item);
                }
            }
        }        
    }

    public enum AccountEventType
    {
        IsSelectEvent,
        OrderQtyEvent,
        QtyParameterEvent,
        OrderQtyEvent2
    }
}
