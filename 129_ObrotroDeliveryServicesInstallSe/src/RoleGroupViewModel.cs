using Obrotro.Cxmi.XenApp.Interfaces;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// RoleGroup view model for installation.
    /// </summary>
    public class RoleGroupViewModel : InstallableItemViewModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RoleGroupViewModel(IRoleGroup roleGroup)
            : base(roleGroup)
        {
            // Starts empty; roles are added to the collection after construction.
            Roles = new ObservableCollection<RoleViewModel>();
            // Groups start expanded; IsExpanded raises no notification, so this value applies only
            // when bindings first read it.
            IsExpanded = true;
        }

        /// <summary>
        /// Gets or sets the collection of roles.
        /// </summary>
        public ObservableCollection<RoleViewModel> Roles { get; set; }
    }
}
