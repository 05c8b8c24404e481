using System;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.DeliveryServices.Admin.Presentation;
using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public partial class AddGroupFromADCommand
    {
        /// <summary>
        /// Picks groups from the directory and adds each one chosen, by name and SID.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                var groups = ActiveDirectoryUIService.ShowGroupPicker(new DefaultDialogHost(ScopeNodeBase.ParentModalWindow), true);
                if (groups == null)
                {
                    return;
                }

                foreach (var group in groups)
                {
                    ViewModel.AddGroup(group.Name, group.Sid.ToUpper());
                }
            }
            catch (Exception exception)
            {
                ViewModel.MessageBoxProvider.ShowError(Axe.Resources.AddGroupFromADCommand_Error, exception);
            }
        }
    }
}
