/*
 * Lets the user pick a .zip or .zipx archive in a standard open-file dialog and passes the chosen
 * path to the import-and-select view model through UpdateImportLocation; the command is always
 * enabled.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
        public class BrowseFileCommand : CommandBase<VServerDisplay.ImportAndSelectVServerViewModel>
        {
            public BrowseFileCommand(VServerDisplay.ImportAndSelectVServerViewModel viewModel)
                : base(viewModel)
            {
            }

            public override bool CanExecute(object parameter)
            {
                return true;
            }

            public override void Execute(object parameter)
            {
                OpenFileDialog dialog = new OpenFileDialog { Filter = "Compressed Zip Files (*.zip, *.zipx) | *.zip; *.zipx" };

                // ShowDialog returns a nullable bool, and only an explicit true means a file was
                // chosen; false or null (dialog dismissed) leaves the current import location
                // untouched.
                bool? result = dialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    string file = dialog.FileName;
                    if (!String.IsNullOrEmpty(file))
                    {
                        ViewModel.UpdateImportLocation(file);
                    }
                }
            }
        }
}
