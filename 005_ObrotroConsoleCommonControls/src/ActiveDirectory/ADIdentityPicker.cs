// Plain stand-in: the directory account picker is the Windows object picker dialog, which only
// Windows itself can show. This class carries the picker's options (scopes and filters) and its
// result, and its RunDialog reports the dialog as cancelled, so callers take the "no account
// chosen" path.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obrotro.Console.CommonControls.ActiveDirectory
{
    public enum DsopFilterMode
    {
        Disabled,
        Enabled
    }

    /// <summary>
    /// Which account types the picker offers in a scope of an up-level (Active Directory) domain.
    /// </summary>
    public class DsopFilter
    {
        public DsopFilterMode Users { get; set; }
        public DsopFilterMode Computers { get; set; }
        public DsopFilterMode UniversalGroupsDl { get; set; }
        public DsopFilterMode UniversalGroupsSe { get; set; }
        public DsopFilterMode GlobalGroupsDl { get; set; }
        public DsopFilterMode GlobalGroupsSe { get; set; }
        public DsopFilterMode DomainLocalGroupsDl { get; set; }
        public DsopFilterMode DomainLocalGroupsSe { get; set; }

        public void Clear()
        {
            Users = Computers = UniversalGroupsDl = UniversalGroupsSe = GlobalGroupsDl = GlobalGroupsSe =
                DomainLocalGroupsDl = DomainLocalGroupsSe = DsopFilterMode.Disabled;
        }
    }

    /// <summary>
    /// Which account types the picker offers in a down-level (NT4-style) domain.
    /// </summary>
    public class DsopDownLevelFilter
    {
        public bool Users { get; set; }
        public bool Computers { get; set; }
        public bool GlobalGroups { get; set; }

        public void Clear()
        {
            Users = Computers = GlobalGroups = false;
        }
    }

    /// <summary>
    /// Which account types are ticked when the picker opens.
    /// </summary>
    public class DsopDialogOptions
    {
        public bool DefaultFilterUsers { get; set; }
        public bool DefaultFilterComputers { get; set; }
        public bool DefaultFilterGroups { get; set; }
    }

    /// <summary>
    /// The options of one place the picker searches.
    /// </summary>
    public class DsopScope
    {
        public DsopScope()
        {
            DialogOptions = new DsopDialogOptions();
            DownLevelFilter = new DsopDownLevelFilter();
            Filter = new DsopFilter();
        }

        public DsopDialogOptions DialogOptions { get; private set; }
        public DsopDownLevelFilter DownLevelFilter { get; private set; }
        public DsopFilter Filter { get; private set; }
    }

    /// <summary>
    /// An account chosen in the picker.
    /// </summary>
    public class ADIdentity
    {
        public ADIdentity(string id, string displayName, string name)
        {
            Id = id;
            DisplayName = displayName;
            Name = name;
        }

        public string Id { get; private set; }
        public string DisplayName { get; private set; }
        public string Name { get; private set; }
    }

    public class ADIdentityPicker : CommonDialog
    {
        private readonly List<ADIdentity> _identities = new List<ADIdentity>();

        public ADIdentityPicker()
        {
            CatalogScope = new DsopScope();
            EnterpriseScope = new DsopScope();
            ExternalJoinedDomainScope = new DsopScope();
            JoinedDomainScope = new DsopScope();
        }

        public bool MultipleSelect { get; set; }

        /// <summary>
        /// The computer whose domain is searched; null means this computer.
        /// </summary>
        public string TargetComputerScope { get; set; }

        public DsopScope CatalogScope { get; private set; }
        public DsopScope EnterpriseScope { get; private set; }
        public DsopScope ExternalJoinedDomainScope { get; private set; }
        public DsopScope JoinedDomainScope { get; private set; }

        public IList<ADIdentity> Identities
        {
            get { return _identities; }
        }

        public override void Reset()
        {
            _identities.Clear();
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            _identities.Clear();
            return false;
        }
    }
}
