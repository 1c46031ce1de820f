/*
 * Shows one tab per pen ID, 1 to 10, each holding icons for three pen presets and an eraser built
 * from the current individual pen settings, and opens a pen or eraser submenu on the MainTab so
 * the user can edit the preset for the selected tab. To open a submenu, a handler finds the
 * MainTab ancestor, closes any open submenus, then reuses or creates the single submenu control in
 * its canvas. It initialises that control for the pen slot and the selected tab, subscribes a
 * one-shot change handler and loads the control at a computed position. When the change handler
 * fires it rebuilds the matching icon in penSettingList for the selected tab and then
 * unsubscribes. An auto button follows one stylus through down, move and up, asks the pen DLL for
 * a pen number, and on up switches to that pen's tab.
 */
using Sharp.RenbeTix.PenPressureLib;
using System;
using System.Collections.ObjectModel;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for InitialPenSetting.xaml
    /// </summary>
    public partial class InitialPenSetting : UserControl
    {
        #region Public / Private members

        /// <summary>
        /// Highest pen number accepted. It is also the number of tabs built in
        /// LoadSettingsBasedOnPenID and the upper bound that GetPenId applies to the DLL result.
        /// </summary>
        private const int MaxBigPad2PenId = 10;
        /// <summary>
        /// Last non-zero pen number reported during the current auto-button stroke; 0 means none
        /// has been found yet. It is cleared on stylus up.
        /// </summary>
        int BigPad2PenId;
        /// <summary>
        /// Device id of the stylus that started the current auto-button stroke. A value of 0 means
        /// no stroke is tracked, so the next stylus to arrive claims it.
        /// </summary>
        int AutoStylusId;

        /// <summary>
        /// One entry per pen ID, rebuilt on each load and bound to the tab control. The submenu
        /// handlers index it by the selected tab index, so tab index i holds pen ID i+1.
        /// </summary>
        public Collection<InitialPenSettingData> penSettingList;
        /// <summary>
        /// True whenever the app's active pen mode is anything other than DonotUseActivePen.
        /// </summary>
        bool IsBigPad2PenOn => App.DefaultSettings.PensoftAppSettings.ActivePenMode != UseActivePen.DonotUseActivePen;
        #endregion

        #region Constructor

        /// <summary>
        /// The Constructor
        /// </summary>
        public InitialPenSetting()
        {
            // Only the XAML is loaded here; the tab data is filled later by the Loaded and
            // IsVisibleChanged handlers.
            this.InitializeComponent();
        }

        private void AutoBtn_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            // Down, move and up all go through AutoButtonHandler with the matching activity code,
            // so the DLL is queried at every stage of the stroke for the same stylus.
            AutoButtonHandler(e, InputRenderer.PenActivity.DOWN);
        }
        private void AutoBtn_PreviewStylusMove(object sender, StylusEventArgs e)
        {
            AutoButtonHandler(e, InputRenderer.PenActivity.MOVE);
        }
        private void AutoBtn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            // AutoButtonHandler returns false for any stylus other than the tracked one, so only
            // the stroke's own stylus can end the stroke and change the tab.
            if(AutoButtonHandler(e, InputRenderer.PenActivity.UP))
            {
                // Pen numbers 1 to 10 map to tab indexes 0 to 9, so pen 3 selects tab 2. A 0,
                // meaning no pen number was found, leaves the selection unchanged.
                if (0 < BigPad2PenId && BigPad2PenId <= MaxBigPad2PenId)
                {
                    InitialSettingTabControl.SelectedIndex = BigPad2PenId - 1;
                }
                // Clearing both fields ends the stroke, so the next stylus down can claim
                // tracking.
                BigPad2PenId = 0;
                AutoStylusId = 0;
            }
        }

        /// <summary>
        /// Returns true when the event belongs to the tracked stylus and the DLL was queried. It
        /// returns false when there is no StylusDevice, when the event comes from another stylus,
        /// or after an exception; in the exception case the default error message is shown instead
        /// of letting it propagate.
        /// </summary>
        private bool AutoButtonHandler(StylusEventArgs e, InputRenderer.PenActivity penActivity)
        {
            try
            {
                if(e.StylusDevice != null)
                {
                    // The first stylus to touch the button while nothing is tracked becomes the
                    // tracked one.
                    if(AutoStylusId == 0)
                    {
                        AutoStylusId = e.StylusDevice.Id;
                    }
                    if (AutoStylusId == e.StylusDevice.Id)
                    {
                        // The position relative to this control is converted to screen coordinates
                        // before it is sent to the DLL.
                        var point = PointToScreen(e.GetPosition(this));
                        int wk = GetPenId(AutoStylusId, point, penActivity);
                        // A zero result keeps the last good number. A stroke that ends where the
                        // DLL reports nothing still uses a number found earlier on down or move.
                        if (wk != 0)
                        {
                            BigPad2PenId = wk;
                        }
                        return true;
                    }
                }
            }
            catch
            {
                Globals.ShowPensoftMessage(Properties.Resources.DefaultErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
            }
            return false;
        }

        /// <summary>
        /// ペンIDを求める
        /// </summary>
        private int GetPenId(int stylusId, System.Windows.Point screenPoint, InputRenderer.PenActivity penActivity)
        {
            // Passes the activity code, the truncated integer screen coordinates and the stylus id
            // to GetMultiPenData, which fills the structures by reference. Only PenNUM of the
            // pen-number structure is read.
            uint dwflag = 0;
            PenIODllAPI.TD_REQ_PENNUM_INF Penum_inf = new PenIODllAPI.TD_REQ_PENNUM_INF();
            PenIODllAPI.TD_PRES4_DATA PenData = new PenIODllAPI.TD_PRES4_DATA();
            var ret = PenIODllAPI.GetMultiPenData((uint)penActivity, (int)screenPoint.X, (int)screenPoint.Y, (uint)stylusId, ref dwflag, ref Penum_inf, ref PenData);
            // Any pen number above MaxBigPad2PenId becomes 0, so callers only ever see 0 or a
            // value up to 10.
            if (Penum_inf.PenNUM > MaxBigPad2PenId)
            {
                Penum_inf.PenNUM = 0;
            }
            return Penum_inf.PenNUM;
        }

        #endregion

        /// <summary>
        /// Mouse-up events raised by a stylus carry a StylusDevice and are ignored here. That way a
        /// pen tap is handled once, by CloseBtn_PreviewStylusUp.
        /// </summary>
        private void CloseBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if(e.StylusDevice != null)
            {
                return;
            }
            // Collapsing the control hides it. Any pen or eraser submenu still open on the MainTab
            // is then unloaded as well.
            Visibility = Visibility.Collapsed;
            var parent = GetTopParent(this) as MainTab;
            if (parent != null)
            {
                CloseAllPopUps(parent);
            }
        }

        private void CloseBtn_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// Stylus counterpart of the mouse handler. It needs no StylusDevice check because this
        /// path is only reached by stylus input.
        /// </summary>
        private void CloseBtn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            var parent = GetTopParent(this) as MainTab;
            if (parent != null)
            {
                CloseAllPopUps(parent);
            }
        }

        private void Pen1Btn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from a stylus are skipped, because Pen1Btn_PreviewStylusUp
            // handles that input.
            if (e.StylusDevice != null)
            {
                return;
            }
            var parent = GetTopParent(this) as MainTab;

            // CloseAllPopUps tolerates a null parent, so it can run before the null check.
            CloseAllPopUps(parent);
            if (parent != null)
            {
                // The selected tab index (pen ID minus 1) tells the submenu which pen ID's preset
                // to load.
                int selectIndex = this.InitialSettingTabControl.SelectedIndex;
                // Only X of the computed location is used and Y is fixed at 15 for pen submenus.
                // The eraser submenu uses the whole computed point.
                Point LocationOfSubmenu = new Point(parent.GetLocationToDispalySubmenu(sender).X, 15);
                // At most one pen submenu control lives in canInner. It is created on first use
                // and reused afterwards with its pen slot switched.
                if (parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
                {
                    parent.penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen1);
                    parent.canInner.Children.Add(parent.penDefaultControl);
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen1, selectIndex);
                    // Removing the handler before adding it keeps exactly one subscription, even
                    // when the control already held one from an earlier open. As a result, a
                    // change runs the handler once.
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                else
                {
                    // In the reuse branch PenIndex is set so that
                    // PenSubmenuControl_OnPenPropertyAttributeChanged, which switches on it,
                    // updates the icon for this pen slot.
                    parent.penDefaultControl = parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First() as PenDefaultSettingsSubmenuControl;
                    parent.penDefaultControl.PenIndex = PenIndexList.Pen1;
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen1, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
            }
        }

        /// <summary>
        /// Same flow as Pen1Btn_PreviewMouseUp for stylus input.
        /// </summary>
        private void Pen1Btn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            var parent = GetTopParent(this) as MainTab;

            CloseAllPopUps(parent);
            if (parent != null)
            {
                int selectIndex = this.InitialSettingTabControl.SelectedIndex;
                Point LocationOfSubmenu = new Point(parent.GetLocationToDispalySubmenu(sender).X, 15);
                if(parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
                {
                    parent.penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen1);
                    parent.canInner.Children.Add(parent.penDefaultControl);
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen1, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                else
                {
                    parent.penDefaultControl = parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First() as PenDefaultSettingsSubmenuControl;
                    parent.penDefaultControl.PenIndex = PenIndexList.Pen1;
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen1, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                // Marking the preview event handled, only when a MainTab was found, stops other
                // handlers from acting on this stylus up.
                e.Handled = true;
            }
        }

        private void Pen1Btn_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// Same flow as the pen 1 mouse handler, but every call targets PenIndexList.Pen2.
        /// </summary>
        private void Pen2Btn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            var parent = GetTopParent(this) as MainTab;

            CloseAllPopUps(parent);
            if (parent != null)
            {
                // As for pen 1, the submenu is placed at the computed X with a fixed Y of 15.
                Point LocationOfSubmenu = new Point(parent.GetLocationToDispalySubmenu(sender).X, 15);
                int selectIndex = this.InitialSettingTabControl.SelectedIndex;
                if (parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
                {
                    parent.penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen2);
                    parent.canInner.Children.Add(parent.penDefaultControl);
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen2, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                else
                {
                    parent.penDefaultControl = parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First() as PenDefaultSettingsSubmenuControl;
                    parent.penDefaultControl.PenIndex = PenIndexList.Pen2;
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen2, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
            }
        }

        /// <summary>
        /// Stylus counterpart for pen 2. The event is marked handled only when a MainTab was found.
        /// </summary>
        private void Pen2Btn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            var parent = GetTopParent(this) as MainTab;

            CloseAllPopUps(parent);
            if (parent != null)
            {
                Point LocationOfSubmenu = new Point(parent.GetLocationToDispalySubmenu(sender).X, 15);
                int selectIndex = this.InitialSettingTabControl.SelectedIndex;
                if (parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
                {
                    parent.penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen2);
                    parent.canInner.Children.Add(parent.penDefaultControl);
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen2, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                else
                {
                    parent.penDefaultControl = parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First() as PenDefaultSettingsSubmenuControl;
                    parent.penDefaultControl.PenIndex = PenIndexList.Pen2;
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen2, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                e.Handled = true;
            }
        }

        private void Pen2Btn_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// Same flow as the pen 1 mouse handler, but every call targets PenIndexList.Pen3.
        /// </summary>
        private void Pen3Btn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            var parent = GetTopParent(this) as MainTab;

            CloseAllPopUps(parent);
            if (parent != null)
            {
                Point LocationOfSubmenu = new Point(parent.GetLocationToDispalySubmenu(sender).X, 15);
                int selectIndex = this.InitialSettingTabControl.SelectedIndex;
                if (parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
                {
                    parent.penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen3);
                    parent.canInner.Children.Add(parent.penDefaultControl);
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen3, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                else
                {
                    parent.penDefaultControl = parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First() as PenDefaultSettingsSubmenuControl;
                    parent.penDefaultControl.PenIndex = PenIndexList.Pen3;
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen3, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
            }
        }

        /// <summary>
        /// Stylus counterpart for pen 3. The event is marked handled only when a MainTab was found.
        /// </summary>
        private void Pen3Btn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            var parent = GetTopParent(this) as MainTab;

            CloseAllPopUps(parent);
            if (parent != null)
            {
                Point LocationOfSubmenu = new Point(parent.GetLocationToDispalySubmenu(sender).X, 15);
                int selectIndex = this.InitialSettingTabControl.SelectedIndex;
                if (parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().Count() == 0)
                {
                    parent.penDefaultControl = new PenDefaultSettingsSubmenuControl(PenIndexList.Pen3);
                    parent.canInner.Children.Add(parent.penDefaultControl);
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen3, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                else
                {
                    parent.penDefaultControl = parent.canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First() as PenDefaultSettingsSubmenuControl;
                    parent.penDefaultControl.PenIndex = PenIndexList.Pen3;
                    parent.penDefaultControl.InitPenPropertyValues(PenIndexList.Pen3, selectIndex);
                    parent.penDefaultControl.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.OnPenPropertyAttributeChanged += PenSubmenuControl_OnPenPropertyAttributeChanged;
                    parent.penDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                e.Handled = true;
            }
        }

        private void Pen3Btn_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// Opens the single eraser submenu for the selected tab, creating it in canInner on first
        /// use and reusing it afterwards.
        /// </summary>
        private void EraserBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            var parent = GetTopParent(this) as MainTab;

            CloseAllPopUps(parent);
            if (parent != null)
            {
                // Unlike the pen submenus, the eraser submenu is placed at the full computed
                // point.
                Point LocationOfSubmenu = parent.GetLocationToDispalySubmenu(sender);
                int selectIndex = this.InitialSettingTabControl.SelectedIndex;
                if (parent.canInner.Children.OfType<EraserDefaultSettingsSubmenuControl>().Count() == 0)
                {
                    parent.eraserDefaultControl = new EraserDefaultSettingsSubmenuControl();
                    parent.eraserDefaultControl.InitEraserPropertyValue(selectIndex);
                    parent.canInner.Children.Add(parent.eraserDefaultControl);
                    parent.eraserDefaultControl.OnEraserSizeChanged -= EraserPropertySubMenu_EraserSizeChanged;
                    parent.eraserDefaultControl.OnEraserSizeChanged += EraserPropertySubMenu_EraserSizeChanged;
                    parent.eraserDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                else
                {
                    // The reused eraser control has no pen slot, so only its values for the
                    // selected tab are reloaded.
                    parent.eraserDefaultControl = parent.canInner.Children.OfType<EraserDefaultSettingsSubmenuControl>().First() as EraserDefaultSettingsSubmenuControl;
                    parent.eraserDefaultControl.InitEraserPropertyValue(selectIndex);
                    parent.eraserDefaultControl.OnEraserSizeChanged -= EraserPropertySubMenu_EraserSizeChanged;
                    parent.eraserDefaultControl.OnEraserSizeChanged += EraserPropertySubMenu_EraserSizeChanged;
                    parent.eraserDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
            }
        }

        /// <summary>
        /// Stylus counterpart of the eraser mouse handler. The event is marked handled only when a
        /// MainTab was found.
        /// </summary>
        private void EraserBtn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            var parent = GetTopParent(this) as MainTab;

            CloseAllPopUps(parent);
            if (parent != null)
            {
                Point LocationOfSubmenu = parent.GetLocationToDispalySubmenu(sender);
                int selectIndex = this.InitialSettingTabControl.SelectedIndex;
                if (parent.canInner.Children.OfType<EraserDefaultSettingsSubmenuControl>().Count() == 0)
                {
                    parent.eraserDefaultControl = new EraserDefaultSettingsSubmenuControl();
                    parent.eraserDefaultControl.InitEraserPropertyValue(selectIndex);
                    parent.canInner.Children.Add(parent.eraserDefaultControl);
                    parent.eraserDefaultControl.OnEraserSizeChanged -= EraserPropertySubMenu_EraserSizeChanged;
                    parent.eraserDefaultControl.OnEraserSizeChanged += EraserPropertySubMenu_EraserSizeChanged;
                    parent.eraserDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                else
                {
                    parent.eraserDefaultControl = parent.canInner.Children.OfType<EraserDefaultSettingsSubmenuControl>().First() as EraserDefaultSettingsSubmenuControl;
                    parent.eraserDefaultControl.InitEraserPropertyValue(selectIndex);
                    parent.eraserDefaultControl.OnEraserSizeChanged -= EraserPropertySubMenu_EraserSizeChanged;
                    parent.eraserDefaultControl.OnEraserSizeChanged += EraserPropertySubMenu_EraserSizeChanged;
                    parent.eraserDefaultControl.LoadSubmenu(LocationOfSubmenu, 85, 85);
                }
                e.Handled = true;
            }
        }

        private void EraserBtn_PreviewTouchUp(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// Runs once per subscription: after updating the icon it unsubscribes itself. Further
        /// changes from the same open submenu leave the icon alone until a pen button subscribes
        /// the handler again.
        /// </summary>
        private void PenSubmenuControl_OnPenPropertyAttributeChanged(object sender)
        {
            // A direct cast, so a sender of another type throws, while a null sender reaches the
            // check and returns.
            var penData = (PenDefaultSettingsSubmenuControl)sender;
            if (penData == null)
            {
                return;
            }
            // The selected tab is the one the submenu was opened for, because changing tabs closes
            // open submenus.
            int selectIndex = this.InitialSettingTabControl.SelectedIndex;
            var parent = GetTopParent(this);
            // A PenIndex other than the three pens changes nothing.
            switch (penData.PenIndex)
            {
                case PenIndexList.Pen1:
                    // A fresh icon built from the submenu's current pen settings replaces the
                    // entry's image for this pen slot.
                    penSettingList[selectIndex].Pen1IconImage = Globals.GetPenIconImage(new PenSubmenuControlAttributes(penData.GetPenSettings()));
                    break;
                case PenIndexList.Pen2:
                    penSettingList[selectIndex].Pen2IconImage = Globals.GetPenIconImage(new PenSubmenuControlAttributes(penData.GetPenSettings()));
                    break;
                case PenIndexList.Pen3:
                    penSettingList[selectIndex].Pen3IconImage = Globals.GetPenIconImage(new PenSubmenuControlAttributes(penData.GetPenSettings()));
                    break;
            }
            penData.OnPenPropertyAttributeChanged -= PenSubmenuControl_OnPenPropertyAttributeChanged;
        }

        /// <summary>
        /// Same one-shot pattern for the eraser: the selected entry's eraser icon is rebuilt from
        /// the submenu's eraser size, and then the handler unsubscribes.
        /// </summary>
        private void EraserPropertySubMenu_EraserSizeChanged(object sender)
        {
            var eraserPropertySubMenu = (EraserDefaultSettingsSubmenuControl)sender;
            if (eraserPropertySubMenu == null)
            {
                return;
            }
            int selectIndex = this.InitialSettingTabControl.SelectedIndex;
            var parent = GetTopParent(this);
            penSettingList[selectIndex].EraserIconImage = Globals.GetEraserIconImage(eraserPropertySubMenu.GetEraserSize());
            eraserPropertySubMenu.OnEraserSizeChanged -= EraserPropertySubMenu_EraserSizeChanged;
        }

        private void InitialPenSetting_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // The result is used without a check, so this handler relies on the control sitting
            // under a MainTab.
            MainTab parent = GetTopParent(this) as MainTab;
            // While this control is visible, the MainTab's settings tab and its Restore, OK and
            // Cancel buttons are disabled; hiding the control enables them again.
            if (this.Visibility == Visibility.Visible)
            {
                parent.tabSettings.IsEnabled = false;
                parent.btnRestore.IsEnabled = false;
                parent.btnOK.IsEnabled = false;
                parent.btnCancel.IsEnabled = false;

                // Reloading each time the control is shown rebuilds every icon from
                // MainTab.currentSettings.
                LoadSettingsBasedOnPenID();
            }
            else
            {
                parent.tabSettings.IsEnabled = true;
                parent.btnRestore.IsEnabled = true;
                parent.btnOK.IsEnabled = true;
                parent.btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Walks up the visual tree and stops at the first MainTab. If none is found it returns the
        /// topmost ancestor, which callers' as-casts turn into null. A control with no visual
        /// parent returns itself.
        /// </summary>
        private DependencyObject GetTopParent(DependencyObject current)
        {
            while (VisualTreeHelper.GetParent(current) != null)
            {
                current = VisualTreeHelper.GetParent(current);
                if (current is MainTab)
                {
                    break;
                }
            }
            return current;
        }

        /// <summary>
        /// Unloads whichever submenus exist. It does nothing while this control is not loaded or
        /// when there is no MainTab.
        /// </summary>
        private void CloseAllPopUps(MainTab parent)
        {
            if (this.IsLoaded && parent != null)
            {
                if (parent.penDefaultControl != null)
                {
                    parent.penDefaultControl.UnloadSubmenu();
                }
                if (parent.eraserDefaultControl != null)
                {
                    parent.eraserDefaultControl.UnloadSubmenu();
                }
            }
        }

        /// <summary>
        /// Switching tabs closes open submenus, so an edit in a submenu cannot be written to a
        /// different tab's entry.
        /// </summary>
        private void InitialSettingTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainTab parent = GetTopParent(this) as MainTab;
            CloseAllPopUps(parent);
        }

        /// <summary>
        /// Builds the tab data on first load; IsVisibleChanged rebuilds it each time the control is
        /// shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSettingsBasedOnPenID();
        }

        /// <summary>
        /// Builds one entry per pen ID from IndividualPenSettings.Setting, where pen ID n reads
        /// element n-1, then binds the entries and selects the first tab if none is selected.
        /// Setting must hold at least MaxBigPad2PenId elements.
        /// </summary>
        private void LoadSettingsBasedOnPenID()
        {
            // A new collection replaces the old one, so the binding and the submenu handlers both
            // work on the current list.
            this.penSettingList = new Collection<InitialPenSettingData>();
            InitialPenSettingData penSetting;

            // Every entry shares this one empty BitmapImage as its auto icon.
            var AutoIcon = new BitmapImage();

            var individualSettings = MainTab.currentSettings.PensoftAppSettings.IndividualPenSettings;
            for (int index = 1; index <= MaxBigPad2PenId; index++)
            {
                // Labels are the pen number. Pens 9 and 10 instead show "2 mm" and "4 mm" when
                // App.IsSapphireConnected is true.
                string label = index.ToString();
                switch (index)
                {
                    case 9:
                        label = App.IsSapphireConnected ? "2 mm" : label;
                        break;
                    case 10:
                        label = App.IsSapphireConnected ? "4 mm" : label;
                        break;
                }
                // For example, index 3 gives pen ID 3, label "3" and icons built from Setting[2].
                penSetting = new InitialPenSettingData(
                    index,
                    label,
                    Globals.GetPenIconImage(new PenSubmenuControlAttributes(individualSettings.Setting[index - 1].Pen1)),
                    Globals.GetPenIconImage(new PenSubmenuControlAttributes(individualSettings.Setting[index - 1].Pen2)),
                    Globals.GetPenIconImage(new PenSubmenuControlAttributes(individualSettings.Setting[index - 1].Pen3)),
                    Globals.GetEraserIconImage(individualSettings.Setting[index - 1].EraserSize),
                    AutoIcon
                    );
                penSettingList.Add(penSetting);
            }
            this.InitialSettingTabControl.ItemsSource = penSettingList;
            int selectIndex = this.InitialSettingTabControl.SelectedIndex;
            // After rebinding, the selection can be -1. Setting it to 0 keeps later lookups of
            // penSettingList by SelectedIndex in range.
            if (this.InitialSettingTabControl.SelectedIndex < 0)
            {
                this.InitialSettingTabControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Stylus down on the pen 1 button is marked handled; Pen1Btn_PreviewStylusUp does the
        /// work.
        /// </summary>
        private void Pen1Btn_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Mouse down on the pen 1 button is marked handled as well; the mouse-up handler does the
        /// work.
        /// </summary>
        private void Pen1Btn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var stylus = e.StylusDevice;
            e.Handled = true;

        }
    }
}
