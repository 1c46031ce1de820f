using Sharp.CustomDialog.ZenriZa;
using GallaVan;
using System.Collections.ObjectModel;

namespace PenSoft.SubmenuControls
{
    /// <summary>
    /// the operate class of custom file dialog
    /// </summary>
    class CFDFavoriteListOperate : IFavoriteListOperate
    {

        /// <summary>
        /// get the favorite list from favorite file
        /// </summary>
        public Collection<FavoriteListData> GetFavoriteList()
        {
            //make the result
            Collection<FavoriteListData> favoriteListData = new Collection<FavoriteListData>();
            //get setting file
            Collection<CustomFileDialogFavoriteSetting> setting = MainTab.currentSettings.PensoftAppSettings.CustomFileDialogFavoriteSettings;
            // Ids are list positions from 0, which SaveFavoriteList uses as indexes.
            int id = 0;
            if (setting != null)
            {
                foreach (CustomFileDialogFavoriteSetting s in setting)
                {
                    favoriteListData.Add(new FavoriteListData(s.FavoriteName, s.FavoritePath, id++));
                }
            }
            //return the result
            return favoriteListData;
        }

        /// <summary>
        /// save the favorit list to file
        /// </summary>
        /// <param name="data">detail message</param>
        /// <param name="operate">the favorite operate info</param>
        public void SaveFavoriteList(FavoriteListData data, FavoriteOparate operate)
        {
            //get setting file
            Collection<CustomFileDialogFavoriteSetting> favoriteList = MainTab.currentSettings.PensoftAppSettings.CustomFileDialogFavoriteSettings;
            // A missing list starts empty, so Delete and Edit on it would go out of range.
            if (favoriteList == null)
            {
                favoriteList = new Collection<CustomFileDialogFavoriteSetting>();
            }
            // data.Id must still match the position from GetFavoriteList; deleting shifts every
            // later position.
            if (operate == FavoriteOparate.Delete)
            {
                //delect the current favorite
                favoriteList.RemoveAt(data.Id);
            }
            else if (operate == FavoriteOparate.Edit)
            {
                CustomFileDialogFavoriteSetting favoriteListSetting = new CustomFileDialogFavoriteSetting();
                favoriteListSetting.FavoriteName = data.FolderDispName;
                favoriteListSetting.FavoritePath = data.FolderPath;
                //get current message and delect it
                favoriteList.RemoveAt(data.Id);
                // Edit replaces the entry at the same index, keeping the order of favourites.
                favoriteList.Insert(data.Id, favoriteListSetting);
            }
            else
            {
                //add a new favorite
                CustomFileDialogFavoriteSetting favoriteListSetting = new CustomFileDialogFavoriteSetting();
                favoriteListSetting.FavoriteName = data.FolderDispName;
                favoriteListSetting.FavoritePath = data.FolderPath;
                favoriteList.Add(favoriteListSetting);
            }
            //writing back
            MainTab.currentSettings.PensoftAppSettings.CustomFileDialogFavoriteSettings = favoriteList;
        }
    }
}
