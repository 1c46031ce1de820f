using System;

namespace SquareMenu
{
    /// <summary>
    /// Which submenu a property-changed notification comes from.
    /// </summary>
    public enum SMSubmenuEventArgsType
    {
        AllFunctionControlEventArgs,
        AreazoomSubmenuPropertyChanged,
        Bookmark,
        ClearSheet,
        CustomExtAppSubMenu,
        ERASER,
        ExitControl,
        ExtAppControl,
        ExternalApplication,
        Foreground,
        ImportImage,
        LAYOUTSIZE,
        MagnifierToolEventArgsType,
        PasteControlEventArgsType,
        PrintStyleValueChanged,
        PrintSubmenuControl,
        PropertyButtonView,
        PropertyChange,
        Redo,
        SCREENCAPTURE,
        SPOTLIGHT,
        ShapeChanged,
        ShapesProperty,
        SheetExpansion,
        StateMachineModeChange,
        SwitchButtonModeChanged,
        UndoRequested,
        WebSearchModeChanged,
    }

    /// <summary>
    /// Base of the arguments a submenu sends when one of its settings changes or it closes.
    /// </summary>
    public class BaseSMSubmenuPropertyChangedEventArgs : EventArgs
    {
        public BaseSMSubmenuPropertyChangedEventArgs(SMSubmenuEventArgsType eventArgsType)
        {
            EventArgsType = eventArgsType;
        }

        public SMSubmenuEventArgsType EventArgsType { get; private set; }

        /// <summary>
        /// Set when the notification tells that the submenu is closing.
        /// </summary>
        public bool IsClosing { get; set; }
    }
}
