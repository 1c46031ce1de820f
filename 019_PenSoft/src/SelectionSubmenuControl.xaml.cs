/*
 * Lists three selection kinds and reports the chosen one through OnSelectPropertyChanged. The
 * starting kind comes from the application settings and sets the list mark, the square menu mode
 * and the icon. SetSelectionSquaremenuIconFromExternalApp repeats those three steps for a kind
 * chosen elsewhere. A press marks the entry and raises the shared arguments; the close button
 * hides the panel and raises them with IsClosing set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SquareMenu;

namespace PenSoft
{
    /// <summary>
    /// One selection kind listed by the selection submenus.
    /// </summary>
    public class SelectionButton
    {
        public string ImagePath { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// The value that ItemSelected copies into selectEventMode and that SetSelection matches
        /// against.
        /// </summary>
        public SelectMode TypeOfSelection { get; set; }
    }

    /// <summary>
    /// Sent by the selection submenu when a selection kind is chosen or the submenu closes.
    /// </summary>
    public class SelectionPropertyEventArgs : BaseSMSubmenuPropertyChangedEventArgs
    {
        /// <summary>
        /// The kind last chosen; it stays set when the submenu closes, so the close event still
        /// carries it.
        /// </summary>
        public SelectMode selectEventMode;

        public SelectionPropertyEventArgs() : base(SMSubmenuEventArgsType.PropertyChange)
        {
        }
    }

    /// <summary>
    /// The square menu's selection tool: touch, rectangle or lasso selection.
    /// </summary>
    public partial class SelectionSubmenuControl : SubMenuBase, ISMSubmenuControl
    {
        public event EventHandler<SelectionPropertyEventArgs> OnSelectPropertyChanged;

        /// <summary>
        /// One instance serves every event of this control, so handlers see the fields as the last
        /// call left them.
        /// </summary>
        public SelectionPropertyEventArgs selectionEventArgs = new SelectionPropertyEventArgs();

        public ObservableCollection<SelectionButton> SelectionItemTypes;

        public BitmapImage IconImage { get; set; }
        public bool HasSubmenuUI { get; set; }
        public Cursor SubmenuCursor { get; set; }
        public SquareMenuMode SubmenuSquareMenuMode { get; set; }
        public bool ShowSubmenuOnFirstClick { get; set; }

        public SelectionSubmenuControl()
        {
            InitializeComponent();
            SelectionItemTypes = new ObservableCollection<SelectionButton>
            {
                new SelectionButton { ImagePath = Globals.IconImageBasePath + "TouchSelect.png", Text = Properties.Resources.ResourceManager.GetString("Select"), TypeOfSelection = SelectMode.PointSelect },
                new SelectionButton { ImagePath = Globals.IconImageBasePath + "Marquee.png", Text = Properties.Resources.ResourceManager.GetString("RectangleSelection"), TypeOfSelection = SelectMode.RectSelect },
                new SelectionButton { ImagePath = Globals.IconImageBasePath + "Lasso.png", Text = Properties.Resources.ResourceManager.GetString("LassoSelection"), TypeOfSelection = SelectMode.LassoSelect },
            };
            SelectionType.DataContext = SelectionItemTypes;

            // The tool starts in the selection kind the settings hold.
            selectionEventArgs.selectEventMode = App.DefaultSettings.PensoftAppSettings.SelectType;
            // SetSelection searches SelectionItemTypes, so it needs the list filled and bound
            // above.
            SetSelection(selectionEventArgs.selectEventMode);
            SubmenuSquareMenuMode = ModeOf(selectionEventArgs.selectEventMode);
            DisplayTitle = GetTitle();
            IconImage = GetImagePath(selectionEventArgs.selectEventMode);
            ShowSubmenuOnFirstClick = false;
            HasSubmenuUI = true;
            SubmenuCursor = Cursors.Arrow;
            Visibility = Visibility.Collapsed;
        }

        public static string GetTitle()
        {
            return Properties.Resources.ResourceManager.GetString("Select");
        }

        public static BitmapImage GetImagePath(SelectMode selectMode)
        {
            return Globals.GetSelectionIconImage(selectMode);
        }

        private static SquareMenuMode ModeOf(SelectMode selectMode)
        {
            // RectSelect and LassoSelect map to their own modes; every other value, PointSelect
            // included, gives PointSelect.
            switch (selectMode)
            {
                case SelectMode.RectSelect:
                    return SquareMenuMode.RectSelect;
                case SelectMode.LassoSelect:
                    return SquareMenuMode.LassoSelect;
                default:
                    return SquareMenuMode.PointSelect;
            }
        }

        /// <summary>
        /// Marks the given kind as chosen in the list without telling the window.
        /// </summary>
        public void SetSelection(SelectMode selectMode)
        {
            // If no entry has that kind, FirstOrDefault gives null and the mark is cleared.
            SelectionType.SelectedItem = SelectionItemTypes.FirstOrDefault(p => p.TypeOfSelection == selectMode);
        }

        public void SetSquaremenuIcon(Brush titleColor, bool updateSquaremenuIcon)
        {
            // Both arguments are ignored; the icon is rebuilt from the kind last stored in
            // selectionEventArgs.
            IconImage = GetImagePath(selectionEventArgs.selectEventMode);
        }

        /// <summary>
        /// An outside program chose the selection kind: list, mode and icon follow it.
        /// </summary>
        public void SetSelectionSquaremenuIconFromExternalApp(SelectMode selectMode)
        {
            // Unlike a press, this raises no event, so no handler hears of the change.
            selectionEventArgs.selectEventMode = selectMode;
            SetSelection(selectMode);
            SubmenuSquareMenuMode = ModeOf(selectMode);
            IconImage = GetImagePath(selectMode);
        }

        public override void LoadSubmenu(Point location, double refWidth = 85, double refHeight = 85)
        {
            // IsClosing is cleared after the base load, so the next press reports an open submenu.
            base.LoadSubmenu(location, refWidth, refHeight);
            selectionEventArgs.IsClosing = false;
        }

        private void Item_PreviewClick(object sender, InputEventArgs e)
        {
            OnPress(e, () => ItemSelected(sender));
        }

        private void ItemSelected(object sender)
        {
            SelectionButton item = (sender as FrameworkElement).DataContext as SelectionButton;
            if (item == null)
            {
                return;
            }
            // Only the list mark and the arguments change: SubmenuSquareMenuMode and IconImage
            // keep their values, and the panel stays open.
            SelectionType.SelectedItem = item;
            selectionEventArgs.selectEventMode = item.TypeOfSelection;
            selectionEventArgs.IsClosing = false;
            OnSelectPropertyChanged?.Invoke(this, selectionEventArgs);
        }

        private void SubMenuCloseBtn_PreviewMouseUp(object sender, InputEventArgs e)
        {
            OnPress(e, CloseSubmenu);
        }

        private void CloseSubmenu()
        {
            UnloadSubmenu();
            // The close event carries the kind last chosen, with IsClosing true.
            selectionEventArgs.IsClosing = true;
            OnSelectPropertyChanged?.Invoke(this, selectionEventArgs);
        }
    }
}
