namespace GallaVan.Common
{
    /// <summary>
    /// Debug output of the dialogs; compiled in for debug builds only.
    /// </summary>
    internal static class Debug
    {
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ErrorLog(string message)
        {
            System.Diagnostics.Debug.WriteLine(message, "Error");
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void WriteLine(string format, params object[] args)
        {
            System.Diagnostics.Debug.WriteLine(string.Format(format, args));
        }
    }
}
