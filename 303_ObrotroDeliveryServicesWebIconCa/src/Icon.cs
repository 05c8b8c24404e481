/*
 * Holds one icon's id, size, MIME type and image bytes; every value is set only by the constructor
 * and cannot change afterwards.
 */
using System;

namespace Obrotro.DeliveryServices.Web.IconCache
{
    [Serializable]
    public class Icon
    {
        public string Id { get; private set; }
        public int Size { get; private set; }
        public string MimeType { get; private set; }
        public Byte[] PngBytes { get; private set; }

        public Icon(string id, int size, Byte[] pngBytes, string mimetype)
        {
            Id = id;
            Size = size;
            MimeType = mimetype;
            PngBytes = pngBytes;
        }
    }
}
