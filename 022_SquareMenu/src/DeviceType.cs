namespace SquareMenu
{
    /// <summary>
    /// The input device a square menu was opened for.
    /// </summary>
    public enum DeviceType
    {
        Mouse,
        Stylus,
        FINGER_TOUCH,
        Keyboard,
        Tablet,
        BigPad2Type,
    }
}
