/*
 * Point styles for drawing, each fixed to an int from 0 to 5.
 */
namespace Sharp.RenbeTix.SHPenControl
{
    public enum DrawingPointStyle : int
    {
        Flat = 0,
        Arrow1 = 1,
        Square = 2,
        Arrow2 = 3,
        Rhombus = 4,
        Circle = 5,
    }
}
