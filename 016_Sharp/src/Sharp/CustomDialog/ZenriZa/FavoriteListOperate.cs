/*
 * Stores favorite folders in the application settings as a string collection, each entry joining
 * display name and path with the separator ":|". GetFavoriteList parses the entries back and
 * numbers them by position, and SaveFavoriteList uses that number as the index to remove or
 * replace. An entry's Id therefore matches its stored index only until the collection is changed
 * again.
 */
using GallaVan;
using GallaVan.Properties;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Sharp.CustomDialog.ZenriZa
{
    public class FavoriteListOperate : IFavoriteListOperate
    {
        public Collection<FavoriteListData> GetFavoriteList()
        {
            Collection<FavoriteListData> list = new Collection<FavoriteListData>();

            string[] sep = { ":|" };
            string[] arr;
            StringCollection sc = Settings.Default.FavoriteList;

            if (sc != null)
            {
                int count = 0;
                foreach (string s in sc)
                {
                    arr = s.Split(sep, System.StringSplitOptions.None); ;
                    // For "Docs:|C:\Docs", arr[0] is "Docs" and arr[1] is "C:\Docs", and the Id is
                    // the entry's zero-based position.
                    FavoriteListData data = new FavoriteListData(arr[0], arr[1], count++);

                    list.Add(data);
                }
            }

            return list;
        }

        public void SaveFavoriteList(FavoriteListData data, FavoriteOparate operate)
        {
            string s = data.FolderDispName + ":|" + data.FolderPath;
            StringCollection sc = Settings.Default.FavoriteList;

            if (sc == null)
            {
                sc = new StringCollection();
            }

            if (operate == FavoriteOparate.Delete)
            {
                sc.RemoveAt(data.Id);
            }
            else if (operate == FavoriteOparate.Edit)
            {
                sc.RemoveAt(data.Id);
                // Removing and then inserting at the same index keeps the other entries'
                // positions, and so their Ids, unchanged.
                sc.Insert(data.Id, s);
            }
            else
            {
                // Any operation other than Delete or Edit appends, so a new entry's position
                // equals the number of earlier entries.
                sc.Add(s);
            }

            Settings.Default.FavoriteList = sc;
            Settings.Default.Save();
        }

    }

}
