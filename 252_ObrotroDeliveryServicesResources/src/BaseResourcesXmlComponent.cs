/*
 * Supplies the mapping between the common resource XML elements, plus one attribute, and DTO
 * properties, exposed through the IXmlComponent methods GetElementHandlers and
 * GetAttributeHandlers. Each element entry ties an element name in the 2-0 resources namespace to
 * a property of the same name and to a value handler chosen by the property's kind.
 * StringValueHandler handles text, BoolValueHandler handles flags and DtoValueHandler<T> handles
 * one nested DTO. StringsXmlValueHandler, DtosXmlValueHandler<T> or ImageDtoValueHandler handle
 * lists whose items have their own element name. Both tables are static, so they are built once
 * for the type and shared by every instance and every caller.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.XmlSerializerWrapper;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Base class for all Resources xml components
    /// </summary>
    public class BaseResourcesXmlComponent : IXmlComponent
    {
        /// <summary>
        /// Constant string default namespace.
        /// </summary>
        public const string NoNamespace = "";

        /// <summary>
        /// Element table. Every entry uses one BaseResourceDtoExtensions constant as its
        /// ElementName, its PropertyName and, where the handler takes one, the handler's element
        /// name. It also repeats the same namespace string in the entry and in its handler, so a
        /// new entry must keep all of these identical or the element will not line up with its
        /// property. List handlers also take the name of each child item, for example
        /// ClientTypesElement with ClientTypeItemElement, KeywordsElement with KeywordItemElement
        /// and PlaysFileTypesElement with FileTypeElement. ImagesElement, a list through
        /// ImageDtoValueHandler, and ImageElement, a single ImageDto, are separate entries.
        /// </summary>
        private static readonly List<ElementHandlerInfo> ElementHandlers = new List<ElementHandlerInfo>
        {
            new ElementHandlerInfo
            {
                // This is the pattern for a plain text element: StringValueHandler is set up
                // through object-initializer properties. BoolValueHandler, used for flags such as
                // EnabledElement, FeaturedElement and ShowOnDesktopElement, is set up the same way
                // with ElementName and Namespace. The DTO and list handlers further down take the
                // namespace, the element name and any item name as constructor arguments instead.
                // Id, Title, Summary, Path and the publisher and start-menu strings all follow
                // this text pattern.
                ElementName = BaseResourceDtoExtensions.IdElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.IdElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.IdElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.LinkElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.LinkElement,
                ValueHandler = new DtoValueHandler<LinkDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.LinkElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.TitleElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.TitleElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.TitleElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.SummaryElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.SummaryElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.SummaryElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.PathElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.PathElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.PathElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.ContentLocationElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.ContentLocationElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.ContentLocationElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.ResourceTypeElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.ResourceTypeElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.ResourceTypeElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.ClientTypesElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.ClientTypesElement,
                ValueHandler = new StringsXmlValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.ClientTypesElement,
                    ItemElementName = BaseResourceDtoExtensions.ClientTypeItemElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.RadeElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.RadeElement,
                ValueHandler = new DtoValueHandler<RadeDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.RadeElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.KeywordsElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.KeywordsElement,
                ValueHandler = new StringsXmlValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.KeywordsElement,
                    ItemElementName = BaseResourceDtoExtensions.KeywordItemElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.PropertiesElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.PropertiesElement,
                ValueHandler = new DtosXmlValueHandler<PropertyDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.PropertiesElement, BaseResourceDtoExtensions.PropertyItemElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.ImagesElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.ImagesElement,
                ValueHandler = new ImageDtoValueHandler("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.ImagesElement, BaseResourceDtoExtensions.ImageItemElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.PlaysFileTypesElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.PlaysFileTypesElement,
                ValueHandler = new DtosXmlValueHandler<FileTypeDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.PlaysFileTypesElement, BaseResourceDtoExtensions.FileTypeElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.EnabledElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.EnabledElement,
                ValueHandler = new BoolValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.EnabledElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.LaunchIcaElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.LaunchIcaElement,
                ValueHandler = new DtoValueHandler<LaunchIcaDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.LaunchIcaElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.LaunchRadeElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.LaunchRadeElement,
                ValueHandler = new DtoValueHandler<LaunchRadeDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.LaunchRadeElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.ImageElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.ImageElement,
                ValueHandler = new DtoValueHandler<ImageDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.ImageElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.IconElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.IconElement,
                ValueHandler = new DtoValueHandler<IconDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.IconElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.MachinePowerOffElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.MachinePowerOffElement,
                ValueHandler = new DtoValueHandler<MachinePowerOffDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.MachinePowerOffElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.FeaturedElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.FeaturedElement,
                ValueHandler = new BoolValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.FeaturedElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.WorkflowEnabledElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.WorkflowEnabledElement,
                ValueHandler = new BoolValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.WorkflowEnabledElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.WorkflowWithoutClientInteractionElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.WorkflowWithoutClientInteractionElement,
                ValueHandler = new BoolValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.WorkflowWithoutClientInteractionElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.ImageHashItemElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.ImageHashItemElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.ImageHashItemElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.AccessOneTimeTicketElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.AccessOneTimeTicketElement,
                ValueHandler = new DtoValueHandler<AccessOneTimeTicketDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.AccessOneTimeTicketElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.FollowMeDataAccessElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.FollowMeDataAccessElement,
                ValueHandler = new DtoValueHandler<FollowMeDataAccessDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.FollowMeDataAccessElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.DesktopInfoElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.DesktopInfoElement,
                ValueHandler = new DtoValueHandler<DesktopInfoDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.DesktopInfoElement)
            },

            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.AssignDesktopElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.AssignDesktopElement,
                ValueHandler = new DtoValueHandler<AssignDesktopDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.AssignDesktopElement)
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.AggregatedResourceElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.AggregatedResourceElement,
                ValueHandler = new BoolValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.AggregatedResourceElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.PublisherResourceIdElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.PublisherResourceIdElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.PublisherResourceIdElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },
            new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.PublisherNameElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.PublisherNameElement,
                ValueHandler = new StringValueHandler
                {
                    ElementName = BaseResourceDtoExtensions.PublisherNameElement,
                    Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                }
            },

             new ElementHandlerInfo
              {
                  ElementName = BaseResourceDtoExtensions.MandatoryResourceElement,
                  NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                  PropertyName = BaseResourceDtoExtensions.MandatoryResourceElement,
                 ValueHandler = new BoolValueHandler
                  {
                      ElementName = BaseResourceDtoExtensions.MandatoryResourceElement,
                      Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                  }
             },

               new ElementHandlerInfo
                {
                    ElementName = BaseResourceDtoExtensions.ShowOnDesktopElement,
                    NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                    PropertyName = BaseResourceDtoExtensions.ShowOnDesktopElement,
                   ValueHandler = new BoolValueHandler
                    {
                        ElementName = BaseResourceDtoExtensions.ShowOnDesktopElement,
                        Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                    }
               },

               new ElementHandlerInfo
                  {
                      ElementName = BaseResourceDtoExtensions.ShowOnStartMenuElement,
                      NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                      PropertyName = BaseResourceDtoExtensions.ShowOnStartMenuElement,
                     ValueHandler = new BoolValueHandler
                      {
                          ElementName = BaseResourceDtoExtensions.ShowOnStartMenuElement,
                          Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                      }
                 },

                new ElementHandlerInfo
                 {
                     ElementName = BaseResourceDtoExtensions.StartMenuRootElement,
                     NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                     PropertyName = BaseResourceDtoExtensions.StartMenuRootElement,
                    ValueHandler = new StringValueHandler
                     {
                         ElementName = BaseResourceDtoExtensions.StartMenuRootElement,
                         Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                     }
                },

                new ElementHandlerInfo
                 {
                     ElementName = BaseResourceDtoExtensions.StartMenuPathElement,
                     NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                     PropertyName = BaseResourceDtoExtensions.StartMenuPathElement,
                    ValueHandler = new StringValueHandler
                     {
                         ElementName = BaseResourceDtoExtensions.StartMenuPathElement,
                         Namespace = "http://obrotro.com/delivery-services/2-0/resources"
                     }
                },
                new ElementHandlerInfo
            {
                ElementName = BaseResourceDtoExtensions.VPreferElement,
                NameSpace = "http://obrotro.com/delivery-services/2-0/resources",
                PropertyName = BaseResourceDtoExtensions.VPreferElement,
                ValueHandler = new DtoValueHandler<VPreferDto>("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.VPreferElement)
            }
        };

        /// <summary>
        /// Attribute table, holding a single entry. Unlike the element entries it is matched with
        /// NoNamespace rather than the resources namespace. Its handler is given the enum type that
        /// the attribute's text is converted into, rather than an element name.
        /// </summary>
        private static readonly List<AttributeHandlerInfo> AttributeHandlers = new List<AttributeHandlerInfo>
        {
            new AttributeHandlerInfo
                {
                    // The enumeration attribute's value goes through EnumValueAttributeHandler as
                    // an EnumerationResultTypeDto. One BaseResourcesAttributeExtensions constant
                    // serves as both the attribute name and the property name, as the element
                    // entries do with theirs.
                    AttributeName = BaseResourcesAttributeExtensions.EnumerationAttribute,
                    NameSpace = NoNamespace,
                    PropertyName = BaseResourcesAttributeExtensions.EnumerationAttribute,
                    ValueHandler =  new EnumValueAttributeHandler(typeof(EnumerationResultTypeDto))
                }
        };

        /// <summary>
        /// Get element handlers
        /// </summary>
        /// <returns>The element handlers</returns>
        public List<ElementHandlerInfo> GetElementHandlers()
        {
            // Returns the shared static list itself, not a copy. readonly only stops the field
            // from being reassigned, so a caller that adds, removes or replaces entries changes
            // the table for every instance and every later call.
            return ElementHandlers;
        }

        /// <summary>
        /// Get attribute handlers
        /// </summary>
        /// <returns>The attribute handlers</returns>
        public List<AttributeHandlerInfo> GetAttributeHandlers()
        {
            // Like GetElementHandlers, this returns the one static attribute list on every call,
            // so any change made through it is seen by all callers.
            return AttributeHandlers;
        }
    }
}
