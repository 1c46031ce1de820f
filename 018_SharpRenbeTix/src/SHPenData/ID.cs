/*
 * Identifier that wraps a Guid, either freshly generated or parsed from a string. Equality
 * compares the Guids through their string forms, and the hash uses the Guid's own hash, so ids
 * with the same Guid are equal and hash alike.
 */
using System;
using System.Collections.Generic;

using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class ID : DataDefinition , IEqualityComparer<ID>
{
    public readonly Guid Value;

    public ID()
    {
        Value = CreateNewId();
    }
    public ID( string id )
    {
        // The Guid constructor throws for null or for text that is not in a Guid format.
        Value = new Guid( id );
    }

#region PRIVATE_METHODS

    private Guid CreateNewId()
    {
        return Guid.NewGuid();
    }

#endregion

#region IEqualityComparer<ID> Members

    public bool Equals( ID x, ID y )
    {
        return x.Value.ToString().Equals( y.Value.ToString() );
    }

    public int GetHashCode(ID obj)
    {
        return obj.Value.GetHashCode();
    }

    public override int GetHashCode()
    {
        return Value.GetHashCode();
    }
    public override bool Equals(object obj)
	{
		ID id = obj as ID;
		if( id != null )
		{
			return Value.ToString().Equals( id.Value.ToString() );
		}

		return false;
	}

#endregion
}

}
