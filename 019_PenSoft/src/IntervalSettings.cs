namespace PenSoft
{
    /// <summary>
    /// Structure that contain interval settings
    /// </summary>
    public class IntervalSettings
    {
        /// <summary>
        /// getset the dynamicinterval
        /// </summary>
        private int _dynamicinterval;
        /// <summary>
        /// Plain holder for two interval values; the class applies no range or unit check, so
        /// callers must validate what they store.
        /// </summary>
        public int dynamicinterval
        {
            get { return _dynamicinterval; }
            set { _dynamicinterval = value; }
        }

        /// <summary>
        /// getset the staticinterval
        /// </summary>
        private int _staticinterval;
        public int staticinterval
        {
            get { return _staticinterval; }
            set { _staticinterval = value; }
        }
    }
}
