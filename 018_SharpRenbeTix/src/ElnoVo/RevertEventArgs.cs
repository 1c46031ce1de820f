/*
 * Event data that pairs an item ID with the SHPenException revert type for it, both set by the
 * constructor.
 */
using System;
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.ElnoVo
{
    internal class RevertEventArgs : EventArgs
    {
        public ID Target;
        public SHPenException.RevertType TargetType;
        public RevertEventArgs(ID id, SHPenException.RevertType type)
        {
            Target = id;
            TargetType = type;
        }
    }
}
