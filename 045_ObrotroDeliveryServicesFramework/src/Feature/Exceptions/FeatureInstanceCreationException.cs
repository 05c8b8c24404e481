/*
 * An exception that can carry an assembly name and a type name, both kept as strings in the
 * exception's Data dictionary. No constructor sets them, so callers assign the properties after
 * construction.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    [Serializable]
    public class FeatureInstanceCreationException : Exception
    {
        /// <summary>
        /// Data keys for the assembly and type names.
        /// </summary>
        private const string ASSEMBLY_KEY = "Assembly";

        private const string TYPE_KEY = "Type";

        public string Assembly
        {
            get
            {
                // Returns null until the setter has stored a string under the key.
                return Data[ASSEMBLY_KEY] as string;
            }

            set
            {
                Data[ASSEMBLY_KEY] = value;
            }
        }

        public string Type
        {
            get
            {
                // The as cast returns null for a missing or non-string entry.
                return Data[TYPE_KEY] as string;
            }

            set
            {
                Data[TYPE_KEY] = value;
            }
        }

        protected FeatureInstanceCreationException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FeatureInstanceCreationException()
        { }

        public FeatureInstanceCreationException(string message) : base(message)
        { }

        public FeatureInstanceCreationException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
