/*
 * Validates a server host name typed into the shared add/edit string dialog for a service farm.
 * Validate tries its checks in order: empty, then host name syntax through HostnameUtilities, then
 * presence in this farm's Items, then presence in the parent's AllServers. It stops at the first
 * failure and sets IsValid and a matching InvalidReason, and a name that passes every check gets
 * IsValid true and a null reason. All name comparisons go through AreServerNamesEqual, so case is
 * ignored.
 */
using System;
using System.Linq;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.StringDialog;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    public class AddEditServerDialogViewModelHelper : IAddEditStringDialogViewModelHelper
    {
        public bool IsValid { get; private set; }

        public string InvalidReason { get; private set; }

        public string CleanStringValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            return value.Trim();
        }

        public void Validate(AddEditStringDialogViewModel viewModel)
        {
            if (string.IsNullOrEmpty(viewModel.StringValue))
            {
                IsValid = false;
                InvalidReason = Resources.AddEditServerDialogViewModel_ValidateInternal_Enter_a_server_name;
            }
            else if (!HostnameUtilities.IsValidHostName(viewModel.StringValue))
            {
                IsValid = false;
                InvalidReason = Resources.AddEditServerDialogViewModel_ValidateInternal_Enter_a_valid_server_name;
            }
            else if (IsDuplicateServerName(viewModel))
            {
                IsValid = false;
                InvalidReason = Resources.AddEditServerDialogViewModel_ValidateInternal_The_server_name_you_have_specified_is_already_in_the_servers_list;
            }
            else if (IsServerNameUsedInAnotherFarm(viewModel))
            {
                IsValid = false;
                InvalidReason = Resources.AddEditServerDialogViewModel_ValidateInternal_ServerNameUsedInAnotherFarm_Error;
            }
            else
            {
                IsValid = true;
                InvalidReason = null;
            }
        }

        /// <summary>
        /// The parent view model must be a ConfigureXmlServiceFarmViewModel, or the cast throws. As
        /// in IsDuplicateServerName, an edit that keeps the original name (ignoring case) is
        /// accepted before any search runs.
        /// </summary>
        private bool IsServerNameUsedInAnotherFarm(AddEditStringDialogViewModel viewModel)
        {
            if (viewModel.IsEditMode && AreServerNamesEqual(viewModel.InitialStringValue, viewModel.StringValue))
            {
                return false;
            }

            return ((ConfigureXmlServiceFarmViewModel)viewModel.ParentViewModel).AllServers.Any(server => AreServerNamesEqual(server, viewModel.StringValue));
        }

        private bool IsDuplicateServerName(AddEditStringDialogViewModel viewModel)
        {
            // In edit mode, keeping the original name is not treated as a duplicate, so changing
            // "web01" to "WEB01" passes.
            if (viewModel.IsEditMode && AreServerNamesEqual(viewModel.InitialStringValue, viewModel.StringValue))
            {
                return false;
            }

            return viewModel.ParentViewModel.Items.Any(server => AreServerNamesEqual(server, viewModel.StringValue));
        }

        /// <summary>
        /// Two nulls count as equal and a single null does not; otherwise the comparison is ordinal
        /// and ignores case, so culture settings never affect the result.
        /// </summary>
        private bool AreServerNamesEqual(string value1, string value2)
        {
            if (value1 == null && value2 == null)
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            return value1.Equals(value2, StringComparison.OrdinalIgnoreCase);
        }
    }
}
