// Stand-in for the host's interop assembly Microsoft.Office.Interop.Outlook: the user-defined properties of an item.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public class UserProperties
    {
        private readonly MailItem _item;
        private readonly List<UserProperty> _properties = new List<UserProperty>();

        internal UserProperties(MailItem pItem)
        {
            _item = pItem;
        }

        public UserProperty Add(string Name, OlUserPropertyType Type)
        {
            // The Type argument is ignored here, while in Outlook it sets the kind of value the
            // property holds.
            var property = new UserProperty(this, Name);
            lock (_properties)
            {
                _properties.Add(property);
            }
            _item.Saved = false;
            return property;
        }

        /// <summary>The property of that name, or null.</summary>
        public UserProperty Find(string Name)
        {
            lock (_properties)
            {
                return _properties.Find(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
            }
        }

        internal void Remove(UserProperty pProperty)
        {
            lock (_properties)
            {
                _properties.Remove(pProperty);
            }
            _item.Saved = false;
        }
    }

    public class UserProperty
    {
        private readonly UserProperties _owner;

        internal UserProperty(UserProperties pOwner, string pName)
        {
            _owner = pOwner;
            Name = pName;
        }

        public string Name { get; }
        public object Value { get; set; }

        public void Delete()
        {
            _owner.Remove(this);
        }
    }

    public enum OlUserPropertyType
    {
        olText = 1
    }
}
