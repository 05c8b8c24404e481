/*
 * A settable IAttributeGroup, a name plus its attribute list, which GroupManager can gather
 * through service location.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Groups
{
    public class AttributeGroup : IAttributeGroup
    {
        public string Name { get; set; }
        public IEnumerable<string> Attributes { get; set; }
    }
}
