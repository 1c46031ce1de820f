using System.Windows;

namespace PenSoft
{
    /// <summary>
    /// Fixed limits and sizes of the program.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Sheets one note may hold (also the limit the CLI tool gives the note store).
        /// </summary>
        public const int MaxNumberOfSheets = 1000;

        /// <summary>
        /// Smallest sheet, in WPF units; a smaller monitor work area still gets a sheet this big.
        /// </summary>
        public const double MinimumSheetWidth = 1024;
        public const double MinimumSheetHeight = 768;

        /// <summary>
        /// Smallest board window; on 4K screens (menus enlarged) twice as big.
        /// </summary>
        public const double WindowMinimumWidth = 800;
        public const double WindowMinimumHeight = 600;
        public const double WindowMinimumWidth4K = 1600;
        public const double WindowMinimumHeight4K = 1200;

        /// <summary>
        /// Where the pan window goes when its saved place is off every monitor.
        /// </summary>
        public const double PanWindowMinimumLeftPosition = 10;
        public const double PanWindowMinimumTopPosition = 10;

        /// <summary>
        /// The default indicator: its size and the gap it keeps from the canvas edge.
        /// </summary>
        public const double kIndicatorSize = 60;
        public const double kIndicatorOffset = 10;

        /// <summary>
        /// A tokoroten (stacked touch screens) layout spans two or three boards.
        /// </summary>
        public const int MaxNoOfBoardsInTokoroten = 3;
        public const int MinNoOfBoardsInTokoroten = 2;

        /// <summary>
        /// Work area of the embedded model (1920 x 1080 less its task bar).
        /// </summary>
        public static readonly Size Michigan2STBWorkSize = new Size(1920, 1055);

        /// <summary>
        /// Duplex values of the printer DEVMODE (dmDuplex).
        /// </summary>
        public const short DMDUP_SIMPLEX = 1;
        public const short DMDUP_VERTICAL = 2;
        public const short DMDUP_HORIZONTAL = 3;
    }
}
