using System;
using System.ComponentModel;

namespace Obrotro.Console.Common.StateManagement
{
	/// <summary>
	/// Provides editing functionality, and the ability to create an actionable object corresponding to changes made through the
	/// editing functionality.
	/// </summary>
	public interface ICommitableObject : IEditableObject
	{
		/// <summary>
		/// Gets whether or not this entity has been edited since the last 'endedit'
		/// </summary>
		bool IsStale { get; }

		/// <summary>
		/// Occurs when the edit is ended.
		/// </summary>
		event EventHandler EditEnded;

		/// <summary>
		/// Retrieves an object that can be passed to an operation, or null, if nothing to update
		/// </summary>
		/// <returns>The updated value</returns>
		object GetUpdatedValue();
	}
}
