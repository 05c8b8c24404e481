/*
 * Serializes a tree of XmlMessage objects into an XML document string by walking each message's
 * field descriptors. The public entry point resets the buffer and starts a recursive walk. The
 * root call also writes the XML declaration, a DOCTYPE and a wrapper element named by the
 * marshaller, which carries a version attribute. Each message puts its attribute fields into the
 * start tag, then writes either inline text or indented child elements; domLevel grows by four
 * spaces for each nesting level. Errors while reading a field are traced and that field is
 * skipped. result and domLevel hold per-call state, so concurrent calls on one instance would
 * interleave their output.
 */
using System;
using System.Diagnostics;
using System.Text;
namespace com.obrotro.xml.rt
{
  public class XmlBuilder
  {
    private const int DefaultMajorVersion = 1;
    private const string Newline = "\n";
    private readonly XmlMarshall marshaller;
    private readonly string versionString;
    private StringBuilder result;
    private int domLevel;

    public XmlBuilder(XmlMarshall marshaller, int? sendVersionMajor, int? sendVersionMinor)
    {
      this.marshaller = marshaller;
      // Major defaults to 1 when not given, and the minor part is appended only when supplied. For
      // example, (null, 3) gives "1.3" and (2, null) gives "2".
      int majorVersion = sendVersionMajor.HasValue ? sendVersionMajor.GetValueOrDefault() : DefaultMajorVersion;
      this.versionString = (string) (majorVersion + (sendVersionMinor.HasValue ? "." + sendVersionMinor : ""));
    }

    public string MarshallMessageUtf8(XmlMessage obj)
    {
      // A fresh buffer for each call keeps earlier output from leaking in. The value 1024 is only
      // the starting capacity.
      this.result = new StringBuilder(1024);
      this.MarshallMessageInternal(obj, (object) null);
      return this.result.ToString();
    }

    private void MarshallMessageInternal(XmlMessage obj, object parent)
    {
      string tagName = XmlBuilder.GetTagName(obj);
      // A null parent marks the root. Only there are the declaration and wrapper written, and
      // domLevel is reset to 4 so the root sits one indent inside the wrapper at level 0.
      if (parent == null)
      {
        this.domLevel = 4;
        this.OutputDtd();
        this.OutputDocStart();
      }
      this.OutputIndent(this.domLevel);
      this.result.Append('<');
      this.result.Append(tagName);
      FieldDescriptor[] fields = obj.Fields;
      bool flag = false;
      // Attributes must be written before the '>' that closes the start tag, so they get a
      // separate first pass.
      foreach (FieldDescriptor field in fields)
      {
        if (field.XmlType == XmlType.UM_ATTRIBUTE)
          this.OutputAttributeIfPresent(obj, field);
      }
      this.result.Append('>');
      // Any UM_CURRENT_ELEMENT_VALUE field switches the element to inline form. The flag is set
      // from the descriptor alone, so a null value still produces an empty inline element.
      foreach (FieldDescriptor field in fields)
      {
        if (field.XmlType == XmlType.UM_CURRENT_ELEMENT_VALUE)
        {
          flag = true;
          this.OutputFieldIfPresent(obj, field);
        }
      }
      if (flag)
      {
        // In inline form the end tag follows the text directly with no indent, and other child
        // fields are not written.
        this.OutputMessageEnd(tagName, 0);
      }
      else
      {
        // In child form each non-attribute field is written one level deeper, and the end tag is
        // then placed back at the element's own indent. Attribute fields are passed in too, but
        // OutputFieldIfPresent ignores them.
        this.result.Append("\n");
        this.domLevel += 4;
        foreach (FieldDescriptor field in fields)
          this.OutputFieldIfPresent(obj, field);
        this.domLevel -= 4;
        this.OutputMessageEnd(tagName, this.domLevel);
      }
      // Nested calls stop here, so only the root closes the wrapper element.
      if (parent != null)
        return;
      this.OutputDocEnd();
    }

    private static string GetTagName(XmlMessage obj)
    {
      return XmlBuilder.GetTagName(obj.GetType());
    }

    /// <summary>
    /// Removes one leading capital T, compared ordinally, so TResponseTicket becomes
    /// ResponseTicket. A name without the T is used unchanged.
    /// </summary>
    private static string GetTagName(System.Type type)
    {
      string str = type.Name;
      if (str.StartsWith("T", StringComparison.Ordinal))
        str = str.Substring(1);
      return str;
    }

    private void OutputFieldIfPresent(XmlMessage obj, FieldDescriptor field)
    {
      if (field.XmlType == XmlType.UM_ATTRIBUTE)
        return;
      try
      {
        string xmlTag1 = field.XmlTag;
        // Element-value fields get a null tag so the helpers write bare text with no wrapping
        // element. xmlTag2 keeps the real tag for the accessor lookup.
        if (field.XmlType == XmlType.UM_CURRENT_ELEMENT_VALUE)
          xmlTag1 = (string) null;
        string xmlTag2 = field.XmlTag;
        // Null strings, arrays and structs are skipped entirely. Bool and int fields have no null
        // state and are written whenever their getter returns.
        switch (field.FieldType)
        {
          case FieldType.UM_BOOL:
            this.OutputBoolean(xmlTag1, obj.getBooleanField(xmlTag2));
            break;
          case FieldType.UM_INT:
            this.OutputInt(xmlTag1, obj.getIntField(xmlTag2));
            break;
          case FieldType.UM_STRING:
            string id1 = (string) obj.getObjectField(xmlTag2);
            if (id1 == null)
              break;
            this.OutputString(xmlTag1, id1);
            break;
          case FieldType.UM_ARRAY_STRING:
            string[] strArray = (string[]) obj.getObjectField(xmlTag2);
            if (strArray == null)
              break;
            foreach (string id2 in strArray)
            {
              if (id2 != null)
                this.OutputString(xmlTag1, id2);
            }
            break;
          case FieldType.UM_STRUCT:
            XmlMessage obj1 = (XmlMessage) obj.getObjectField(xmlTag2);
            if (obj1 == null)
              break;
            // Passing obj as the parent stops the nested call from writing a second declaration
            // and wrapper.
            this.MarshallMessageInternal(obj1, (object) obj);
            break;
          case FieldType.UM_ARRAY_STRUCT:
            XmlMessage[] xmlMessageArray = (XmlMessage[]) obj.getObjectField(xmlTag2);
            if (xmlMessageArray == null)
              break;
            foreach (XmlMessage obj2 in xmlMessageArray)
            {
              if (obj2 != null)
                this.MarshallMessageInternal(obj2, (object) obj);
            }
            break;
        }
      }
      catch (Exception ex)
      {
        // An exception, such as ArgumentException for an unknown name or InvalidCastException for
        // a wrong type, drops the rest of this field. Anything already appended for it stays in
        // the buffer.
        Trace.TraceInformation("Ignoring error while writing xml message: {0}", (object) ex);
      }
    }

    private void OutputAttributeIfPresent(XmlMessage obj, FieldDescriptor field)
    {
      if (field.XmlType != XmlType.UM_ATTRIBUTE)
        return;
      string xmlTag = field.XmlTag;
      try
      {
        // Only bool, int and string attributes are handled. An attribute field of any other type
        // is written as nothing.
        switch (field.FieldType)
        {
          case FieldType.UM_BOOL:
            string attributeValue1 = XmlBuilder.GetBoolString(obj.getBooleanField(xmlTag));
            this.OutputAttributeValue(xmlTag, attributeValue1);
            break;
          case FieldType.UM_INT:
            string attributeValue2 = obj.getIntField(xmlTag).ToString();
            this.OutputAttributeValue(xmlTag, attributeValue2);
            break;
          case FieldType.UM_STRING:
            string attributeValue3 = (string) obj.getObjectField(xmlTag);
            if (attributeValue3 == null)
              break;
            this.OutputAttributeValue(xmlTag, attributeValue3);
            break;
        }
      }
      catch (Exception ex)
      {
        Trace.TraceInformation("Ignoring error writing attribute with tag '{0}': {1}", (object) xmlTag, (object) ex);
      }
    }

    private void OutputIndent(int level)
    {
      for (int index = 0; index < level; ++index)
        this.result.Append(' ');
    }

    private void OutputAttributeValue(string attributeName, string attributeValue)
    {
      this.result.Append(' ');
      this.result.Append(attributeName);
      this.result.Append("=\"");
      // A null value produces an empty attribute, for example version="".
      if (attributeValue != null)
        this.OutputEscapedString(attributeValue);
      this.result.Append('"');
    }

    private static string GetBoolString(bool value)
    {
      if (!value)
        return "false";
      return "true";
    }

    private void OutputDtd()
    {
      // The method returns an unencoded .NET string. For the output to match this declaration, it
      // must be written out as UTF-8.
      this.result.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
      this.result.Append("\n");
      this.result.Append("<!DOCTYPE ");
      this.result.Append(this.marshaller.getDocumentName());
      this.result.Append(" SYSTEM \"");
      this.result.Append(this.marshaller.getDTDName());
      this.result.Append("\">");
      this.result.Append("\n");
    }

    private void OutputDocStart()
    {
      this.result.Append('<');
      this.result.Append(this.marshaller.getDocumentName());
      this.OutputAttributeValue("version", this.versionString);
      this.result.Append('>');
      this.result.Append("\n");
    }

    private void OutputDocEnd()
    {
      this.OutputEndElement(this.marshaller.getDocumentName());
      this.result.Append("\n");
    }

    private void OutputMessageEnd(string messageType, int level)
    {
      this.OutputIndent(level);
      this.OutputEndElement(messageType);
      this.result.Append("\n");
    }

    /// <summary>
    /// Escapes the five XML special characters and copies every other character unchanged. For
    /// example, a&lt;b&amp;c becomes a&amp;lt;b&amp;amp;c.
    /// </summary>
    private void OutputEscapedString(string value)
    {
      for (int index = 0; index < value.Length; ++index)
      {
        switch (value[index])
        {
          case '"':
            this.result.Append("&quot;");
            break;
          case '&':
            this.result.Append("&amp;");
            break;
          case '\'':
            this.result.Append("&apos;");
            break;
          case '<':
            this.result.Append("&lt;");
            break;
          case '>':
            this.result.Append("&gt;");
            break;
          default:
            this.result.Append(value[index]);
            break;
        }
      }
    }

    /// <summary>
    /// With a tag, writes an indented element on its own line. With a null tag, writes escaped
    /// inline text for element-value content.
    /// </summary>
    private void OutputString(string xmlTag, string value)
    {
      if (xmlTag != null)
      {
        this.OutputIndent(this.domLevel);
        this.OutputStartElement(xmlTag);
        this.OutputEscapedString(value);
        this.OutputEndElement(xmlTag);
        this.result.Append("\n");
      }
      else
        this.OutputEscapedString(value);
    }

    private void OutputBoolean(string xmlTag, bool value)
    {
      string boolString = XmlBuilder.GetBoolString(value);
      if (xmlTag != null)
      {
        this.OutputIndent(this.domLevel);
        this.OutputStartElement(xmlTag);
        this.result.Append(boolString);
        this.OutputEndElement(xmlTag);
        this.result.Append("\n");
      }
      else
        this.result.Append(boolString);
    }

    /// <summary>
    /// Unlike OutputString, this writes the number without escaping, since digits and a minus sign
    /// need none.
    /// </summary>
    private void OutputInt(string xmlTag, int value)
    {
      if (xmlTag != null)
      {
        this.OutputIndent(this.domLevel);
        this.OutputStartElement(xmlTag);
        this.result.Append(value);
        this.OutputEndElement(xmlTag);
        this.result.Append("\n");
      }
      else
        this.result.Append(value);
    }

    private void OutputEndElement(string xmlTag)
    {
      this.result.Append("</");
      this.result.Append(xmlTag);
      this.result.Append('>');
    }

    private void OutputStartElement(string xmlTag)
    {
      this.result.Append('<');
      this.result.Append(xmlTag);
      this.result.Append('>');
    }
  }
}
