// The server setup's core classes (Obrotro.DeliveryServices.Install.ServerSetup.Core), not in this
// repository, written from their callers: the install model over the engine's roles, the provider
// that has the engine install the selected packages, and the setup's command line. The setup
// program creates them in Main.CxmiStart.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Unity;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>The engine's role groups and editions; Modify when a role is already installed.</summary>
    public partial class InstallModel : DataModel, IInstallModel
    {
        private readonly IUnityContainer container;
        private readonly IRoleProvider roleProvider;

        public InstallModel(IUnityContainer container)
        {
            this.container = container;
            roleProvider = container.Resolve<IRoleProvider>();
            RoleGroups = new ObservableCollection<IRoleGroup>();
            Editions = roleProvider.GetPackagesWhere(package => package is IEdition).Cast<IEdition>().ToList();
            Refresh();
            Mode = Roles.Any(role => role.InstallState == PackageState.Installed) ? InstallMode.Modify : InstallMode.Install;
        }

        public InstallMode Mode
        {
            get { return Get<InstallMode>(); }
            set { Set(value); }
        }

        public ObservableCollection<IRoleGroup> RoleGroups { get; private set; }

        public IEnumerable<IRole> Roles
        {
            get { return RoleGroups.SelectMany(group => group.Roles); }
        }

        public IList<IEdition> Editions { get; private set; }

        public IEdition CurrentEdition
        {
            get { return Get<IEdition>(); }
            private set { Set(value); }
        }

        public void SelectEdition(IEdition edition)
        {
            CurrentEdition = edition;
        }

        /// <summary>Reads the role groups again, so their states are shown as the engine has them now.</summary>
        public void Refresh()
        {
            RoleGroups.Clear();
            foreach (IRoleGroup group in roleProvider.GetPackagesWhere(package => package is IRoleGroup).ToList())
            {
                RoleGroups.Add(group);
            }
        }

        public void Cancel()
        {
            container.Resolve<ICxmiContext>().Cancel();
        }
    }

    /// <summary>Has the engine install the selected packages, in its order, on a worker thread.</summary>
    public partial class CxmiInstallProvider : IInstallProvider
    {
        private readonly ICxmiContext context;

        public CxmiInstallProvider(ICxmiContext context)
        {
            this.context = context;
        }

        public event EventHandler<InstallStatusEventArgs> InstallStatusChanged;
        public event EventHandler Error;
        public event EventHandler RebootRequested;
        public event EventHandler Completed;

        public void BeginInstall(object state)
        {
            ThreadPool.QueueUserWorkItem(unused => Install());
        }

        private void Install()
        {
            var packages = context.GetRoleProvider()
                .GetPackagesWhere(package => package.IsEnabled && !package.IsExcluded && !(package is IRoleGroup)
                    && package.InstallState != PackageState.Installed)
                .ToList();
            try
            {
                for (var i = 0; i < packages.Count; i++)
                {
                    Raise(InstallStatusChanged, new InstallStatusEventArgs { Text = packages[i].DisplayName, Value = i, Total = packages.Count });
                    context.Engine.InstallPackage(packages[i]);
                }
            }
            catch (Exception ex)
            {
                CxmiLog.Instance.Write(LogCategory.Error, "Install failed: {0}", ex.Message);
                Raise(Error, EventArgs.Empty);
                return;
            }

            string rebootPending;
            if (context.Engine.PropertyStore.TryGetValue("RebootPending", out rebootPending) && rebootPending == "1")
            {
                Raise(RebootRequested, EventArgs.Empty);
            }

            Raise(Completed, EventArgs.Empty);
        }

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null) handler(this, args);
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null) handler(this, args);
        }
    }

    /// <summary>The setup process's switches, written /name or -name.</summary>
    public partial class CxmiCommandLine
    {
        private readonly IList<string> arguments;

        // The container is the setup's; the switches are those the installer process was started with.
        public CxmiCommandLine(IUnityContainer container)
        {
            arguments = Environment.GetCommandLineArgs().Skip(1).ToList();
        }

        public bool IsParameterSet(string name)
        {
            return arguments.Any(argument => string.Equals(argument.TrimStart('/', '-'), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
