using System.Runtime.CompilerServices;

// The tests reach the dialogs' internal rules (request thread, settings).
[assembly: InternalsVisibleTo("GallaVan.Tests")]
