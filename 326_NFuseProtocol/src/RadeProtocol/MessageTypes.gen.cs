/*
 * Defines nine XML protocol message classes. Each one pairs public fields with a static table of
 * FieldDescriptor entries and a lookup keyed by XML tag. Each class also implements string-keyed
 * accessors, so shared code can fill in or read a message by field name without knowing its
 * concrete type. A parser can take a tag, find its descriptor through FieldLookup, and hand the
 * decoded value to setField(name, Object). A writer can walk Fields in order and read each value
 * back with getObjectField. Only string, single-struct and struct-array fields appear here, so
 * every bool and int accessor refuses or throws.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
        /// <summary>
        /// Carries four string fields plus one TAppInfo struct. The descriptor table, setField and
        /// getObjectField all name the same five fields, so adding a field means updating the
        /// public field, the table and both accessors together.
        /// </summary>
        public sealed class TRequestAppStarted : BaseXmlMessage, XmlMessage
        {
        /// <summary>
        /// These public fields are plain storage with no validation; setField writes them and
        /// getObjectField reads them directly.
        /// </summary>
        public string Routing;
        public string SessionId;
        public string ClientId;
        public string ClientName;
        public TAppInfo AppInfo;

        /// <summary>
        /// Returns the one static array shared by every instance of this class, in declaration
        /// order (Routing first, AppInfo last); code that walks it sees fields in that order.
        /// </summary>
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        /// <summary>
        /// Exposes the static dictionary built from the descriptor table, so looking up a tag costs
        /// one hash lookup instead of a scan over Fields.
        /// </summary>
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// Strings are described as UM_TEXT_VALUE and the nested AppInfo as UM_STRUCT with
        /// UM_CURRENT_ELEMENT_NAME. The descriptor's field kind tells the caller which setField
        /// overload and getter apply.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("AppInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            };


        /// <summary>
        /// Static initializers run in textual order, so the fields array already exists when this
        /// runs. ToDictionary throws on a duplicate XmlTag, and that failure would surface when the
        /// type is first initialized, making the whole class unusable.
        /// </summary>
        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// No field of this message is boolean, so every name is refused with false rather than an
        /// exception.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// No field here is an int, so this overload returns false for any name, including the real
        /// ones.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// Compares the name against each known field in turn and assigns the first match. The
        /// comparison is ordinal and case-sensitive: "routing" matches nothing and the method
        /// returns false.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            // Calling Equals on the literal means a null fieldName simply compares unequal, so
            // null falls through every branch to false instead of throwing.
            if ("Routing".Equals(fieldName))
            {

                  // The cast is unchecked by any test beforehand; a non-string value raises
                  // InvalidCastException and leaves the field unchanged.
                  Routing = (string)value;
                  
                  return true;
            }

            if ("SessionId".Equals(fieldName))
            {

                  SessionId = (string)value;
                  
                  return true;
            }

            if ("ClientId".Equals(fieldName))
            {

                  ClientId = (string)value;
                  
                  return true;
            }

            if ("ClientName".Equals(fieldName))
            {

                  ClientName = (string)value;
                  
                  return true;
            }

            if ("AppInfo".Equals(fieldName))
            {

                  // The value must be a TAppInfo; anything else fails in the cast before the
                  // assignment happens.
                  AppInfo = (TAppInfo)value;
                  
                  return true;
            }
            // False tells the caller the name was not one of this message's fields; nothing was
            // changed.
            return false;
        }

        /// <summary>
        /// Always throws ArgumentException, whatever the name, since this message defines no
        /// boolean field.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Throws for every name; there is no int array field in this message.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Mirrors setField's name checks but reacts differently to an unknown name. setField
        /// reports it with false, while this getter throws ArgumentException, so callers should
        /// only ask for names found in Fields.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }

            if ("SessionId".Equals(fieldName))
            {
                return SessionId;
            }

            if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }

            if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }

            if ("AppInfo".Equals(fieldName))
            {
                return AppInfo;
            }
            // Reached for null, for a wrong-case name, or for any tag not listed in the descriptor
            // table.
            throw new ArgumentException();
             }
      }
        /// <summary>
        /// Same five fields as TRequestAppStarted in the same order, plus a trailing Reason string.
        /// </summary>
        public sealed class TRequestAppStartFailed : BaseXmlMessage, XmlMessage
        {
        public string Routing;
        public string SessionId;
        public string ClientId;
        public string ClientName;
        public TAppInfo AppInfo;
        public string Reason;

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// Reason is appended after AppInfo, so a writer walking Fields emits it last.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("AppInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("Reason", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            };


        /// <summary>
        /// Built from the six-entry table above; it holds six keys as long as each descriptor's
        /// XmlTag is distinct.
        /// </summary>
        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// Example: setField("Reason", "x") fails the five earlier checks, stores "x" in Reason and
        /// returns true. setField("Reason", 5) reaches the same branch and throws
        /// InvalidCastException at the cast.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("Routing".Equals(fieldName))
            {

                  Routing = (string)value;
                  
                  return true;
            }

            if ("SessionId".Equals(fieldName))
            {

                  SessionId = (string)value;
                  return true;
            }

            if ("ClientId".Equals(fieldName))
            {

                  ClientId = (string)value;
                  return true;
            }

            if ("ClientName".Equals(fieldName))
            {

                  ClientName = (string)value;
                  return true;
            }

            if ("AppInfo".Equals(fieldName))
            {

                  // Same single-struct handling as in TRequestAppStarted; only one AppInfo is
                  // kept, and a second call replaces the first.
                  AppInfo = (TAppInfo)value;
                  return true;
            }

            if ("Reason".Equals(fieldName))
            {

                  Reason = (string)value;
                  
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
        /// Returns the stored reference as is, so an unset field comes back as the field's default
        /// value rather than raising an error.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }

            if ("SessionId".Equals(fieldName))
            {
                return SessionId;
            }

            if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }

            if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }

            if ("AppInfo".Equals(fieldName))
            {
                return AppInfo;
            }

            if ("Reason".Equals(fieldName))
            {
                return Reason;
            }
            // Unknown or null names end here with ArgumentException; the message carries no detail
            // about which name failed.
            throw new ArgumentException();
             }
      }
        /// <summary>
        /// The smallest request shape here, carrying only the three routing and identity strings.
        /// </summary>
        public sealed class TRequestKeepAlive : BaseXmlMessage, XmlMessage
        {
        public string Routing;
        public string SessionId;
        public string ClientId;

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// Three text-valued string descriptors, looked up by tag through the dictionary declared
        /// below.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            };


        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// Each of the three names stores a string. Any other name, including "ClientName", which
        /// some sibling messages accept, returns false here.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("Routing".Equals(fieldName))
            {

                  Routing = (string)value;
                  
                  return true;
            }

            if ("SessionId".Equals(fieldName))
            {

                  SessionId = (string)value;
                  
                  return true;
            }

            if ("ClientId".Equals(fieldName))
            {

                  ClientId = (string)value;
                  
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
        /// Only the three declared names resolve; asking for a field that exists on another message
        /// type throws ArgumentException.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }

            if ("SessionId".Equals(fieldName))
            {
                return SessionId;
            }

            if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }
            throw new ArgumentException();
             }
      }
        /// <summary>
        /// Shares Routing, ClientId and ClientName with other requests, but carries Ticket where
        /// most others carry SessionId, and adds LicenseType.
        /// </summary>
        public sealed class TRequestLicense : BaseXmlMessage, XmlMessage
        {
        public string Routing;
        public string Ticket;
        public string ClientId;
        public string ClientName;
        public string LicenseType;

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// Five string descriptors, all UM_TEXT_VALUE; Ticket sits second, where SessionId appears
        /// in the sibling messages.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("LicenseType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            };


        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// Example: setField("SessionId", "s") returns false on this type because no branch checks
        /// that name. The same call on TRequestRenewLicense stores the value and returns true.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("Routing".Equals(fieldName))
            {

                  Routing = (string)value;
                  
                  return true;
            }

            if ("Ticket".Equals(fieldName))
            {

                  Ticket = (string)value;
                  
                  return true;
            }

            if ("ClientId".Equals(fieldName))
            {

                  ClientId = (string)value;
                  
                  return true;
            }

            if ("ClientName".Equals(fieldName))
            {

                  ClientName = (string)value;
                  
                  return true;
            }

            if ("LicenseType".Equals(fieldName))
            {

                  // LicenseType is the last branch; a name that fails here drops through to false.
                  LicenseType = (string)value;
                  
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
        /// Its branch order follows the descriptor table, but order has no effect on the result
        /// because the five names are distinct.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }

            if ("Ticket".Equals(fieldName))
            {
                return Ticket;
            }

            if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }

            if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }

            if ("LicenseType".Equals(fieldName))
            {
                return LicenseType;
            }
            throw new ArgumentException();
             }
      }
        /// <summary>
        /// Identical in layout to TRequestKeepAlive, with the same three strings and descriptors.
        /// The two differ only in class type, so a handler can tell them apart by type alone.
        /// </summary>
        public sealed class TRequestNewHost : BaseXmlMessage, XmlMessage
        {
        public string Routing;
        public string SessionId;
        public string ClientId;

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// Matches TRequestKeepAlive's table entry for entry.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            };


        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// Same three-way string dispatch as TRequestKeepAlive; a wrong value type throws
        /// InvalidCastException rather than returning false.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("Routing".Equals(fieldName))
            {

                  Routing = (string)value;
                  
                  return true;
            }

            if ("SessionId".Equals(fieldName))
            {

                  SessionId = (string)value;
                  
                  return true;
            }

            if ("ClientId".Equals(fieldName))
            {

                  ClientId = (string)value;
                  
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
        /// Only Routing, SessionId and ClientId resolve; anything else throws.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }

            if ("SessionId".Equals(fieldName))
            {
                return SessionId;
            }

            if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }
            throw new ArgumentException();
             }
      }
        /// <summary>
        /// Carries no SessionId or ClientId, only Routing, ClientName, an AppInfo struct and a
        /// Reason string.
        /// </summary>
        public sealed class TRequestPreLaunchError : BaseXmlMessage, XmlMessage
        {
        public string Routing;
        public string ClientName;
        public TAppInfo AppInfo;
        public string Reason;

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// Four descriptors with AppInfo third. Its UM_STRUCT kind tells a reader to route a
        /// TAppInfo object through setField(name, Object).
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("AppInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("Reason", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            };


        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// Example: setField("SessionId", "s") returns false on this type, since that field is
        /// absent.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("Routing".Equals(fieldName))
            {

                  Routing = (string)value;
                  
                  return true;
            }

            if ("ClientName".Equals(fieldName))
            {

                  ClientName = (string)value;
                  return true;
            }

            if ("AppInfo".Equals(fieldName))
            {

                  AppInfo = (TAppInfo)value;
                  return true;
            }

            if ("Reason".Equals(fieldName))
            {

                  Reason = (string)value;
                  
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
        /// Returns whatever was last stored, so a value never set comes back as the field's
        /// default.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }

            if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }

            if ("AppInfo".Equals(fieldName))
            {
                return AppInfo;
            }

            if ("Reason".Equals(fieldName))
            {
                return Reason;
            }
            throw new ArgumentException();
             }
      }
        /// <summary>
        /// Same four strings as the first four fields of TRequestAppStarted, but with no AppInfo.
        /// </summary>
        public sealed class TRequestRenewLicense : BaseXmlMessage, XmlMessage
        {
        public string Routing;
        public string SessionId;
        public string ClientId;
        public string ClientName;

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// Four text-valued string descriptors.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            };


        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// Any value for "AppInfo" is refused with false, because this message has no such field.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("Routing".Equals(fieldName))
            {

                  Routing = (string)value;
                  
                  return true;
            }

            if ("SessionId".Equals(fieldName))
            {

                  SessionId = (string)value;
                  
                  return true;
            }

            if ("ClientId".Equals(fieldName))
            {

                  ClientId = (string)value;
                  return true;
            }

            if ("ClientName".Equals(fieldName))
            {

                  ClientName = (string)value;
                  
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
        /// Resolves only the four string names; anything else throws ArgumentException.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }

            if ("SessionId".Equals(fieldName))
            {
                return SessionId;
            }

            if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }

            if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }
            throw new ArgumentException();
             }
      }
        /// <summary>
        /// The widest message here: five strings, a single TUserId struct and an array of TAppInfo.
        /// It is the only class in this set whose setField does not simply assign each value.
        /// </summary>
        public sealed class TRequestResetSession : BaseXmlMessage, XmlMessage
        {
        public string Routing;
        public string SessionId;
        public string ClientId;
        public string ClientName;
        public string LicenseType;
        public TUserId UserId;
        /// <summary>
        /// Holds repeated AppInfo entries; it starts unassigned and is filled only through the
        /// "AppInfo" branch of setField.
        /// </summary>
        public TAppInfo[] AppInfo;

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// AppInfo is marked UM_ARRAY_STRUCT rather than UM_STRUCT, which separates it from the
        /// single UserId struct. Each AppInfo item is therefore passed to setField one TAppInfo at
        /// a time, not as a whole array.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("LicenseType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("UserId", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("AppInfo", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            };


        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// For every name but AppInfo this assigns and overwrites, as in the other classes. AppInfo
        /// instead goes through ExtendArray, so successive calls do not replace one another by
        /// plain assignment.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("Routing".Equals(fieldName))
            {

                  Routing = (string)value;
                  
                  return true;
            }

            if ("SessionId".Equals(fieldName))
            {

                  SessionId = (string)value;
                  
                  return true;
            }

            if ("ClientId".Equals(fieldName))
            {

                  ClientId = (string)value;
                  return true;
            }

            if ("ClientName".Equals(fieldName))
            {

                  ClientName = (string)value;
                  
                  return true;
            }

            if ("LicenseType".Equals(fieldName))
            {

                  LicenseType = (string)value;
                  return true;
            }

            if ("UserId".Equals(fieldName))
            {

                  // Single-struct field: a second "UserId" call replaces the first value.
                  UserId = (TUserId)value;
                  return true;
            }

            if ("AppInfo".Equals(fieldName))
            {

                  // Passes the array by ref, so ExtendArray can replace the AppInfo reference
                  // itself, for example with a larger array. The value is cast to TAppInfo first,
                  // so handing in a TAppInfo[] throws InvalidCastException.
                  ExtendArray(ref AppInfo, (TAppInfo)value);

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
        /// Returns each field as stored; for AppInfo that is the whole array reference, not a
        /// single element.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }

            if ("SessionId".Equals(fieldName))
            {
                return SessionId;
            }

            if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }

            if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }

            if ("LicenseType".Equals(fieldName))
            {
                return LicenseType;
            }

            if ("UserId".Equals(fieldName))
            {
                return UserId;
            }

            if ("AppInfo".Equals(fieldName))
            {
                // Hands out the live array, not a copy, so changing an element through the result
                // changes this message.
                return AppInfo;
            }
            throw new ArgumentException();
             }
      }
        /// <summary>
        /// The only response type here; it holds just two strings, ErrorId and ErrorCode, and no
        /// routing or session fields.
        /// </summary>
        public sealed class TResponseAppClosed : BaseXmlMessage, XmlMessage
        {
        public string ErrorId;
        public string ErrorCode;

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }


        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /// <summary>
        /// Two text-valued string descriptors, so FieldLookup holds two keys.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ErrorCode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            };


        private static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }



        /// <summary>
        /// Example: setField("ErrorCode", "7") skips the ErrorId check, stores "7" and returns
        /// true. setField("Routing", "r") returns false because this response has no routing field.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("ErrorId".Equals(fieldName))
            {

                  ErrorId = (string)value;
                  return true;
            }

            if ("ErrorCode".Equals(fieldName))
            {

                  ErrorCode = (string)value;
                  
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
        /// Only ErrorId and ErrorCode resolve; any other name throws.
        /// </summary>
        public Object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }

            if ("ErrorCode".Equals(fieldName))
            {
                return ErrorCode;
            }
            // Same failure rule as every other getObjectField here: an unknown or null name throws
            // ArgumentException rather than returning null.
            throw new ArgumentException();
             }
      }
    }
