/*
 * Holds one square menu: its main control, a map from submenu kinds to their controls, and the
 * working state that drawing, shape, text and context-menu handling read and write through public
 * fields. The constructor builds a fresh SquaremenuProperties and creates the
 * SquareMenuMainControl at the given position. It then seeds the submenu map with empty slots and
 * loads shape defaults from App.DefaultSettings into figureType and figureData. Dispose empties
 * the collections, disposes the main control and drops references. SquaremenuProperties keeps pen,
 * eraser and font settings and can be cloned; SquaremenuSubmenuInfo bundles an icon, a title, a
 * mode and a text opacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PenSoft;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;

namespace PenSoft
{   
     #region Squaremenu

    public class Squaremenu : IDisposable
    {
        /// <summary>
        /// Each member has an explicit value, so its number stays fixed whatever order the members
        /// are listed in; for example, AreaZoom is 25 and BookMark is 43.
        /// </summary>
        public enum SubSquareMenu
        {
            Pen1 = 0, Pen2 = 1, Pen3 = 2, Eraser = 3, Line = 4, Text = 5, Shape = 6, Select = 7, AreaEraser = 8,
            Background = 9, Save = 10, Folder = 11, Capture = 12, Print = 13, Delete = 14, Undo = 15, Redo = 16, InsertImage = 17, Sheet = 18, Paste = 19, ExternalApplication = 20, ExternalApplicationLaunch = 21,
            View = 22, ScreenShade = 23, Magnifier = 24, AreaZoom = 25, AllFunction = 26, Toggle = 27, DynamicSettings = 28, WebSearch = 29, SendEmail = 30, SpotLight = 31, ImportImages = 32, SwitchButton = 33, Group00 = 34,
            Group01 = 35, Custom00 = 36, Custom01 = 37, Custom02 = 38, Custom03 = 39, Custom04 = 40, Exit=41, StickyNote = 42, BookMark = 43
        }

        /// <summary>
        /// Field initializers, including figureData and the shape fields, run before this body, so
        /// InitDefaultShapeValues finds figureData allocated and then overwrites its style,
        /// colours, thickness, opacity and figure type.
        /// </summary>
        public Squaremenu(Point position, DeviceType deviceType, int Id, bool isLargeSqMenu, SquareMenu.Globals.MenuSize4K menuSize4K, bool isSapphireConnected, bool isLastSavedPosition = true)
        {
            squaremenuProperties = new SquaremenuProperties();
            squareMenuControl = new SquareMenuMainControl(position, deviceType, Id, isLargeSqMenu, menuSize4K, isSapphireConnected, isLastSavedPosition);
            InitSubMenuControlList();
            InitDefaultShapeValues();
        }
        public SquaremenuProperties squaremenuProperties;
        /// <summary>
        /// Filled by InitSubMenuControlList with null slots. A listed key returns null until a
        /// control is stored, while Line, Sheet and Toggle get no entry, so reading them with the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public IDictionary<SubSquareMenu, ISMSubmenuControl> subMenuControlList = new Dictionary<SubSquareMenu, ISMSubmenuControl>();
        public SquareMenuMainControl squareMenuControl;

        public SquareMenuMode previousMode;
        public Point ShapeStartPoint;
        public Rectangle selectAreaShape;
        public bool isDrawingShape = false;
        public StylusPointCollection selectPoints = new StylusPointCollection();
        public DecoratedLine decoratedLineForShape;

        public bool strokeStartedMouse = false;
        public bool strokeStartedStylus = false;
        public DateTime clickTime = DateTime.Now;
        public bool longPressTimerOn = false;
        public Point longPressPoint = new Point(0, 0);
        internal Rectangle RectSelect;
        internal Point RectSelectStartPoint;

        public FigureTypes figureType = FigureTypes.Circle;
        public FigureInfoData figureData = new FigureInfoData();
        public bool firstTimeLaunch = false;

        public FontPropertyEventArgs fontPropertyEventArgs = null;
        public Color SelectedTextColor = Colors.Black;
        public Color SelectedTextBackgroundColor = Colors.Transparent;
        public bool isFontUnderline = false;
        public bool isTextUpdate = false;

        public EditTextBoxForText textBox = null;
        public EditTextBoxForText editText = null;
        public ObjectInfoData editTextobjectInfo = null;
        public TextInfoData textData = null;

        #region Shape Properties
        /// <summary>
        /// These initializers read App.DefaultSettings when each Squaremenu is created, so menus
        /// built earlier keep the values they started with.
        /// </summary>
        public ShapeSubmenuControl.ShapeMode SelectedShape = App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedShape;
        public ShapeSubmenuControl.ShapeBorderLineStyle ShapeBorderLineStyle = App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedBorderLineStyle;
        public ShapeSubmenuControl.LinePointStyle LinePointStartStyle = App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedLinePointStartStyle;
        public ShapeSubmenuControl.LinePointStyle LinePointEndStyle = App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedLinePointEndStyle;
        public ShapePropertySubmenuControl.LinePointStyleProp PointLineStartStyle = ShapePropertySubmenuControl.LinePointStyleProp.Flat;
        public ShapePropertySubmenuControl.LinePointStyleProp PointLineEndStyle = ShapePropertySubmenuControl.LinePointStyleProp.Flat;
        public System.Windows.Media.Color SelectedColor = System.Windows.Media.Color.FromRgb(0, 0, 0);
        public System.Windows.Media.Color SelectedBackgroundColor = System.Windows.Media.Colors.Transparent;
        public double SelectedThickness = 2;
        #endregion

        // contextmenu
        public FigureTypes contextMenufigureType = FigureTypes.Circle;
        public FigureInfoData contextMenufigureData = new FigureInfoData();
        public LineInfoData contextMenulineData = new LineInfoData();
        /// <summary>
        /// Maps the stored shape mode and border style through GetSelectedShape and
        /// GetShapeBorderLineStyle; opacity becomes 0.5 when ShapeTranslucent is set and 1
        /// otherwise. figureType is assigned first because the last line copies it into figureData.
        /// Calling this after Dispose throws, because Dispose sets figureData to null.
        /// </summary>
        public void InitDefaultShapeValues()
        {
            this.figureType = this.GetSelectedShape(App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedShape);
            this.figureData.StyleMiddle = this.GetShapeBorderLineStyle(App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedBorderLineStyle);
            this.figureData.LineColor = App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedBorderLineColor;
            this.figureData.Thickness = App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedThickness;
            this.figureData.BackColor = App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedBackgroundColor;
            this.figureData.Opacity = App.DefaultSettings.PensoftAppSettings.ShapeSettings.ShapeTranslucent ? 0.5 : 1;
            this.SelectedShape = App.DefaultSettings.PensoftAppSettings.ShapeSettings.SelectedShape;
            figureData.Figuretype = figureType;
        }

        public FigureTypes GetSelectedShape(ShapeSubmenuControl.ShapeMode selectedShapeType)
        {
            // Circle is the fallback for any mode that has no case below.
            FigureTypes selectedShape = FigureTypes.Circle;

            switch (selectedShapeType)
            {
                case ShapeSubmenuControl.ShapeMode.Circle: selectedShape = FigureTypes.Circle; break;
                case ShapeSubmenuControl.ShapeMode.Square: selectedShape = FigureTypes.Square; break;
                case ShapeSubmenuControl.ShapeMode.Triangle1: selectedShape = FigureTypes.Triangle1; break;
                case ShapeSubmenuControl.ShapeMode.Triangle2: selectedShape = FigureTypes.Triangle2; break;
                case ShapeSubmenuControl.ShapeMode.Rhombus: selectedShape = FigureTypes.Rhombus; break;
                case ShapeSubmenuControl.ShapeMode.Parallelogram: selectedShape = FigureTypes.Parallelogram; break;
                case ShapeSubmenuControl.ShapeMode.Trapezoid: selectedShape = FigureTypes.Trapezoid; break;
                case ShapeSubmenuControl.ShapeMode.RoundedRectangle: selectedShape = FigureTypes.RoundedRectangle; break;
            }
            return selectedShape;
        }

        public List<double> GetShapeBorderLineStyle(ShapeSubmenuControl.ShapeBorderLineStyle shapeBorderLineStyle)
        {
            // Starts as an empty list, so a style without a case returns an empty list rather than
            // null.
            List<double> lineStyle = new List<double>();
            switch (shapeBorderLineStyle)
            {
                case ShapeSubmenuControl.ShapeBorderLineStyle.Broken1: lineStyle = DrawingLineStyles.Broken1; break;
                case ShapeSubmenuControl.ShapeBorderLineStyle.Broken2: lineStyle = DrawingLineStyles.Broken2; break;
                case ShapeSubmenuControl.ShapeBorderLineStyle.Chain: lineStyle = DrawingLineStyles.Chain; break;
                case ShapeSubmenuControl.ShapeBorderLineStyle.Dashed1: lineStyle = DrawingLineStyles.Dashed1; break;
                case ShapeSubmenuControl.ShapeBorderLineStyle.Dashed2: lineStyle = DrawingLineStyles.Dashed2; break;
                case ShapeSubmenuControl.ShapeBorderLineStyle.Dotted1: lineStyle = DrawingLineStyles.Dotted1; break;
                case ShapeSubmenuControl.ShapeBorderLineStyle.Dotted2: lineStyle = DrawingLineStyles.Dotted2; break;
                case ShapeSubmenuControl.ShapeBorderLineStyle.Solid: lineStyle = DrawingLineStyles.Solid; break;
            }
            return lineStyle;
        }

        public Dictionary<ObjectId, FigureInfoData> contextMenuSelectedFigureObjectList = new Dictionary<ObjectId, FigureInfoData>();
        public Dictionary<ObjectId, LineInfoData> contextMenuSelectedLineObjectList = new Dictionary<ObjectId, LineInfoData>();
        /// <summary>
        /// Collection&lt;ObjectId&gt; does not override Equals, so lookups in this map match only
        /// the same collection instance, not one with equal contents.
        /// </summary>
        public Dictionary<Collection<ObjectId>, NullableDrawingAttributes> contextMenuSelectedPenObjectList = new Dictionary<Collection<ObjectId>, NullableDrawingAttributes>();
        public Dictionary<ObjectId, TextInfoData> contextMenuSelectedTextObjectList = new Dictionary<ObjectId, TextInfoData>();

        public Point editPoint = new Point(0, 0);
        public Point previousPosition = new Point(0, 0);

        /// <summary>
        /// Uses the indexer, which adds or replaces an entry, so a repeated key cannot throw; 41 of
        /// the 44 kinds get a slot here.
        /// </summary>
        private void InitSubMenuControlList()
        {
            subMenuControlList[SubSquareMenu.Pen1] = null;
            subMenuControlList[SubSquareMenu.Pen2] = null;
            subMenuControlList[SubSquareMenu.Pen3] = null;
            subMenuControlList[SubSquareMenu.Eraser] = null;
            subMenuControlList[SubSquareMenu.Select] = null;
            subMenuControlList[SubSquareMenu.Undo] = null;
            subMenuControlList[SubSquareMenu.View] = null;
            subMenuControlList[SubSquareMenu.Redo] = null;
            subMenuControlList[SubSquareMenu.Shape] = null;
            subMenuControlList[SubSquareMenu.Paste] = null;
            subMenuControlList[SubSquareMenu.Folder] = null;
            subMenuControlList[SubSquareMenu.Text] = null;
            subMenuControlList[SubSquareMenu.InsertImage] = null;
            subMenuControlList[SubSquareMenu.Save] = null;
            subMenuControlList[SubSquareMenu.DynamicSettings] = null;
            subMenuControlList[SubSquareMenu.Print] = null;
            subMenuControlList[SubSquareMenu.AllFunction] = null;
            subMenuControlList[SubSquareMenu.AreaEraser] = null;
            subMenuControlList[SubSquareMenu.Background] = null;
            subMenuControlList[SubSquareMenu.ExternalApplication] = null;
            subMenuControlList[SubSquareMenu.ExternalApplicationLaunch] = null;
            subMenuControlList[SubSquareMenu.Magnifier] = null;
            subMenuControlList[SubSquareMenu.AreaZoom] = null;
            subMenuControlList[SubSquareMenu.WebSearch] = null;
            subMenuControlList[SubSquareMenu.ScreenShade] = null;
            subMenuControlList[SubSquareMenu.SendEmail] = null;
            subMenuControlList[SubSquareMenu.ImportImages] = null;
            subMenuControlList[SubSquareMenu.SpotLight] = null;
            subMenuControlList[SubSquareMenu.SwitchButton] = null;
            subMenuControlList[SubSquareMenu.Group00] = null;
            subMenuControlList[SubSquareMenu.Group01] = null;
            subMenuControlList[SubSquareMenu.Custom00] = null;
            subMenuControlList[SubSquareMenu.Custom01] = null;
            subMenuControlList[SubSquareMenu.Custom02] = null;
            subMenuControlList[SubSquareMenu.Custom03] = null;
            subMenuControlList[SubSquareMenu.Custom04] = null;
            subMenuControlList[SubSquareMenu.Delete] = null;
            subMenuControlList[SubSquareMenu.Capture] = null;
            subMenuControlList[SubSquareMenu.Exit] = null;
            subMenuControlList[SubSquareMenu.StickyNote] = null;
            subMenuControlList[SubSquareMenu.BookMark] = null;

        }

        public void Dispose()
        {
            // The main control is disposed only inside this branch. Its button assignment list is
            // emptied before Dispose and the field is nulled afterwards, so a second Dispose skips
            // it.
            if (subMenuControlList != null)
            {
                subMenuControlList.Clear();

                if (squareMenuControl != null)
                {
                    squareMenuControl.SquareMenuButtonAssignmentList.Clear();
                    squareMenuControl.Dispose();
                    squareMenuControl = null;
                }
            }

            if (selectPoints != null)
            {
                selectPoints.Clear();
            }

            decoratedLineForShape = null;
            figureData = null;
            contextMenufigureData = null;
            contextMenulineData = null;

            // These four maps are cleared but kept, and every other step is null-checked or only
            // assigns, so calling Dispose twice does not throw.
            contextMenuSelectedFigureObjectList.Clear();
            contextMenuSelectedLineObjectList.Clear();
            contextMenuSelectedPenObjectList.Clear();
            contextMenuSelectedTextObjectList.Clear();

            fontPropertyEventArgs = null;
            textBox = null;
            editText = null;
            editTextobjectInfo = null;
            textData = null;
            squaremenuProperties = null;
        }

    }

    #endregion Squaremenu

    #region Other Classes
    public class SquaremenuProperties : ICloneable
    {
        public TextInfoData fontType = new TextInfoData();
        public PenSubmenuControlAttributes PenAttributes = new PenSubmenuControlAttributes();
        /// <summary>
        /// The size is the configured eraser size times the current horizontal scaling factor,
        /// taken when the object is made; with a setting of 20 and a factor of 1.5, it starts at
        /// 30.
        /// </summary>
        public double EraserSize = App.DefaultSettings.PensoftAppSettings.EraserSize * Globals.GetCurrentScalingFactor().X;
        /// <summary>
        /// Uses the same formula as EraserSize, so both start equal, and SetEraseSize keeps them
        /// equal.
        /// </summary>
        public double DefaultEraserSize = App.DefaultSettings.PensoftAppSettings.EraserSize * Globals.GetCurrentScalingFactor().X;
        public TextInfoData FontType = new TextInfoData();

        public SquaremenuProperties()
        {
        }

        /// <summary>
        /// Scales its argument before storing it in both fields, so pass an unscaled size: at a
        /// factor of 1.5, passing 20 stores 30, while passing 30 stores 45.
        /// </summary>
        public void SetEraseSize(double eraserSize)
        {
            EraserSize = DefaultEraserSize = eraserSize * Globals.GetCurrentScalingFactor().X;
        }

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies references, so the clone shares both TextInfoData objects
            // with the original; only PenAttributes is replaced, with the object its own Clone
            // returns.
            SquaremenuProperties clone = (SquaremenuProperties)this.MemberwiseClone();
            clone.PenAttributes = (PenSubmenuControlAttributes)this.PenAttributes.Clone();
            return clone;
        }

        #endregion
      
    }

    public class SquaremenuSubmenuInfo
    {
        public SquaremenuSubmenuInfo()
        {
            // Text starts fully opaque; the icon and title stay null until they are set.
            textOpacity = 1;
        }

        public System.Windows.Media.Imaging.BitmapImage submenuIcon { get; set; }
        public string submenuTitle { get; set; }
        public SquareMenu.SquareMenuMode squareMenuMode { get; set; }
        public double textOpacity { get; set; }
    }
    #endregion
}
