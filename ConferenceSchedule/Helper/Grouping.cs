using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ConferenceSchedule.Helper
{
    // https://developer.xamarin.com/guides/xamarin-forms/user-interface/listview/grouping/
    /// <summary>
    /// A grouped <see cref="ObservableCollection{T}" />.
    /// </summary>
    /// <typeparam name="K">The type of the Key.</typeparam>
    /// <typeparam name="T">The type of the items in the group.</typeparam>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        /// <summary>
        /// Gets the key of the group.
        /// </summary>
        /// <value>The key.</value>
        public K Key { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="Grouping{K, T}"/> class.
        /// </summary>
        /// <param name="key">The key of the group.</param>
        /// <param name="items">The items in the group.</param>
        public Grouping(K key, IEnumerable<T> items)
        {
            // Items are added through the inner Items list, so no change notification is raised
            // while the group is built.
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
