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

        public DelegateCommand(Action<object> executeFunction)
        {
            commandAction = executeFunction;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            commandAction(parameter);
        }
    }
}
