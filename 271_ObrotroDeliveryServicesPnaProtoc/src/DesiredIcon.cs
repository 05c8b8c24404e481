/*
 * Holds an optional icon request (bits per pixel, size, format) that the data contract serializer
 * maps to an "icon" element in the given namespace.
 */
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    [DataContract(Name = "icon", Namespace = "urn:schemas-obrotro-com:xenapp:uiconfig")]
    internal class DesiredIcon
    {
        /// <summary>
        /// Order fixes the element sequence as bpp, size, format; nullable ints leave a missing
        /// element as null rather than zero.
        /// </summary>
        [DataMember(Name = "bpp", Order = 0, IsRequired = false)]
        internal int? Bpp { get; set; }

        [DataMember(Name = "size", Order = 1, IsRequired = false)]
        internal int? Size { get; set; }

        [DataMember(Name = "format", Order = 2, IsRequired = false)]
        internal string Format { get; set; }
    }
}
