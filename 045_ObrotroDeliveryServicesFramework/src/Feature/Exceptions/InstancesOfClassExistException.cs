using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Thrown when a feature class is to be removed while instances of it exist.
    /// </summary>
    [Serializable]
    public class InstancesOfClassExistException : Exception
    {
        protected InstancesOfClassExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public InstancesOfClassExistException() { }

        public InstancesOfClassExistException(Guid classId)
            : base(string.Format("Instances of feature class {0} exist.", classId))
        {
            ClassId = classId;
        }

        public Guid ClassId { get; private set; }
    }
}
