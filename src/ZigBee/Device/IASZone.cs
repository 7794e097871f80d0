/*
 * Stores an IAS zone device's zone type and two alarm values starting at 0; construction sets Type
 * to IASZone.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using ZigBee.Common;

namespace ZigBee.Device
{
    /// <summary>
    /// 通用IAS区域类
    /// </summary>
    [Serializable]
    public class IASZone : CommonDevice
    {
        public IASZone() : base() { this.Type = DeviceType.IASZone; }


        public string ZoneType;
        public int Alarm1 = 0;
        public int Alarm2 = 0;
    }
}
