/*
 * An exception that records which feature class id was involved, storing the Guid as a string in
 * the exception's Data dictionary so the value travels with the exception rather than in a
 * separate field. The Guid-taking constructor sets the id; the remaining constructors leave it
 * unset, and reading it then yields Guid.Empty.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// This exception is thrown if a feature class is added to a controller more than once
    /// </summary>
    [Serializable]
    public class ClassAlreadyAddedException : Exception
    {
        /// <summary>
        /// The Data key under which the class id is stored.
        /// </summary>
        private const string FEATURE_CLASS_KEY = "FeatureClass";

        public Guid ClassId
        {
            get
            {
                // A null or non-string entry fails this cast and the getter returns Guid.Empty
                // instead of throwing.
                var id = Data[FEATURE_CLASS_KEY] as string;
                if (id == null)
                {
                    return Guid.Empty;
                }

                return new Guid(id);
            }

            set
            {
                // Guid.ToString gives the hyphenated form, which new Guid(string) parses back, so
                // set then get returns the same id.
                Data[FEATURE_CLASS_KEY] = value.ToString();
            }
        }

        public ClassAlreadyAddedException(Guid classId)
        {
            ClassId = classId;
        }

        protected ClassAlreadyAddedException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public ClassAlreadyAddedException()
        { }

        public ClassAlreadyAddedException(string message) : base(message)
        { }

        public ClassAlreadyAddedException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
