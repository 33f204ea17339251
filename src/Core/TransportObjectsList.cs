/*
 * Keeps open connections keyed by transport ID and raises ListChanged after each add or remove, so
 * listeners can react to the set of connections changing.
 */
using System.Collections.Generic;

namespace TORVIMEX.Core
{
    class TransportObjectsList
    {

        Dictionary<int, Connection> MyItems = new Dictionary<int, Connection>();
        public event Common.VoidDelegate ListChanged;

        public IEnumerable<int> Keys
        {
            get { return MyItems.Keys; }
        }

        internal Connection this[int index]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown ID, so check ContainsKey first.
                return MyItems[index];
            }
        }
        internal IEnumerable<Connection> Values
        {
            get { return MyItems.Values; }
        }

        public bool ContainsKey(int i)
        {
            return MyItems.ContainsKey(i);
        }
        internal void Add(int i, Connection c)
        {
            // Dictionary.Add throws on a duplicate ID, and ListChanged is then not raised.
            MyItems.Add(i, c);
            if (ListChanged != null)
                ListChanged();
        }
        public void Remove(int i)
        {
            // Removing a missing ID changes nothing, but ListChanged still fires.
            MyItems.Remove(i);
            if (ListChanged != null)
                ListChanged();
        }
    }
}
