/*
 * Implements a context menu control whose buttons turn a press into a menu mode, then notify
 * listeners through OnMenuItemSelection. Mouse, stylus, touch and click handlers all route to
 * ItemSelected, which maps the button's Tag to a ContextMenuMode in one shared args object.
 * PublishEvent then hands subscribers a fresh copy of that object. The Rotate and Order buttons
 * only open their submenus, with margins chosen from the panel visibility flags, while the degrees
 * box filters typed digits to 0 through 360. The control is its own DataContext, so the flag
 * properties raise PropertyChanged for bindings.
 */
using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using PenSoft.Properties;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for ContextMenuControl.xaml
    /// </summary>
    public partial class ContextMenuControl : PensoftAllMenusBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Parsed rotation angle; the typed-text filter stores only the single typed digit here,
        /// and ItemSelected re-parses the whole box before publishing.
        /// </summary>
        private double rotateDegreesText;
        /// <summary>
        /// Last result of IsTextNumeric, which writes it as a side effect.
        /// </summary>
        private bool isNumber;
        /// <summary>
        /// Latest text of the degrees box as recorded by InputDegreesTextBox_TextChanged.
        /// </summary>
        private string text;
        /// <summary>
        /// Cleared when the control unloads.
        /// </summary>
        public bool isContextmenuLoaded;
        /// <summary>
        /// Single args object that every selection overwrites; DeviceId is refreshed on each
        /// visibility change, and handlers receive a copy built from it.
        /// </summary>
        private ContextMenuEventArgs contextMenuEventArgs = new ContextMenuEventArgs();
        public event EventHandler<ContextMenuEventArgs> OnMenuItemSelection;
        /// <summary>
        /// Backing fields for the bound visibility flags; convertTextPanelVisiblity,
        /// websearchButtonlVisiblity and orderPanelVisiblity are also read directly to place the
        /// Rotate and Order submenus.
        /// </summary>
        private bool orderPanelVisiblity;
        /// <summary>
        /// Only this flag starts true; the others start false.
        /// </summary>
        private bool propertyPanelVisiblity = true;
        private bool convertTextPanelVisiblity;
        private bool trimmingButtonlVisiblity;
        private bool websearchButtonlVisiblity;
        /// <summary>
        /// Property submenus registered by other code; UnloadPropertySubmenu walks this list.
        /// </summary>
        public System.Collections.Generic.List<SubMenuBase> PropertySubmenuList = new System.Collections.Generic.List<SubMenuBase>();

        public int DeviceId { get; set; }

        /// <summary>
        /// InitializeComponent runs first so the named panels exist before the handlers that touch
        /// them can fire; DataContext is set to this so XAML bindings resolve against the flag
        /// properties.
        /// </summary>
        public ContextMenuControl()
        {
            this.InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ContextMenuControl_IsVisibleChanged);
            this.Unloaded += new RoutedEventHandler(ContextMenuControl_Unloaded);
            this.DataContext = this;
        }

        /// <summary>
        /// Tests the control's own Visibility rather than the event's new value. If the control
        /// stops being visible because a parent is hidden while its own Visibility stays Visible,
        /// the HideSubMenu branch runs instead.
        /// </summary>
        private void ContextMenuControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refreshed here so any later selection publishes the current device.
            contextMenuEventArgs.DeviceId = this.DeviceId;
            if (this.Visibility == Visibility.Collapsed || this.Visibility == Visibility.Hidden)
            {
                UnloadPropertySubmenu();
            }
            else
            {
                HideSubMenu();
            }
        }

        /// <summary>
        /// Each flag setter raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public bool OrderPanelVisiblity
        {
            get { return orderPanelVisiblity; }
            set { orderPanelVisiblity = value; OnPropertyChanged("OrderPanelVisiblity"); }
        }

        public bool PropertyPanelVisiblity
        {
            get { return propertyPanelVisiblity; }
            set { propertyPanelVisiblity = value; OnPropertyChanged("PropertyPanelVisiblity"); }
        }

        public bool ConvertTextPanelVisiblity
        {
            get { return convertTextPanelVisiblity; }
            set { convertTextPanelVisiblity = value; OnPropertyChanged("ConvertTextPanelVisiblity"); }
        }

        public bool TrimmingButtonlVisiblity
        {
            get { return trimmingButtonlVisiblity; }
            set { trimmingButtonlVisiblity = value; OnPropertyChanged("TrimmingButtonlVisiblity"); }
        }

        public bool WebSearchButtonlVisiblity
        {
            get { return websearchButtonlVisiblity; }
            // Writes are ignored, with no notification, unless Globals.IsMichigan2STB() is false
            // and the app mode is Normal; the field then keeps its previous value.
            set { if (!Globals.IsMichigan2STB() && (((App)App.Current).ApplicationMode == App.AppMode.Normal)) { websearchButtonlVisiblity = value; OnPropertyChanged("WebSearchButtonlVisiblity"); } }
        }

        /// <summary>
        /// Publishes UnloadProperty through the same shared args object, so its DeviceId is
        /// whatever the last visibility change set.
        /// </summary>
        private void ContextMenuControl_Unloaded(object sender, RoutedEventArgs e)
        {
            contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.UnloadProperty;
            HideSubMenu();
            PublishEvent(contextMenuEventArgs);
            isContextmenuLoaded = false;
        }

        private void ContextMenuButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse event promoted from stylus or touch carries a StylusDevice, and those inputs
            // already call ItemSelected through their own Up handlers; returning here stops one
            // tap from selecting twice.
            if (e.StylusDevice != null) return;
            ItemSelected(sender);
        }
        private void ContextMenuButton_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            ItemSelected(sender);
        }
        private void ContextMenuButton_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            ItemSelected(sender);
        }

        /// <summary>
        /// Acts only when the rotate or order panel is Visible, and then resets both submenus
        /// together: panels hidden and button borders set back to 0.
        /// </summary>
        private void HideSubMenu()
        {
            if (this.RotateMenuPanel.Visibility == Visibility.Visible || this.OrderMenuPanel.Visibility == Visibility.Visible)
            {
                this.RotateMenuPanel.Visibility = Visibility.Hidden;
                this.OrderMenuPanel.Visibility = Visibility.Hidden;
                RotateBorder.BorderThickness = new Thickness(0);
                submenuRotaePanel.Visibility = Visibility.Hidden;
                btnOrderBorder.BorderThickness = new Thickness(0);
                submenuOrderPanel.Visibility = Visibility.Hidden;
            }
        }

        //Item selection
        private void ItemSelected(object sender)
        {
            // The sender must be a Button with a non-null Tag, or this line throws.
            string itemTag = (sender as Button).Tag.ToString();            
            // A tag not listed here leaves SelectedContextMenuItem at its previous value, which is
            // still published below.
            switch (itemTag)
            {
                case "Cut":
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.CutMode;
                    HideSubMenu();
                    break;
                case "Copy":
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.CopyMode;
                    HideSubMenu();
                    break;
                case "Paste":
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.PasteMode;
                    HideSubMenu();
                    break;
                case "Duplicate":
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.Duplicate;
                    HideSubMenu();
                    break;
                case "Delete":

                    // Open property submenus are closed before the confirmation dialog appears.
                    UnloadPropertySubmenu();
                    // Horizontal centre of the menu on its canvas, used to place the dialog; for
                    // example, left 200 and width 300 give 350.
                    double canvasLeft = Canvas.GetLeft(this) + this.ActualWidth / 2;
                    // Requires the hosting window to be a MainWindow; any other window yields null
                    // and throws on ActualWidth.
                    double dialogLeft = TokorotenUtilityClass.GetWindowLeftPosition((Window.GetWindow(this) as MainWindow).ActualWidth, canvasLeft);
                    MessageBoxResult result = Globals.ShowPensoftMessage(PenSoft.Properties.Resources.DeleteObjectConfirm, MessageBoxButton.YesNo, MessageBoxImage.Question, ((App)Application.Current).ActiveWindow, dialogLeft);
                    if (result == MessageBoxResult.Yes)
                    {
                        HideSubMenu();
                        contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.DeleteMode;
                    }
                    else
                    {
                        // Answering No returns before PublishEvent, so no event is raised for a
                        // cancelled delete.
                        return;
                    }
                    break;
                case "CreateText":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.CreateText;
                    break;
                // The rotate submenu sits further right (margin 100 instead of 40) when the
                // convert-text panel is shown; the order submenu is closed so only one submenu is
                // open.
                case "Rotate":
                    RotateBorder.BorderThickness = new Thickness(1);
                    if (convertTextPanelVisiblity)
                    {
                        submenuRotaePanel.Margin = new Thickness(-90, 0, 0, 0);
                        RotateMenuPanel.Margin = new Thickness(100, -3, 0, 0);
                    }
                    else
                    {
                        RotateMenuPanel.Margin = new Thickness(40, -3, 0, 0);
                        submenuRotaePanel.Margin = new Thickness(-90, 0, 0, 0);
                    }
                    submenuRotaePanel.Visibility = Visibility.Visible;
                    RotateMenuPanel.Visibility = Visibility.Visible;
                    OrderMenuPanel.Visibility = Visibility.Hidden;
                    btnOrderBorder.BorderThickness = new Thickness(0);
                    submenuOrderPanel.Visibility = Visibility.Hidden;
                    // Opening a submenu publishes None, so listeners learn of the click without
                    // being asked to act.
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.None;
                    // Focus moves to the first rotate choice.
                    BtnRotateRight.Focus();
                    break;
                case "RotateRight":
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.RotateRight;
                    HideSubMenu();
                    break;
                case "RotateLeft":
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.RotateLeft;
                    HideSubMenu();
                    break;
                case "Rotate180degrees":
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.Rotate180Degrees;
                    HideSubMenu();
                    break;
                case "RotateInputdegrees":

                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.RotateInsertDegrees;
                    string degreesText = "";
                    // Spaces are removed before parsing, so "1 80" becomes "180" and parses to
                    // 180.0.
                    degreesText = InputDegreesTextBox.Text.ToString().Trim().Replace(" ", "");
                    isNumber = IsTextNumeric(degreesText);
                    // IsTextNumeric accepts the empty string, so the length check is what rejects
                    // an empty box.
                    if (isNumber && degreesText.Length > 0)
                    {
                        rotateDegreesText = Convert.ToDouble(degreesText);
                    }
                    else
                    {
                        // Invalid or empty input resets the box to "0" and returns without
                        // publishing.
                        this.InputDegreesTextBox.Text = "0";
                        return;
                    }
                    contextMenuEventArgs.InputRotateDegrees = rotateDegreesText;
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.RotateInsertDegrees;
                    HideSubMenu();
                    break;
                // Margin choice is tested in priority order: both convert-text and web-search
                // shown gives 580, convert-text alone 310, web-search alone 490, order panel 310,
                // and otherwise 400 with the order panel itself pulled left to 200.
                case "Order":
                    btnOrderBorder.BorderThickness = new Thickness(1);
                    OrderMenuPanel.Margin = new Thickness(290, -3, 0, 0);
                    if (convertTextPanelVisiblity && websearchButtonlVisiblity)
                    {
                        submenuOrderPanel.Margin = new Thickness(580, -26, 0, 0);
                    }
                    else if (convertTextPanelVisiblity)
                    {
                        submenuOrderPanel.Margin = new Thickness(310, -26, 0, 0);
                    }
                    else if (websearchButtonlVisiblity)
                    {
                        submenuOrderPanel.Margin = new Thickness(490, -26, 0, 0);
                    }
                    else if (orderPanelVisiblity)
                    {
                        submenuOrderPanel.Margin = new Thickness(310, -26, 0, 0);
                    }
                    else
                    {
                        submenuOrderPanel.Margin = new Thickness(400, -26, 0, 0);
                        this.OrderMenuPanel.Margin = new Thickness(200, -3, 0, 0);
                    }                    
                    submenuOrderPanel.Visibility = Visibility.Visible;
                    OrderMenuPanel.Visibility = Visibility.Visible;
                    RotateMenuPanel.Visibility = Visibility.Hidden;
                    RotateBorder.BorderThickness = new Thickness(0);
                    submenuRotaePanel.Visibility = Visibility.Hidden;
                    // Like Rotate, this only opens a submenu and publishes None.
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.None;
                    break;
                case "BringtoFront":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.BringtoFront;
                    break;
                case "SendtoBack":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.SendtoBack;
                    break;

                case "BringForward":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.BringForward;
                    break;
                case "SendBackward":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.SendBackward;
                    break;
                case "Group":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.GroupMode;
                    break;
                case "UnGroup":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.UnGroupMode;
                    break;
                case "Property":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.Properties;
                    break;
                case "Trimming":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.Trimming;
                    break;
                case "WebSearch":
                    HideSubMenu();
                    contextMenuEventArgs.SelectedContextMenuItem = ContextMenuMode.WebSearch;
                    break;
            }
            // Reached by every case except a cancelled delete and an invalid degrees entry, which
            // return early.
            PublishEvent(contextMenuEventArgs);
        }

        /// <summary>
        /// Only property submenus that are currently Visible are told to unload.
        /// </summary>
        public void UnloadPropertySubmenu()
        {
            foreach (SubMenuBase item in PropertySubmenuList)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    item.UnloadSubmenu();
                }
            }
        }

        /// <summary>
        /// Parameterless override, unrelated to the private overload below; it re-enables
        /// StackPanel1.
        /// </summary>
        public override void PublishEvent()
        {
            this.StackPanel1.IsEnabled = true;
        }
        private void PublishEvent(ContextMenuEventArgs contextMenueventsargs)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot null it.
            EventHandler<ContextMenuEventArgs> handler = this.OnMenuItemSelection;
            if (handler != null)
            {
                // Subscribers get a new object built from the shared args, so later selections
                // that overwrite the shared instance do not change an args object already handed
                // out.
                contextMenueventsargs = new ContextMenuEventArgs(contextMenueventsargs);
                handler(this, contextMenueventsargs);
            }
        }

        /// <summary>
        /// A gray foreground marks placeholder text; the first focus clears it and switches to
        /// black. Only a ComboBox sender is handled, and only then is the on-screen keyboard
        /// requested.
        /// </summary>
        private void InputDegreesTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox textbox = sender as ComboBox;
                if (textbox.Foreground == System.Windows.Media.Brushes.Gray)
                {
                    textbox.Text = "";
                    textbox.Foreground = System.Windows.Media.Brushes.Black;
                }
                LoadOnscreenKeyboard();
            }
        }

        private void InputDegreesTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Leaving the box empty restores "0", matching the fallback ItemSelected uses for
            // invalid input.
            if (sender is ComboBox && (sender as ComboBox).Text.Trim().Equals(""))
            {
                (sender as ComboBox).Foreground = System.Windows.Media.Brushes.Black;
                (sender as ComboBox).Text = "0";
            }
        }
        private void InputDegreesTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            text = (sender is ComboBox) ? (sender as ComboBox).Text : (sender as TextBox).Text;
        }
        /// <summary>
        /// Lets a typed character through only if it is a digit, the box holds fewer than 3
        /// characters, and the resulting number would stay between 0 and 360.
        /// </summary>
        private void InputDegreesTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string str = ((sender is ComboBox) ? (sender as ComboBox).Text : (sender as TextBox).Text).ToString();
            int textBoxDataInNumeric = 0;
            // IsTextNumeric also writes isNumber and, on failure, resets rotateDegreesText.
            if (!String.IsNullOrEmpty(e.Text) && IsTextNumeric(e.Text) && str.Length < 3)
            {
                if (str.Length > 0 && !str.Contains(" "))
                {
                    textBoxDataInNumeric = Convert.ToInt32(str.ToString().Trim());
                }

                // The original source is the inner TextBox of the editable box, which supplies the
                // caret position.
                int caretIndex = ((TextBox)e.OriginalSource).CaretIndex;
                // With two digits present, the new digit is inserted at the caret. For "36",
                // typing "0" at caret 2 gives 360 and is accepted; typing "5" gives 365, and
                // typing "9" at caret 0 gives 936, and both are rejected.
                if (str.Length == 2)
                {
                    int numUpperDigit = Convert.ToInt32(str) / 10;
                    int numLowerDigit = Convert.ToInt32(str) % 10;
                    string tempString = "";
                    if (caretIndex == 0)
                    {
                        tempString = e.Text + str;
                    }
                    else if (caretIndex == 1)
                    {
                        tempString = numUpperDigit.ToString() + e.Text + numLowerDigit.ToString();
                    }
                    else if (caretIndex == 2)
                    {
                        tempString = numUpperDigit.ToString() + numLowerDigit.ToString() + e.Text;
                    }
                    textBoxDataInNumeric = Convert.ToInt32(tempString);
                }
                else
                {
                    // With zero or one digit present, the new digit is treated as appended: "4"
                    // plus "5" gives 45.
                    textBoxDataInNumeric = textBoxDataInNumeric * 10 + Convert.ToInt32(e.Text);
                }

                if (textBoxDataInNumeric < 361 && textBoxDataInNumeric > -1)
                {
                    rotateDegreesText = Convert.ToDouble(e.Text);
                    // Handled false lets WPF insert the character; true discards it.
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                // A non-digit, or any input once three characters are present, is discarded.
                rotateDegreesText = 0;
                e.Handled = true;
            }
        }
        /// <summary>
        /// The pattern allows digits only, with no sign or decimal point, and it matches the empty
        /// string. Besides returning the result, it sets isNumber and zeroes rotateDegreesText on
        /// failure.
        /// </summary>
        public bool IsTextNumeric(string text)
        {
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^[0-9]*$");

            if (reg.IsMatch(text))
            {
                isNumber = true;
            }
            else
            {
                rotateDegreesText = 0;
                isNumber = false;
            }
            return isNumber;
        }
        /// <summary>
        /// Shows the keyboard only when the app setting ShowOnScreenKeyboard is true; any exception
        /// is swallowed, so a failure just leaves no keyboard.
        /// </summary>
        public void LoadOnscreenKeyboard()
        {
            try
            {
                var settings = App.DefaultSettings.PensoftAppSettings;
                if (settings.ShowOnScreenKeyboard == true)
                {
                    Globals.LoadOnscreenKeyBoard();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Kills every process named TabTip, the Windows touch keyboard; an exception ends the loop
        /// at the failing process and is swallowed.
        /// </summary>
        public void UnLoadOnscreenKeyboard()
        {
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("TabTip");
            try
            {
                foreach (System.Diagnostics.Process pro in procs)
                {
                    pro.Kill();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the mouse-up handled so it does not go on to other handlers.
        /// </summary>
        private void BtnProperty_PreviewMouseUp_1(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Keyboard or other click activation ends in the same ItemSelected path; marking it
        /// handled stops the click from bubbling to parent elements.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            ItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Swallowing the press keeps it from reaching the button and its parents, so selection
        /// relies on the matching Up handlers.
        /// </summary>
        private void ContextMenuButton_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void ContextMenuButton_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        private void ContextMenuButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
