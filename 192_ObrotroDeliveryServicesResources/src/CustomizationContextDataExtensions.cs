using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Web;

using com.obrotro.wing.core;

using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
using Obrotro.DeliveryServices.Web.Helpers;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    ///<summary>Utility methods for CustomizationContextData.InternalStatus</summary>
    public static class CustomizationContextDataExtensions
    {
        // 'given' namespace to avoid collisions with Wing classes, do not use type names for these keys
        private const string CustomizationContextDataKey = "CustomizationContextData";
        private const string AvailableFarmsKey = "AvailableFarms";
        private const string FilteredOutServersKey = "FilteredOutServers";

        /// <returns>current context, possibly null if not executing a WI request</returns>
        public static CustomizationContextData GetCurrentContextOrNull()
        {
            // Outside an HTTP request there is no Items bag, so null is returned instead of
            // throwing.
            HttpContextBase httpContext = HttpContextBaseUtilities.Current;
            if (httpContext == null)
            {
                return null;
            }

            // Null when InitializeForRequest has not run for this request. Any other type stored
            // under this key would throw InvalidCastException here.
            CustomizationContextData ret = (CustomizationContextData)httpContext.Items[CustomizationContextDataKey];
            return ret;
        }

        ///<returns>current context</returns>
        ///<exception>if there is no current context</exception>
        public static CustomizationContextData GetCurrentContext()
        {
            CustomizationContextData ret = GetCurrentContextOrNull();
            if (ret == null)
            {
                // The misuse is traced as well as thrown, so it appears in the StoreCustomization
                // trace.
                Tracer.WriteError("Attempted to use uninitialized customization context");
                throw new System.InvalidOperationException("Attempted to use uninitialized customization context");
            }

            return ret;
        }

        ///<summary>set current context</summary>
        public static void SetAsCurrentContext(this CustomizationContextData @this)
        {
            // Stored in HttpContext.Items, so each request sees only its own context. A second
            // call in the same request replaces the first.
            HttpContextBaseUtilities.Current.Items[CustomizationContextDataKey] = @this;
        }

        ///<summary>set available farms data</summary>
        public static void SetAvailableFarms(this CustomizationContextData @this, Dictionary<string, ISource> availableFarms)
        {
            // Replaces any dictionary that GetAvailableFarms created earlier. Callers still
            // holding the old instance won't see the new data.
            GetDict(@this)[AvailableFarmsKey] = availableFarms;
        }

        /// <returns>available farms data, possibly empty</returns>
        public static Dictionary<string, ISource> GetAvailableFarms(this CustomizationContextData @this)
        {
            return GetValueOrCreate<Dictionary<string, ISource>>(@this, AvailableFarmsKey);
        }

        /// <summary>
        /// filtering data should only be set just before farm query serial number is issued
        /// because the list of servers in a farm could change over time
        /// </summary>
        public static bool IsFilteredOut(this CustomizationContextData @this, string farmName, string serverName)
        {
            // Reads without inserting, so checking a server never adds an empty filter entry. A
            // missing key means no filtering, and every server is allowed.
            Dictionary<string, List<string>> filteredData = GetValueOrDefault<Dictionary<string, List<string>>>(@this, FilteredOutServersKey);
            if (filteredData == null)
            {
                return false;
            }

            if (!filteredData.TryGetValue(farmName, out List<string> serversInFarm))
            {
                return false;
            }

            // List.Contains compares server names with string equality, so case matters. The farm
            // lookup above uses whatever comparer the stored dictionary was built with.
            return serversInFarm.Contains(serverName);
        }

        ///<summary>set server filtering data</summary>
        public static void SetFilteredOutServers(this CustomizationContextData @this, Dictionary<string, List<string>> filteredOutServers)
        {
            GetDict(@this)[FilteredOutServersKey] = filteredOutServers;
        }

        /// <returns>server filtering data, possibly empty</returns>
        public static Dictionary<string, List<string>> GetFilteredOutServers(this CustomizationContextData @this)
        {
            return GetValueOrCreate<Dictionary<string, List<string>>>(@this, FilteredOutServersKey);
        }

        //
        // Internal functions
        //

        private static ConcurrentDictionary<string, object> GetDict(CustomizationContextData context)
        {
            // avoid copying the dictionary for each access
            return (ConcurrentDictionary<string, object>)context.InternalStatus;
        }

        /// <returns>a value already stored in internal state or a newly created one if needed</returns>
        private static T GetValueOrCreate<T>(this CustomizationContextData @this, string key) where T : class, new()
        {
            ConcurrentDictionary<string, object> dict = GetDict(@this);
            // Under concurrent callers the factory may run more than once, but only one instance
            // is stored and returned to all. The cast throws if another type was stored under the
            // key.
            return (T)dict.GetOrAdd(key, _ => new T());
        }

        /// <returns>a value already stored in internal state or null</returns>
        private static T GetValueOrDefault<T>(this CustomizationContextData @this, string key) where T : class
        {
            ConcurrentDictionary<string, object> dict = GetDict(@this);
            // 'as T' yields null for a stored value of another type, so a mismatch reads as "not
            // set" rather than throwing.
            return dict.TryGetValue(key, out object outputValue) ? outputValue as T : null;
        }

        // Static members
        private static readonly Diagnostics.Tracer Tracer = ModifierTrace.Tracer;
    }
}
