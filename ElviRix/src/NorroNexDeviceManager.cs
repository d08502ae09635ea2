/*
 * Exposes static methods that return device details as strings, read from the phone's DeviceStatus
 * and DeviceExtendedProperties. The OS name is a fixed constant, and the OS version comes from
 * Environment. GetDeviceUniqueID turns the raw device ID bytes into a string of decimal digits.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Microsoft.Phone.Info;

namespace ElviRix
{
    public class NorroNexDeviceManager
    {
        #region Methods (6) 

        // Public Methods (6) 

        public static string GetDeviceFirmwareVersion()
        {
            return DeviceStatus.DeviceFirmwareVersion;
        }
        public static string GetDeviceHardwareVersion()
        {
            return DeviceStatus.DeviceHardwareVersion;
        }

        public static string GetDeviceManufacturer()
        {
            return DeviceStatus.DeviceManufacturer;
        }
        public static string GetDeviceName()
        {
            return DeviceStatus.DeviceName;
        }
        public static string GetDeviceTotalMemory()
        {
            // DeviceTotalMemory is a long, so its ToString gives plain digits.
            return DeviceStatus.DeviceTotalMemory.ToString();
        }
        public static string GetDeviceUniqueID()
        {
            // Starts empty, and if anything throws, whatever has been built so far is returned.
            string device_uid = "";
            try
            {
                byte[] uid = Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceUniqueId") as byte[];

                string _int = "";

                // If the property is absent, the as-cast gives null, the foreach throws, and the
                // catch leaves an empty string.
                foreach (byte b in uid)
                {
                    //byte轉成y十進位
                    _int = b.ToString();
                    // Each byte is left-padded to three digits so every byte takes the same width:
                    // bytes {7, 42, 255} give "007042255".
                    if (_int.Length == 1)
                        _int = "00" + _int;
                    else if (_int.Length == 2)
                        _int = "0" + _int;

                    device_uid += _int;
                }
            }
            catch (Exception ex)
            {

            }

            return device_uid;
        }

        public static string GetOS()
        {
            return "Windows_Phone";
        }

        public static string GetOSVersion()
        {
            // Appends the dotted major.minor.build.revision text of the OS version after the
            // "WindowsPhone_" prefix.
            return "WindowsPhone_" + Environment.OSVersion.Version.ToString();
        }

        #endregion Methods 
    }
}
