using System.Collections.Generic;

namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A page of a web-page section: a description and its items, in display order.
    /// </summary>
    public abstract class InnerWebPage<T> where T : WebPageItem
    {
        protected InnerWebPage(string description)
        {
            Description = description;
            Items = new List<T>();
        }

        public string Description { get; set; }

        public List<T> Items { get; private set; }

        protected void Add(T item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// False when the item is not on the page or is already first (last).
        /// </summary>
        protected bool Move(T item, int step)
        {
            int index = Items.IndexOf(item);
            if (index < 0 || index + step < 0 || index + step >= Items.Count)
                return false;
            Items.RemoveAt(index);
            Items.Insert(index + step, item);
            return true;
        }
    }
}
