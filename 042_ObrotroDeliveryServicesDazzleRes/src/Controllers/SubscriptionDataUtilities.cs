/*
 * Converts subscription data between the web contract DTOs and the subscription model, and stores
 * SubscriptionProperties as XML text. Status strings map onto SubscriptionStatusDto through a
 * case-insensitive table, with Pending as the fallback. Property collections convert in both
 * directions key by key. Serialize and Deserialise share one XmlSerializer, so stored text
 * round-trips through the same type. A null input gives null at each public entry point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
  public static class SubscriptionDataUtilities
  {
    /// <summary>
    /// Built once and shared by Serialize and Deserialise.
    /// </summary>
    private static readonly XmlSerializer SubscriptionPropertiesXmlSerializer = new XmlSerializer(typeof(SubscriptionProperties));

    /// <summary>
    /// OrdinalIgnoreCase lets "Subscribed" or "SUBSCRIBED" match the lowercase keys.
    /// </summary>
    private static readonly Dictionary<string, SubscriptionStatusDto> StatusLookup = new Dictionary<string, SubscriptionStatusDto>(StringComparer.OrdinalIgnoreCase)
    {
      { "unsubscribed", SubscriptionStatusDto.Unsubscribed },
      { "subscribed", SubscriptionStatusDto.Subscribed },
      { "pending", SubscriptionStatusDto.Pending },
      { "approved", SubscriptionStatusDto.Approved },
      { "denied", SubscriptionStatusDto.Denied }
    };

    public static SubscriptionStatusDto ConvertStatusStringToDto(string status)
    {
      SubscriptionStatusDto ret;
      // Null, empty and unrecognised strings all become Pending; for example, "expired" gives
      // Pending while "Denied" gives Denied.
      return (string.IsNullOrEmpty(status) == false && StatusLookup.TryGetValue(status, out ret)) ? ret : SubscriptionStatusDto.Pending;
    }

    public static SubscriptionProperties ConvertToModel(SubscriptionPropertiesDto dto)
    {
      // A DTO whose Properties list is null gives an empty collection; only a null DTO gives null.
      return dto == null ? null : ConvertToModel(dto.Properties ?? new List<SubscriptionPropertyDto>());
    }

    public static SubscriptionProperties ConvertToModel(List<SubscriptionPropertyDto> dtos)
    {
      if (dtos == null)
      {
        return null;
      }

      var propertyCollection = new SubscriptionProperties();

      foreach (var subscriptionPropertyDto in dtos)
      {
        // Properties are added in list order. A null element makes the private overload throw
        // NullReferenceException when it reads PropertyKey.
        var subscriptionProperty = ConvertToModel(subscriptionPropertyDto);
        propertyCollection.AddProperty(subscriptionProperty);
      }

      return propertyCollection;
    }

    private static SubscriptionProperty ConvertToModel(SubscriptionPropertyDto propertyDto)
    {
      return new SubscriptionProperty
      {
        Key = propertyDto.PropertyKey,
        Values = propertyDto.Values
      };
    }

    public static SubscriptionPropertiesDto ConvertToDto(SubscriptionProperties model)
    {
      if (model == null)
      {
        return null;
      }

      // Reads model.Properties one by one, whereas ConvertToDtos reads the dictionary from
      // ToDictionary and builds each DTO from a key and its value list.
      var propertyDtos = model.Properties.Select(ConvertToDto).ToList();
      return new SubscriptionPropertiesDto
      {
        Properties = propertyDtos
      };
    }

    public static List<SubscriptionPropertyDto> ConvertToDtos(SubscriptionProperties properties)
    {
      return properties != null ? ConvertToDtos(properties.ToDictionary()) : null;
    }

    public static List<SubscriptionPropertyDto> ConvertToDtos(Dictionary<string, List<string>> properties)
    {
      if (properties == null)
      {
        return null;
      }

      return properties.Select(pair => new SubscriptionPropertyDto(pair.Key, pair.Value)).ToList();
    }

    private static SubscriptionPropertyDto ConvertToDto(SubscriptionProperty modelProperty)
    {
      return new SubscriptionPropertyDto
      {
        PropertyKey = modelProperty.Key,
        Values = modelProperty.Values
      };
    }

    public static string Serialize(SubscriptionProperties modelData)
    {
      if (modelData == null)
      {
        return null;
      }

      using (TextWriter textWriter = new StringWriter())
      {
        using (var xmlWriter = new XmlTextWriter(textWriter))
        {
          var namespaces = new XmlSerializerNamespaces();
          // Mapping the namespace to the empty prefix makes it the default namespace, so elements
          // are written without a prefix.
          namespaces.Add(string.Empty, "http://obrotro.com/delivery-services/2-0/subscriptions");
          SubscriptionPropertiesXmlSerializer.Serialize(xmlWriter, modelData, namespaces);
        }
        // Read after the inner using block ends, because disposing the XmlTextWriter flushes its
        // buffered output into textWriter.
        return textWriter.ToString();
      }
    }

    public static SubscriptionProperties Deserialise(string subscriptionMetadata)
    {
      // Null or empty text gives null, matching Serialize's null result for a null model.
      if (string.IsNullOrEmpty(subscriptionMetadata))
      {
        return null;
      }
      using (TextReader textReader = new StringReader(subscriptionMetadata))
      {
        using (var xmlReader = new XmlTextReader(textReader))
        {
          // With DTDs prohibited, input containing a DTD makes reading throw XmlException, and the
          // null resolver stops any external resources from being fetched.
          xmlReader.DtdProcessing = DtdProcessing.Prohibit;
          xmlReader.XmlResolver = null;
          // Malformed XML or an unexpected root element surfaces as InvalidOperationException from
          // Deserialize.
          return (SubscriptionProperties) SubscriptionPropertiesXmlSerializer.Deserialize(xmlReader);
        }
      }
    }
  }
}
