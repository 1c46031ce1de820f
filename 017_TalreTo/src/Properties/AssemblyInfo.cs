using System.Runtime.CompilerServices;

// The tests reach TalreToSetup.Setting(path) and MakeFileList.WriteXML.
[assembly: InternalsVisibleTo("TalreTo.Tests")]
