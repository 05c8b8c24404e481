/*
 * Defines the command that offers adding a group member from Active Directory. It passes the
 * matching resource text and the users view model to the shared base class, and it can reach the
 * Active Directory UI service through a private property.
 */
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Utils;
using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;

using Obrotro.Console.Common;
using Obrotro.Console.CommonControls.Services;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public partial class AddGroupFromADCommand : AddGroupMemberCommandBase
    {

        public AddGroupFromADCommand(UsersControlViewModel viewModel)
            : base(Axe.Resources.AddGroupMember_FromActiveDirectory_Text, viewModel)
        {
        }

        private IActiveDirectoryUIService ActiveDirectoryUIService
        {
            get
            {
                // The service is resolved from the container on every read, because no reference
                // is kept in a field.
                return IoC.Resolve<IActiveDirectoryUIService>();
            }
        }
    }
}
