/*
 * Icon element carrying only the inherited Url; both Clone methods build a new IconDto with the
 * same Url.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class IconDto : UrlTypeDto, ICloneable
    {
        public new IconDto Clone()
        {
            return new IconDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new IconDto { Url = Url };
        }
    }
}
