/*
 * Carries the result of a subscription event: a name, subscription id, workflow question and its
 * URL, status and status message, plus error details, remedy hints and a leasing status. The
 * descriptor table declares eleven fields, filled one at a time by name. Ten of the fields are
 * single values that setField(object) overwrites. RemedyHint is the only array, and each matching
 * call passes one string with it, by ref, to ExtendArray. Because no field is boolean or int, the
 * bool and int overloads return false and the typed getters throw; values come out through
 * getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol
{
    public sealed class TResponseSubscriptionEvent : BaseXmlMessage, XmlMessage
    {
        public string InName;

        public string SubscriptionId;

        public string WorkflowQuestion;

        public string WorkflowQuestionURL;

        public string SubscriptionStatus;

        public string SubscriptionStatusMessage;

        public string ErrorId;

        public string BrowserError;

        public TMPSError MPSError;

        public string[] RemedyHint;

        public string LeasingStatus;

        /// <summary>
        /// MPSError is the one struct, placed by the current element name. Every other entry,
        /// including the RemedyHint array, is a text value.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[11]
        {
            new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SubscriptionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("WorkflowQuestion", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("WorkflowQuestionURL", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SubscriptionStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SubscriptionStatusMessage", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields => fields;

        /// <summary>
        /// A static lookup keyed by XmlTag, built once from fields. Adding a descriptor whose tag
        /// repeats an existing one makes ToDictionary throw during static initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary>
        /// Always returns false; this overload and the int one below have no matching fields in
        /// this type.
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
        /// The names are tested in descriptor order, one ordinal string comparison each. For
        /// example, "SubscriptionStatus" is compared against four names before it matches on the
        /// fifth, and an unknown name goes through all eleven and returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            // Every branch except MPSError and RemedyHint casts to string. A non-string value
            // throws InvalidCastException there; null passes the cast and clears the field.
            if ("InName".Equals(fieldName))
            {
                InName = (string)value;
                return true;
            }
            if ("SubscriptionId".Equals(fieldName))
            {
                SubscriptionId = (string)value;
                return true;
            }
            if ("WorkflowQuestion".Equals(fieldName))
            {
                WorkflowQuestion = (string)value;
                return true;
            }
            if ("WorkflowQuestionURL".Equals(fieldName))
            {
                WorkflowQuestionURL = (string)value;
                return true;
            }
            if ("SubscriptionStatus".Equals(fieldName))
            {
                SubscriptionStatus = (string)value;
                return true;
            }
            if ("SubscriptionStatusMessage".Equals(fieldName))
            {
                SubscriptionStatusMessage = (string)value;
                return true;
            }
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            // Unlike the scalar fields, a repeated RemedyHint element does not overwrite. Each
            // value is handed with the array to ExtendArray.
            if ("RemedyHint".Equals(fieldName))
            {
                ExtendArray(ref RemedyHint, (string)value);
                return true;
            }
            if ("LeasingStatus".Equals(fieldName))
            {
                LeasingStatus = (string)value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Throws ArgumentException for any name, as do the int and int-array getters, because no
        /// field has those types.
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
        /// Returns each stored value as object, null where it was never set. RemedyHint is returned
        /// as the array reference itself, and an unknown name throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("InName".Equals(fieldName))
            {
                return InName;
            }
            if ("SubscriptionId".Equals(fieldName))
            {
                return SubscriptionId;
            }
            if ("WorkflowQuestion".Equals(fieldName))
            {
                return WorkflowQuestion;
            }
            if ("WorkflowQuestionURL".Equals(fieldName))
            {
                return WorkflowQuestionURL;
            }
            if ("SubscriptionStatus".Equals(fieldName))
            {
                return SubscriptionStatus;
            }
            if ("SubscriptionStatusMessage".Equals(fieldName))
            {
                return SubscriptionStatusMessage;
            }
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            if ("LeasingStatus".Equals(fieldName))
            {
                return LeasingStatus;
            }
            throw new ArgumentException();
        }
    }
}
