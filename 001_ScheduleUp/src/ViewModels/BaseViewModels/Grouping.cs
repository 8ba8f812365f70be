/*
 * An observable list of items tagged with a Key of any type. The constructor copies the given
 * sequence in, and NumberOfItemsInGroup reports the current count.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace ScheduleUp.ViewModels.BaseViewModels
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            // Adding to the inner Items list raises no collection-change events. Here that is
            // harmless because nothing can have subscribed while the constructor runs.
            foreach (var item in items)
                this.Items.Add(item);
        }

        public int NumberOfItemsInGroup
        {
            get
            {
                return this.Items.Count;
            }
        }
    }
}
