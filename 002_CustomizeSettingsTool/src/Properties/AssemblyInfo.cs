using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CustomizeSettingsTool.Tests")]
