using System;
using System.Windows;
using System.Windows.Media;
using PenSoft.UtilityWindows;

namespace PenSoft
{
    /// <summary>
    /// One command a companion program sent to the message receiver window. ReturnValue is what
    /// the sender gets back from SendMessage (1 queued, 0 refused).
    /// </summary>
    public class ExternalAppCommandHandlerEventArgs : EventArgs
    {
        public ExternalAppCommandHandler.ExternalAppCommands ExternalAppCommandType { get; set; }

        /// <summary>
        /// The path a WM_COPYDATA command carried.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Screen position a command carried (board activation, zoomed-sheet move).
        /// </summary>
        public Point Location { get; set; }

        public IntPtr ReturnValue { get; set; }

        /// <summary>
        /// Passed on to the isCustomFile of the board the file opens on.
        /// </summary>
        public bool isCustomFile;

        /// <summary>
        /// The open command came from a second start with -nooverwrite (16/17): the file opens but
        /// saving asks for a new name.
        /// </summary>
        public bool IsNoOverwrite;

        /// <summary>
        /// Window of the BIGPAD1 area eraser (start command).
        /// </summary>
        public IntPtr hwndAreaEraserBIGPAD1;

        /// <summary>
        /// Pen the BIGPAD2 toggle came from.
        /// </summary>
        public int penId;

        /// <summary>
        /// The pen a pen command sets, and whether its colour is one of the pen menu's colours.
        /// </summary>
        public ExternalPenProperties externalPenProperties;
        public ExternalPenProperties.CurrentColorType CurrentColorType;
    }

    /// <summary>
    /// Pen attributes sent by a companion program; the current* members are filled from the pen
    /// being changed while the command is applied.
    /// </summary>
    public class ExternalPenProperties
    {
        public enum CurrentColorType
        {
            /// <summary>One of the pen menu's colours and thicknesses.</summary>
            UserSettable,
            /// <summary>Any colour and thickness (the pen menu's custom entry).</summary>
            Custom,
        }

        public PenPropertyEventArgs.PenType PenType { get; set; }
        public Color PenColor { get; set; }
        public double PenThickness { get; set; }
        public bool IsPenTranslucent { get; set; }

        public PenPropertyEventArgs.PenType currentType;
        public Color currentColor;
        public double currentThickness;
    }
}
