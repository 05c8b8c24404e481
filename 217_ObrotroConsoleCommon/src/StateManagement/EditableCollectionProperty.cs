using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Obrotro.Console.Common.StateManagement
{
	/// <summary>
	/// This class is used as a property of objects whose values are collections of type <typeparamref name="TItemType"/>.
	/// Before calling commit or discard changes, consumers may change the value of this object using the <see cref="SetValue"/> method, and 
	/// before calling commit or discard they may retrieve either the base value or the editable value using the <see cref="GetValue"/> method.
	/// Once they call commit changes the value that would be returned from <see cref="GetValue"/> using the <see cref="PropertyValueType.Base"/> argument
	/// will be equal to the editable value
	/// </summary>
	public class EditableCollectionProperty<TItemType>
	{
		/// <summary>
		/// The base collection is only ever replaced, never changed in place; AddedItems and
		/// RemovedItems are measured against it.
		/// </summary>
		private ObservableCollection<TItemType> _baseCollection = new ObservableCollection<TItemType>();
		private ObservableCollection<TItemType> _editableCollection = new ObservableCollection<TItemType>();
		/// <summary>
		/// Sets, so a value repeated in the collection is counted once, and a change that only
		/// alters how many copies there are is not seen as added or removed.
		/// </summary>
		private readonly HashSet<TItemType> _addedItems = new HashSet<TItemType>();
		private readonly HashSet<TItemType> _removedItems = new HashSet<TItemType>();
		/// <summary>
		/// False until the editable collection has been copied from the base; GetValue(Editable)
		/// makes the copy on first use.
		/// </summary>
		private bool _editableValueCreated;

		/// <summary>
		/// The items added since commit and discard were last called
		/// </summary>
		public IEnumerable<TItemType> AddedItems
		{
			get
			{
				return _addedItems;
			}
		}

		/// <summary>
		/// The items removed since commit or discard were last called
		/// </summary>
		public IEnumerable<TItemType> RemovedItems
		{
			get
			{
				return _removedItems;
			}
		}

		private event EventHandler<EventArgs> _changesCommitted;

		/// <summary>
		/// Event raised when <see cref="CommitChanges"/> is called
		/// </summary>
		public event EventHandler<EventArgs> ChangesCommitted
		{
			add
			{
				_changesCommitted += value;
			}
			remove
			{
				_changesCommitted -= value;
			}
		}

		/// <summary>
		/// Indicates whether or not the base value of this property differs from the editable value
		/// </summary>
		public bool IsStale
		{
			get
			{
				// Only membership is compared, so reordering the editable collection leaves the
				// property not stale.
				return AddedItems.Count() != 0 || RemovedItems.Count() != 0;
			}
		}

		/// <summary>
		/// Commits the changes made after the last commit (Or last discard, or initial value retrieval, whichever is most recent)
		/// After calling this method, the value retrieved from <see cref="GetValue"/> using <see cref="PropertyValueType.Base"/> will be
		/// equal to the value obtained from calling <see cref="GetValue"/> using <see cref="PropertyValueType.Editable"/> directly before calling this method
		/// </summary>
		public void CommitChanges()
		{
			// Copies rather than shares the editable collection, so later edits to it do not
			// change the committed value.
			_baseCollection = new ObservableCollection<TItemType>(_editableCollection);
			_addedItems.Clear();
			_removedItems.Clear();
			// The next GetValue(Editable) returns a fresh copy of the new base rather than the
			// collection the caller has been editing.
			_editableValueCreated = false;
			OnChangesCommitted(EventArgs.Empty);
		}
		
		/// <summary>
		/// Discards the changes made after the last commit (Or last discard, or initial value retrieval, whichever is most recent)
		/// After calling this method, the value retrieved from <see cref="GetValue"/> using <see cref="PropertyValueType.Editable"/> will be
		/// equal to the value returned when calling <see cref="GetValue"/> using <see cref="PropertyValueType.Base"/>
		/// </summary>
		public void DiscardChanges()
		{
			// Unhooked before the swap so edits to the old editable collection no longer change
			// the added and removed sets.
			_editableCollection.CollectionChanged -= editableCollectionCollectionChanged;
			// Both fields now refer to the same collection, with no handler attached, until the
			// next GetValue(Editable) replaces it with a copy.
			_editableCollection = _baseCollection;
			_addedItems.Clear();
			_removedItems.Clear();
			_editableValueCreated = false;
		}

		/// <summary>
		/// Gets the collection corresponding to a specific type
		/// </summary>
		/// <returns>Either the editable or base value</returns>
		public ObservableCollection<TItemType> GetValue(PropertyValueType propertyValueType)
		{
			if (propertyValueType == PropertyValueType.Editable && !_editableValueCreated)
			{
				PrepareEditableCollection();
			}
			return (propertyValueType == PropertyValueType.Editable) ? _editableCollection : _baseCollection;
		}

		/// <summary>
		/// Sets the value of this property for the value type specified
		/// </summary>
		/// <param name="value">The value to set this to</param>
		/// <param name="propertyType">Whether or not to set the editable or base value</param>
		public void SetValue(IEnumerable<TItemType> value, PropertyValueType propertyType)
		{
			_editableCollection.CollectionChanged -= editableCollectionCollectionChanged;
			// The new collection is hooked up before the base check, so with Base both values
			// start equal but remain separate objects.
			_editableCollection = new ObservableCollection<TItemType>(value);
			_editableCollection.CollectionChanged += editableCollectionCollectionChanged;
			if (propertyType == PropertyValueType.Base)
			{
				_baseCollection = new ObservableCollection<TItemType>(value);
				_addedItems.Clear();
				_removedItems.Clear();
				return;
			}
			// Marks the supplied value as the working copy, so GetValue(Editable) returns it
			// instead of copying the base over it.
			_editableValueCreated = true;
			SyncAddedRemovedItems();
		}

		private void SyncAddedRemovedItems()
		{
			// Rebuilt in full on every change, so each collection event costs time in proportion
			// to both collection sizes.
			_addedItems.Clear();
			_removedItems.Clear();

			var baseSet = new HashSet<TItemType>(_baseCollection);
			var editableSet = new HashSet<TItemType>(_editableCollection);
			foreach (var item in _editableCollection)
			{
				if (!baseSet.Contains(item))
				{
					_addedItems.Add(item);
				}
			}

			foreach (var item in _baseCollection)
			{
				if (!editableSet.Contains(item))
				{
					_removedItems.Add(item);
				}
			}
		}

		private void editableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SyncAddedRemovedItems();
		}

		private void PrepareEditableCollection()
		{
			_editableCollection.CollectionChanged -= editableCollectionCollectionChanged;
			// The copy keeps the base collection intact while the caller edits; for base {a, b},
			// adding c gives AddedItems {c}.
			_editableCollection = new ObservableCollection<TItemType>(_baseCollection);
			_editableCollection.CollectionChanged += editableCollectionCollectionChanged;
			_editableValueCreated = true;
		}

		private void OnChangesCommitted(EventArgs e)
		{
			if (_changesCommitted != null)
			{
				_changesCommitted(this, e);
			}
		}
	}
}
