/*
 * Defines PNAgentProtocol message types with the same contract as the NFuseProtocol ones: a static
 * descriptor table, a dictionary of it keyed by XmlTag, typed fields, and setField and get*Field
 * methods that map a tag name to one field. The descriptor's FieldType decides which overload
 * carries a value. UM_BOOL goes through the bool overloads, while UM_STRING, UM_STRUCT and the
 * array kinds go through the object overloads. Array-typed fields are grown through ExtendArray
 * and single fields are overwritten, so a repeated element accumulates only when its descriptor is
 * an array kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
    /// <summary>
    ///     <para>TPNAgentResourceRequest complex type. Generated from the DTD.</para>
    /// </summary>
    public sealed class TPNAgentResourceRequest: BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// ClientType and ClientCookie are the two repeated fields; every other entry holds one
        /// value and keeps the last one stored. Credentials, HostId and ICA_Options are nested
        /// structs, while ClientName, ClientAddress and LogonMethod are kept as raw text.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("Resource", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("HostId", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientAddress", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("LogonMethod", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientCookie", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ICA_Options", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
        };

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        /// <summary>
        /// As in the other message types, a duplicate XmlTag in fields would make this initialiser
        /// throw, and lookups are case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary((field) => field.XmlTag);
        
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
        
        public string Resource;
        public string[] ClientType;
        public TCredentials Credentials;
        public THostId HostId;
        public string SessionId;
        public string ClientName;
        public string ClientAddress;
        public string LogonMethod;
        public TClientCookie[] ClientCookie;
        public TICA_Options ICA_Options;

        /// <summary>
        /// No bool or int descriptors exist here, so both overloads return false for every name,
        /// including valid ones such as Resource.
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
        /// A Credentials value must be a TCredentials instance or null, otherwise the cast throws
        /// InvalidCastException; each struct branch has the same rule for its own type.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("Resource".Equals(fieldName))
            {
                Resource = (string)value;
                return true;
            }
            if ("ClientType".Equals(fieldName))
            {
                ExtendArray(ref ClientType, (string)value);
                return true;
            }
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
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
            if ("ClientName".Equals(fieldName))
            {
                ClientName = (string)value;
                return true;
            }
            if ("ClientAddress".Equals(fieldName))
            {
                ClientAddress = (string)value;
                return true;
            }
            if ("LogonMethod".Equals(fieldName))
            {
                LogonMethod = (string)value;
                return true;
            }
            // ClientCookie is passed by ref, so ExtendArray may swap in a new array. A reference
            // to the old array held elsewhere would then no longer match this field.
            if ("ClientCookie".Equals(fieldName))
            {
                ExtendArray(ref ClientCookie, (TClientCookie)value);
                return true;
            }
            if ("ICA_Options".Equals(fieldName))
            {
                ICA_Options = (TICA_Options)value;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// None of the ten fields is bool or int, so these getters throw for every name.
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
        /// Returns the live field values. Arrays and nested structs are the same objects held here,
        /// so edits made through them change this message.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("Resource".Equals(fieldName)) return Resource;
            if ("ClientType".Equals(fieldName)) return ClientType;
            if ("Credentials".Equals(fieldName)) return Credentials;
            if ("HostId".Equals(fieldName)) return HostId;
            if ("SessionId".Equals(fieldName)) return SessionId;
            if ("ClientName".Equals(fieldName)) return ClientName;
            if ("ClientAddress".Equals(fieldName)) return ClientAddress;
            if ("LogonMethod".Equals(fieldName)) return LogonMethod;
            if ("ClientCookie".Equals(fieldName)) return ClientCookie;
            if ("ICA_Options".Equals(fieldName)) return ICA_Options;
            throw new ArgumentException();
        }
    }
    
    /// <summary>
    ///     <para>TSpecialFolderRedirection complex type. Generated from the DTD.</para>
    /// </summary>
    public sealed class TSpecialFolderRedirection: BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// The only UM_BOOL descriptor among these message types. Its value travels through the
        /// bool overloads, and every object or int access for it fails.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("Enabled", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE),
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
        
        /// <summary>
        /// Defaults to false, so an unset field and a stored false read the same.
        /// </summary>
        public bool Enabled;

        public bool setField(string fieldName, bool value)
        {
            if ("Enabled".Equals(fieldName))
            {
                Enabled = value;
                return true;
            }
            return false;
        }
        
        public bool setField(string fieldName, int value)
        {
            return false;
        }
        
        /// <summary>
        /// Returns false even for Enabled, so a boxed bool passed here instead of to the bool
        /// overload stores nothing.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            return false;
        }
        
        public bool getBooleanField(string fieldName)
        {
            if ("Enabled".Equals(fieldName)) return Enabled;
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
        /// Throws for every name, including Enabled, which can only be read through
        /// getBooleanField.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            throw new ArgumentException();
        }
    }
    
    /// <summary>
    ///     <para>TTransparentKeyPassthrough complex type. Generated from the DTD.</para>
    /// </summary>
    public sealed class TTransparentKeyPassthrough: BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Value holds one string, and Options is a string array. Each stored Options item goes to
        /// ExtendArray, while a later Value replaces an earlier one.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("Value", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Options", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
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
        
        public string Value;
        public string[] Options;

        public bool setField(string fieldName, bool value)
        {
            return false;
        }
        
        public bool setField(string fieldName, int value)
        {
            return false;
        }
        
        /// <summary>
        /// For example, storing Value "x" and then "y" leaves Value as "y", while storing Options
        /// "a" and then "b" passes each string to ExtendArray in turn. A non-string value makes
        /// either cast throw.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("Value".Equals(fieldName))
            {
                Value = (string)value;
                return true;
            }
            if ("Options".Equals(fieldName))
            {
                ExtendArray(ref Options, (string)value);
                return true;
            }
            return false;
        }
        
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
        /// An Options field that was never set comes back as null, not as an empty array.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("Value".Equals(fieldName)) return Value;
            if ("Options".Equals(fieldName)) return Options;
            throw new ArgumentException();
        }
    }
    
    /// <summary>
    ///     <para>TValue complex type. Generated from the DTD.</para>
    /// </summary>
    public sealed class TValue: BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Percent and Mode stay strings and Dimension is a nested TDimension struct. There is no
        /// int descriptor, so Percent is not parsed into a number here.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("Percent", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Dimension", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("Mode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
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
        
        public string Percent;
        public TDimension Dimension;
        public string Mode;

        public bool setField(string fieldName, bool value)
        {
            return false;
        }
        
        public bool setField(string fieldName, int value)
        {
            return false;
        }
        
        /// <summary>
        /// Each branch overwrites its field, so the last Percent, Dimension or Mode stored wins. A
        /// non-string for Percent or Mode, or a non-TDimension for Dimension, throws
        /// InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("Percent".Equals(fieldName))
            {
                Percent = (string)value;
                return true;
            }
            if ("Dimension".Equals(fieldName))
            {
                Dimension = (TDimension)value;
                return true;
            }
            if ("Mode".Equals(fieldName))
            {
                Mode = (string)value;
                return true;
            }
            return false;
        }
        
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
        /// Returns null for any of the three fields that was never set, and throws
        /// ArgumentException for any other name, including a name that differs only in case, such
        /// as percent.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("Percent".Equals(fieldName)) return Percent;
            if ("Dimension".Equals(fieldName)) return Dimension;
            if ("Mode".Equals(fieldName)) return Mode;
            throw new ArgumentException();
        }
    }
}
