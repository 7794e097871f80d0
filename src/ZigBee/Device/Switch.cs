/*
 * A serializable light-based device whose constructor tags it as a dimmer switch.
 */
using System;
using Newtonsoft.Json.Linq;
using ZigBee.Common;

namespace ZigBee.Device
{
    [Serializable]
    public class Switch : LightBase
    {
        public Switch()
        {
            Type = DeviceType.DimmerSwitch;
        }
    }
}
