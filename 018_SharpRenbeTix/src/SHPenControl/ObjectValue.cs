/*
 * Holds one node of a page's object tree. A leaf carries its converted Data, and a group node
 * carries its children in Group. The recursive methods walk that tree to find the lowest drawing
 * order, to collect the ids, and to count the non-group nodes and the image nodes.
 */
using System.Collections.ObjectModel;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenControl
{
    [System.Serializable]
    internal class ObjectValue : System.ICloneable
    {
        public ObjectId ID;
        public BaseData Data;
        public Collection<ObjectValue> Group;

        public ObjectValue()
        {
            Group = new Collection<ObjectValue>();
        }

        /// <summary>順序の最小値を取得する</summary>
        public int GetMinOrder()
        {
            // A node with Data reports its own Order and does not look at its children.
            if (Data != null)
            {
                return Data.Order;
            }

            int minOrder;
            // With no Data and an empty Group the result stays int.MaxValue, so such a node sorts
            // after every node that has an order.
            int retOrder = int.MaxValue;

            foreach (ObjectValue retSketch in Group)
            {
                minOrder = retSketch.GetMinOrder();

                if (minOrder < retOrder)
                {
                    retOrder = minOrder;
                }
            }

            return retOrder;
        }

        /// <summary>ObjectIDを取得</summary>
        public void GetObjectIds(ref Collection<ObjectId> result)
        {
            // Children are added before this node's own ID. For a group holding a and b, the
            // result gains a, then b, then the group's id.
            foreach(ObjectValue retSketch in Group)
            {
                retSketch.GetObjectIds(ref result);
            }

            result.Add(ID);
        }

        /// <summary>グループ変換時の対象子供数。グループ自身は含まない</summary>
        public int GetChildCountWithoutGroup()
        {
            int count = 0;
            foreach (ObjectValue retSketch in Group)
            {
                count += retSketch.GetChildCountWithoutGroup();
            }

            // The group node itself is not counted. A group holding two strokes and a nested group
            // with one image gives 1 + 1 + 1 = 3.
            if (ID.ObjectType != ObjectTypes.Group)
            {
                ++count;
            }

            return count;
        }

        /// <summary>イメージの子供数取得</summary>
        public int GetImageChildCount()
        {
            int count = 0;
            foreach (ObjectValue retSketch in Group)
            {
                count += retSketch.GetImageChildCount();
            }

            if (ID.ObjectType == ObjectTypes.Image)
            {
                ++count;
            }

            return count;
        }

        #region ICloneable メンバ

        /// <summary>
        /// A deep copy of the whole tree; it throws if ID is null.
        /// </summary>
        public object Clone()
        {
            ObjectValue clone = new ObjectValue();
            clone.ID = this.ID.Clone() as ObjectId;
            clone.Data = (this.Data != null) ? this.Data.Clone() as BaseData : null;

            foreach (ObjectValue groupObject in this.Group)
            {
                // Each child is cloned through this same method, so the new tree is built from its
                // own ObjectValue nodes.
                clone.Group.Add(groupObject.Clone() as ObjectValue);
            }

            return clone;
        }

        #endregion
    }
}
