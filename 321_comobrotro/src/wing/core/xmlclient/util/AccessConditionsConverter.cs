/*
 * Flattens an AccessConditions into an ordered list of name/value pairs and emits that list as
 * either an NFuse or a MachineControlProtocol session context. Both public converters return null
 * for null input. Otherwise each builds one SessionContextAdaptor through the private helper and
 * reads it out through the matching getter. The two fixed product entries come first, then farm
 * name, farm id and session id, then one entry per condition.
 */
using System;

using System.Collections.Generic;

using com.obrotro.wing.types;

using NFuseProtocol;

namespace com.obrotro.wing.core.xmlclient.util
{
	/// <summary>
	/// Converts an <code>AccessConditions</code> object into the equivalent
	/// NFuse and MachineControl protocol entities.
	/// </summary>
	public static class AccessConditionsConverter
	{
		/// <summary>
		/// KEY_CONDITION is added once per condition, so one context can hold it many times or not
		/// at all.
		/// </summary>
		public static readonly String KEY_SESSION_PROD_TYPE = "Obrotro.SessionProductType";
		public static readonly String KEY_SESSION_PROD_VERSION = "Obrotro.SessionProductVersion";
		public static readonly String KEY_FARM_NAME = "Obrotro.FarmName";
		public static readonly String KEY_FARM_ID = "Obrotro.FarmID";
		public static readonly String KEY_SESSION_ID = "Obrotro.SessionID";
		public static readonly String KEY_CONDITION = "Obrotro.Condition";

		public static readonly String VAL_PROD_TYPE = "MSAM";
		public static readonly String VAL_PROD_VERSION = "1";

		/// <summary>
		/// Converts an AccessConditions into its equivalent NFuse type
		/// </summary>
		/// <param name="ac">The incoming AccessConditions</param>
		/// <returns>An NFuse TSessionContext type</returns>
		public static TSessionContext accessConditionsToNFuseSessionContext(AccessConditions ac)
		{
			if (ac == null)
			{
				return null;
			}

			var adaptor = accessConditionsToSessionContext(ac);
			var result = adaptor.getNFuseSessionContext();
			return result;
		}

		/// <summary>
		/// Converts an AccessConditions into its equivalent MachineControlProtocol type
		/// </summary>
		/// <param name="ac">The incoming AccessConditions</param>
		/// <returns>A MachineControlProtocol TSessionContext type</returns>

		public static MachineControlProtocol.TSessionContext accessConditionsToMachineControlSessionContext(AccessConditions ac)
		{
			if (ac == null)
			{
				return null;
			}

			var adaptor = accessConditionsToSessionContext(ac);
			var result = adaptor.getMachineControlSessionContext();
			return result;
		}

		private static SessionContextAdaptor accessConditionsToSessionContext(AccessConditions ac)
		{
			var result = new SessionContextAdaptor();

			result.addEntry(KEY_SESSION_PROD_TYPE, VAL_PROD_TYPE);
			result.addEntry(KEY_SESSION_PROD_VERSION, VAL_PROD_VERSION);

			// Values are added as they are, so a null FarmName, FarmId or SessionId still produces
			// an entry, just with a null value.
			result.addEntry(KEY_FARM_NAME, ac.FarmName);
			result.addEntry(KEY_FARM_ID, ac.FarmId);
			result.addEntry(KEY_SESSION_ID, ac.SessionId);

			var conditions = ac.Conditions;

			// A null Conditions collection adds no condition entries, the same as an empty one.
			if (conditions != null)
			{
				foreach (var condition in conditions)
				{
					result.addEntry(KEY_CONDITION, condition);
				}
			}

			return result;
		}

		/// <summary>
		/// Holds each pair as a two-element array, with the name at index 0 and the value at index
		/// 1, in insertion order. Both getters copy the pairs index for index into fresh arrays and
		/// never clear the list, so one adaptor can be read out in either protocol.
		/// </summary>
		private class SessionContextAdaptor
		{
			private readonly List<String[]> entries = new List<String[]>();

			public void addEntry(String name, String value)
			{
				entries.Add(new[] {name, value});
			}

			public TSessionContext getNFuseSessionContext()
			{
				var result = new TSessionContext();
				var tEntries = new TSessionContextEntry[entries.Count];
				for (var i = 0; i < entries.Count; i++)
				{
					var entry = entries[i];
					// Example: the five fixed entries plus two conditions give a seven-element
					// array, with the conditions at indexes 5 and 6.
					tEntries[i] = new TSessionContextEntry {name = entry[0], SessionContextEntry = entry[1]};
				}
				result.SessionContextEntry = tEntries;
				return result;
			}

			public MachineControlProtocol.TSessionContext getMachineControlSessionContext()
			{
				var result = new MachineControlProtocol.TSessionContext();
				var tEntries = new MachineControlProtocol.TSessionContextEntry[entries.Count];
				for (var i = 0; i < entries.Count; i++)
				{
					var entry = entries[i];
					tEntries[i] = new MachineControlProtocol.TSessionContextEntry {name = entry[0], SessionContextEntry = entry[1]};
				}
				result.SessionContextEntry = tEntries;
				return result;
			}
		}
	}
}
