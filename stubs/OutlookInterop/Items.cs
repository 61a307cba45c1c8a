// Stand-in for the host's interop assembly Microsoft.Office.Interop.Outlook: a one-based collection of items
// that raises ItemAdd when an item is added, and filters its items by a user property.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public class Items
    {
        private static readonly Regex FilterPattern = new Regex(@"^\s*\[([^\]]+)\]\s*(=|<>)\s*'([^']*)'\s*$");
        private readonly List<object> _items = new List<object>();

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count
        {
            get { lock (_items) { return _items.Count; } }
        }

        /// <summary>Index runs from 1 to Count.</summary>
        public object this[object Index]
        {
            get
            {
                var index = Convert.ToInt32(Index);
                lock (_items)
                {
                    if (index < 1 || index > _items.Count)
                    {
                        throw new IndexOutOfRangeException("Array index out of bounds.");
                    }
                    return _items[index - 1];
                }
            }
        }

        /// <summary>Puts the item in the collection, as the host does when mail is moved into a folder, and raises
        /// ItemAdd on the caller's thread.</summary>
        public void Add(object Item)
        {
            lock (_items)
            {
                _items.Add(Item);
            }
            ItemAdd?.Invoke(Item);
        }

        /// <summary>Filter "[Name] = 'value'" or "[Name] &lt;&gt; 'value'" on a user property; an item without the
        /// property matches neither. The result is a new collection that raises no events.</summary>
        public Items Restrict(string Filter)
        {
            var match = FilterPattern.Match(Filter);
            if (!match.Success)
            {
                throw new ArgumentException("Cannot parse condition: " + Filter);
            }
            var name = match.Groups[1].Value;
            var equal = match.Groups[2].Value == "=";
            var value = match.Groups[3].Value;

            var result = new Items();
            lock (_items)
            {
                foreach (var item in _items)
                {
                    var property = (item as MailItem)?.UserProperties.Find(name);
                    if (property != null && string.Equals(Convert.ToString(property.Value), value) == equal)
                    {
                        result._items.Add(item);
                    }
                }
            }
            return result;
        }
    }
}
