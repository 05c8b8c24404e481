/*
 * Maps names of schema and example XML files to streams embedded in this assembly's manifest
 * resources. The string fields hold full manifest resource names: one group names the XSD schemas,
 * and the other groups name example XML documents sorted into invalid and valid sets. Every lookup
 * goes through GetResourceStream, and the two schema helpers only feed it their matching constant.
 * The caller owns each returned stream and should dispose it.
 */
using System.IO;


namespace Obrotro.DeliveryServices.DazzleResources.Schema
{
    /// <summary>
    /// Holds no state besides the names, so its members can be called in any order.
    /// </summary>
    public static class DazzleResourcesSchemaAccessor
    {
        /// <summary>
        /// Each string must match the embedded resource name exactly, including case, or the lookup
        /// finds nothing. The export schema has no helper method of its own, so pass its constant
        /// to GetResourceStream.
        /// </summary>
        public static readonly string SubscriptionsSchemaLocation = "Obrotro.DeliveryServices.DazzleResources.Schema.Schemas.Subscriptions.xsd";
        public static readonly string EndpointsSchemaLocation = "Obrotro.DeliveryServices.DazzleResources.Schema.Schemas.Endpoints.xsd";
        public static readonly string SubscriptionsExportSchemaLocation = "Obrotro.DeliveryServices.DazzleResources.Schema.Schemas.SubscriptionsExport.xsd";

        /// <summary>
        /// Example endpoint documents in the Invalid folder, each built around one missing, empty
        /// or badly formed id, protocol or url.
        /// </summary>
        public static readonly string EndpointWithEmptyId = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithEmptyId.xml";
        public static readonly string EndpointWithEmptyProtocol = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithEmptyProtocol.xml";
        public static readonly string EndpointWithEmptyUrl = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithEmptyUrl.xml";
        public static readonly string EndpointWithMalformedUrl = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithMalformedUrl.xml";
        public static readonly string EndpointWithoutAProtocol = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithoutAProtocol.xml";
        public static readonly string EndpointWithoutId = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithoutId.xml";
        public static readonly string EndpointWithoutProtocols = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithoutProtocols.xml";
        public static readonly string EndpointWithoutUrl = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithoutUrl.xml";
        public static readonly string EndpointWithRelativeUrl = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Invalid.EndpointWithRelativeUrl.xml";

        /// <summary>
        /// Valid endpoint examples that cover zero, one and several endpoints.
        /// </summary>
        public static readonly string MultipleEndpoints = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Valid.MultipleEndpoints.xml";
        public static readonly string SingleEndpoint = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Valid.SingleEndpoint.xml";
        public static readonly string NoEndpoints = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Endpoints.Valid.NoEndpoints.xml";

        /// <summary>
        /// Valid subscription examples. Look these up by the string value, because a field name
        /// does not always match its file name.
        /// </summary>
        public static readonly string SubscriptionEmptyExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionEmptyExample.xml";
        public static readonly string SubscriptionWithEntriesExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionWithEntriesExample.xml";
        public static readonly string SubscriptionWithEmptyEntriesExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionEmptyEntriesExample.xml";
        public static readonly string SubscriptionWithEmptyPropertyValuesExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionEmptyPropertyValuesExample.xml";
        public static readonly string SubscriptionPropertiesExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionPropertiesExample.xml";
        public static readonly string SubscriptionsExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionsExample.xml";
        public static readonly string SubscriptionUpdateExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionUpdateExample.xml";
        public static readonly string SubscriptionUpdateByIdExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionUpdateByIdExample.xml";
        public static readonly string SubscribeWithClientNameAndAddressEntriesExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscribeWithClientNameAndAddressEntriesExample.xml";
        public static readonly string SubscriptionResultExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionResultExample.xml";
        public static readonly string SubscriptionConflictExample = "Obrotro.DeliveryServices.DazzleResources.Schema.Examples.Subscription.Valid.SubscriptionConflictExample.xml";

        #region Accessor

        /// <summary>
        /// Reads from the assembly that contains this class, not from the caller's assembly, so the
        /// resource must be embedded here. GetManifestResourceStream returns null when no resource
        /// has that exact name, so check the result before reading it.
        /// </summary>
        public static Stream GetResourceStream(string location) {
            return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(location);
        }

        /// <summary>
        /// Opens the subscriptions XSD; the result is null if that resource is not embedded.
        /// </summary>
        public static Stream GetSubscriptionsSchemaStream() {
            return GetResourceStream(SubscriptionsSchemaLocation);
        }

        /// <summary>
        /// Opens the endpoints XSD through the same lookup, with the same null result when the
        /// resource is absent.
        /// </summary>
        public static Stream GetEndpointsSchemaStream() {
            return GetResourceStream(EndpointsSchemaLocation);
        }

        #endregion

    }
}
