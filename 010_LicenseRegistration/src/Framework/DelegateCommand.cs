using System;
using System.Windows.Input;

namespace LicenseRegistration.Framework
{
    /// <summary>
    /// ICommand that runs the delegate given at construction, so a view model can offer it to its view.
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
