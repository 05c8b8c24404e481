// Stand-in for the WPF helper library's RelayCommand (Obrotro.Windows.Input): a command that runs
// the action it was given.
using System;
using System.Windows.Input;

namespace Obrotro.Windows.Input
{
    public partial class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
