namespace PenSoft
{
    /// <summary>
    /// Ids under which the square menus are kept: 0 is the finger (the pen id a touch without an
    /// identified pen gets), 1 to 4 the pens of a BigPad2 panel.
    /// </summary>
    public enum StylusDeviceId
    {
        FINGER = 0,
        BigPad2_01 = 1,
        BigPad2_02 = 2,
        BigPad2_03 = 3,
        BigPad2_04 = 4
    }

    public static class StylusDeviceIdExtensions
    {
        /// <summary>The id as the square menu list keys it.</summary>
        public static int DeviceId(this StylusDeviceId stylusDeviceId)
        {
            return (int)stylusDeviceId;
        }
    }
}
