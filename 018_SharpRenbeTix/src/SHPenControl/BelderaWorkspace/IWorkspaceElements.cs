using System.Xml;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace
{
	//
	// 概要:
	//     Represents the console for debug. This delegate is invoked by warning from
	//     this library. The argument is the warning message.
	internal delegate void Console(string message);

	//
	// 概要:
	//     Represents the method that is called after parsing XML. The argument is implementation
	//     of IWorkspaceElements.
	internal delegate void FindWorkSpaceElement(IWorkspaceElements element);

	//
	// 概要:
	//     Represents the method that is called after creating each element. The argument
	//     is implementation of IWorkspaceElements.
	internal delegate void LoadWorkSpaceElement(IWorkspaceElements element);

	//
	// 概要:
	//     Represents the method that is called after loading all elements.
	internal delegate void LoadXmlComplete();

	//
	// 概要:
	//     Interface to annotate tags of Beldera Workspace.
	internal interface IWorkspaceElements
	{
		//
		// 概要:
		//     Initialize directory path for working. Directories such as sheet, background,
		//     and page, are created by that path under this path if not exist.
		string BaseDirectory { get; set; }
		//
		// 概要:
		//     Initialize xml file for load.
		string XmlFile { set; }
		//
		// 概要:
		//     Gets tag of "workspace" element.
		Workspace Workspace { get; }
		//
		// 概要:
		//     Gets tag of "sheet" element.
		Sheet Sheet { get; }
		//
		// 概要:
		//     Sets delegate that called after parsing xml file.
		FindWorkSpaceElement OnFindItem { set; }
		//
		// 概要:
		//     Sets delegate that called after creating object from tag element.
		LoadWorkSpaceElement OnLoadItem { set; }
		//
		// 概要:
		//     Sets delegate that called after loading all elements.
		LoadXmlComplete OnLoadComplete { set; }
		//
		// 概要:
		//     Sets and gets console for debug.
		Console DebugConsole { get; set; }
		//
		// 概要:
		//     Gets parent element object that this object contains. If nothing contain, isn't
		//     have parent. Equals to null.
		IWorkspaceElements Parent { get; }

		//
		// 概要:
		//     Read xml file specified path by XmlFile property.
		void loadXml();
		//
		// 概要:
		//     Read XML with System.Xml.XmlReader. This method may call by loading xml from
		//     other completion.
		// Parameters:
		//   reader:
		//     Reader for XML file, string, or other.
		void loadXml(XmlReader reader);
	}
}
