/*
 * Validates and normalizes a farm zone name typed into the shared add/edit string dialog. Validate
 * runs its checks in a fixed order: empty, then illegal characters, then duplicate. It records the
 * first failure in IsValid and InvalidReason, and a name that passes every check gets IsValid true
 * and a null reason. CleanStringValue only trims surrounding whitespace and passes null through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.StringDialog;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.StoreFront.Model.Store;
using Resources = Obrotro.DeliveryServices.Admin.Wing.Common.Properties.Resources;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    public class AddEditFarmZoneDialogViewModelHelper : IAddEditStringDialogViewModelHelper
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

        /// <summary>
        /// Each failing branch sets both properties except the illegal-character branch, whose
        /// message is written by IsValidZoneName as a side effect.
        /// </summary>
        public void Validate(AddEditStringDialogViewModel viewModel)
        {
            if (string.IsNullOrEmpty(viewModel.StringValue))
            {
                IsValid = false;
                InvalidReason = Resources.AddEditFarmZoneDialogHelper_EnterZoneName;
            }
            else if (!IsValidZoneName(viewModel.StringValue))
            {
                IsValid = false;
            }
            else if (IsDuplicateName(viewModel))
            {
                IsValid = false;
                InvalidReason = Resources.AddEditFarmZoneDialogHelper_NameAlreadyExists;
            }
            else
            {
                IsValid = true;
                InvalidReason = null;
            }
        }

        /// <summary>
        /// Matches against the parent's Items while ignoring case. In edit mode a name that is
        /// unchanged apart from case is never a duplicate, so renaming "North" to "NORTH" passes.
        /// </summary>
        private bool IsDuplicateName(AddEditStringDialogViewModel viewModel)
        {
            if (viewModel.IsEditMode && string.Equals(viewModel.InitialStringValue, viewModel.StringValue, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return viewModel.ParentViewModel.Items.Any(zone => string.Equals(zone, viewModel.StringValue, StringComparison.OrdinalIgnoreCase));
        }

        private bool IsValidZoneName(string stringValue)
        {
            if (Zones.ContainsIllegalCharacters(stringValue))
            {
                InvalidReason = string.Format(Resources.AddEditFarmZoneDialogHelper_IllegalCharactersInName_Format, JoinChars(Zones.IllegalCharacters));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Puts a single space between characters, so 'a', 'b', 'c' gives "a b c". An empty
        /// sequence gives an empty string.
        /// </summary>
        private string JoinChars(IEnumerable<char> chars)
        {
            var sb = new StringBuilder();
            foreach(var c in chars)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }
                
                sb.Append(c);
            }

            return sb.ToString();
        }
    }
}
