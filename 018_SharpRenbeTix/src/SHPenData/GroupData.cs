/*
 * Describes a group object that holds the ids of its child objects on top of BaseData's placement
 * fields. The children collection is stored as the same instance that was passed in.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal class GroupData : BaseData
{
    public Collection<ObjectId> Children;

    public GroupData(
        Rect rect, 
        Dimension mag, 
        double rotate, 
        double opacity,
        int order, 
        long createdate,
        Collection<ObjectId> children )
        : base( rect, mag, rotate, opacity, order, createdate )
    {
        Children = children;
    }
}

}
