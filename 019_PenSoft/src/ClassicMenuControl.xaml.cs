using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// The classic (docked or floating) menu: one list button per tool of the dynamic classic
    /// settings, a pan area with zoom buttons, a close button and a switch between the docked and
    /// the floating form. Choosing a tool or using the pan area raises
    /// onClassicmenuSelectedEventHandler; the window (PSClassicMenuControl_onClassicmenuSelectedEventHandler)
    /// opens the submenu or moves and zooms the page.
    /// </summary>
    public partial class ClassicMenuControl : UserControl, IDisposable
    {
        #region Types

        public enum ClassicMenuTypes
        {
            FixedLarge,
            FixedSmall,
            FloatingSmall,
        }

        public enum ClassicMenuOrientation
        {
            FromLeft,
            FromRight,
        }

        public enum ClassicMenuFloatingTypes
        {
            Horizontal,
            Vertical,
        }

        /// <summary>
        /// What the pan area and zoom buttons ask of the window when no submenu is selected.
        /// </summary>
        public enum CustomEventMode
        {
            None,
            DragStarted,
            DragCompleted,
            PanDragDelta,
            PanDragComleted,
            PanFit,
            ZoomIn,
            ZoomOut,
            PanDragLeave,
        }

        public delegate void OrientationChange();

        public class ClassicmenuPropertyEventArgs : BaseSMSubmenuPropertyChangedEventArgs
        {
            public ClassicmenuPropertyEventArgs()
                : base(SMSubmenuEventArgsType.PropertyChange)
            {
            }

            /// <summary>
            /// The submenu of the chosen tool; null for a pan or zoom event.
            /// </summary>
            public ISMSubmenuControl SelectedSubmenuControl { get; set; }

            public CustomEventMode EventMode { get; set; }

            /// <summary>
            /// Where the chosen button lies, or the pan delta for PanDragDelta.
            /// </summary>
            public Point Position;
        }

        #endregion

        public event EventHandler<ClassicmenuPropertyEventArgs> onClassicmenuSelectedEventHandler;
        public event EventHandler onMouseUp;
        public event OrientationChange OnClassicMenuOrientationChange;

        public ObservableCollection<ClassicMenuClass> ClassicMenuItemsList = new ObservableCollection<ClassicMenuClass>();

        /// <summary>
        /// The list view in use: the large one for FixedLarge, the small one otherwise.
        /// </summary>
        public ListView selectedListView;

        public ClassicMenuClass currentSelected;
        public ClassicMenuClass previousSelected;
        public ClassicMenuClass secondPreviousSelected;

        /// <summary>
        /// The window's mode while the pan area is dragged; put back when the drag completes.
        /// </summary>
        public SquareMenuMode BackupMode = SquareMenuMode.SheetExpansion;

        public ClassicmenuPropertyEventArgs classiprop = new ClassicmenuPropertyEventArgs();

        public LongPressMenu LongpressMenu;

        private ClassicMenuTypes classicMenuType = ClassicMenuTypes.FixedLarge;
        private IDictionary<int, ISMSubmenuControl> submenuDictionary = new Dictionary<int, ISMSubmenuControl>();
        private MainWindow parentWindow;
        private DispatcherTimer classicMenuTimer;

        public ClassicMenuControl()
        {
            InitializeComponent();
            selectedListView = ClassicMenuLargeView;
            ClassicMenuLargeView.ItemsSource = ClassicMenuItemsList;
            ClassicMenuSmallView.ItemsSource = ClassicMenuItemsList;

            PanWindowArea.PanDragDelta += PanWindowArea_PanDragDelta;
            PanWindowArea.PanDragComplete += PanWindowArea_PanDragComplete;
            PanWindowArea.PanFit += PanWindowArea_PanFit;
            PanWindowArea.MouseLeave += PanWindowArea_MouseLeave;
            PanWindowArea.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(PanWindowArea_DragStarted));
            PanWindowArea.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(PanWindowArea_DragCompleted));
            IsVisibleChanged += ClassicMenuControl_IsVisibleChanged;
        }

        /// <summary>
        /// A menu shown before its window had a local square menu gets its buttons now.
        /// </summary>
        private void ClassicMenuControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible && ClassicMenuItemsList.Count == 0)
            {
                UpdateClassicMenu(MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button);
            }
        }

        private void ClassicMenuControl_Loaded(object sender, RoutedEventArgs e)
        {
            parentWindow = Window.GetWindow(this) as MainWindow;
            if (parentWindow == null)
            {
                return;
            }
            if (LongpressMenu == null)
            {
                LongpressMenu = new LongPressMenu(this, parentWindow, App.DefaultSettings.PensoftAppSettings.LongPressAnimationDuration);
            }
            if (ClassicMenuItemsList.Count == 0)
            {
                UpdateClassicMenu(MainTab.currentSettings.PensoftAppSettings.DynamicClassicSettings.Button);
            }
            SetClassicMenuType(classicMenuType);
        }

        private void ClassicMenuControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (onMouseUp != null)
            {
                onMouseUp(this, e);
            }
        }

        #region Menu items

        /// <summary>
        /// Rebuilds the buttons from the list of tools; each gets its submenu control from the
        /// window's local square menu.
        /// </summary>
        public void UpdateClassicMenu(List<Squaremenu.SubSquareMenu> buttonList)
        {
            if (parentWindow == null)
            {
                parentWindow = Window.GetWindow(this) as MainWindow;
            }
            if (parentWindow == null || parentWindow.localSquareMenu == null || buttonList == null)
            {
                return;
            }
            Squaremenu.SubSquareMenu? selectedSubmenu = (currentSelected != null) ? currentSelected.classicsubmenu : (Squaremenu.SubSquareMenu?)null;
            ClassicMenuItemsList.Clear();
            submenuDictionary.Clear();
            int index = 0;
            foreach (Squaremenu.SubSquareMenu subSquareMenu in buttonList)
            {
                ISMSubmenuControl submenuControl = parentWindow.CreateSubmenuControl(parentWindow.localSquareMenu, subSquareMenu);
                if (submenuControl == null)
                {
                    continue;
                }
                ClassicMenuClass item = new ClassicMenuClass(subSquareMenu, submenuControl);
                ClassicMenuItemsList.Add(item);
                submenuDictionary[index++] = submenuControl;
            }
            SetMenuButtonHeights();
            if (selectedSubmenu.HasValue)
            {
                ClassicMenuClass reselected = GetSelectMenuObject(selectedSubmenu.Value);
                if (reselected != null)
                {
                    currentSelected = reselected;
                    selectedListView.SelectedItem = reselected;
                }
            }
        }

        /// <summary>
        /// Button index to submenu control, in menu order.
        /// </summary>
        public IDictionary<int, ISMSubmenuControl> getSubmenuDictionary()
        {
            return submenuDictionary;
        }

        public ClassicMenuClass GetSelectMenuObject(Squaremenu.SubSquareMenu classicsubmenu)
        {
            return ClassicMenuItemsList.FirstOrDefault(p => p.classicsubmenu == classicsubmenu);
        }

        /// <summary>
        /// Tools whose submenu has no menu button (external applications with no path set and the
        /// like) are hidden.
        /// </summary>
        public void SetClassicMenuItemVisibility()
        {
            foreach (ClassicMenuClass item in ClassicMenuItemsList)
            {
                ListViewItem container = selectedListView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                if (container != null)
                {
                    container.Visibility = (item.ClassicSubmenuCtrl is UIElement && ((UIElement)item.ClassicSubmenuCtrl).IsEnabled == false) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            SetMenuButtonHeights();
        }

        /// <summary>
        /// Icons and titles are read again from the submenu controls.
        /// </summary>
        public void SetDefaultClassicMenuIcon()
        {
            foreach (ClassicMenuClass item in ClassicMenuItemsList)
            {
                if (item.ClassicSubmenuCtrl != null)
                {
                    item.Image = item.ClassicSubmenuCtrl.IconImage;
                    item.Text = item.ClassicSubmenuCtrl.DisplayTitle;
                }
            }
        }

        public void DynamicClassicMenuSettingsChanged()
        {
            SetDefaultClassicMenuIcon();
            SetClassicMenuItemVisibility();
        }

        /// <summary>
        /// The button of the given submenu takes over its current icon, title and mode.
        /// </summary>
        public void UpdateClassicMenuButtonProperties(ISMSubmenuControl submenuControl)
        {
            ClassicMenuClass item = ClassicMenuItemsList.FirstOrDefault(p => p.ClassicSubmenuCtrl == submenuControl);
            if (item == null)
            {
                return;
            }
            item.Image = submenuControl.IconImage;
            item.Text = submenuControl.DisplayTitle;
            item.classicmenuMode = submenuControl.SubmenuSquareMenuMode;
        }

        /// <summary>
        /// Marks the button of the given submenu as chosen, as a tap would, without raising the
        /// selection event (the caller applies the tool itself).
        /// </summary>
        public void SelectItemFromExternalApplication(ISMSubmenuControl submenuControl)
        {
            ClassicMenuClass item = ClassicMenuItemsList.FirstOrDefault(p => p.ClassicSubmenuCtrl == submenuControl);
            if (item == null)
            {
                item = ClassicMenuItemsList.FirstOrDefault(p => p.classicmenuMode == submenuControl.SubmenuSquareMenuMode);
            }
            if (item == null)
            {
                return;
            }
            SetCurrent(item);
            selectedListView.SelectedItem = item;
        }

        /// <summary>
        /// A choice made in the all-functions menu shows on its button: the mode it set becomes
        /// the button's mode.
        /// </summary>
        public void SetSelectionFromAllFunction(AllFunctionControlEventArgs args)
        {
            ClassicMenuClass item = GetSelectMenuObject(Squaremenu.SubSquareMenu.AllFunction);
            if (item == null)
            {
                return;
            }
            if (args.Mode != SquareMenuMode.IndependentChangeMode)
            {
                item.classicmenuMode = args.Mode;
            }
            if (item.ClassicSubmenuCtrl != null)
            {
                item.Image = item.ClassicSubmenuCtrl.IconImage;
            }
            SetCurrent(item);
            selectedListView.SelectedItem = item;
        }

        /// <summary>
        /// Selects the Select tool's button again (after a selection made on the canvas).
        /// </summary>
        public void setSelectSubMenu()
        {
            ClassicMenuClass item = GetSelectMenuObject(Squaremenu.SubSquareMenu.Select);
            if (item == null)
            {
                return;
            }
            selectedListView.SelectedItem = item;
            currentSelected = item;
        }

        /// <summary>
        /// Goes back to the button chosen before the current one.
        /// </summary>
        public void SetClassicMenuPreviousControl()
        {
            if (secondPreviousSelected == null)
            {
                return;
            }
            ClassicMenuClass item = GetSelectMenuObject(secondPreviousSelected.classicsubmenu);
            if (item != null)
            {
                selectedListView.SelectedItem = item;
            }
        }

        private void SetCurrent(ClassicMenuClass item)
        {
            if (currentSelected != item)
            {
                secondPreviousSelected = previousSelected;
                previousSelected = currentSelected;
            }
            currentSelected = item;
        }

        private void SetMenuButtonHeights()
        {
            double height = IsLargeMode() ? 72 : 48;
            foreach (ClassicMenuClass item in ClassicMenuItemsList)
            {
                item.MenuButtonHeight = height;
            }
        }

        private void ClassicMenuView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null) return;
            OnItemTapped(e.OriginalSource as DependencyObject, e.GetPosition(parentWindow));
        }

        private void ClassicMenuView_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            OnItemTapped(e.OriginalSource as DependencyObject, e.GetPosition(parentWindow));
        }

        private void OnItemTapped(DependencyObject source, Point position)
        {
            if (LongpressMenu != null && LongpressMenu.IsLongPress)
            {
                return;
            }
            while (source != null && !(source is ListViewItem))
            {
                source = VisualTreeHelper.GetParent(source);
            }
            ListViewItem container = source as ListViewItem;
            ClassicMenuClass item = (container != null) ? container.DataContext as ClassicMenuClass : null;
            if (item == null || item.ClassicSubmenuCtrl == null)
            {
                return;
            }
            SetCurrent(item);
            selectedListView.SelectedItem = item;
            classiprop = new ClassicmenuPropertyEventArgs();
            classiprop.SelectedSubmenuControl = item.ClassicSubmenuCtrl;
            classiprop.Position = position;
            RaiseSelected(classiprop);
        }

        private void RaiseSelected(ClassicmenuPropertyEventArgs args)
        {
            if (onClassicmenuSelectedEventHandler != null)
            {
                onClassicmenuSelectedEventHandler(this, args);
            }
        }

        private void RaiseCustomEvent(CustomEventMode eventMode, Point position)
        {
            ClassicmenuPropertyEventArgs args = new ClassicmenuPropertyEventArgs();
            args.EventMode = eventMode;
            args.Position = position;
            RaiseSelected(args);
        }

        #endregion

        #region Pan area and zoom

        private void PanWindowArea_DragStarted(object sender, DragStartedEventArgs e)
        {
            RaiseCustomEvent(CustomEventMode.DragStarted, new Point());
        }

        private void PanWindowArea_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            RaiseCustomEvent(CustomEventMode.DragCompleted, new Point());
        }

        private void PanWindowArea_PanDragDelta(object sender, ClassicmenuPanControl.PanEventDragArgs e)
        {
            RaiseCustomEvent(CustomEventMode.PanDragDelta, new Point(e.deltaX, e.deltaY));
        }

        private void PanWindowArea_PanDragComplete(object sender, ClassicmenuPanControl.PanEventDragArgs e)
        {
            RaiseCustomEvent(CustomEventMode.PanDragComleted, new Point(e.deltaX, e.deltaY));
        }

        private void PanWindowArea_PanFit(object sender, ClassicmenuPanControl.PanEventFitArgs e)
        {
            RaiseCustomEvent(CustomEventMode.PanFit, new Point());
        }

        private void PanWindowArea_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                RaiseCustomEvent(CustomEventMode.PanDragLeave, new Point());
            }
        }

        private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            RaiseCustomEvent(CustomEventMode.ZoomIn, new Point());
        }

        private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            RaiseCustomEvent(CustomEventMode.ZoomOut, new Point());
        }

        public void UpdateClassicMenuPanImage(ImageSource pageImage)
        {
            PanWindowArea.UpdateImage(pageImage);
        }

        public void UpdatePanRectangle(Rect rect)
        {
            PanWindowArea.UpdateRectangle(rect);
        }

        /// <summary>
        /// Zoom out is offered only while the page is enlarged.
        /// </summary>
        public void ScaleFactorChanged(double scaleFactor)
        {
            BtnZoomOut.IsEnabled = scaleFactor > 1;
            BtnZoomOut.Opacity = BtnZoomOut.IsEnabled ? 1 : 0.3;
        }

        #endregion

        #region Form, position and visibility

        public bool IsLargeMode()
        {
            return ClassicMenuTypes.FixedLarge == classicMenuType;
        }

        public bool IsFloating()
        {
            return ClassicMenuTypes.FloatingSmall == classicMenuType;
        }

        /// <summary>
        /// A floating menu laid out horizontally, or a docked menu along the top, is horizontal.
        /// </summary>
        public bool IsHorizontal()
        {
            return IsFloating() && ClassicMenuFloatingTypes.Horizontal == App.DefaultSettings.PensoftAppSettings.classicMenuFloatingTypes;
        }

        public void SetClassicMenuType(ClassicMenuTypes menuType)
        {
            classicMenuType = menuType;
            ChangeListView();
            SetControlSize();
            if (IsFloating())
            {
                Canvas.SetLeft(this, 0);
                Canvas.SetTop(this, 0);
            }
            ClassicmenuThumb.Visibility = IsFloating() ? Visibility.Visible : Visibility.Collapsed;
            if (IsFloating())
            {
                ClassicMenuFloatingStatus();
            }
            else
            {
                SetNavigationButtonPosition();
            }
        }

        /// <summary>
        /// Shows the list view that matches the menu form and carries the selection over.
        /// </summary>
        public void ChangeListView()
        {
            ListView newListView = IsLargeMode() ? ClassicMenuLargeView : ClassicMenuSmallView;
            ListView oldListView = IsLargeMode() ? ClassicMenuSmallView : ClassicMenuLargeView;
            newListView.Visibility = Visibility.Visible;
            oldListView.Visibility = Visibility.Collapsed;
            selectedListView = newListView;
            selectedListView.SelectedItem = currentSelected;
            SetMenuButtonHeights();
        }

        /// <summary>
        /// A floating menu stands at its saved position and is laid out vertically or
        /// horizontally as the settings say.
        /// </summary>
        public void ClassicMenuFloatingStatus()
        {
            Point position = App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition;
            moveClassicMenu(position.X, position.Y);
            Orientation orientation = (ClassicMenuFloatingTypes.Horizontal == App.DefaultSettings.PensoftAppSettings.classicMenuFloatingTypes) ? Orientation.Horizontal : Orientation.Vertical;
            ClassicMenuPanel.Orientation = orientation;
        }

        /// <summary>
        /// Places the menu at the given point of the board.
        /// </summary>
        public void moveClassicMenu(double left, double top)
        {
            Canvas.SetLeft(ClassicmenurootGrid, left);
            Canvas.SetTop(ClassicmenurootGrid, top);
        }

        private void ClassicmenuThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!IsFloating())
            {
                return;
            }
            double left = Canvas.GetLeft(ClassicmenurootGrid);
            double top = Canvas.GetTop(ClassicmenurootGrid);
            moveClassicMenu((double.IsNaN(left) ? 0 : left) + e.HorizontalChange, (double.IsNaN(top) ? 0 : top) + e.VerticalChange);
            if (parentWindow != null)
            {
                parentWindow.CheckBounds(ClassicmenurootGrid);
            }
        }

        /// <summary>
        /// A docked menu takes the size of its buttons, so the board can keep its side free; a
        /// floating one takes no room.
        /// </summary>
        private void ClassicmenurootGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetControlSize();
        }

        private void SetControlSize()
        {
            Width = IsFloating() ? 0 : ClassicmenurootGrid.ActualWidth;
            Height = IsFloating() ? 0 : ClassicmenurootGrid.ActualHeight;
        }

        /// <summary>
        /// A docked menu stands on the side the settings name; the window is told so it can
        /// move the elements beside it.
        /// </summary>
        public void SetNavigationButtonPosition()
        {
            if (IsFloating())
            {
                return;
            }
            bool fromRight = ClassicMenuOrientation.FromRight == App.DefaultSettings.PensoftAppSettings.classicMenuOrientation;
            HorizontalAlignment = fromRight ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            double left = 0;
            if (fromRight && parentWindow != null)
            {
                left = parentWindow.UICanvas.ActualWidth - ClassicmenurootGrid.ActualWidth;
            }
            moveClassicMenu(0, 0);
            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, 0);
            if (OnClassicMenuOrientationChange != null)
            {
                OnClassicMenuOrientationChange();
            }
        }

        public void ParentWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsFloating())
            {
                if (parentWindow != null)
                {
                    parentWindow.CheckBounds(ClassicmenurootGrid);
                }
            }
            else
            {
                SetNavigationButtonPosition();
            }
        }

        public void ShowClassicMenu(bool showNavigationButton)
        {
            ClassicmenurootGrid.Visibility = Visibility.Visible;
            BtnClassicMenuNavigation.Visibility = showNavigationButton ? Visibility.Visible : Visibility.Collapsed;
        }

        public void HideClassicMenu()
        {
            ClassicmenurootGrid.Visibility = Visibility.Collapsed;
        }

        private void BtnClassicMenuNavigation_Click(object sender, RoutedEventArgs e)
        {
            HideClassicMenu();
            if (parentWindow != null)
            {
                parentWindow.ClassicMenuNavigationButton.SetVisibility();
            }
        }

        /// <summary>
        /// Switches between the docked and the floating form of the menu.
        /// </summary>
        public void ActionSwitchingBtn()
        {
            if (IsFloating())
            {
                App.DefaultSettings.PensoftAppSettings.MenuStyle = MenuStyle.ClassicMenu;
                SetClassicMenuType("Large" == App.DefaultSettings.PensoftAppSettings.IconSize ? ClassicMenuTypes.FixedLarge : ClassicMenuTypes.FixedSmall);
            }
            else
            {
                App.DefaultSettings.PensoftAppSettings.MenuStyle = MenuStyle.FloatingMenu;
                SetClassicMenuType(ClassicMenuTypes.FloatingSmall);
            }
            ShowClassicMenu(true);
        }

        private void SwitchingBtn_Click(object sender, RoutedEventArgs e)
        {
            ActionSwitchingBtn();
        }

        /// <summary>
        /// A tap on the canvas closes what the menu keeps open: the long press and the auto-hide
        /// timer.
        /// </summary>
        public void OnDrawingCanvasMouseDown()
        {
            if (LongpressMenu != null)
            {
                LongpressMenu.LongPressmanager.StopLongPressTimer();
                LongpressMenu.IsLongPress = false;
            }
            if (classicMenuTimer != null)
            {
                classicMenuTimer.Stop();
            }
        }

        /// <summary>
        /// An unpinned board hides its docked menu a short while after it was shown.
        /// </summary>
        public void StartClassicMenuTimer()
        {
            if (App.IsPinned || IsFloating())
            {
                return;
            }
            if (classicMenuTimer == null)
            {
                classicMenuTimer = new DispatcherTimer();
                classicMenuTimer.Interval = TimeSpan.FromSeconds(5);
                classicMenuTimer.Tick += (s, e) =>
                {
                    classicMenuTimer.Stop();
                    if (!App.IsPinned && !IsFloating())
                    {
                        HideClassicMenu();
                        if (parentWindow != null)
                        {
                            parentWindow.ClassicMenuNavigationButton.SetVisibility();
                        }
                    }
                };
            }
            classicMenuTimer.Stop();
            classicMenuTimer.Start();
        }

        #endregion

        public void Dispose()
        {
            if (classicMenuTimer != null)
            {
                classicMenuTimer.Stop();
                classicMenuTimer = null;
            }
            PanWindowArea.PanDragDelta -= PanWindowArea_PanDragDelta;
            PanWindowArea.PanDragComplete -= PanWindowArea_PanDragComplete;
            PanWindowArea.PanFit -= PanWindowArea_PanFit;
            PanWindowArea.MouseLeave -= PanWindowArea_MouseLeave;
            IsVisibleChanged -= ClassicMenuControl_IsVisibleChanged;
            ClassicMenuItemsList.Clear();
            submenuDictionary.Clear();
            parentWindow = null;
        }
    }
}
