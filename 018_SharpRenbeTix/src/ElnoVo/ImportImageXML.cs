/*
 * Parses an XML file that says how images received by drag-and-drop import are handled, and fills
 * in a paste mode, an alignment and a list of notes with image and delete paths. Parse checks that
 * the file exists and resets the note list, then loadXml opens an XmlReader and parseXml walks it
 * node by node, with parseElement sending start elements to the tag handlers. An Images element
 * sets Paste and Align from its attributes, a Note element opens a new ImportNote, and Image and
 * delete elements add their path to the newest note. Paste and Align keep their values between
 * Parse calls, because only Note is reset.
 */
using System.Xml;
using System.IO;
using System.Linq;
using Sharp.RenbeTix.SHPenData.Types;
using System.Collections.Generic;


namespace Sharp.RenbeTix.ElnoVo
{
    /// <summary>
    /// D&Dインポートで画像を受け取った時の動作を決めるXMLファイルの解析
    /// </summary>
    public class ImportImageXML
	{
        /// <summary>
        /// One entry per Note element, collecting the path attributes of the Image and delete
        /// elements that follow it.
        /// </summary>
        public class ImportNote
        {
            public List<string> ImageFiles;
            public List<string> DeleteFiles;
            /// <summary>
            /// Both lists start empty, so the tag handlers can add to them without null checks.
            /// </summary>
            internal ImportNote()
            {
                ImageFiles = new List<string>();
                DeleteFiles = new List<string>();
            }
        }
        public ImportImageXMLTypes.Paste Paste;
        public ImportImageXMLTypes.Align Align;
        public List<ImportNote> Note;

        /// <summary>
        /// Note stays null until Parse finds the file, so a caller that reads it before then must
        /// allow for null.
        /// </summary>
        internal ImportImageXML()
        {
            Align = ImportImageXMLTypes.Align.Center;
            Paste = ImportImageXMLTypes.Paste.BackGround;
            Note = null;
        }

        /// <summary>
        /// Returns false without touching Note when the file is missing; otherwise returns
        /// loadXml's result. Malformed XML makes XmlReader throw, and nothing here catches it.
        /// </summary>
        internal bool Parse(string xmlFile)
        {
            bool ret = false;
            if (File.Exists(xmlFile) == true)
            {
                if (Note == null)
                {
                    Note = new List<ImportNote>();
                }
                else
                {
                    // Clearing makes a second parse start with no notes, while Paste and Align
                    // keep the last values read.
                    Note.Clear();
                }
                ret = loadXml(xmlFile);
            }
            return ret;
        }

        #region XmlParser routine
        /// <summary>
        /// Load an XML file and parse it.
        /// </summary>
        /// <param name="xmlFile">The file to be parsed.</param>
        private bool loadXml(string xmlFile)
        {
            bool ret = false;

            using (XmlReader reader = XmlReader.Create(xmlFile))
            {
                ret = parseXml(reader);
                reader.Close();
            }
            return ret;
        }
        /// <summary>
        /// Call by loadXml() to parse the reader stream.
        /// </summary>
        protected bool parseXml(XmlReader reader)
        {
            // Stops at the first handler that returns false; the handlers shown all return true,
            // so the whole document is read.
            while (reader.Read())
            {
                if (parseElement(reader) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Called by parseXml() to parse reader's current node.
        /// </summary>
        private bool parseElement(XmlReader reader)
        {
            switch (reader.NodeType)
            {
            case XmlNodeType.Element:
                return parseStartElement(reader);

            case XmlNodeType.EndElement:
                return parseEndElement(reader);

            case XmlNodeType.Text:
                return parseText(reader);

            default:
                // Whitespace, Comment, XmlDeclaration,ProcessingInstruction, etc...
                return true;
            }
        }


        /// <summary>
        /// Called by parseElement(), when the node type is an element.
        /// </summary>
        private bool parseStartElement(XmlReader reader)
        {
            // Which tags are recognised depends on attributes: <Image path="a.png"/> is handled
            // but a bare <Image> is skipped, and <Note> is handled only when it has no attributes.
            if (reader.HasAttributes)
            {
                switch (reader.LocalName)
                {
                // Matches on LocalName, so a namespace prefix is ignored, and the comparison is
                // case-sensitive, so "Delete" is not matched.
                case "Images":
                    parseImagesTag(reader);
                    break;
                case "Image":
                    parseImageTag(reader);
                    break;
                case "delete":
                    parseDeleteTag(reader);
                    break;
                }
            }
            else
            {
                switch (reader.LocalName)
                {
                case "Note":
                    parseNoteTag(reader);
                    break;
                }
                
            }
            return true;
        }

        /// <summary>
        /// Call by parseElement() when the node type is "Element End".
        /// </summary>
        private bool parseEndElement(XmlReader reader)
        {
            return true;
        }

        private bool parseText(XmlReader reader)
        {
            return true;
        }

        private void parseImagesTag(XmlReader reader)
        {
            // Read any additional attributes
            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);

                // Attribute names are matched on Name, which includes any prefix, so "x:paste" is
                // not recognised.
                switch (reader.Name)
                {
                case "paste":
                    Paste = convertToPasteType(reader.Value);
                    break;
                case "align":
                    Align = convertToAlignType(reader.Value);
                    break;
                }
            }
            // Move the reader back to the element node.
            reader.MoveToElement();
        }

        private void parseNoteTag(XmlReader reader)
        {
            Note.Add(new ImportNote());
        }

        private void parseImageTag(XmlReader reader)
        {
			// An Image that comes before any Note is dropped.
			if( Note != null && Note.Count != 0)
			{
				// Paths go to the newest note: <Note><Image path="a"/></Note><Note><delete
				// path="b"/></Note> gives note 1 ImageFiles [a] and note 2 DeleteFiles [b].
				ImportNote note= Note.Last();
				for (int i = 0; i < reader.AttributeCount; i++)
				{
					reader.MoveToAttribute(i);
					switch (reader.Name)
					{
					case "path":
						note.ImageFiles.Add(reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
        }

        private void parseDeleteTag(XmlReader reader)
        {
			if( Note != null && Note.Count != 0)
			{
				ImportNote note= Note.Last();
				for (int i = 0; i < reader.AttributeCount; i++)
				{
					reader.MoveToAttribute(i);
					switch (reader.Name)
					{
					case "path":
						note.DeleteFiles.Add(reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
        }

        private ImportImageXMLTypes.Paste convertToPasteType(string paste)
        {
            // Only the exact "background" gives BackGround; "object", a case variant such as
            // "Background", or any other value gives ImageObject.
            switch(paste)
            {
            case "background":
                return ImportImageXMLTypes.Paste.BackGround;
            case "object":
            default:
                return ImportImageXMLTypes.Paste.ImageObject;
            }
        }
        private ImportImageXMLTypes.Align convertToAlignType(string align)
        {
            // An unknown value falls back to Center, which is also the constructor's default.
            switch(align)
            {
            case "full":
                return ImportImageXMLTypes.Align.Full;
            case "image":
                return ImportImageXMLTypes.Align.Image;
            case "tiled":
                return ImportImageXMLTypes.Align.Tiled;
            case "vertical":
                return ImportImageXMLTypes.Align.Vertical;
            case "horizontal":
                return ImportImageXMLTypes.Align.Horizontal;
            default:
                return ImportImageXMLTypes.Align.Center;
            }
        }

        #endregion
    }
}
