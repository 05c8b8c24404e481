using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Thrown when the stored settings name a parent class that no class, or more than one, has.
    /// </summary>
    [Serializable]
    public class ParentNotFoundException : Exception
    {
        private const string ParentIdKey = "ParentId";

        public Guid ParentId
        {
            get { return (Guid)Data[ParentIdKey]; }
            set { Data[ParentIdKey] = value; }
        }

        protected ParentNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public ParentNotFoundException()
        { }

        public ParentNotFoundException(string message) : base(message)
        { }

        public ParentNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
