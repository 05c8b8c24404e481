/*
 * Image element carrying only the inherited Url; the typed and ICloneable Clone methods both
 * return a new ImageDto with that Url.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class ImageDto : UrlTypeDto, ICloneable
    {
        public new ImageDto Clone()
        {
            return new ImageDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new ImageDto { Url = Url };
        }
    }
}
