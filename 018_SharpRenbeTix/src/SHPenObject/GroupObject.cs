/*
 * Keeps a group's list of member object IDs and turns the group's placement values plus that list
 * into a GroupData. The list starts empty when the group is built from an ObjectDetail, or comes
 * from the GroupData it is built from. Add and Remove keep the list free of duplicates, and
 * GetData packs the current list with the inherited rectangle, scale, rotation, opacity, order and
 * creation date.
 */
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using System;
using System.Collections.ObjectModel;

namespace Sharp.RenbeTix.SHPenObject
{
    internal class GroupObject : BaseObject
    {
        // === フィールド ===
        private Collection<ObjectId> children;

        // === コンストラクタ ===
        public GroupObject(DataConnection connection, ObjectId id, ObjectDetail item)
            : base(connection, id, item)
        {
            // A group read from an ObjectDetail starts with no members; they are filled in later
            // through Add.
            this.children = new Collection<ObjectId>();
        }

        public GroupObject(DataConnection connection, PageId parent, GroupData data, ObjectId id = null)
            : base(connection, parent, data, ObjectTypes.Group, id)
        {
            // Collection<T>(IList<T>) wraps the given list rather than copying it, so Add and
            // Remove here also change data.Children, and a null Children throws
            // ArgumentNullException.
            this.children = new Collection<ObjectId>(data.Children);
        }

        // === プロパティ ===
        /// <summary>
        /// このグループノードが含んでいるオブジェクト一覧（写像）を取得します
        /// </summary>
        public Collection<ObjectId> Children
        {
            // Returns the live collection, so callers that change it directly skip the duplicate
            // check in Add.
            get { return this.children; }
        }

        // === メソッド ===
        /// <summary>
        /// 指定オブジェクトを追加します
        /// </summary>
        /// <param name="addId">追加オブジェクトのID</param>
        public void Add(ObjectId addId)
        {
            // Membership uses the collection's equality test on ObjectId, so adding an ID already
            // present does nothing.
            if (!this.children.Contains(addId))
            {
                this.children.Add(addId);
            }
        }

        /// <summary>
        /// 指定オブジェクトを削除します
        /// </summary>
        /// <param name="addId">削除オブジェクトのID</param>
        public void Remove(ObjectId addId)
        {
            // The Contains check means removing an absent ID is a quiet no-op.
            if (this.children.Contains(addId))
            {
                this.children.Remove(addId);
            }
        }

        /// <summary>
        /// グループに付随する情報を取得する
        /// </summary>
        /// <param name="isReference">参照のみのデータか否か</param>
        /// <returns></returns>
        public override BaseData GetData(bool isReference = true)
        {
            // The Children collection itself is passed, not a snapshot taken at this moment.
            BaseData groupData = new GroupData(
                this.ObjectRect,
                this.Magnification,
                this.Rotation,
                this.Opacity,
                this.Order,
                this.CreateDate,
                this.Children);

            return groupData;
        }
    }
}
