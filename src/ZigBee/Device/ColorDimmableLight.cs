/*
 * Sends level-control requests for one light endpoint through its gateway. Each send method builds
 * a JSON object holding the device address, endpoint, the LevelControl cluster, a command number
 * and a send mode, and most of them nest a Data object of arguments. The serialized text is passed
 * through SecuritySet.Encryption and sent on the "DeviceControl" topic, and the unencrypted JSON
 * is then written to the console. Nothing is sent when Gateway is null. No state is kept between
 * calls, so the methods can run in any order.
 */
using Newtonsoft.Json.Linq;
using System;
using ZigBee.Common;

namespace ZigBee.Device
{
    [Serializable]
    public class ColorDimmableLight : LightBase
    {
        public string ColorCapabilities;
        public ColorDimmableLight() : base()
        {
            // This assignment runs after the base constructor, so its value is the Type left on
            // the object.
            this.Type = DeviceType.DimmableLight;
        }
        public void ReadLevel()
        {
            ReadAttri(Cluster_ID.LevelControl, AttriButeId.LevelControl);
        }
        /// <summary>
        /// The command number defaults to 4 and is sent unchanged, and value has no range check.
        /// For example, SetLevel(128) sends Command 4 with Data {Level:128, TransitionTime:0}.
        /// </summary>
        public void SetLevel(int value, int command = 4)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", (int)Cluster_ID.LevelControl);
            JsonMsg.Add("Command", command);
            JsonMsg.Add("SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK);

            JObject JsonData = new JObject();
            JsonData.Add("Level", value);
            JsonData.Add("TransitionTime", 0);

            JsonMsg.Add("Data", JsonData);

            // The null-conditional call skips sending, without throwing, when no gateway is
            // attached.
            Gateway?.Send("DeviceControl", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
            // The log uses the JSON from before encryption. If Gateway is null, the gateway id
            // adds nothing to the line.
            Console.WriteLine("SetLevel_发送数据_" + JsonMsg.ToString() + "_" + Gateway?.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
        }
        /// <summary>
        /// The command defaults to 5, and Rate is fixed at 100 on every call, so only the move mode
        /// varies.
        /// </summary>
        public void MoveLevel(int moveMode, int command = 5)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", (int)Cluster_ID.LevelControl);
            JsonMsg.Add("Command", command);
            JsonMsg.Add("SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK);

            JObject JsonData = new JObject();
            JsonData.Add("MoveMode", moveMode);
            JsonData.Add("Rate", 100);

            JsonMsg.Add("Data", JsonData);

            Gateway?.Send("DeviceControl", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
            Console.WriteLine("MoveLevel_发送数据_" + JsonMsg.ToString() + "_" + Gateway?.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
        }
        /// <summary>
        /// The command defaults to 6. StepSize is fixed at 50 and TransitionTime at 0.
        /// </summary>
        public void StepLevel(int StepMode, int command = 6)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", (int)Cluster_ID.LevelControl);
            JsonMsg.Add("Command", command);
            JsonMsg.Add("SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK);

            JObject JsonData = new JObject();
            JsonData.Add("StepMode", StepMode);
            JsonData.Add("StepSize", 50);
            JsonData.Add("TransitionTime", 0);

            JsonMsg.Add("Data", JsonData);

            Gateway?.Send("DeviceControl", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
            Console.WriteLine("StepLevel_发送数据_" + JsonMsg.ToString() + "_" + Gateway?.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
        }
        /// <summary>
        /// The command is fixed at 3 and no Data object is attached, so the request names only the
        /// target endpoint and cluster.
        /// </summary>
        public void StopLevel()
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", (int)Cluster_ID.LevelControl);
            JsonMsg.Add("Command", 3);
            JsonMsg.Add("SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK);

            Gateway?.Send("DeviceControl", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
            Console.WriteLine("StopLevel_发送数据_" + JsonMsg.ToString() + "_" + Gateway?.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
        }
    }

}
