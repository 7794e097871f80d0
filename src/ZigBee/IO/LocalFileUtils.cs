using System;
using Newtonsoft.Json;
using Shared.IO;
using ZigBee.Device;
using System.Text;

namespace ZigBee.IO
{
    /// <summary>
    /// 本地文件实用程序
    /// </summary>
    public static class LocalFileUtils
    {
        #region 设备相关
        /// <summary>
        /// 读取设备信息
        /// </summary>
        /// <returns>The equipment message.</returns>
        /// <param name="commonDevice">Common device.</param>
        public static string ReadEquipmentMessage(CommonDevice commonDevice)
        {
            // The name is the one SaveDeviceInfo gives: "Zigbee_", then the device's Type, address
            // and two-digit endpoint, each joined by "_". A DimmableLight with address "A1" and
            // endpoint 1 gives "Zigbee_DimmableLight_A1_01".
            string fileName = "Zigbee_";
            fileName += commonDevice.Type.ToString() + "_" + commonDevice.DeviceAddr + "_" + commonDevice.DeviceEpoint.ToString("00");

            byte[] bytes = FileUtils.ReadFile(fileName);
            // The stored bytes are read back as UTF-8 text.
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// 保存设备
        /// </summary>
        /// <param name="commonDevice">Common device.</param>
        /// <param name="epoint">Epoint.</param>
        public static void SaveDeviceInfo(CommonDevice commonDevice, string epoint = "")
        {
            string type = commonDevice.Type.ToString();
            string saveFileName = "Zigbee_" + type + "_" + commonDevice.DeviceAddr;

            // With an empty endpoint the name has no endpoint suffix.
            if (epoint != "")
            {
                // A one-character endpoint gets a leading zero, so "1" becomes "01" and "12" stays
                // as it is.
                saveFileName += "_" + (epoint.Length < 2 ? "0" + epoint : epoint);
            }
            // This only records the name on the device. No file is written here.
            commonDevice.SavePath = saveFileName;
            Console.WriteLine(saveFileName);

        }
        #endregion
    }
}
