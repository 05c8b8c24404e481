using System;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Fields common to every directory object in a listing, including forest-level ones such as
    /// site links and subnets.
    /// </summary>
    public class AdBaseCoreObject
    {
        public string Name { get; set; }

        public Guid Guid { get; set; }

        public string DistinguishedName { get; set; }

        public string CanonicalName { get; set; }
    }

    /// <summary>
    /// Directory object that lives in a domain of a forest (users, groups, computers, domains).
    /// </summary>
    public class AdBaseObject : AdBaseCoreObject
    {
        public string DomainName { get; set; }

        public string ForestName { get; set; }
    }
}
