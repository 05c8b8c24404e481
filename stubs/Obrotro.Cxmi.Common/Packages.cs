// Stand-in for the setup engine's package model (Obrotro.Cxmi.Common): the engine hands these
// packages to the setup screens; only the members those screens call are declared.
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.Cxmi.Common
{
    public enum PackageState
    {
        Unknown,
        Installing,
        Installed,
        NotInstalled,
        NotInstalledRebootRequired,
        NotInstalledPendingReboot,
        InstallFailed,
        NewerVersionInstalled,
        Uninstalling,
        Legacy
    }

    public enum PrerequisiteType
    {
        InstallOnly,
        AutoDeploy,
        RequiresReboot,
        RequiresRebootToInstall
    }

    /// <summary>An installable unit; raises PropertyChanged for InstallState, IsEnabled and IsExcluded.</summary>
    public partial interface IPackage : INotifyPropertyChanged
    {
        string Id { get; }
        string DisplayName { get; }
        string HelpText { get; }
        string Notes { get; }
        PackageState InstallState { get; }
        bool IsEnabled { get; }
        bool IsExcluded { get; }
        /// <summary>The packages this one needs.</summary>
        IEnumerable<IPackage> Requires { get; }
        /// <summary>Selects the package; false when the engine refuses.</summary>
        bool Enable();
        /// <summary>Deselects the package; false when the engine refuses.</summary>
        bool Disable();
    }

    public partial interface IPrerequisite : IPackage
    {
        PrerequisiteType RequiredAction { get; }
    }
}
