using System.Reflection;

[assembly: AssemblyTitle("Sharp.JALMETRA.SoftDSS")]
// SoftDSS.makeVersionInfo compares the first two fields of this file version with the engine's
// component versions.
[assembly: AssemblyVersion("11.0.0.0")]
[assembly: AssemblyFileVersion("11.0.0.0")]
