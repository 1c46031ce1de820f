/*
 * Pairs one NoteData with its pages. The constructor copies the given pages into a new collection
 * sorted by PageData.PageIndex, so PageDatas is in page-index order whatever order the caller
 * built them in.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.SHPenControl
{
    [Serializable]
    internal class NoteDataObject
    {
        private NoteData noteData;
        private Collection<PageDataObject> pageDataObjects;

        public NoteData NoteData { get { return this.noteData; } }
        public Collection<PageDataObject> PageDatas { get { return this.pageDataObjects; } }

        public NoteDataObject(NoteData noteData, Collection<PageDataObject> pageDataObject)
        {
            this.noteData = noteData;
            this.pageDataObjects = new Collection<PageDataObject>(
                pageDataObject.OrderBy(x => x.PageData.PageIndex).ToList());
        }
    }
}
