using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace PenSoft.StickyNote.Framework
{
    /// <summary>
    /// Runs a single command when the element is pressed, whether by mouse or by stylus.
    /// </summary>
    internal class CommandResizeBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The command property
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
            typeof(ICommand), typeof(CommandResizeBehavior),
            new PropertyMetadata((ICommand)null));

        /// <summary>
        /// The command parameter property
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandResizeBehavior),
            new PropertyMetadata((object)null));

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        /// <value>
        /// The command parameter.
        /// </value>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        /// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                // Mouse events promoted from stylus input are skipped, because StylusDown already
                // ran the command for that press.
                if(e.StylusDevice != null)
                {
                    return;
                }
                this.Command.Execute(CommandParameter);
                e.Handled = true;
            };

            this.AssociatedObject.StylusDown += (object sender, StylusDownEventArgs e) =>
            {
                this.Command.Execute(CommandParameter);
                e.Handled = true;
            };
        }
    }
}
