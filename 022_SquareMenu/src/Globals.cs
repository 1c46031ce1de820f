namespace SquareMenu
{
    /// <summary>
    /// The menu enlargement for 4K screens (MenuSize4K, MenuSizeFor4K, GetCurrentScalingFactor),
    /// shared with GallaVan's dialogs: one set of members, Sharp.CustomDialog.Globals.
    /// </summary>
    public class Globals : Sharp.CustomDialog.Globals
    {
    }
}
