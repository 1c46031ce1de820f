/*
 * Page identifier that also keeps the id of its parent note.
 */
using System;
using System.Collections.Generic;

using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class PageId : ID , IEqualityComparer<PageId>
{
    public readonly NoteId ParentId;

    internal PageId() { }

    public PageId( NoteId id )
    {
        ParentId = id;
    }

    public PageId(NoteId id, string pageId)
        : base(pageId)
    {
        ParentId = id;
    }

#region IEqualityComparer<PageId> Members

    /// <summary>
    /// This comparer counts two page ids as equal only when both the parent note Guids and their
    /// own Guids match, and both ids and their parents must be non-null. The hash uses only the
    /// page's own Guid, which stays consistent because equal pairs share it.
    /// </summary>
    public bool Equals( PageId x, PageId y )
    {
        return ( x.ParentId.Value.ToString().Equals( y.ParentId.Value.ToString() ) &&
            x.Value.ToString().Equals( y.Value.ToString() ) );
    }

    public int GetHashCode( PageId obj )
    {
        return obj.Value.GetHashCode();
    }

#endregion
}

}
