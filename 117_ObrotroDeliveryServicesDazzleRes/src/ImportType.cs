/*
 * Declares a two-member enumeration that selects between a merge mode and a replace mode for an
 * import.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo
{
        public enum ImportType
        {
            /// <summary>
            /// Merge has the value 0, so an ImportType that is never assigned defaults to Merge.
            /// </summary>
            Merge,
            Replace
        }

}
