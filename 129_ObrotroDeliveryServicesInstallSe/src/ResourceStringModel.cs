using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.Cxmi.Common;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// Provides access to bound strings that change based on app state.
    /// </summary>
    public class ResourceStringModel: DataModel
    {
        private GuiModel _guiModel;

        /// <summary>
        /// Initializes a new ResourceStringModel.
        /// </summary>
        public ResourceStringModel(IUnityContainer container)
        {
            // GuiModel comes from the container, so this model and the wizard share the instance
            // the container hands out.
            _guiModel = container.Resolve<GuiModel>();
            _guiModel.PropertyChanged += (sender, e) =>
                {
                    switch (e.PropertyName)
                    {
                        case "Mode":
                            // Summary texts are fixed resources, so a Mode change only refreshes
                            // them and the wizard.
                            UpdateSummaryPageStrings();
                            break;

                        case "Finished":
                        case "InstallSucceeded":
                        case "RebootRequested":
                            UpdateCommitPageStrings();
                            break;
                    }
                };
            // Both updates run once at construction so bindings have text before the first
            // GuiModel change.
            UpdateSummaryPageStrings();
            UpdateCommitPageStrings();
        }

        /// <summary>
        /// Updates summary strings.
        /// </summary>
        private void UpdateSummaryPageStrings()
        {
            SummaryPageButtonText = CxmiResourceManager.GetString("InstallButtonText");
            SummaryPageInstructionText = CxmiResourceManager.GetString("ReadyToInstall");
            SummaryPageInstructionTextDetail = CxmiResourceManager.GetString("ReviewSetupNotesBeforeInstall");
            SummaryPageInstallActionText = CxmiResourceManager.GetString("InstallNow");
            _guiModel.UpdateWizard();
        }

        /// <summary>
        /// Updates status strings.
        /// </summary>
        private void UpdateCommitPageStrings()
        {
            if (_guiModel.Finished)
            {
                if (_guiModel.InstallSucceeded)
                {
                    // A successful install that requests a reboot shows the pending-reboot
                    // headline instead of the success headline.
                    CommitPageInstructionText = _guiModel.RebootRequested ?
                        CxmiResourceManager.GetString("Prerequisites.PendingReboot") :
                        CxmiResourceManager.GetString("SuccessfullyInstalledServerRoles");
                    CommitPageInstructionTextDetail = SuccessFinishText(_guiModel.CurrentEditionName);
                    CommitPageFinishNote = SuccessFinishNote(_guiModel.CurrentEditionName);
                }
                else
                {
                    // ViewLog is set only on failure and is never cleared, so it stays set if a
                    // later update reports success.
                    CommitPageInstructionText = CxmiResourceManager.GetString("XenAppServerRolesDidNotInstall");
                    CommitPageInstructionTextDetail = FailureFinishText(_guiModel.CurrentEditionName);
                    CommitPageFinishNote = FailureFinishNote(_guiModel.CurrentEditionName);
                    ViewLog = CxmiResourceManager.GetString("ViewLog");
                }
            }
            else
            {
                // While running, the finish note is not cleared, so a note set by an earlier
                // finished state would stay visible.
                CommitPageInstructionText = CxmiResourceManager.GetString("UpdatingServerRoles");
                CommitPageInstructionTextDetail = CxmiResourceManager.GetString("WaitWhileXenAppServerRolesUpdated");
            }
            // The wizard refreshes after every update, including the calls made from the
            // constructor.
            _guiModel.UpdateWizard();
        }

        /// <summary>
        /// Gets or sets binding for the summary page instruction text.
        /// </summary>
        public string SummaryPageInstructionText 
        {
            get { return Get<string>(); } 
            set { Set(value); }
        }
        
        /// <summary>
        /// Gets or sets binding for the summary page instruction text detail.
        /// </summary>
        public string SummaryPageInstructionTextDetail
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets binding for the summary page install button text.
        /// </summary>
        public string SummaryPageButtonText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets binding for the summary page install button action text.
        /// </summary>
        public string SummaryPageInstallActionText 
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets binding for the button text on the commit page.
        /// </summary>
        public string CommitPageInstructionText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the status string bound on the commit page.
        /// </summary>
        public string CommitPageInstructionTextDetail 
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets the note header for the commit page.
        /// </summary>
        public string CommitPageFinishNoteHeader
        {
            get { return CxmiResourceManager.GetString("Note"); }
        }

        /// <summary>
        /// Gets or sets the note string bound on the commit page.
        /// </summary>
        public string CommitPageFinishNote
        {
            get { return Get<string>(); }
            set { 
                if (Set(value))
                {
                    // Updated only when the note actually changes, so setting the same text again
                    // leaves the visibility flag as it is.
                    CommitPageHasFinishNote = !string.IsNullOrEmpty(value);
                } 
            }
        }

        /// <summary>
        /// True if the commit page has a note which should be displayed.
        /// </summary>
        public bool CommitPageHasFinishNote
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the string for the view local XenApp link.
        /// </summary>
        public string ViewLog
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets the success message.
        /// </summary>
        public string SuccessFinishText(string edition)
        {
            return CxmiResourceManager.GetString("InstalledXenAppWithSuccess", edition);
        }

        /// <summary>
        /// Gets the success note.
        /// </summary>
        public string SuccessFinishNote(string edition)
        {
            // The pending-reboot note takes precedence; otherwise the note warns that some server
            // roles cannot be used in the given edition.
            return _guiModel.RebootRequested
                       ? CxmiResourceManager.GetString("Status.PendingReboot")
                       : CxmiResourceManager.GetString("SomeServerRolesCannotBeUsed", edition);
        }

        /// <summary>
        /// Gets the failure message.
        /// </summary>
        public string FailureFinishText(string edition)
        {
            return CxmiResourceManager.GetString("ErrorOccuredWhileInstallingXenApp", edition);
        }

        /// <summary>
        /// Gets the failure note.
        /// </summary>
        public string FailureFinishNote(string edition)
        {
            return CxmiResourceManager.GetString("ErrorSomeRolesMayNotHaveBeenInstalled", edition);
        }
    }
}
