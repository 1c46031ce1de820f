using System;

namespace PenSoft
{
    /// <summary>
    /// The cloud settings: the SharePoint site the file dialog lists and which link a saved
    /// file's QR code shows. (The panel that edits it is SubmenuControls.CloudSettings.)
    /// </summary>
    [Serializable]
    public class CloudSettings
    {
        public string SiteURL { get; set; }
        public DisplayQRCodeType DisplayQRCode { get; set; }

        public CloudSettings()
        {
            SiteURL = string.Empty;
            DisplayQRCode = DisplayQRCodeType.Nothing;
        }

        public CloudSettings(CloudSettings settings)
        {
            SiteURL = settings.SiteURL;
            DisplayQRCode = settings.DisplayQRCode;
        }
    }

    /// <summary>
    /// The Data Cabinet Online account; the password is kept protected (Globals.EncryptPassword).
    /// </summary>
    [Serializable]
    public class DataCabinetOnlineSettings
    {
        public string CompanyName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public DataCabinetOnlineSettings()
        {
            CompanyName = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
        }

        public DataCabinetOnlineSettings(DataCabinetOnlineSettings settings)
        {
            CompanyName = settings.CompanyName;
            UserName = settings.UserName;
            Password = settings.Password;
        }
    }

    /// <summary>
    /// Settings of the program's file dialog kept as one element of the file (its sort order,
    /// history and favourites have their own elements in ApplicationSettings).
    /// </summary>
    [Serializable]
    public class CustomFileDialogSettings
    {
        public CustomFileDialogSettings()
        {
        }

        public CustomFileDialogSettings(CustomFileDialogSettings settings)
        {
        }
    }

    /// <summary>
    /// One favourite folder of the file dialog.
    /// </summary>
    [Serializable]
    public class CustomFileDialogFavoriteSetting
    {
        public string FavoriteName { get; set; }
        public string FavoritePath { get; set; }

        public CustomFileDialogFavoriteSetting()
        {
        }
    }
}
