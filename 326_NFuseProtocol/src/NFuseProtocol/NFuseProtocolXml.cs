/*
 * Defines NFuseProtocol message types that expose their data to a generic marshaller through a
 * descriptor table and name-keyed accessors. Each class lists its fields once in a static
 * FieldDescriptor array and builds a dictionary from it keyed by XmlTag. It repeats the same names
 * in setField and the get*Field methods, so values can be stored and read back by tag name.
 * setField is overloaded by value kind: bool, int and object, where object covers strings, nested
 * message types and array items. An unknown name makes setField return false but makes every
 * getter throw ArgumentException, so callers should consult the descriptor table before reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    /// <summary>
    ///     <para>TAccountInfo complex type. Generated from the DTD.</para>
    /// </summary>
    public sealed class TAccountInfo: BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Entries are in the same order as the fields below. ID is an array of nested structs,
        /// ErrorId is plain element text and MPSError is a single nested struct.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("ID", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
        };

        /// <summary>
        /// Returns the one static array shared by every instance, not a copy.
        /// </summary>
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        /// <summary>
        /// Built once at type initialisation. ToDictionary throws on a repeated XmlTag, which would
        /// surface as a TypeInitializationException the first time the type is used, so every tag
        /// in fields must be distinct. The default string comparer makes lookups case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary((field) => field.XmlTag);
        
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
        
        /// <summary>
        /// Null by default; it is only grown through ExtendArray in setField and never assigned
        /// directly.
        /// </summary>
        public TID[] ID;
        public String ErrorId;
        public TMPSError MPSError;

        /// <summary>
        /// No field of this type is bool or int, so the bool and int overloads reject every name by
        /// returning false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }
        
        public bool setField(string fieldName, int value)
        {
            return false;
        }
        
        /// <summary>
        /// Names are compared with exact, case-sensitive equality. ID items are passed by ref to
        /// ExtendArray, so the helper can replace the array. ErrorId and MPSError are simply
        /// overwritten, so a second value replaces the first. A value of the wrong runtime type
        /// makes the cast throw InvalidCastException instead of returning false, while null passes
        /// every cast.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ID".Equals(fieldName))
            {
                ExtendArray(ref ID, (TID)value);
                return true;
            }
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// There are no bool or int fields, so these getters throw ArgumentException for any name,
        /// unlike the setters, which return false.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }
        
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }
        
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }
        
        /// <summary>
        /// Array and struct fields come back as references to the live objects held by this
        /// instance, or as null when never set.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ID".Equals(fieldName)) return ID;
            if ("ErrorId".Equals(fieldName)) return ErrorId;
            if ("MPSError".Equals(fieldName)) return MPSError;
            throw new ArgumentException();
        }
    }
    
    /// <summary>
    ///     <para>TAnonymousActions complex type. Generated from the DTD.</para>
    /// </summary>
    public sealed class TAnonymousActions: BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Both fields are plain element text and neither is typed bool, so a value such as
        /// PreLaunch is kept as the raw string and any interpretation is left to the caller.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("PreLaunch", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("DisableAutoLogoff", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
        };

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary((field) => field.XmlTag);
        
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
        
        public string PreLaunch;
        public string DisableAutoLogoff;

        public bool setField(string fieldName, bool value)
        {
            return false;
        }
        
        public bool setField(string fieldName, int value)
        {
            return false;
        }
        
        /// <summary>
        /// Each branch overwrites its field, so the last value stored for a name wins; a non-string
        /// value throws InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("PreLaunch".Equals(fieldName))
            {
                PreLaunch = (string)value;
                return true;
            }
            if ("DisableAutoLogoff".Equals(fieldName))
            {
                DisableAutoLogoff = (string)value;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Neither field is bool or int, so every name throws here.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }
        
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }
        
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }
        
        public object getObjectField(string fieldName)
        {
            if ("PreLaunch".Equals(fieldName)) return PreLaunch;
            if ("DisableAutoLogoff".Equals(fieldName)) return DisableAutoLogoff;
            throw new ArgumentException();
        }
    }
    
    /// <summary>
    ///     <para>TAppData complex type. Generated from the DTD.</para>
    /// </summary>
    public sealed class TAppData: BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// type is the only attribute in this table and is spelled in lowercase. Because XmlTag
        /// matching is case-sensitive, it stays distinct from any element name. Five kinds of
        /// storage are mixed: plain strings, the int SeqNo, single structs, the struct arrays
        /// Details, IconData and Zone, and the string array ClientType.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("FName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Details", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("IconData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("SeqNo", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("DataType", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ServerType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RadeOfflineMode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("HostId", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Permissions", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("Zone", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ZoneUid", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ZoneName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
        };

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary((field) => field.XmlTag);
        
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
        
        public string type;
        public string InName;
        public String FName;
        public TDetails[] Details;
        public TIconData[] IconData;
        /// <summary>
        /// Defaults to 0, so getIntField cannot tell an unset SeqNo from a stored 0.
        /// </summary>
        public int SeqNo;
        public TDataType DataType;
        public string ServerType;
        public string[] ClientType;
        public String RadeOfflineMode;
        public THostId HostId;
        public string SessionId;
        public TPermissions Permissions;
        public TZone[] Zone;
        public String ZoneUid;
        public String ZoneName;

        public bool setField(string fieldName, bool value)
        {
            return false;
        }
        
        /// <summary>
        /// SeqNo is the only int field and is set only here. The object overload has no branch for
        /// SeqNo, so a boxed int passed there returns false and stores nothing.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            if ("SeqNo".Equals(fieldName))
            {
                SeqNo = value;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// ClientType is a repeated string, so like the struct arrays it goes through ExtendArray
        /// instead of being overwritten. A second ServerType, by contrast, replaces the first. For
        /// example, storing SessionId "a" and then "b" leaves SessionId as "b".
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("type".Equals(fieldName))
            {
                type = (string)value;
                return true;
            }
            if ("InName".Equals(fieldName))
            {
                InName = (string)value;
                return true;
            }
            if ("FName".Equals(fieldName))
            {
                FName = (string)value;
                return true;
            }
            if ("Details".Equals(fieldName))
            {
                ExtendArray(ref Details, (TDetails)value);
                return true;
            }
            if ("IconData".Equals(fieldName))
            {
                ExtendArray(ref IconData, (TIconData)value);
                return true;
            }
            if ("DataType".Equals(fieldName))
            {
                DataType = (TDataType)value;
                return true;
            }
            if ("ServerType".Equals(fieldName))
            {
                ServerType = (string)value;
                return true;
            }
            if ("ClientType".Equals(fieldName))
            {
                ExtendArray(ref ClientType, (string)value);
                return true;
            }
            if ("RadeOfflineMode".Equals(fieldName))
            {
                RadeOfflineMode = (string)value;
                return true;
            }
            if ("HostId".Equals(fieldName))
            {
                HostId = (THostId)value;
                return true;
            }
            if ("SessionId".Equals(fieldName))
            {
                SessionId = (string)value;
                return true;
            }
            if ("Permissions".Equals(fieldName))
            {
                Permissions = (TPermissions)value;
                return true;
            }
            if ("Zone".Equals(fieldName))
            {
                ExtendArray(ref Zone, (TZone)value);
                return true;
            }
            if ("ZoneUid".Equals(fieldName))
            {
                ZoneUid = (string)value;
                return true;
            }
            if ("ZoneName".Equals(fieldName))
            {
                ZoneName = (string)value;
                return true;
            }
            return false;
        }
        
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }
        
        /// <summary>
        /// Only SeqNo can be read here. Asking getObjectField for SeqNo throws, because that method
        /// has no branch for it.
        /// </summary>
        public int getIntField(string fieldName)
        {
            if ("SeqNo".Equals(fieldName)) return SeqNo;
            throw new ArgumentException();
        }
        
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }
        
        /// <summary>
        /// The dispatch mirrors the object overload of setField name for name, so a field added
        /// there needs a matching line here.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("type".Equals(fieldName)) return type;
            if ("InName".Equals(fieldName)) return InName;
            if ("FName".Equals(fieldName)) return FName;
            if ("Details".Equals(fieldName)) return Details;
            if ("IconData".Equals(fieldName)) return IconData;
            if ("DataType".Equals(fieldName)) return DataType;
            if ("ServerType".Equals(fieldName)) return ServerType;
            if ("ClientType".Equals(fieldName)) return ClientType;
            if ("RadeOfflineMode".Equals(fieldName)) return RadeOfflineMode;
            if ("HostId".Equals(fieldName)) return HostId;
            if ("SessionId".Equals(fieldName)) return SessionId;
            if ("Permissions".Equals(fieldName)) return Permissions;
            if ("Zone".Equals(fieldName)) return Zone;
            if ("ZoneUid".Equals(fieldName)) return ZoneUid;
            if ("ZoneName".Equals(fieldName)) return ZoneName;
            throw new ArgumentException();
        }
    }
}
