/*
 * Immutable record of one undoable operation: the owning and target ids, the operation type, the
 * values before and after, and a byte count. The constructor sets every property once, and each
 * has a private setter.
 */
using System;

using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal class UndoData
{
    public ID Owner { get; private set; }
    public ID Target { get; private set; }
    public OperationTypes.Operation Type { get; private set; }
    
    public object OldParam { get; private set; }
    public object NewParam { get; private set; }
    public int RequiredByte { get; private set; }
    public UndoData( ID owner, ID target, OperationTypes.Operation type, object oldParam, object newParam, int RequiredByte )
    {
        Owner = owner;
        Target = target;
        Type = type;
        OldParam = oldParam;
        NewParam = newParam;
        this.RequiredByte = RequiredByte;
    }
}

}
