using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ElnoVo.Tests")]
