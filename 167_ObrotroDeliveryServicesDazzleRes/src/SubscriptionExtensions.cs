/*
 * Typed accessors for subscription values stored in a ResourceDto through its indexer under fixed
 * string keys. Each getter casts the stored object to the type produced by the matching handler in
 * BaseSubscriptionXmlComponent, and each setter writes under the same key. HasSubscriptionDetails
 * combines four of the getters to test whether a resource carries a complete subscription.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    public static class SubscriptionExtensions
    {
        /// <summary>
        /// These strings serve both as indexer keys here and as the element and property names
        /// registered in BaseSubscriptionXmlComponent, so renaming one also renames its XML
        /// element.
        /// </summary>
        public static readonly string SubscriptionActionsElement = "subscriptionactions";

        public static readonly string SubscriptionStatusElement = "subscriptionstatus";

        public static readonly string SubscriptionIdElement = "subscriptionid";

        public static readonly string SubscriptionDataElement = "subscriptiondata";

        public static readonly string SubscriptionQuestionUrlElement = "subscriptionquestionurl";

        public static readonly string SubscriptionReasonTextElement = "subscriptionreasontext";

        public static readonly string SubscriptionResponseReasonElement = "subscriptionresponsereason";
        
        public static SubscriptionActionsDto GetSubscriptionActions(this ResourceDto resourceDto)
        {
            // This is a plain reference cast: a stored null comes back as null, and a stored
            // object of another type makes the cast throw InvalidCastException.
            return (SubscriptionActionsDto)resourceDto[SubscriptionActionsElement];
        }

        public static void SetSubscriptionActions(this ResourceDto resourceDto, SubscriptionActionsDto value)
        {
            resourceDto[SubscriptionActionsElement] = value;
        }

        public static SubscriptionStatusDto? GetSubscriptionStatus(this ResourceDto resourceDto)
        {
            // Unboxes to the nullable enum, so a stored null gives null rather than Unsubscribed.
            return (SubscriptionStatusDto?)resourceDto[SubscriptionStatusElement];
        }

        public static void SetSubscriptionStatus(this ResourceDto resourceDto, SubscriptionStatusDto? value)
        {
            // A null argument boxes to null, so clearing the status stores null under the key.
            resourceDto[SubscriptionStatusElement] = value;
        }

        public static string GetSubscriptionId(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SubscriptionIdElement];
        }

        public static void SetSubscriptionId(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionIdElement] = value;
        }

        public static SubscriptionPropertiesDto GetSubscriptionData(this ResourceDto resourceDto)
        {
            return (SubscriptionPropertiesDto)resourceDto[SubscriptionDataElement];
        }

        public static void SetSubscriptionData(this ResourceDto resourceDto, SubscriptionPropertiesDto value)
        {
            resourceDto[SubscriptionDataElement] = value;
        }

        /// <summary>
        /// All four values must be non-null, and they are tested in order, stopping at the first
        /// null. The question URL, reason text and response reason are not checked. For example, a
        /// resource with data, id and actions but no status gives false.
        /// </summary>
        public static bool HasSubscriptionDetails(this ResourceDto resourceDto)
        {
            return resourceDto.GetSubscriptionData() != null &&
                   resourceDto.GetSubscriptionId() != null &&
                   resourceDto.GetSubscriptionActions() != null &&
                   resourceDto.GetSubscriptionStatus() != null;
        }

        public static string GetSubscriptionQuestionUrl(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SubscriptionQuestionUrlElement];
        }

        public static void SetSubscriptionQuestionUrl(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionQuestionUrlElement] = value;
        }

        public static string GetSubscriptionReasonText(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SubscriptionReasonTextElement];
        }

        public static void SetSubscriptionReasonText(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionReasonTextElement] = value;
        }

        public static string GetSubscriptionResponseReason(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SubscriptionResponseReasonElement];
        }

        public static void SetSubscriptionResponseReason(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionResponseReasonElement] = value;
        }
    }
}
