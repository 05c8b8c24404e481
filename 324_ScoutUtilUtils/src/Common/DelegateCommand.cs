/*
 * An ICommand that forwards to settable delegates: Execute does nothing when ExecuteAction is
 * null, and CanExecute returns true when CanExecuteFunc is null.
 */
using System;
using System.Windows.Input;

namespace ScoutUtil.Utils.Common
{
    public class DelegateCommand : ICommand
    {
        public Action<object> ExecuteAction { get; set; }
        public Func<object, bool> CanExecuteFunc { get; set; }

        public bool CanExecute(object parameter)
        {
            return CanExecuteFunc == null || CanExecuteFunc.Invoke(parameter);
        }

        /// <summary>
        /// Handlers are not stored, so this event is never raised.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public void Execute(object parameter)
        {
            if (ExecuteAction != null)
                ExecuteAction.Invoke(parameter);
        }
    }
}
