using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Presentation.Utils
{
    /// <summary>
    /// Orders items that name their neighbour: an item without InsertRelativeToId keeps its place
    /// in the list, one with it goes right before or after the item of that Id; an item whose
    /// neighbour is missing goes to the end.
    /// </summary>
    public static class OrderedListHelper
    {
        public static List<T> OrderList<T>(IList<T> items) where T : IOrderedListItem
        {
            var ordered = items.Where(item => string.IsNullOrEmpty(item.InsertRelativeToId)).ToList();
            var pending = items.Where(item => !string.IsNullOrEmpty(item.InsertRelativeToId)).ToList();

            bool placed = true;
            while (pending.Count > 0 && placed)
            {
                placed = false;
                foreach (T item in pending.ToList())
                {
                    int anchor = ordered.FindIndex(other => other.Id == item.InsertRelativeToId);
                    if (anchor >= 0)
                    {
                        // Items placed after the same neighbour keep their list order.
                        int after = anchor + 1 + ordered.Count(other => !other.InsertBefore && other.InsertRelativeToId == item.InsertRelativeToId);
                        ordered.Insert(item.InsertBefore ? anchor : after, item);
                        pending.Remove(item);
                        placed = true;
                    }
                }
            }

            ordered.AddRange(pending);
            return ordered;
        }

        /// <summary>
        /// Merges two lists, the first one's items first; an item whose Id is already in the list
        /// is dropped. The result is then ordered.
        /// </summary>
        public static IList<T> AggregateLists<T>(IList<T> items, IList<T> extensionItems) where T : IOrderedListItem
        {
            var merged = new List<T>();
            foreach (T item in (items ?? new List<T>()).Concat(extensionItems ?? new List<T>()))
            {
                if (string.IsNullOrEmpty(item.Id) || merged.All(other => other.Id != item.Id))
                {
                    merged.Add(item);
                }
            }

            return OrderList(merged);
        }
    }
}
