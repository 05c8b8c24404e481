/*
 * Adapts a parameterless Action and an optional Func<bool> guard to WPF's ICommand, so menu
 * entries can bind to plain delegates. The command parameter is never read.
 */
using System;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.ContextMenu
{
    public class RelayCommand : ICommand
    {
        #region Private Properties

        private Action MethodToExecute
        {
            get;
            set;
        }

        private Func<bool> CanExecuteEvaluator
        {
            get;
            set;
        }

        #endregion Private Properties

        #region Constructors

        /// <summary>
        /// The action is required, while a null guard means the command can always execute.
        /// </summary>
        public RelayCommand(Action methodToExecute, Func<bool> canExecuteEvaluator = null)
        {
            if (methodToExecute == null)
            {
                throw new ArgumentNullException("methodToExecute");
            }

            MethodToExecute = methodToExecute;
            CanExecuteEvaluator = canExecuteEvaluator;            
        }

        #endregion

        #region ICommand

        /// <summary>
        /// Runs the action without consulting the guard, which is applied only through CanExecute.
        /// </summary>
        public void Execute(object parameter)
        {
            MethodToExecute();
        }

        /// <summary>
        /// Short-circuits: with no evaluator this returns true without calling anything.
        /// </summary>
        public bool CanExecute(object parameter)
        {            
            return CanExecuteEvaluator == null || CanExecuteEvaluator();
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
