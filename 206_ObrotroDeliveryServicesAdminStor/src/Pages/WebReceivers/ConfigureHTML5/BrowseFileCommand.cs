/*
 * Opens a file picker for one installer kind and, once the user confirms a file, passes that
 * file's name and full path back to the owning view model. Each instance is bound to one installer
 * kind when it is built. That kind picks the dialog filter and is handed back with the selection,
 * so the view model knows which platform's fields to update.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;

    using Microsoft.Win32;

    /// <summary>
    /// This command is bind to the button click of the "Set *** Path", so that
    /// it can popup a file selection dialog for user action
    /// </summary>
    public class BrowseFileCommand : CommandBase<ConfigureHTML5ViewModel>
    {
        /// <summary>
        /// OpenFileDialog filters take the form "description|pattern", so only the text after the
        /// pipe decides which files are listed.
        /// </summary>
        private const string WindowsInstallerFilter = "Executable files (*.exe) | *.exe";
        private const string MacInstallerFilter = "DMG Files (*.dmg)|*.dmg";

        /// <summary>
        /// The installer kind is fixed here for the life of the command, so separate instances
        /// serve the Windows and Mac buttons.
        /// </summary>
        public BrowseFileCommand(ConfigureHTML5ViewModel viewModel, InstallerType installerType) : base(viewModel)
        {
            InstallerType = installerType;
        }

        private InstallerType InstallerType { get; set; }

        /// <summary>
        /// Always true, so the bound button stays enabled whatever the view model state is.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Only existing files on existing paths can be confirmed, and only one at a time, so
            // the view model always receives a single real file.
            OpenFileDialog openFile = new OpenFileDialog { CheckFileExists = true, CheckPathExists = true, Multiselect = false };

            // An installer kind with no case here leaves the filter unset.
            switch (InstallerType)
            {
                case InstallerType.Mac:
                    openFile.Filter = MacInstallerFilter;
                    break;

                case InstallerType.Windows:
                    openFile.Filter = WindowsInstallerFilter;
                    break;
            }

            var dialogResult = openFile.ShowDialog();
            // ShowDialog returns a nullable bool, and cancelling or closing the dialog yields
            // false or null, so the view model is left unchanged in those cases.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // SafeFileName is the bare file name, used to build the displayed virtual path.
                // FileName is the full disk path, kept for the later upload.
                ViewModel.SetSelectedFile(openFile.SafeFileName, openFile.FileName, InstallerType);
            }
        }
    }
}
