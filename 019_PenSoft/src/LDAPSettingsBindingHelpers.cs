using System;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PenSoft
{
    /// <summary>
    /// Attached behaviour that copies what is typed in a PasswordBox into the NetworkPassword of
    /// the AuthenticationData bound to it, since PasswordBox.Password cannot be data bound.
    /// </summary>
    public static class TextPropertyBehavior
    {
        /// <summary>
        /// A readonly static dependency property used for binding the datacontext and the PasswordBox
        /// where the UI supports passing input parameter which is not directly allowed using Command
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(AuthenticationData), typeof(TextPropertyBehavior), new PropertyMetadata(null, new PropertyChangedCallback(HandleTextChanged)));

        public static AuthenticationData GetPassword(DependencyObject obj)
        {
            return (AuthenticationData)obj.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject obj, string value)
        {
            obj.SetValue(PasswordProperty, value);
        }

        /// <summary>
        /// This method will the passwordbox's value into the passowrd string of Authetication model 
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="e"></param>
        private static void HandleTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Only a PasswordBox gets the handler; on any other element setting the property does
            // nothing.
            var passwordBox = dependencyObject as PasswordBox;
            if (passwordBox != null)
            {
                // A new handler is added each time the attached value changes, and each one reads
                // the current bound value when the password changes.
                passwordBox.PasswordChanged += (sender, args) =>
                {
                    (passwordBox.GetValue(TextPropertyBehavior.PasswordProperty) as AuthenticationData).NetworkPassword =
                        passwordBox.Password;
                };
            }
        }
    }

    /// <summary>
    /// ICommand that forwards to delegates given at construction, so a view model can expose a
    /// method as a bindable command.
    /// </summary>
    public class DelegateCommand : System.Windows.Input.ICommand
    {
        /// <summary>
        /// The predicate instance used to send user input when required on condition met
        /// </summary>
        public Predicate<object> commandCondition;

        /// <summary>
        /// Memeber of ICommand interface allowing us to bind a function with different properties
        /// </summary>
        public Action<object> commandAction;

        /// <summary>
        /// The constructor to pass the Action and Predicate delegate
        /// </summary>
        /// <param name="executeFunction"></param>
        /// <param name="canExecute"></param>
        public DelegateCommand(Action<object> executeFunction, Predicate<object> canExecute = null)
        {
            commandCondition = canExecute;
            commandAction = executeFunction;
        }

        /// <summary>
        /// Memeber of ICommand interface allowing us to bind a function with different properties
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// This method will be used by ViewModel to test whether
        /// the commandCondition is true to move into the execute method
        /// This will allow us to invoke bcased on condition but not mandatory
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // With no predicate given the command can always run.
            return commandCondition == null || commandCondition(parameter);
        }

        /// <summary>
        /// This method is actual method used by ViewModel to invoke the logic as per requirement
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            commandAction(parameter);
        }
    }

    /// <summary>
    /// Returns true only when the count passed in is above one, so 0 and 1 both give false.
    /// </summary>
    public class SelectedItemsConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool expectedResult = false;
            // The bound value must be a boxed int; any other type throws InvalidCastException
            // here.
            int noOfRows = (int)value;
            if (noOfRows > 1)
            {
                expectedResult = true;
            }
            return expectedResult;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
