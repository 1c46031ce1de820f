using Sharp.RenbeTix.ElnoVo;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;using System.Windows.Media;using System.Windows.Media.Animation;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using PenSoft;
using System.Printing;
using System.Windows.Markup;



namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow, IComponentConnector
    {
        public bool IsBigPad2PenOn { get; set; }
        public SDKCanvas objectCanvas { get; set; }

        public SHPenNoteController noteController;
        public Squaremenu localSquareMenu;
        internal DefaultIndicator defaultIndicator;
        internal MultiTouchCanvas multitouchCanvas;
        internal SDKCanvas drawingCanvas;
        internal UICanvas UICanvas;
        internal PanWindowControl panWindowCtrl;
        internal ClassicMenuControl PSClassicMenuControl;
        internal NoteManagerControl PSNoteManager;
        internal SettingsManager settingsForCurrentWindow;
        public double currentSclaefactor;

        OperationObjects hitObjects;

        Size currentAreaEraserSize;
        Size currentDefaultAreaEraserSize;
        
    }
}
