using System;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands
{
    /// <summary>
    /// A command acting on a view model; WPF asks again whether it can run whenever input changes.
    /// </summary>
    public abstract class CommandBase<T> : ICommand
    {
        protected CommandBase(T viewModel)
        {
            ViewModel = viewModel;
        }

        public T ViewModel { get; private set; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);
    }
}
