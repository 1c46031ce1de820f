/*
 * Holds a custom dialog result together with one field for each storage back end. PerformSave in
 * the group submenu sets only result.
 */
namespace PenSoft
{
    public class MyDialogResult
    {
        public Sharp.CustomDialog.DialogResult result;
        public Sharp.DaldaDor.DcoStorage dcoStrage;
        public GallaVan.DaldaDor.GoogleStorage.GoogleDriveStorage googleDriveStorage;
        public GallaVan.DaldaDor.SharePointStorage.SharePointStorage sharePointStorage;
        public GallaVan.DaldaDor.OneDriveStorage.OneDriveStorage oneDriveStorage;

        public MyDialogResult()
        {
        }
    }
}
