/*
 * Ink stroke collection that can pass through .NET binary serialization. GetObjectData saves the
 * strokes with StrokeCollection.Save into a MemoryStream stored under the key "StrokeData". The
 * serialization constructor reads that stream back into strokes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Ink;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class StrokeData : StrokeCollection , ISerializable
{
    private const string name = "StrokeData";

    public StrokeData()
    {
    }

    public StrokeData( IEnumerable<Stroke> strokes )
    : base( strokes )
    {
    }

    public StrokeData( Stream stream )
        : base( stream )
    {
    }

    /// <summary>
    /// Null info raises SHPenException with the Parameter error. Otherwise the decoded strokes are
    /// loaded into a temporary collection and then all added to this one.
    /// </summary>
    protected StrokeData( SerializationInfo info, StreamingContext context )
    {
        if( info == null ) 
            throw new SHPenException( SHPenException.Errors.Parameter );

        var stroke = default( StrokeData );
        using( var stream = (MemoryStream)info.GetValue( name, typeof( MemoryStream ) ) )
        {
            stroke = new StrokeData( stream );
        }

        this.Add( stroke );
    }

    [SecurityPermission( SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter )]
    public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        if( info == null )
            throw new SHPenException( SHPenException.Errors.Parameter );

        var stream = new MemoryStream();
        this.Save( stream );
        // Rewound so the stored stream starts at the saved strokes; the stream constructor reads
        // from the current position when it is loaded back.
        stream.Position = 0;
        info.AddValue( name, stream );
    }
}

}
