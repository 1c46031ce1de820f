namespace Libraries.UI.Framework
{
    /// <summary>
    /// Menu size (1, 2 or 3) given by the pen program with -scale; the mail views scale by it.
    /// </summary>
    public static class DpiChangeProtector
    {
        public static double MenuSize = 1;
    }
}
