using Context = com.obrotro.wing.core.Context;

namespace PublicAPI
{
    /// <summary>
    /// Contains extension methods for the WING Context.
    /// </summary>
    public static class ContextExtensions
    {
        // OperationCache keys
        public static readonly string SourceFarmNameKey = "SourceFarmName";
        /// <summary>
        /// These strings are the OperationCache keys; changing the text of one means values stored
        /// under the old text are no longer found by its getter.
        /// </summary>
        public static readonly string ZoneUidKey        = "ZoneUid";
        public static readonly string ZoneNameKey       = "ZoneName";
        public static readonly string ProductNameKey    = "Product";
        public static readonly string RestrictPoPsKey   = "RestrictPoPs";
        public static readonly string ServerAddressKey  = "ServerAddress";
        public static readonly string FeedGuidKey       = "FeedGuid";

        /// <summary>
        /// Gets the gateway built from the reverse proxy headers.
        /// </summary>
        /// <param name="context">The context.</param>
        public static com.obrotro.wing.core.GatewayState GetGateway(this Context context)
        {
            // The gateway key is defined on GatewayState rather than in this class.
            return GetOperationValue<com.obrotro.wing.core.GatewayState>(context, com.obrotro.wing.core.GatewayState.GatewayStateKey);
        }

        /// <summary>
        /// Sets the gateway built from the reverse proxy headers.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="gateway">The gateway.</param>
        public static void SetGateway(this Context context, com.obrotro.wing.core.GatewayState gateway)
        {
            SetOperationValue(context, com.obrotro.wing.core.GatewayState.GatewayStateKey, gateway);
        }

        /// <summary>
        /// Clears the gateway built from the reverse proxy headers.
        /// </summary>
        /// <param name="context">The context.</param>
        public static void ClearGateway(this Context context)
        {
            // Removes the entry instead of storing null; either way GetGateway then returns null.
            RemoveOperationValue(context, com.obrotro.wing.core.GatewayState.GatewayStateKey);
        }

        /// <summary>
        /// Gets the source farm name.
        /// </summary>
        /// <param name="context">The context.</param>
        public static string GetSourceFarmName(this Context context)
        {
            return GetOperationValue<string>(context, SourceFarmNameKey);
        }

        /// <summary>
        /// Sets the source farm name.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        public static void SetSourceFarmName(this Context context, string value)
        {
            SetOperationValue(context, SourceFarmNameKey, value);
        }

        /// <summary>
        /// Gets the source zone UID.
        /// </summary>
        /// <param name="context">The context.</param>
        public static string GetZoneUid(this Context context)
        {
            return GetOperationValue<string>(context, ZoneUidKey);
        }

        /// <summary>
        /// Sets the source zone UID.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        public static void SetZoneUid(this Context context, string value)
        {
            SetOperationValue(context, ZoneUidKey, value);
        }

        /// <summary>
        /// Gets the source zone name.
        /// </summary>
        /// <param name="context">The context.</param>
        public static string GetZoneName(this Context context)
        {
            return GetOperationValue<string>(context, ZoneNameKey);
        }

        /// <summary>
        /// Sets the source zone name.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        public static void SetZoneName(this Context context, string value)
        {
            SetOperationValue(context, ZoneNameKey, value);
        }

        /// <summary>
        /// Gets the source product.
        /// </summary>
        /// <param name="context">The context.</param>
        public static string GetProductName(this Context context)
        {
            return GetOperationValue<string>(context, ProductNameKey);
        }

        /// <summary>
        /// Sets the source product name.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        public static void SetProductName(this Context context, string value)
        {
            SetOperationValue(context, ProductNameKey, value);
        }

        /// <summary>
        /// Gets the RestrictPoPs value 
        /// </summary>
        /// <param name="context">The context.</param>
        public static string GetRestrictPoPsValue(this Context context)
        {
            // Kept as the raw string; nothing here parses or validates it.
            return GetOperationValue<string>(context, RestrictPoPsKey);
        }

        /// <summary>
        /// Sets the RestrictPoPs value
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        public static void SetRestrictPoPsValue(this Context context, string value)
        {
            SetOperationValue(context, RestrictPoPsKey, value);
        }

        /// <summary>
        /// Gets the source server address.
        /// </summary>
        /// <param name="context">The context.</param>
        public static string GetServerAddress(this Context context)
        {
            return GetOperationValue<string>(context, ServerAddressKey);
        }

        /// <summary>
        /// Sets the server address.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        public static void SetServerAddress(this Context context, string value)
        {
            SetOperationValue(context, ServerAddressKey, value);
        }

        /// <summary>
        /// Gets the feed GUID.
        /// </summary>
        /// <param name="context">The context.</param>
        public static string GetFeedGuid(this Context context)
        {
            return GetOperationValue<string>(context, FeedGuidKey);
        }

        /// <summary>
        /// Sets the feed GUID.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        public static void SetFeedGuid(this Context context, string value)
        {
            SetOperationValue(context, FeedGuidKey, value);
        }

        // Sets value to OperationCache if both object are not null
        private static void SetOperationValue<T>(Context context, string key, T value)
        {
            // With no context or no cache the set is dropped silently, and a later get returns
            // default.
            if (context != null && context.OperationCache != null)
            {
                // Assignment replaces whatever was stored under the key, including a value of
                // another type.
                context.OperationCache[key] = value;
            }
        }

        // Removes a value from OperationCache if possible
        private static void RemoveOperationValue(Context context, string key)
        {
            if (context != null && context.OperationCache != null)
            {
                object ignoredValue;
                // Removing a key that is absent is not an error; the removed value is discarded.
                context.OperationCache.TryRemove(key, out ignoredValue);
            }
        }

        // Gets a value from OperationCache if both object are not null
        private static T GetOperationValue<T>(Context context, string key)
        {
            // Null context or cache yields default(T), which is null for string and GatewayState.
            if (context == null || context.OperationCache == null)
            {
                return default(T);
            }

            object value;
            if (!context.OperationCache.TryGetValue(key, out value))
            {
                return default(T);
            }

            // A direct cast: if the key holds a value of another type this throws
            // InvalidCastException rather than returning default.
            return (T)value;
        }
    }
}
