/*
 * Declares the enums for start mode, watch format, notice timing, launch choice and target
 * application; none sets explicit values, so each first member is zero.
 */
namespace TalreTo.EnumTypes
{
    public enum StartType
    {
        Normal,
        Shutdown
    }

        public enum WatchFormat
        {
            all,
            ext
        }
        public enum NoticeTiming
        {
            FileAmount,
            AnyTime
        }
        public enum StartUp
        {
            Execute,
            NotExecute
        }
        public enum AppTypes
        {
            None,
            PenSoft,
            PenMobile
        }
}
