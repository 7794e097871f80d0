using System;
using Newtonsoft.Json;
using ZigBee.Common;
using ZigBee.IO;
using Newtonsoft.Json.Linq;



namespace ZigBee.Device
{
    [Serializable]
    public class CurtainBase : CommonDevice
    {

        /// <summary>
        /// This sends one command on cluster 258 to this device's endpoint. Nothing is sent when
        /// Gateway is null, and no reply is awaited.
        /// </summary>
        public void CurtainUpDownStopControl(int command)
        {
            JObject json = new JObject();
            json.Add("DeviceAddr", DeviceAddr);
            json.Add("Epoint", DeviceEpoint);
            json.Add("Cluster_ID", (int)Cluster_ID.WindowCovering);
            json.Add("Command", command);
            json.Add("SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK);
            Gateway?.Send("DeviceControl", SecuritySet.Encryption(json.ToString()), 0);

            Console.WriteLine("CurtainOpenControl_发送数据_" + json.ToString() + "_" + Gateway?.getGatewayBaseInfo?.gwID + DateTime.Now);

        }

        public void ReadWcdType()
        {
            // The read request only goes out here. Its result arrives through the gateway's own
            // handlers.
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.WindowCoveringType);

        }
    }
}
