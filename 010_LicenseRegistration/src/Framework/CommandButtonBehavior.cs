/*
 * Attaches to a Button and, on mouse-up or stylus-up, runs the bound Command with a two-item list
 * holding CommandParameter first and the event args second. It then marks the event handled. The
 * view models' agree and close commands unpack this exact list shape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Collections.Generic;

namespace LicenseRegistration.Framework
{
    public class CommandButtonBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(object), typeof(CommandButtonBehavior), new PropertyMetadata(defaultValue: null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandButtonBehavior), new PropertyMetadata(defaultValue: null));

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return (object)GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseUp += (sender, e) =>
            {
                var
                    stylusDevice = e.StylusDevice;
                // A mouse-up promoted from pen input carries a StylusDevice. Skipping it keeps one
                // pen tap from running the command twice, since PreviewStylusUp also fires.
                if (stylusDevice == null)
                {
                    // Item 0 is the parameter and item 1 the event args; the receiving commands
                    // read them by these positions.
                    Command.Execute(new List<object>() { CommandParameter, e });

                    // Handling the preview event stops the bubbling MouseUp, so the button's usual
                    // click path does not run.
                    e.Handled = true;
                }
            };
            AssociatedObject.PreviewStylusUp += (sender, e) =>
            {
                Command.Execute(new List<object>() { CommandParameter, e });
                e.Handled = true;
            };
        }
    }
}
