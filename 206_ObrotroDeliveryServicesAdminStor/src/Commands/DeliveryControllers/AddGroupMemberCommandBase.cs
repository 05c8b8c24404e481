/*
 * Shared base for the add-group-member commands. It stores a display Text and the
 * UsersControlViewModel for subclasses, reports itself as always executable, and leaves Execute to
 * each subclass.
 */
using System;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public abstract class AddGroupMemberCommandBase : ICommand
    {
        /// <summary>
        /// Label for the command, set once by the constructor and read-only to callers.
        /// </summary>
        public string Text { get; private set; }
        protected UsersControlViewModel ViewModel { get; private set; }


        protected AddGroupMemberCommandBase(string text, UsersControlViewModel viewModel)
        {
            Text = text;
            ViewModel = viewModel;
        }
        #region ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public abstract void Execute(object parameter);
        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
