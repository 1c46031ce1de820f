/*
 * Turns a press on the attached element into a confirmed command call. Mouse, stylus and touch
 * presses each mark the event handled and call DeleteStickynote. That method climbs the visual
 * tree from CommandParameter to find an owner window, shows a Yes/No message owned by it, and runs
 * Command with CommandParameter only on Yes.
 */
using PenSoft.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;

namespace PenSoft.StickyNote.Framework
{
    public class CommandBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandBehavior), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandBehavior), new PropertyMetadata(default(object)));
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
            base.OnAttached();

            // A mouse press that carries a StylusDevice was promoted from stylus input; returning
            // here keeps it from raising the confirmation a second time next to the StylusDown
            // handler.
            base.AssociatedObject.MouseDown += (sender, e) =>
            {
                if (e.StylusDevice != null)
                    return;
                DeleteStickynote();
                // Marking the press handled stops it from routing further up to ancestor elements.
                e.Handled = true;
            };

            base.AssociatedObject.StylusDown += (object sender, StylusDownEventArgs e) =>
             {
                 DeleteStickynote();
                 e.Handled = true;
             };

            base.AssociatedObject.TouchDown += (object sender, TouchEventArgs e) =>
             {
                 DeleteStickynote();

                 e.Handled = true;
             };
        }

        /// <summary>
        /// Climbs parents until a MainWindow is reached or there is no parent left. It returns the
        /// MainWindow if one lies above, otherwise the topmost visual ancestor, or the start
        /// element itself when it has no parent.
        /// </summary>
        DependencyObject GetTopLevelParent(DependencyObject current)
        {
            while (VisualTreeHelper.GetParent(current) != null)
            {
                current = VisualTreeHelper.GetParent(current);

                if(current is MainWindow)
                {
                    break;
                }
            }

            return current;
        }


        void DeleteStickynote()
        {
            // Starting at No means the command runs only after an explicit Yes; if the dialog is
            // not shown, nothing is executed.
            MessageBoxResult closeStickyNoteResult = MessageBoxResult.No;

            // The owner lookup starts from the bound parameter taken as a UserControl; when the
            // top of the tree is not a Window the owner is null.
            Window stickyNoteViewWin = this.GetTopLevelParent(this.CommandParameter as UserControl) as Window;

            // The dialog is shown only from the dispatcher's own thread. Invoke returns after the
            // delegate has run, so the answer is set before it is checked below.
            if (Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    closeStickyNoteResult = Globals.ShowPensoftMessage(Resources.DeleteObjectConfirm, MessageBoxButton.YesNo, MessageBoxImage.Question, stickyNoteViewWin);
                }));
            }

            if (MessageBoxResult.Yes == closeStickyNoteResult)
            {
                this.Command.Execute(this.CommandParameter);
            }
        }
    }
}
