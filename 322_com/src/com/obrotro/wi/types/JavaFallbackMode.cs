/*
 * Lists the three Java fallback modes as shared instances. Each registers under its lower-cased
 * name so that fromString can look it up case-insensitively.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wi.types
{
	public sealed class JavaFallbackMode
	{
		/// <summary>
		/// Must precede the instances, because static initializers run in text order and each
		/// constructor writes into this map.
		/// </summary>
		private static readonly Dictionary<string, JavaFallbackMode> ALL_INSTANCES = new Dictionary<string, JavaFallbackMode>();

		public static readonly JavaFallbackMode NONE = new JavaFallbackMode("None");
		public static readonly JavaFallbackMode AUTO = new JavaFallbackMode("Auto");
		public static readonly JavaFallbackMode MANUAL = new JavaFallbackMode("Manual");

		readonly string configString;

		private JavaFallbackMode(string configString)
		{
			this.configString = configString;
			ALL_INSTANCES[configString.ToLower()] = this;
		}

		public override string ToString()
		{
			return configString;
		}

		public override int GetHashCode()
		{
			return configString.GetHashCode();
		}

		public static JavaFallbackMode fromString(string str)
		{
			// str must be non-null, since ToLower is called on it; for example, "manual" gives
			// MANUAL.
			return ALL_INSTANCES.GetOrDefault(str.ToLower());
		}
	}
}
