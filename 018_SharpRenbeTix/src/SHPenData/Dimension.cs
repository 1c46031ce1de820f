/*
 * Immutable pair of X and Y values. The copy constructor reads both values from another Dimension,
 * which must not be null.
 */
using System;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal class Dimension : DataDefinition
{
    public readonly double X;
    public readonly double Y;

    public Dimension( double x, double y )
    {
        X = x;
        Y = y;
    }

    public Dimension( Dimension that )
    {
        X = that.X;
        Y = that.Y;
    }
}

}
