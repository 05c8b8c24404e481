/*
 * Forwards a boolean command parameter to the legacy support dialog view model's UpdatePnaStores;
 * the command is always executable.
 */
using System;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.LegacySupport;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    public class EnableLegacySupportCommand: ICommand
    {
        public EnableLegacySupportCommand(EnableLegacySupportDialogViewModel enableLegacySupportDialogViewModel)
        {
            EnableLegacySupportDialogViewModel = enableLegacySupportDialogViewModel;
        }

        protected EnableLegacySupportDialogViewModel EnableLegacySupportDialogViewModel { get;set; }
        
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The parameter must be a boxed bool; null or any other type makes the unboxing cast
            // throw.
            var pnaEnabled = (bool)parameter;
            EnableLegacySupportDialogViewModel.UpdatePnaStores(pnaEnabled);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
