/*
 * Adapts an execute delegate and an optional condition to ICommand for binding in the views.
 */
using System;
using System.Windows.Input;

namespace Libraries.UI.Framework
{
    /// <summary>
    /// ICommand that forwards to the delegate given at construction.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> commandAction;
        private readonly Predicate<object> commandCondition;

        public DelegateCommand(Action<object> executeFunction, Predicate<object> canExecute = null)
        {
            commandAction = executeFunction;
            commandCondition = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// With no condition the command can always run; otherwise the predicate's answer for the
        /// same parameter decides.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return commandCondition == null || commandCondition(parameter);
        }

        public void Execute(object parameter)
        {
            // Runs the action without consulting the condition, so a direct call runs it even when
            // CanExecute is false.
            commandAction(parameter);
        }
    }
}
