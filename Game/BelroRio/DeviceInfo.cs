namespace BelroRio
{
    /// <summary>
    /// 设备信息
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Only this assembly can create an instance, because the constructor is private; this is
        /// the one internal factory, and it returns an object with every property unset.
        /// </summary>
        internal static DeviceInfo GetDeviceInfo()
        {
            return new DeviceInfo();
        }
        private DeviceInfo()
        { }

        /// <summary>
        /// Gets 设备厂商
        /// </summary>
        public string DeviceManufacturer
        {
            get;
            set;
        }

        /// <summary>
        /// Gets 设备型号
        /// </summary>
        public string DeviceName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets 设备内存大小
        /// </summary>
        public long DeviceTotalMemory
        {
            get;
            set;
        }
        /// <summary>
        /// Gets 设置操作系统版本信息
        /// </summary>
        public string OSVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Gets 设备当前App版本信息
        /// </summary>
        public string AppVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Gets 设备唯一标识
        /// </summary>
        public string DeviceUniqueId
        {
            get;
            set;
        }
        /// <summary>
        /// Returns DeviceName, which is null until something sets it, so formatting an instance can
        /// yield null.
        /// </summary>
        public override string ToString()
        {
            return this.DeviceName;
        }
    }
}
