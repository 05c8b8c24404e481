/*
 * Describes how subscription values on a resource map to XML. GetElementHandlers returns seven
 * element entries and GetAttributeHandlers returns one attribute entry, all in the subscriptions
 * namespace. Each element entry uses one SubscriptionExtensions key as both ElementName and
 * PropertyName, so a handler works under the same key that the extension getters read through the
 * ResourceDto indexer. The value handler chosen for a key goes with the type its getter casts to:
 * DTO handlers for actions, status and data, and string handlers for the other four. The status
 * attribute pairs with SubscriptionAttributeExtensions in the same way.
 */
using System.Collections.Generic;

using Obrotro.DeliveryServices.ResourcesCommon.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls.
    /// </summary>
    public class BaseSubscriptionXmlComponent : IXmlComponent
    {
        /// <summary>
        /// Builds a new list and new handler objects on every call, so a caller can add to or
        /// reorder the result without affecting later calls.
        /// </summary>
        public List<ElementHandlerInfo> GetElementHandlers()
        {
            #region XML Element Map

            // The namespace is written out as a literal in every entry and has the same value as
            // Constants.DazzleSubscriptionsNamespace, so a change to that URI must be repeated in
            // each entry here.
            return new List<ElementHandlerInfo>
            {
                new ElementHandlerInfo {
                    // Each DtoValueHandler gets the same namespace and element name as its entry,
                    // and its type argument matches the cast in the related getter, such as
                    // SubscriptionActionsDto for GetSubscriptionActions; change both together.
                    ElementName = SubscriptionExtensions.SubscriptionActionsElement,
                    NameSpace    = "http://obrotro.com/delivery-services/2-0/subscriptions",
                    PropertyName = SubscriptionExtensions.SubscriptionActionsElement,
                    ValueHandler = new DtoValueHandler<SubscriptionActionsDto>("http://obrotro.com/delivery-services/2-0/subscriptions",
                                                                               SubscriptionExtensions.SubscriptionActionsElement)
                },
                new ElementHandlerInfo {
                    ElementName = SubscriptionExtensions.SubscriptionStatusElement,
                    NameSpace    = "http://obrotro.com/delivery-services/2-0/subscriptions",
                    PropertyName = SubscriptionExtensions.SubscriptionStatusElement,
                    ValueHandler = new DtoValueHandler<SubscriptionStatusDto>("http://obrotro.com/delivery-services/2-0/subscriptions",
                                                                              SubscriptionExtensions.SubscriptionStatusElement)
                },
                new ElementHandlerInfo {
                    ElementName = SubscriptionExtensions.SubscriptionIdElement,
                    NameSpace    = "http://obrotro.com/delivery-services/2-0/subscriptions",
                    PropertyName = SubscriptionExtensions.SubscriptionIdElement,
                    ValueHandler = new StringValueHandler {
                        Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                        ElementName = SubscriptionExtensions.SubscriptionIdElement
                    }
                },
                new ElementHandlerInfo {
                    ElementName = SubscriptionExtensions.SubscriptionDataElement,
                    NameSpace    = "http://obrotro.com/delivery-services/2-0/subscriptions",
                    PropertyName = SubscriptionExtensions.SubscriptionDataElement,
                    ValueHandler = new DtoValueHandler<SubscriptionPropertiesDto>("http://obrotro.com/delivery-services/2-0/subscriptions",
                                                                                  SubscriptionExtensions.SubscriptionDataElement)
                },
                new ElementHandlerInfo {
                    ElementName = SubscriptionExtensions.SubscriptionQuestionUrlElement,
                    NameSpace    = "http://obrotro.com/delivery-services/2-0/subscriptions",
                    PropertyName = SubscriptionExtensions.SubscriptionQuestionUrlElement,
                    ValueHandler = new StringValueHandler {
                        Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                        ElementName = SubscriptionExtensions.SubscriptionQuestionUrlElement
                    }
                },
                new ElementHandlerInfo {
                    ElementName = SubscriptionExtensions.SubscriptionReasonTextElement,
                    NameSpace    = "http://obrotro.com/delivery-services/2-0/subscriptions",
                    PropertyName = SubscriptionExtensions.SubscriptionReasonTextElement,
                    ValueHandler = new StringValueHandler {
                        Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                        ElementName = SubscriptionExtensions.SubscriptionReasonTextElement
                    }
                },
                new ElementHandlerInfo {
                    ElementName = SubscriptionExtensions.SubscriptionResponseReasonElement,
                    NameSpace    = "http://obrotro.com/delivery-services/2-0/subscriptions",
                    PropertyName = SubscriptionExtensions.SubscriptionResponseReasonElement,
                    ValueHandler = new StringValueHandler {
                        Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                        ElementName = SubscriptionExtensions.SubscriptionResponseReasonElement
                    }
                }
            };

            #endregion
        }

        /// <summary>
        /// Maps the subscriptionsstatus attribute to an enum handler for the plural
        /// SubscriptionsStatusDto, not the per-subscription SubscriptionStatusDto;
        /// GetSubscriptionsStatus casts the stored attribute back to that same enum.
        /// </summary>
        public List<AttributeHandlerInfo> GetAttributeHandlers()
        {
            #region ATTRIBUTE MAP

            var handlerList = new List<AttributeHandlerInfo>();
            handlerList.Add(
                new AttributeHandlerInfo
                {
                    AttributeName = SubscriptionAttributeExtensions.StatusAttribute,
                    NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                    PropertyName = SubscriptionAttributeExtensions.StatusAttribute,
                    ValueHandler = new EnumValueAttributeHandler(typeof (SubscriptionsStatusDto))
                });
            return handlerList;

            #endregion
        }
    }
}
