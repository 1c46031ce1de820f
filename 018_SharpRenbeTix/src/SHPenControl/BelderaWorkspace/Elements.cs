/*
 * Holds the keyed collections of sheet objects and groups, and the key type used to refer to
 * either one. Objects and Groups are dictionaries from an integer id to the element, named for
 * data contract serialization. ElementKey stores both ids in one value. A nonzero ObjectId means
 * an object, so an object with id 0 cannot be referred to through a key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace
{
    /// <summary>シート上の描画要素（オブジェクトID → 要素）</summary>
    [CollectionDataContract(Namespace = "", ItemName = "Object", KeyName = "Id", ValueName = "Element")]
    internal class Objects : Dictionary<int, SheetElement>
    {
    }

    /// <summary>シート上のグループ（グループID → グループ）</summary>
    [CollectionDataContract(Namespace = "", ItemName = "Group", KeyName = "Id", ValueName = "Element")]
    internal class Groups : Dictionary<int, Group>
    {
    }

    /// <summary>
    /// 描画順やグループの子を指すキー。ObjectId が 0 でなければオブジェクト、そうでなければ GroupId のグループ。
    /// </summary>
    [DataContract(Namespace = "")]
    internal struct ElementKey : IEquatable<ElementKey>
    {
        /// <summary>
        /// Zero here makes the key point to the group in GroupId. This matches how Group writes its
        /// children.
        /// </summary>
        [DataMember]
        public int ObjectId { get; private set; }
        [DataMember]
        public int GroupId { get; private set; }

        public ElementKey(int objectId, int groupId) : this()
        {
            ObjectId = objectId;
            GroupId = groupId;
        }

        /// <summary>
        /// Both fields are compared, so (0,5) and (5,0) are different keys even though each names
        /// id 5.
        /// </summary>
        public bool Equals(ElementKey other)
        {
            return ObjectId == other.ObjectId && GroupId == other.GroupId;
        }

        public override bool Equals(object obj)
        {
            return obj is ElementKey && Equals((ElementKey)obj);
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR. Key (2,0) hashes to 794 and key (0,5) to 5.
            return ObjectId * 397 ^ GroupId;
        }
    }
}
