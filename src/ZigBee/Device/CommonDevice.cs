/*
 * CommonDevice keeps one Zigbee endpoint's identity (gateway ID, device ID, address and endpoint)
 * together with the last replies received for it. It sends JSON commands for that endpoint to the
 * gateway whose ID matches CurrentGateWayId. Methods that return a result share one sequence:
 * subscribe a handler to the gateway's Actions, build and encrypt a command, send it under a topic
 * name, check every 10 ms until the expected payload arrives or time runs out, then unsubscribe
 * and return a wrapper holding the payload, a parsed error or a message text. Handlers pick
 * replies by the topic after its first segment, turn Error_Respon codes into text through
 * ErrorMess, and some also update shared gateway state: DeviceList, AllGatewayDeviceList,
 * SensorInfoList and sceneTaskInfoList. ResetDeviceFactoryAsync, IdentifyControl and SwitchControl
 * send without reading any reply, and ReadAttri waits for one but returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZigBee.Common;
using ZigBee.IO;

namespace ZigBee.Device
{
    /// <summary>
    /// Holds the fields that the typed device objects built below (lights, switches, coverings,
    /// thermostats, sensors, zones) also set, and the cached entries in Gateway.DeviceList are
    /// found as CommonDevice and then cast. CurrentGateWayId is what links an instance to a live
    /// gateway: Gateway searches ZbGateway.GateWayList again on every access. Changing the ID or
    /// that list therefore changes which gateway later calls use, and when nothing matches, the
    /// methods that rely on Gateway return early or skip sending.
    /// </summary>
    [Serializable]
    public class CommonDevice
    {
        /// <summary>
        /// 当前网关
        /// </summary>
        [JsonIgnore]
        public ZbGateway Gateway => ZbGateway.GateWayList.Find(obj => obj != null && obj.getGatewayBaseInfo.gwID == CurrentGateWayId);

        /// <summary>
        /// 当前网关ID
        /// </summary>
        public string CurrentGateWayId;

        /// <summary>
        /// 设备Id
        /// </summary>
        public int DeviceID;

        /// <summary>
        /// 指令Id
        /// </summary>
        public int DataID;

        /// <summary>
        /// 设备类型
        /// </summary>
        public DeviceType Type = DeviceType.UnKown;

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName = "UnKown";

        /// <summary>
        /// 设备所在的地址
        /// </summary>
        public string DeviceAddr;

        /// <summary>
        /// 设备所在的端点
        /// </summary>
        public int DeviceEpoint;

        /// <summary>
        /// 时间
        /// </summary>
        public int Time;

        /// <summary>
        /// 设备的保存路径
        /// </summary>
        public string SavePath = "";

        /// <summary>
        /// 设备信息
        /// </summary>
        public DeviceInfoData DeviceInfo = new DeviceInfoData();

        /// <summary>
        /// 设备绑定/解绑回复
        /// </summary>
        public DeviceBindDelBindData DeviceBindDelBind = new DeviceBindDelBindData();

        /// <summary>
        /// 设备地址+端点号拼凑
        /// </summary>
        public string CommonDeviceAddrEpoint
        {
            // Joins address and endpoint with an underscore, so DeviceAddr "ABCD" and DeviceEpoint
            // 1 give "ABCD_1". The light report handlers build the same "addr_ep" form as their
            // key into sceneTaskInfoList. A null DeviceAddr concatenates as empty and gives "_1".
            get { return DeviceAddr + "_" + DeviceEpoint; }
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        public AllGatewayDeviceInfo getAllGatewayDeviceInfo;

        /// <summary>
        /// Shape of a per-device record with network details, name, online flag and cluster lists.
        /// The three lists start empty rather than null, so a record whose JSON omits those arrays
        /// can still be iterated at once.
        /// </summary>
        [Serializable]
        public class AllGatewayDeviceInfo
        {
            /// <summary>
            /// 节点总数
            /// </summary>
            public int TotalNum;

            /// <summary>
            /// 设备的编号
            /// </summary>
            public int DeviceNum;

            /// <summary>
            /// 设备的网关ID
            /// </summary>
            public int GwId;

            /// <summary>
            /// zigbee入网时间；
            /// </summary>
            public int JoinTime;

            /// <summary>
            /// 设备标志：1,终端；2,路由；3,协调器
            /// </summary>
            public int ZigbeeType;

            /// <summary>
            /// 16位的网络地址
            /// </summary>
            public int NwkAddr;

            /// <summary>
            /// 设备类型
            /// </summary>
            public int DeviceType;

            /// <summary>
            /// Zigbee标准簇
            /// </summary>
            public int Profile;

            /// <summary>
            /// 设备名称（UTF-8）
            /// </summary>
            public string DeviceName;

            /// <summary>
            /// 当前设备是否在线
            /// </summary>
            public int IsOnline;

            /// <summary>
            /// 输入簇
            /// </summary>
            public List<InClusterObj> InClusterList = new List<InClusterObj>();

            /// <summary>
            /// 输出簇
            /// </summary>
            public List<OutClusterObj> OutClusterList = new List<OutClusterObj>();

            /// <summary>
            /// 状态属性
            /// </summary>
            public List<AttributeStatusObj> AttributeStatus = new List<AttributeStatusObj>();
        }

        /// <summary>
        /// 获取最新的状态信息
        /// </summary>
        public GetStatusRecordAllInfo getStatusRecordAllInfo;

        /// <summary>
        /// 最新的状态信息
        /// </summary>
        public GetStatusRecordInfo getStatusRecordInfo;

        /// <summary>
        /// Reply wrapper in the same three-slot form as the other AllData classes below.
        /// errorMessageBase carries a text when the gateway reported an error, sent empty data or
        /// did not answer; errorResponData holds the parsed gateway error; the last field holds the
        /// payload. A null payload together with a text means the request failed.
        /// </summary>
        [Serializable]
        public class GetStatusRecordAllInfo
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public GetStatusRecordInfo getStatusRecordInfo;
        }

        /// <summary>
        /// 获取最新的状态信息
        /// </summary>
        [Serializable]
        public class GetStatusRecordInfo
        {
            /// <summary>
            /// 网关ID
            /// </summary>
            public string GwId;
            
            /// <summary>
            /// 设备名称（UTF-8）
            /// </summary>
            public string DeviceName;

            /// <summary>
            /// 当前设备是否在线
            /// </summary>
            public int IsOnline;
            
            /// <summary>
            /// 状态属性
            /// </summary>
            public List<AttributeStatusObj> AttributeStatus = new List<AttributeStatusObj>();
        }

        /// <summary>
        /// 新设备加入通知
        /// </summary>
        public NewDeviceInfoData getNewDeviceInfo;

        /// <summary>
        /// Payload shape for a new-device notice. Unlike AllGatewayDeviceInfo it has no name,
        /// online flag or attribute list, and it adds IsNewDev. Its cluster lists also start empty
        /// for the same reason.
        /// </summary>
        [Serializable]
        public class NewDeviceInfoData
        {
            /// <summary>
            /// zigbee入网时间；
            /// </summary>
            public int JoinTime;
            /// <summary>
            /// 设备标志：1,终端；2,路由；3,协调器
            /// </summary>
            public int ZigbeeType;
            /// <summary>
            /// 16位的网络地址
            /// </summary>
            public int NwkAddr;
            /// <summary>
            /// 设备类型
            /// </summary>
            public int DeviceType;
            /// <summary>
            /// Zigbee标准簇
            /// </summary>
            public int Profile;
            /// <summary>
            /// 当前设备是否为新设备 1=新设备
            /// </summary>
            public int IsNewDev;
            /// <summary>
            /// 输入簇 
            /// </summary>
            public List<InClusterObj> InClusterList = new List<InClusterObj>();
            /// <summary>
            /// 输出簇 
            /// </summary>
            public List<OutClusterObj> OutClusterList = new List<OutClusterObj>();
        }

        /// <summary>
        /// 网关错误回复
        /// </summary>
        public ErrorResponData errorResponData;

        /// <summary>
        /// Body of an Error_Respon message. Each handler deserializes the message's Data object
        /// into this type and passes Error to ErrorMess. A Data value of JSON null yields a null
        /// instance, which the handlers report with a separate fixed text instead.
        /// </summary>
        [Serializable]
        public class ErrorResponData
        {
            public int Error;
        }

        /// <summary>
        /// Maps gateway error codes 1 to 5 to readable texts: command data the gateway cannot
        /// parse, coordinator busy upgrading or backing up, device/group/scene not found, other
        /// error, and incomplete data within the time limit. Any other code, 0 or 6 for example,
        /// falls through the switch and returns the empty start value rather than null. A handler
        /// that stores that value still counts as having received an error, so the timeout text is
        /// not applied.
        /// </summary>
        public static string ErrorMess(int err)
        {
            string descMess = "";
            switch (err)
            {
                case 1:
                    descMess = " 网关无法解析命令数据。";
                    break;
                case 2:
                    descMess = " 协调器正在升级或备份 / 恢复数据。";
                    break;
                case 3:
                    descMess = "操作设备 / 组 / 场景不存在";
                    break;
                case 4:
                    descMess = " 其他错误";
                    break;
                case 5:
                    // Code 5 is the only text that tells the user the gateway closes the
                    // connection itself. It applies when only part of a send arrived within the
                    // gateway's wait, e.g. 80 of 100 bytes after one second.
                    descMess =
                        " 数据传输错误（在某次客户端向网关发送数据的过程中，网关在合理时间范围内接收客户端数据不完整导致该错误发生。如客户端向网关一次发送100个字节的数据，但网关等待接收了一秒只接收了80个字节。发生该错误，网关将主动关闭客户端连接）";
                    break;
            }

            return descMess;
        }

        /// <summary>
        /// 设备重命名回复
        /// </summary>
        public DeviceRenameAllData renameDeviceAllData;

        /// <summary>
        /// 设备重命名回复数据
        /// </summary>
        public DeviceRenameResponseData renameDeviceData;

        /// <summary>
        /// 设置设备名称
        /// </summary>
        public async Task<DeviceRenameAllData> RenameDeviceNameAsync(string deviceAddr, int deviceEpoint, string deviceName)
        {
            // 发送数据
            if (Gateway == null) return null;
            // The whole exchange runs inside Task.Run, so the handler setup, the send and the
            // polling loop with its Task.Delay calls run on the thread pool. The outer await hands
            // back the DeviceRenameAllData that the inner lambda returns. The null check above
            // runs on the caller's thread, and inside the lambda Gateway is looked up again at
            // each use.
            return await Task.Run(async() =>
            {
                // One result object per call, captured by the handler below and read by the
                // polling loop; the handler's writes to it are what end the wait.
                DeviceRenameAllData deviceRenameAllData = new DeviceRenameAllData();
                // Handler for every message the gateway passes to Actions while it is subscribed,
                // with its topic and JSON body. The gateway ID is taken from the topic itself: for
                // the topic "X/DeviceRenameRespon", gatewayId is "X". The comparisons below
                // therefore match whatever the first segment is, and only the suffix decides which
                // branch runs.
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    // The body is parsed before any topic is checked, so every message the handler
                    // sees, including those meant for other requests, goes through JObject.Parse.
                    JObject jsonObj = JObject.Parse(message);
                    // An error reply only records its code and text. The polling loop keeps
                    // waiting until deviceRenameData is set or the second runs out, and the
                    // non-null errorMessageBase then keeps the timeout text from replacing it.
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            Time = jsonObj.Value<int>("Time"),
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };
                        // Data holding JSON null deserializes to null, which is the case reported
                        // with the fixed empty-data text below.
                        ErrorResponData deserializeObject = JsonConvert.DeserializeObject<ErrorResponData>(jsonObj["Data"].ToString());
                        if (deserializeObject == null)
                        {
                            deviceRenameAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            deviceRenameAllData.errorResponData = deserializeObject;
                            deviceRenameAllData.errorMessageBase = ErrorMess(deserializeObject.Error);
                        }
                    }

                    // The rename reply carries Device_ID, DeviceAddr, Epoint and Data_ID at the
                    // top level, and Result plus DeviceName inside Data. Device_ID cast to
                    // DeviceType picks the branch. An ID not listed in the switch matches no case,
                    // so nothing is recorded and the call ends with the timeout text.
                    if (topic == gatewayId + "/DeviceRenameRespon")
                    {
                        int deviceid = jsonObj.Value<int>("Device_ID");
                        switch ((DeviceType)deviceid)
                        {
                            case DeviceType.DimmableLight:
                            case DeviceType.ColorDimmableLight:
                            case DeviceType.ExtendedColorLight:
                                // A fresh typed object is built from the reply only to hold the
                                // parsed Data and the keys for the cache lookup; it is not added
                                // to any list. Each case below repeats these steps with a
                                // different device class.
                                ColorDimmableLight dimmableLight = new ColorDimmableLight()
                                {
                                    DeviceID = jsonObj.Value<int>("Device_ID"),//设备ID号
                                    DeviceAddr = jsonObj.Value<string>("DeviceAddr"),//设备所在的网络地址
                                    DeviceEpoint = jsonObj.Value<int>("Epoint"),//设备上的端点
                                    DataID = jsonObj.Value<int>("Data_ID"),
                                    CurrentGateWayId = Gateway.CurrentGateWayId
                                };
                                // DeviceRenameResponseData takes Result and DeviceName from the
                                // reply's Data object.
                                dimmableLight.renameDeviceData = JsonConvert.DeserializeObject<DeviceRenameResponseData>(jsonObj["Data"].ToString());
                                if (dimmableLight.renameDeviceData == null)
                                {
                                    deviceRenameAllData.errorMessageBase = "网关返回的数据为空";
                                }
                                else
                                {
                                    // Storing the payload here is what the polling loop tests for,
                                    // so the waiting call returns at its next 10 ms check.
                                    deviceRenameAllData.deviceRenameData = dimmableLight.renameDeviceData;
                                }
                                // The cached entry must match on all three of DeviceID, DeviceAddr
                                // and DeviceEpoint. Find returns the first such entry in
                                // Gateway.DeviceList or null; with null, no name is changed and
                                // nothing is saved.
                                CommonDevice cachedLight = Gateway.DeviceList.Find(obj =>
                                        obj.DeviceID == dimmableLight.DeviceID &&
                                        obj.DeviceAddr == dimmableLight.DeviceAddr &&
                                        obj.DeviceEpoint == dimmableLight.DeviceEpoint
                                );
                                if (cachedLight != null)
                                {
                                    // The cached entry takes the name the gateway echoed back, not
                                    // the name that was passed in. It is then handed to
                                    // LocalFileUtils.SaveDeviceInfo with its endpoint as a string,
                                    // so endpoint 1 gives "1".
                                    cachedLight.DeviceName = dimmableLight.renameDeviceData.DeviceName;
                                    LocalFileUtils.SaveDeviceInfo(cachedLight, cachedLight.DeviceEpoint.ToString());
                                }
                                break;
                            // OnOffwitch and DimmerSwitch share this branch and build a Switch;
                            // the steps match the light branch above.
                            case DeviceType.OnOffwitch:
                            case DeviceType.DimmerSwitch:
                                Switch switchObj = new Switch()
                                {
                                    DeviceID = jsonObj.Value<int>("Device_ID"),//设备ID号
                                    DeviceAddr = jsonObj.Value<string>("DeviceAddr"),//设备所在的网络地址
                                    DeviceEpoint = jsonObj.Value<int>("Epoint"),//设备上的端点
                                    DataID = jsonObj.Value<int>("Data_ID"),
                                    CurrentGateWayId = Gateway.CurrentGateWayId
                                };
                                switchObj.renameDeviceData = JsonConvert.DeserializeObject<DeviceRenameResponseData>(jsonObj["Data"].ToString());
                                if (switchObj.renameDeviceData == null)
                                {
                                    deviceRenameAllData.errorMessageBase = "网关返回的数据为空";
                                }
                                else
                                {
                                    deviceRenameAllData.deviceRenameData = switchObj.renameDeviceData;
                                }
                                CommonDevice cachedSwitch = Gateway.DeviceList.Find(obj =>
                                        obj.DeviceID == switchObj.DeviceID &&
                                        obj.DeviceAddr == switchObj.DeviceAddr &&
                                        obj.DeviceEpoint == switchObj.DeviceEpoint
                                );
                                if (cachedSwitch != null)
                                {
                                    cachedSwitch.DeviceName = switchObj.renameDeviceData.DeviceName;
                                    LocalFileUtils.SaveDeviceInfo(cachedSwitch, cachedSwitch.DeviceEpoint.ToString());
                                }
                                break;
                            // Window coverings are rebuilt as Rollershade. The thermostat,
                            // temperature sensor and IAS zone cases below follow with
                            // ThermostatObj, TemperatureSensor and IASZone, each with the same
                            // lookup and save.
                            case DeviceType.WindowCoveringDevice:
                                Rollershade windowCovering = new Rollershade()
                                {
                                    DeviceID = jsonObj.Value<int>("Device_ID"),
                                    DeviceAddr = jsonObj.Value<string>("DeviceAddr"),
                                    DeviceEpoint = jsonObj.Value<int>("Epoint"),
                                    DataID = jsonObj.Value<int>("Data_ID"),
                                    CurrentGateWayId = Gateway.CurrentGateWayId
                                };
                                windowCovering.renameDeviceData = JsonConvert.DeserializeObject<DeviceRenameResponseData>(jsonObj["Data"].ToString());
                                if (windowCovering.renameDeviceData == null)
                                {
                                    deviceRenameAllData.errorMessageBase = "网关返回的数据为空";
                                }
                                else
                                {
                                    deviceRenameAllData.deviceRenameData = windowCovering.renameDeviceData;
                                }
                                CommonDevice cachedCovering = Gateway.DeviceList.Find(obj =>
                                        obj.DeviceID == windowCovering.DeviceID &&
                                        obj.DeviceAddr == windowCovering.DeviceAddr &&
                                        obj.DeviceEpoint == windowCovering.DeviceEpoint
                                );
                                if (cachedCovering != null)
                                {
                                    cachedCovering.DeviceName = windowCovering.renameDeviceData.DeviceName;
                                    LocalFileUtils.SaveDeviceInfo(cachedCovering, cachedCovering.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.Thermostat:
                                ThermostatObj thermostat = new ThermostatObj()
                                {
                                    DeviceID = jsonObj.Value<int>("Device_ID"),
                                    DeviceAddr = jsonObj.Value<string>("DeviceAddr"),
                                    DeviceEpoint = jsonObj.Value<int>("Epoint"),
                                    DataID = jsonObj.Value<int>("Data_ID"),
                                    CurrentGateWayId = Gateway.CurrentGateWayId
                                };
                                thermostat.renameDeviceData = JsonConvert.DeserializeObject<DeviceRenameResponseData>(jsonObj["Data"].ToString());
                                if (thermostat.renameDeviceData == null)
                                {
                                    deviceRenameAllData.errorMessageBase = "网关返回的数据为空";
                                }
                                else
                                {
                                    deviceRenameAllData.deviceRenameData = thermostat.renameDeviceData;
                                }
                                CommonDevice cachedThermostat = Gateway.DeviceList.Find(obj =>
                                        obj.DeviceID == thermostat.DeviceID &&
                                        obj.DeviceAddr == thermostat.DeviceAddr && 
                                        obj.DeviceEpoint == thermostat.DeviceEpoint
                                );
                                if (cachedThermostat != null)
                                {
                                    cachedThermostat.DeviceName = thermostat.renameDeviceData.DeviceName;
                                    LocalFileUtils.SaveDeviceInfo(cachedThermostat, cachedThermostat.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.TemperatureSensor:
                                TemperatureSensor temperatureSensor = new TemperatureSensor()
                                {
                                    DeviceID = jsonObj.Value<int>("Device_ID"),
                                    DeviceAddr = jsonObj.Value<string>("DeviceAddr"),
                                    DeviceEpoint = jsonObj.Value<int>("Epoint"),
                                    DataID = jsonObj.Value<int>("Data_ID"),
                                    CurrentGateWayId = Gateway.CurrentGateWayId
                                };
                                temperatureSensor.renameDeviceData = JsonConvert.DeserializeObject<DeviceRenameResponseData>(jsonObj["Data"].ToString());
                                if (temperatureSensor.renameDeviceData == null)
                                {
                                    deviceRenameAllData.errorMessageBase = "网关返回的数据为空";
                                }
                                else
                                {
                                    deviceRenameAllData.deviceRenameData = temperatureSensor.renameDeviceData;
                                }
                                CommonDevice cachedSensor = Gateway.DeviceList.Find(obj =>
                                        obj.DeviceID == temperatureSensor.DeviceID &&
                                        obj.DeviceAddr == temperatureSensor.DeviceAddr &&
                                        obj.DeviceEpoint == temperatureSensor.DeviceEpoint
                                );
                                if (cachedSensor != null)
                                {
                                    cachedSensor.DeviceName = temperatureSensor.renameDeviceData.DeviceName;
                                    LocalFileUtils.SaveDeviceInfo(cachedSensor, cachedSensor.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.IASZone:
                                IASZone ias = new IASZone()
                                {
                                    DeviceID = jsonObj.Value<int>("Device_ID"),
                                    DeviceAddr = jsonObj.Value<string>("DeviceAddr"),
                                    DeviceEpoint = jsonObj.Value<int>("Epoint"),
                                    DataID = jsonObj.Value<int>("Data_ID"),
                                    CurrentGateWayId = Gateway.CurrentGateWayId
                                };
                                ias.renameDeviceData = JsonConvert.DeserializeObject<DeviceRenameResponseData>(jsonObj["Data"].ToString());
                                if (ias.renameDeviceData == null)
                                {
                                    deviceRenameAllData.errorMessageBase = "网关返回的数据为空";
                                }
                                else
                                {
                                    deviceRenameAllData.deviceRenameData = ias.renameDeviceData;
                                }
                                CommonDevice cachedZone = Gateway.DeviceList.Find(obj =>
                                        obj.DeviceID == ias.DeviceID &&
                                        obj.DeviceAddr == ias.DeviceAddr &&
                                        obj.DeviceEpoint == ias.DeviceEpoint
                                );
                                if (cachedZone != null)
                                {
                                    cachedZone.DeviceName = ias.renameDeviceData.DeviceName;
                                    LocalFileUtils.SaveDeviceInfo(cachedZone, cachedZone.DeviceEpoint.ToString());
                                }
                                break;
                        }

                    }

                };
                // Subscribing before Send means a reply that comes back while the request is still
                // being sent still reaches the handler. The subscription is removed only after the
                // wait ends.
                Gateway.Actions += action;
                Console.WriteLine("DeviceRename_Actions 启动_" + Gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
            
                //一个字符占1个字节，汉字占3个字节，设备名称不足用0补充
                var byteDeviceNames = new byte[32];
                // deviceName is encoded as UTF-8 into a fixed 32-byte buffer; longer names keep
                // only the whole characters within 32 bytes. Example: an 11-character CJK name is
                // 33 bytes, so its first 10 characters (30 bytes) are kept.
                var values = Encoding.UTF8.GetBytes(deviceName);
                int length = 32 < values.Length ? 32 : values.Length;
                // A byte whose top two bits are 10 (value & 0xC0 equals 0x80) is a UTF-8
                // continuation byte. While the first byte left out is one, the cut moves back a
                // byte, until it falls on the start of a character. The loop runs only for names
                // longer than 32 bytes; for shorter names length equals values.Length and the
                // first condition fails at once.
                while (length < values.Length && (values[length] & 0xC0) == 0x80) { length--; }
                Array.Copy(values, 0, byteDeviceNames, 0, length);
                // All 32 bytes are decoded, not just length, so the zero padding becomes NUL
                // characters. A short name is therefore sent padded: "Lamp" becomes "Lamp"
                // followed by 28 U+0000 characters, which the JSON text carries as escapes.
                deviceName = Encoding.UTF8.GetString(byteDeviceNames);  

                // The command addresses the device by the deviceAddr and deviceEpoint arguments,
                // not by this instance's own fields. It uses the Gateway cluster with command code
                // 0x60 and puts the new name in Data.
                Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
                {
                    {"DeviceAddr", deviceAddr}, //
                    {"Epoint", deviceEpoint}, //
                    {"Cluster_ID", (int)Cluster_ID.Gateway}, //
                    {"Command", 0x60}
                };
                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject()
                {
                    {"DeviceName", deviceName},
                };
                jsonObj.Add("Data", data);

                // The JSON text goes through SecuritySet.Encryption before Send under the topic
                // name "DeviceRename"; the answer is expected on the "DeviceRenameRespon" topic
                // handled above.
                Gateway?.Send("DeviceRename",
                    SecuritySet.Encryption(jsonObj.ToString()));
                Console.WriteLine("DeviceRename" + DateTime.Now.ToString());

                // Polling loop: every 10 ms it checks whether the handler has stored the rename
                // payload, for at most about 1000 ms counted from before, which is roughly 100
                // checks. An error reply does not shorten it.
                DateTime before = DateTime.Now;
                while ((DateTime.Now - before).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (deviceRenameAllData.deviceRenameData != null)
                    {
                        break;
                    }
                }

                // With neither reply data nor an error after the wait, the gateway did not answer.
                if (deviceRenameAllData.deviceRenameData == null && deviceRenameAllData.errorMessageBase == null)
                {
                    deviceRenameAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                // Once the handler is unsubscribed, a late reply no longer reaches it, so the
                // object returned next is final.
                Gateway.Actions -= action;
                Console.WriteLine("DeviceRename" + DateTime.Now.ToString());
                return deviceRenameAllData;
            });
           
        }

        /// <summary>
        /// Result of RenameDeviceNameAsync. deviceRenameData is set on success. Otherwise
        /// errorMessageBase is set, together with errorResponData for a parsed gateway error, when
        /// the gateway reported an error, sent empty Data or did not answer within the wait.
        /// </summary>
        [Serializable]
        public class DeviceRenameAllData
        {
           public string errorMessageBase;
           public ErrorResponData errorResponData;
           public DeviceRenameResponseData deviceRenameData;
        }

        [Serializable]
        public class DeviceRenameResponseData
        {
            /// <summary>
            /// 0=成功，1=失败
            /// </summary>
            public int Result;
            /// <summary>
            /// 设备名称
            /// </summary>
            public string DeviceName;
        }

        /// <summary>
        /// 重置设备为出厂网络
        /// </summary>
        public async void ResetDeviceFactoryAsync(string deviceAddr, int deviceEpoint)
        {
            // 发送数据
            if (Gateway == null) return;
            // The handler is empty and is removed right after Send, so no reply is read. The
            // method contains no await, so despite async void it runs to the end synchronously,
            // and callers get neither a completion signal nor a result.
            Action<string, string> action = (topic, message) =>
            {
               
            };
         
            Gateway.Actions += action;
            // Factory reset uses the Gateway cluster with command 0x61 for the given address and
            // endpoint, sent encrypted under "FactoryReset".
            Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
            {
                { "DeviceAddr", deviceAddr}, //
                { "Epoint", deviceEpoint}, //
                { "Cluster_ID", (int)Cluster_ID.Gateway}, //
                { "Command", 0x61} // 恢复出厂设置，加入允许状态
            };
            Gateway.Send("FactoryReset", SecuritySet.Encryption(jsonObj.ToString()));
            Gateway.Actions -= action;
        }

        /// <summary>
        /// 删除设备的请求数据
        /// </summary>
        public RemoveDeviceData removeDeviceData;

        /// <summary>
        /// 删除设备回复
        /// </summary>
        public RemoveDeviceResponseAllData removeDeviceResponseAllData;

        /// <summary>
        /// 删除设备回复数据
        /// </summary>
        public RemoveDeviceResponseData removeDeviceResponseData;

        /// <summary>
        /// 删除设备
        /// </summary>
        public async Task<RemoveDeviceResponseAllData> DeleteDeviceAsync(RemoveDeviceData removeData)
        {
            // 发送数据
            if (Gateway == null || removeData == null) return null;
            // Same Task.Run and polling structure as RenameDeviceNameAsync. removeData is also
            // checked for null before anything is built or sent.
            return await Task.Run(async () =>
            {
                RemoveDeviceResponseAllData removeDeviceResponseAllData = new RemoveDeviceResponseAllData();
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jsonObj = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            Time = jsonObj.Value<int>("Time"),
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };
                        ErrorResponData deserializeObject = JsonConvert.DeserializeObject<ErrorResponData>(jsonObj["Data"].ToString());
                        if (deserializeObject == null)
                        {
                            removeDeviceResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            removeDeviceResponseAllData.errorResponData = deserializeObject;
                            removeDeviceResponseAllData.errorMessageBase = ErrorMess(deserializeObject.Error);
                        }
                    }
                    // A removal reply stores its payload first, which is what ends the wait, and
                    // then prunes the cached device list.
                    if (topic == gatewayId + "/RemoveDeviceRespon")
                    {
                        // A ZbGateway instance serves here only as a holder for the parsed
                        // RemoveDeviceResponseData, together with the reply's address and Data_ID.
                        ZbGateway removedevice = new ZbGateway()
                        {
                            DeviceAddr = jsonObj.Value<string>("DeviceAddr"),//设备所在的网络地址
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };
                        removedevice.removeDeviceResponseData = JsonConvert.DeserializeObject<RemoveDeviceResponseData>(jsonObj["Data"].ToString());
                        if (removedevice.removeDeviceResponseData == null)
                        {
                            removeDeviceResponseAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            removeDeviceResponseAllData.removeDeviceResponseData = removedevice.removeDeviceResponseData;
                        }

                        // The loop walks a copy of Gateway.DeviceList because its body removes
                        // entries from the real list. Removing from a List<T> while a foreach is
                        // enumerating that same list throws InvalidOperationException.
                        foreach (var device in new List<CommonDevice>(Gateway.DeviceList))
                        {
                            var deviceid = device.DeviceID;
                            // The switch tests each cached device's own DeviceID, but the object
                            // built inside each case takes Device_ID, DeviceAddr and Epoint from
                            // the reply. Each cached light or switch in the copy therefore repeats
                            // the lookup for the replied device: the first pass removes the match,
                            // later passes find null, and List.Remove(null) returns false. Every
                            // pass also hands the new object to SaveDeviceInfo.
                            switch ((DeviceType)deviceid)
                            {
                                case DeviceType.DimmableLight:
                                case DeviceType.ColorDimmableLight:
                                case DeviceType.ExtendedColorLight:
                                    ColorDimmableLight dimmableLight = new ColorDimmableLight()
                                    {
                                        DeviceID = jsonObj.Value<int>("Device_ID"),
                                        DeviceAddr = jsonObj.Value<string>("DeviceAddr"),
                                        DeviceEpoint = jsonObj.Value<int>("Epoint"),
                                        DataID = jsonObj.Value<int>("Data_ID"),
                                        CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                                    };
                                    dimmableLight.removeDeviceResponseData = JsonConvert.DeserializeObject<RemoveDeviceResponseData>(jsonObj["Data"].ToString());
                                    CommonDevice cachedLight = Gateway.DeviceList.Find(obj =>
                                        obj.DeviceID == dimmableLight.DeviceID &&
                                        obj.DeviceAddr == dimmableLight.DeviceAddr &&
                                        obj.DeviceEpoint == dimmableLight.DeviceEpoint
                                    );
                                    Gateway.DeviceList.Remove(cachedLight);
                                    LocalFileUtils.SaveDeviceInfo(dimmableLight, dimmableLight.DeviceEpoint.ToString());
                                    break;
                                case DeviceType.OnOffwitch:
                                case DeviceType.DimmerSwitch:
                                    Switch switchObj = new Switch()
                                    {
                                        DeviceID = jsonObj.Value<int>("Device_ID"),//设备ID号
                                        DeviceAddr = jsonObj.Value<string>("DeviceAddr"),//设备所在的网络地址
                                        DeviceEpoint = jsonObj.Value<int>("Epoint"),//设备上的端点
                                        DataID = jsonObj.Value<int>("Data_ID"),
                                        CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                                    };
                                    switchObj.removeDeviceResponseData = JsonConvert.DeserializeObject<RemoveDeviceResponseData>(jsonObj["Data"].ToString());
                                    CommonDevice cachedSwitch = Gateway.DeviceList.Find(obj =>
                                        obj.DeviceID == switchObj.DeviceID &&
                                        obj.DeviceAddr == switchObj.DeviceAddr &&
                                        obj.DeviceEpoint == switchObj.DeviceEpoint
                                    );
                                    Gateway.DeviceList.Remove(cachedSwitch);
                                    LocalFileUtils.SaveDeviceInfo(switchObj, switchObj.DeviceEpoint.ToString());
                                    break;
                            }
                        }
                    }
                };
                Gateway.Actions += action;
                // Unlike rename, the remove command has no top-level DeviceAddr or Epoint. Targets
                // are listed by MAC address inside Data, with command 0x63 on the Gateway cluster.
                Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
                {
                    {"Cluster_ID", (int)Cluster_ID.Gateway}, //
                    {"Command", 0x63}
                };

                Newtonsoft.Json.Linq.JArray jsonArr = new JArray();

                // Each RemoveDeviceListInfo contributes its MacAddr string in list order, and an
                // empty DeviceAddrList sends an empty array.
                foreach (var deviceAddr in removeData.DeviceAddrList)
                {
                    jsonArr.Add(deviceAddr.MacAddr);
                }

                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject()
                {
                    {"CompelClear", removeData.CompelClear},//设置CompelClear值为1，强行删除该设备；=0，删除失败，应用层给出确认提示，是否强行删除
                    { "DeviceAddrList", jsonArr}//要删除的设备数量（含版本号），最大10个设备
                };
                jsonObj.Add("Data", data);
              
                // Sent encrypted under "RemoveDevice"; the handler above listens for
                // "RemoveDeviceRespon".
                Gateway.Send("RemoveDevice", SecuritySet.Encryption(jsonObj.ToString()));

                DateTime before = DateTime.Now;
                // Same 1000 ms poll window as rename.
                while ((DateTime.Now - before).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (removeDeviceResponseAllData.removeDeviceResponseData != null)
                    {
                        break;
                    }
                }

                if (removeDeviceResponseAllData.removeDeviceResponseData == null && removeDeviceResponseAllData.errorMessageBase == null)
                {
                    removeDeviceResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                Gateway.Actions -= action;
                return removeDeviceResponseAllData;
            });
        }

        /// <summary>
        /// Request for DeleteDeviceAsync. CompelClear is copied into the command unchanged,
        /// DeviceAddrList supplies the MAC list, and the list is sent at whatever length it has.
        /// </summary>
        [Serializable]
        public class RemoveDeviceData
        {
            /// <summary>
            /// 设置CompelClear值为1，强行删除该设备；
            /// =0，删除失败，应用层给出确认提示，是否强行删除
            /// </summary>
            public int CompelClear;

            /// <summary>
            /// 要删除的设备数量（含版本号），最大10个设备
            /// </summary>
            public List<RemoveDeviceListInfo> DeviceAddrList = new List<RemoveDeviceListInfo>(); 
        }

        public class RemoveDeviceListInfo
        {
            /// <summary>
            /// MAC地址
            /// </summary>
            public string MacAddr;
        }

        /// <summary>
        /// Result of DeleteDeviceAsync in the same three-slot form. removeDeviceResponseData is set
        /// whenever the reply's Data is non-null, whatever its Result value, so callers must read
        /// Result themselves.
        /// </summary>
        [Serializable]
        public class RemoveDeviceResponseAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public RemoveDeviceResponseData removeDeviceResponseData;
        }

        /// <summary>
        /// Payload of a removal reply: Result plus one DeviceListInfo per device the gateway lists.
        /// DeleteDeviceAsync returns it as parsed and does not read its DeviceList.
        /// </summary>
        [Serializable]
        public class RemoveDeviceResponseData
        {
            /// <summary>
            ///  Result值为0 删除zigbee设备成功，1=失败
            /// </summary>
            public int Result;
            public List<DeviceListInfo> DeviceList = new List<DeviceListInfo>();
        }

        public class DeviceListInfo
        {
            /// <summary>
            /// 当前删除的设备ID
            /// </summary>
            public int Device_ID;

            /// <summary>
            /// MAC地址
            /// </summary>
            public string MacAddr;

            /// <summary>
            /// 该设备分配的端点号
            /// </summary>
            public int Epoint;
        }

        /// <summary>
        /// 远程删除网关设备回复
        /// </summary>
        public RemoveGatewayDeviceListAllData removeGatewayDeviceListAllData;

        /// <summary>
        /// 远程删除网关设备回复数据
        /// </summary>
        public RemoveGatewayDeviceListData removeGatewayDeviceListData;

        /// <summary>
        /// 远程删除网关注册的zigbee设备
        /// </summary>
        public async Task<RemoveGatewayDeviceListAllData> RemoveGatewayDeviceListAsync(string gwId)
        {
            // Both a resolved gateway and the gwId to remove are required; otherwise null is
            // returned and nothing is sent.
            if (Gateway == null || gwId == null)
            {
                return null;
            }
            return await Task.Run(async() =>
            {
                RemoveGatewayDeviceListAllData removeGatewayDeviceListAllData = new  RemoveGatewayDeviceListAllData();
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jsonObj = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            Time = jsonObj.Value<int>("Time"),
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };
                        ErrorResponData deserializeObject = JsonConvert.DeserializeObject<ErrorResponData>(jsonObj["Data"].ToString());
                        if (deserializeObject == null)
                        {
                            removeGatewayDeviceListAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            removeGatewayDeviceListAllData.errorResponData = deserializeObject;
                            removeGatewayDeviceListAllData.errorMessageBase = ErrorMess(deserializeObject.Error);
                        }
                    }
                    // Besides returning the payload, this reply drops every AllGatewayDeviceList
                    // entry whose Gateway.CurrentGateWayId equals the GwId in the reply. That ID
                    // comes from the reply, so it need not equal the gwId argument that was sent.
                    if (topic == gatewayId + "/RemoveEqOfGw_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };
                        gateway.removeGatewayDeviceListData = JsonConvert.DeserializeObject<RemoveGatewayDeviceListData>(jsonObj["Data"].ToString());
                        if (gateway.removeGatewayDeviceListData == null)
                        {
                            removeGatewayDeviceListAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            removeGatewayDeviceListAllData.removeGatewayDeviceListData = gateway.removeGatewayDeviceListData;
                        }

                        // Each AllGatewayDeviceList entry of the removed gateway is taken out, and
                        // the index steps back after each removal.
                        for(int index = 0; index < Gateway.AllGatewayDeviceList.Count; index ++)
                        {
                            var gwdeviceInfo = Gateway.AllGatewayDeviceList[index];
                            if (gateway.removeGatewayDeviceListData.GwId == gwdeviceInfo.Gateway.CurrentGateWayId)
                            {
                                // Example with entries A and B of gateway X and C of gateway Y,
                                // removing X. Index 0 removes A and steps back to -1, and the loop
                                // increment brings it back to 0. B now sits there and is removed
                                // the same way. C then stays at index 0, and the loop ends with
                                // Count 1.
                                Gateway.AllGatewayDeviceList.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                };
                Gateway.Actions += action;

                // Command 0x51 on the Gateway cluster, with Data.GwId naming the gateway; no
                // device address is involved.
                Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
                {
                    { "Cluster_ID", (int)Cluster_ID.Gateway}, //
                    { "Command", 0x51}
                };
                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject()
                {
                    { "GwId",  gwId}
                };
                jsonObj.Add("Data", data);
            
                Gateway.Send("RemoveEqOfGw", SecuritySet.Encryption(jsonObj.ToString()));

                DateTime before = DateTime.Now;
                while ((DateTime.Now - before).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (removeGatewayDeviceListAllData.removeGatewayDeviceListData != null)
                    {
                        break;
                    }
                }

                if (removeGatewayDeviceListAllData.removeGatewayDeviceListData == null && removeGatewayDeviceListAllData.errorMessageBase == null)
                {
                    removeGatewayDeviceListAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                Gateway.Actions -= action;
                return removeGatewayDeviceListAllData;
            });
          
        }

        [Serializable]
        public class RemoveGatewayDeviceListAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public RemoveGatewayDeviceListData removeGatewayDeviceListData;
        }

        /// <summary>
        /// Payload of the RemoveEqOfGw reply: the GwId that drives the pruning above, and the
        /// number of devices the gateway reports as removed.
        /// </summary>
        [Serializable]
        public class RemoveGatewayDeviceListData
        {
            /// <summary>
            /// 网关ID
            /// </summary>
            public string GwId;
            /// <summary>
            /// 网关移除的设备个数
            /// </summary>
            public int RemoveNum;
        }

        /// <summary>
        /// 设备识别控制
        /// </summary>
        public void IdentifyControl(string deviceAddr , int deviceEpoint, int time)
        {
            // 发送数据
            if (Gateway == null) return;
            // As with the factory reset, the handler is empty and is unsubscribed right after
            // Send, so identify only sends the command.
            Action<string, string> action = (topic, message) =>
            {

            };
            Gateway.Actions += action;
            // Identify targets the given address and endpoint on the Identify cluster with command
            // 0. SendMode is the MACACK_APSNOACK value of APSDE_DATA_REQ_SendMode, cast to int.
            Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
            {
                { "DeviceAddr", deviceAddr}, //
                { "Epoint",     deviceEpoint}, //
                { "Cluster_ID",  (int)Cluster_ID.Identify}, //
                { "Command",     0}, //
                { "SendMode",    (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK} //强制发送数据到终端设备1：单播发送数据,如果终端是低功耗节点，那么会先存到网关，等终端唤醒后获取缓存数据。   2：强制发送数据到终端设备；如果终端是低功耗节点，则提前唤醒后立即发送。
            };

            Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject()
            {
                { "Time", time}, //配置时间（单位：秒）：0xFFFF：永久识别，0~0xFFFE识别配置时间
            };
            jsonObj.Add("Data", data);
            // time is sent as given, with no range check against the limits listed in the Data
            // comment, and nothing is returned.
            Gateway.Send("Identify", SecuritySet.Encryption(jsonObj.ToString()));
            Gateway.Actions -= action;
        }

        /// <summary>
        /// 设备主动上报
        /// </summary>
        public DeviceReportResponAllData deviceReportResponAllData;

        /// <summary>
        /// 设备上报的属性数据
        /// </summary>
        public DeviceStatusReportData DeviceStatusReport;

        /// <summary>
        /// Result of ReadAttriAsync; deviceStatusReportData is the field its polling loop checks
        /// for.
        /// </summary>
        [Serializable]
        public class DeviceReportResponAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public DeviceStatusReportData deviceStatusReportData;
        }

        /// <summary>
        /// 获取上报的属性数据
        /// </summary>
        [Serializable]
        public class DeviceStatusReportData
        {
            /// <summary>
            /// 簇ID
            /// </summary>
            public int CluterID;

            /// <summary>
            /// 属性数据
            /// </summary>
            public List<AttributeDataObj> AttriBute = new List<AttributeDataObj>();
        }

        /// <summary>
        /// 主动向网关过去属性数据
        /// </summary>
        public async Task<DeviceReportResponAllData> ReadAttriAsync(Cluster_ID clusterID, AttriButeId attriButeId) 
        {
            // 发送数据
            if (Gateway == null) return null;
            // Reads one attribute of this device, using its own DeviceAddr and DeviceEpoint, and
            // applies the report to cached state as well as returning it. The subscribe, send,
            // poll and unsubscribe steps match the other request methods.
            return await Task.Run(async () =>
            {
                DeviceReportResponAllData deviceReportResponAllData = new DeviceReportResponAllData();
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jsonObj = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            Time = jsonObj.Value<int>("Time"),
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };
                        ErrorResponData deserializeObject = JsonConvert.DeserializeObject<ErrorResponData>(jsonObj["Data"].ToString());
                        if (deserializeObject == null)
                        {
                            deviceReportResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            deviceReportResponAllData.errorResponData = deserializeObject;
                            deviceReportResponAllData.errorMessageBase = ErrorMess(deserializeObject.Error);
                        }
                    }
                    // The report topic is built from this instance's address and endpoint plus the
                    // integer cluster and attribute IDs. For DeviceAddr "ABCD", DeviceEpoint 1,
                    // clusterID casting to 8 and attriButeId to 0, it is
                    // "X/DeviceStatusReport/ABCD/1/8/0". A report for any other attribute of the
                    // same device does not match.
                    if (topic == gatewayId + "/DeviceStatusReport/" + DeviceAddr + "/" + DeviceEpoint + "/" + (int)clusterID + "/" + (int)attriButeId)
                    {
                        int deviceid = jsonObj.Value<int>("Device_ID");
                        // The cached device is looked up by device ID, address and endpoint.
                        CommonDevice commonDevice = Gateway.DeviceList.Find(
                            obj =>
                                obj.DeviceID == deviceid && obj.DeviceAddr == DeviceAddr && obj.DeviceEpoint == DeviceEpoint
                        );
                        // A report for a device that is not in DeviceList is dropped without
                        // filling the result, so the call ends with the timeout text.
                        if (commonDevice == null)
                        {
                            return;
                        }
                        // The branch is chosen by the reply's Device_ID. IDs not listed, window
                        // coverings included, leave the result empty and end in the timeout text.
                        switch ((DeviceType)deviceid)
                        {
                            case DeviceType.DimmableLight:
                            case DeviceType.ColorDimmableLight:
                            case DeviceType.ExtendedColorLight:
                                commonDevice.DeviceStatusReport = JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                                if (commonDevice.DeviceStatusReport == null)
                                {
                                    deviceReportResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                                }
                                else
                                {
                                    deviceReportResponAllData.deviceStatusReportData = commonDevice.DeviceStatusReport;
                                }
                                ColorDimmableLight dimmableLight = commonDevice as ColorDimmableLight;
                                // Level takes each attribute's value in turn, so the last one
                                // wins: values 50 then 80 leave Level at 80. The light is then
                                // passed to ZbGateway.UpdateDeviceStatus.
                                if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.LevelControl)
                                {
                                    List<AttributeDataObj> attributeStatus = commonDevice.DeviceStatusReport.AttriBute;
                                    foreach (var attributeInner in attributeStatus)
                                    {
                                        dimmableLight.Level = attributeInner.AttriButeData;
                                    }
                                    ZbGateway.UpdateDeviceStatus(dimmableLight);
                                }
                                else if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.Switch)
                                {
                                    List<AttributeDataObj> attributeStatus = commonDevice.DeviceStatusReport.AttriBute;
                                    foreach (var attributeInner in attributeStatus)
                                    {
                                        // For a Switch-cluster report, the light's "addr_ep" key,
                                        // the same form as CommonDeviceAddrEpoint, is removed and
                                        // then added again. The new TaskListInfo has TaskType 1,
                                        // Data1 set to the reported value and Data2 0. Removing
                                        // first keeps one entry per key, and with several
                                        // attributes the last one remains.
                                        string deviceaddrepoint = dimmableLight.DeviceAddr + "_" +
                                                                  dimmableLight.DeviceEpoint;
                                        Gateway.sceneTaskInfoList.Remove(deviceaddrepoint);
                                        var taskListInfo = new Scene.TaskListInfo()
                                        {
                                            TaskType = 1,
                                            Data1 = attributeInner.AttriButeData,
                                            Data2 = 0
                                        };
                                        Gateway.sceneTaskInfoList.Add(deviceaddrepoint, taskListInfo);

                                    }
                                }
                                else if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.ColorControl)
                                {
                                    // A ColorControl report is kept in DeviceStatusReport, but no
                                    // colour fields are copied here; only UpdateDeviceStatus is
                                    // called.
                                    ZbGateway.UpdateDeviceStatus(dimmableLight);
                                }
                                break;
                            case DeviceType.OnOffLightSwitch:
                            case DeviceType.DimmerSwitch:
                                commonDevice.DeviceStatusReport = JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                                if (commonDevice.DeviceStatusReport == null)
                                {
                                    deviceReportResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                                }
                                else
                                {
                                    deviceReportResponAllData.deviceStatusReportData = commonDevice.DeviceStatusReport;
                                }
                                Switch switchObj = commonDevice as Switch;
                                // The loop stops at the first DeviceList entry with the same
                                // address and endpoint, whatever its type, through the break at
                                // the end of the body. Only if that entry is a DimmerSwitch or
                                // OnOffLightSwitch and the report is on the Switch cluster does
                                // its AttriButeData take the last reported value.
                                foreach (var deviceOne in Gateway.DeviceList)
                                {
                                    if (deviceOne.DeviceAddr != switchObj.DeviceAddr ||
                                        deviceOne.DeviceEpoint != switchObj.DeviceEpoint)
                                    {
                                        continue;
                                    }
                                    if (deviceOne.Type == DeviceType.DimmerSwitch ||
                                        deviceOne.Type == DeviceType.OnOffLightSwitch)
                                    {
                                        if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.Switch)
                                        {
                                            List<AttributeDataObj> attributeStatus = commonDevice.DeviceStatusReport.AttriBute;
                                            foreach (var attributeInner in attributeStatus)
                                            {
                                                (deviceOne as Switch).AttriButeData = attributeInner.AttriButeData;
                                            }
                                        }
                                    }
                                    break;
                                }
                                break;
                            case DeviceType.Thermostat:
                                commonDevice.DeviceStatusReport =
                                    JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                                // The report is stored on the cached ThermostatObj and assigned to
                                // the result as parsed. Fan-mode and thermostat attributes are
                                // then copied by attribute ID, and UpdateDeviceStatus runs
                                // whichever cluster the report was for.
                                deviceReportResponAllData.deviceStatusReportData = commonDevice.DeviceStatusReport;
                                ThermostatObj thermostat = commonDevice as ThermostatObj;
                                if (thermostat.DeviceStatusReport.CluterID == (int)Cluster_ID.FanControl)
                                {
                                    List<AttributeDataObj> attributeStatus =
                                        thermostat.DeviceStatusReport.AttriBute;
                                    foreach (var attributeInner in attributeStatus)
                                    {
                                        if (attributeInner.AttributeId == (int)AttriButeId.FanMode)
                                        {
                                            thermostat.CurentFanControlMode = attributeInner.AttriButeData;
                                        }
                                    }
                                }
                                if (thermostat.DeviceStatusReport.CluterID == (int)Cluster_ID.Thermostat)
                                {
                                    List<AttributeDataObj> attributeStatus =
                                        thermostat.DeviceStatusReport.AttriBute;
                                    foreach (var attributeInner in attributeStatus)
                                    {
                                        if (attributeInner.AttributeId == (int)AttriButeId.LocalTemperature)
                                        {
                                            // Temperatures and setpoints are divided by 100 with
                                            // integer division, so a reported 2350 becomes 23 and
                                            // the fraction is dropped. The system mode is copied
                                            // unscaled.
                                            thermostat.LocalThermostat = attributeInner.AttriButeData / 100;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.CoolingSetpoint)
                                        {
                                            thermostat.CurentCoolingSetpoint = attributeInner.AttriButeData / 100;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.HeatingSetpoint)
                                        {
                                            thermostat.CurentHeatingSetpoint = attributeInner.AttriButeData / 100;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.SystemMode)
                                        {
                                            thermostat.CurentSystemMode = attributeInner.AttriButeData;
                                        }
                                    }
                                }
                                ZbGateway.UpdateDeviceStatus(thermostat);
                                break;
                            case DeviceType.TemperatureSensor:
                                // Sensor reports are applied to a new TemperatureSensor built from
                                // the reply, not to the cached commonDevice found above. That new
                                // object goes to UpdateDeviceStatus before any temperature or
                                // humidity field is set below.
                                TemperatureSensor sensor = new TemperatureSensor()
                                {
                                    DeviceID = jsonObj.Value<int>("Device_ID"),//设备ID号
                                    DeviceAddr = jsonObj.Value<string>("DeviceAddr"),//设备所在的网络地址
                                    DeviceEpoint = jsonObj.Value<int>("Epoint"),//设备上的端点
                                    DataID = jsonObj.Value<int>("Data_ID"),
                                    CurrentGateWayId = Gateway.CurrentGateWayId
                                };
                                sensor.DeviceStatusReport = JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                                deviceReportResponAllData.deviceStatusReportData = sensor.DeviceStatusReport;
                                ZbGateway.UpdateDeviceStatus(sensor);
                                
                                // Only MeasuredValue, MinMeasuredValue, MaxMeasuredValue and
                                // Tolerance are copied, without scaling. SaveDeviceInfo runs
                                // inside the loop once per attribute, so a report with four
                                // attributes saves four times, and only the last save has all four
                                // set.
                                if (sensor.DeviceStatusReport.CluterID == (int)Cluster_ID.TemperatureMeasurement)//温度
                                {
                                    List<AttributeDataObj> attributeStatus =sensor.DeviceStatusReport.AttriBute;
                                    foreach (var attributeInner in attributeStatus)
                                    {
                                        if (attributeInner.AttributeId == (int)AttriButeId.MeasuredValue)
                                        {
                                            sensor.CurentTemperature = attributeInner.AttriButeData;
                                        }
                                        else if(attributeInner.AttributeId == (int)AttriButeId.MinMeasuredValue)
                                        {
                                            sensor.MinTemperature = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.MaxMeasuredValue)
                                        {
                                            sensor.MaxTemperature = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.Tolerance)
                                        {
                                            sensor.TorleranceTemperature = attributeInner.AttriButeData;
                                        }
                                        LocalFileUtils.SaveDeviceInfo(sensor, sensor.DeviceEpoint.ToString());
                                    }
              
                                }
                                else if (sensor.DeviceStatusReport.CluterID == (int)Cluster_ID.RelativeHumidityMeasurement) //湿度
                                {
                                    List<AttributeDataObj> attributeStatus = sensor.DeviceStatusReport.AttriBute;
                                    foreach (var attributeInner in attributeStatus)
                                    {
                                        if (attributeInner.AttributeId == (int)AttriButeId.MeasuredValue)
                                        {
                                            sensor.CurentHumidity = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.MinMeasuredValue)
                                        {
                                            sensor.MinHumidity = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.MaxMeasuredValue)
                                        {
                                            sensor.MaxHumidity = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.Tolerance)
                                        {
                                            sensor.ToleranceHumidity = attributeInner.AttriButeData;
                                        }
                                        LocalFileUtils.SaveDeviceInfo(sensor, sensor.DeviceEpoint.ToString());
                                    }
                                }
                                
                                // SensorInfoList entries are matched by address and endpoint. The
                                // first report for a sensor adds this new object itself; later
                                // reports copy the same attributes into the stored entry and save
                                // it under the reporting sensor's endpoint.
                                TemperatureSensor find = Gateway.SensorInfoList.Find(obj => obj.DeviceAddr == sensor.DeviceAddr && obj.DeviceEpoint == sensor.DeviceEpoint);
                                if (find == null)
                                {
                                    Gateway.SensorInfoList.Add(sensor);
                                }
                                else
                                {
                                    if (sensor.DeviceStatusReport.CluterID == (int)Cluster_ID.TemperatureMeasurement)//温度
                                    {
                                        List<AttributeDataObj> attributeStatus = sensor.DeviceStatusReport.AttriBute;
                                        foreach (var attributeInner in attributeStatus)
                                        {
                                            if (attributeInner.AttributeId == (int)AttriButeId.MeasuredValue)
                                            {
                                                find.CurentTemperature = attributeInner.AttriButeData;
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.MinMeasuredValue)
                                            {
                                                find.MinTemperature = attributeInner.AttriButeData;
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.MaxMeasuredValue)
                                            {
                                                find.MaxTemperature = attributeInner.AttriButeData;
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.Tolerance)
                                            {
                                                find.TorleranceTemperature = attributeInner.AttriButeData;
                                            }

                                            LocalFileUtils.SaveDeviceInfo(find, sensor.DeviceEpoint.ToString());
                                        }
                                    }
                                    else if (sensor.DeviceStatusReport.CluterID == (int)Cluster_ID.RelativeHumidityMeasurement) //湿度
                                    {
                                        List<AttributeDataObj> attributeStatus = sensor.DeviceStatusReport.AttriBute;
                                        foreach (var attributeInner in attributeStatus)
                                        {
                                            if (attributeInner.AttributeId == (int)AttriButeId.MeasuredValue)
                                            {
                                                find.CurentHumidity = attributeInner.AttriButeData;
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.MinMeasuredValue)
                                            {
                                                find.MinHumidity = attributeInner.AttriButeData;
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.MaxMeasuredValue)
                                            {
                                                find.MaxHumidity = attributeInner.AttriButeData;
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.Tolerance)
                                            {
                                                find.ToleranceHumidity = attributeInner.AttriButeData;
                                            }
                                            LocalFileUtils.SaveDeviceInfo(find, sensor.DeviceEpoint.ToString());
                                        }
                                    }
                                }
                                break;
                        }
                    }
                };

                Gateway.Actions += action;
                // Command 0x6C with a one-element AttriBute array naming the attribute. The
                // cluster in the command is the same clusterID that the report topic above must
                // contain.
                Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
                {
                    { "DeviceAddr", DeviceAddr}, //
                    { "Epoint", DeviceEpoint}, //
                    { "Cluster_ID", (int)clusterID}, //
                    { "Command", 0x6C} // 根据命令设置 读的操作 表示读取基本簇的某一个属性上报
                };

                JArray jsonArray = new JArray();
                JObject jsonAttributeData = new JObject()
                {
                    {"AttriButeId", (int)attriButeId},
                };
                jsonArray.Add(jsonAttributeData);
                
                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject()
                {
                    { "AttriBute", jsonArray}
                };
                jsonObj.Add("Data", data);
                // Sent under "GetDeviceStatus". The answer is awaited on the DeviceStatusReport
                // topic built in the handler, not on a _Respon topic.
                Gateway?.Send("GetDeviceStatus",
                    SecuritySet.Encryption(jsonObj.ToString()));

                DateTime before = DateTime.Now;
                // This read waits up to 5000 ms, longer than the other requests here.
                while ((DateTime.Now - before).TotalMilliseconds < 5000)
                {
                    await Task.Delay(10);
                    // The wait ends when deviceStatusReportData is set. For lights and switches
                    // that happens only when the payload parsed to non-null; for thermostats and
                    // sensors the parsed value is assigned as it is.
                    if (deviceReportResponAllData.deviceStatusReportData != null)
                    {
                        break;
                    }
                }

                if (deviceReportResponAllData.deviceStatusReportData == null && deviceReportResponAllData.errorMessageBase == null)
                {
                    deviceReportResponAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                // After this, later reports on the same topic are no longer applied by this
                // handler.
                Gateway.Actions -= action;
                return deviceReportResponAllData;
            });
        }

        /// <summary>
        /// 主索设备上报的信息
        /// </summary>
        public async void ReadAttri(Cluster_ID clusterID, AttriButeId attriButeId)
        {
            // 发送数据
            if (Gateway == null) return;
            // Shared by the handler and the wait loop through the closure: the handler sets the
            // success text when a branch parses a payload, and the loop stops once it is non-null.
            // Because the method is async void, the caller cannot await it or see result; its only
            // effects are the cache updates the handler makes.
            string result = null;
            
            Action<string, string> action = (topic, message) =>
            {
                string gatewayId = topic.Split('/')[0];
                JObject jsonObj = JObject.Parse(message);

                // Same topic match as ReadAttriAsync, but there is no Error_Respon branch, so a
                // gateway error leaves result null until the 1000 ms wait ends.
                if (topic == gatewayId + "/DeviceStatusReport/" + DeviceAddr + "/" + DeviceEpoint + "/" + (int)clusterID + "/" + (int)attriButeId)
                {
                    int deviceid = jsonObj.Value<int>("Device_ID");
                    CommonDevice commonDevice = Gateway.DeviceList.Find(
                        obj =>
                            obj.DeviceID == deviceid && obj.DeviceAddr == DeviceAddr && obj.DeviceEpoint == DeviceEpoint
                    );
                    if (commonDevice == null)
                    {
                        return;
                    }
                    switch ((DeviceType)deviceid)
                    {
                        case DeviceType.DimmableLight:
                        case DeviceType.ColorDimmableLight:
                        case DeviceType.ExtendedColorLight:
                            commonDevice.DeviceStatusReport = JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                            if (commonDevice.DeviceStatusReport != null)
                            {
                                result = "成功";
                            }
                            ColorDimmableLight dimmableLight = commonDevice as ColorDimmableLight;
                            if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.LevelControl)
                            {
                                List<AttributeDataObj> attributeStatus = commonDevice.DeviceStatusReport.AttriBute;
                                foreach (var attributeInner in attributeStatus)
                                {
                                    dimmableLight.Level = attributeInner.AttriButeData;
                                    Console.WriteLine("获取到的亮度值_" + dimmableLight.Level + "_" +
                                                      Gateway.getGatewayBaseInfo.gwID + "_" + DateTime.Now.ToString());
                                }
                                ZbGateway.UpdateDeviceStatus(dimmableLight);
                            }
                            else if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.Switch)
                            {
                                List<AttributeDataObj> attributeStatus = commonDevice.DeviceStatusReport.AttriBute;
                                foreach (var attributeInner in attributeStatus)
                                {
                                    // Here a Switch-cluster report also sets OnOffStatus on the
                                    // cached light, which ReadAttriAsync does not do, besides
                                    // refreshing the sceneTaskInfoList entry.
                                    dimmableLight.OnOffStatus = attributeInner.AttriButeData;
                                    Console.WriteLine("获取到的开关状态值_" + dimmableLight.OnOffStatus + "_" +
                                                      Gateway.getGatewayBaseInfo.gwID + "_" +
                                                      DateTime.Now.ToString());

                                    string deviceaddrepoint = dimmableLight.DeviceAddr + "_" + dimmableLight.DeviceEpoint;
                                    Gateway.sceneTaskInfoList.Remove(deviceaddrepoint);
                                    var taskListInfo = new Scene.TaskListInfo()
                                    {
                                        TaskType = 1,
                                        Data1 = attributeInner.AttriButeData,
                                        Data2 = 0
                                    };
                                    Gateway.sceneTaskInfoList.Add(deviceaddrepoint, taskListInfo);
                                }
                            }
                            else if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.ColorControl)
                            {
                                ZbGateway.UpdateDeviceStatus(dimmableLight);
                            }
                            // Every light report is saved after the cluster-specific updates
                            // above, whichever cluster it was for.
                            LocalFileUtils.SaveDeviceInfo(dimmableLight, dimmableLight.DeviceEpoint.ToString());
                            break;
                        case DeviceType.OnOffLightSwitch:
                        case DeviceType.DimmerSwitch:
                            commonDevice.DeviceStatusReport = JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                            if (commonDevice.DeviceStatusReport != null)
                            {
                                result = "成功";
                            }

                            Switch switchObj = commonDevice as Switch;
                            // Unlike ReadAttriAsync this loop has no break, so every DeviceList
                            // entry with the same address and endpoint is checked, and each one of
                            // a listed switch type gets the last reported value.
                            foreach (var deviceOne in Gateway.DeviceList)
                            {
                                if (deviceOne.DeviceAddr != switchObj.DeviceAddr ||
                                    deviceOne.DeviceEpoint != switchObj.DeviceEpoint)
                                {
                                    continue;
                                }
                                if (deviceOne.Type == DeviceType.DimmerSwitch ||
                                    deviceOne.Type == DeviceType.OnOffLightSwitch)
                                {
                                    if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.Switch)
                                    {
                                        List<AttributeDataObj> attributeStatus =
                                            commonDevice.DeviceStatusReport.AttriBute;
                                        foreach (var attributeInner in attributeStatus)
                                        {
                                            (deviceOne as Switch).AttriButeData = attributeInner.AttriButeData;
                                        }
                                    }
                                }
                            }
                            break;
                        // Window coverings are handled only in this method. For each DeviceList
                        // entry with the same address and endpoint that is a WindowCoveringDevice,
                        // a WindowCovering-cluster report copies the listed attributes into the
                        // cached Rollershade's Wcd fields, logs each one, and then calls
                        // UpdateDeviceStatus.
                        case DeviceType.WindowCoveringDevice:
                            commonDevice.DeviceStatusReport = JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                            if (commonDevice.DeviceStatusReport != null)
                            {
                                result = "成功";
                            }

                            Rollershade windowCovering = commonDevice as Rollershade;
                            foreach (var deviceOne in Gateway.DeviceList)
                            {
                                if (deviceOne.DeviceAddr != windowCovering.DeviceAddr ||
                                    deviceOne.DeviceEpoint != windowCovering.DeviceEpoint)
                                {
                                    continue;
                                }
                                if (deviceOne.Type == DeviceType.WindowCoveringDevice)
                                {
                                    if (commonDevice.DeviceStatusReport.CluterID == (int)Cluster_ID.WindowCovering)
                                    {
                                        List<AttributeDataObj> attributeStatus =
                                            windowCovering.DeviceStatusReport.AttriBute;
                                        foreach (var attributeInner in attributeStatus)
                                        {
                                            // Each attribute ID selects one Wcd field. Values are
                                            // copied unscaled, and IDs not listed are ignored.
                                            if (attributeInner.AttributeId == (int)AttriButeId.WindowCoveringType)
                                            {
                                                windowCovering.WcdType = attributeInner.AttriButeData;
                                                Console.WriteLine("当前窗帘的类型_" + windowCovering.WcdType + "_" +
                                                                  Gateway.getGatewayBaseInfo.gwID + "_" +
                                                                  DateTime.Now.ToString());
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.CurrentPositionLift)
                                            {
                                                windowCovering.WcdCurrentPositionLift = attributeInner.AttriButeData;
                                                Console.WriteLine("窗帘当前高度_" + windowCovering.WcdCurrentPositionLift + "_" +
                                                                  Gateway.getGatewayBaseInfo.gwID + "_" +
                                                                  DateTime.Now.ToString());
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.CurrentPositionLiftPercentage)
                                            {
                                                windowCovering.WcdCurrentPositionLiftPercentage =
                                                    attributeInner.AttriButeData;
                                                Console.WriteLine("当前窗帘所在的进度（百分）位置_" + windowCovering.WcdCurrentPositionLiftPercentage + "_" +
                                                                  Gateway.getGatewayBaseInfo.gwID + "_" +
                                                                  DateTime.Now.ToString());
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.InstalledOpenLimitLift)
                                            {
                                                windowCovering.WcdInstalledOpenLimitLift = attributeInner.AttriButeData;
                                                Console.WriteLine("窗帘全开所在的位置_" + windowCovering.WcdInstalledOpenLimitLift + "_" +
                                                                  Gateway.getGatewayBaseInfo.gwID + "_" +
                                                                  DateTime.Now.ToString());
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.InstalledClosedLimitLift)
                                            {
                                                windowCovering.WcdInstalledClosedLimitLift = attributeInner.AttriButeData;
                                                Console.WriteLine("窗帘全关所在的位置_" + windowCovering.WcdInstalledClosedLimitLift + "_" +
                                                                  Gateway.getGatewayBaseInfo.gwID + "_" +
                                                                  DateTime.Now.ToString());
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.InstalledOpenLimitTilt)
                                            {
                                                windowCovering.WcdInstalledOpenLimitTilt = attributeInner.AttriButeData;
                                                Console.WriteLine("窗帘全开所在的角度_" + windowCovering.WcdInstalledOpenLimitTilt + "_" +
                                                                  Gateway.getGatewayBaseInfo.gwID + "_" +
                                                                  DateTime.Now.ToString());
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.InstalledClosedLimitTilt)
                                            {
                                                windowCovering.WcdInstalledClosedLimitTilt = attributeInner.AttriButeData;
                                                Console.WriteLine("窗帘全关所在的角度_" + windowCovering.WcdInstalledClosedLimitTilt + "_" +
                                                                  Gateway.getGatewayBaseInfo.gwID + "_" +
                                                                  DateTime.Now.ToString());
                                            }
                                            else if (attributeInner.AttributeId == (int)AttriButeId.WindowCoveringMode)
                                            {
                                                windowCovering.WcdCurrentMode = attributeInner.AttriButeData;
                                                Console.WriteLine("窗帘当前模式_" + windowCovering.WcdCurrentMode + "_" +
                                                                  Gateway.getGatewayBaseInfo.gwID + "_" +
                                                                  DateTime.Now.ToString());
                                            }
                                        }
                                        // UpdateDeviceStatus runs once per matching entry, after
                                        // all its attributes have been copied.
                                        ZbGateway.UpdateDeviceStatus(windowCovering);
                                    }
                                }
                            }
                            break;
                        case DeviceType.Thermostat:
                            commonDevice.DeviceStatusReport = JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                            if (commonDevice.DeviceStatusReport != null)
                            {
                                result = "成功";
                            }
                            ThermostatObj thermostat = commonDevice as ThermostatObj;
                            if (thermostat.DeviceStatusReport.CluterID == (int)Cluster_ID.FanControl)
                            {
                                List<AttributeDataObj> attributeStatus =
                                    thermostat.DeviceStatusReport.AttriBute;
                                foreach (var attributeInner in attributeStatus)
                                {
                                    if (attributeInner.AttributeId == (int)AttriButeId.FanMode)
                                    {
                                        thermostat.CurentFanControlMode = attributeInner.AttriButeData;
                                    }
                                }
                            }
                            if (thermostat.DeviceStatusReport.CluterID == (int)Cluster_ID.Thermostat)
                            {
                                List<AttributeDataObj> attributeStatus =
                                    thermostat.DeviceStatusReport.AttriBute;
                                foreach (var attributeInner in attributeStatus)
                                {
                                    if (attributeInner.AttributeId == (int)AttriButeId.LocalTemperature)
                                    {
                                        // Same integer scaling by 100 as in ReadAttriAsync: 2150
                                        // becomes 21.
                                        thermostat.LocalThermostat = attributeInner.AttriButeData/100;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.CoolingSetpoint)
                                    {
                                        thermostat.CurentCoolingSetpoint = attributeInner.AttriButeData/100;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.HeatingSetpoint)
                                    {
                                        thermostat.CurentHeatingSetpoint = attributeInner.AttriButeData/100;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.SystemMode)
                                    {
                                        thermostat.CurentSystemMode = attributeInner.AttriButeData;
                                    }
                               }
                            }
                            ZbGateway.UpdateDeviceStatus(thermostat);
                            break;
                        case DeviceType.TemperatureSensor:
                            TemperatureSensor sensor = new TemperatureSensor()
                            {
                                DeviceID = jsonObj.Value<int>("Device_ID"),//设备ID号
                                DeviceAddr = jsonObj.Value<string>("DeviceAddr"),//设备所在的网络地址
                                DeviceEpoint = jsonObj.Value<int>("Epoint"),//设备上的端点
                                DataID = jsonObj.Value<int>("Data_ID"),
                                CurrentGateWayId = Gateway.CurrentGateWayId
                            };
                            sensor.DeviceStatusReport = JsonConvert.DeserializeObject<DeviceStatusReportData>(jsonObj["Data"].ToString());
                            // This checks the cached device's report, not the new sensor's, so
                            // result depends on a previous report stored on commonDevice.
                            if (commonDevice.DeviceStatusReport != null)
                            {
                                result = "成功";
                            }
                            if (sensor.DeviceStatusReport.CluterID == (int)Cluster_ID.TemperatureMeasurement)//温度
                            {
                                List<AttributeDataObj> attributeStatus = sensor.DeviceStatusReport.AttriBute;
                                foreach (var attributeInner in attributeStatus)
                                {
                                    if (attributeInner.AttributeId == (int)AttriButeId.MeasuredValue)
                                    {
                                        sensor.CurentTemperature = attributeInner.AttriButeData;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.MinMeasuredValue)
                                    {
                                        sensor.MinTemperature = attributeInner.AttriButeData;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.MaxMeasuredValue)
                                    {
                                        sensor.MaxTemperature = attributeInner.AttriButeData;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.Tolerance)
                                    {
                                        sensor.TorleranceTemperature = attributeInner.AttriButeData;
                                    }
                                    LocalFileUtils.SaveDeviceInfo(sensor, sensor.DeviceEpoint.ToString());
                                }
                            }
                            else if (sensor.DeviceStatusReport.CluterID == (int)Cluster_ID.RelativeHumidityMeasurement) //湿度
                            {
                                List<AttributeDataObj> attributeStatus = sensor.DeviceStatusReport.AttriBute;
                                foreach (var attributeInner in attributeStatus)
                                {
                                    if (attributeInner.AttributeId == (int)AttriButeId.MeasuredValue)
                                    {
                                        sensor.CurentHumidity = attributeInner.AttriButeData;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.MinMeasuredValue)
                                    {
                                        sensor.MinHumidity = attributeInner.AttriButeData;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.MaxMeasuredValue)
                                    {
                                        sensor.MaxHumidity = attributeInner.AttriButeData;
                                    }
                                    else if (attributeInner.AttributeId == (int)AttriButeId.Tolerance)
                                    {
                                        sensor.ToleranceHumidity = attributeInner.AttriButeData;
                                    }
                                    LocalFileUtils.SaveDeviceInfo(sensor, sensor.DeviceEpoint.ToString());
                                }
                            }
                            // Same SensorInfoList merge as in ReadAttriAsync: add on first sight,
                            // otherwise copy the attributes into the stored entry.
                            TemperatureSensor find = Gateway.SensorInfoList.Find(obj => obj.DeviceAddr == sensor.DeviceAddr && obj.DeviceEpoint == sensor.DeviceEpoint);
                            if (find == null)
                            {
                                Gateway.SensorInfoList.Add(sensor);
                            }
                            else
                            {
                                if (sensor.DeviceStatusReport.CluterID == (int)Cluster_ID.TemperatureMeasurement)//温度
                                {
                                    List<AttributeDataObj> attributeStatus = sensor.DeviceStatusReport.AttriBute;
                                    foreach (var attributeInner in attributeStatus)
                                    {
                                        if (attributeInner.AttributeId == (int)AttriButeId.MeasuredValue)
                                        {
                                            find.CurentTemperature = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.MinMeasuredValue)
                                        {
                                            find.MinTemperature = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.MaxMeasuredValue)
                                        {
                                            find.MaxTemperature = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.Tolerance)
                                        {
                                            find.TorleranceTemperature = attributeInner.AttriButeData;
                                        }
                                        LocalFileUtils.SaveDeviceInfo(find, sensor.DeviceEpoint.ToString());
                                    }
                                }
                                else if (sensor.DeviceStatusReport.CluterID == (int)Cluster_ID.RelativeHumidityMeasurement) //湿度
                                {
                                    List<AttributeDataObj> attributeStatus = sensor.DeviceStatusReport.AttriBute;
                                    foreach (var attributeInner in attributeStatus)
                                    {
                                        if (attributeInner.AttributeId == (int)AttriButeId.MeasuredValue)
                                        {
                                            find.CurentHumidity = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.MinMeasuredValue)
                                        {
                                            find.MinHumidity = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.MaxMeasuredValue)
                                        {
                                            find.MaxHumidity = attributeInner.AttriButeData;
                                        }
                                        else if (attributeInner.AttributeId == (int)AttriButeId.Tolerance)
                                        {
                                            find.ToleranceHumidity = attributeInner.AttriButeData;
                                        }
                                        LocalFileUtils.SaveDeviceInfo(find, sensor.DeviceEpoint.ToString());
                                    }
                                }
                            }
                            // Here UpdateDeviceStatus comes last, after the new sensor's fields
                            // are filled and SensorInfoList is merged. ReadAttriAsync calls it
                            // before filling the fields.
                            ZbGateway.UpdateDeviceStatus(sensor);
                            break;
                    }
                }
            };

            Gateway.Actions += action;
            Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
            {
                { "DeviceAddr", DeviceAddr}, //
                { "Epoint", DeviceEpoint}, //
                { "Cluster_ID", (int)clusterID}, //
                { "Command", 0x6C} // 根据命令设置 读的操作 表示读取基本簇的某一个属性上报
            };

            JArray jsonArray = new JArray();
            JObject jsonAttributeData = new JObject()
            {
                {"AttriButeId", (int)attriButeId},
            };
            jsonArray.Add(jsonAttributeData);
            
            Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject()
            {
                { "AttriBute", jsonArray}
            };
            jsonObj.Add("Data", data);
            Gateway?.Send("GetDeviceStatus", SecuritySet.Encryption(jsonObj.ToString()));
            
            DateTime before = DateTime.Now;
            // The wait here is 1000 ms, against 5000 ms in ReadAttriAsync, and it ends as soon as
            // result becomes non-null.
            while ((DateTime.Now - before).TotalMilliseconds < 1000)
            {
                await Task.Delay(10);
                if (result != null)
                {
                    break;
                }
            }
            // Removing the handler after the wait means a report that arrives later is not applied
            // to the cache by this call.
            Gateway.Actions -= action;
        }

        /// <summary>
        /// 可写属性设置回复
        /// </summary>
        public SetWritableValueResponAllData setWritableValueResponAllData;

        /// <summary>
        /// 可写属性设置数据
        /// </summary>
        public SetWritableValueData setWritableValueData;

        /// <summary>
        /// 可写属性设置
        /// </summary>
        public async Task<SetWritableValueResponAllData> SetWritableValueAsync(ZbGateway gateway, int clusterID, SetWritableValueData setWritableValue)
        {
            // 发送数据
            if (gateway == null|| setWritableValue == null) return null;
            // Subscribes and sends through the gateway passed in rather than the Gateway property,
            // while the address and endpoint still come from this instance. The caller therefore
            // chooses which gateway carries the command.
            return await Task.Run(async () =>
            {
                SetWritableValueResponAllData setWritableValueResponAllData = new SetWritableValueResponAllData();
                Action<string, string> action = (topic, message) =>
                {
                    
                    string gatewayId = topic.Split('/')[0];
                    JObject jsonObj = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            Time = jsonObj.Value<int>("Time"),
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };
                        ErrorResponData deserializeObject = JsonConvert.DeserializeObject<ErrorResponData>(jsonObj["Data"].ToString());
                        if (deserializeObject == null)
                        {
                            setWritableValueResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            setWritableValueResponAllData.errorResponData = deserializeObject;
                            setWritableValueResponAllData.errorMessageBase = ErrorMess(deserializeObject.Error);
                        }
                    }
                    // The reply's Data is stored as given. A failure Status still counts as an
                    // answer and ends the wait, so callers must check Status.
                    if (topic == gatewayId + "/SetWritableValue_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                             DeviceID = jsonObj.Value<int>("Device_ID"),
                            DeviceAddr = jsonObj.Value<string>("DeviceAddr"),
                            DeviceEpoint = jsonObj.Value<int>("Epoint"),
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };
                        SetWritableValueResponData data = JsonConvert.DeserializeObject<SetWritableValueResponData>(jsonObj["Data"].ToString());
                        if (data == null)
                        {
                            setWritableValueResponAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            setWritableValueResponAllData.setWritableValueResponData = data;
                        }
                    }
                };
                gateway.Actions += action;
                Console.WriteLine("SetWritableValue_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                // clusterID is an int here and goes into Cluster_ID unchanged; command 0x78
                // carries the four SetWritableValueData fields in Data.
                Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
                {
                    { "DeviceAddr", DeviceAddr}, //
                    { "Epoint", DeviceEpoint}, //
                    { "Cluster_ID", clusterID}, //
                    { "Command", 0x78}, //
                };

                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject()
                {
                    { "Undivided", setWritableValue.Undivided},//是否整除 ，0：是; 1：否
                    { "AttributeId", setWritableValue.AttributeId},//属性ID号： 2个字节
                    { "AttributeDataType", setWritableValue.AttributeDataType},//数据类型 ：1个字节
                    { "AttributeData", setWritableValue.AttributeData}, //属性值
                };
                jsonObj.Add("Data", data);
                gateway.Send("SetWritableValue", SecuritySet.Encryption(jsonObj.ToString()));

                DateTime before = DateTime.Now;
                while ((DateTime.Now - before).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (setWritableValueResponAllData.setWritableValueResponData != null)
                    {
                        break;
                    }
                }

                if (setWritableValueResponAllData.setWritableValueResponData == null && setWritableValueResponAllData.errorMessageBase == null)
                {
                    setWritableValueResponAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                gateway.Actions -= action;
                Console.WriteLine("SetWritableValue_Actions 退出" + DateTime.Now.ToString());
                return setWritableValueResponAllData;
            });
        }

        [Serializable]
        public class SetWritableValueResponAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public SetWritableValueResponData setWritableValueResponData;
        }

        [Serializable]
        public class SetWritableValueResponData
        {
            public int Cluster;    //      簇ID
            public int Status;   // 属性状态数据类型 ，1个字节； =0x01，成功 =0x02,失败
            public int AttributeId; // 属性ID号： 2个字节  与命令对应的AttributeID号，例如设置灯的软启动时间
        }

        /// <summary>
        /// Request for SetWritableValueAsync; each field is copied into the command's Data under
        /// its own name.
        /// </summary>
        [Serializable]
        public class SetWritableValueData
        {
            /// <summary>
            /// 是否整除 ，0：是; 1：否
            /// </summary>
            public int Undivided;
            /// <summary>
            /// 属性ID号： 2个字节
            /// </summary>
            public int AttributeId;
            /// <summary>
            /// 数据类型 ：1个字节
            /// </summary>
            public int AttributeDataType;
            /// <summary>
            /// 属性值
            /// </summary>
            public int AttributeData;
        }

        /// <summary>
        /// 开关控制 暂时为接收开启 关闭大功能 窗帘则暂时只属性读和设置
        /// </summary>
        public void SwitchControl(int command)
        {
            // Only builds and sends: no handler, no wait, no result. command is sent as given on
            // the Switch cluster with the MACACK_APSNOACK send mode, encrypted under
            // "DeviceControl".
            Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
            {
                { "DeviceAddr", DeviceAddr}, //
                { "Epoint", DeviceEpoint}, //
                { "Cluster_ID", (int)Cluster_ID.Switch}, //
                { "Command",    command}, //开开关与关闭开关
                { "SendMode",   (int)APSDE_DATA_REQ_SendMode.MACACK_APSNOACK}
            };
            
            // The null-conditional Send skips sending when no gateway is found.
            Gateway?.Send("DeviceControl", SecuritySet.Encryption(jsonObj.ToString()));
            // When no gateway matches, Gateway?. yields null, which string concatenation prints as
            // empty. The log line therefore appears even when nothing was sent.
            Console.WriteLine("SwitchControl_发送数据_" + jsonObj.ToString() + "_" + Gateway?.getGatewayBaseInfo.gwID +
                              DateTime.Now.ToString());
        }

        /// <summary>
        /// 簇支持的属性列表回复
        /// </summary>
        public ClusterOwnAttributesResponAllData clusterOwnAttributesResponAllData;

        /// <summary>
        /// 簇支持的属性列表数据
        /// </summary>
        public ClusterOwnAttributesResponData clusterOwnAttributesResponData;

        /// <summary>
        /// 设备支持的属性列表查询:簇支持的属性列表
        /// </summary>
        public async Task<ClusterOwnAttributesResponAllData> ClusterOwnAttributesAsync(ZbGateway gateway, int clusterID)
        {
            // Needs only a gateway. The device address and endpoint come from this instance, and
            // clusterID is sent as given.
            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                ClusterOwnAttributesResponAllData clusterOwnAttributesResponAllData = new ClusterOwnAttributesResponAllData();
                Action<string, string> action = (topic, message) =>
                {
                    
                    string gatewayId = topic.Split('/')[0];
                    JObject jsonObj = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            Time = jsonObj.Value<int>("Time"),
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };
                        ErrorResponData deserializeObject = JsonConvert.DeserializeObject<ErrorResponData>(jsonObj["Data"].ToString());
                        if (deserializeObject == null)
                        {
                            clusterOwnAttributesResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            clusterOwnAttributesResponAllData.errorResponData = deserializeObject;
                            clusterOwnAttributesResponAllData.errorMessageBase = ErrorMess(deserializeObject.Error);
                        }
                    }
                    if (topic == gatewayId + "/Cluster/OwnAttributes_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };
                        // Data is deserialized first, which fills Cluster. The JSON member
                        // Attribute does not match the AttributeList field, so the list is filled
                        // by hand from Data.Attribute. For example, Data with Cluster 6 and two
                        // Attribute objects gives Cluster 6 and two AttributeObj entries.
                        zbGateway.clusterOwnAttributesResponData = JsonConvert.DeserializeObject<ClusterOwnAttributesResponData>(jsonObj["Data"].ToString());
                        JArray jArray = JArray.Parse(jsonObj["Data"]["Attribute"].ToString());
                        for (int i = 0; jArray != null && i < jArray.Count; i++)
                        {
                            zbGateway.clusterOwnAttributesResponData.AttributeList.Add(JsonConvert.DeserializeObject<AttributeObj>(jArray[i].ToString()));
                        }

                        if (zbGateway.clusterOwnAttributesResponData == null)
                        {
                            clusterOwnAttributesResponAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            clusterOwnAttributesResponAllData.clusterOwnAttributesResponData = zbGateway.clusterOwnAttributesResponData;
                            Console.WriteLine("Cluster/OwnAttributes_已接收" + DateTime.Now.ToString());
                        }
                    }

                };
                gateway.Actions += action;
                Console.WriteLine("Cluster/OwnAttributes_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                // Command 301 is written in decimal, unlike the hex codes elsewhere, and the
                // request has no Data object.
                Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
                {
                    { "DeviceAddr", DeviceAddr}, //
                    { "Epoint", DeviceEpoint}, //
                    { "Cluster_ID", clusterID}, //
                    { "Command", 301}
                };

                // Sent under "Cluster/OwnAttributes"; the reply topic is the same path with
                // "_Respon" appended, after the gateway ID prefix.
                gateway.Send("Cluster/OwnAttributes", SecuritySet.Encryption(jsonObj.ToString()));
                DateTime before = DateTime.Now;
                while ((DateTime.Now - before).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (clusterOwnAttributesResponAllData.clusterOwnAttributesResponData != null)
                    {
                        break;
                    }
                }

                if (clusterOwnAttributesResponAllData.clusterOwnAttributesResponData == null && clusterOwnAttributesResponAllData.errorMessageBase == null)
                {
                    clusterOwnAttributesResponAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                gateway.Actions -= action;
                Console.WriteLine("Cluster/OwnAttributes_Actions 退出" + DateTime.Now.ToString());
                return clusterOwnAttributesResponAllData;
            });
        }

        [Serializable]
        public class ClusterOwnAttributesResponAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public ClusterOwnAttributesResponData clusterOwnAttributesResponData;
        }
        [Serializable]
        public class ClusterOwnAttributesResponData
        {
            /// <summary>
            /// 簇ID
            /// </summary>
            public int Cluster;
            /// <summary>
            /// 属性列表
            /// </summary>
            public List<AttributeObj> AttributeList = new List<AttributeObj>();
            
        }

        /// <summary>
        /// 簇支持的命令列表回复
        /// </summary>
        public ClusterOwnCommandResponAllData clusterOwnCommandResponAllData;

        /// <summary>
        /// 簇支持的命令列表数据
        /// </summary>
        public ClusterOwnCommandResponData clusterOwnCommandResponData;

        /// <summary>
        /// 设备支持的命令查询：簇支持的命令列表
        /// </summary>
        public async Task<ClusterOwnCommandResponAllData> ClusterOwnCommandAsync(ZbGateway gateway, int clusterID)
        {
            // Same structure as ClusterOwnAttributesAsync, using the "Cluster/OwnCommand" topic
            // and command 302.
            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                ClusterOwnCommandResponAllData clusterOwnCommandResponAllData = new ClusterOwnCommandResponAllData();
                Action<string, string> action = (topic, message) =>
                {
                    
                    string gatewayId = topic.Split('/')[0];
                    JObject jsonObj = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            Time = jsonObj.Value<int>("Time"),
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };
                        ErrorResponData deserializeObject = JsonConvert.DeserializeObject<ErrorResponData>(jsonObj["Data"].ToString());
                        if (deserializeObject == null)
                        {
                            clusterOwnCommandResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            clusterOwnCommandResponAllData.errorResponData = deserializeObject;
                            clusterOwnCommandResponAllData.errorMessageBase = ErrorMess(deserializeObject.Error);
                        }
                    }
                    if (topic == gatewayId + "/Cluster/OwnCommand_Respon")
                    {
                        ZbGateway zbGateway = new ZbGateway()
                        {
                            DataID = jsonObj.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };
                        // Unlike the attribute query, the command list comes from
                        // DeserializeObject alone, with no manual pass over an array.
                        zbGateway.clusterOwnCommandResponData = JsonConvert.DeserializeObject<ClusterOwnCommandResponData>(jsonObj["Data"].ToString());
                        if (zbGateway.clusterOwnCommandResponData == null)
                        {
                            clusterOwnCommandResponAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            clusterOwnCommandResponAllData.clusterOwnCommandResponData = zbGateway.clusterOwnCommandResponData;
                            Console.WriteLine("Cluster/OwnCommand_已接收" + DateTime.Now.ToString());
                        }
                    }

                };
                gateway.Actions += action;
                Console.WriteLine("Cluster/OwnCommand_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                Newtonsoft.Json.Linq.JObject jsonObj = new Newtonsoft.Json.Linq.JObject()
                {
                    { "DeviceAddr", DeviceAddr}, //
                    { "Epoint", DeviceEpoint}, //
                    { "Cluster_ID", clusterID}, //
                    { "Command", 302}
                };

                gateway.Send("Cluster/OwnCommand", SecuritySet.Encryption(jsonObj.ToString()));
                DateTime before = DateTime.Now;
                while ((DateTime.Now - before).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (clusterOwnCommandResponAllData.clusterOwnCommandResponData != null)
                    {
                        break;
                    }
                }

                if (clusterOwnCommandResponAllData.clusterOwnCommandResponData == null && clusterOwnCommandResponAllData.errorMessageBase == null)
                {
                    clusterOwnCommandResponAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                gateway.Actions -= action;
                Console.WriteLine("Cluster/OwnCommand_Actions 退出" + DateTime.Now.ToString());
                return clusterOwnCommandResponAllData;
            });
        }

        [Serializable]
        public class ClusterOwnCommandResponAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public ClusterOwnCommandResponData clusterOwnCommandResponData;
        }

        [Serializable]
        public class ClusterOwnCommandResponData
        {
            /// <summary>
            /// 簇ID
            /// </summary>
            public int Cluster;
            /// <summary>
            /// 命令列表
            /// </summary>
            public List<CommandObj> Command = new List<CommandObj>();
        }

         /// <summary>
         /// 设备Identify信息
         /// </summary>
        [Serializable]
        public class DeviceInfoData
        {
            /// <summary>
            /// 节点总数
            /// </summary>
            public int TotalNum;

            /// <summary>
            /// 设备的编号
            /// </summary>
            public int DeviceNum;

            /// <summary>
            /// zigbee入网时间；
            /// </summary>
            public int JoinTime;

            /// <summary>
            /// 设备标志：1,终端；2,路由；3,协调器
            /// </summary>
            public int ZigbeeType;

            /// <summary>
            /// 16位的网络地址
            /// </summary>
            public int NwkAddr;

            /// <summary>
            /// 设备类型
            /// </summary>
            public int DeviceType;

            /// <summary>
            /// Zigbee标准簇
            /// </summary>
            public int Profile;

            /// <summary>
            /// 设备名称（UTF-8）
            /// </summary>
            public string DeviceName;

            /// <summary>
            /// 当前设备是否在线
            /// </summary>
            public int IsOnline;

            /// <summary>
            /// 输入簇
            /// </summary>
            public List<InClusterObj> InClusterList = new List<InClusterObj>();

            /// <summary>
            /// 输出簇
            /// </summary>
            public List<OutClusterObj> OutClusterList = new List<OutClusterObj>();

            /// <summary>
            /// 状态属性
            /// </summary>
            public List<AttributeStatusObj> AttributeStatus = new List<AttributeStatusObj>();
        }

        public class AttributeStatusObj
        {
            public int ClusterId;

            /// <summary>
            /// 属性ID
            /// </summary>
            public int AttributeId;

            /// <summary>
            /// 属性数据
            /// </summary>
            public int AttributeData;

            public int ReportTime;
        }

        /// <summary>
        /// Each cluster ID is wrapped in its own object, so the InClusterList and OutClusterList
        /// arrays deserialize from arrays of JSON objects, not plain numbers.
        /// </summary>
        public class InClusterObj
        {
            public int InCluster;
        }

        public class OutClusterObj
        {
            public int OutCluster;
        }

        /// <summary>
        /// Entry of a cluster's attribute list, built one at a time from the reply's Attribute
        /// array in ClusterOwnAttributesAsync.
        /// </summary>
        public class AttributeObj
        {
            /// <summary>
            /// 属性ID号：设备上报冗余/特异类型属性值
            /// </summary>
            public int AttributeId;
            /// <summary>
            /// 属性类型
            /// </summary>
            public int AttributeType;
        }

        /// <summary>
        /// Attribute entry inside a status report. The handlers select on AttributeId and copy
        /// AttriButeData, an int, into device fields, dividing by 100 only for thermostat
        /// temperatures and setpoints. Type, length and hex text are carried along but not read by
        /// those handlers.
        /// </summary>
        public class AttributeDataObj
        {
            /// <summary>
            /// 属性ID号 1.主要是所有 2~5：0x00 6~16：0001 17：0b1111111111110110
            /// </summary>
            public int AttributeId;
            /// <summary>
            /// "属性数据类型--具体可查询Group_level.doc文档说明
            /// =1，代表8位的unsigned int类型
            /// =2，代表8位的bool类型(0=false;1=true)模式，主要针对属性值为“On off”场景
            /// 目前涉及“On off”场景的有：智能插座
            /// =3，代表8位的bool类型模式（0=false;1=true），实现主动上报网关，对“模式：NO Holdtime、EndDevice”场景；（结合属性Presen DetectedValue使用）
            /// 目前涉及“0or1”场景的有：门磁传感器
            /// =4，代表8bit的新类型:0B：关闭 1B：自动 2B：手动
            /// =5，代表8bit的新类型：模拟量输入(Analogue Input Type)
            /// 目前涉及此场景的有：智能窗帘
            /// =6，16bit新类型增加system type的定义
            /// 目前涉及此场景的有：温控器
            /// =7，16位的散列数据
            /// 目前涉及此场景的有：智能门锁
            /// "
            /// </summary>
            public int AttriButeDataType;
            /// <summary>
            /// 数据长度
            /// </summary>
            public int AttriButeDataLength;
            /// <summary>
            /// 数据
            /// </summary>
            public int AttriButeData;
            /// <summary>
            /// 数据Hex
            /// </summary>
            public string AttriButeDataHex;
        }

        /// <summary>
        /// Entry of the command list in ClusterOwnCommandResponData, filled by deserializing the
        /// reply's Data.
        /// </summary>
        public class CommandObj
        {
            /// <summary>
            /// 命令ID
            /// </summary>
            public int commandId;
        }

        /// <summary>
        /// 设备请求回复结构
        /// </summary>
        [Serializable]
        public class DeviceBindDelBindData
        {
            /// <summary>
            ///  =0x01成功，
            ///  =0x02无绑定----设备A与设备B没有绑定关系 ，
            ///  =0x03设备A或B在网关中没有注册（不在网关的注册设备列表和未注册设备列表中
            /// </summary>
            public int Status;
        }
    }
}
