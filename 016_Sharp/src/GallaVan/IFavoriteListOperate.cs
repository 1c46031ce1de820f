using System.Collections.ObjectModel;
using Sharp.CustomDialog.ZenriZa;

namespace GallaVan
{
    /// <summary>
    /// Where the favourite folders are kept: the dialog's own settings or the host program's.
    /// </summary>
    public interface IFavoriteListOperate
    {
        Collection<FavoriteListData> GetFavoriteList();

        void SaveFavoriteList(FavoriteListData data, FavoriteOparate operate);
    }

    public enum FavoriteOparate
    {
        Add,
        Delete,
        Edit,
    }
}
