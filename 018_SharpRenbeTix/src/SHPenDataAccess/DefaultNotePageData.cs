/*
 * Groups a note identifier, its note data and its page data as three public fields with no
 * behavior.
 */
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// デフォルトの用紙情報を保持するクラスです。
    /// </summary>
    class DefaultNotePageData
    {
        public NoteId noteId;

        public NoteData noteData;

        public PageData pageData;
    }
}
