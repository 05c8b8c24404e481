/*
 * Reads group-policy settings from the registry under one policy key, through a root key that
 * tests can replace. Load confirms that the Addresses subkey exists and throws a FaultException if
 * it does not. The instance it returns lists the numbered server addresses from that subkey. The
 * static getters read the default role, the WCF timeout and two feature toggles from the main key,
 * and each falls back to a fixed default. Only the timeout is cached, and ChangeBaseKey redirects
 * every read that follows.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Obrotro.Authentication.UserCredentialServices.RegistryWrapper;

namespace Obrotro.Authentication.UserCredentialServices
{
	/// <summary>
	/// Wrapper to manage reading group policy configuration.
	/// </summary>
    public class Configuration
	{
		public const string RegistryKey = @"Software\Policies\Obrotro\Authentication\UserCredentialService";
		public const string RegistryKeyAddresses = RegistryKey + @"\" + "Addresses";
		public const string MaxAddressesValue = "MaxAddresses";
		public const string AddressesPrefix = "Address";
        public const string DefaultRoleValue = "DefaultRole";
        public const string WcfTimeoutSecondsValue = "Timeout";
        public const string AssertionPluginFeatureToggle = "AssertionPluginFeature";
        public const string CloudFeatureToggle = "CloudFeature";
		
        /// <summary>
        /// Only the presence of the subkey is checked here; the returned object holds no state, so
        /// later reads see registry changes made after Load.
        /// </summary>
        static public Configuration Load()
		{
            // Check if the relevant GP Registry Key exists, or we've got no hope.
            using (var addresses = BaseKey.OpenSubKey(RegistryKeyAddresses))
			{
                if (addresses == null)
                {
                    FederatedAuthenticationServerFault fault = new FederatedAuthenticationServerFault
                    {
                        Reason = (int)FederatedAuthenticationServerFault.ReasonCode.NetworkError,
                        Details = "No User Credential Service configured.  Apply the \"Obrotro User Credential Service Group\" Policy Object"
                    };
                    // The FaultCode name is the numeric reason as text, so NetworkError gives "0".
                    throw new FaultException<FederatedAuthenticationServerFault>(fault, new FaultReason(fault.Details), new FaultCode(fault.Reason.ToString()));
                }
                addresses.Close();
				
				return new Configuration();
			}
		}

	    public static string GetDefaultRole()
	    {
	        using (var key = BaseKey.OpenSubKey(RegistryKey))
	        {
	            string defaultRole = null;
                if (key != null)
                {
                    defaultRole = (string)key.GetValue(DefaultRoleValue);
                    key.Close();
                }
	            // A missing key, a missing value or a whitespace-only value all give "default".
	            return !String.IsNullOrWhiteSpace(defaultRole) ? defaultRole : "default";
	        }
	    }
		
		/// <summary>
		/// Example: non-blank values Address1 and Address3 give keys 0 and 2, and Address0 maps to
		/// -1 and is dropped. Names are matched ignoring case, so address2 also counts, while
		/// values with blank data or other names are skipped.
		/// </summary>
		public Dictionary<int, string> GetUserCredentialServiceAddresses()
		{
            // This is all the addresses that have the registry key Address#, where # is some integer
            // > 1.  This is such that 1 is the primary UCS (0 is invalid under GP's)

			var results = new Dictionary<int, string>();

            using (var listOfKeys = BaseKey.OpenSubKey(RegistryKeyAddresses))
			{
                if (listOfKeys != null)
                {
                    foreach (var valueName in listOfKeys.GetValueNames())
                    {
                        // Check if it's got the right name for the thing
                        if (Regex.IsMatch(valueName, @"^" + AddressesPrefix + @"\d+", RegexOptions.IgnoreCase))
                        {
                            // Check that the Address value isn't just empty, or GP will barf
                            if (!String.IsNullOrWhiteSpace(listOfKeys.GetValue(valueName) as string))
                            {
                                var index = Int32.Parse(valueName.Remove(0, AddressesPrefix.Length)) - 1;
                                if (index >= 0)
                                {
                                    results.Add(index, listOfKeys.GetValue(valueName) as string);
                                }
                            }
                        }
                    }

                    listOfKeys.Close();
                }
			}

			return results;
		}

        private static readonly object TimeoutLock = new object();
        /// <summary>
        /// Stays null until the first call, then keeps its value for the life of the process, so
        /// later registry edits and base-key swaps do not change it.
        /// </summary>
        private static int? _wcfTimeoutSeconds;
	    public static int GetWcfTimeoutSeconds()
	    {
            lock (TimeoutLock)
            {
                if (!_wcfTimeoutSeconds.HasValue)
                {
                    // The default is set before the read, so any failure (a missing key, or a
                    // value that is not an integer) leaves 60 in the cache.
                    _wcfTimeoutSeconds = 60; // default
                    try
                    {
                        using (var key = BaseKey.OpenSubKey(RegistryKey))
                        {
                            if (key.GetValue(WcfTimeoutSecondsValue) != null)
                            {
                                _wcfTimeoutSeconds = (int)key.GetValue(WcfTimeoutSecondsValue);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Ignore...use to default
                    }
                }
                return _wcfTimeoutSeconds.Value;
            }
	    }

        public static bool IsAssertionPluginFeatureToggledOn()
        {
            bool isAssertionPluginFeatureToggledOn = true; // on by default
            try
            {
                using (var key = BaseKey.OpenSubKey(RegistryKey))
                {
                    var switchState = key == null ? null : key.GetValue(AssertionPluginFeatureToggle);
                    // A missing key or value compares "off" with null, which is unequal, so the
                    // feature stays on; only "off", in any letter case, turns it off.
                    isAssertionPluginFeatureToggledOn = !String.Equals("off", (string)switchState, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch (Exception)
            {
                // Ignore...use to default
            }
            return isAssertionPluginFeatureToggledOn;
        }

        public static bool IsCloudFeatureToggledOn()
        {
            bool isCloudFeatureToggledOn = false; // off by default
            try
            {
                using (var key = BaseKey.OpenSubKey(RegistryKey))
                {
                    var switchState = key.GetValue(CloudFeatureToggle);
                    // Only "on", in any letter case, enables the feature. A missing key makes
                    // GetValue fail on null, and the catch keeps false.
                    isCloudFeatureToggledOn = String.Equals("on", (string)switchState, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch (Exception)
            {
                // Ignore...use to default
            }
            return isCloudFeatureToggledOn;
        }

        /// <summary>
        /// Change the BaseKey to be a custom IRegistryKey
        /// This should only be used for TESTING
        /// </summary>
        public static void ChangeBaseKey(IRegistryKey inBaseKey)
        {
            // Passing null restores the machine registry root for all later reads.
            _baseKey = inBaseKey;
        }
        public static IRegistryKey BaseKey
        {
            get
            {
                // With no override, each access builds a new RegistryWrap and returns its
                // LocalMachine root; callers dispose only the subkeys they open from it.
                if (_baseKey == null)
                {
                    return new RegistryWrap().LocalMachine;
                }
                else
                {
                    return _baseKey;
                }
            }
        }
        private static IRegistryKey _baseKey;

    }
}
