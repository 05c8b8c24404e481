/*
 * Defines the admin protocol's messages for the generic XML runtime. AdminProtocolMarshaller
 * supplies the root element name, the DTD name and the element tags it accepts, and each
 * T-prefixed class is the object that one such element is parsed into. When parsing, the base
 * marshaller matches an element against the tag list and creates "T" plus the matched tag, then
 * feeds each attribute, text value or child element to setField by field name. For output,
 * XMessageEnumeration reads the same instances back through Fields and getObjectField, in
 * descriptor order.
 */
namespace AdminProtocol  
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using com.obrotro.xml.rt;

   /// <summary>
   /// Supplies only protocol-specific names; parsing and marshalling happen in XmlMarshall, whose
   /// constructor also caches every type whose full name starts with "AdminProtocol." so the T
   /// classes can be found by name.
   /// </summary>
   public sealed class AdminProtocolMarshaller : XmlMarshall
   {
       /// <summary>
       /// Returned by getDTDName; the parser in XmlMarshall never fetches it, because its resolver
       /// answers any external entity with an empty stream.
       /// </summary>
       private static readonly string DTD = "Admin.dtd";
       /// <summary>
       /// Root element name; with a protocol wrapper, MessageDispatch compares the top element with
       /// it ignoring case, and a mismatch is only logged, not rejected.
       /// </summary>
       private static readonly string DocumentName = "AdminProtocol";

       /// <summary>
       /// Element names that MessageDispatch turns into messages, matched ignoring case. The
       /// spelling here, not the document's, gets the "T" prefix that picks the class, so
       /// &lt;domain&gt; becomes "Domain" and then TDomain; names absent from the list are skipped.
       /// </summary>
       private static readonly string[] XmlTag =
       {
           "ResponseError", 
           "ResponseChangePassword", 
           "RequestChangePassword", 
           "Hash", 
           "Domain", 
           "ResponseGroup", 
           "Group", 
           "UserName", 
           "GroupName", 
           "RequestGroup", 
           "Scope"
       };

       /// <summary>
       /// These versions are what MarshallMessageUTF8 passes to XmlBuilder; the base constructor
       /// runs first and performs the one-time type scan.
       /// </summary>
       public AdminProtocolMarshaller(int sendVersionMajor, int sendVersionMinor)
           :base(sendVersionMajor, sendVersionMinor)
       {
       }

       public AdminProtocolMarshaller()
       {
       }

       public override string getDTDName()
       {
          return DTD;
       }

       public override string getDocumentName()
       {
          return DocumentName;
       }

       public override string[] getXmlTags()
       {
          return XmlTag;
       }

   }

   #region Message Classes

   /// <summary>
   /// Object for a Domain element: the type attribute plus the element's own text.
   /// </summary>
   public sealed class TDomain : BaseXmlMessage, XmlMessage
   {
       public string type;
       public string Domain;

       public FieldDescriptor[] Fields
       {
           get { return fields; }
       }

       public Dictionary<string,FieldDescriptor> FieldLookup
       {
           get { return fieldLookup; }
       }

       /// <summary>
       /// XMessageEnumeration yields fields in this order; XmlType tells UnmarshallMessage whether
       /// to read each one from an attribute or from the element's first text child.
       /// </summary>
       private static readonly FieldDescriptor[] fields = 
       {
           new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
           new FieldDescriptor("Domain", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
       };

       /// <summary>
       /// Keyed by each descriptor's XmlTag with the default case-sensitive comparer; a duplicate
       /// tag would make ToDictionary throw during type initialization.
       /// </summary>
       private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

       /// <summary>
       /// XmlMarshall.setField calls the bool and int overloads only for UM_BOOL, UM_INT and
       /// UM_ARRAY_INT fields, none of which this class has, so parsing never calls them here.
       /// </summary>
       public bool setField(String fieldName, bool value)
       {             
          return false;
       }
        
       public bool setField(String fieldName, int value)
       {             
          return false;
       }
        
        
       /// <summary>
       /// Names must match the descriptor tags exactly, case included. A non-string value makes the
       /// cast throw InvalidCastException, while null passes through; an unknown name returns false
       /// and changes nothing.
       /// </summary>
       public bool setField(String fieldName, Object value)
       {             
          if ("type".Equals(fieldName))
          {
             type = (String)value;
             return true;
          }
             
          if ("Domain".Equals(fieldName))
          {
             Domain = (String)value;
             return true;
          }
             
          return false;
       }
        
       /// <summary>
       /// Throws for any name; XMessageEnumeration asks for bool, int and int-array values only for
       /// fields of those kinds, so it never reaches these for this class.
       /// </summary>
       public bool getBooleanField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public int getIntField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public int[] getIntArrayField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public Object getObjectField(String fieldName)
       {
          if ("type".Equals(fieldName))
             return type;
          if ("Domain".Equals(fieldName))
             return Domain;
          throw new ArgumentException();
       }

   }

   /// <summary>
   /// Object for a Group element: name and domain attributes plus repeated GroupName and UserName
   /// child elements, each parsed into its own nested message.
   /// </summary>
   public sealed class TGroup : BaseXmlMessage, XmlMessage
   {
       public string name;
       public string domain;
       public TGroupName[] GroupName;
       public TUserName[] UserName;

       public FieldDescriptor[] Fields
       {
           get { return fields; }
       }

       public Dictionary<string, FieldDescriptor> FieldLookup
       {
           get { return fieldLookup; }
       }

       /// <summary>
       /// For the two UM_ARRAY_STRUCT entries the child's element name chooses the class. A
       /// &lt;GroupName&gt; child yields the value "GroupName", XmlMarshall.setField builds
       /// "TGroupName" and parses the child into it, then passes that object here.
       /// </summary>
       private static readonly FieldDescriptor[] fields = 
       {
           new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
           new FieldDescriptor("domain", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
           new FieldDescriptor("GroupName", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
           new FieldDescriptor("UserName", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
       };

       private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

       public bool setField(String fieldName, bool value)
       {             
          return false;
       }
        
       public bool setField(String fieldName, int value)
       {             
          return false;
       }
        
        
       /// <summary>
       /// Called once for each matching child of an array field, so three &lt;GroupName&gt;
       /// children mean three calls with "GroupName". ExtendArray receives the field by ref, so it
       /// can replace the array.
       /// </summary>
       public bool setField(String fieldName, Object value)
       {             
          if ("name".Equals(fieldName))
          {
             name = (String)value;
             return true;
          }
             
          if ("domain".Equals(fieldName))
          {
             domain = (String)value;
             return true;
          }
             
          if ("GroupName".Equals(fieldName))
          {
             ExtendArray(ref GroupName, (TGroupName)value);
             return true;
          }
             
          if ("UserName".Equals(fieldName))
          {
             ExtendArray(ref UserName, (TUserName)value);
             return true;
          }
             
          return false;
       }
        
       public bool getBooleanField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public int getIntField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public int[] getIntArrayField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       /// <summary>
       /// Returns the arrays themselves; XMessageEnumeration casts them to XmlMessage[], which a
       /// TGroupName[] satisfies through array covariance. A field that was never set returns null,
       /// and the array element then reports itself empty.
       /// </summary>
       public Object getObjectField(String fieldName)
       {
          if ("name".Equals(fieldName))
             return name;
          if ("domain".Equals(fieldName))
             return domain;
          if ("GroupName".Equals(fieldName))
             return GroupName;
          if ("UserName".Equals(fieldName))
             return UserName;
          throw new ArgumentException();
       }

   }

   /// <summary>
   /// Nested object for each GroupName child of a Group: a domain attribute plus the element text
   /// as GroupName.
   /// </summary>
   public sealed class TGroupName : BaseXmlMessage, XmlMessage
   {
       public string domain;
       public string GroupName;

       public FieldDescriptor[] Fields
       {
           get { return fields; }
       }

       public Dictionary<string, FieldDescriptor> FieldLookup
       {
           get { return fieldLookup; }
       }

       private static readonly FieldDescriptor[] fields = 
       {
           new FieldDescriptor("domain", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
           new FieldDescriptor("GroupName", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
       };

       private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

       public bool setField(String fieldName, bool value)
       {             
          return false;
       }
        
       public bool setField(String fieldName, int value)
       {             
          return false;
       }
        
        
       /// <summary>
       /// GroupName comes from the element's first text child. If there is none,
       /// XmlMarshall.setField returns before calling here and the field stays null.
       /// </summary>
       public bool setField(String fieldName, Object value)
       {             
          if ("domain".Equals(fieldName))
          {
             domain = (String)value;
             return true;
          }
             
          if ("GroupName".Equals(fieldName))
          {
             GroupName = (String)value;
             return true;
          }
             
          return false;
       }
        
       public bool getBooleanField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public int getIntField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public int[] getIntArrayField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public Object getObjectField(String fieldName)
       {
          if ("domain".Equals(fieldName))
             return domain;
          if ("GroupName".Equals(fieldName))
             return GroupName;
          throw new ArgumentException();
       }
   }

   /// <summary>
   /// Object for a Hash element: a type attribute plus the hash text, both plain strings.
   /// </summary>
   public sealed class THash : BaseXmlMessage, XmlMessage
   {
       public string type;
       public string Hash;

       public FieldDescriptor[] Fields
       {
           get { return fields; }
       }

       public Dictionary<string, FieldDescriptor> FieldLookup
       {
           get { return fieldLookup; }
       }

       private static readonly FieldDescriptor[] fields = 
       {
           new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
           new FieldDescriptor("Hash", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
       };

       private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

       public bool setField(String fieldName, bool value)
       {             
          return false;
       }
        
       public bool setField(String fieldName, int value)
       {             
          return false;
       }
        
        
       public bool setField(String fieldName, Object value)
       {             
          if ("type".Equals(fieldName))
          {
             type = (String)value;
             return true;
          }
             
          if ("Hash".Equals(fieldName))
          {
             Hash = (String)value;
             return true;
          }
             
          return false;
       }
        
       public bool getBooleanField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public int getIntField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public int[] getIntArrayField(String fieldName)
       {
          throw new ArgumentException();
       }
        
       public Object getObjectField(String fieldName)
       {
          if ("type".Equals(fieldName))
             return type;
          if ("Hash".Equals(fieldName))
             return Hash;
          throw new ArgumentException();
       }

   }

   #endregion
}
