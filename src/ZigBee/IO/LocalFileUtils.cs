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
            // The name is "Zigbee_", then the runtime type name with "Shared." removed, then
            // address and endpoint, each joined by "_". A type Shared.X with address "A1" and
            // endpoint 1 gives "Zigbee_X_A1_1".
            string fileName = "Zigbee_";
            fileName += commonDevice.GetType().ToString().Replace("Shared.", "") + "_" + commonDevice.DeviceAddr + "_" + commonDevice.DeviceEpoint;

            byte[] dewil = FileUtils.ReadFile(fileName);
            // The stored bytes are read back as UTF-8 text.
            string str = Encoding.UTF8.GetString(dewil);
            return str;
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
