using System;
using System.IO;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing
{
  /// <summary>
  /// A class that represents the Ticket attribute that is passed along in the AppReference HTML element during the resource enumeration process
  /// </summary>
  [Serializable]
  public class Ticket
  {
    /// <summary>
    /// Attribute names in the XML form. Renaming them changes the encoded text, and tickets encoded
    /// with the old names deserialize with these properties null.
    /// </summary>
    const string AttributeNameTag = "tag";
    const string AttributeNameFarmName = "farmName";

    /// <summary>
    /// The tag attribute of the ticket
    /// </summary>
    [XmlAttribute(AttributeName = AttributeNameTag)]
    public string Tag { get; set; }

    /// <summary>
    /// The value attribute of the ticket
    /// </summary>
    [XmlText]
    public string Value { get; set; }

    /// <summary>
    /// The farm name attribute of the ticket
    /// </summary>
    [XmlAttribute(AttributeName = AttributeNameFarmName)]
    public string FarmName { get; set; }

    /// <summary>
    /// Converts the Ticket to its base64 representation
    /// </summary>
    public string ToBase64()
    {
      // Value is written as element text and Tag and FarmName as attributes. Any failure is logged
      // and returns null instead of throwing.
      XmlSerializer xmlSerializer = new XmlSerializer(typeof(Ticket));
      try
      {
        using (MemoryStream memoryStream = new MemoryStream())
        {
          xmlSerializer.Serialize(memoryStream, this);
          // ToArray copies only the bytes written, not the stream's spare capacity.
          return Convert.ToBase64String(memoryStream.ToArray());
        }
      }
      catch (Exception exception)
      {
        WingTraceHelper.Tracer.WriteWarning("Error creating the base64 representation of the ticket. Details: {0}", exception.StackTrace);
        return null;
      }
    }

    /// <summary>
    /// Converts a base 64 encoded string to the corresponding Ticket
    /// </summary>
    public static Ticket FromBase64(string value)
    {
      // Null or malformed base64, or XML that is not a Ticket, returns null with a warning instead
      // of throwing.
      XmlSerializer xmlSerializer = new XmlSerializer(typeof(Ticket));
      try
      {
        using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(value)))
        {
          Ticket ticket = (Ticket)xmlSerializer.Deserialize(memoryStream);
          return ticket;
        }
      }
      catch (Exception exception)
      {
        // The warning includes the raw input value.
        WingTraceHelper.Tracer.WriteWarning("Error parsing the ticket value {0}. Details: {1}", value, exception.StackTrace);
        return null;
      }
    }
  }
}
