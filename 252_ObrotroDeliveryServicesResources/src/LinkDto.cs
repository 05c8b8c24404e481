/*
 * Link element carrying only the inherited Url; the typed and ICloneable Clone methods both return
 * a new LinkDto holding the same Url.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class LinkDto : UrlTypeDto, ICloneable
    {
        public new LinkDto Clone()
        {
            return new LinkDto { Url = Url };
        }

        object ICloneable.Clone()
        {
            return new LinkDto { Url = Url };
        }
    }
}
