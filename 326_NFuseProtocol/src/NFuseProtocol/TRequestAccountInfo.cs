/*
 * Gathers TID objects under the repeated ID entry, typed UM_ARRAY_STRUCT. Each accepted setField
 * call casts its value to TID and passes it, together with the array field, to ExtendArray.
 * getObjectField returns the array reference as currently held. There are no scalar fields, so the
 * bool and int overloads return false or throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TRequestAccountInfo : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("ID", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public TID[] ID;

        public FieldDescriptor[] Fields { get { return fields; } }
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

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
            
            if ("ID".Equals(fieldName))
            {
                // Passing the field by ref lets ExtendArray put a different array in its place. A
                // value that is not a TID throws InvalidCastException before ExtendArray is
                // reached.
                ExtendArray(ref ID, (TID)value);
                return true;
            }
            return false;
        }

        public bool getBooleanField(String fieldName)
        {            
            throw new System.ArgumentException();
        }

        public int getIntField(String fieldName)
        {            
            throw new System.ArgumentException();
        }

        public int[] getIntArrayField(String fieldName)
        {            
            throw new System.ArgumentException();
        }

        public Object getObjectField(String fieldName)
        {
            
            if ("ID".Equals(fieldName))
            {
                return ID;
            }
            throw new System.ArgumentException();
        }

    }
}
