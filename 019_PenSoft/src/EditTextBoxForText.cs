using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PenSoft;

namespace SquareMenu
{
    /// <summary>
    /// The text box the text tool opens on the board to type or edit a text object. It sits at
    /// the given place and angle, takes the focus when shown, and reports once that editing is
    /// over when it loses the keyboard focus or Escape is pressed.
    /// </summary>
    public class EditTextBoxForText : TextBox
    {
        public delegate void EditingCompletedHandler(object sender, object squarMenuObj, Point location, double rotation);

        public event EditingCompletedHandler OnEditingCompleted;

        /// <summary>
        /// The text object this box edits once it was placed on the board (an ObjectInfoData);
        /// null for a box not yet placed.
        /// </summary>
        public object objectInfoForNewTextBox;

        private readonly Squaremenu squareMenu;
        private readonly Point location;
        private readonly double rotation;
        private bool completed;

        public EditTextBoxForText(SDKCanvas drawingCanvas, MainWindow mainWindow, Squaremenu squareMenu, Point location, double rotation)
        {
            this.squareMenu = squareMenu;
            this.location = location;
            this.rotation = rotation;
            Canvas.SetLeft(this, location.X);
            Canvas.SetTop(this, location.Y);
            RenderTransform = new RotateTransform(rotation);
            TextWrapping = TextWrapping.Wrap;
            MinWidth = 20;
            Loaded += (s, e) => Focus();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            CompleteEditing();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                CompleteEditing();
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Tells the window once that the typing is done, with the square menu, place and angle
        /// of the box.
        /// </summary>
        private void CompleteEditing()
        {
            if (completed)
            {
                return;
            }
            completed = true;
            OnEditingCompleted?.Invoke(this, squareMenu, location, rotation);
        }
    }
}
