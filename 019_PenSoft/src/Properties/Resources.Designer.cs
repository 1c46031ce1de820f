namespace PenSoft.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   Public, so that XAML ({x:Static properties:Resources.Print}) can read it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PenSoft.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen Software Version {0}.
        /// </summary>
        public static string Abouttextone {
            get {
                return ResourceManager.GetString("Abouttextone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All functions.
        /// </summary>
        public static string AllFunction {
            get {
                return ResourceManager.GetString("AllFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen Software.
        /// </summary>
        public static string ApplicationTitle {
            get {
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Area zoom.
        /// </summary>
        public static string AreaZoom {
            get {
                return ResourceManager.GetString("AreaZoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Black.
        /// </summary>
        public static string Black {
            get {
                return ResourceManager.GetString("Black", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is nothing to print on the selected sheets..
        /// </summary>
        public static string BlankSheetMSG {
            get {
                return ResourceManager.GetString("BlankSheetMSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blue.
        /// </summary>
        public static string Blue {
            get {
                return ResourceManager.GetString("Blue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bold.
        /// </summary>
        public static string Bold {
            get {
                return ResourceManager.GetString("Bold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bookmark.
        /// </summary>
        public static string Bookmark {
            get {
                return ResourceManager.GetString("Bookmark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Brush.
        /// </summary>
        public static string Brush {
            get {
                return ResourceManager.GetString("Brush", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to clear all sheets?.
        /// </summary>
        public static string ClearAllMsg {
            get {
                return ResourceManager.GetString("ClearAllMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to clear all the sheets?.
        /// </summary>
        public static string ClearAllPage {
            get {
                return ResourceManager.GetString("ClearAllPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to clear this sheet?.
        /// </summary>
        public static string ClearPage {
            get {
                return ResourceManager.GetString("ClearPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close multi-board.
        /// </summary>
        public static string CloseMultiBoard {
            get {
                return ResourceManager.GetString("CloseMultiBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close wide board.
        /// </summary>
        public static string CloseWideBoard {
            get {
                return ResourceManager.GetString("CloseWideBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The other boards will be closed. Do you want to continue?.
        /// </summary>
        public static string ConfirmCloseMultiBoard {
            get {
                return ResourceManager.GetString("ConfirmCloseMultiBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to restart now?.
        /// </summary>
        public static string ConfirmToRestart {
            get {
                return ResourceManager.GetString("ConfirmToRestart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create new.
        /// </summary>
        public static string CreateNew {
            get {
                return ResourceManager.GetString("CreateNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unexpected error has occurred..
        /// </summary>
        public static string DefaultErrorMessage {
            get {
                return ResourceManager.GetString("DefaultErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unexpected error has occurred. The application will close..
        /// </summary>
        public static string DefaultErrorMessage2 {
            get {
                return ResourceManager.GetString("DefaultErrorMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete the {0} selected sheet(s)?.
        /// </summary>
        public static string DeleteConfirmation {
            get {
                return ResourceManager.GetString("DeleteConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete the selected objects?.
        /// </summary>
        public static string DeleteObjectConfirm {
            get {
                return ResourceManager.GetString("DeleteObjectConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1.
        /// </summary>
        public static string DigitOne {
            get {
                return ResourceManager.GetString("DigitOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drawing object.
        /// </summary>
        public static string DrawingObject {
            get {
                return ResourceManager.GetString("DrawingObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The pen driver is not working. Pen functions are not available..
        /// </summary>
        public static string DriverIsNotWorking {
            get {
                return ResourceManager.GetString("DriverIsNotWorking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The driver of {0} is too old. Please install driver version {1} or later..
        /// </summary>
        public static string DriverIsTooOld {
            get {
                return ResourceManager.GetString("DriverIsTooOld", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The driver of {0} ({1}) should be updated to version {2} or later..
        /// </summary>
        public static string DriverShouldBeUpdated {
            get {
                return ResourceManager.GetString("DriverShouldBeUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Each pen must be given a different setting..
        /// </summary>
        public static string EachPenErrorMsg {
            get {
                return ResourceManager.GetString("EachPenErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen Software.
        /// </summary>
        public static string EducationFolderName {
            get {
                return ResourceManager.GetString("EducationFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no data..
        /// </summary>
        public static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the company ID..
        /// </summary>
        public static string EmptyCompid {
            get {
                return ResourceManager.GetString("EmptyCompid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the login name..
        /// </summary>
        public static string EmptyLoginName {
            get {
                return ResourceManager.GetString("EmptyLoginName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The note has no sheets..
        /// </summary>
        public static string EmptyNoteMsg {
            get {
                return ResourceManager.GetString("EmptyNoteMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the password..
        /// </summary>
        public static string EmptyPassword {
            get {
                return ResourceManager.GetString("EmptyPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the application file..
        /// </summary>
        public static string EmptyPath {
            get {
                return ResourceManager.GetString("EmptyPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Eraser.
        /// </summary>
        public static string Eraser {
            get {
                return ResourceManager.GetString("Eraser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exit.
        /// </summary>
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to External application.
        /// </summary>
        public static string ExtApplication {
            get {
                return ResourceManager.GetString("ExtApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Register external application.
        /// </summary>
        public static string ExtAppReg {
            get {
                return ResourceManager.GetString("ExtAppReg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This application cannot be registered..
        /// </summary>
        public static string ExternalAppSharedExeError {
            get {
                return ResourceManager.GetString("ExternalAppSharedExeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extra small.
        /// </summary>
        public static string ExtraSmall {
            get {
                return ResourceManager.GetString("ExtraSmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Figure.
        /// </summary>
        public static string Figure {
            get {
                return ResourceManager.GetString("Figure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file does not exist..
        /// </summary>
        public static string FileNotExist {
            get {
                return ResourceManager.GetString("FileNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The touch panel firmware of {0} (version {1}) should be updated to version {2} or later..
        /// </summary>
        public static string FirmwareShouldBeUpdated {
            get {
                return ResourceManager.GetString("FirmwareShouldBeUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen 1.
        /// </summary>
        public static string Firstpen {
            get {
                return ResourceManager.GetString("Firstpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Green.
        /// </summary>
        public static string Green {
            get {
                return ResourceManager.GetString("Green", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter a grid spacing within the allowed range..
        /// </summary>
        public static string GridSpacingRange {
            get {
                return ResourceManager.GetString("GridSpacingRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplex (flip on short edge).
        /// </summary>
        public static string HorizontalDuplex {
            get {
                return ResourceManager.GetString("HorizontalDuplex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import images.
        /// </summary>
        public static string ImportImages {
            get {
                return ResourceManager.GetString("ImportImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up to {0} sheets can be imported..
        /// </summary>
        public static string ImportMaximum {
            get {
                return ResourceManager.GetString("ImportMaximum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert image.
        /// </summary>
        public static string InsertImage {
            get {
                return ResourceManager.GetString("InsertImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert image file.
        /// </summary>
        public static string InsertImgfile {
            get {
                return ResourceManager.GetString("InsertImgfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert.
        /// </summary>
        public static string InsertObjectCategoryTitle {
            get {
                return ResourceManager.GetString("InsertObjectCategoryTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file format is not supported..
        /// </summary>
        public static string InvalidFileFormat {
            get {
                return ResourceManager.GetString("InvalidFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The printer is not available..
        /// </summary>
        public static string InvalidPrinter {
            get {
                return ResourceManager.GetString("InvalidPrinter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading: .
        /// </summary>
        public static string IsLoading {
            get {
                return ResourceManager.GetString("IsLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Italic.
        /// </summary>
        public static string Italic {
            get {
                return ResourceManager.GetString("Italic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Large.
        /// </summary>
        public static string Large {
            get {
                return ResourceManager.GetString("Large", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lasso selection.
        /// </summary>
        public static string LassoSelection {
            get {
                return ResourceManager.GetString("LassoSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set the mail server first..
        /// </summary>
        public static string MailServerNotSet {
            get {
                return ResourceManager.GetString("MailServerNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Segoe UI.
        /// </summary>
        public static string MainFont {
            get {
                return ResourceManager.GetString("MainFont", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Marker.
        /// </summary>
        public static string Marker {
            get {
                return ResourceManager.GetString("Marker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No more images can be added to this sheet..
        /// </summary>
        public static string MaxImageLimitReached {
            get {
                return ResourceManager.GetString("MaxImageLimitReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The maximum number of sheets has been reached..
        /// </summary>
        public static string MaxNumberOfSheets {
            get {
                return ResourceManager.GetString("MaxNumberOfSheets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up to {0} sticky notes can be placed on a page..
        /// </summary>
        public static string MaxNumberOfStickyNote {
            get {
                return ResourceManager.GetString("MaxNumberOfStickyNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up to {0} sticky notes can be placed on a sheet..
        /// </summary>
        public static string MaxStickyNoteLimitReached {
            get {
                return ResourceManager.GetString("MaxStickyNoteLimitReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The maximum number of whiteboards is open. Do you want to close the last used whiteboard and open a new one?.
        /// </summary>
        public static string MaxWhiteBoard {
            get {
                return ResourceManager.GetString("MaxWhiteBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The maximum number of whiteboards is open..
        /// </summary>
        public static string MaxWhiteBoardLimit {
            get {
                return ResourceManager.GetString("MaxWhiteBoardLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Medium.
        /// </summary>
        public static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Merge.
        /// </summary>
        public static string Merge {
            get {
                return ResourceManager.GetString("Merge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi-board is not available on this model..
        /// </summary>
        public static string MultiBoardModelLimit {
            get {
                return ResourceManager.GetString("MultiBoardModelLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No fill.
        /// </summary>
        public static string NoFill {
            get {
                return ResourceManager.GetString("NoFill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not set.
        /// </summary>
        public static string NotSet {
            get {
                return ResourceManager.GetString("NotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter numbers only..
        /// </summary>
        public static string NumericValueOnly {
            get {
                return ResourceManager.GetString("NumericValueOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The object could not be created..
        /// </summary>
        public static string ObjectCreationFailed {
            get {
                return ResourceManager.GetString("ObjectCreationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open multi-board.
        /// </summary>
        public static string OpenMultiBoard {
            get {
                return ResourceManager.GetString("OpenMultiBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in new board.
        /// </summary>
        public static string Opennewly {
            get {
                return ResourceManager.GetString("Opennewly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open wide board.
        /// </summary>
        public static string OpenWideBoard {
            get {
                return ResourceManager.GetString("OpenWideBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Others.
        /// </summary>
        public static string Others {
            get {
                return ResourceManager.GetString("Others", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is not enough memory to complete the operation..
        /// </summary>
        public static string OutOfMemoryException {
            get {
                return ResourceManager.GetString("OutOfMemoryException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite save.
        /// </summary>
        public static string Overwrite {
            get {
                return ResourceManager.GetString("Overwrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        public static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen.
        /// </summary>
        public static string Pen {
            get {
                return ResourceManager.GetString("Pen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen / Eraser.
        /// </summary>
        public static string PenEraserCategoryTitle {
            get {
                return ResourceManager.GetString("PenEraserCategoryTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data from the previous session exists. Do you want to restore it?.
        /// </summary>
        public static string PensoftDataExists {
            get {
                return ResourceManager.GetString("PensoftDataExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen Software is already running..
        /// </summary>
        public static string PensoftInstance {
            get {
                return ResourceManager.GetString("PensoftInstance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to %.
        /// </summary>
        public static string Percent {
            get {
                return ResourceManager.GetString("Percent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait....
        /// </summary>
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://example.com/privacy.
        /// </summary>
        public static string PolicyUrl {
            get {
                return ResourceManager.GetString("PolicyUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print.
        /// </summary>
        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print all sheets.
        /// </summary>
        public static string Printallsheets {
            get {
                return ResourceManager.GetString("Printallsheets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter a number of copies within the allowed range..
        /// </summary>
        public static string PrintCopiesRange {
            get {
                return ResourceManager.GetString("PrintCopiesRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print current sheet.
        /// </summary>
        public static string PrintcurSheet {
            get {
                return ResourceManager.GetString("PrintcurSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The date and the sheet number cannot be printed at the same position..
        /// </summary>
        public static string PrintDateSheetPositionSame {
            get {
                return ResourceManager.GetString("PrintDateSheetPositionSame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rectangle selection.
        /// </summary>
        public static string RectangleSelection {
            get {
                return ResourceManager.GetString("RectangleSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string Recycle {
            get {
                return ResourceManager.GetString("Recycle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Red.
        /// </summary>
        public static string Red {
            get {
                return ResourceManager.GetString("Red", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Redo.
        /// </summary>
        public static string Redo {
            get {
                return ResourceManager.GetString("Redo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to restore the default settings?.
        /// </summary>
        public static string RestoreSettings {
            get {
                return ResourceManager.GetString("RestoreSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file was saved..
        /// </summary>
        public static string SaveCompleted {
            get {
                return ResourceManager.GetString("SaveCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file could not be saved..
        /// </summary>
        public static string SaveFileError {
            get {
                return ResourceManager.GetString("SaveFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as image.
        /// </summary>
        public static string SaveImage {
            get {
                return ResourceManager.GetString("SaveImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as.
        /// </summary>
        public static string SaveNew {
            get {
                return ResourceManager.GetString("SaveNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as PDF.
        /// </summary>
        public static string SavePDF {
            get {
                return ResourceManager.GetString("SavePDF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Screen capture.
        /// </summary>
        public static string ScreenCapture {
            get {
                return ResourceManager.GetString("ScreenCapture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter a screen capture delay within the allowed range..
        /// </summary>
        public static string ScreenCaptureDelayValue {
            get {
                return ResourceManager.GetString("ScreenCaptureDelayValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Screen shade.
        /// </summary>
        public static string ScreenShade {
            get {
                return ResourceManager.GetString("ScreenShade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen 2.
        /// </summary>
        public static string Secondpen {
            get {
                return ResourceManager.GetString("Secondpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select.
        /// </summary>
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select.
        /// </summary>
        public static string SelectCategoryTitle {
            get {
                return ResourceManager.GetString("SelectCategoryTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send e-mail.
        /// </summary>
        public static string SendEmail {
            get {
                return ResourceManager.GetString("SendEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the serial number..
        /// </summary>
        public static string SerialNumberInputMessage {
            get {
                return ResourceManager.GetString("SerialNumberInputMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The serial number is not correct..
        /// </summary>
        public static string SerialNumberInputMiss {
            get {
                return ResourceManager.GetString("SerialNumberInputMiss", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the serial number..
        /// </summary>
        public static string SerialNumberInputNull {
            get {
                return ResourceManager.GetString("SerialNumberInputNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        public static string Setting {
            get {
                return ResourceManager.GetString("Setting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The new settings take effect after the application restarts..
        /// </summary>
        public static string SettingsNeedRestart {
            get {
                return ResourceManager.GetString("SettingsNeedRestart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sheet setup.
        /// </summary>
        public static string SheetSetup {
            get {
                return ResourceManager.GetString("SheetSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This function needs more than one display..
        /// </summary>
        public static string SingleDisplayMessage {
            get {
                return ResourceManager.GetString("SingleDisplayMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single-sided.
        /// </summary>
        public static string SingleSided {
            get {
                return ResourceManager.GetString("SingleSided", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Small.
        /// </summary>
        public static string Small {
            get {
                return ResourceManager.GetString("Small", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spotlight.
        /// </summary>
        public static string Spotlight {
            get {
                return ResourceManager.GetString("Spotlight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sticky note.
        /// </summary>
        public static string StickyNote {
            get {
                return ResourceManager.GetString("StickyNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gesture.
        /// </summary>
        public static string SwitchGesture {
            get {
                return ResourceManager.GetString("SwitchGesture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Simultaneous drawing.
        /// </summary>
        public static string SwitchSimultaneous {
            get {
                return ResourceManager.GetString("SwitchSimultaneous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A system error has occurred..
        /// </summary>
        public static string SystemError {
            get {
                return ResourceManager.GetString("SystemError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tablet PC components are not available on this computer..
        /// </summary>
        public static string TabletPCNotAvailable {
            get {
                return ResourceManager.GetString("TabletPCNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The text could not be pasted..
        /// </summary>
        public static string TextPasteErrorMsg {
            get {
                return ResourceManager.GetString("TextPasteErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen 3.
        /// </summary>
        public static string Thirdpen {
            get {
                return ResourceManager.GetString("Thirdpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Up to {0} sticky notes can be placed on a sheet..
        /// </summary>
        public static string TotalNumberOfStickyNoteOnSheet {
            get {
                return ResourceManager.GetString("TotalNumberOfStickyNoteOnSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The touch panel connection has changed. Do you want to restart the application to apply it?.
        /// </summary>
        public static string TouchPanelConnectionChangedWarning {
            get {
                return ResourceManager.GetString("TouchPanelConnectionChangedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The touch panel input mode is not set correctly..
        /// </summary>
        public static string TouchPanelInputModeWarning {
            get {
                return ResourceManager.GetString("TouchPanelInputModeWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The touch pen input mode has changed. Do you want to restart the application to apply it?.
        /// </summary>
        public static string TouchPenInputModeChangedWarning {
            get {
                return ResourceManager.GetString("TouchPenInputModeChangedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The touch pen input mode is not set correctly..
        /// </summary>
        public static string TouchPenInputModeWarning {
            get {
                return ResourceManager.GetString("TouchPenInputModeWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The transparent board in use will be replaced. Do you want to continue?.
        /// </summary>
        public static string TransparentBoard {
            get {
                return ResourceManager.GetString("TransparentBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Underline.
        /// </summary>
        public static string Underline {
            get {
                return ResourceManager.GetString("Underline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo.
        /// </summary>
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Large images can slow down the application..
        /// </summary>
        public static string UnlimitImageSizeWarning {
            get {
                return ResourceManager.GetString("UnlimitImageSizeWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This file was created by a newer version. Please update the application..
        /// </summary>
        public static string UpdateRequired {
            get {
                return ResourceManager.GetString("UpdateRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplex (flip on long edge).
        /// </summary>
        public static string VerticalDuplex {
            get {
                return ResourceManager.GetString("VerticalDuplex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        public static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web search.
        /// </summary>
        public static string WebSearch {
            get {
                return ResourceManager.GetString("WebSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to White.
        /// </summary>
        public static string White {
            get {
                return ResourceManager.GetString("White", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A whiteboard is already open. Do you want to close it and open a new one?.
        /// </summary>
        public static string WhiteBoardAModel {
            get {
                return ResourceManager.GetString("WhiteBoardAModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The wide board function is not available..
        /// </summary>
        public static string WideBoardFunction {
            get {
                return ResourceManager.GetString("WideBoardFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The wide board joins the display screens through the driver function. Set it up in the driver first..
        /// </summary>
        public static string WideBoardintegratesdisplayscreenbydriverfunction {
            get {
                return ResourceManager.GetString("WideBoardintegratesdisplayscreenbydriverfunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set up the touch pen for the wide board first..
        /// </summary>
        public static string WideBoardTouchPenSetup {
            get {
                return ResourceManager.GetString("WideBoardTouchPenSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width 5.
        /// </summary>
        public static string WidthFive {
            get {
                return ResourceManager.GetString("WidthFive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width 4.
        /// </summary>
        public static string WidthFour {
            get {
                return ResourceManager.GetString("WidthFour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width 1.
        /// </summary>
        public static string WidthOne {
            get {
                return ResourceManager.GetString("WidthOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width 3.
        /// </summary>
        public static string WidthThree {
            get {
                return ResourceManager.GetString("WidthThree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width 2.
        /// </summary>
        public static string WidthTwo {
            get {
                return ResourceManager.GetString("WidthTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yellow.
        /// </summary>
        public static string Yellow {
            get {
                return ResourceManager.GetString("Yellow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom in.
        /// </summary>
        public static string ZoomIn {
            get {
                return ResourceManager.GetString("ZoomIn", resourceCulture);
            }
        }
    }
}
