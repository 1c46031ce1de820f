/*
 * Decides a page's zoom and offset when it is displayed, writing the scale into PageScale and the
 * offset into the translate field. InitializeObjects must run first, because it takes the canvas,
 * note controller and sub grid from the main window. SheetExpensionMode then chooses
 * fit-to-display, 100 percent, or the saved display state from the SheetExpansionPercentage
 * setting and the main window's flags.
 */
using static PenSoft.MultiTouchCanvas;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PenSoft
{
    class SheetExpensionPercentage
    {
        public void InitializeObjects(MainWindow mainWindow)
        {
            this.parentMainWindow = mainWindow;
            this.drawingCanvas = mainWindow.drawingCanvas;
            this.noteController = mainWindow.noteController;
            this.subGrid = mainWindow.SubGrid;
            translate = new Point(0, 0);
        }

        public void SheetExpensionMode(PageExtraInfo currentPageInfo, PageData currentPageData)
        {
            this.currentPageInfo = currentPageInfo;
            this.currentPageData = currentPageData;

            // Fit is forced whatever the setting when the window state changed, a page was added,
            // or fileName is empty. Those flags are then cleared and fileName becomes null, so
            // they do not trigger this branch again. If no branch matches, PageScale and translate
            // keep their earlier values.
            if ((currentPageInfo.IsEmpty && "FitDisplay" == App.DefaultSettings.PensoftAppSettings.SheetExpansionPercentage) ||
                (true == MainWindow.isWindowStateChanged || true == parentMainWindow.isNewPageAdded) || string.Empty == parentMainWindow.fileName)
            {
                FitDisplay();
                MainWindow.isWindowStateChanged = false;
                parentMainWindow.isNewPageAdded = false;
                parentMainWindow.fileName = null;
                MainWindow.fileOpenedinTokoroten = string.Empty;
            }
            else if (currentPageInfo.IsEmpty && "OneHPDisplay" == App.DefaultSettings.PensoftAppSettings.SheetExpansionPercentage)
            {
                OneHundredPercentageDisplay();
                MainWindow.fileOpenedinTokoroten = string.Empty;
            }
            else if (currentPageInfo.IsEmpty && "PreviousDisplayState" == App.DefaultSettings.PensoftAppSettings.SheetExpansionPercentage)
            {
                PreviousDisplayState();
            }
        }

        public void SetDefaultScaleFactor()
        {
            if ("OneHPDisplay" == App.DefaultSettings.PensoftAppSettings.SheetExpansionPercentage || "PreviousDisplayState" == App.DefaultSettings.PensoftAppSettings.SheetExpansionPercentage)
            {
                PageId pageID = drawingCanvas.GetPageId();
                PageData tempPageData = this.noteController.GetPageData(pageID);

                // This is half of the fit scale. For a 1920x1080 grid and a 1920x1080 page both
                // ratios are 0.5, so defaultScaleFactor is 0.5.
                var scaleFactorX = subGrid.ActualWidth / tempPageData.PageSize.Width / 2;
                var scaleFactorY = subGrid.ActualHeight / tempPageData.PageSize.Height / 2;
                this.parentMainWindow.defaultScaleFactor = System.Math.Min(scaleFactorX, scaleFactorY);
            }
        }

        private void PreviousDisplayState()
        {
            currentPageInfo.PageScale = currentPageData.Scalefactor;
            translate = new Point(currentPageData.DisplayPointX, currentPageData.DisplayPointY);
            Size workingArea = parentMainWindow.GetWorkingArea();
            // The saved scale and offset are kept unless the scale is 0, the file type is Sws, or
            // the working area is wider or taller than the page. Any of these falls back to 100
            // percent.
            if ((0 == currentPageData.Scalefactor) || (FileTypes.Sws == parentMainWindow.saveFileType) || (workingArea.Width > currentPageData.PageSize.Width || workingArea.Height > currentPageData.PageSize.Height))
            {
                OneHundredPercentageDisplay();
            }
        }

        private void OneHundredPercentageDisplay()
        {
            currentPageInfo.PageScale = 1;
            Size workingArea = parentMainWindow.GetWorkingArea();
            translate = new Point(0, 0);
            // At scale 1 the page is centered on each axis where the working area exceeds the
            // page; a 1920-wide grid and a 1600-wide page give X = 160. The offset is measured on
            // subGrid, so a negative result is clamped to 0.
            if ((workingArea.Width > currentPageData.PageSize.Width) && (workingArea.Height > currentPageData.PageSize.Height))
            {
                translate = new Point((subGrid.ActualWidth - (currentPageData.PageSize.Width * currentPageInfo.PageScale)) / 2, (subGrid.ActualHeight - (currentPageData.PageSize.Height * currentPageInfo.PageScale)) / 2);
                if (0 > translate.X)
                {
                    translate.X = 0;
                }
                if (0 > translate.Y)
                {
                    translate.Y = 0;
                }
            }
            else if (workingArea.Width > currentPageData.PageSize.Width)
            {
                translate = new Point((subGrid.ActualWidth - (currentPageData.PageSize.Width * currentPageInfo.PageScale)) / 2, 0);
                if (0 > translate.X)
                {
                    translate.X = 0;
                }
            }
            else if (workingArea.Height > currentPageData.PageSize.Height)
            {
                translate = new Point(0, (subGrid.ActualHeight - (currentPageData.PageSize.Height * currentPageInfo.PageScale)) / 2);
                if (0 > translate.Y)
                {
                    translate.Y = 0;
                }
            }
        }

        private void FitDisplay()
        {
            drawingCanvas.RendertransformOrigin = new System.Windows.Point(0, 0);
            drawingCanvas.RenderTransformOrigin = new System.Windows.Point(0, 0);
            scalefactorX = subGrid.ActualWidth / currentPageData.PageSize.Width;
            scalefactorY = subGrid.ActualHeight / currentPageData.PageSize.Height;
            // The smaller ratio keeps the whole page visible, and the other axis is centered. A
            // 1920x1080 grid and a 1600x1600 page give ratios 1.2 and 0.675, so the scale is
            // 0.675, the page is 1080 wide, and translate is (420, 0).
            currentPageInfo.PageScale = Math.Min(scalefactorX, scalefactorY);
            translate = new Point((subGrid.ActualWidth - (currentPageData.PageSize.Width * currentPageInfo.PageScale)) / 2, (subGrid.ActualHeight - (currentPageData.PageSize.Height * currentPageInfo.PageScale)) / 2);
        }

        private SHPenNoteController noteController;
        private MainWindow parentMainWindow;
        private SHCanvas drawingCanvas;
        private Grid subGrid;
        PageData currentPageData;
        double scalefactorY;
        double scalefactorX;
        /// <summary>
        /// Offset set by the last display mode; InitializeObjects resets it to (0,0).
        /// </summary>
        public Point translate;
        PageExtraInfo currentPageInfo;
    }
}
