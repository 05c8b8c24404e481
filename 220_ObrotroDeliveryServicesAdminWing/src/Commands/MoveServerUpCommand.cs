/*
 * Reuses MoveUpCommand<string> for the server list of a ConfigureXmlServiceFarmViewModel. The
 * command is disabled whenever that farm is load balanced.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class MoveServerUpCommand : MoveUpCommand<string>
    {
        #region Construction

        public MoveServerUpCommand(ConfigureXmlServiceFarmViewModel viewModel)
            : base(viewModel)
        { }

        #endregion

        #region Command Implementation

        public override bool CanExecute(object parameter)
        {
            // The load-balanced check comes first and returns false outright; only when it is
            // false does the base class's own rule apply.
            if (((ConfigureXmlServiceFarmViewModel)ViewModel).IsLoadBalanced)
            {
                return false;
            }
            return base.CanExecute(parameter);
        }

        #endregion
    }
}
