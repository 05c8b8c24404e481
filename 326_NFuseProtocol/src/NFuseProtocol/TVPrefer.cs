/*
 * Holds a launch preference: a boolean applimit attribute plus path, command-line argument and
 * working-directory strings. A static descriptor table and a tag lookup describe the four members.
 * TDetails keeps one of these in its VPrefer member. The bool applimit moves only through
 * setField(bool) and getBooleanField, and the three strings only through setField(object) and
 * getObjectField.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TVPrefer : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public bool applimit;

        public string Path;

        public string CommandLineArgument;

        public string WorkingDirectory;

        /// <summary>
        /// applimit is the only UM_BOOL and UM_ATTRIBUTE entry; the other three are UM_STRING with
        /// UM_TEXT_VALUE.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("applimit", com.obrotro.xml.rt.FieldType.UM_BOOL, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
                new com.obrotro.xml.rt.FieldDescriptor("Path", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("CommandLineArgument", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("WorkingDirectory", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE)
            };

        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Must follow fields, since static initializers run in text order; a duplicate tag throws
        /// at type initialization.
        /// </summary>
        private static readonly Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        /// <summary>
        /// Only "applimit" is accepted; any other name returns false, leaving the flag at its
        /// default of false.
        /// </summary>
        public bool setField(string fieldName, bool value) {
            if ("applimit".Equals(fieldName)) {
                this.applimit = ((bool)(value));
                return true;
            }
            return false;
        }

        /// <summary>
        /// There are no int members, so any name is refused.
        /// </summary>
        public bool setField(string fieldName, int value) {
            return false;
        }

        /// <summary>
        /// The three strings are matched by exact, case-sensitive name. "applimit" is not listed,
        /// so it returns false here even with a boxed bool. A non-string value for a listed name
        /// throws InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("Path".Equals(fieldName)) {
                this.Path = ((string)(value));
                return true;
            }
            if ("CommandLineArgument".Equals(fieldName)) {
                this.CommandLineArgument = ((string)(value));
                return true;
            }
            if ("WorkingDirectory".Equals(fieldName)) {
                this.WorkingDirectory = ((string)(value));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// The only way to read applimit; any other name throws ArgumentException.
        /// </summary>
        public bool getBooleanField(string fieldName) {
            if ("applimit".Equals(fieldName)) {
                return this.applimit;
            }
            throw new ArgumentException();
        }
        
        public int getIntField(string fieldName) {
            throw new ArgumentException();
        }
        
        public int[] getIntArrayField(string fieldName) {
            throw new ArgumentException();
        }
        
        /// <summary>
        /// Returns the three strings, null if never set. "applimit" or any other name throws
        /// ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("Path".Equals(fieldName)) {
                return this.Path;
            }
            if ("CommandLineArgument".Equals(fieldName)) {
                return this.CommandLineArgument;
            }
            if ("WorkingDirectory".Equals(fieldName)) {
                return this.WorkingDirectory;
            }
            throw new ArgumentException();
        }
    }
}
