/*
 * Plain data holder for a favourite folder: the name shown in a list, the folder path and an
 * integer id. The constructor takes the name and path first and sets Id to -1 unless an id is
 * passed.
 */
using Sharp.DaldaDor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PropertyInfo = System.ComponentModel.PropertyDescriptor;
using System.Windows.Threading;
using Sharp.CustomDialog.GallaVanUtility;
using GallaVan.DaldaDor.GoogleStorage;

namespace Sharp.CustomDialog.ZenriZa
{
    public class FavoriteListData
    {
        public int Id
        {
            get;
            set;
        }

        public string FolderDispName
        {
            get;
            set;
        }

        public string FolderPath
        {
            get;
            set;
        }

        public FavoriteListData(string name, string path, int id = -1)
        {
            Id = id;
            FolderDispName = name;
            FolderPath = path;
        }
    }
}
