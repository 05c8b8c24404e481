using System;

namespace Obrotro.Console.Common.StateManagement
{
	/// <summary>
	/// This class is used as a property of objects whose values must support the <see cref="System.ComponentModel.IEditableObject"/>. In this way, the consumers of this
	/// property may choose to either 'commit' or 'rollback' the changes made to this property after a set of operations.
	/// 
	/// For example, a user may wish to change several property values, then ultimately opt to either save the changes, or cancel the changes altogether and revert to the original settings.
	/// </summary>
	public class EditableProperty<TPropertyType> : ICommitableObject
	{
		private TPropertyType _value;
		/// <summary>
		/// Holds the working value; SetValue with Base overwrites it too, so both values start
		/// equal.
		/// </summary>
		private TPropertyType _editableValue;

		/// <summary>
		/// Called when the BeginEdit operation has been invoked
		/// </summary>
		public void BeginEdit()
		{
			// Starting an edit throws away any earlier unfinished edit and raises EditEnded.
			CancelEdit();
		}

		/// <summary>
		/// Discards the editable value. The editable value will be reset to the <see cref="BaseValue"/> property value
		/// </summary>
		public void CancelEdit()
		{
			_editableValue = _value;
			OnEndEdit();
		}

		/// <summary>
		/// Commits the changes made to the edit value. The <see cref="BaseValue"/> property value will now equal the editable value.
		/// </summary>
		public void EndEdit()
		{
			_value = _editableValue;
			OnEndEdit();
		}

		/// <summary>
		/// Indicates whether or not the base value of this property differs from the editable value
		/// </summary>
		public bool IsStale
		{
			get
			{
				// A null on either side reports not stale, even when the other value is set, so a
				// change to or from null is not detected.
				if (_value == null || _editableValue == null)
				{
					return false;
				}
				// Uses the value's own Equals, so reference types without an Equals override
				// compare by identity.
				return !_value.Equals(_editableValue);
			}
		}

		private event EventHandler _endEdit;

		/// <summary>
		/// Event raised when an edit is ended or canceled
		/// </summary>
		public event EventHandler EditEnded
		{
			add
			{
				_endEdit += value;
			}
			remove
			{
				_endEdit -= value;
			}
		}

		/// <summary>
		/// Returns the editable value by calling GetValue
		/// <see cref="GetValue"/>
		/// </summary>
		/// <returns>The editable value</returns>
		public object GetUpdatedValue()
		{
			return GetValue(PropertyValueType.Editable);
		}

		/// <summary>
		/// Gets the value corresponding to the specified property type
		/// </summary>
		/// <param name="valueType">The updated value type</param>
		/// <returns>The value corresponding to the value type specified</returns>
		public TPropertyType GetValue(PropertyValueType valueType)
		{
			var returnValue = (valueType == PropertyValueType.Base) ? _value : _editableValue;
			return returnValue;
		}

		/// <summary>
		/// Sets the value of this property for the value specified
		/// </summary>
		/// <param name="value">The value to use when setting the property of the type specified</param>
		/// <param name="valueType">The property to update</param>
		public void SetValue(TPropertyType value, PropertyValueType valueType)
		{
			if (valueType == PropertyValueType.Base)
			{
				// Setting the base also resets the working value, dropping any pending edit.
				_editableValue = _value = value;
				return;
			}
			_editableValue = value;
		}

		/// <summary>
		/// The value of the original value.
		/// </summary>
		public TPropertyType BaseValue
		{
			get
			{
				return GetValue(PropertyValueType.Base);
			}
		}

		/// <summary>
		/// Raises the <see cref="EditEnded"/> event
		/// </summary>
		protected virtual void OnEndEdit()
		{
			if (_endEdit != null)
			{
				_endEdit(this, EventArgs.Empty);
			}
		}
	}
}
