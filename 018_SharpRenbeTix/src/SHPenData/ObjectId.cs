/*
 * Object identifier that also records its page and object kind. One constructor generates a fresh
 * Guid, and the other parses an existing one.
 */
using System;

using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class ObjectId : ID
{
    public readonly PageId ParentId;
    public readonly ObjectTypes ObjectType;

    public ObjectId( PageId id, ObjectTypes type )
    {
        ParentId = id;
        ObjectType = type;
    }

    public ObjectId(PageId id, ObjectTypes type, string objectId)
        : base(objectId)
    {
        ParentId = id;
        ObjectType = type;
    }
}

}
