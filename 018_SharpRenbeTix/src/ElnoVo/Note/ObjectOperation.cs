using System.Collections.ObjectModel;
using System.Linq;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    /// <summary>
    /// <para>Operated object information</para> 
    ///</summary>
    public class ObjectInfoData
    {
        /// <summary>Object id:id</summary>
        public SHPenData.ObjectId Id;

        /// <summary>Bitmap manipulated object</summary>
        public System.Windows.Media.Imaging.BitmapSource OriginalImage;

        /// <summary>Position and size
        /// <para>After manipulation of an object:objectRect</para></summary>
        public System.Windows.Rect Rectangle;

        /// <summary>Expansion and contraction rate (horizontal):scaleX</summary>
        public double ScaleX;

        /// <summary>Expansion and contraction rate (longitudinal direction):scaleY</summary>
        public double ScaleY;

        /// <summary>Rotation angle in manipulation:rotate</summary>
        public double Rotate;

        /// <summary>Order in manipulation
        /// <para>Order stored in NoteManager</para></summary>
        internal int Order;
    }


    /// <summary>
    /// <para>Operated object information</para> 
    ///</summary>
    public class OperationObjects : Collection<ObjectInfoData>
    {
        /// <summary>Constructor</summary>
        public OperationObjects()
        {
        }

        /// <summary>Constructor</summary>
        public OperationObjects(System.Collections.Generic.IList<ObjectInfoData> list)
            : base(list)
        {
        }

        /// <summary>Is there the specified object.</summary>
        /// <param name="id">Object id</param>
        /// <returns>true:exists, false:not exists</returns>
        public bool ContainsObject(SHPenData.ObjectId id)
        {
            if (id == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            // Matching uses the == operator on ObjectId.
            return Items.Any(x => x.Id == id);
        }

        /// <summary>Gets ObjectIds.</summary>
        /// <returns>ObjectIds</returns>
        public Collection<SHPenData.ObjectId> GetObjectIds()
        {
            return new Collection<SHPenData.ObjectId>((from X in Items select X.Id).ToList());
        }

        /// <summary>Sort by the order by OrderObjectInfos ObjectOrder members.</summary>
        /// <returns>Sorted list</returns>
        public System.Collections.Generic.IList<ObjectInfoData> SortedObjectOrder()
        {
            // Returns a new list ordered by Order, ascending, so the collection itself stays
            // unsorted. OrderBy is stable, so entries with equal Order keep their original
            // sequence.
            return (from x in this orderby x.Order select x).ToList();
        }
    }
}
