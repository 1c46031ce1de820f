using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ConfigureTouchPanels.Tests")]
