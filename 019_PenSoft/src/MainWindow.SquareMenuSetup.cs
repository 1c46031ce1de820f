/*
 * Builds the per-pen square menus of the main window and wires them to it, keeping one Squaremenu
 * per pen Id in the application-wide squareMenuList. CreateSquareMenuControl first asks
 * IsActivePenBAllowed, then reuses or creates the menu. For a new menu, SetSquareMenuIcons fills
 * the shared SquareMenuIconList and calls InitializeSquareMenuButtons, which labels the buttons
 * and chooses the default pen. SetSquareMenuDummyButtons then reads that same list, so the two
 * calls must stay in that order. The lazily built `settings` field is shared by all of these
 * methods, and squareMenuControl_PropertyChanged reacts to the zoom state and position changes the
 * menus raise.
 */
using Microsoft.Win32;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Interactivity;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Annotations;
using System.IO.Packaging;
using LicenseRegistration;
using SquareMenu;
using System.Xaml;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.Management;
using System.Xml.XPath;
using ConfigureTouchPanels;
using System.Dynamic;
using System.Windows.Media.Effects;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Windows.Media.Animation;
using System.Collections;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Turns off WPF's tap, press-and-hold, flick and touch feedback on drawingCanvas, so the
        /// system draws no visuals and runs no gesture handling of its own over pen input there.
        /// </summary>
        protected void DisableStylusFeedback()
        {
            Stylus.SetIsTapFeedbackEnabled(this.drawingCanvas, false);
            Stylus.SetIsPressAndHoldEnabled(this.drawingCanvas, false);
            Stylus.SetIsFlicksEnabled(this.drawingCanvas, false);
            Stylus.SetIsTouchFeedbackEnabled(this.drawingCanvas, false);
        }

        /// <summary>
        /// Creates the square menu control.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="Id">The id.</param>
        /// <param name="_deviceType">Type of the _device.</param>
        public void CreateSquareMenuControl(Point position, int Id, DeviceType _deviceType)
        {
            // When the pen is not allowed, the method does nothing at all: no menu is created,
            // registered, added to UICanvas or subscribed.
            if (IsActivePenBAllowed(Id))
            {
                bool largeIcon = false;

                // The setting is compared with the exact string "Large", so any other value,
                // including null, gives small icons.
                if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
                {
                    largeIcon = true;
                }
                Squaremenu squaremenu;
                // An existing menu for this Id is reused as it is, without rebuilding icons,
                // eraser size or mode. Only the code after the if/else is applied to it again.
                if (((App)Application.Current).squareMenuList.ContainsKey(Id))
                {
                    squaremenu = ((App)Application.Current).squareMenuList[Id];
                }
                else
                {
                    SquareMenu.Globals.MenuSize4K size4k = ((App)Application.Current).ActualMenuSize4k;
                    squaremenu = new Squaremenu(position, _deviceType, Id, largeIcon, size4k, App.IsSapphireConnected, App.DefaultSettings.PensoftAppSettings.SaveSquareMenuPosition);
                   
                    // Dividing by the canvas X scale factor keeps the eraser's on-screen size
                    // constant under zoom. For example, a default of 20 at scale 2.0 gives an
                    // eraser size of 10 in canvas units.
                    squaremenu.squaremenuProperties.EraserSize = squaremenu.squaremenuProperties.DefaultEraserSize / multitouchCanvas.GetCurrentScaleFactorX();
                    squaremenu.squareMenuControl.IsBigPad2PenOn = this.IsBigPad2PenOn;
                    // SetSquareMenuIcons must run before SetSquareMenuDummyButtons, because it
                    // fills SquareMenuIconList, which the dummy-button step enumerates.
                    SetSquareMenuIcons(squaremenu);
                    SetSquareMenuDummyButtons(squaremenu);
                    // Mode and PrimaryMode both start from the window's primarySquareMenuMode.
                    squaremenu.squareMenuControl.Mode = squaremenu.squareMenuControl.PrimaryMode = primarySquareMenuMode;
                }

                // Hides the menu in two cases: a BigPad2 pen using the floating menu style, or a
                // Michigan2STB device whose window is transparent. Nothing here sets it back to
                // Visible, so a reused menu keeps any earlier visibility.
                if ((IsBigPad2PenOn && MainTab.currentSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.FloatingMenu) || (Globals.IsMichigan2STB() && (Window.GetWindow(this) as MainWindow).IsTransparent == true))
                    squaremenu.squareMenuControl.Visibility = Visibility.Hidden;

                // These two values are copied on every call, so a reused menu also picks up the
                // current ChangePosition and long-press duration settings.
                squaremenu.squareMenuControl.ChangePosition = MainTab.currentSettings.PensoftAppSettings.ChangePosition;
                squaremenu.squareMenuControl.LongPressAnimationDuration = MainTab.currentSettings.PensoftAppSettings.LongPressAnimationDuration;

                ((App)Application.Current).squareMenuList[Id] = squaremenu;

                // A WPF element can have only one logical parent, and adding it while another
                // parent holds it throws. A menu last shown in another MainWindow is therefore
                // handed to that window's UnRegisterSquarMenuAndSubMenus before being added here.
                // If the old parent is not inside a MainWindow, nothing is unregistered.
                if (!UICanvas.Children.Contains(squaremenu.squareMenuControl))
                {
                    if (squaremenu.squareMenuControl.Parent != null && squaremenu.squareMenuControl.Parent != UICanvas)
                    {
                        var childParentCanvasDetails = Window.GetWindow(squaremenu.squareMenuControl.Parent) as MainWindow;
                        {
                            if (childParentCanvasDetails != null)
                            {
                                childParentCanvasDetails.UnRegisterSquarMenuAndSubMenus(squaremenu);
                            }
                        }
                    }
                    UICanvas.Children.Add(squaremenu.squareMenuControl);
                }

                // Each handler is removed before it is added. A delegate with the same target and
                // method compares equal, so removing it first stops a reused menu from gaining
                // duplicate subscriptions. Removing a handler that was never added has no effect.
                squaremenu.squareMenuControl.OnSHSquareMenuClick -= new EventHandler<SHSquareMenuEventArgs>(SquareMenuControl_OnSHSquareMenuClick);
                squaremenu.squareMenuControl.OnSHSquareMenuClick += new EventHandler<SHSquareMenuEventArgs>(SquareMenuControl_OnSHSquareMenuClick);
                squaremenu.squareMenuControl.PropertyChanged -= new PropertyChangedEventHandler(squareMenuControl_PropertyChanged);
                squaremenu.squareMenuControl.PropertyChanged += new PropertyChangedEventHandler(squareMenuControl_PropertyChanged);
                squaremenu.squareMenuControl.OnLongPressIndicatorShown -= new EventHandler<SHSquareMenuEventArgs>(squareMenuControl_OnLongPressIndicatorShown);
                squaremenu.squareMenuControl.OnLongPressIndicatorShown += new EventHandler<SHSquareMenuEventArgs>(squareMenuControl_OnLongPressIndicatorShown);
                squaremenu.squareMenuControl.IndicatorStylusUp -= new SquareMenuMainControl.IndicatorStylusUpDelegate(squareMenuControl_IndicatorStylusUp);
                squaremenu.squareMenuControl.IndicatorStylusUp += new SquareMenuMainControl.IndicatorStylusUpDelegate(squareMenuControl_IndicatorStylusUp);
                squaremenu.squareMenuControl.OnIndicatorStylusUp -= new EventHandler<StylusEventArgs>(squareMenuControl_OnIndicatorStylusUp);
                squaremenu.squareMenuControl.OnIndicatorStylusUp += new EventHandler<StylusEventArgs>(squareMenuControl_OnIndicatorStylusUp);
                squaremenu.squareMenuControl.MenuModeChanged -= new SquareMenuMainControl.MenuModeChange(squareMenuControl_MenuModeChanged);
                squaremenu.squareMenuControl.MenuModeChanged += new SquareMenuMainControl.MenuModeChange(squareMenuControl_MenuModeChanged);
                squaremenu.squareMenuControl.LongPressChanged -= new SquareMenuMainControl.LongPressChange(squareMenuControl_LongPressChanged);
                squaremenu.squareMenuControl.LongPressChanged += new SquareMenuMainControl.LongPressChange(squareMenuControl_LongPressChanged);
            }
        }

        /// <summary>
        /// When the long-press indicator appears for a pen instance, any pending temporary strokes
        /// for that instance are moved to objectCanvas through PenTimer, and the stroke in progress
        /// is cancelled. Nothing happens if the renderer has no output control for that Id.
        /// </summary>
        public virtual void squareMenuControl_OnLongPressIndicatorShown(object sender, SHSquareMenuEventArgs e)
        {
            OutputControl ocControl = inputdynamicRenderer.GetOutputControl(e.InstanceID);
            if (ocControl != null)
            {
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(ocControl, objectCanvas, e.InstanceID);
                ocControl.CancelCurrentStroke();
            }
        }

        /// <summary>
        /// A pen is allowed only in BigPad2, BigPad1 or digitizer mode. It must also either own a
        /// menu already or join a list of fewer than 4 menus. Example: with menus for Ids 1, 2, 3
        /// and 4, Id 5 is refused while Id 2 is still allowed. The count includes every key,
        /// including any of 0 or below.
        /// </summary>
        private bool IsActivePenBAllowed(int penID)
        {
            int squareMenuListCount = ((App)Application.Current).squareMenuList.Count();
            bool isActive = false;
            if (IsBigPad2PenOn || ((App)Application.Current).isDigitizerMode == true || IsBigPad1PenOn)
            {
                if (((App)Application.Current).squareMenuList.Keys.Contains(penID) || squareMenuListCount < 4)
                    isActive = true;
            }
            return isActive;
        }

        /// <summary>
        /// Squares the menu control_ property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        internal virtual void squareMenuControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only "SqmenuState" and "PositionChanged" get special handling. UpdateStickyNote runs
            // after every property change, including names the switch ignores.
            switch (e.PropertyName)
            {
                case "SqmenuState":
                    SetMenuShowHide(sender as SquareMenuMainControl);
                    break;

                case "PositionChanged":
                    if (IsBigPad2PenOn)
                    {
                        // In BigPad2 mode the position is saved to both default and current
                        // settings only when exactly one key above 0 exists. With two or more
                        // pens, a moved menu's position is not persisted.
                        if (((App)Application.Current).squareMenuList.Keys.Where(p => p > 0).Count() == 1)
                            App.DefaultSettings.PensoftAppSettings.SquareMenuPosition = MainTab.currentSettings.PensoftAppSettings.SquareMenuPosition = (sender as SquareMenuMainControl).SquareMenuPosition;
                        SquareMenuMainControl current = sender as SquareMenuMainControl;
                        // If the menu moved while in long-press, the output control of that menu's
                        // device is recreated with false.
                        if (current != null && current.IsLongPress == true)
                        {
                            OutputControl outputControl = inputdynamicRenderer.GetOutputControl(current.DeviceId);
                            if (outputControl != null)
                            {
                                outputControl.Recreate(false);
                            }
                        }
                    }
                    else
                    {
                        // Outside BigPad2 mode every position change is written to both settings
                        // objects.
                        App.DefaultSettings.PensoftAppSettings.SquareMenuPosition = MainTab.currentSettings.PensoftAppSettings.SquareMenuPosition = (sender as SquareMenuMainControl).SquareMenuPosition;
                    }
                    break;
            }
            UpdateStickyNote();
        }

        /// <summary>
        /// Sets the show hide menu.
        /// </summary>
        /// <param name="squareMenuMainControl">The square menu main control.</param>
        private void SetMenuShowHide(SquareMenuMainControl squareMenuMainControl)
        {
            // Only ZoomedIn and ZoomedOut have an effect. ZoomedIn shows the note manager and
            // calls RemovedObjectsFromCanvas(false); ZoomedOut hides the note manager and shows
            // sheet navigation. Any other state does nothing.
            switch (squareMenuMainControl.SqmenuState)
            {

                case SquareMenuMainControl.SquaremenuState.ZoomedIn:
                    PSNoteManager.ShowNoteManager();
                    RemovedObjectsFromCanvas(false);
                    break;
                case SquareMenuMainControl.SquaremenuState.ZoomedOut:
                    PSNoteManager.HideNoteManager();
                    ShowNavigationControl();
                    break;
            }
        }

        /// <summary>
        /// Returns ZoomedIn if any registered menu is zoomed in, and ZoomedOut otherwise, including
        /// when the list is empty.
        /// </summary>
        public SquareMenuMainControl.SquaremenuState CheckSquaremenuState()
        {
            SquareMenuMainControl.SquaremenuState squaremenuState = SquareMenuMainControl.SquaremenuState.ZoomedOut;

            foreach (var item in ((App)Application.Current).squareMenuList)
            {
                if (item.Value.squareMenuControl.SqmenuState == SquareMenuMainControl.SquaremenuState.ZoomedIn)
                {
                    squaremenuState = SquareMenuMainControl.SquaremenuState.ZoomedIn;
                }
            }
            return squaremenuState;
        }

        /// <summary>
        /// Shows the navigation control.
        /// </summary>
        protected void ShowNavigationControl()
        {
            // Button state is refreshed only when a page is open. The visibility below is set
            // either way, and is hidden only for a transparent Michigan2STB window.
            if (objectCanvas.IsOpenedPage)
            {
                sheetNavigationControl.SetButtonState(PageIndexDetails());
            }
            if (Globals.IsMichigan2STB() && this.IsTransparent)
                sheetNavigationControl.Visibility = Visibility.Hidden;
            else
                sheetNavigationControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Initializes the square menu buttons.
        /// </summary>
        /// <param name="squareMenu">The square menu.</param>
        public void InitializeSquareMenuButtons(Squaremenu squareMenu)
        {
            // For each icon entry, the button is found by comparing its Tag string with the entry
            // key's string. Because First throws when nothing matches, every key in
            // SquareMenuIconList needs a button with that Tag. Buttons whose Content is not a Grid
            // are skipped. A Grid content must hold a StackPanel containing an Image and a Viewbox
            // wrapping a TextBlock.
            PenSettings penProp = null;
            int indicatorIndex = 0;
            IEnumerable<Button> buttonList = squareMenu.squareMenuControl.GetSquareMenuButtonList();
            foreach (KeyValuePair<int, SquaremenuSubmenuInfo> sqMenuButtonItem in SquareMenuIconList)
            {
                Button menuButton = buttonList.Where(buttonTemp => buttonTemp.Tag.ToString() == sqMenuButtonItem.Key.ToString()).First();

                if (menuButton.Content.GetType() == typeof(Grid))
                {
                    (((StackPanel)((Grid)menuButton.Content).Children.OfType<StackPanel>().First()).Children.OfType<Image>().First()).Source = sqMenuButtonItem.Value.submenuIcon;
                    TextBlock textBlk = (((StackPanel)((Grid)menuButton.Content).Children.OfType<StackPanel>().First()).Children.OfType<Viewbox>().First().Child) as TextBlock;
                    textBlk.Text = sqMenuButtonItem.Value.submenuTitle;
                    textBlk.Opacity = sqMenuButtonItem.Value.textOpacity;
                    Globals.SetAutomationValues(menuButton, sqMenuButtonItem.Value.submenuTitle);
                }
            }
            // In non-floating style the default pen comes from the dynamic settings list. Pen1 is
            // preferred; otherwise the first Pen2 or Pen3 found is used. The index where it was
            // found also selects the indicator icon.
            if (App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) != MenuStyle.FloatingMenu)
            {
                if (settings == null)
                {
                    settings = new DynamicSettings(App.DefaultSettings.PensoftAppSettings.DynamicSettings);
                }

                indicatorIndex = settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen1);
                if (indicatorIndex < 0)
                {
                    indicatorIndex = settings.dynamicSettingsList.FindIndex(p => p == Squaremenu.SubSquareMenu.Pen2 || p == Squaremenu.SubSquareMenu.Pen3);
                    // When neither Pen2 nor Pen3 is in the list, the index is -1 and this falls
                    // through to Pen3 settings, while the indicator icon below is left unset.
                    if (indicatorIndex >= 0 && settings.dynamicSettingsList.Count > indicatorIndex && settings.dynamicSettingsList[indicatorIndex] == Squaremenu.SubSquareMenu.Pen2)
                    {
                        penProp = SetPenSettings(squareMenu, Squaremenu.SubSquareMenu.Pen2);
                    }
                    else
                    {
                        penProp = SetPenSettings(squareMenu, Squaremenu.SubSquareMenu.Pen3);
                    }
                }
                else
                {
                    penProp = SetPenSettings(squareMenu, Squaremenu.SubSquareMenu.Pen1);
                }
                if (indicatorIndex >= 0)
                {
                    // ElementAt takes the entry at that position in the dictionary's enumeration
                    // order, not the entry with that key. Index 0 gives the first entry, which is
                    // key 1 only if the entries enumerate in key order.
                    squareMenu.squareMenuControl.SetIndicatorIcon(SquareMenuIconList.ElementAt(indicatorIndex).Value.submenuIcon, indicatorIndex);
                }
            }
            else
            {
                // In floating style the classic button list is walked in order. The first Pen1,
                // Pen2 or Pen3 button whose settings are not null wins, and the loop breaks on it.
                // Buttons that are not pens are passed over.
                foreach (Squaremenu.SubSquareMenu item in App.DefaultSettings.PensoftAppSettings.DynamicClassicSettings.Button)
                {
                    switch (item)
                    {
                        case Squaremenu.SubSquareMenu.Pen1:
                            penProp = SetPenSettings(squareMenu, Squaremenu.SubSquareMenu.Pen1);
                            break;
                        case Squaremenu.SubSquareMenu.Pen2:
                            penProp = SetPenSettings(squareMenu, Squaremenu.SubSquareMenu.Pen2);
                            break;
                        case Squaremenu.SubSquareMenu.Pen3:
                            penProp = SetPenSettings(squareMenu, Squaremenu.SubSquareMenu.Pen3);
                            break;
                    }

                    if (penProp != null)
                    {
                        break;
                    }
                }
            }

            // When no pen settings were found, neither the canvas defaults nor the menu's pen
            // attributes are changed.
            if (penProp != null)
            {
                Color color = penProp.PenColor;

                // A translucent pen gets Globals.GetAlphaValue as alpha, and the result is written
                // back into penProp.PenColor. An opaque pen sets alpha 255 only on the local copy,
                // because Color is a struct. The canvas then receives penProp.PenColor unchanged
                // while the menu attributes get the copy.
                if (penProp.IsPenTranslucent)
                {
                    color.A = Globals.GetAlphaValue();
                    penProp.PenColor = color;
                }
                else
                {
                    color.A = 255;
                }

                // The canvas gets penProp.IgnorePressure as stored, together with the menu's
                // current eraser size.
                drawingCanvas.SetDefaultPenSettings(penProp.PenColor, penProp.PenType.ToString(), penProp.PenThickness, penProp.IsPenSmoothing, penProp.IsPenTranslucent, penProp.IgnorePressure, squareMenu.squaremenuProperties.EraserSize);

                squareMenu.squaremenuProperties.PenAttributes.PenColor = color;
                squareMenu.squaremenuProperties.PenAttributes.PenThickness = penProp.PenThickness;
                // The menu's IgnorePressure is derived from the pen type rather than copied: false
                // for PressureSensitive and Brush, and true for every other type.
                if (PenPropertyEventArgs.PenType.PressureSensitive == penProp.PenType || PenPropertyEventArgs.PenType.Brush == penProp.PenType)
                {
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = false;
                }
                else
                {
                    squareMenu.squaremenuProperties.PenAttributes.IgnorePressure = true;
                }
                squareMenu.squaremenuProperties.PenAttributes.PenType = penProp.PenType;
                squareMenu.squaremenuProperties.PenAttributes.IsPenTranslucent = penProp.IsPenTranslucent;
                squareMenu.squaremenuProperties.PenAttributes.IsPenSmoothing = penProp.IsPenSmoothing;
            }
        }

        /// <summary>
        /// Returns the Pen1, Pen2 or Pen3 settings of the current window. When
        /// UseIndividualPenSettings is on and DeviceId is at least 1, it uses the per-device slot
        /// DeviceId - 1, so device 1 reads slot 0. Otherwise it uses the shared pen settings. Any
        /// other submenu type returns null.
        /// </summary>
        private PenSettings SetPenSettings(Squaremenu squareMenu, Squaremenu.SubSquareMenu subMenuType)
        {
            PenSettings selectedPenSettings = null;

            switch (subMenuType)
            {
                case Squaremenu.SubSquareMenu.Pen1:
                    if (settingsForCurrentWindow.PensoftAppSettings.UseIndividualPenSettings == true && (squareMenu.squareMenuControl.DeviceId - 1) >= 0)
                    {
                        selectedPenSettings = settingsForCurrentWindow.PensoftAppSettings.IndividualPenSettings.Setting[squareMenu.squareMenuControl.DeviceId - 1].Pen1;
                    }
                    else
                    {
                        selectedPenSettings = settingsForCurrentWindow.PensoftAppSettings.Pen1;
                    }
                    break;
                case Squaremenu.SubSquareMenu.Pen2:
                    if (settingsForCurrentWindow.PensoftAppSettings.UseIndividualPenSettings == true && (squareMenu.squareMenuControl.DeviceId - 1) >= 0)
                    {
                        selectedPenSettings = settingsForCurrentWindow.PensoftAppSettings.IndividualPenSettings.Setting[squareMenu.squareMenuControl.DeviceId - 1].Pen2;
                    }
                    else
                    {
                        selectedPenSettings = settingsForCurrentWindow.PensoftAppSettings.Pen2;
                    }
                    break;
                case Squaremenu.SubSquareMenu.Pen3:
                    if (settingsForCurrentWindow.PensoftAppSettings.UseIndividualPenSettings == true && (squareMenu.squareMenuControl.DeviceId - 1) >= 0)
                    {
                        selectedPenSettings = settingsForCurrentWindow.PensoftAppSettings.IndividualPenSettings.Setting[squareMenu.squareMenuControl.DeviceId - 1].Pen3;
                    }
                    else
                    {
                        selectedPenSettings = settingsForCurrentWindow.PensoftAppSettings.Pen3;
                    }
                    break;
            }

            return selectedPenSettings;
        }

        /// <summary>
        /// Sets the square menu icons.
        /// </summary>
        /// <param name="squareMenu">The square menu.</param>
        private void SetSquareMenuIcons(Squaremenu squareMenu)
        {
            // Builds the shared settings once from the default dynamic settings. Unlike
            // SetSquareMenuGridButtons, this method does not rebuild them when isRestore is set.
            if (settings == null)
            {
                settings = new DynamicSettings(App.DefaultSettings.PensoftAppSettings.DynamicSettings);
            }
            // Slots 1 to 16 are overwritten on each call using this menu's DeviceId.
            // SquareMenuIconList is therefore shared and always describes the menu built last,
            // which InitializeSquareMenuButtons reads immediately after.
            SquareMenuIconList[1] = CreateMenuIconList(settings.Button1, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[2] = CreateMenuIconList(settings.Button2, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[3] = CreateMenuIconList(settings.Button3, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[4] = CreateMenuIconList(settings.Button4, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[5] = CreateMenuIconList(settings.Button5, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[6] = CreateMenuIconList(settings.Button6, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[7] = CreateMenuIconList(settings.Button7, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[8] = CreateMenuIconList(settings.Button8, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[9] = CreateMenuIconList(settings.Button9, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[10] = CreateMenuIconList(settings.Button10, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[11] = CreateMenuIconList(settings.Button11, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[12] = CreateMenuIconList(settings.Button12, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[13] = CreateMenuIconList(settings.Button13, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[14] = CreateMenuIconList(settings.Button14, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[15] = CreateMenuIconList(settings.Button15, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            SquareMenuIconList[16] = CreateMenuIconList(settings.Button16, settingsForCurrentWindow.PensoftAppSettings, squareMenu.squareMenuControl.DeviceId);
            InitializeSquareMenuButtons(squareMenu);
        }

        private void SetSquareMenuGridButtons(Squaremenu squareMenu)
        {
            // Rebuilds settings when none exist or a restore was requested, clearing isRestore so
            // the rebuild happens only once per restore.
            if (settings == null || isRestore == true)
            {
                settings = new DynamicSettings(App.DefaultSettings.PensoftAppSettings.DynamicSettings);
                isRestore = false;
            }

            // If the list holds external-interface items, the default DynamicSettings is replaced
            // with a fresh DynamicSettings, and that object becomes the shared settings.
            if (Globals.DoesExtInterfaceItemsExists(settings.dynamicSettingsList))
            {
                App.DefaultSettings.PensoftAppSettings.DynamicSettings = new DynamicSettings();
                settings = App.DefaultSettings.PensoftAppSettings.DynamicSettings;
            }

            // Assigns a real submenu control to each of slots 1 to 16 from the matching ButtonN
            // setting. This replaces, slot by slot, the dummy controls set up when the menu was
            // created.
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[1] = CreateSubmenuControl(squareMenu, settings.Button1);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[2] = CreateSubmenuControl(squareMenu, settings.Button2);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[3] = CreateSubmenuControl(squareMenu, settings.Button3);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[4] = CreateSubmenuControl(squareMenu, settings.Button4);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[5] = CreateSubmenuControl(squareMenu, settings.Button5);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[6] = CreateSubmenuControl(squareMenu, settings.Button6);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[7] = CreateSubmenuControl(squareMenu, settings.Button7);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[8] = CreateSubmenuControl(squareMenu, settings.Button8);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[9] = CreateSubmenuControl(squareMenu, settings.Button9);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[10] = CreateSubmenuControl(squareMenu, settings.Button10);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[11] = CreateSubmenuControl(squareMenu, settings.Button11);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[12] = CreateSubmenuControl(squareMenu, settings.Button12);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[13] = CreateSubmenuControl(squareMenu, settings.Button13);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[14] = CreateSubmenuControl(squareMenu, settings.Button14);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[15] = CreateSubmenuControl(squareMenu, settings.Button15);
            squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[16] = CreateSubmenuControl(squareMenu, settings.Button16);
        }

        /// <summary>
        /// Puts one dummy submenu control into the assignment list under each key of
        /// SquareMenuIconList, so the assignments cover exactly the keys the icon list holds at
        /// that moment.
        /// </summary>
        private void SetSquareMenuDummyButtons(Squaremenu squareMenu)
        {

            foreach (var item in SquareMenuIconList)
            {
                squareMenu.squareMenuControl.SquareMenuButtonAssignmentList[item.Key] = CreateDummySubmenuControl(item.Value);
            }
        }
    }
}
