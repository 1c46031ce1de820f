/*
 * Holds the placement state shared by page objects: bounding rectangle, magnification, rotation,
 * opacity, stacking order and creation time. The protected constructor sets them all once, and
 * they stay public mutable fields afterwards.
 */
using System;
using System.Windows;

using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal abstract class BaseData : DataDefinition
{
    public Rect ObjectRect;
    public Dimension Magnification;
    public double Rotation;
    public double Opacity;
    public int Order;
    public long CreateDate;

    protected BaseData( Rect rect, Dimension mag, double rotate, double opacity, int order, long createdate )
    {
        ObjectRect = rect;
        Magnification = mag;
        Rotation = rotate;
        Order = order;
        CreateDate = createdate;
        Opacity = opacity;
    }
}

}
