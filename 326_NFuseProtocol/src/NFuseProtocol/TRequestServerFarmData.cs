/*
 * Models a server-farm-data request whose only field is a text value named Nil. The static
 * descriptor and lookup describe that one field. The object overloads of setField and
 * getObjectField read and write it by ordinal name match, and every other accessor rejects all
 * names.
 */
namespace NFuseProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.xml.rt;
    /// <summary />
    public sealed class TRequestServerFarmData : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// The single descriptor is a UM_STRING text value, so Nil is reached only through the
        /// object overloads.
        /// </summary>
        private static readonly FieldDescriptor[] fields = { new FieldDescriptor("Nil", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary />
        public string Nil;

        /// <summary />
        public FieldDescriptor[] Fields => fields;

        /// <summary />
        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary />
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary />
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary />
        public bool setField(string fieldName, object value)
        {
            // Null passes the string cast, so setting Nil to null still returns true and leaves
            // the field null.
            if ("Nil".Equals(fieldName))
            {
                Nil = (string)value;
                return true;
            }
            return false;
        }

        /// <summary />
        public bool getBooleanField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary />
        public int getIntField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary />
        public int[] getIntArrayField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary />
        public object getObjectField(string fieldName)
        {
            // Any name other than exactly "Nil", including null, throws ArgumentException.
            if ("Nil".Equals(fieldName))
            {
                return Nil;
            }

            throw new System.ArgumentException();
        }
    }
}
