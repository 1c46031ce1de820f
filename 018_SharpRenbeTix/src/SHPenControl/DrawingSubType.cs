/*
 * Shape kinds visible only within this assembly, each fixed to an int from 0 to 7.
 */
namespace Sharp.RenbeTix.SHPenControl
{
    internal enum DrawingSubType: int
    {
        Circle = 0,
        Square = 1,
        Triangle = 2,
        Rhombus = 3,
        Triangle2 = 4,
        Trapezoid = 5,
        Parallelogram = 6,
        RoundSquare = 7,
    }
}
