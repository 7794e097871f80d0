/*
 * Builds JSON command messages for a ZigBee gateway and sends them. Most methods assemble a
 * JObject holding a Cluster_ID and a Command number, sometimes with device addressing (DeviceAddr,
 * Epoint) and a SendMode, plus an optional nested "Data" object carrying the command's parameters.
 * The object is serialized with ToString, passed through SecuritySet.Encryption, and handed to the
 * gateway's Send method with a topic string such as "DeviceControl" or "ZbGw/SetPower". No state
 * is shared between methods, no call depends on an earlier one, and nothing is returned. Null
 * handling differs: methods calling gateway.Send throw on a null gateway, while those using
 * gateway?.Send silently skip sending.
 */
using Newtonsoft.Json.Linq;
using ZigBee.Device;


namespace ZigBee.Common
{
    /// <summary>
    /// Derives from CommonDevice, but every member here is static. Each takes its target gateway as
    /// a parameter, except LogicGetLogicList, which reads ZbGateway.MainGateWay, so no instance of
    /// this class is ever needed.
    /// </summary>
    public class SendDataToGateway : CommonDevice
    {
        /// <summary>
        /// Sends Command 92 on the Gateway cluster with no Data object. As with the other
        /// parameterless queries below, the topic string repeats the method name.
        /// </summary>
        public static void GetZbGwVersion(ZbGateway gateway)
        {
            // JObject keeps keys in insertion order, so the JSON lists Cluster_ID before Command.
            // Newtonsoft's ToString() emits indented JSON, and that indented text is what goes
            // into SecuritySet.Encryption.
            JObject Senddata = new JObject
            {
               { "Cluster_ID", (int)Cluster_ID.Gateway },
               { "Command", 92 },
            };
            // gateway is dereferenced without a null check, so a null gateway throws
            // NullReferenceException and nothing is sent.
            gateway.Send("GetZbGwVersion", SecuritySet.Encryption(Senddata.ToString()));
        }
        /// <summary>
        /// Same shape as GetZbGwVersion, with Command 90 and topic "GetAllDeviceInfo".
        /// </summary>
        public static void GetAllDeviceInfo(ZbGateway gateway)
        {
            JObject Senddata = new JObject
            {
               { "Cluster_ID", (int)Cluster_ID.Gateway },
               { "Command", 90 },
            };
            gateway.Send("GetAllDeviceInfo", SecuritySet.Encryption(Senddata.ToString()));
        }
        /// <summary>
        /// Same shape as GetZbGwVersion, with Command 95 and topic "GetZbGwInfo".
        /// </summary>
        public static void GetZbGwInfo(ZbGateway gateway)
        {
            JObject Senddata = new JObject
            {
               { "Cluster_ID", (int)Cluster_ID.Gateway },
               { "Command", 95 },
            };
            gateway.Send("GetZbGwInfo", SecuritySet.Encryption(Senddata.ToString()));
        }
        /// <summary>
        /// Command 93 with no DeviceAddr or Epoint, so the request names no particular device.
        /// </summary>
        public static void GetDeviceInfo(ZbGateway gateway)
        {
            JObject Senddata = new JObject
            {
               { "Cluster_ID", (int)Cluster_ID.Gateway },
               { "Command", 93 },
            };
            gateway.Send("GetDeviceInfo", SecuritySet.Encryption(Senddata.ToString()));
        }
        /// <summary>
        /// Command 94 with Data {"Time": 180}. The 180 is a literal, so callers cannot choose
        /// another value.
        /// </summary>
        public static void SearchNewDevice(ZbGateway gateway)
        {
            JObject Senddata = new JObject
            {
               { "Cluster_ID", (int)Cluster_ID.Gateway },
               { "Command", 94 },
            };
            JObject Sendchild = new JObject
            {
               { "Time", 180 }
            };
            // Data is added after the header fields, so it appears last in the JSON. JObject.Add
            // throws ArgumentException if the key already exists, so each "Data" must be added
            // only once.
            Senddata.Add("Data", Sendchild);
            gateway.Send("SearchNewDevice", SecuritySet.Encryption(Senddata.ToString()));
        }
        /// <summary>
        /// Takes only the gateway. The address string, endpoint 0x0b (11) and DeviceName
        /// "TestDevice" are literals, so every call sends the identical Command 96 message.
        /// </summary>
        public static void DeviceRename(ZbGateway gateway)
        {
            JObject Senddata = new JObject
            {
               { "DeviceAddr", "00124b00076a210b" },
               { "Epoint", 0x0b },
               { "Cluster_ID", (int)Cluster_ID.Gateway },
               { "Command", 96 },
            };
            JObject Sendchild = new JObject
            {
               { "DeviceName", "TestDevice" }
            };
            Senddata.Add("Data", Sendchild);
            gateway.Send("DeviceRename", SecuritySet.Encryption(Senddata.ToString()));
        }
        /// <summary>
        /// Command 97 for the same literal address and endpoint 0x0B (11) as DeviceRename, with no
        /// Data object attached.
        /// </summary>
        public static void FactoryReset(ZbGateway gateway)
        {
            JObject Senddata = new JObject
            {
               { "DeviceAddr", "00124b00076a210b" },
               { "Epoint", 0x0B },
               { "Cluster_ID", (int)Cluster_ID.Gateway },
               { "Command", 97 },
            };
            gateway.Send("FactoryReset", SecuritySet.Encryption(Senddata.ToString()));
        }
        /// <summary>
        /// Command 99. Data holds CompelClear 1 and a DeviceAddrList.
        /// </summary>
        public static void RemoveDevice(ZbGateway gateway)
        {
            JObject Senddata = new JObject
            {
               { "Cluster_ID", (int)Cluster_ID.Gateway },
               { "Command", 99 },
            };
            // DeviceAddrList is a JSON array of objects, each carrying one DeviceAddr, rather than
            // a bare string. This method puts exactly one literal entry into it.
            JArray DeviceAddrList = new JArray();
            JObject device = new JObject
            {
               { "DeviceAddr", "00124b00076a210b" }
            };
            DeviceAddrList.Add(device);
            JObject Sendchild = new JObject
            {
               { "CompelClear", 1 },
               { "DeviceAddrList", DeviceAddrList }
            };
            Senddata.Add("Data", Sendchild);
            gateway.Send("RemoveDevice", SecuritySet.Encryption(Senddata.ToString()));
        }
        /// <summary>
        /// Reads DeviceAddr and DeviceEpoint from the given device and sends the caller's command
        /// number on the Switch cluster, using SendMode MACACK_APSNOACK. The result matches
        /// SwitchControll fed the same address and endpoint, except that here a null gateway or a
        /// null device throws.
        /// </summary>
        public static void OpenCloseDevice(ZbGateway gateway, CommonDevice device, int command)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", device.DeviceAddr },
                { "Epoint", device.DeviceEpoint },
                { "Cluster_ID", (int)Cluster_ID.Switch },
                { "Command", command },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };
            gateway.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Cluster 0x19 (25), Command 0x1E (30), topic "OTA/SetImage". The image name and path go
        /// into Data exactly as passed, with no check on their content.
        /// </summary>
        public static void SetImage(ZbGateway gateway, string oTAImageName, string oTAImagePath)

        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0x19 },
                { "Command", 0x1E },
            };
            var data = new JObject
            {
                {"OTAImageName",oTAImageName },
                {"OTAImagePath",oTAImagePath }
            };
            senddata.Add("Data", data);
            gateway.Send("OTA/SetImage", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Cluster 0xFC00 (64512), Command 0x07. The install code and its address are copied into
        /// Data as given, with no format or length check.
        /// </summary>
        public static void ZbGwInstallCode(ZbGateway gateway, string installCode, string installCodeAddr)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0xFC00 },
                { "Command", 0x07 },
            };
            var data = new JObject
            {
                {"InstallCode",installCode},
                { "InstallCodeAddr",installCodeAddr }
            };
            senddata.Add("Data", data);
            gateway.Send("ZbGw/InstallCode", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0x08 on cluster 0xFC00, with no Data. The ZbGw/ queries and setters below use
        /// consecutive commands on this cluster: 0x07 through 0x0D.
        /// </summary>
        public static void ZbGwGetChannel(ZbGateway gateway)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0xFC00 },
                { "Command", 0x08 },
            };

            gateway.Send("ZbGw/GetChannel", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0x09 with Data {"Channel": channel}. The int is not range-checked here, so any
        /// value, including zero or a negative, is passed on unchanged.
        /// </summary>
        public static void ZbGwChangeChannel(ZbGateway gateway, int channel)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0xFC00 },
                { "Command", 0x09 },
            };
            var data = new JObject
            {
                { "Channel", channel }
            };
            senddata.Add("Data", data);
            gateway.Send("ZbGw/ChangeChannel", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0x0A on cluster 0xFC00, with no Data; it forms a get/set pair with ZbGwSetPower.
        /// </summary>
        public static void ZbGwGetPower(ZbGateway gateway)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0xFC00 },
                { "Command", 0x0A },
            };

            gateway.Send("ZbGw/GetPower", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0x0B with Data {"Power": power}. As with the channel, no range check is applied
        /// before sending.
        /// </summary>
        public static void ZbGwSetPower(ZbGateway gateway, int power)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0xFC00 },
                { "Command", 0x0B },
            };
            var data = new JObject
            {
                { "Power", power }
            };
            senddata.Add("Data", data);
            gateway.Send("ZbGw/SetPower", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0x0C on cluster 0xFC00, with no Data.
        /// </summary>
        public static void ZbGwGetPanId(ZbGateway gateway)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0xFC00 },
                { "Command", 0x0C },
            };

            gateway.Send("ZbGw/GetPanId", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0x0D on cluster 0xFC00, with no Data.
        /// </summary>
        public static void ZbGwGetMac(ZbGateway gateway)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0xFC00 },
                { "Command", 0x0D },
            };

            gateway.Send("ZbGw/GetMac", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Unlike the ZbGw/ calls above, this uses the Gateway cluster, with Command 0xA0 (160).
        /// DelAllInfo is forwarded as the raw int it was given.
        /// </summary>
        public static void ZbGwOperationReset(ZbGateway gateway, int delAllInfo)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", 0xA0 },
            };
            var data = new JObject
            {
                { "DelAllInfo",delAllInfo }
            };
            senddata.Add("Data", data);
            gateway.Send("ZbGwOperation/Reset", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// The outer Command is fixed at 0xA28 (2600) on cluster 0xFC00. The caller's command_ID
        /// travels inside Data next to the Payload string, so one method carries many operations
        /// that differ only in Data.
        /// </summary>
        public static void ZbGwSetOrGetData(ZbGateway gateway, int command_ID, string payload)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", 0xFC00 },
                { "Command", 0xA28 },
            };
            var data = new JObject
            {
                { "Command_ID",command_ID },
                { "Payload",payload}
            };
            senddata.Add("Data", data);
            gateway.Send("ZbGw/SetOrGetData", SecuritySet.Encryption(senddata.ToString()));
        }

        /// <summary>
        /// Command 0x327 (807) on the Gateway cluster, with no Data, topic "Scene/GetAllInfo".
        /// </summary>
        public static void SceneGetAllInfo(ZbGateway gateway)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", 0x327 },
            };

            gateway.Send("Scene/GetAllInfo", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0xBB8 (3000). FilePath is the literal "/tmp/", and fileName is placed beside it
        /// unchanged. For example, "a.bin" yields Data {"FileName": "a.bin", "FilePath": "/tmp/"}.
        /// </summary>
        public static void CreateFile(ZbGateway gateway, string fileName)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", 0xBB8 },
            };
            var data = new JObject
            {
                { "FileName", fileName },
                { "FilePath","/tmp/"}
            };
            senddata.Add("Data", data);
            gateway.Send("FileTransfer/CreateFile", SecuritySet.Encryption(senddata.ToString()));
        }
        public static void SendFile(ZbGateway gateway,string fileName)
        {
        }

        /// <summary>
        /// Command 0x6C (108) to the caller's device, endpoint and cluster. Data.AttriBute is an
        /// array holding one object with the enum-cast attribute id. The keys here are spelled
        /// AttriBute and AttriButeId, while SetWritableValue uses AttributeId; the spelling goes
        /// out as written.
        /// </summary>
        public static void ReadAttri(ZbGateway gateway, string buttonMacAddr, int epoint, Cluster_ID clusterID, AttriButeId attriButeId)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", buttonMacAddr },
                { "Epoint", epoint },
                { "Cluster_ID", (int)clusterID },
                { "Command", 0x6C },
            };

            var AttriBute = new JArray();
            var attribute = new JObject
            {
                { "AttriButeId", (int)attriButeId }
            };
            AttriBute.Add(attribute);
            var data = new JObject
            {
                { "AttriBute", AttriBute }
            };
            senddata.Add("Data", data);
            // With ?. a null gateway sends nothing and throws nothing. The arguments are not
            // evaluated then either, so SecuritySet.Encryption is not called.
            gateway?.Send("GetDeviceStatus", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0x78 (120). Unlike ReadAttri, Data is a single object, not an array, and holds
        /// the attribute id, data type and value as plain ints. It uses the same "GetDeviceStatus"
        /// topic as ReadAttri.
        /// </summary>
        public static void SetWritableValue(ZbGateway gateway, string buttonMacAddr, int epoint, int clusterID, int attriButeId, int attributeDataType, int attributeData)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", buttonMacAddr },
                { "Epoint", epoint },
                { "Cluster_ID", clusterID },
                { "Command", 0x78 },
            };

            var Data = new JObject
            {
                { "AttributeId", attriButeId },
                { "AttributeDataType", attributeDataType },
                { "AttributeData", attributeData }
            };
            senddata.Add("Data", Data);
            gateway?.Send("GetDeviceStatus", SecuritySet.Encryption(senddata.ToString()));
        }
        //Switch
        public static void SwitchControll(ZbGateway gateway, string buttonMacAddr, int epoint, int command)
        {
            // Takes the address and endpoint directly rather than from a CommonDevice. Otherwise
            // it builds the same Switch-cluster message as OpenCloseDevice, but it tolerates a
            // null gateway.
            var senddata = new JObject
            {
                { "DeviceAddr", buttonMacAddr },
                { "Epoint", epoint },
                { "Cluster_ID", (int)Cluster_ID.Switch },
                { "Command", command },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }

        //Light

        public static void SetLevel(ZbGateway gateway, string DeviceAddr, int Epoint, int value)
        {
            // LevelControl Command 0. Level is the caller's value, not clamped, and TransitionTime
            // is 0. For example, value 128 sends Data {"Level": 128, "TransitionTime": 0}.
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.LevelControl },
                { "Command", 0 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "Level", value },
                { "TransitionTime", 0 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// LevelControl Command 1. MoveMode comes from the caller, while Rate is the literal 100.
        /// </summary>
        public static void MoveLevel(ZbGateway gateway, string DeviceAddr, int Epoint, int MoveMode)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.LevelControl },
                { "Command", 1 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "MoveMode", MoveMode },
                { "Rate", 100 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// LevelControl Command 2. StepMode comes from the caller; StepSize 50 and TransitionTime 0
        /// are literals.
        /// </summary>
        public static void StepLevel(ZbGateway gateway, string DeviceAddr, int Epoint, int StepMode)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.LevelControl },
                { "Command", 2 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "StepMode", StepMode },
                { "StepSize", 50 },
                { "TransitionTime", 0 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// LevelControl Command 3, with no Data object. Commands 0 through 3 on this cluster are
        /// covered by SetLevel, MoveLevel, StepLevel and this method.
        /// </summary>
        public static void StopLevel(ZbGateway gateway, string DeviceAddr, int Epoint)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.LevelControl },
                { "Command", 3 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// ColorControl Command 0. Hue is the caller's value, while Direction and TransitionTime
        /// are both fixed at 0.
        /// </summary>
        public static void SetHue(ZbGateway gateway, string DeviceAddr, int Epoint, int value)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.ColorControl },
                { "Command", 0 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "Hue", value },
                { "Direction", 0 },
                { "TransitionTime", 0 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// ColorControl Command 1, with Rate fixed at 10. By comparison, MoveLevel uses 100 and
        /// MoveUpSaturation uses 15.
        /// </summary>
        public static void MoveHue(ZbGateway gateway, string DeviceAddr, int Epoint, int MoveMode)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.ColorControl },
                { "Command", 1 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "MoveMode", MoveMode },
                { "Rate", 10 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// ColorControl Command 2, with StepSize 50 and TransitionTime 0, matching StepLevel's
        /// literals.
        /// </summary>
        public static void StepHue(ZbGateway gateway, string DeviceAddr, int Epoint, int StepMode)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.ColorControl },
                { "Command", 2 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "StepMode", StepMode },
                { "StepSize", 50 },
                { "TransitionTime", 0 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// ColorControl Command 6. It carries hue and saturation together in one Data object, so
        /// both change in a single message instead of two.
        /// </summary>
        public static void setHueAndStaturation(ZbGateway gateway, string DeviceAddr, int Epoint, int Hue, int Saturation)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.ColorControl },
                { "Command", 6 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "Hue", Hue },
                { "Saturation", Saturation },
                { "TransitionTime", 0 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// ColorControl Command 3. Saturation is the caller's value, with TransitionTime 0.
        /// </summary>
        public static void SetSaturation(ZbGateway gateway, string DeviceAddr, int Epoint, int value)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.ColorControl },
                { "Command", 3 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "Saturation", value },
                { "TransitionTime", 0 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// ColorControl Command 4 with Rate 15. The direction is whatever MoveMode the caller
        /// passes; the method itself does not force upward movement.
        /// </summary>
        public static void MoveUpSaturation(ZbGateway gateway, string DeviceAddr, int Epoint, int MoveMode)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.ColorControl },
                { "Command", 4 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "MoveMode", MoveMode },
                { "Rate", 15 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// ColorControl Command 5, with StepSize 50 and TransitionTime 0. The ColorControl methods
        /// here use Commands 0 through 6.
        /// </summary>
        public static void StepSaturation(ZbGateway gateway, string DeviceAddr, int Epoint, int StepMode)
        {
            var senddata = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", Epoint },
                { "Cluster_ID", (int)Cluster_ID.ColorControl },
                { "Command", 5 },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };

            var child = new JObject
            {
                { "StepMode", StepMode },
                { "StepSize", 50 },
                { "TransitionTime", 0 },
            };
            senddata.Add("Data", child);
            gateway?.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }

        //Curtain

        public static void CurtainControll(ZbGateway gateway, string buttonMacAddr, int epoint, int command)
        {
            // WindowCovering cluster with the caller's command number. Unlike SwitchControll, this
            // calls gateway.Send directly, so a null gateway throws.
            var senddata = new JObject
            {
                { "DeviceAddr", buttonMacAddr },
                { "Epoint", epoint },
                { "Cluster_ID", (int)Cluster_ID.WindowCovering },
                { "Command", command },
                { "SendMode", (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK }
            };
            gateway.Send("DeviceControl", SecuritySet.Encryption(senddata.ToString()));
        }


        /// <summary>
        /// Takes no gateway parameter and targets the static ZbGateway.MainGateWay. The ?. skips
        /// sending while that is null. The command number comes from Command.GetLogicList.
        /// </summary>
        public static void LogicGetLogicList()
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", (int)Command.GetLogicList },
            };

            ZbGateway.MainGateWay?.Send("Logic/GetLogicList", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0xc9 (201) on the Gateway cluster, with no Data, topic "Group/GetNewId".
        /// </summary>
        public static void GroupID(ZbGateway gateway)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", 0xc9 },
            };
            gateway.Send("Group/GetNewId", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0xFA1 (4001). Password goes into Data as given, and SecuritySet.Encryption is
        /// then applied to the whole serialized message.
        /// </summary>
        public static void SecurityAdminLogin(ZbGateway gateway, string Password)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", 0xFA1 },
            };
            var data = new JObject
            {
                { "Password", Password },
            };
            senddata.Add("Data", data);
            gateway.Send("Security/AdminLogin", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0xFA2 (4002). Data lists ZoneType before Bypass, unlike the parameter order.
        /// Keys are matched by name, so this only changes their order in the JSON text.
        /// </summary>
        public static void SecurityAddNewZone(ZbGateway gateway, int ZoneId, string ZoneName, int Bypass, int ZoneType, int ElasticBypass)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", 0xFA2 },
            };
            var data = new JObject
            {
                { "ZoneId",ZoneId },
                { "ZoneName",ZoneName},
                { "ZoneType",ZoneType},
                { "Bypass",Bypass },
                { "ElasticBypass",ElasticBypass },
            };
            senddata.Add("Data", data);
            gateway.Send("Security/AddNewZone", SecuritySet.Encryption(senddata.ToString()));
        }
        /// <summary>
        /// Command 0xFA3 (4003). DeviceList is an array, but each call puts exactly one device
        /// object into it, under the given ZoneId.
        /// </summary>
        public static void SecurityAddEqToZone(ZbGateway gateway, int ZoneId, string DeviceAddr, int Epoint, int MomentStatus, int TriggerZoneStatus)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", 0xFA3 },
            };
            var DeviceList = new JArray();
            var obj = new JObject
            {
                { "DeviceAddr" ,DeviceAddr },
                { "Epoint", Epoint },
                { "MomentStatus",MomentStatus},
                { "TriggerZoneStatus",TriggerZoneStatus}
            };
            DeviceList.Add(obj);
            var data = new JObject
            {
                { "ZoneId",ZoneId },
                { "DeviceList",DeviceList }
            };
            senddata.Add("Data", data);
            gateway.Send("Security/AddEqToZone", SecuritySet.Encryption(senddata.ToString()));
        }

        /// <summary>
        /// Command 0xFA4 (4004). The three Allow flags are ints forwarded unchecked, in parameter
        /// order after ModeId and ModeName.
        /// </summary>
        public static void SecurityAddNewMode(ZbGateway gateway, int ModeId, string ModeName, int AllowWithdraw, int AllowDisable, int AllowDelay)
        {
            var senddata = new JObject
            {
                { "Cluster_ID", (int)Cluster_ID.Gateway },
                { "Command", 0xFA4 },
            };
            var data = new JObject
            {
                { "ModeId",ModeId },
                { "ModeName",ModeName},
                { "AllowWithdraw",AllowWithdraw},
                { "AllowDisable",AllowDisable},
                { "AllowDelay",AllowDelay}
            };
            senddata.Add("Data", data);
            gateway.Send("Security/AddNewMode", SecuritySet.Encryption(senddata.ToString()));
        }
    }
};
