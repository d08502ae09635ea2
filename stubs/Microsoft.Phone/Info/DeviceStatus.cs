// Stand-in for the phone platform's Microsoft.Phone.Info: device facts, read from this machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        public static string DeviceName { get { return Environment.MachineName; } }

        public static string DeviceManufacturer { get { return ReadDmi("sys_vendor"); } }

        public static string DeviceHardwareVersion { get { return ReadDmi("product_name"); } }

        public static string DeviceFirmwareVersion { get { return Environment.OSVersion.VersionString; } }

        public static long DeviceTotalMemory { get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; } }

        static string ReadDmi(string name)
        {
            try { return File.ReadAllText("/sys/class/dmi/id/" + name).Trim(); }
            catch (Exception) { return "Unknown"; }
        }
    }

    public static class DeviceExtendedProperties
    {
        /// <summary>DeviceUniqueId is a 20-byte hash of this machine's id, as the phone gives 20 bytes.</summary>
        public static object GetValue(string propertyName)
        {
            // Only DeviceUniqueId is answered here, and any other name throws; the phone's
            // GetValue also answers names such as DeviceName and DeviceManufacturer.
            if (propertyName != "DeviceUniqueId")
                throw new ArgumentOutOfRangeException("propertyName");
            string id = Environment.MachineName;
            try { id = File.ReadAllText("/etc/machine-id").Trim(); } catch (Exception) { }
            return SHA1.HashData(Encoding.UTF8.GetBytes(id));
        }
    }
}
