using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SHPenSoftware.Tests")]
