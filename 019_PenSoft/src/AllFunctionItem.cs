/*
 * Plain data record for one entry in an all-function list. It holds display text, an icon and an
 * opacity, plus the pen id, mode and registry path that go with the entry, and has no behavior of
 * its own.
 */
using System.Windows.Media;
using SquareMenu;

namespace PenSoft
{
    public class AllFunctionItem
    {
        public string Category
        {
            get;
            set;
        }
        public double Opacity
        {
            get;
            set;
        }
        public string Element
        {
            get;
            set;
        }
        public string SubElementTitle
        {
            get;
            set;
        }
        public ImageSource ImageIcon
        {
            get;
            set;
        }
        public AllFunctionSubmenuItems PenId;
        public SquareMenuMode FuncMode
        {
            get;
            set;
        }
        /// <summary>
        /// Set by the caller; it is not derived from SubElementTitle.
        /// </summary>
        public bool HasSubElement
        {
            get;
            set;
        }
        public string RegistryPath
        {
            get;
            set;
        }
    }
}
