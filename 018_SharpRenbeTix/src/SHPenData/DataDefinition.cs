/*
 * Root of the serializable data classes. Clone makes a deep copy by writing the whole object graph
 * through BinaryFormatter into memory and reading it back, so every reachable field must be
 * serializable or Clone throws. GetByte asks MonitorManager for the object's size. SerializeTest
 * builds one instance of each data class and clones it to check that each survives that round
 * trip.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class DataDefinition : ICloneable 
{
    #region ICloneable Members

    public object Clone()
    {
        var formatter = new BinaryFormatter();

        using ( System.IO.MemoryStream memory = new System.IO.MemoryStream() )
        {
            // Writes every object reachable from this one, so the copy shares no references with
            // the original.
            formatter.Serialize(memory, this );
            // Deserialize reads from the current position, so the stream must point back at its
            // start first.
            memory.Position = 0;

            memory.Seek( 0, System.IO.SeekOrigin.Begin );
            return formatter.Deserialize( memory );
        }
    }

    #endregion

    public virtual int GetByte()
    {
        return MonitorManager.GetObjectByte(this);
    }

    #region Serialize
    public static bool SerializeTest()
    {
        bool result = true;

        try
        {
            // Each object below is built with placeholder values and then cloned. An exception
            // from any of them skips the remaining checks, and the method returns false.
            var note = new NoteData( string.Empty, 0, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, Types.FileTypes.Swsx, string.Empty );
            note.Clone();
            var noteSetting = new NoteSetting();
            noteSetting.Clone();

            var pen = new PenSetting();
            pen.Clone();

            var page = new PageData( 0, new System.Windows.Size( 100, 200 ), new BackgroundSettingTransparent(), DateTime.UtcNow.Ticks );
            page.Clone();

            var bgWhite = new BackgroundSettingWhite();
            bgWhite.Clone();
            var bgTransParent = new BackgroundSettingTransparent();
            bgTransParent.Clone();

            var color = System.Windows.Media.Color.FromArgb( 255, 255, 255, 255 );
            var style = new List<double> { 30, 30 };
            // AddTest fills the pen with 100 strokes before cloning, so the clone also round-trips
            // StrokeData's custom serialization with ink present.
            var penData = new PenData( new Rect(), new Dimension( 1, 1 ), 0, 1, 0, DateTime.UtcNow.Ticks, Types.PenTypes.Normal, new ColorData( color ), 10, "TEST_PEN", new StrokeData(),true );
            penData.AddTest();
            penData.Clone();

            var lineData = new LineData( new Rect(), new Dimension( 1, 1 ), 0, 1, 1, DateTime.UtcNow.Ticks, new ColorData( color ), 10, Types.PointStyleTypes.Arrow1, new List<double>( style ), Types.PointStyleTypes.Arrow2 );
            lineData.Clone();
            var textData = new TextData( new Rect(), new Dimension( 1, 1 ), 0, 1, 2, DateTime.UtcNow.Ticks, "SAMPLE_FONT", 10, new ColorData( color ), false, false, false, new ColorData( System.Windows.Media.Colors.White ), Types.AlignTypes.Horizontal, "SAMPLE_TEXT" );
            textData.Clone();
            var figureData = new FigureData( new Rect(), new Dimension( 1, 1 ), 0, 1, 4, DateTime.UtcNow.Ticks, Types.FigureTypes.Circle, new ColorData( color ), new ColorData( color ), 10, new List<double>( style ), null );
            figureData.Clone();
            var groupData = new GroupData( new Rect(), new Dimension( 1, 1 ), 0, 1, 5, DateTime.UtcNow.Ticks, new System.Collections.ObjectModel.Collection<ObjectId>() );
            groupData.Clone();
        }
        catch( Exception ex )
        {
            // The failure is handed to SHPenException.Get and the test reports false instead of
            // throwing.
            SHPenException.Get( ex );
            result = false;
        }

        return result;
    }

    #endregion
}

}
