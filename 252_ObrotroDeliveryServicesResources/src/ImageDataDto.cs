/*
 * Image variant descriptor whose size and depth are serialized as XML attributes; Clone returns a
 * new ImageDataDto with both values copied.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class ImageDataDto : ICloneable
    {
        private const string SizeAttribute = "size";
        private const string DepthAttribute = "depth";

        public object Clone()
        {
            return new ImageDataDto {Size = Size, Depth = Depth};
        }

        /// <summary>
        /// The attribute names come from the private constants, so renaming a constant changes the
        /// wire format.
        /// </summary>
        [XmlAttribute(SizeAttribute)]
        public int Size { get; set; }

        [XmlAttribute(DepthAttribute)]
        public int Depth { get; set; }
    }
}
