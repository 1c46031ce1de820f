/*
 * DssConfig holds one job's settings as public fields, and DssXmlConfig moves it to and from XML
 * through streams the caller supplies. XmlSerializer writes each public field as an element of the
 * same name. StreamRead leaves its reader open, but StreamWrite closes its writer.
 */
using System.Xml.Serialization;

public class DssConfig
{
    public int jobRequest;
    public string InDir;
    public string InFile;
    public string InFilename;
    public string InResDir;
    public string InResFile;
    public string InResFilename;
    public string OutDir;
    public string OutFile;
    public string OutFilename;
    public string OutResFilename;
    public string BaseDir;
    public string TempDir;
    public string workOutDir;
    public string ShareMem;
    public string EmbCreator;
    public string EmbProducer;
    public byte ModeEmbCreationDate;
    public string EmbInfoStrings;
    public int jobParam;
    public int jobResult;
    public int nextPage;
    public int totalPage;
    public int hShareMemory;
    public int pPtsParam;
    public int progressTimer;
    public int saveProgressValue;
    /// <summary>
    /// XmlSerializer requires this public parameterless constructor. Only jobRequest is set
    /// explicitly; the other strings stay null and the other numbers stay 0.
    /// </summary>
    public DssConfig()
    {
        jobRequest = 0;
    }
}

internal class DssXmlConfig
{
    public DssXmlConfig( string filename )
    {
        configFile = filename;
    }
    public DssConfig StreamRead( System.IO.StreamReader sr )
    {
        XmlSerializer xszr = new XmlSerializer( typeof( DssConfig ) );
        DssConfig conf;
        // The cast expects a DssConfig root element. XML that does not match makes Deserialize
        // throw InvalidOperationException.
        conf = (DssConfig)xszr.Deserialize( sr );

        return conf;
    }
    public void StreamWrite( System.IO.StreamWriter sw, DssConfig conf )
    {
        XmlSerializer xszr = new XmlSerializer( typeof( DssConfig ) );
        xszr.Serialize( sw, conf );
        // Closing the writer also closes its underlying stream, so the caller cannot write to it
        // after this call.
        sw.Close();
    }

    private string configFile;
}
