using System;
using System.Collections.ObjectModel;
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// A page with its objects, detached from the note: what a page copy, the clipboard and an
    /// imported file hand on. Serializable so the clipboard can carry it.
    /// </summary>
    [Serializable]
    internal class PageDataObject
    {
        /// <summary>The page the data was copied from (null for an imported page).</summary>
        public PageId PageId;
        public PageData PageData;
        public Collection<ObjectValue> Objects;

        public PageDataObject()
        {
            Objects = new Collection<ObjectValue>();
        }
    }
}
