/*
 * Internal contract for update notices, an update-holding flag and a provisional reorder query by
 * index.
 */
using Sharp.RenbeTix.SHPenDataAccess;

namespace Sharp.RenbeTix.SHPenControl
{
    internal interface INoteOperator
    {
        void NoticeUpdate(bool isUndoable);
        bool HoldingUpdate { get; set; }

        RequestQuery ProvisionalReorder(int index);
    }
}
