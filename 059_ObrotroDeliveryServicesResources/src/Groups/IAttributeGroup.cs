/*
 * Named list of attribute names; GroupManager matches Name case-insensitively against requested
 * groups.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Groups
{
    public interface IAttributeGroup
    {
        string Name { get; }
        IEnumerable<string> Attributes { get; }
    }
}
