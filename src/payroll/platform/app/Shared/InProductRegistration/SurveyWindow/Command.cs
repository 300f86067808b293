/*
 * Implements ICommand by wrapping a delegate and a fixed enabled flag. Execute raises Executing
 * with cancellable arguments. It runs the delegate only if no handler set Cancel, then raises
 * Executed with the same parameter.
 */
using System;
using System.Windows.Input;

namespace InProductRegistration
{
    public class Command : ICommand
    {
        #region Private Members
        private readonly Action<object> action;
        /// <summary>
        /// CanExecute returns this value unchanged for every parameter.
        /// </summary>
        private readonly bool canExecute;
        #endregion

        #region Constructor
        public Command(Action<object> action, bool canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }
        #endregion

        #region Events
        public event CancelCommandEventHandler Executing;
        public event CommandEventHandler Executed;

        // The flag is fixed, so CanExecute never changes.
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
        #endregion

        #region ICommand Members
        public bool CanExecute(object parameter)
        {
            return canExecute;
        }

        public void Execute(object parameter)
        {
            // All Executing handlers share this one args object, so a later handler sees an
            // earlier handler's Cancel and can override it.
            CancelCommandEventArgs executingArgs = new CancelCommandEventArgs(parameter);
            if (Executing != null)
            {
                Executing(this, executingArgs);
            }
            if (executingArgs.Cancel)
            {
                return;
            }
            // Executed is raised only after the action returns, so an exception here skips it.
            action(parameter);
            if (Executed != null)
            {
                Executed(this, new CommandEventArgs(parameter));
            }
        }
        #endregion
    }
}
