using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Obrotro.Console.Common.StateManagement
{
	/// <summary>
	/// Class providing utility methods to perform type checking
	/// for quickly collectively ending, canceling, or verifying  the updates of collections of ICommitableObject types objects
	/// </summary>
	public static class EditablePropertyUtil
	{
		//Static field storing the name of the ICommitableObject interface.
		private static readonly string CommitableInterfaceName = typeof(ICommitableObject).Name;

		//A cache of known published ICommitableObject types
		private static readonly Dictionary<Type, IEnumerable<PropertyInfo>> commitablesByType = new Dictionary<Type, IEnumerable<PropertyInfo>>();

		/// <summary>
		/// utility method that will examine an object instance, and return a dictionary of all of its published ICommitableObjects
		/// </summary>
		/// <param name="instance">The instance to retrieve changes for</param>
		/// <returns>The changes to the ICommitableObject properties of the instance</returns>
		public static IDictionary<string, string> GetEditablePropertyChanges(object instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}
			Type commitableType = instance.GetType();
			IEnumerable<PropertyInfo> props = RetrieveCommitableProperties(commitableType);

			Dictionary<string, string> changes = new Dictionary<string, string>();
			foreach (PropertyInfo prop in props)
			{
				// Each matching property must return a non-null value, otherwise the next call
				// throws NullReferenceException.
				ICommitableObject obj = (ICommitableObject)prop.GetValue(instance, null);
				// Fails with NullReferenceException when GetUpdatedValue returns null, which the
				// interface allows when there is nothing to update.
				changes.Add(prop.Name, obj.GetUpdatedValue().ToString());
			}

			return changes;
		}

		/// <summary>
		/// Utility method to perform an inter-instance ICommitableObject isStale check. returns whether or not at least one of the ICommitableObject values
		/// of 'commitableObject' is stale.   
		/// </summary>
		/// <param name="commitableObject">The object to perform the inter-instance ICommitableObject isStale check</param>
		/// <returns>At least one ICommitableObject difference.</returns>
		public static bool PerformIsStaleCheck(ICommitableObject commitableObject)
		{
			if (commitableObject == null)
			{
				throw new ArgumentNullException("commitableObject");
			}

			Type commitableType = commitableObject.GetType();
			IEnumerable<PropertyInfo> props = RetrieveCommitableProperties(commitableType);

			bool returnValue = false;

			foreach (PropertyInfo prop in props)
			{
				ICommitableObject obj = (ICommitableObject)prop.GetValue(commitableObject, null);
				// Stops at the first stale property; the remaining ones are not read.
				if (obj.IsStale)
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Utility method to perform an inter-instance ICommitableObject EndEdit. The utility call retrieves all publis ICommitableObjects on 'instance'
		/// and calls ICommitableObject.EndEdit on all of them.   
		/// </summary>
		/// <param name="instance">The object to perform the inter-instance ICommitableObject EndEdit operation on</param>
		public static void PerformEndEdit(object instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}
			Type commitableType = instance.GetType();
			IEnumerable<PropertyInfo> props = RetrieveCommitableProperties(commitableType);

			foreach (PropertyInfo prop in props)
			{
				ICommitableObject obj = (ICommitableObject)prop.GetValue(instance, null);
				obj.EndEdit();
			}
		}

		/// <summary>
		/// Utility method to perform an inter-instance ICommitableObject CancelEdit. The utility call retrieves all publis ICommitableObjects on 'instance'
		/// and calls ICommitableObject.CancelEdit on all of them.   
		/// </summary>
		/// <param name="instance">The object to perform the inter-instance ICommitableObject CancelEdit operation on</param>
		public static void PerformCancelEdit(object instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}
			Type commitableType = instance.GetType();
			IEnumerable<PropertyInfo> props = RetrieveCommitableProperties(commitableType);

			foreach (PropertyInfo prop in props)
			{
				ICommitableObject obj = (ICommitableObject)prop.GetValue(instance, null);
				obj.CancelEdit();
			}
		}

		//<summary>
		//utility method that will examine a type, and return a cache of all of its published ICommittableObjects
		//</summary>
		//<returns>The public properties corresponding to a commitable type</returns>
		private static IEnumerable<PropertyInfo> RetrieveCommitableProperties(Type commitableType)
		{
			IEnumerable<PropertyInfo> props;
			if (!commitablesByType.TryGetValue(commitableType, out props))
			{
				props =
					commitableType.GetProperties().Where(p => p.PropertyType.GetInterface(CommitableInterfaceName) != null);
				commitablesByType.Add(commitableType, props);
			}
			return props;
		}
	}
}
