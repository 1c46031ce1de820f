/*
 * Point list of one pen stroke: a StylusPointCollection that data contract serialization writes as
 * a collection of Point items, built either empty or from another StylusPointCollection.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Runtime.Serialization;
using Sharp.RenbeTix.ElnoVo;



namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem
{
    /// <summary>
    /// ストロークの点列
    /// </summary>
    [KnownType(typeof(StrokeElement))]
    [CollectionDataContract(Namespace = "", ItemName = "Point", IsReference = false)]
    class StrokeElement : StylusPointCollection

    {
        /// <summary>コンストラクタ</summary>
        public StrokeElement()
        {

        }
        public StrokeElement(StylusPointCollection stylusPointCollection)
            : base(stylusPointCollection)
        {
        }


    }
}
