/*
 * Pairs a WPF ink StrokeCollection with a pen type, both held in public fields that the
 * constructor sets.
 */
using System.Windows;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenControl;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    public class DrawingStrokeCollection
    {
        public System.Windows.Ink.StrokeCollection strokes;
        public SHPenData.Types.PenTypes PenType;
        public DrawingStrokeCollection(System.Windows.Ink.StrokeCollection strokes, SHPenData.Types.PenTypes penType)
        {
            this.strokes = strokes;
            PenType = penType;
        }
    }
}
