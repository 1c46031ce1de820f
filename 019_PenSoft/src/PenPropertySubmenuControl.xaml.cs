/*
 * Shows a submenu for the pen attributes of selected strokes. It has colour and thickness lists
 * built from global presets, translucency and smoothing check boxes, and a title bar that drags
 * the submenu on its parent canvas. SetAttributes loads a stroke's DrawingAttributes into
 * CurrentPenAttributes and the lists without raising anything. User choices update
 * CurrentPenAttributes and raise OnPenPropertyAttributeChanged with a copy of it. Every raise
 * reuses one PenPropEventArgs instance, so a field that a sender does not set keeps the value an
 * earlier raise left.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// Sent by the property submenu of selected strokes: the new pen attributes, the closing, or
    /// the start and end of a drag of the submenu.
    /// </summary>
    public class PenPropEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// Only the title bar handlers send DragStarted or DragCompleted, and the status goes back
        /// to SubmenuNoDragging right after each raise.
        /// </summary>
        public enum SubmenuControlDragStatus
        {
            SubmenuNoDragging,
            DragStarted,
            DragCompleted,
        }

        public SubmenuControlDragStatus ControlDragstatus = SubmenuControlDragStatus.SubmenuNoDragging;
        public PenSubmenuControlAttributes PenAttributes = new PenSubmenuControlAttributes();
        /// <summary>
        /// This is true on attribute changes and false on closing. Drag raises leave it as it was.
        /// </summary>
        public bool isPropertyChange;
        public bool visibilityChange;
        /// <summary>
        /// This is also true when translucency is toggled.
        /// </summary>
        public bool IsColorChanged;
        public bool IsThicknessChanged;

        public PenPropEventArgs() : base(SMSubmenuEventArgsType.PropertyButtonView)
        {
        }
    }

    /// <summary>
    /// The colour, thickness, translucency and smoothing of selected strokes, opened from their
    /// context menu. The title bar drags the submenu.
    /// </summary>
    public partial class PenPropertySubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<PenPropEventArgs> OnPenPropertyAttributeChanged;

        public PenSubmenuControlAttributes CurrentPenAttributes { get; set; } = new PenSubmenuControlAttributes();

        /// <summary>
        /// Handlers receive this same object on every raise.
        /// </summary>
        private readonly PenPropEventArgs propEventArgs = new PenPropEventArgs();
        private readonly ObservableCollection<PenColorButton> colorItems = new ObservableCollection<PenColorButton>();
        private readonly ObservableCollection<PenThicknessButton> thicknessItems = new ObservableCollection<PenThicknessButton>();
        /// <summary>
        /// Holds the pointer position in the parent's coordinates at the last drag step. It is null
        /// when no drag is under way, and the move and button-up handlers check for that.
        /// </summary>
        private Point? dragStart;

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public PenPropertySubmenuControl(DrawingAttributes attributes)
        {
            InitializeComponent();
            foreach (Globals.ColorsList color in Globals.MenuColors)
            {
                colorItems.Add(new PenColorButton { Text = color.ToString(), ColorValue = Globals.GetColorValueBasedOnCUDSetting(color) });
            }
            for (int i = 0; i < Globals.MenuThicknesses.Length; i++)
            {
                double thickness = Globals.MenuThicknesses[i];
                // Each thickness icon is chosen by the preset's position in MenuThicknesses.
                thicknessItems.Add(new PenThicknessButton { PenThickness = thickness, Text = thickness.ToString(), ImagePath = Globals.ThicknessIconPath(i) });
            }
            ColorView.ItemsSource = colorItems;
            ThicknessView.ItemsSource = thicknessItems;
            DisplayTitle = Properties.Resources.ResourceManager.GetString("Pen");
            SubmenuSquareMenuMode = SquareMenuMode.PenMode;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
            // This call comes after the lists are filled so that SetAttributes can find matching
            // items to select.
            SetAttributes(attributes);
        }

        /// <summary>
        /// Shows the attributes of the selected stroke; nothing is sent to the window.
        /// </summary>
        public void SetAttributes(DrawingAttributes attributes)
        {
            if (attributes == null)
            {
                // A null argument leaves the previous attributes and selections in place.
                return;
            }
            Color color = attributes.Color;
            // Any alpha below 255, or a highlighter, counts as translucent. The alpha is then
            // forced to 255 so that the colour can match an opaque preset. For example, a stroke
            // colour with alpha 128 is shown as translucent, with its opaque colour selected.
            CurrentPenAttributes.IsPenTranslucent = color.A < 255 || attributes.IsHighlighter;
            color.A = 255;
            CurrentPenAttributes.PenColor = color;
            CurrentPenAttributes.PenThickness = attributes.Width;
            CurrentPenAttributes.IsPenSmoothing = attributes.FitToCurve;
            CurrentPenAttributes.IgnorePressure = attributes.IgnorePressure;
            // FirstOrDefault gives null when no preset matches, which clears the selection. The
            // thickness needs an exact match, so a width of 2.5 selects nothing unless a preset is
            // 2.5.
            ColorView.SelectedItem = colorItems.FirstOrDefault(p => p.ColorValue == color);
            ThicknessView.SelectedItem = thicknessItems.FirstOrDefault(p => p.PenThickness == attributes.Width);
            TranslucentCheckBox.IsChecked = CurrentPenAttributes.IsPenTranslucent;
            SmoothingCheckBox.IsChecked = CurrentPenAttributes.IsPenSmoothing;
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // These flags are set on the shared args before the base class shows the submenu.
            propEventArgs.IsClosing = false;
            propEventArgs.visibilityChange = true;
            base.LoadSubmenu(location, refWidth, refHeight);
        }

        /// <summary>
        /// Tells the window the new attributes and which of colour and thickness changed.
        /// </summary>
        private void Publish(bool colorChanged, bool thicknessChanged)
        {
            propEventArgs.IsColorChanged = colorChanged;
            propEventArgs.IsThicknessChanged = thicknessChanged;
            // MemberwiseClone copies the attributes, and all their members are value types or
            // strings. Later edits to CurrentPenAttributes therefore do not change the attributes
            // a handler already received.
            propEventArgs.PenAttributes = (PenSubmenuControlAttributes)CurrentPenAttributes.Clone();
            propEventArgs.ControlDragstatus = PenPropEventArgs.SubmenuControlDragStatus.SubmenuNoDragging;
            propEventArgs.isPropertyChange = true;
            propEventArgs.visibilityChange = false;
            propEventArgs.IsClosing = false;
            OnPenPropertyAttributeChanged?.Invoke(this, propEventArgs);
        }

        private void Item_PreviewClick(object sender, InputEventArgs e)
        {
            OnPress(e, () => ItemSelected(sender));
        }

        private void ItemSelected(object sender)
        {
            // Each list item's DataContext is its bound button. Any other kind of item is ignored.
            object item = (sender as FrameworkElement).DataContext;
            if (item is PenColorButton color)
            {
                ColorView.SelectedItem = color;
                CurrentPenAttributes.PenColor = color.ColorValue;
                Publish(true, false);
            }
            else if (item is PenThicknessButton thickness)
            {
                ThicknessView.SelectedItem = thickness;
                CurrentPenAttributes.PenThickness = thickness.PenThickness;
                Publish(false, true);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as unchecked.
            CurrentPenAttributes.IsPenTranslucent = TranslucentCheckBox.IsChecked == true;
            CurrentPenAttributes.IsPenSmoothing = SmoothingCheckBox.IsChecked == true;
            // Translucency changes the colour's alpha.
            Publish(sender == TranslucentCheckBox, false);
        }

        private void SendDragStatus(PenPropEventArgs.SubmenuControlDragStatus status)
        {
            propEventArgs.ControlDragstatus = status;
            OnPenPropertyAttributeChanged?.Invoke(this, propEventArgs);
            // The status is restored so that later raises which do not set it, such as closing, do
            // not report a drag.
            propEventArgs.ControlDragstatus = PenPropEventArgs.SubmenuControlDragStatus.SubmenuNoDragging;
        }

        private void TitleBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source == SubMenuCloseBtn)
            {
                // A press on the close button inside the title bar does not start a drag.
                return;
            }
            dragStart = e.GetPosition(Parent as IInputElement);
            // Capturing the mouse keeps move and button-up events coming to the title bar when the
            // pointer leaves it.
            TitleBar.CaptureMouse();
            SendDragStatus(PenPropEventArgs.SubmenuControlDragStatus.DragStarted);
        }

        private void TitleBar_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStart == null)
            {
                return;
            }
            Point now = e.GetPosition(Parent as IInputElement);
            double left = System.Windows.Controls.Canvas.GetLeft(this);
            double top = System.Windows.Controls.Canvas.GetTop(this);
            // A Canvas.Left that was never set is NaN and is treated as 0. For example, with left
            // at 100, dragStart.X at 50 and now.X at 65, the new left is 115. Updating dragStart
            // afterwards makes each step add only the newest delta.
            System.Windows.Controls.Canvas.SetLeft(this, (double.IsNaN(left) ? 0 : left) + now.X - dragStart.Value.X);
            System.Windows.Controls.Canvas.SetTop(this, (double.IsNaN(top) ? 0 : top) + now.Y - dragStart.Value.Y);
            dragStart = now;
        }

        private void TitleBar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dragStart == null)
            {
                // A button release without a drag in progress is ignored.
                return;
            }
            dragStart = null;
            TitleBar.ReleaseMouseCapture();
            SendDragStatus(PenPropEventArgs.SubmenuControlDragStatus.DragCompleted);
        }

        private void SubMenuCloseBtn_PreviewMouseUp(object sender, InputEventArgs e)
        {
            OnPress(e, CloseSubmenu);
        }

        private void CloseSubmenu()
        {
            // The submenu is unloaded before the closing raise, which reports IsClosing with
            // isPropertyChange false.
            UnloadSubmenu();
            propEventArgs.IsClosing = true;
            propEventArgs.isPropertyChange = false;
            OnPenPropertyAttributeChanged?.Invoke(this, propEventArgs);
        }
    }
}
