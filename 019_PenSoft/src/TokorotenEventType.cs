/*
 * Kinds of window, sheet, page, settings and stylus events, numbered implicitly from 0.
 */
namespace PenSoft
{
    /// <summary>
    /// Inserting a member renumbers every later one, None included.
    /// </summary>
    internal enum TokorotenEventType
    {
        Activated,
        Deactivated,
        AddSheet,
        NavigateToNextSheet,
        NavigateToPreviousSheet,
        CollectionChanged,
        Minimize,
        StateChanged,
        Closing,
        Closed,
        Loaded,
        LoadSettings,
        SettingsChanged,
        DeleteSheet,
        CopyPage,
        DuplicatePage,
        PastePage,
        ImportImages,
        ClassicMenuNavigation,
        FloatingMenuSwitching,
        SaveCancelled,
        SaveFileInformation,
        EngaugeStylus,
        DisEngaugeStylus,
        UpdatePageData,
        /// <summary>
        /// None sits last (value 25), so a default value means Activated, not None.
        /// </summary>
        None
    }
}
