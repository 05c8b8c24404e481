// The server setup's install contracts (Obrotro.DeliveryServices.Install.ServerSetup.Core), not in this
// repository: the model of roles and editions and the provider that runs the install, with the
// members the setup screens call. The setup program registers the implementations.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.Cxmi.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    public enum InstallMode
    {
        Install,
        Modify,
        Uninstall
    }

    /// <summary>Roles, editions and mode of the setup; raises PropertyChanged for Mode.</summary>
    public partial interface IInstallModel : INotifyPropertyChanged
    {
        InstallMode Mode { get; set; }
        ObservableCollection<IRoleGroup> RoleGroups { get; }
        IEnumerable<IRole> Roles { get; }
        IList<IEdition> Editions { get; }
        IEdition CurrentEdition { get; }
        void SelectEdition(IEdition edition);
        /// <summary>Checks the prerequisites' install state again.</summary>
        void Refresh();
        void Cancel();
    }

    public partial class InstallStatusEventArgs : EventArgs
    {
        public string Text { get; set; }
        public double Value { get; set; }
        public double Total { get; set; }
    }

    /// <summary>Runs the install of the selected packages and reports on it.</summary>
    public partial interface IInstallProvider
    {
        event EventHandler<InstallStatusEventArgs> InstallStatusChanged;
        event EventHandler Error;
        event EventHandler RebootRequested;
        event EventHandler Completed;
        void BeginInstall(object state);
    }
}
