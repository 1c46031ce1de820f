/*
 * Holds the values of a WPF ink DrawingAttributes in nullable properties, so that each one can be
 * left null. The parameterless constructor leaves every property null. The internal constructor
 * fills all of them from an existing DrawingAttributes and derives the opacity from the color's
 * alpha.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenControl;
using System.Linq.Expressions;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    /// <summary>
    /// Nullable correspondence version of DrawingAttributes
    /// </summary> 
    public class NullableDrawingAttributes
    {
        /// <summary> Color</summary> 
        public System.Nullable<Color> Color { get; set; }
        /// <summary>Whether the data of the stroke is corrected</summary>
        public System.Nullable<bool> FitToCurve { get; set; }
        /// <summary>Height</summary>
        public System.Nullable<double> Height { get; set; }
        /// <summary>whether you want to reflect the pen pressure to line thickness</summary>
        public System.Nullable<bool> IgnorePressure { get; set; }
        /// <summary>Whether you highlighter</summary>
        public System.Nullable<bool> IsHighlighter { get; set; }
        /// <summary>Pen type</summary>
        public System.Nullable<StylusTip> StylusTip { get; set; }
        /// <summary>Conversion of Pen type</summary>
        public System.Nullable<Matrix> StylusTipTransform { get; set; }
        /// <summary>Line thickness</summary>
        public System.Nullable<double> Width { get; set; }
        /// <summary>Permeability</summary>
        public System.Nullable<double> Opacity { get; set; }

        /// <summary>Constructor.</summary>            
        public NullableDrawingAttributes()
        {
            // Auto-properties already default to null; these assignments only make the empty state
            // explicit.
            Color = null;
            FitToCurve = null;
            Height = null;
            IgnorePressure = null;
            IsHighlighter = null;
            StylusTip = null;
            StylusTipTransform = null;
            Width = null;
            Opacity = null;
        }

        internal NullableDrawingAttributes(System.Windows.Ink.DrawingAttributes data)
        {
            // A null source raises SHPenException with the Parameter error, so the failure happens
            // here rather than at a later member access.
            if (data == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            Color = data.Color;
            FitToCurve = data.FitToCurve;
            Height = data.Height;
            IgnorePressure = data.IgnorePressure;
            IsHighlighter = data.IsHighlighter;
            StylusTip = data.StylusTip;
            StylusTipTransform = data.StylusTipTransform;
            Width = data.Width;
            // Opacity is the alpha byte scaled to the range 0 to 1. Dividing by 255.0 keeps the
            // result floating point, so A = 128 gives about 0.502 instead of the integer result 0.
            Opacity = data.Color.A / 255.0;

        }
    }
}
