/*
 * Records where a search match was found. An object result fills the note, page and object ids,
 * while a note result fills only the note id. The constructors set the ids once, and the
 * properties expose them read-only.
 */
using System;
using System.Windows;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenControl;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    public class SearchResultData
    {
        private SHPenData.NoteId noteId;
        /// <summary>Note id:noteId</summary>
        public SHPenData.NoteId NoteId { get { return noteId; } }
        private SHPenData.PageId pageId;
        /// <summary>Page id:pageId</summary>
        public SHPenData.PageId PageId { get { return pageId; } }
        private SHPenData.ObjectId objectId;
        /// <summary>Object id:objectId</summary>
        public SHPenData.ObjectId ObjectId { get { return objectId; } }

        /// <summary>SearchResultData of object constructor. </summary>
        /// <param name="resultObjectId">ObjectId</param>
        public SearchResultData(SHPenData.ObjectId resultObjectId)
        {
            if (resultObjectId == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            // The note and page ids come from walking up the object id's parents: from object to
            // page, then from page to note.
            noteId = resultObjectId.ParentId.ParentId;
            pageId = resultObjectId.ParentId;
            objectId = resultObjectId;
        }

        /// <summary>SearchResultData of note constructor. </summary>
        /// <param name="id">NoteId</param>
        public SearchResultData(SHPenData.NoteId id)
        {
            if (id == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            noteId = id;
            // For a note-only result, the page and object ids stay null.
            pageId = null;
            objectId = null;
        }

    }

}
