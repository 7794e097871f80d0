/*
 * Base for light devices, holding on/off, level and attribute values that start at 0, and routing
 * on/off commands to SwitchControl and status reads to ReadAttri.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using ZigBee.Common;

namespace ZigBee.Device
{
    /// <summary>
    /// 灯类设备基类
    /// </summary>
    [Serializable]
    public class LightBase : CommonDevice
    {
        public int OnOffStatus = 0;
        public int Level = 0;

        public void LightOpenOFFControl(int command)
        {
                    SwitchControl(command);
        }

        public int AttriButeData = 0;

        public void ReadOnOffStatus() { ReadAttri(Cluster_ID.Switch, AttriButeId.Switch); }
        public LightBase()
        {
        }
    }
}
