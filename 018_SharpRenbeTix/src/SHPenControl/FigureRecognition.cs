using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;

using BrownRecognitionAPI;
using BrownRecognitionCommon;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// Turns ink strokes into one point sequence and passes it to the shape recognizer; the
    /// conversion helpers go both ways.
    /// </summary>
    class FigureRecognition
    {
        /// <summary>
        /// Analyze Figure
        /// </summary>
        /// <param name="inStrokes">Target of Analysis</param>
        /// <returns>Analyzed figure</returns>
        public static BrownShape RecognizeFigure(StrokeData inStrokes)
        {
            // Any failure in conversion or recognition is swallowed, so callers must treat a null
            // result as "no shape recognized".
            try
            {
                //Convert
                Point[] converted = ConvertStrokeToPointArray(inStrokes);

                //Analyze
                return BrownRecognitionAPI.API.RecognizeBrownShape(new BrownInputStroke(converted, converted.ToList()));
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Convert a Ink-Stroke to Point-array
        /// </summary>
        /// <param name="strokes"></param>
        /// <returns></returns>
        public static Point[] ConvertStrokeToPointArray(StrokeData strokes)
        {
            List<Point> retPoints = new List<Point>();

            // Points of all strokes are concatenated in stroke order, so several strokes are
            // analyzed as one continuous path.
            foreach (Stroke aStroke in strokes)
            {
                StylusPointCollection workPoints;

                // Curve-fitted strokes are sampled along their Bezier curve so the points follow
                // the drawn shape rather than the raw pen samples.
                if (aStroke.DrawingAttributes.FitToCurve)
                {
                    workPoints = aStroke.GetBezierStylusPoints();
                }
                else
                {
                    workPoints = aStroke.StylusPoints;
                }

                foreach (StylusPoint aPoint in workPoints)
                {
                    retPoints.Add(aPoint.ToPoint());
                }
            }

            return retPoints.ToArray();
        }

        /// <summary>
        /// Convert Point-Array to single-stroke
        /// </summary>
        /// <param name="pointArray"></param>
        /// <returns></returns>
        public static StrokeData ConvertPointArrayToStroke(Point[] pointArray)
        {
            // The result always holds exactly one stroke; an empty array makes the Stroke
            // constructor throw, which keeps FigureControl from storing an empty figure.
            StrokeData retStroke = new StrokeData();
            StylusPointCollection workPoints = new StylusPointCollection();

            foreach (Point aPoint in pointArray)
            {
                workPoints.Add(new StylusPoint(aPoint.X, aPoint.Y));
            }

            retStroke.Add(new Stroke(workPoints));

            return retStroke;
        }
    } // --- end class FigureRecognition ---
}
