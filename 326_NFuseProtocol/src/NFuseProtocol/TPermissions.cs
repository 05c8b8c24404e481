/*
 * Collects permission identifiers in a string array. The single descriptor is typed
 * UM_ARRAY_STRING, and each setField call for PermissionId hands one string to ExtendArray instead
 * of assigning the field. getObjectField returns the array reference as it currently stands, and
 * the field starts out null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TPermissions : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("PermissionId", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string[] PermissionId;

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
            
            if ("PermissionId".Equals(fieldName))
            {
                // The field is passed by ref, so ExtendArray can replace the array reference
                // itself. This branch never assigns the field directly, as the scalar setters in
                // the other classes do.
                ExtendArray(ref PermissionId, (String)value);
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
            
            if ("PermissionId".Equals(fieldName))
            {
                return PermissionId;
            }
            throw new System.ArgumentException();
        }

    }
}
