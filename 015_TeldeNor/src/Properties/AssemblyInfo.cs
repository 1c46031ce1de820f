using System.Runtime.CompilerServices;

// The tests reach the internal Settings reader.
[assembly: InternalsVisibleTo("TeldeNor.Tests")]
