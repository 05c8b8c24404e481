/*
 * Adds list-style access to DynamicCollection for table content and always treats the owner as the
 * parent. Unlike the base class's IList members, the indexer, IndexOf, Insert and RemoveRange here
 * take positions in AllItems, the list of every wrapper, and Insert works out where the element
 * goes in VisibleItems with FindVisibleCollectionIndexFor. Add and the indexer setter refuse
 * wrappers that already have a Parent. Capacity and TrimToSize are left to derived collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support
{
    public abstract class TableItemsCollection<TDynamicTextElement, TTextElement, TTextElementCollection> :
        DynamicCollection<System.Windows.Documents.TextElement, TTextElement, TTextElementCollection, TDynamicTextElement>,
        IList<TDynamicTextElement>
        where TDynamicTextElement : DynamicContent.TextElement, IDynamicContent<System.Windows.Documents.TextElement>
        where TTextElement : System.Windows.Documents.TextElement
        where TTextElementCollection : ICollection<TTextElement>, IList<TTextElement>
    {
        #region ICollection<TDynamicTextElement> Helper Implementation

        protected TableItemsCollection(DependencyObject owner, TTextElementCollection visibleCollection)
            : base(owner, true, visibleCollection)
        {
        }

        public override void Add(TDynamicTextElement item)
        {
            // A wrapper whose Parent is already set is rejected before the base Add runs.
            if (item.Parent != null)
            {
                throw new ArgumentException("Table Collection In Other Collection");
            }

            base.Add(item);
        }

        #endregion

        #region IList<TDynamicTextElement> Implementation

        public TDynamicTextElement this[Int32 index]
        {
            get { return AllItems[index]; }

            set
            {
                // All checks run before anything changes, so a rejected value leaves the
                // collection as it was; a valid one replaces the wrapper by removing it and
                // inserting the new one at the same index.
                if (index < 0 || index >= AllItems.Count)
                {
                    throw new ArgumentOutOfRangeException("index", "Table Collection Out Of Range.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (value.Parent != null)
                {
                    throw new ArgumentException("Table Collection In Other Collection.");
                }

                RemoveAt(index);
                Insert(index, value);
            }
        }

        public Int32 IndexOf(TDynamicTextElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            return AllItems.IndexOf(item);
        }

        public void Insert(Int32 index, TDynamicTextElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // index must lie in 0..Count-1 of AllItems, so this always inserts before an existing
            // wrapper and never appends, and on an empty collection every index is rejected.
            // Example: with [A visible, B hidden, C visible], inserting a visible X at 2 puts X's
            // element at visible position 1 before C's, and X before C in AllItems.
            if (index < 0 || index >= AllItems.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (item.IsVisible)
            {
                Int32 allItemsIndex = FindVisibleCollectionIndexFor(index);

                if (allItemsIndex != -1)
                {
                    VisibleItems.Insert(allItemsIndex, (TTextElement) item.InnerContentElement);
                }
            }

            AllItems.Insert(index, item);
        }

        public void RemoveAt(Int32 index)
        {
            if (index < 0 || index >= VisibleItems.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            Int32 visibleIndex = FindVisibleCollectionIndexFor(index);

            if (visibleIndex != -1)
            {
                VisibleItems.RemoveAt(index);
            }

            AllItems.RemoveAt(index);
        }

        public void RemoveRange(Int32 index, Int32 count)
        {
            if (index < 0 || index >= AllItems.Count)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Table Collection is out of range.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Table Collection count must be a positive number.");
            }

            if (AllItems.Count - index < count)
            {
                throw new ArgumentOutOfRangeException(
                    "index", "Table Collection is out of range.");
            }

            // Removes from the last index down to index through the base Remove, so positions
            // still to be removed do not shift and visible elements also leave VisibleItems; index
            // 1 with count 2 removes AllItems[2], then AllItems[1]. A count of 0 does nothing, but
            // index must still be inside the collection.
            if (count > 0)
            {
                for (Int32 i = index + count - 1; i >= index; i--)
                {
                    Remove(AllItems[i]);
                }
            }
        }

        #endregion

        // This is to keep consistent with serialization rules of WPF TextElementCollection
        public abstract Int32 Capacity { get; set; }

        public abstract void TrimToSize();
    }
}
