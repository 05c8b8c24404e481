/*
 * Holds and checks the display name and SID entered in the add-member dialog. The caller must pass
 * the current members to InitializeDialog before validation runs, because ValidateInternal checks
 * the entered name and SID against them. ValidateInternal reports its outcome only through IsValid
 * and InvalidReason. SaveChangesInternal does nothing, so the entered values stay in DisplayName
 * and SecurityIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;


namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings
{
    public class AddViewGroupMemberDialogViewModel : DialogViewModelBase
    {
        private string displayName;
        private string securityIdentifier;
        private bool isReadOnly;

        /// <summary>
        /// Takes the message box service from the IoC container and hands it to the base dialog
        /// class.
        /// </summary>
        public AddViewGroupMemberDialogViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
        }

        /// <summary>
        /// Display names mapped to SID strings; names are matched against the keys and SIDs against
        /// the values.
        /// </summary>
        private Dictionary<string, string> ExistingMembers { get; set; }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (value != displayName)
                {
                    displayName = value;
                    InvokePropertyChanged("DisplayName");
                }
            }
        }

        public string SecurityIdentifier
        {
            get { return securityIdentifier; }
            set
            {
                if (value != securityIdentifier)
                {
                    securityIdentifier = value;
                    InvokePropertyChanged("SecurityIdentifier");
                }
            }
        }

        /// <summary>
        /// Unlike the other two setters, this one raises PropertyChanged even when the value has
        /// not changed.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                InvokePropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Must run before validation; a null dictionary is rejected here instead of turning up
        /// later as an exception message from ValidateInternal.
        /// </summary>
        public void InitializeDialog(Dictionary<string, string> existingMembers)
        {
            if (existingMembers == null)
            {
                throw new ArgumentNullException("existingMembers");
            }

            ExistingMembers = existingMembers;
        }

        protected override void ValidateInternal()
        {
            // Starts from valid and clears any earlier reason, so each run reports only the first
            // check that fails.
            IsValid = true;
            InvalidReason = null;

            // In read-only mode nothing is checked and the dialog stays valid.
            if (IsReadOnly)
            {
                return;
            }

            try
            {
                // Parsing comes first, so a malformed or empty SID outranks every other error: the
                // SecurityIdentifier constructor throws, and the catch below shows its message.
                var parsedSID = new SecurityIdentifier(SecurityIdentifier);
                if (string.IsNullOrEmpty(DisplayName))
                {
                    IsValid = false;
                    InvalidReason = Resources.AddViewGroupMemberDialog_EnterADisplayName;
                }
                else if (ExistingMembers.Keys.Any(k => k.Equals(DisplayName, StringComparison.OrdinalIgnoreCase)))
                {
                    // Names are compared ignoring case, so "Sales" is rejected when "sales"
                    // already exists.
                    IsValid = false;
                    InvalidReason = Resources.AddViewGroupMemberDialog_DisplayNameInUse;
                }
                else if (ExistingMembers.Values.Any(v => v.Equals(parsedSID.Value, StringComparison.OrdinalIgnoreCase)))
                {
                    // The parsed SID's Value string is compared, ignoring case, with each stored
                    // SID.
                    IsValid = false;
                    InvalidReason = Resources.AddViewGroupMemberDialog_SidAlreadyAdded;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the SID parse failure, becomes the reason shown to the
                // user.
                IsValid = false;
                InvalidReason = ex.Message;
            }
        }

        protected override void SaveChangesInternal()
        {
        }
    }
}
