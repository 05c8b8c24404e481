/*
 * Wraps a parameterless action as an ICommand. Its enabled state is a settable property that calls
 * OnPropertyChanged and also raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace Obrotro.Console.CommonControls.Commands
{
    public class SimpleCommand : Obrotro.Console.Common.ModelBase, ICommand
    {
        public SimpleCommand(Action execute)
        {
            // A null action is rejected here, so Execute never has to check it.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
        }

        private readonly Action _execute;

        #region CanExecute

        private bool _canExecute = true;

        public bool CanExecute
        {
            get
            {
                return _canExecute;
            }
            set
            {
                // Only a real change notifies; assigning the current value raises nothing.
                if (_canExecute != value)
                {
                    _canExecute = value;
                    OnPropertyChanged(() => CanExecute);
                    OnCanExecuteChanged();
                }
            }
        }

        #endregion

        #region ICommand Members        

        public void Execute()
        {
            _execute();
        }

        [System.Diagnostics.DebuggerStepThrough]
        bool ICommand.CanExecute(object parameter)
        {
            // The command parameter is ignored; the answer is the stored flag.
            return _canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Runs the action whatever CanExecute holds, and discards the parameter.
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            Execute();
        }

        private void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #endregion ICommand Members
    }
}
