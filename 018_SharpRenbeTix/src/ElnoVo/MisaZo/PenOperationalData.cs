using System.Windows.Ink;
using System.Windows.Media;

namespace Sharp.RenbeTix.ElnoVo.MisaZo
{
    /// <summary>
    /// This class acts as the pen operation data holder for the 
    /// mentioned pen.
    /// </summary>
    public class PenOperationalData
    {
        /// <summary>
        /// DrawingAttribute instance
        /// </summary>
        private System.Windows.Ink.DrawingAttributes drawingAttributesData = new DrawingAttributes();
        /// <summary>
        /// Specifies the current operational mode.
        /// </summary>
        private OperationalMode operationalModeData;
        /// <summary>
        /// Pen attribute data object instance
        /// </summary>
        private SHPenAttributes penAttributes = new SHPenAttributes();
        /// <summary>
        /// To habdle the backup last operation mode
        /// </summary>
        private OperationalMode previousOperationalMode = OperationalMode.Other;

        /// <summary>
        /// Despite the name, 255 is the fully opaque alpha byte.
        /// </summary>
        public const byte ALPHA_HALF_OFF = 255;

        /// <summary>
        /// Eraser size
        /// </summary>
        private double EraserSize = 60 * Globals.GetCurrentScalingFactorForDPI().X;

        /// <summary>
        /// Stays -1 when the parameterless constructor is used; only the id-taking constructors
        /// assign a real pen id.
        /// </summary>
        private int ID = -1;
        private bool isLongPress;

        /// <summary>
        /// Constructor initialize the pen with default attributes
        /// and update the pen operational manager.
        /// </summary>
        public PenOperationalData()
        {
            // Every pen starts as a black, 4-unit, pressure-ignoring ellipse tip whatever mode it
            // will later receive.
            InitializePenDrawingAttributes();
        }

        public PenOperationalData(int penid)
            : this()
        {
            // The chained constructor runs first, so default attributes are already in place
            // before the id is set.
            this.ID = penid;
        }

        /// <summary>
        /// Copies the settings of another pen under a new id; the long-press flag and the saved
        /// previous mode are not copied.
        /// </summary>
        public PenOperationalData(int penid, PenOperationalData penOperationalData)
            : this(penid)
        {
            // Applying the mode resets the drawing attributes, so it comes before the colour and
            // pressure setting copied below.
            SetOperationalMode(penOperationalData.GetPenOperationalMode());
            this.SetPenColor(penOperationalData.GetPenColor());
            this.SetPenThickness(penOperationalData.GetPenThickness());
            this.SetPenType(penOperationalData.GetPenType());
            SetIsSmoothing(penOperationalData.GetIsPenSmoothing());
            SetIsTranslucent(penOperationalData.GetIsPenTranslucent());
            SetIgnorePressure(penOperationalData.GetIgnorePressureValue());
            SetEraserSize(penOperationalData.GetEraserSize());
        }


        /// <summary>
        /// Initializes the pen drawing attributes
        /// </summary>
        private void InitializePenDrawingAttributes()
        {
            this.drawingAttributesData.Color = System.Windows.Media.Colors.Black;
            this.drawingAttributesData.StylusTip = StylusTip.Ellipse;
            this.drawingAttributesData.Width = this.drawingAttributesData.Height = 4;
            this.drawingAttributesData.IgnorePressure = true;
            this.drawingAttributesData.IsHighlighter = false;
        }

        /// <summary>
        /// Initializes the eraser drawing attributes
        /// </summary>
        private void InitializeEraserDrawingAttributes()
        {
            this.drawingAttributesData.Color = System.Windows.Media.Colors.Black;
            this.drawingAttributesData.StylusTip = StylusTip.Rectangle;
            // Fixed size, unaffected by the DPI-scaled eraser size stored in this object.
            this.drawingAttributesData.Width = this.drawingAttributesData.Height = 60;
        }

        /// <summary>
        /// This method will set whether the pen is a long pressed pen.
        /// </summary>
        /// <param name="islongPressStatus"></param>
        public void SetIsLongPressStatus(bool islongPressStatus)
        {
            this.isLongPress = islongPressStatus;
        }

        /// <summary>
        /// Sets the operational mode
        /// </summary>
        /// <param name="modeType">OperationalMode type</param>
        public void SetOperationalMode(OperationalMode modeType)
        {
            // Only Pen and Eraser touch the drawing attributes; any other mode leaves the current
            // attributes as they are.
            this.operationalModeData = modeType;
            switch (modeType)
            {
                case OperationalMode.Pen:
                    {
                        // Resets colour, size and pressure to defaults, discarding values set
                        // earlier through the setters.
                        InitializePenDrawingAttributes();
                        break;
                    }

                case OperationalMode.Eraser:
                    {
                        InitializeEraserDrawingAttributes();
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the pen color.
        /// </summary>
        /// <param name="colorType">specifies the pen color</param>
        public void SetPenColor(System.Windows.Media.Color colorType)
        {
            this.drawingAttributesData.Color = colorType;
            // The colour is held twice, once for rendering and once as stored pen settings; both
            // must be kept in step.
            this.penAttributes.PenColor = colorType;
            // Alpha is stored separately so it can be read without the colour, e.g. a colour with
            // A = 128 stores 128.
            this.penAttributes.AlphaValue = colorType.A;
        }

        /// <summary>
        /// Sets the fit to curve value
        /// </summary>
        /// <param name="fitToCurve">true/false value</param>
        public void SetFitToCurve(bool fitToCurve)
        {
            this.drawingAttributesData.FitToCurve = fitToCurve;
        }

        /// <summary>
        /// sets the drawing attributes height
        /// </summary>
        /// <param name="heightValue">drawing attributes height value</param>
        public void SetHeight(double heightValue)
        {
            this.drawingAttributesData.Height = heightValue;
        }

        /// <summary>
        /// Sets the drawing attribute width
        /// </summary>
        /// <param name="widthValue">drawing attributes width</param>
        public void SetWidth(double widthValue)
        {
            this.drawingAttributesData.Width = widthValue;
        }

        /// <summary>
        /// Sets the ignore pressure value.
        /// </summary>
        /// <param name="ignorePressureValue">true/false value</param>
        public void SetIgnorePressure(bool ignorePressureValue)
        {
            this.drawingAttributesData.IgnorePressure = ignorePressureValue;
            this.penAttributes.IgnorePressure = ignorePressureValue;
        }

        /// <summary>
        /// Sets the Is High Lighter value
        /// </summary>
        /// <param name="isHighLighterValue">Specifies whether to set the drawing attributes to highlighter mode</param>
        public void SetIsHighLighter(bool isHighLighterValue)
        {
            this.drawingAttributesData.IsHighlighter = isHighLighterValue;
        }

        /// <summary>
        /// Sets the stylus tip value.
        /// </summary>
        /// <param name="stylusTipValue">stylus tip value.</param>
        public void SetStylusTip(System.Windows.Ink.StylusTip stylusTipValue)
        {
            this.drawingAttributesData.StylusTip = stylusTipValue;
        }

        /// <summary>
        /// Sets the pen thickness
        /// </summary>
        /// <param name="penThicknessValue">pen thickness value.</param>
        public void SetPenThickness(double penThicknessValue)
        {
            // Only the stored pen settings change; the rendered stroke width and height are set
            // separately through SetWidth and SetHeight.
            this.penAttributes.PenThickness = penThicknessValue;
        }

        /// <summary>
        /// Sets the is pen translucent
        /// </summary>
        /// <param name="isTranslucent">true or false.</param>
        public void SetIsTranslucent(bool isTranslucent)
        {
            this.penAttributes.IsPenTranslucent = isTranslucent;
        }

        /// <summary>
        ///  Sets the is pen smoothing value
        /// </summary>
        /// <param name="isSmoothing">true or false.</param>
        public void SetIsSmoothing(bool isSmoothing)
        {
            this.penAttributes.IsPenSmoothing = isSmoothing;
        }

        /// <summary>
        /// Sets the pen type
        /// </summary>
        /// <param name="penTypeValue">Pen type</param>
        public void SetPenType(PenType penTypeValue)
        {
            this.penAttributes.Pentype = penTypeValue;
        }

        /// <summary>
        /// Sets the eraser size
        /// </summary>
        /// <param name="eraserSize">Eraser size.</param>
        public void SetEraserSize(double eraserSize)
        {
            EraserSize = eraserSize;
        }


        /// <summary>
        /// Gets the is pen long pressed
        /// </summary>
        /// <returns></returns>
        public bool GetIsLongPressStatus()
        {
            return this.isLongPress;
        }

        /// <summary>
        /// Gets the pen color
        /// </summary>
        /// <returns>Pen color</returns>
        public System.Windows.Media.Color GetPenColor()
        {
            return this.penAttributes.PenColor;
        }


        /// <summary>
        /// Gets the PenType
        /// </summary>
        /// <returns>pen type</returns>
        public PenType GetPenType()
        {
            return this.penAttributes.Pentype;
        }

        /// <summary>
        /// Gets the operation mode
        /// </summary>
        /// <returns>operation mode</returns>
        public OperationalMode GetPenOperationalMode()
        {
            return this.operationalModeData;
        }

        /// <summary>
        /// Gets the Is pen translucent 
        /// </summary>
        /// <returns> true or false</returns>
        public bool GetIsPenTranslucent()
        {
            return this.penAttributes.IsPenTranslucent;
        }

        /// <summary>
        /// Gets the alpha value.
        /// </summary>
        /// <returns>alpha value.</returns>
        public byte GetAlphaValue()
        {
            return this.penAttributes.AlphaValue;
        }

        /// <summary>
        /// Gets the pen thickness.
        /// </summary>
        /// <returns>pen thickness</returns>
        public double GetPenThickness()
        {
            return this.penAttributes.PenThickness;
        }

        /// <summary>
        /// Gets the ignore pressure
        /// </summary>
        /// <returns>true or false</returns>
        public bool GetIgnorePressureValue()
        {
            return this.penAttributes.IgnorePressure;
        }

        /// <summary>
        /// Gets the is penmode smoothing
        /// </summary>
        /// <returns>true or false</returns>
        public bool GetIsPenSmoothing()
        {
            return this.penAttributes.IsPenSmoothing;
        }

        /// <summary>
        /// Gets the eraser Size
        /// </summary>
        /// <returns>Eraser size.</returns>
        public double GetEraserSize()
        {
            return EraserSize;
        }

        /// <summary>
        /// To disable the current operation mode
        /// </summary>
        public void DisableOperationMode()
        {
            // Already disabled: returning here keeps the saved mode from being overwritten with
            // Other, so a second disable cannot lose the mode to restore.
            if (OperationalMode.Other == this.operationalModeData)
            {
                return;
            }
			// Saves the active mode so EnableOperationMode can bring it back.
			this.previousOperationalMode = this.operationalModeData;
			this.operationalModeData = OperationalMode.Other;
        }

        /// <summary>
        /// To enable the operation mode
        /// </summary>
        public void EnableOperationMode()
        {
            // Nothing saved means no earlier disable, so the current mode is left alone.
            if (OperationalMode.Other == this.previousOperationalMode)
            {
                return;
            }
			// Restores the mode value only; the drawing attributes are not reinitialised as
			// SetOperationalMode would do.
			this.operationalModeData = this.previousOperationalMode;
			// Clearing the saved mode makes a second enable a no-op.
			this.previousOperationalMode = OperationalMode.Other;
		}

		/// <summary>
		/// To get previouse operation mode
		/// </summary>
		/// <returns></returns>
		public OperationalMode GetPreviousOperationalMode()
		{
			return this.previousOperationalMode;
		}
	}
}
