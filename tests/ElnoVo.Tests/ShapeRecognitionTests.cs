/*
 * Feeds synthetic strokes to API.RecognizeBrownShape and checks the shape type and shape points it
 * returns for a nearly closed rectangle, a circle and a slightly sloped line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrownRecognitionAPI;
using BrownRecognitionCommon;
using Xunit;

namespace ElnoVo.Tests
{
    public class ShapeRecognitionTests
    {
        private static BrownShape Recognize(List<Point> points)
        {
            return API.RecognizeBrownShape(new BrownInputStroke(points.ToArray(), points));
        }

        /// <summary>
        /// Builds a stroke of 20 evenly spaced points per segment, each segment starting at its
        /// corner, then adds the last corner; five corners give 4 x 20 + 1 = 81 points.
        /// </summary>
        private static List<Point> Walk(params Point[] corners)
        {
            var result = new List<Point>();
            for (int i = 0; i < corners.Length - 1; i++)
                for (int k = 0; k < 20; k++)
                    result.Add(corners[i] + (corners[i + 1] - corners[i]) * (k / 20.0));
            result.Add(corners[corners.Length - 1]);
            return result;
        }

        [Fact]
        public void RectangleCircleAndLineAreRecognised()
        {
            // The corners are off by a pixel or two and the stroke ends one pixel from where it
            // started, so it is not an exact closed rectangle; five shape points are expected
            // back.
            var rectangle = Recognize(Walk(new Point(10, 10), new Point(210, 12), new Point(208, 110), new Point(12, 108), new Point(10, 11)));
            Assert.Equal(ShapeType.Rectangle, rectangle.ShapeType);
            Assert.Equal(5, rectangle.ShapePoints.Length);

            // 60 points at 6-degree steps go round a radius-50 circle centred on (100,100), and
            // the extra point (150,101) ends the stroke just past the start at (150,100).
            var circle = Recognize(Enumerable.Range(0, 60).Select(i => new Point(100 + 50 * Math.Cos(i * Math.PI / 30), 100 + 50 * Math.Sin(i * Math.PI / 30))).Concat(new[] { new Point(150, 101) }).ToList());
            Assert.Equal(ShapeType.Circle, circle.ShapeType);

            var line = Recognize(Walk(new Point(0, 0), new Point(100, 52)));
            Assert.Equal(ShapeType.Line, line.ShapeType);
            Assert.Equal(new[] { new Point(0, 0), new Point(100, 52) }, line.ShapePoints);
        }
    }
}
