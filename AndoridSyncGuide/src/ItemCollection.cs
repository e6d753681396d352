using System;
using System.Collections.Generic;

namespace AndoridSyncGuide
{
    /// <summary>
    /// The lines of a vCard in the order they were added.
    /// </summary>
    public class ItemCollection : IEnumerable<Item>
    {
        private List<Item> m_pItems = new List<Item>();

        public Item Add(string name, string parametersString, string value)
        {
            Item item = new Item(name, parametersString, value);
            m_pItems.Add(item);
            return item;
        }

        public void Remove(Item item)
        {
            m_pItems.Remove(item);
        }

        /// <summary>
        /// The lines with the given name, case ignored.
        /// </summary>
        public Item[] Get(string name)
        {
            return m_pItems.FindAll(delegate(Item item) { return string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase); }).ToArray();
        }

        public IEnumerator<Item> GetEnumerator()
        {
            return m_pItems.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_pItems.GetEnumerator();
        }
    }
}
