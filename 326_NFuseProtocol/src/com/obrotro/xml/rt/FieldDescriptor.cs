/*
 * An immutable description of one message field: its XML tag, the accessor kind that holds it, and
 * where it goes in the XML. XmlBuilder chooses between attribute, inline text and child element
 * from XmlType.
 */
namespace com.obrotro.xml.rt
{
  public class FieldDescriptor
  {
    public FieldDescriptor(string xmlTag, FieldType fieldType, XmlType xmlType)
    {
      this.XmlTag = xmlTag;
      this.FieldType = fieldType;
      this.XmlType = xmlType;
    }

    public FieldType FieldType { get; private set; }

    public XmlType XmlType { get; private set; }

    /// <summary>
    /// Also serves as the key in each type's FieldLookup and as the name passed to the setField and
    /// get accessors.
    /// </summary>
    public string XmlTag { get; private set; }
  }
}
