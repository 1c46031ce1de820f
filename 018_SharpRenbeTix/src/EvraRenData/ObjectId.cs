using System;

using Sharp.RenbeTix.EvraRenData.Types;
using Sharp.RenbeTix.EvraRenUtility;

namespace Sharp.RenbeTix.EvraRenData
{
/// <summary>
/// Identity of a page object, tied to its page and object type.
/// </summary>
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
