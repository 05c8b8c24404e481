/*
 * Keeps two parallel lists for a content element: AllItems holds every dynamic wrapper in order,
 * and VisibleItems, the collection passed in by the owner, holds the inner content elements of
 * only the wrappers whose IsVisible is true, in the same relative order. The generic ICollection
 * members work on AllItems, while the non-generic IList and ICollection members work on
 * VisibleItems and turn visible positions into AllItems positions by walking AllItems and counting
 * visible wrappers. Each wrapper added to AllItems gets a VisibilityChanged handler that inserts
 * or removes its element in VisibleItems when it is shown or hidden. Additions are also reported
 * to the parent when it implements ISupportDynamicContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Collections;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support
{
    /// <summary>
    /// TDynamicElement exposes its wrapped TElementBase through InnerContentElement; VisibleItems
    /// stores TElement, so each inner element is cast to TElement when it is added there.
    /// </summary>
    public abstract class DynamicCollection<TElementBase, TElement, TElementCollection, TDynamicElement> :
        ICollection<TDynamicElement>, IList
        where TElementBase : FrameworkContentElement
        where TElement : TElementBase
        where TElementCollection : ICollection<TElement>
        where TDynamicElement : DependencyObject, IDynamicContent<TElementBase>, ISupportVisiblity
    {
        /// <summary>
        /// Chooses whether Parent is the owner itself or the owner's own Parent.
        /// </summary>
        private readonly Boolean _isOwnerParent;
        private readonly DependencyObject _owner;

        /// <summary>
        /// AllItems is created and its CollectionChanged handler hooked here, before anything is
        /// added, so every wrapper that enters it receives the visibility handler.
        /// </summary>
        internal DynamicCollection(DependencyObject owner, Boolean isOwnerParent, TElementCollection visibleCollection)
        {
            if (owner == null)
            {
                // Debugger.Break stops an attached debugger before the exception is thrown; the
                // other argument checks below follow the same pattern.
                Debugger.Break();
                throw new ArgumentNullException("owner");
            }

            _owner = owner;
            _isOwnerParent = isOwnerParent;
            VisibleItems = visibleCollection;
            AllItems = new ObservableCollection<TDynamicElement>();
            AllItems.CollectionChanged += AllItemsOnCollectionChanged;
        }


        protected ObservableCollection<TDynamicElement> AllItems { get; private set; }

        protected TElementCollection VisibleItems { get; private set; }

        protected DependencyObject Parent
        {
            get
            {
                if (_isOwnerParent)
                {
                    return _owner;
                }

                // When the owner is not its own parent it must be a FrameworkContentElement, or
                // this cast throws InvalidCastException.
                return ((FrameworkContentElement) _owner).Parent;
            }
        }

        /// <summary>
        /// Virtual so derived collections can check an item before AddCore, as TableItemsCollection
        /// does for wrappers that already have a Parent.
        /// </summary>
        public virtual void Add(TDynamicElement item)
        {
            if (item == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("item");
            }

            AddCore(item);
        }

        public Boolean Contains(TDynamicElement item)
        {
            if (item == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("item");
            }

            return AllItems.Contains(item);
        }

        public void CopyTo(TDynamicElement[] array, Int32 index)
        {
            if (index < 0)
            {
                Debugger.Break();
                throw new ArgumentException("Must be positive.", "index");
            }

            AllItems.CopyTo(array, index);
        }

        public IEnumerator<TDynamicElement> GetEnumerator()
        {
            return AllItems.GetEnumerator();
        }

        public Boolean Remove(TDynamicElement item)
        {
            if (item == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("item");
            }

            Boolean allItemsChanged = AllItems.Remove(item);

            // The element is taken out of VisibleItems only when the wrapper was really in
            // AllItems and is visible, since a hidden wrapper's element is not in VisibleItems.
            if (allItemsChanged && item.IsVisible)
            {
                VisibleItems.Remove((TElement) item.InnerContentElement);
            }

            return allItemsChanged;
        }

        /// <summary>
        /// Counts every wrapper, hidden ones included; the non-generic ICollection.Count below
        /// counts only the visible elements.
        /// </summary>
        public Int32 Count
        {
            get { return AllItems.Count; }
        }

        public Boolean IsReadOnly
        {
            get { return VisibleItems.IsReadOnly; }
        }

        public void Clear()
        {
            AllItems.Clear();
            VisibleItems.Clear();
        }

        #region IList, ICollection, IEnumerable Implementation

        Boolean ICollection.IsSynchronized
        {
            get { return ((ICollection) VisibleItems).IsSynchronized; }
        }

        Object ICollection.SyncRoot
        {
            get { return ((ICollection) VisibleItems).SyncRoot; }
        }

        void ICollection.CopyTo(Array array, Int32 index)
        {
            ((ICollection) VisibleItems).CopyTo(array, index);
        }

        Int32 ICollection.Count
        {
            get { return ((ICollection) VisibleItems).Count; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable) VisibleItems).GetEnumerator();
        }

        Boolean IList.IsFixedSize
        {
            get { return ((IList) VisibleItems).IsFixedSize; }
        }

        Object IList.this[Int32 index]
        {
            get { return ((IList) VisibleItems)[index]; }
            set { ((IList) VisibleItems)[index] = value; }
        }

        /// <summary>
        /// Goes through the virtual OnAdd; the number returned is the wrapper's position in
        /// AllItems, not in VisibleItems.
        /// </summary>
        Int32 IList.Add(Object value)
        {
            if (value == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("value");
            }

            Int32 allItemsIndex = OnAdd(value);

            return allItemsIndex;
        }

        Boolean IList.Contains(Object value)
        {
            if (value == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("value");
            }

            TDynamicElement item = value as TDynamicElement;

            if (item == null)
            {
                return false;
            }

            // Only VisibleItems is searched, so a hidden wrapper reports false.
            return ((IList) VisibleItems).Contains(item.InnerContentElement);
        }

        Int32 IList.IndexOf(Object value)
        {
            if (value == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("value");
            }

            TDynamicElement item = value as TDynamicElement;

            if (item == null)
            {
                return -1;
            }

            return ((IList) VisibleItems).IndexOf(value);
        }

        /// <summary>
        /// index is a position in VisibleItems; a bare TElement is first wrapped through
        /// DynamicContentActivator, and the matching AllItems position comes from
        /// FindAllItemsIndexFor. Example: with AllItems [A visible, B hidden, C visible], inserting
        /// at visible index 1 finds C at AllItems index 2, so the new element goes before C's
        /// element and the new wrapper before C.
        /// </summary>
        void IList.Insert(Int32 index, Object value)
        {
            if (value == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("value");
            }

            if (index < 0)
            {
                Debugger.Break();
                throw new ArgumentOutOfRangeException("index");
            }

            TDynamicElement item = value as TDynamicElement;

            if (item == null)
            {
                TElement baseElement = value as TElement;

                if (baseElement == null)
                {
                    Debugger.Break();
                    throw new InvalidOperationException(value.GetType().Name +
                                                        " is not a type of " + typeof (TDynamicElement).Name);
                }

                item = DynamicContentActivator.CreateInstance<TDynamicElement, TElement>(baseElement);

                if (item == null)
                {
                    Debugger.Break();
                    throw new InvalidOperationException("Cannot wrap " + value.GetType().Name +
                                                        " to a type of " + typeof (TDynamicElement).Name);
                }
            }

            Int32 allItemsIndex = FindAllItemsIndexFor(index);

            if (allItemsIndex == -1)
            {
                // Index is out of range of the visible items, just append it
                allItemsIndex = index;
            }

            ((IList) VisibleItems).Insert(index, item.InnerContentElement);
            AllItems.Insert(allItemsIndex, item);

            var supportDynamicContent = Parent as ISupportDynamicContent;

            if (supportDynamicContent != null)
            {
                supportDynamicContent.AddDynamicChild(item);
            }
        }

        void IList.Remove(Object value)
        {
            if (value == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("value");
            }

            TDynamicElement item = value as TDynamicElement;

            if (item == null)
            {
                return;
            }

            ((IList) VisibleItems).Remove(item.InnerContentElement);
            AllItems.Remove(item);
        }

        void IList.RemoveAt(Int32 index)
        {
            if (index < 0)
            {
                Debugger.Break();
                throw new ArgumentOutOfRangeException("index");
            }

            Int32 allItemsIndex = FindAllItemsIndexFor(index);

            if (allItemsIndex > -1 /*Range check of VisibleCollection prevents/validates AllItems range*/)
            {
                ((IList) VisibleItems).RemoveAt(index);
                AllItems.RemoveAt(allItemsIndex);
            }
        }

        #endregion

        /// <summary>
        /// Accepts only wrappers; unlike IList.Insert it does not wrap a bare TElement, and it
        /// throws InvalidOperationException for one.
        /// </summary>
        protected virtual Int32 OnAdd(Object value)
        {
            if (value == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("value");
            }

            TDynamicElement item = value as TDynamicElement;

            if (item == null)
            {
                Debugger.Break();
                throw new InvalidOperationException("Is not a type of " + typeof (TDynamicElement).Name);
            }

            Int32 allItemsIndex = AddCore(item);

            return allItemsIndex;
        }

        /// <summary>
        /// Returns the wrapper's AllItems index; appending to AllItems raises CollectionChanged,
        /// which attaches the visibility handler, and after that the parent is told about the new
        /// child.
        /// </summary>
        protected Int32 AddCore(TDynamicElement item)
        {
            if (item.IsVisible)
            {
                /*
                    do not use var here,
                    it will dynamically use the overload of .Add(Object) for IList
                */
                TElementCollection visibleItems = VisibleItems;
                visibleItems.Add((TElement) item.InnerContentElement);
            }

            Int32 allItemsIndex = ((IList) AllItems).Add(item);
            var owner = Parent as ISupportDynamicContent;

            if (owner != null)
            {
                owner.AddDynamicChild(item);
            }

            return allItemsIndex;
        }

        /// <summary>
        /// One callback subscribes added wrappers to VisibilityChanged and the other unsubscribes
        /// removed ones.
        /// </summary>
        private void AllItemsOnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs args)
        {
            OnCollectionChangedHelper.OnCollectionChanged<TDynamicElement>(args, null,
                (state, newItem, newIndex) => { newItem.VisibilityChanged += OnIsVisibleChanged; },
                (state, oldItem, oldIndex) => { oldItem.VisibilityChanged -= OnIsVisibleChanged; });
        }

        private void OnIsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs args)
        {
            TDynamicElement item = (TDynamicElement) sender;
            UpdateInnerContentElementVisiblity(item);
        }

        private void UpdateInnerContentElementVisiblity(TDynamicElement item)
        {
            Int32 allItemsIndex;
            Int32 visibleIndex;

            // FindIndexFor leaves visibleIndex at one less than the number of visible wrappers
            // before the item, without counting the item itself, so the result is the same whether
            // the item has just become visible or hidden.
            if (!FindIndexFor(item, out allItemsIndex, out visibleIndex))
            {
                Debugger.Break();
                throw new InvalidOperationException("Internal consistancy error.");
            }

            // After the increment, visibleIndex is where the item's element sits or belongs in
            // VisibleItems. Example: for AllItems [A visible, B changing, C visible] the lookup
            // gives -1, then 0 after A, and 1 here; if B is now visible its element is inserted at
            // 1 before C's, and if hidden the element at 1 is removed.
            visibleIndex++;

            if (item.IsVisible)
            {
                if (visibleIndex < VisibleItems.Count)
                {
                    ((IList) VisibleItems).Insert(visibleIndex, item.InnerContentElement);
                }
                else
                {
                    ((IList) VisibleItems).Add(item.InnerContentElement);
                }

                IntegrityCheck(item, visibleIndex);
            }
            else
            {
                ((IList) VisibleItems).RemoveAt(visibleIndex);
            }
        }

        /// <summary>
        /// Walks AllItems counting visible wrappers until the visibleIndex-th one is reached,
        /// checking each against VisibleItems on the way, and returns its AllItems position; -1
        /// means there are not that many visible wrappers. Example: for [A visible, B hidden, C
        /// visible], visibleIndex 1 returns 2 and visibleIndex 2 returns -1.
        /// </summary>
        private Int32 FindAllItemsIndexFor(Int32 visibleIndex)
        {
            Int32 curVisibleIndex = -1;
            Int32 curAllItemsIndex = -1;

            Int32 upperBounds = AllItems.Count - 1;

            while (curVisibleIndex < visibleIndex && curAllItemsIndex < upperBounds)
            {
                curAllItemsIndex++;
                TDynamicElement item = AllItems[curAllItemsIndex];

                if (item.IsVisible)
                {
                    curVisibleIndex++;
                    IntegrityCheck(item, curVisibleIndex);
                }
            }

            if (curVisibleIndex == visibleIndex)
            {
                // We found our location
                return curAllItemsIndex;
            }

            // The visibleIndex is out of range for the visible collection
            return -1;
        }

        /// <summary>
        /// Counts visible wrappers from 0 through allItemsIndex inclusive and returns that count
        /// minus one, the VisibleItems position of the last visible wrapper at or before
        /// allItemsIndex; -1 when there is none or allItemsIndex is past the end. Example: for [A
        /// visible, B hidden, C visible], index 1 gives 0 and index 2 gives 1.
        /// </summary>
        protected Int32 FindVisibleCollectionIndexFor(Int32 allItemsIndex)
        {
            Int32 visibleIndex = -1;

            if (allItemsIndex < AllItems.Count)
            {
                for (var i = 0; i <= allItemsIndex; i++)
                {
                    TDynamicElement item = AllItems[i];

                    if (item.IsVisible)
                    {
                        visibleIndex++;
                        IntegrityCheck(item, visibleIndex);
                    }
                }
            }

            return visibleIndex;
        }

        /// <summary>
        /// Matches by reference; on success itemIndex is the AllItems position and visibleIndex is
        /// the count of visible wrappers before it minus one, and on failure itemIndex ends equal
        /// to Count.
        /// </summary>
        protected Boolean FindIndexFor(TDynamicElement lookupItem, out Int32 itemIndex, out Int32 visibleIndex)
        {
            Int32 upperBounds = AllItems.Count;
            visibleIndex = -1;

            for (itemIndex = 0; itemIndex < upperBounds; itemIndex++)
            {
                TDynamicElement item = AllItems[itemIndex];

                if (Object.ReferenceEquals(item, lookupItem))
                {
                    return true;
                }

                if (item.IsVisible)
                {
                    visibleIndex++;
                }
            }

            return false;
        }

        /// <summary>
        /// Conditional("DEBUG") drops every call to this method from builds without DEBUG defined;
        /// it checks each visible wrapper against VisibleItems in order.
        /// </summary>
        [Conditional("DEBUG")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "visibleIndex")]
        protected void FullIntegrityCheck()
        {
            Int32 visibleIndex = -1;

            foreach (TDynamicElement item in AllItems)
            {
                if (item.IsVisible)
                {
                    visibleIndex++;
                    IntegrityCheck(item, visibleIndex);
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "appliedElement")]
        protected void IntegrityCheck(TDynamicElement item, Int32 visibleIndex)
        {
            // Enforces the invariant that the visibleIndex-th visible wrapper's inner element is
            // the very object at that position in VisibleItems; a mismatch throws
            // InvalidOperationException.
            TElementBase expected = item.InnerContentElement;

            Object applied = ((IList) VisibleItems)[visibleIndex];

            if (!ReferenceEquals(expected, applied))
            {
                Debugger.Break();
                throw new InvalidOperationException("Internal consistancy error.");
            }
        }
    }
}
