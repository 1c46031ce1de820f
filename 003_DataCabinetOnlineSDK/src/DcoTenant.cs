/*
 * Holds a tenant's contracted and used storage in bytes; both start at zero through the
 * constructor, and each setDef method resets one value back to zero.
 */
namespace DataCabinetOnlineSDK
{
    public class DcoTenant
    {
        // デフォルトの契約容量
        private const ulong DefCapacity = 0;

        // デフォルトの使用容量
        private const ulong DefUsed = 0;

        /// <summary>
        /// 契約容量(Byte数)
        /// </summary>
        public ulong Capacity { get; set; }

        /// <summary>
        /// 使用容量(Byte数)
        /// </summary>
        public ulong Used { get; set; }

        /// <summary>
        /// Both counters are reset here, so a new tenant reports 0 of 0 bytes until they are set.
        /// </summary>
        public DcoTenant()
        {
            this.setDefCapacity();
            this.setDefUsed();
        }

        public void setDefCapacity()
        {
            this.Capacity = DefCapacity;
        }

        public void setDefUsed()
        {
            this.Used = DefUsed;
        }
    }
}
