/*
 * Lists the submenu items: three pens, insert, open, save and print variants, five external
 * application slots, and switch and interface entries. Values count from zero in declaration
 * order, so inserting a member renumbers every later one.
 */
namespace PenSoft
{
    /// <summary>
    /// Framework
    /// </summary>
    public enum AllFunctionSubmenuItems
    {
        Firstpen,
        Secondpen,
        Thirdpen,
        Recycle,
        InsertImgfile,
        InsertCustomImgFile,
        ScreenCapture,
        LineSelection,
        CreateNew,
        Opennewly,
        Merge,
        OpenCustomItem,
        SaveNew,
        Overwrite,
        SavePDF,
        SaveImage,
        SaveSwsx,
        SaveCustomItem,
        PrintcurSheet,
        Printallsheets,
        ExtApplication1,
        ExtApplication2,
        ExtApplication3,
        ExtApplication4,
        ExtApplication5,
        SwitchButton,
        GroupExternalAppInterface,
        CustomExternalAppInterface
    }
}
