// Stand-in for the setup engine's role model (Obrotro.Cxmi.XenApp.Interfaces): roles, their
// features and groups, as the engine hands them to the setup screens; only called members.
using System;
using System.Collections.Generic;
using Obrotro.Cxmi.Common;

namespace Obrotro.Cxmi.XenApp.Interfaces
{
    public partial interface IFeature : IPackage
    {
    }

    public partial interface IRole : IPackage
    {
        /// <summary>All features of the role.</summary>
        IEnumerable<IFeature> Features { get; }
        IEnumerable<IFeature> RequiredFeatures { get; }
        IEnumerable<IFeature> DefaultFeatures { get; }
        IEnumerable<IFeature> OptionalFeatures { get; }
        IEnumerable<IPrerequisite> Prerequisites { get; }
        /// <summary>True for a role that is shown but cannot be chosen.</summary>
        bool IsInformational { get; }
    }

    public partial interface IRoleGroup : IPackage
    {
        IEnumerable<IRole> Roles { get; }
    }

    public partial interface IEdition
    {
        string Id { get; }
    }

    public partial interface IRoleProvider
    {
        IEnumerable<IPackage> GetPackagesWhere(Func<IPackage, bool> predicate);
    }
}
