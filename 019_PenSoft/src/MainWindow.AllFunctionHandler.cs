/*
 * Routes a choice made in an all-function menu panel to the feature it names. The handler first
 * mirrors the choice into the classic menu when the classic style is active. It then finds the
 * square menu bound to the sending control's ID, reloads all square menus, and switches on the
 * chosen mode. Most branches create or replace that mode's entry in the menu's subMenuControlList,
 * then either open it through SquareMenuControl_OnallfunctionsubmenuClick at the reported vertical
 * position, or run the action at once, unload the other submenus and zoom the menu out. After the
 * switch, shared state is updated for finger selection and for syncing every square menu, and the
 * choice is written to the usage log.
 */
using ConfigureTouchPanels;
using CustomizeSettingsTool;
using LibDCOSetting;
using LibProgressWindow;
using LicenseRegistration;
using PenSoft.Properties;
using PenSoft.StickyNote;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using GallaVan;
using SquareMenu;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Interop;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Xml.Linq;
using System.Windows.Media.Animation;

namespace PenSoft
{
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Handles a selection raised by an AllFunctionControl. Both sender and e are used through
        /// as-casts, so a sender that is not an AllFunctionControl, or arguments of another type,
        /// lead to a null member access further down. The outer catch then ends handling at that
        /// point, and any steps already run stay in effect.
        /// </summary>
        private void AllFunctionControl_OnAllFunctionPropertyChanged(
            object sender,
            BaseSMSubmenuPropertyChangedEventArgs e)
        {
            // When e is not an AllFunctionControlEventArgs this is null. The Mode read in the
            // classic branch, or the IsClosing or usage-log reads, then throw into the outer
            // catch.
            AllFunctionControlEventArgs
                allFuncPropEvtArgs = e as AllFunctionControlEventArgs;
            try
            {
                // The style is read once from the default settings and reused by the erase, paste,
                // print and post-switch steps. The SubMenu branch instead reads the style from
                // MainTab.currentSettings.
                bool isMenuClassic = App.DefaultSettings.PensoftAppSettings.getMenuStyle().Equals(MenuStyle.ClassicMenu);
                if (isMenuClassic)
                {
                    // The classic list is told about the choice before the square menu is looked
                    // up, so the classic selection changes even when no square menu matches the
                    // sender's ID.
                    PSClassicMenuControl.SetSelectionFromAllFunction(allFuncPropEvtArgs);
                    // Every mode except SwitchButton turns the canvas's dynamic renderer back on,
                    // so live ink rendering is active for the chosen function in classic style.
                    if (SquareMenuMode.SwitchButton != allFuncPropEvtArgs.Mode)
                    {
                        drawingCanvas.InputdynamicRenderer.Enabled = true;
                    }
                }

                // The square menu is found by the sending panel's ID. When no menu matches, the
                // whole switch is skipped and so is the usage log, because both are guarded by a
                // non-null check.
                Squaremenu localSquareMenu = RetrieveSquareMenu((sender as AllFunctionControl).GetID());

                if (localSquareMenu != null)
                {
                    // A closing panel only zooms its menu out. The return skips LoadAllSquaremenu,
                    // the mode switch, the post-switch updates and the usage log.
                    if (allFuncPropEvtArgs.IsClosing)
                    {
                        localSquareMenu.squareMenuControl.ZoomOut();
                        return;
                    }

                    // All square menus are reloaded before any branch runs, so the branches below
                    // work on freshly loaded menus and submenu lists.
                    LoadAllSquaremenu();

                    // These two locals are shorthands for members of localSquareMenu. Writes to
                    // subMenuControlList go into the same dictionary the lambdas below read
                    // through localSquareMenu.subMenuControlList.
                    SquareMenuMainControl squareMenuControl = localSquareMenu.squareMenuControl;
                    var subMenuControlList = localSquareMenu.subMenuControlList;

                    switch (allFuncPropEvtArgs.Mode)
                    {
                        // Each pen item maps to its own pen slot: Firstpen to Pen1, Secondpen to
                        // Pen2, Thirdpen to Pen3. Any other item creates no pen, but the
                        // operational mode is still set from PenMode afterwards.
                        case SquareMenuMode.PenMode:
                            switch (allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem)
                            {
                                case AllFunctionSubmenuItems.Firstpen:
                                    CreatePen(sender, Squaremenu.SubSquareMenu.Pen1, allFuncPropEvtArgs.PositionY, localSquareMenu);
                                    break;
                                case AllFunctionSubmenuItems.Secondpen:
                                    CreatePen(sender, Squaremenu.SubSquareMenu.Pen2, allFuncPropEvtArgs.PositionY, localSquareMenu);
                                    break;
                                case AllFunctionSubmenuItems.Thirdpen:
                                    CreatePen(sender, Squaremenu.SubSquareMenu.Pen3, allFuncPropEvtArgs.PositionY, localSquareMenu);
                                    break;
                                default:
                                    break;
                            }
                            // The mode comes from the event arguments here, not from the square
                            // menu, so the canvas follows the pen choice even when no pen was
                            // created.
                            SetOperationalMode(allFuncPropEvtArgs.Mode, (sender as AllFunctionControl).GetID());
                            break;

                        case SquareMenuMode.EraseMode:
                            switch (allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem)
                            {
                                // Recycle clears the current sheet and then puts the menus back
                                // where they were. The order matters: the classic selection
                                // returns to previousSelected, and the square menu is set back to
                                // previousMode before SetOperationalMode reads
                                // squareMenuControl.Mode. Setting the operational mode first would
                                // push the erase mode to the canvas instead of the restored one.
                                case AllFunctionSubmenuItems.Recycle:
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    // The third argument is false for this call; the sheet is
                                    // cleared with the current square menu and its submenu list.
                                    ClearCurrentSheet(localSquareMenu, subMenuControlList, false);
                                    if (isMenuClassic)
                                    {
                                        PSClassicMenuControl.selectedListView.SelectedItem = PSClassicMenuControl.GetSelectMenuObject(PSClassicMenuControl.previousSelected.classicsubmenu);
                                    }
                                    localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(localSquareMenu.squareMenuControl.previousMode);
                                    SetOperationalMode(localSquareMenu.squareMenuControl.Mode, (sender as AllFunctionControl).GetID());
                                    break;
                                default:
                                    // Any other erase item rebuilds the Eraser entry and stores it
                                    // in the button assignment list one slot past its position in
                                    // dynamicSettingsList. For example, if Eraser sits at index 2
                                    // there, slot 3 of SquareMenuButtonAssignmentList receives the
                                    // new control.
                                    subMenuControlList[Squaremenu.SubSquareMenu.Eraser] =
                                        CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Eraser);
                                    var index = settings.dynamicSettingsList.IndexOf(Squaremenu.SubSquareMenu.Eraser);
                                    localSquareMenu.squareMenuControl.SquareMenuButtonAssignmentList[index + 1] =
                                        localSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Eraser];
                                    // The eraser submenu is opened at the panel's reported Y
                                    // position before the menu zooms out.
                                    SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                        subMenuControlList,
                                        subMenuControlList[Squaremenu.SubSquareMenu.Eraser],
                                        allFuncPropEvtArgs.PositionY);
                                    // ZoomOut runs before the canvas call, so the menu shrinks
                                    // back while the eraser mode is applied.
                                    localSquareMenu.squareMenuControl.ZoomOut();
                                    // The eraser is set directly on the canvas for this menu's
                                    // device.
                                    drawingCanvas.SetOperationalMode(Sharp.RenbeTix.ElnoVo.MisaZo.OperationalMode.Eraser, localSquareMenu.squareMenuControl.DeviceId);
                                    break;
                            }
                            break;

                        // Undo builds its submenu and loads it at the origin with an 85 by 85
                        // size. Every other loaded submenu is then unloaded, except the
                        // all-function panel and Undo itself, so only those two stay up.
                        case SquareMenuMode.UndoMode:
                            subMenuControlList[Squaremenu.SubSquareMenu.Undo] =
                                CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Undo);
                            subMenuControlList[Squaremenu.SubSquareMenu.Undo].LoadSubmenu(new Point(0, 0), 85, 85);
                            // ToList copies the dictionary entries first, so the ForEach walks a
                            // fixed snapshot. A null entry is skipped because it has no submenu to
                            // unload.
                            localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                                                                                    {
                                                                                        if (p.Value != null &&
                                                                                            p.Key !=
                                                                                            Squaremenu.SubSquareMenu.
                                                                                                AllFunction
                                                                                            && p.Key !=
                                                                                            Squaremenu.SubSquareMenu.
                                                                                                Undo)
                                                                                            p.Value.UnloadSubmenu();
                                                                                    });
                            // The menu zooms out only after the other submenus are unloaded.
                            localSquareMenu.squareMenuControl.ZoomOut();
                            break;

                        case SquareMenuMode.BackgroundMode:
                            // The background control goes to the sheet property update through the
                            // local variable. The submenu that opens afterwards is read from
                            // subMenuControlList, so that entry must hold the background control
                            // by then.
                            var BckISMSubmenu = CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Background);
                            SheetPropertyUpdatefromMenu(BckISMSubmenu);
                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                        subMenuControlList,
                                                                        subMenuControlList[Squaremenu.SubSquareMenu.Background],
                                                                        allFuncPropEvtArgs.PositionY
                                                                       );
                            break;

                        // Redo follows the Undo pattern but loads its submenu at (100, 100). The
                        // same 85 by 85 size and the same rule apply: keep only AllFunction and
                        // Redo loaded.
                        case SquareMenuMode.RedoMode:
                            subMenuControlList[Squaremenu.SubSquareMenu.Redo] =
                                CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Redo);
                            subMenuControlList[Squaremenu.SubSquareMenu.Redo].LoadSubmenu(new Point(100, 100), 85, 85);
                            localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                                                                                    {
                                                                                        if (p.Value != null &&
                                                                                            p.Key !=
                                                                                            Squaremenu.SubSquareMenu.
                                                                                                AllFunction
                                                                                            && p.Key !=
                                                                                            Squaremenu.SubSquareMenu.
                                                                                                Redo)
                                                                                            p.Value.UnloadSubmenu();
                                                                                    });
                            localSquareMenu.squareMenuControl.ZoomOut();
                            break;

                        case SquareMenuMode.ShapeMode:
                            // The create call's return value is not stored here. The opening call
                            // reads the Shape entry from subMenuControlList, so it relies on that
                            // entry being filled.
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Shape);
                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                subMenuControlList,
                                subMenuControlList[Squaremenu.SubSquareMenu.Shape],
                                allFuncPropEvtArgs.PositionY);
                            break;

                        // Paste loads its submenu at (100, 100), then unloads every loaded submenu
                        // with no exceptions, including Paste itself. The square menu is then
                        // switched to PointSelect, so after a paste the menu is in point-selection
                        // mode.
                        case SquareMenuMode.PasteMode:
                            subMenuControlList[Squaremenu.SubSquareMenu.Paste] =
                                CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Paste);
                            subMenuControlList[Squaremenu.SubSquareMenu.Paste].LoadSubmenu(new Point(100, 100), 85, 85);
                            localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                                                                                    {
                                                                                        if (p.Value != null)
                                                                                            p.Value.UnloadSubmenu();
                                                                                    });
                            localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.PointSelect);
                            if (isMenuClassic)
                            {
                                // In classic style, the Select item is made the shown, current and
                                // second-previous selection. currentSelected is assigned before
                                // secondPreviousSelected copies it, so both end up on the same
                                // item. With more than one match, the last one wins.
                                var selectSelected = PSClassicMenuControl.ClassicMenuItemsList.Where(p => p.classicsubmenu == Squaremenu.SubSquareMenu.Select);
                                foreach (var item in selectSelected)
                                {
                                    PSClassicMenuControl.selectedListView.SelectedItem = item;
                                    PSClassicMenuControl.currentSelected = item;
                                    PSClassicMenuControl.secondPreviousSelected = PSClassicMenuControl.currentSelected;
                                }
                            }
                            break;

                        case SquareMenuMode.FolderMode:
                            // The folder entry is created first because every branch below casts
                            // subMenuControlList's Folder entry to FolderSubmenuControl. A
                            // different or missing control would give null there and throw into
                            // the outer catch.
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Folder);
                            switch (allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem)
                            {
                                // CreateNew starts a new document through the folder control and
                                // then unloads every loaded submenu, including the all-function
                                // panel.
                                case AllFunctionSubmenuItems.CreateNew:
                                    (subMenuControlList[Squaremenu.SubSquareMenu.Folder] as FolderSubmenuControl).OnOpenNew(sender);
                                    localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                                                                                            {
                                                                                                if (p.Value != null)
                                                                                                    p.Value.
                                                                                                        UnloadSubmenu();
                                                                                            });
                                    break;

                                case AllFunctionSubmenuItems.Opennewly:
                                    PerformAllFunctionOpenNewly(localSquareMenu, subMenuControlList);
                                    break;

                                case AllFunctionSubmenuItems.Merge:
                                    PerformAllFunctionOpenMerg(localSquareMenu, subMenuControlList);
                                    break;
                                // A custom open item takes its executable and target path from the
                                // HKLM values CommandLine and FilePath under the item's registry
                                // path, and stores them in the folder control's event arguments.
                                // It then runs the open-newly or merge action.
                                case AllFunctionSubmenuItems.OpenCustomItem:
                                    (subMenuControlList[Squaremenu.SubSquareMenu.Folder] as FolderSubmenuControl).propEventArgs.CustomOpenExePath
                                        = Globals.GetHKLMRegistryValue(allFuncPropEvtArgs.CustomRegistryPath, "CommandLine");
                                    (subMenuControlList[Squaremenu.SubSquareMenu.Folder] as FolderSubmenuControl).propEventArgs.CustomOpenPath
                                        = Globals.GetHKLMRegistryValue(allFuncPropEvtArgs.CustomRegistryPath, "FilePath");
                                    // Only an OpenMode value of exactly "0" opens the file as a
                                    // new document. Any other value, including a missing or empty
                                    // one, takes the merge path.
                                    if (Globals.GetHKLMRegistryValue(allFuncPropEvtArgs.CustomRegistryPath, "OpenMode") == "0")
                                    {
                                        PerformAllFunctionOpenNewly(localSquareMenu, subMenuControlList);
                                    }
                                    else
                                    {
                                        PerformAllFunctionOpenMerg(localSquareMenu, subMenuControlList);
                                    }
                                    break;
                                // A plain folder choice clears the folder control's selection
                                // before opening its submenu, so no earlier pick shows as active.
                                default:
                                    (subMenuControlList[Squaremenu.SubSquareMenu.Folder] as FolderSubmenuControl).ResetSelection();
                                    SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                        subMenuControlList,
                                        subMenuControlList[Squaremenu.SubSquareMenu.Folder],
                                        allFuncPropEvtArgs.PositionY);
                                    break;
                            }
                            break;

                        case SquareMenuMode.TextMode:
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Text);
                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                subMenuControlList,
                                subMenuControlList[Squaremenu.SubSquareMenu.Text],
                                allFuncPropEvtArgs.PositionY);
                            break;

                        case SquareMenuMode.StickyNoteMode:
                            // UpdateLicense gets the owning window, the sender's Canvas left
                            // offset and the wide-board flag. When it returns true, the user is
                            // asked whether to restart licensing. A Yes ends handling at once,
                            // which also skips the usage log.
                            if (((App)Application.Current).licenseContoller.UpdateLicense(Window.GetWindow(this),
                                Canvas.GetLeft(sender as UIElement),
                                IsWideBoard()))
                            {
                                if (MessageBoxResult.Yes ==
                                    MainTab.RestartLicenseModule(Window.GetWindow(this) as MainWindow))
                                    return;
                            }
                            // An invalid license hands the menu to SetStickynoteSquareMenuMode and
                            // returns. No sticky-note submenu is opened and no usage is logged.
                            if (!((App)Application.Current).licenseContoller.GetIsLicenseValid())
                            {
                                SetStickynoteSquareMenuMode(localSquareMenu);
                                return;
                            }
                            else
                            {
                                // The square menu's mode is set to StickyNoteMode before the
                                // submenu is created and opened. SetModeToDrawingCanvas runs last
                                // so the canvas receives the menu's final mode.
                                localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(SquareMenuMode.StickyNoteMode);
                                CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.StickyNote);
                                SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                            subMenuControlList,
                                                                            subMenuControlList[Squaremenu.SubSquareMenu.StickyNote],
                                                                            allFuncPropEvtArgs.PositionY
                                                                           );
                                SetModeToDrawingCanvas(localSquareMenu);
                            }
                            break;
                        case SquareMenuMode.BookMarkMode:
                            // The bookmark entry is replaced with a freshly created control,
                            // opened at the panel's Y position, and the menu then zooms out.
                            subMenuControlList[Squaremenu.SubSquareMenu.BookMark] =
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.BookMark);
                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                        subMenuControlList,
                                                                        subMenuControlList[Squaremenu.SubSquareMenu.BookMark],
                                                                        allFuncPropEvtArgs.PositionY
                            );
                            localSquareMenu.squareMenuControl.ZoomOut();
                            break;
                        case SquareMenuMode.ImagesMode:
                            subMenuControlList[Squaremenu.SubSquareMenu.InsertImage] =
                             CreateSubmenuControl(localSquareMenu,
                             Squaremenu.SubSquareMenu.InsertImage);
                            // The collection starts empty and is replaced only when the entry is
                            // an InsertImageControl. Any other entry, or null, leaves customItems
                            // empty.
                            ObservableCollection<InsertImageClass> customItems = new ObservableCollection<InsertImageClass>();
                            if (subMenuControlList[Squaremenu.SubSquareMenu.InsertImage] != null && subMenuControlList[Squaremenu.SubSquareMenu.InsertImage] is InsertImageControl)
                                customItems = (subMenuControlList[Squaremenu.SubSquareMenu.InsertImage] as InsertImageControl).InitCustomInsertItems();
                            // When Globals.IsMichigan2STB() is true and no custom insert items
                            // exist, the selection is forced to InsertImgfile. This writes into
                            // the event arguments, so the switch below and the usage log see the
                            // changed item.
                            if (Globals.IsMichigan2STB())
                            {
                                if (customItems.Count.Equals(0))
                                    allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem = AllFunctionSubmenuItems.InsertImgfile;
                            }

                            switch (allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem)
                            {
                                // Inserting from a file unloads the all-function submenus and then
                                // opens the image picker through the InsertImage control.
                                case AllFunctionSubmenuItems.InsertImgfile:
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    (subMenuControlList[Squaremenu.SubSquareMenu.InsertImage] as InsertImageControl).OnOpenImage(subMenuControlList[Squaremenu.SubSquareMenu.InsertImage]);
                                    break;
                                // A screen capture builds its own event arguments and calls the
                                // insert-image handler directly, as if the InsertImage control had
                                // raised it.
                                case AllFunctionSubmenuItems.ScreenCapture:
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    InsertImageControlEventArgs propEventArgs = new InsertImageControlEventArgs();
                                    propEventArgs.insertImageMenuType = InsertImageControlEventArgs.InsertImageMenuType.ScreenCapture;
                                    InsertImageControl_OnInsertImageChanged(subMenuControlList[Squaremenu.SubSquareMenu.InsertImage], propEventArgs);
                                    break;
                                case AllFunctionSubmenuItems.InsertCustomImgFile:
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    // The file list comes from Globals.PerformCustomInsertImage
                                    // for the item's registry path. That path is passed on in the
                                    // arguments next to the list, so the handler gets both.
                                    List<string> customImageFilePath = Globals.PerformCustomInsertImage(allFuncPropEvtArgs.CustomRegistryPath);
                                    InsertImageControlEventArgs eargs = new InsertImageControlEventArgs();
                                    eargs.insertImageMenuType = InsertImageControlEventArgs.InsertImageMenuType.InsertCustomImageFiles;
                                    eargs.ImageFilePaths = customImageFilePath;
                                    eargs.CustomInsertImageRegPath = allFuncPropEvtArgs.CustomRegistryPath;
                                    InsertImageControl_OnInsertImageChanged(subMenuControlList[Squaremenu.SubSquareMenu.InsertImage], eargs);
                                    break;
                                // Any other image item clears the control's selection and opens
                                // the InsertImage submenu at the panel's Y position.
                                default:
                                    ((subMenuControlList[Squaremenu.SubSquareMenu.InsertImage] as InsertImageControl)).ResetSelection();
                                    SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                        subMenuControlList,
                                        subMenuControlList[Squaremenu.SubSquareMenu.InsertImage],
                                        allFuncPropEvtArgs.PositionY);
                                    break;
                            }
                            break;
                        case SquareMenuMode.CommonImportMode:
                            // Importing is delegated as a whole; no submenu is created or unloaded
                            // here.
                            PerformImportImages(localSquareMenu);
                            break;

                        case SquareMenuMode.SaveMode:
                            // The Save entry must be a SaveSubmenuControl; the next lines read its
                            // savePropEventArgs. Each save branch fills those arguments before the
                            // save runs.
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Save);
                            var savePropArgs =
                                (subMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).
                                    savePropEventArgs;
                            var pageIDsToDelete = new Collection<PageId>();
                            switch (allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem)
                            {
                                // The four standard save kinds each unload the all-function
                                // submenus first and then run their save routine with the menu and
                                // the save control's arguments.
                                case AllFunctionSubmenuItems.SaveNew:
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    pageIDsToDelete = PerformSaveNew(localSquareMenu, savePropArgs);
                                    break;

                                case AllFunctionSubmenuItems.Overwrite:
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    pageIDsToDelete = PerformSaveOverWrite(localSquareMenu, savePropArgs);
                                    break;
                                case AllFunctionSubmenuItems.SaveImage:
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    pageIDsToDelete = PerformSaveImage(localSquareMenu, savePropArgs);
                                    break;
                                case AllFunctionSubmenuItems.SavePDF:
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    pageIDsToDelete = PerformSavePdf(localSquareMenu, savePropArgs);
                                    break;
                                case AllFunctionSubmenuItems.SaveSwsx:
                                    // CheckIsEmptyPage runs before the submenus unload. A non-zero
                                    // count lets the save go ahead, and zero shows the no-content
                                    // message instead.
                                    pageIDsToDelete = CheckIsEmptyPage();
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    if (pageIDsToDelete.Count > 0)
                                    {
                                        // A save to this format turns overwriting off, sets the
                                        // type to Swsx, and asks the save control to exchange ALL
                                        // content with those settings and the window's
                                        // isCustomFile flag.
                                        savePropArgs.canOverwrite = false;
                                        savePropArgs.FileType = FileTypes.Swsx;
                                        (subMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).Action(
                                                                                                                        SaveSubmenuControl.SavePropertyEventArgs.
                                                                                                                            ExchangeType.
                                                                                                                            ALL,
                                                                                                                        savePropArgs.
                                                                                                                            FileType,
                                                                                                                        savePropArgs.canOverwrite,
                                                                                                                        isCustomFile);
                                    }
                                    else
                                        ShowNoContentMsg();
                                    break;
                                case AllFunctionSubmenuItems.SaveCustomItem:
                                    // A custom save needs both a registry path and a non-zero
                                    // count from CheckIsEmptyPage. If either is missing, the
                                    // no-content message is shown.
                                    pageIDsToDelete = CheckIsEmptyPage();
                                    string customFileFormats = string.Empty;
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    if (allFuncPropEvtArgs.CustomRegistryPath != null
                                        && pageIDsToDelete.Count > 0)
                                    {
                                        savePropArgs.CustomSaveExePath = Globals.GetHKLMRegistryValue(allFuncPropEvtArgs.CustomRegistryPath, "CommandLine");
                                        // Check if application is transparent or not
                                        if (isTransparent)
                                        {
                                            savePropArgs.FileType = Globals.GetHKLMRegistryValue(allFuncPropEvtArgs.CustomRegistryPath, "SaveFormat") == "0" ?
                                                FileTypes.Pdf : FileTypes.Swso;
                                            if (savePropArgs.FileType != FileTypes.Pdf)
                                                customFileFormats = ".swso";
                                        }
                                        else
                                        {
                                            savePropArgs.FileType = Globals.GetHKLMRegistryValue(allFuncPropEvtArgs.CustomRegistryPath, "SaveFormat") == "0" ?
                                                FileTypes.Pdf : FileTypes.Swsx;
                                            if (savePropArgs.FileType != FileTypes.Pdf)
                                                customFileFormats = ".swsx";
                                        }

                                        // The HKCU Save key is created before the value is set, so
                                        // the write has a key to go to. An empty string is written
                                        // for PDF.
                                        Globals.CreateHKCURegistryValue(@"Software\SHARP\PenSoftware\Save");
                                        Globals.SetHKCURegistryValue(@"Software\SHARP\PenSoftware\Save", customFileFormats);
                                        // The file name comes from the item's registry path and
                                        // the chosen type. WaitCommand is read from the same path
                                        // before PerformCustomSave runs with the sender and the
                                        // filled arguments.
                                        savePropArgs.filePath = Globals.GetCustomFileName(allFuncPropEvtArgs.CustomRegistryPath, savePropArgs.FileType);
                                        savePropArgs.WaitCommand = Globals.GetHKLMRegistryValue(allFuncPropEvtArgs.CustomRegistryPath, "WaitCommand");
                                        PerformCustomSave(sender, localSquareMenu, savePropArgs);
                                    }
                                    else
                                        ShowNoContentMsg();
                                    break;


                                // Any other save item clears the save control's selection and
                                // opens the Save submenu.
                                default:
                                    (subMenuControlList[Squaremenu.SubSquareMenu.Save] as SaveSubmenuControl).
                                        ResetSelection();
                                    SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                        subMenuControlList,
                                        subMenuControlList[Squaremenu.SubSquareMenu.Save],
                                        allFuncPropEvtArgs.PositionY);
                                    break;
                            }
                            break;
                        case SquareMenuMode.PrintMode:
                            CreateSubmenuControl(localSquareMenu,
                                Squaremenu.SubSquareMenu.Print);
                            // ptTarget stays at (0, 0) in square style, and only the classic style
                            // computes an anchor for the printer settings. In classic style Y is
                            // 20. For a right-aligned menu on a 1920-wide SubGrid with a 100-wide
                            // menu, Large icons give X = 1920 - 50 = 1870 and other sizes give
                            // 1910. A left-aligned menu gives X = 100 + 20 = 120.
                            Point ptTarget = new Point();
                            if (isMenuClassic)
                            {
                                ptTarget.Y = 20;
                                double actualsubGridWidth = SubGrid.ActualWidth;
                                if (PSClassicMenuControl.HorizontalAlignment == System.Windows.HorizontalAlignment.Right)
                                {
                                    if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
                                    {
                                        ptTarget.X = actualsubGridWidth - (PSClassicMenuControl.ActualWidth / 2);
                                    }
                                    else
                                    {
                                        ptTarget.X = actualsubGridWidth - 10;
                                    }
                                }
                                else
                                {
                                    ptTarget.X = (PSClassicMenuControl.ActualWidth) + 20;
                                }
                            }                            
                            switch (allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem)
                            {
                                // Both print items set IsChildSubmenu and unload the all-function
                                // submenus. They then store the print-all flag on the print
                                // control before passing it to HandlePrinterSettings with the
                                // computed anchor. This item stores false, so only the current
                                // sheet is printed.
                                case AllFunctionSubmenuItems.PrintcurSheet:
                                    IsChildSubmenu = true;
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    ((subMenuControlList[Squaremenu.SubSquareMenu.Print] as
                                        PrintSubmenuControl)).isPrintallSelected = false;
                                    (subMenuControlList[Squaremenu.SubSquareMenu.Print] as PrintSubmenuControl).HandlePrinterSettings((subMenuControlList[Squaremenu.SubSquareMenu.Print] as
                                        PrintSubmenuControl).isPrintallSelected, ptTarget);
                                    // When Globals.IsMichigan2STB() is true, the print submenu is
                                    // not opened after the printer settings are handled.
                                    if (!Globals.IsMichigan2STB())
                                        SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                                subMenuControlList,
                                                                                subMenuControlList[Squaremenu.SubSquareMenu.Print],
                                                                                allFuncPropEvtArgs.PositionY
                                                                            );
                                    break;
                                case AllFunctionSubmenuItems.Printallsheets:
                                    // Same steps as printing the current sheet, but the flag is
                                    // set to true, so HandlePrinterSettings receives the print-all
                                    // choice.
                                    IsChildSubmenu = true;
                                    UnloadSubmenuFromAllFunctions(localSquareMenu);
                                    ((subMenuControlList[Squaremenu.SubSquareMenu.Print] as
                                        PrintSubmenuControl)).isPrintallSelected = true;
                                    (subMenuControlList[Squaremenu.SubSquareMenu.Print] as PrintSubmenuControl).HandlePrinterSettings((subMenuControlList[Squaremenu.SubSquareMenu.Print] as
                                        PrintSubmenuControl).isPrintallSelected, ptTarget);
                                    if (!Globals.IsMichigan2STB())
                                        SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                                subMenuControlList,
                                                                                subMenuControlList[Squaremenu.SubSquareMenu.Print],
                                                                                allFuncPropEvtArgs.PositionY
                                                                                );
                                    break;

                                // Any other print item opens the Print submenu without touching
                                // the print-all flag or the printer settings.
                                default:
                                    SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                        subMenuControlList,
                                        subMenuControlList[Squaremenu.SubSquareMenu.Print],
                                        allFuncPropEvtArgs.PositionY);
                                    break;
                            }
                            break;

                        case SquareMenuMode.PointSelect:
                            // The Select entry is created before either branch. Line selection
                            // unloads every loaded submenu, switches the selection mode to
                            // PointSelect and zooms out. Other items open the Select submenu
                            // instead.
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Select);
                            switch (allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem)
                            {
                                case AllFunctionSubmenuItems.LineSelection:
                                    localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                                                                                            {
                                                                                                if (p.Value != null)
                                                                                                    p.Value.
                                                                                                        UnloadSubmenu();
                                                                                            });
                                    SetSelectMode(localSquareMenu, subMenuControlList, SquareMenuMode.PointSelect);
                                    localSquareMenu.squareMenuControl.ZoomOut();
                                    break;

                                default:
                                    SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                        subMenuControlList,
                                        subMenuControlList[Squaremenu.SubSquareMenu.Select],
                                        allFuncPropEvtArgs.PositionY);
                                    break;
                            }
                            // With IsBigPad2PenOn set, all square menus are brought into line with
                            // this menu after the selection mode changes.
                            if (IsBigPad2PenOn)
                            {
                                SetAllSquaremenuMode(localSquareMenu);
                            }
                            break;

                        case SquareMenuMode.LassoSelect:
                            // Lasso selection unloads every submenu before creating the Select
                            // entry, which is the reverse of the PointSelect order. The selection
                            // mode is set after the create and before the zoom out.
                            localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                                                                                    {
                                                                                        if (p.Value != null)
                                                                                            p.Value.UnloadSubmenu();
                                                                                    });
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Select);
                            SetSelectMode(localSquareMenu, subMenuControlList, SquareMenuMode.LassoSelect);
                            localSquareMenu.squareMenuControl.ZoomOut();
                            if (IsBigPad2PenOn)
                            {
                                SetAllSquaremenuMode(localSquareMenu);
                            }
                            break;

                        case SquareMenuMode.Pointer:
                            // Pointer mode follows the lasso steps exactly, with Pointer as the
                            // selection mode passed to SetSelectMode.
                            localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                                                                                    {
                                                                                        if (p.Value != null)
                                                                                            p.Value.UnloadSubmenu();
                                                                                    });
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Select);
                            SetSelectMode(localSquareMenu, subMenuControlList, SquareMenuMode.Pointer);
                            localSquareMenu.squareMenuControl.ZoomOut();
                            if (IsBigPad2PenOn)
                            {
                                SetAllSquaremenuMode(localSquareMenu);
                            }
                            break;

                        case SquareMenuMode.SwitchButton:
                            // The view entry is replaced, opened, and the all-function panel is
                            // unloaded after the zoom out. With IsBigPad2PenOn, the view submenu's
                            // icon is passed on so every square menu shows it.
                            subMenuControlList[Squaremenu.SubSquareMenu.View] =
                                CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.View);
                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                        subMenuControlList,
                                                                        subMenuControlList[Squaremenu.SubSquareMenu.View],
                                                                        allFuncPropEvtArgs.PositionY);
                            localSquareMenu.squareMenuControl.ZoomOut();
                            subMenuControlList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
                            if (IsBigPad2PenOn)
                            {
                                SetAllSquaremenuMode(localSquareMenu, subMenuControlList[Squaremenu.SubSquareMenu.View].IconImage);
                            }
                            break;

                        case SquareMenuMode.WebSearch:
                            // Web search opens its submenu and then unloads the all-function panel
                            // before zooming out. This is the reverse of the SwitchButton order.
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.WebSearch);
                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                        subMenuControlList,
                                                                        subMenuControlList[Squaremenu.SubSquareMenu.WebSearch],
                                                                        allFuncPropEvtArgs.PositionY);
                            subMenuControlList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
                            localSquareMenu.squareMenuControl.ZoomOut();
                            break;

                        case SquareMenuMode.ScreenShadeMode:
                            // Screen shade, spotlight, magnifier and area zoom are each handed off
                            // whole to their own routine with the square menu.
                            ShowScreenShade(localSquareMenu);
                            break;

                        case SquareMenuMode.SpotLightMode:
                            ShowSpotLight(localSquareMenu);
                            break;

                        case SquareMenuMode.ZoomInMagniferMode:
                            ShowZoomInMagnifer(localSquareMenu);
                            break;

                        case SquareMenuMode.CaptureMode:
                            PerformAreaZoom(localSquareMenu, subMenuControlList);
                            break;
                        case SquareMenuMode.ExternalApplicationLaunch:
                            // Each external-application item maps to its numbered settings slot, 1
                            // to 5. It launches only when externalApplicationList has that number
                            // as a key. A matching slot supplies the path and parameters from
                            // MainTab.currentSettings, and the launch flag is set.
                            var extAppList = ((App)Application.Current).externalApplicationList;
                            string applicationPath = string.Empty;
                            string applicationParams = string.Empty;
                            bool launchIndividualApp = false;
                            try
                            {
                                if (extAppList != null && extAppList.Count > 0)
                                {
                                    switch (allFuncPropEvtArgs.SelectedAllFunctionSubmenuItem)
                                    {
                                        case AllFunctionSubmenuItems.ExtApplication1:
                                            if (extAppList.ContainsKey(1))
                                            {
                                                applicationPath = MainTab.currentSettings.PensoftAppSettings.ExternalApp1.ApplicationPath;
                                                applicationParams = MainTab.currentSettings.PensoftAppSettings.ExternalApp1.Parameters;
                                                launchIndividualApp = true;
                                            }
                                            break;
                                        case AllFunctionSubmenuItems.ExtApplication2:
                                            if (extAppList.ContainsKey(2))
                                            {
                                                applicationPath = MainTab.currentSettings.PensoftAppSettings.ExternalApp2.ApplicationPath;
                                                applicationParams = MainTab.currentSettings.PensoftAppSettings.ExternalApp2.Parameters;
                                                launchIndividualApp = true;
                                            }
                                            break;
                                        case AllFunctionSubmenuItems.ExtApplication3:
                                            if (extAppList.ContainsKey(3))
                                            {
                                                applicationPath = MainTab.currentSettings.PensoftAppSettings.ExternalApp3.ApplicationPath;
                                                applicationParams = MainTab.currentSettings.PensoftAppSettings.ExternalApp3.Parameters;
                                                launchIndividualApp = true;
                                            }
                                            break;
                                        case AllFunctionSubmenuItems.ExtApplication4:
                                            if (extAppList.ContainsKey(4))
                                            {
                                                applicationPath = MainTab.currentSettings.PensoftAppSettings.ExternalApp4.ApplicationPath;
                                                applicationParams = MainTab.currentSettings.PensoftAppSettings.ExternalApp4.Parameters;
                                                launchIndividualApp = true;
                                            }
                                            break;
                                        case AllFunctionSubmenuItems.ExtApplication5:
                                            if (extAppList.ContainsKey(5))
                                            {
                                                applicationPath = MainTab.currentSettings.PensoftAppSettings.ExternalApp5.ApplicationPath;
                                                applicationParams = MainTab.currentSettings.PensoftAppSettings.ExternalApp5.Parameters;
                                                launchIndividualApp = true;
                                            }
                                            break;
                                        // Any other item reuses an existing
                                        // ExternalApplicationLaunch entry or creates one when it
                                        // is null. The entry is initialised every time before its
                                        // submenu opens.
                                        default:

                                            if (subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplicationLaunch] == null)
                                                subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplicationLaunch] =
                                                    CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.ExternalApplicationLaunch);
                                            (subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplicationLaunch] as ExtAppLaunchControl).InitExtAppLaunch();
                                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                                        subMenuControlList,
                                                                                        subMenuControlList[Squaremenu.SubSquareMenu.ExternalApplicationLaunch],
                                                                                        allFuncPropEvtArgs.PositionY
                                                                                        );

                                            break;
                                    }
                                    // Only a matched slot starts a process, with the fixed
                                    // arguments "0", an empty string and false. Every loaded
                                    // submenu is then unloaded.
                                    if (launchIndividualApp)
                                    {
                                        Globals.RunExternalAppProcess(applicationPath, applicationParams, "0", "", false);
                                        localSquareMenu.subMenuControlList.ToList().
                                            ForEach(p =>
                                                        {
                                                            if (p.Value != null)
                                                                p.Value.UnloadSubmenu();
                                                        });
                                    }


                                }
                                // The previous mode is restored and the menu zooms out even when
                                // the application list is null or empty.
                                localSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(localSquareMenu.squareMenuControl.previousMode);
                                localSquareMenu.squareMenuControl.ZoomOut();
                            }
                            catch (Exception formatException)
                            {
                                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
                            }

                            break;
                        case SquareMenuMode.SubMenu:
                            // The DynamicSettings entry must match the current menu style:
                            // DynamicSquaremenuControl for square style, DynamicClassicmenuControl
                            // otherwise. A control of the other kind, or any other value, is
                            // cleared to null before the create call.
                            var wheelModeProp = subMenuControlList[Squaremenu.SubSquareMenu.DynamicSettings];
                            if (MainTab.currentSettings.PensoftAppSettings.getMenuStyle().Equals(MenuStyle.SquareMenu))
                            {
                                if (!(wheelModeProp is DynamicSquaremenuControl))
                                    subMenuControlList[Squaremenu.SubSquareMenu.DynamicSettings] = null;
                            }
                            else
                            {
                                if (!(wheelModeProp is DynamicClassicmenuControl))
                                    subMenuControlList[Squaremenu.SubSquareMenu.DynamicSettings] = null;
                            }
                            CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.DynamicSettings);

                            // The keys are copied into a list first, so the loop walks a fixed set
                            // while CreateSubmenuControl runs on the menu. AreaEraser,
                            // ExternalApplication, Line and Toggle are skipped. Every other key,
                            // DynamicSettings included, gets a create call.
                            var squaremenuMaps = subMenuControlList.Select(p => p.Key).ToList();
                            foreach (var map in squaremenuMaps)
                            {
                                switch (map)
                                {
                                    case Squaremenu.SubSquareMenu.AreaEraser:
                                    case Squaremenu.SubSquareMenu.ExternalApplication:

                                    case Squaremenu.SubSquareMenu.Line:
                                    case Squaremenu.SubSquareMenu.Toggle:
                                        break;
                                    default:
                                        CreateSubmenuControl(localSquareMenu, map);
                                        break;
                                }
                            }
                            // The settings submenu is opened only after the other controls have
                            // been created.
                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                                        subMenuControlList,
                                                                        subMenuControlList[Squaremenu.SubSquareMenu.DynamicSettings],
                                                                        allFuncPropEvtArgs.PositionY);
                            break;

                        case SquareMenuMode.SendEmailMode:
                            PerformSendEmailWthProgress(localSquareMenu);
                            break;
                        case SquareMenuMode.NoteMode:
                            (sender as UIElement).TransformToAncestor(this).Transform(
                                (new Point((sender as FrameworkElement).ActualWidth, allFuncPropEvtArgs.PositionY)));
                            // The note manager's settings handler is called directly with empty
                            // event arguments. Every loaded submenu is then unloaded, including
                            // the all-function panel.
                            PSNoteManager_SettingsNoteManager(PSNoteManager, new EventArgs());

                            subMenuControlList.ToList().ForEach(p =>
                            {
                                if (p.Value != null)
                                    p.Value.UnloadSubmenu();
                            });

                            break;
                        case SquareMenuMode.SwitchButtonAddMode:
                            // The switch-button entry is replaced and loaded at the origin with an
                            // 85 by 85 size. All other submenus except AllFunction and
                            // SwitchButton are unloaded.
                            subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton] =
                                CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.SwitchButton);
                            subMenuControlList[Squaremenu.SubSquareMenu.SwitchButton].LoadSubmenu(new Point(0, 0), 85, 85);
                            localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                            {
                                if (p.Value != null &&
                                    p.Key !=
                                    Squaremenu.SubSquareMenu.
                                        AllFunction
                                    && p.Key !=
                                    Squaremenu.SubSquareMenu.
                                        SwitchButton)
                                    p.Value.UnloadSubmenu();
                            });
                            // The panel's first item whose FuncMode is SwitchButtonAddMode takes
                            // the current icon, title and opacity from SwitchButton. Items.Refresh
                            // then redraws the list so the new look shows. With no such item,
                            // nothing changes.
                            AllFunctionItem swichBtnFucItem =
                            ((sender as AllFunctionControl).AllFunctionView.Items.Cast<AllFunctionItem>().ToList()).Where(p => p.FuncMode == SquareMenuMode.SwitchButtonAddMode).FirstOrDefault();
                            if (swichBtnFucItem != null)
                            {
                                swichBtnFucItem.ImageIcon = SwitchButton.GetImage();
                                swichBtnFucItem.SubElementTitle = SwitchButton.GetTitle();
                                swichBtnFucItem.Opacity = SwitchButton.GetOpacity();
                                (sender as AllFunctionControl).AllFunctionView.Items.Refresh();
                            }
                            localSquareMenu.squareMenuControl.ZoomOut();
                            break;
                        case SquareMenuMode.GroupButton:
                            // Group00 is the fallback group. With an empty registry path, its
                            // entry is opened as it already stands in subMenuControlList, with no
                            // create call.
                            Squaremenu.SubSquareMenu groupEnum = Squaremenu.SubSquareMenu.Group00;
                            if (!string.IsNullOrEmpty(allFuncPropEvtArgs.CustomRegistryPath))
                            {
                                // The last segment of the registry path names the group enum. A
                                // segment that does not parse throws, and the outer catch ends
                                // handling. The submenu of the named group is opened, or Group00
                                // when no group is named.
                                var folderName = allFuncPropEvtArgs.CustomRegistryPath.Split('\\').Last();
                                if (!string.IsNullOrEmpty(folderName))
                                {
                                    groupEnum = (Squaremenu.SubSquareMenu)Enum.Parse(typeof(Squaremenu.SubSquareMenu), folderName);
                                }
                                // A group's control is created only when its entry is still null,
                                // so an existing group submenu is reused as it is.
                                if (subMenuControlList[groupEnum] == null)
                                {
                                    CreateSubmenuControl(localSquareMenu, groupEnum);
                                }
                            }
                            
                            SquareMenuControl_OnallfunctionsubmenuClick(sender,
                                                               subMenuControlList,
                                                               subMenuControlList[groupEnum],
                                                               allFuncPropEvtArgs.PositionY);
                            localSquareMenu.squareMenuControl.ZoomOut();
                            break;
                        case SquareMenuMode.CustomLaunchMode:
                            // The menu zooms out and the all-function panel is unloaded before the
                            // custom command runs. The command runs only when the item carries a
                            // registry path.
                            localSquareMenu.squareMenuControl.ZoomOut();
                            if (subMenuControlList[Squaremenu.SubSquareMenu.AllFunction] != null)
                                subMenuControlList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
                            if (!string.IsNullOrEmpty(allFuncPropEvtArgs.CustomRegistryPath))
                                ExecuteCustomLinkageCommand(allFuncPropEvtArgs.CustomRegistryPath);
                            break;
                        case SquareMenuMode.ExitMode:
                            // Exit follows the Undo pattern: its submenu loads at the origin with
                            // an 85 by 85 size, and all other submenus except AllFunction and Exit
                            // are unloaded.
                            subMenuControlList[Squaremenu.SubSquareMenu.Exit] =
                                CreateSubmenuControl(localSquareMenu, Squaremenu.SubSquareMenu.Exit);
                            subMenuControlList[Squaremenu.SubSquareMenu.Exit].LoadSubmenu(new Point(0, 0), 85, 85);
                            localSquareMenu.subMenuControlList.ToList().ForEach(p =>
                            {
                                if (p.Value != null &&
                                p.Key !=
                                Squaremenu.SubSquareMenu.
                                    AllFunction
                                && p.Key !=
                                Squaremenu.SubSquareMenu.
                                    Exit)
                                    p.Value.UnloadSubmenu();
                            });
                            localSquareMenu.squareMenuControl.ZoomOut();
                            break;
                        default:
                            // Modes with no branch of their own only pass the square menu's
                            // current Mode, not the event's mode, to SetOperationalMode.
                            SetOperationalMode(localSquareMenu.squareMenuControl.Mode, (sender as AllFunctionControl).GetID());
                            break;
                    }
                    // With finger selection on, the chosen mode is kept in SelectedAllfunctionmode
                    // for later use.
                    if (IsSelectWithFinger())
                    {
                        SelectedAllfunctionmode = allFuncPropEvtArgs.Mode;
                    }
                    // In classic style with IsBigPad2PenOn, every square menu takes this menu's
                    // mode. The three selection modes pass null properties, and any other current
                    // classic mode passes this menu's squaremenuProperties. The classic
                    // currentSelected is read here, so it must not be null.
                    if (IsBigPad2PenOn && isMenuClassic)
                    {
                        if (
                                ((PSClassicMenuControl.currentSelected.classicmenuMode
                                     == SquareMenuMode.PointSelect)
                                     ||
                                PSClassicMenuControl.currentSelected.classicmenuMode
                                     == SquareMenuMode.LassoSelect)
                                     ||
                                PSClassicMenuControl.currentSelected.classicmenuMode
                                     == SquareMenuMode.Pointer
                        )
                        {
                            SetAllSquaremenuMode(localSquareMenu.squareMenuControl.Mode, null, true);
                        }
                        else
                            SetAllSquaremenuMode(localSquareMenu.squareMenuControl.Mode, localSquareMenu.squaremenuProperties, true);
                    }
                }

                // The mode's enum name is compared with "AllFunctionMode", and string.Compare
                // returns 0 only on a match. So every mode except that one is logged with the
                // item's title and the square menu, and a missing menu skips logging.
                if ((string.Compare(allFuncPropEvtArgs.Mode.ToString(), "AllFunctionMode") != 0) &&
                    localSquareMenu != null)
                    App.UsageLog.TrackSquareMenuUsage(allFuncPropEvtArgs.SelectedItemTitle, allFuncPropEvtArgs.Mode,
                        localSquareMenu);
            }
            catch (Exception indecException)
            {

            }
        }
    }
}
