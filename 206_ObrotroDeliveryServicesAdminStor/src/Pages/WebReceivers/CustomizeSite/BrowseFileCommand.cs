/*
 * Opens a file picker limited to common image extensions and passes the chosen path to
 * CustomizeSitePageViewModel.UpdateLogoLocation. The LogoType given at construction decides which
 * logo slot receives the path.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CustomizeSite
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;
    using Microsoft.Win32;

    /// <summary>
    /// Command for browsing local file for use as the logo
    /// </summary>
    public class BrowseFileCommand : CommandBase<CustomizeSitePageViewModel>
    {
        /// <summary>
        /// Logo slot this instance fills. When the view-model-only constructor is used, it keeps
        /// the enum's default value.
        /// </summary>
        private LogoType Logo { get; set; }

        public BrowseFileCommand(CustomizeSitePageViewModel viewModel, LogoType logoType)
            : this(viewModel)
        {
            Logo = logoType;
        }

        public BrowseFileCommand(CustomizeSitePageViewModel viewModel)
            : base(viewModel)
        {
            
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var fileDialog = new OpenFileDialog
                {
                    Filter = "Image files (*.jpg, *.jpeg, *.png, *.gif, *.bmp) | *.jpg; *.jpeg; *.png; *.gif; *.bmp"
                };

            var result = fileDialog.ShowDialog();

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no selection.
            if (result == true)
            {
                var filename = fileDialog.FileName;

                if (!string.IsNullOrEmpty(filename))
                {
                    ViewModel.UpdateLogoLocation(filename, Logo);
                }
            }
        }
    }
}
