/*
 * Wraps the gateway's scene commands as static async request-reply calls over
 * ZbGateway.MainGateWay: getting a new scene ID, reading scenes and their device lists, adding and
 * removing members, renaming, deleting and opening a scene. Each call runs inside Task.Run and
 * returns early if there is no main gateway. Otherwise it attaches a handler to
 * MainGateWay.Actions, sends encrypted JSON on a Scene/... topic, and polls a result holder every
 * 10 ms for up to one second before detaching and returning that holder. The handler parses each
 * incoming message. It fills the holder's error fields from any Error_Respon topic and its data
 * field from the matching _Respon topic. Listing and delete replies also update the shared caches
 * ZbGateway.AllSceneList and MainGateWay.SceneDeviceList, and the nested classes are the request
 * bodies, reply payloads and per-call holders that Json.NET maps to and from JSON.
 */
namespace ZigBee.Device
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using ZigBee.Common;

    /// <summary>
    /// 场景数据
    /// </summary>
    [Serializable]
    public class Scene
    {
        /// <summary>
        ///   网关ID
        /// </summary>
        public string GateWayId;

        /// <summary>
        /// 数据ID
        /// </summary>
        public int DataID;
        /// <summary>
        /// 当前网关的时间戳 
        /// </summary>
        public int Time;
        #region Request主题 ----Scene/成员名/Request
        #region 错误回复主题
        /// <summary>
        /// 错误回复
        /// </summary>
        private ErrorResponData errResponData;
        /// <summary>
        /// 场景错误回复
        /// </summary>
        public SceneErrorRespon sceneErrorRespon;
        /// <summary>
        /// 新场景ID回复综合
        /// </summary>
        public GetSceneIdAllData getSceneIdAllData;
        /// <summary>
        /// 新场景ID回复实体
        /// </summary>
        public GetSceneIdData getSceneIdData;
        /// <summary>
        /// 场景信息综合
        /// </summary>
        public GetSceneAllData getSceneAllData;
        /// <summary>
        /// 场景信息实体
        /// </summary>
        public GetSceneAllInfo sceneGetAllInfo;
        /// <summary>
        /// 场景列表综合
        /// </summary>
        private GetOnlySceneAllData getOnlySceneAllData;
        /// <summary>
        /// 场景列表实体
        /// </summary>
        public GetSceneInfo sceneGetInfo;
        /// <summary>
        /// 场景设备列表综合
        /// </summary>
        public GetSceneDeviceListAllInfo getSceneDeviceListAllInfo;
        /// <summary>
        /// 场景设备列表实体
        /// </summary>
        public GetSceneDeviceListInfo sceneGetDeviceListObj;
        /// <summary>
        /// 添加场景成员综合
        /// </summary>
        public AddSceneMemberResponseAllData addSceneMemberResponseAllData;
        /// <summary>
        /// 添加场景成员回复实体
        /// </summary>
        public AddSceneMemberResponseData addSceneMemberData;
        /// <summary>
        /// 添加场景成员请求实体
        /// </summary>
        public AddSceneMemberData setAddMember;
        /// <summary>
        /// 删除场景成员请求实体
        /// </summary>
        public SceneRemoveMemberData sceneRemoveMemberData;
        /// <summary>
        /// 删除场景成员综合
        /// </summary>
        public RemoveSceneMemberResponseAllData removeSceneMemberResponseAllData;
        /// <summary>
        /// 删除场景成员回复实体
        /// </summary>
        public RemoveSceneMemberResponseData removeSceneMemberResponseData;
        /// <summary>
        /// 场景重命名综合
        /// </summary>
        public SceneRenameResponseAllData sceneRenameResponseAllData;
        /// <summary>
        /// 场景重命名回复实体
        /// </summary>
        public SceneRenameResponseData sceneRenameResponseData;
        /// <summary>
        /// 删除场景综合
        /// </summary>
        public RemoveSceneAllData removeSceneAllData;
        /// <summary>
        /// 删除场景回复实体
        /// </summary>
        public RemoveSceneData removeSceneData;
        /// <summary>
        /// 场景开启综合
        /// </summary>
        public SceneOpenAllData sceneOpenAllData;
        /// <summary>
        /// 场景开启回复实体
        /// </summary>
        public SceneOpenData sceneOpen;
        /// <summary>
        /// 场景中止实体
        /// </summary>
        public SceneBreak sceneBreak;

        /// <summary>
        /// 错误信息
        /// </summary>
        /// <param name="err">错误码</param>
        /// <returns></returns>
        private static string ErrorMess(int err)
        {
            // Starts empty and the switch has no default case, so any code other than 1 to 5
            // returns an empty string. Callers store that as errorMessageBase, which is then
            // non-null, so their later timeout check does not replace it.
            string message = "";
            // Maps the gateway's Error field to Chinese text: 1 the gateway could not parse the
            // command, 2 the coordinator is upgrading or backing up or restoring data, 3 the
            // device, group or scene does not exist, 4 some other error, 5 incomplete data
            // transfer.
            switch (err)
            {
                case 1:
                    message = " 网关无法解析命令数据。";
                    break;
                case 2:
                    message = " 协调器正在升级或备份 / 恢复数据。";
                    break;
                case 3:
                    message = "操作设备 / 组 / 场景不存在";
                    break;
                case 4:
                    message = " 其他错误";
                    break;
                case 5:
                    // By this text, on error 5 the gateway itself closes the client connection;
                    // this class only returns the message and does nothing further about the
                    // connection.
                    message = " 数据传输错误（在某次客户端向网关发送数据的过程中，网关在合理时间范围内接收客户端数据不完整导致该错误发生。如客户端向网关一次发送100个字节的数据，但网关等待接收了一秒只接收了80个字节。发生该错误，网关将主动关闭客户端连接）";
                    break;
            }
            // The error branch of each reply handler in this class calls this method, and it is
            // the only place where an error code is turned into text.
            return message;
        }
        #endregion
        #region 新场景ID请求

        /// <summary>
        /// 请求实体获取一个新场景ID
        /// </summary>
        [Serializable]
        public class SceneBase
        {
            /// <summary>
            /// 场景ID
            /// </summary>
            public int SceneId;
        }
        /// <summary>
        /// 错误回复实体
        /// </summary>
        [Serializable]
        public class ErrorResponData
        {
            /// <summary>
            /// 错误
            /// </summary>
            public int Error;
        }

        /// <summary>
        /// 场景错误回复
        /// </summary>
        [Serializable]
        public class SceneErrorRespon
        {
            /// <summary>
            /// 数据ID
            /// </summary>
            public int Data_ID;
        }
        /// <summary>
        /// 回复综合
        /// </summary>
        [Serializable]
        public class GetSceneIdAllData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// 请求新场景ID实体
            /// </summary>
            public GetSceneIdData getSceneIdData;
        }
        /// <summary>
        /// 返回实体
        /// </summary>
        [Serializable]
        public class GetSceneIdData
        {
            /// <summary>
            /// 新场景号
            /// </summary>
            public int NewScenesId;
            /// <summary>
            /// 场景名称
            /// </summary>
            public string ScenesName;
        }
        /// <summary>
        /// 获得新场景ID
        /// </summary>
        /// <param name="sceneName">新场景名称</param>
        /// <returns></returns>
        public async static Task<GetSceneIdAllData> GetSceneNewIdAsync(string sceneName)
        {
            // Task.Run moves the whole exchange, including the one-second polling wait, onto a
            // thread-pool task; the outer await only hands that task's result back to the caller.
            return await Task.Run(async () =>
            {
                // Result holder shared by the handler and the polling loop below: the handler
                // writes into it, the loop reads it, and it is the object the caller gets back.
                GetSceneIdAllData sceneIdAllData = new GetSceneIdAllData();
                // This exit comes before any handler is attached, so nothing has to be removed
                // from Actions on this path.
                if (ZbGateway.MainGateWay == null)
                {
                    sceneIdAllData.errorMessageBase = "当前没有主网关";
                    return sceneIdAllData;
                }
                // Closure over sceneIdAllData. While attached it is invoked for every message the
                // main gateway raises on Actions, not only for replies to this request.
                Action<string, string> action = (topic, message) =>
                {
                    // The first topic segment is taken as the gateway ID, so the tests below match
                    // that topic under any gateway prefix; for example "abc/Error_Respon" gives
                    // gatewayId "abc" and passes the first test.
                    string gatewayId = topic.Split('/')[0];
                    // Parsing happens before the topic is tested, so every message seen during the
                    // wait is parsed as JSON, whatever its topic.
                    JObject jObject = JObject.Parse(message);
                    #region 错误回复
                    // Any Error_Respon seen while attached fills this holder; Data_ID is read from
                    // the message but not compared with anything in the request.
                    if (topic == gatewayId + "/" + "Error_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        // Only the Data object is deserialized, and its Error field selects the
                        // text through ErrorMess.
                        string jsonData = jObject["Data"].ToString();
                        ErrorResponData errData = JsonConvert.DeserializeObject<ErrorResponData>(jsonData);
                        // A Data value that deserializes to null still counts as an error reply
                        // and gets a fixed message instead of a code.
                        if (errData == null)
                        {
                            sceneIdAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            sceneIdAllData.errorResponData = errData;
                            // errorResponData keeps the raw code, so a caller can still branch on
                            // it when ErrorMess returns empty text for a code outside 1 to 5.
                            sceneIdAllData.errorMessageBase = ErrorMess(errData.Error);
                        }
                    }
                    #region 回复
                    // The two ifs are tested independently, but a topic can equal only one of the
                    // two strings, so at most one branch runs per message.
                    if (topic == gatewayId + "/" + "Scene/GetNewId_Respon")
                    {
                        // A throwaway Scene is built just to carry the parsed payload; only its
                        // getSceneIdData field is read afterwards.
                        Scene sceneTemp = new Scene()
                        {
                            DataID = jObject.Value<int>("Data_ID"),
                            GateWayId = ZbGateway.MainGateWay.CurrentGateWayId
                        };
                        string jsonData = jObject["Data"].ToString();
                        // Json.NET binds NewScenesId and ScenesName from the Data object and,
                        // under its default settings, ignores keys with no matching field.
                        sceneTemp.getSceneIdData = JsonConvert.DeserializeObject<GetSceneIdData>(jsonData);
                        if (sceneTemp.getSceneIdData == null)
                        {
                            sceneIdAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // Not awaited: this starts a separate GetAllInfo exchange with its own
                            // handler that refreshes ZbGateway.AllSceneList in the background,
                            // while this call carries on and may return first.
                            GetSceneAllInfoAsync();
                            // Setting this field is what lets the polling loop below stop before
                            // the second is up.
                            sceneIdAllData.getSceneIdData = sceneTemp.getSceneIdData;
                        }
                    }
                    #endregion 回复
                    #endregion 错误回复
                };
                // The handler is attached before Send so that a reply arriving quickly is not
                // missed.
                ZbGateway.MainGateWay.Actions += action;
                // This start line and the exit line below bracket the time the handler is
                // attached.
                Console.WriteLine("Scene/GetNewId_Actions 启动" + DateTime.Now.ToString());
                #region 发送
                // The name is squeezed into exactly 32 bytes of UTF-8. A name shorter than that is
                // padded with zero bytes, so "Hall1" (5 bytes) becomes "Hall1" followed by 27 NUL
                // characters. A longer name keeps only its whole characters within 32 bytes: 11
                // Chinese characters take 33 bytes, and the first 10 (30 bytes) are kept.
                byte[] bytes = new byte[32];
                // sceneName must not be null, because Encoding.GetBytes throws
                // ArgumentNullException for a null string.
                byte[] nameBytes = Encoding.UTF8.GetBytes(sceneName);
                // Caps the copy at 32 bytes. For a name of 32 bytes or fewer, length equals its
                // byte count and the loop on the next line does nothing.
                int length = 32 < nameBytes.Length ? 32 : nameBytes.Length;
                // A byte whose top two bits are 10 ((b & 0xC0) == 0x80) is a UTF-8 continuation
                // byte, and stepping back over such bytes leaves length at a character start. Take
                // 31 ASCII bytes followed by a 3-byte character: length starts at 32, byte 32 is a
                // continuation so length drops to 31, and byte 31 is the lead byte, so the loop
                // stops.
                while (length < nameBytes.Length && (nameBytes[length] & 0xC0) == 0x80) { length--; }
                // Bytes past length keep the zero value of the new array, and these zeros form the
                // padding.
                Array.Copy(nameBytes, 0, bytes, 0, length);
                // The padded or cut bytes are turned back into a string, so any zero padding is
                // sent as part of ScenesName.
                sceneName = System.Text.Encoding.UTF8.GetString(bytes);
                // Request body: Cluster_ID and Command come from the shared enums, and Data holds
                // only the fitted name.
                JObject send = new JObject()
                {{ "Cluster_ID",(int)Cluster_ID.Gateway},
                 { "Command",(int)Command.SceneGetNewId},
                 { "Data",new JObject {  { "ScenesName",sceneName} } }
                };
                // The JSON text passes through SecuritySet.Encryption before it is sent on the
                // Scene/GetNewId topic. The ?. only matters if the main gateway was cleared after
                // the check at the top.
                ZbGateway.MainGateWay?.Send("Scene/GetNewId", SecuritySet.Encryption(send.ToString()));
                #endregion 发送
                // The deadline starts after sending, so the whole second is spent waiting for the
                // gateway's answer.
                DateTime dateTime = DateTime.Now;
                // Polls in 10 ms steps for up to 1000 ms, about 100 checks, rather than waiting
                // for a signal from the handler.
                while ((DateTime.Now - dateTime).TotalMilliseconds < 1 * 1000)
                {
                    await Task.Delay(10);
                    // Only reply data ends the wait early. An error reply leaves this field null,
                    // so after an Error_Respon the loop still runs the full second before the
                    // error is returned.
                    if (sceneIdAllData.getSceneIdData != null)
                    {
                        break;
                    }
                }
                // With neither reply data nor an error after the wait, the gateway did not answer.
                if (sceneIdAllData.getSceneIdData == null && sceneIdAllData.errorMessageBase == null)
                {
                    sceneIdAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // Actions is shared by every pending call, so detaching here stops this handler
                // from writing into a result that has already been returned.
                ZbGateway.MainGateWay.Actions -= action;
                Console.WriteLine("Scene/GetNewId_Actions 退出" + DateTime.Now.ToString());
                // Callers read errorMessageBase and getSceneIdData. Both can be set if an error
                // and a reply both arrived within the second.
                return sceneIdAllData;
            });
        }
        #endregion 新场景ID请求
        #region 请求场景信息
        /// <summary>
        /// 请求综合
        /// </summary>
        [Serializable]
        public class GetSceneAllData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// 场景设备列表综合实体
            /// </summary>
            public GetSceneAllInfo getSceneAllInfo;
        }

        /// <summary>
        /// 获取场景设备列表综合实体
        /// </summary>
        [Serializable]
        public class GetSceneAllInfo
        {
            /// <summary>
            /// 场景总数
            /// </summary>
            public int ScenesSum;
            /// <summary>
            ///场景个数
            /// </summary>
            public int ScenesNum;
            /// <summary>
            ///场景ID
            /// </summary>
            public int ScenesId;
            /// <summary>
            /// 是否开启（0：否，1：是）
            /// </summary>
            public int IsOpen;
            /// <summary>
            ///场景名称
            /// </summary>
            public string ScenesName;
            /// <summary>
            /// 场景设备总数
            /// </summary>
            public int DeviceSum;
            /// <summary>
            /// 场景设备列表
            /// </summary>
            public List<DeviceListData> DeviceList = new List<DeviceListData>();
        }
        /// <summary>
        ///  场景设备列表
        /// </summary>
        public class DeviceListData
        {
            /// <summary>
            /// 场景设备类型(0：设备，1：传感器关联场景)
            /// </summary>
            public int Type;
            /// <summary>
            ///列表关联场景ID
            /// </summary>
            public int ElseScenesId;
            /// <summary>
            /// 设备IEEE
            /// </summary>
            public string DeviceAddr;
            /// <summary>
            /// 终端号
            /// </summary>
            public int Epoint;
            /// <summary>
            /// 设备名
            /// </summary>
            public string DeviceName;
            /// <summary>
            /// 任务数
            /// </summary>
            public List<TaskListInfo> TaskList = new List<TaskListInfo>();
        }

        /// <summary>
        /// One task of a scene member. AddSceneMemberAsync copies TaskType, Data1 and Data2 into
        /// the request unchanged, and replies fill the same shape inside DeviceListData.TaskList;
        /// this class checks no range or meaning for these values.
        /// </summary>
        public class TaskListInfo
        {
            public int TaskType;
            public int Data1;
            public int Data2;

        }
        /// <summary>
        /// 综合
        /// </summary>
        [Serializable]
        class GetOnlySceneAllData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// 获取场景列表实体
            /// </summary>
            public GetSceneInfo getSceneInfo;
        }

        /// <summary>
        /// 场景列表数据实体
        /// </summary>
        [Serializable]
        public class GetSceneInfo
        {
            /// <summary>
            /// 场景总数
            /// </summary>
            public int ScenesSum;
            /// <summary>
            /// 场景列表
            /// </summary>
            public List<ScenesListInfo> ScenesList = new List<ScenesListInfo>();
        }
        /// <summary>
        /// One entry of GetSceneInfo.ScenesList; Json.NET fills ScenesId, ScenesName and IsOpen by
        /// matching JSON keys to these field names.
        /// </summary>
        public class ScenesListInfo
        {
            public int ScenesId;
            public string ScenesName;
            public int IsOpen;
        }
        /// <summary>
        /// 获取所有场景信息
        /// </summary>
        /// <returns></returns>
        public async static Task<GetSceneAllData> GetSceneAllInfoAsync()
        {
            // Same exchange shape as GetSceneNewIdAsync, except that the gateway answers with one
            // reply per scene, so the handler can run many times for a single request.
            return await Task.Run(async () =>
            {
                GetSceneAllData sceneAllData = new GetSceneAllData();
                // A missing main gateway returns a holder with only errorMessageBase set;
                // getSceneAllInfo stays null.
                if (ZbGateway.MainGateWay == null)
                {
                    sceneAllData.errorMessageBase = "当前没有主网关";
                    return sceneAllData;
                }
                // Each GetAllInfo_Respon overwrites sceneAllData.getSceneAllInfo with the scene it
                // carries, so the holder sees one scene at a time.
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jObject = JObject.Parse(message);
                    #region 错误回复
                    // Same Error_Respon handling as in GetSceneNewIdAsync: the message is
                    // recorded, but the break test below never looks at it.
                    if (topic == gatewayId + "/" + "Error_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        string jsonData = jObject["Data"].ToString();
                        ErrorResponData errData = JsonConvert.DeserializeObject<ErrorResponData>(jsonData);
                        if (errData == null)
                        {
                            sceneAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            sceneAllData.errorResponData = errData;
                            sceneAllData.errorMessageBase = ErrorMess(errData.Error);
                        }
                    }
                    #region 回复
                    if (topic == gatewayId + "/" + "Scene/GetAllInfo_Respon")
                    {
                        // Unlike most handlers, this one reads MainGateWay with ?., so a cleared
                        // main gateway gives a null GateWayId here instead of an exception.
                        Scene sceneTemp = new Scene()
                        {
                            DataID = jObject.Value<int>("Data_ID"),
                            GateWayId = ZbGateway.MainGateWay?.CurrentGateWayId
                        };
                        string jsonData = jObject["Data"].ToString();
                        // Each reply's Data is one whole GetSceneAllInfo: the scene's ID, open
                        // flag, name, device count and device list, plus its position ScenesNum
                        // out of ScenesSum.
                        sceneTemp.sceneGetAllInfo = JsonConvert.DeserializeObject<GetSceneAllInfo>(jsonData);
                        if (sceneTemp.sceneGetAllInfo == null)
                        {
                            sceneAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // The lookup is by ScenesId in the static ZbGateway.AllSceneList,
                            // which all callers share and from which DeleteSceneAsync removes
                            // entries.
                            GetSceneAllInfo cache = ZbGateway.AllSceneList.Find(obj => obj.ScenesId == sceneTemp.sceneGetAllInfo.ScenesId);
                            if (cache == null)
                            {
                                // A scene not yet cached is added as the reply object itself, so
                                // the cache entry and the object returned in getSceneAllInfo can
                                // be the same instance.
                                ZbGateway.AllSceneList.Add(sceneTemp.sceneGetAllInfo);
                            }
                            else
                            {
                                // An existing entry is updated field by field rather than
                                // replaced, so code already holding the cached object sees the new
                                // values. Its DeviceList becomes the reply's list object.
                                cache.DeviceList = sceneTemp.sceneGetAllInfo.DeviceList;
                                cache.DeviceSum = sceneTemp.sceneGetAllInfo.DeviceSum;
                                cache.IsOpen = sceneTemp.sceneGetAllInfo.IsOpen;
                                cache.ScenesId = sceneTemp.sceneGetAllInfo.ScenesId;
                                cache.ScenesName = sceneTemp.sceneGetAllInfo.ScenesName;
                                cache.ScenesNum = sceneTemp.sceneGetAllInfo.ScenesNum;
                                cache.ScenesSum = sceneTemp.sceneGetAllInfo.ScenesSum;
                            }
                            // The last GetAllInfo reply that arrives is returned. The loop breaks
                            // once the reply numbered ScenesSum has come, so the cache holds every
                            // scene.
                            sceneAllData.getSceneAllInfo = sceneTemp.sceneGetAllInfo;
                        }
                    }
                    #endregion 回复
                    #endregion 错误回复
                };
                ZbGateway.MainGateWay.Actions += action;
                Console.WriteLine("Scene/GetAllInfo_Actions 启动" + DateTime.Now.ToString());
                #region 发送
                // The raw command number 807 is sent with no Data object, unlike GetNewId, which
                // takes its number from the Command enum.
                JObject send = new JObject()
                {{ "Cluster_ID",(int)Cluster_ID.Gateway},
                 { "Command",807}
                };
                // Sent on the Scene/GetAllInfo topic after encryption, with the handler already
                // attached to catch the per-scene replies.
                ZbGateway.MainGateWay?.Send("Scene/GetAllInfo", SecuritySet.Encryption(send.ToString()));
                #endregion 发送
                DateTime dateTime = DateTime.Now;
                while ((DateTime.Now - dateTime).TotalMilliseconds < 1 * 1000)
                {
                    await Task.Delay(10);
                    // With ScenesSum 3, a holder showing ScenesNum 1 or 2 keeps polling, and once
                    // it shows 3 the next 10 ms check leaves the loop. If no reply shows equal
                    // values, the loop runs the whole second.
                    if (sceneAllData.getSceneAllInfo != null && sceneAllData.getSceneAllInfo.ScenesNum == sceneAllData.getSceneAllInfo.ScenesSum)
                    {
                        break;
                    }
                }
                // Only a run with neither a scene reply nor an error gets the timeout text. Any
                // scene reply, even without the final one, suppresses it.
                if (sceneAllData.getSceneAllInfo == null && sceneAllData.errorMessageBase == null)
                {
                    sceneAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // Detached after the loop, so per-scene replies that arrive later no longer update
                // AllSceneList through this call.
                ZbGateway.MainGateWay.Actions -= action;
                Console.WriteLine("Scene/GetAllInfo_Actions 退出" + DateTime.Now.ToString());
                return sceneAllData;
            });
        }
        /// <summary>
        /// 获取场景设备列表请求
        /// </summary>
        /// <param name="scenesId">场景ID</param>
        /// <returns></returns>
        public async static Task<GetSceneDeviceListAllInfo> GetSceneDeviceListAsync(int scenesId)
        {
            // Requests one scene's device list with raw command 806 and waits for the reply whose
            // ScenesId equals scenesId.
            return await Task.Run(async () =>
            {
                // Holder for this call; its getSceneDeviceListInfo is set only by a reply for the
                // requested scene.
                GetSceneDeviceListAllInfo sceneDeviceListAllInfo = new GetSceneDeviceListAllInfo();
                if (ZbGateway.MainGateWay == null)
                {
                    sceneDeviceListAllInfo.errorMessageBase = "当前没有主网关";
                    return sceneDeviceListAllInfo;
                }
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jObject = JObject.Parse(message);
                    #region 错误回复
                    // Error replies fill the holder as in the other calls, and do not end the
                    // one-second wait.
                    if (topic == gatewayId + "/" + "Error_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        string jsonData = jObject["Data"].ToString();
                        ErrorResponData errData = JsonConvert.DeserializeObject<ErrorResponData>(jsonData);
                        if (errData == null)
                        {
                            sceneDeviceListAllInfo.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            sceneDeviceListAllInfo.errorResponData = errData;
                            sceneDeviceListAllInfo.errorMessageBase = ErrorMess(errData.Error);
                        }
                    }
                    #region 回复
                    // A reply for another scene that arrives during the wait is cached but not
                    // returned.
                    if (topic == gatewayId + "/" + "Scene/GetDeviceList_Respon")
                    {
                        // Time is read here as well, and GateWayId comes from
                        // getGatewayBaseInfo.gwID instead of CurrentGateWayId as in most other
                        // handlers.
                        Scene sceneTemp = new Scene()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            GateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        string jsonData = jObject["Data"].ToString();
                        // Data maps to GetSceneDeviceListInfo: ScenesId, IsOpen, DeviceSum and a
                        // DeviceList of DeviceListData, each entry with its own TaskList.
                        sceneTemp.sceneGetDeviceListObj = JsonConvert.DeserializeObject<GetSceneDeviceListInfo>(jsonData);
                        if (sceneTemp.sceneGetDeviceListObj == null)
                        {
                            sceneDeviceListAllInfo.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // This cache is MainGateWay.SceneDeviceList, a list on the main
                            // gateway instance, and not the static AllSceneList that
                            // GetSceneAllInfoAsync fills.
                            GetSceneDeviceListInfo cache = ZbGateway.MainGateWay.SceneDeviceList.Find(obj => obj.ScenesId == sceneTemp.sceneGetDeviceListObj.ScenesId);
                            if (cache == null)
                            {
                                // A new entry is the reply object itself, so later changes made
                                // through the returned result also show up in the cache.
                                ZbGateway.MainGateWay.SceneDeviceList.Add(sceneTemp.sceneGetDeviceListObj);
                            }
                            else
                            {
                                // For a scene already cached only DeviceList is swapped in, so its
                                // IsOpen and DeviceSum keep whatever the first cached reply held.
                                cache.DeviceList = sceneTemp.sceneGetDeviceListObj.DeviceList;
                            }
                            // With scenesId 4, a reply for scene 2 is cached but leaves the holder
                            // empty, so polling continues until scene 4's reply or the deadline.
                            if (sceneTemp.sceneGetDeviceListObj.ScenesId == scenesId)
                            {
                                sceneDeviceListAllInfo.getSceneDeviceListInfo = sceneTemp.sceneGetDeviceListObj;
                            }
                        }
                    }
                    #endregion 回复
                    #endregion 错误回复
                };
                ZbGateway.MainGateWay.Actions += action;
                Console.WriteLine("Scene/GetDeviceList_Actions 启动" + DateTime.Now.ToString());
                #region 发送
                // Data carries only ScenesId, and the reply is expected to echo it for the match
                // above.
                JObject send = new JObject()
                {{ "Cluster_ID",(int)Cluster_ID.Gateway},
                 { "Command",806},
                 { "Data",new JObject { { "ScenesId",scenesId} } }
                };
                ZbGateway.MainGateWay?.Send("Scene/GetDeviceList", SecuritySet.Encryption(send.ToString()));
                #endregion 发送
                DateTime dateTime = DateTime.Now;
                while ((DateTime.Now - dateTime).TotalMilliseconds < 1 * 1000)
                {
                    await Task.Delay(10);
                    // Ends the wait as soon as the matching scene's list is in the holder; replies
                    // for other scenes never satisfy this test.
                    if (sceneDeviceListAllInfo.getSceneDeviceListInfo != null)
                    {
                        break;
                    }
                }
                if (sceneDeviceListAllInfo.getSceneDeviceListInfo == null && sceneDeviceListAllInfo.errorMessageBase == null)
                {
                    sceneDeviceListAllInfo.errorMessageBase = " 回复超时，请重新操作";
                }
                // Detached after the loop; from then on this call no longer caches replies into
                // SceneDeviceList.
                ZbGateway.MainGateWay.Actions -= action;
                Console.WriteLine("Scene/GetDeviceList_Actions退出" + DateTime.Now.ToString());
                return sceneDeviceListAllInfo;
            });
        }
        /// <summary>
        /// 场景设备列表综合实体
        /// </summary>
        [Serializable]
        public class GetSceneDeviceListAllInfo
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// 场景设备列表实体
            /// </summary>
            public GetSceneDeviceListInfo getSceneDeviceListInfo;
        }
        /// <summary>
        /// 获取场景设备列表实体
        /// </summary>
        [Serializable]
        public class GetSceneDeviceListInfo
        {
            /// <summary>
            ///场景ID
            /// </summary>
            public int ScenesId;
            /// <summary>
            /// 是否开启（0：否，1：是）
            /// </summary>
            public int IsOpen;
            /// <summary>
            /// 场景设备总数
            /// </summary>
            public int DeviceSum;
            /// <summary>
            /// 场景设备列表
            /// </summary>
            public List<DeviceListData> DeviceList = new List<DeviceListData>();
        }
        #endregion 请求场景信息
        #endregion
        #region 添加场景成员
        /// <summary>
        /// 添加场景成员综合
        /// </summary>
        [Serializable]
        public class AddSceneMemberResponseAllData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// 添加场景成员回复实体
            /// </summary>
            public AddSceneMemberResponseData addSceneMemberResponseData;
        }

        /// <summary>
        /// 添加场景成员回复实体
        /// </summary>
        [Serializable]
        public class AddSceneMemberResponseData
        {
            /// <summary>
            /// 是否成功（0：失败，1：成功）
            /// </summary>
            public int Result;
            /// <summary>
            /// 场景ID
            /// </summary>
            public int ScenesId;
            /// <summary>
            /// 场景设备类型(0：设备，1：传感器关联场景)
            /// </summary>
            public int Type;
            /// <summary>
            /// 关联场景ID
            /// </summary>
            public int ElseScenesId;
            /// <summary>
            /// 设备IEEE
            /// </summary>
            public string DeviceAddr;
            /// <summary>
            /// 终端号
            /// </summary>
            public int Epoint;
            /// <summary>
            /// 设备名
            /// </summary>
            public string DeviceName;
        }

        /// <summary>
        /// 添加场景成员请求实体
        /// </summary>
        [Serializable]
        public class AddSceneMemberData
        {
            /// <summary>
            /// 场景ID
            /// </summary>
            public int ScenesId;
            /// <summary>
            /// 场景设备类型(0：设备，1：传感器关联场景)
            /// </summary>
            public int Type;
            /// <summary>
            /// 关联场景ID
            /// </summary>
            public int ElseScenesId;
            /// <summary>
            /// 设备IEEE
            /// </summary>
            public string DeviceAddr;
            /// <summary>
            /// 终端号
            /// </summary>
            public int Epoint;
            /// <summary>
            /// 任务列表
            /// </summary>
            public List<TaskListInfo> TaskList = new List<TaskListInfo>();
        }
        /// <summary>
        /// - 添加场景成员
        /// </summary>
        /// <param name="sceneMemberData">添加场景成员请求实体</param>
        /// <returns></returns>
        public async static Task<AddSceneMemberResponseAllData> AddSceneMemberAsync(AddSceneMemberData sceneMemberData)
        {
            // Adds one member to a scene: a device endpoint with its tasks when Type is 0, or an
            // entry referenced by ElseScenesId when Type is 1. It then waits for AddMember_Respon.
            return await Task.Run(async () =>
            {
                AddSceneMemberResponseAllData addSceneMemberResponseAllData = new AddSceneMemberResponseAllData();
                // This early return leaves addSceneMemberResponseData null and puts the reason in
                // errorMessageBase.
                if (ZbGateway.MainGateWay == null)
                {
                    addSceneMemberResponseAllData.errorMessageBase = "当前没有主网关";
                    return addSceneMemberResponseAllData;
                }
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jObject = JObject.Parse(message);
                    #region 错误回复
                    // Error replies are recorded as in the other calls. The holder then has both
                    // an error and possibly no data, and the wait still runs its full second.
                    if (topic == gatewayId + "/" + "Error_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        string jsonData = jObject["Data"].ToString();
                        ErrorResponData errData = JsonConvert.DeserializeObject<ErrorResponData>(jsonData);
                        if (errData == null)
                        {
                            addSceneMemberResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            addSceneMemberResponseAllData.errorResponData = errData;
                            addSceneMemberResponseAllData.errorMessageBase = ErrorMess(errData.Error);
                        }
                    }
                    #region 回复
                    // Any AddMember_Respon is accepted; its ScenesId and DeviceAddr are not
                    // compared with the request that was sent.
                    if (topic == gatewayId + "/" + "Scene/AddMember_Respon")
                    {
                        Scene sceneTemp = new Scene()
                        {
                            DataID = jObject.Value<int>("Data_ID"),
                            GateWayId = ZbGateway.MainGateWay.CurrentGateWayId
                        };
                        string jsonData = jObject["Data"].ToString();
                        // Result (0 failure, 1 success) is copied through unchecked. A reply with
                        // Result 0 still ends the wait and comes back without an error message, so
                        // callers must read Result.
                        sceneTemp.addSceneMemberData = JsonConvert.DeserializeObject<AddSceneMemberResponseData>(jsonData);
                        if (sceneTemp.addSceneMemberData == null)
                        {
                            addSceneMemberResponseAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            addSceneMemberResponseAllData.addSceneMemberResponseData = sceneTemp.addSceneMemberData;
                        }
                    }
                    #endregion 回复
                    #endregion 错误回复
                };
                ZbGateway.MainGateWay.Actions += action;
                Console.WriteLine("Scene/AddMember_Actions 启动" + DateTime.Now.ToString());
                #region 发送
                // With a null request nothing is sent, yet the handler is already attached. The
                // loop still waits the full second and ends with the timeout text unless another
                // AddMember reply or an error arrives.
                if (sceneMemberData != null)
                {
                    JObject send = new JObject()
                {{ "Cluster_ID",(int)Cluster_ID.Gateway},
                 { "Command",(int)Command.SceneAddMember},
                };
                    JObject data = new JObject();
                    // Type decides which keys go into Data. DeviceName is never sent, and
                    // ElseScenesId is sent only for Type 1.
                    if(sceneMemberData.Type == 0)
                    {
                        JArray taskList = new JArray();
                        // Each task becomes one JSON object with the same three keys; tasks
                        // {1,10,0} and {2,0,5} give TaskList
                        // [{TaskType:1,Data1:10,Data2:0},{TaskType:2,Data1:0,Data2:5}].
                        sceneMemberData.TaskList.ForEach(taskInfo =>
                        {
                            JObject tInfo = new JObject
                            {
                                { "TaskType",taskInfo.TaskType },
                                { "Data1",taskInfo.Data1 },
                                { "Data2",taskInfo.Data2 },
                            };
                            taskList.Add(tInfo);
                        });
                        // Type 0 Data: ScenesId, Type, DeviceAddr, Epoint and the built TaskList
                        // array.
                        data =  new JObject {
                            { "ScenesId",sceneMemberData.ScenesId},
                            { "Type",sceneMemberData.Type},
                            { "DeviceAddr",sceneMemberData.DeviceAddr},
                            { "Epoint",sceneMemberData.Epoint},
                            { "TaskList",taskList}
                        };
                    }
                    else if(sceneMemberData.Type == 1)
                    {
                        // Type 1 Data: ScenesId, Type and ElseScenesId only; DeviceAddr, Epoint
                        // and TaskList are left out.
                        data = new JObject {
                            { "ScenesId",sceneMemberData.ScenesId},
                            { "Type",sceneMemberData.Type},
                            { "ElseScenesId",sceneMemberData.ElseScenesId}
                        };
                    }
                    // A Type other than 0 or 1 leaves data as the empty JObject created above, so
                    // Data is sent as {}.
                    send.Add("Data", data);
                    ZbGateway.MainGateWay?.Send("Scene/AddMember", SecuritySet.Encryption(send.ToString()));
                }
                #endregion 发送
                DateTime dateTime = DateTime.Now;
                while ((DateTime.Now - dateTime).TotalMilliseconds < 1 * 1000)
                {
                    await Task.Delay(10);
                    // Only a reply payload ends the wait early; an error alone does not.
                    if (addSceneMemberResponseAllData.addSceneMemberResponseData != null)
                    {
                        break;
                    }
                }
                if (addSceneMemberResponseAllData.addSceneMemberResponseData == null && addSceneMemberResponseAllData.errorMessageBase == null)
                {
                    addSceneMemberResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // Detached on every path that attached it, including the one where nothing was
                // sent.
                ZbGateway.MainGateWay.Actions -= action;
                Console.WriteLine("Scene/AddMember_Actions 退出" + DateTime.Now.ToString());
                return addSceneMemberResponseAllData;
            });
        }
        #endregion
        #region 删除场景成员
        /// <summary>
        /// 删除场景成员请求实体
        /// </summary>
        [Serializable]
        public class SceneRemoveMemberData
        {
            /// <summary>
            /// 场景ID
            /// </summary>
            public int ScenesId;
            /// <summary>
            /// 删除成员列表
            /// </summary>
            public List<RemoveSceneDeviceListInfo> DeviceList = new List<RemoveSceneDeviceListInfo>();
        }
        /// <summary>
        /// One member to remove. RemoveSceneMemberAsync sends DeviceAddr and Epoint when Type is 0
        /// and ElseScenesId for any other Type, so only the fields for the chosen Type matter.
        /// </summary>
        public class RemoveSceneDeviceListInfo
        {
            /// <summary>
            /// 场景设备类型(0：设备，1：传感器关联场景)
            /// </summary>
            public int Type;
            /// <summary>
            /// 设备IEEE
            /// </summary>
            public string DeviceAddr;
            /// <summary>
            /// 终端号
            /// </summary>
            public int Epoint;
            /// <summary>
            /// 关联场景ID
            /// </summary>
            public int ElseScenesId;
        }
        /// <summary>
        /// - 删除场景成员综合
        /// </summary>
        [Serializable]
        public class RemoveSceneMemberResponseAllData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// - 删除场景成员回复实体
            /// </summary>
            public RemoveSceneMemberResponseData removeSceneMemberResponseData;
        }

        /// <summary>
        /// - 删除场景成员回复实体
        /// </summary>
        [Serializable]
        public class RemoveSceneMemberResponseData
        {
            /// <summary>
            /// 场景ID
            /// </summary>
            public int ScenesId;
            /// <summary>
            /// 是否成功（0：失败，1：成功，2：部分成功）
            /// </summary>
            public int Result = 2;
            /// <summary>
            /// 场景成员删除结果列表
            /// </summary>
            public List<RemoveSceneDeviceListResponseInfo> RemoveList = new List<RemoveSceneDeviceListResponseInfo>();
        }
        /// <summary>
        ///  场景成员删除结果列表
        /// </summary>
        public class RemoveSceneDeviceListResponseInfo
        {
            /// <summary>
            /// 场景设备类型(0：设备，1：传感器关联场景)
            /// </summary>
            public int Type;
            /// <summary>
            /// 设备IEEE
            /// </summary>
            public string DeviceAddr;
            /// <summary>
            /// 终端号
            /// </summary>
            public int Epoint;
            /// <summary>
            /// 关联场景ID
            /// </summary>
            public int ElseScenesId;
            /// <summary>
            /// 删除结果（0：失败，1：成功）
            /// </summary>
            public int RemoveResult = 2;
        }
        /// <summary>
        /// 删除场景成员
        /// </summary>
        /// <param name="sceneRemoveMemberData">场景成员删除实体</param>
        /// <returns></returns>
        public async static Task<RemoveSceneMemberResponseAllData> RemoveSceneMemberAsync(SceneRemoveMemberData sceneRemoveMemberData)
        {
            // Removes any number of members from one scene in a single RemoveMember request, using
            // raw command 802.
            return await Task.Run(async () =>
            {
                // Holder for this call; removeSceneMemberResponseData stays null unless a
                // RemoveMember reply arrives.
                RemoveSceneMemberResponseAllData removeSceneMemberResponseAllData = new RemoveSceneMemberResponseAllData();
                if (ZbGateway.MainGateWay == null)
                {
                    removeSceneMemberResponseAllData.errorMessageBase = "当前没有主网关";
                    return removeSceneMemberResponseAllData;
                }
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jObject = JObject.Parse(message);
                    #region 错误回复
                    // Error replies set the message but, as in the other calls, do not end the
                    // wait early.
                    if (topic == gatewayId + "/" + "Error_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        string jsonData = jObject["Data"].ToString();
                        ErrorResponData errData = JsonConvert.DeserializeObject<ErrorResponData>(jsonData);
                        if (errData == null)
                        {
                            removeSceneMemberResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            removeSceneMemberResponseAllData.errorResponData = errData;
                            removeSceneMemberResponseAllData.errorMessageBase = ErrorMess(errData.Error);
                        }
                    }
                    #region 回复
                    if (topic == gatewayId + "/" + "Scene/RemoveMember_Respon")
                    {
                        Scene sceneTemp = new Scene()
                        {
                            DataID = jObject.Value<int>("Data_ID"),
                            GateWayId = ZbGateway.MainGateWay.CurrentGateWayId
                        };
                        string jsonData = jObject["Data"].ToString();
                        // Result and each RemoveList entry's RemoveResult start at 2, and Json.NET
                        // keeps those values when the reply leaves the keys out.
                        sceneTemp.removeSceneMemberResponseData = JsonConvert.DeserializeObject<RemoveSceneMemberResponseData>(jsonData);
                        if (sceneTemp.removeSceneMemberResponseData == null)
                        {
                            removeSceneMemberResponseAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // Result is not inspected here. With Result 2 (partial success),
                            // callers look through RemoveList to see which entries were removed.
                            removeSceneMemberResponseAllData.removeSceneMemberResponseData = sceneTemp.removeSceneMemberResponseData;
                        }
                    }
                    #endregion 回复
                    #endregion 错误回复
                };
                ZbGateway.MainGateWay.Actions += action;
                // The log line reads getGatewayBaseInfo.gwID from the main gateway, so that object
                // must be set when this runs.
                Console.WriteLine("Scene/RemoveMember_Actions 启动_" + ZbGateway.MainGateWay.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                #region 发送
                // With a null request nothing is sent, but the handler stays attached for the full
                // second, as in AddSceneMemberAsync.
                if (sceneRemoveMemberData != null)
                {
                    JObject send = new JObject()
                    {
                        { "Cluster_ID",(int)Cluster_ID.Gateway},
                        { "Command",802},
                    };
                    JArray deviceList = new JArray();
                    // A list of one device and one linked scene yields
                    // [{Type:0,DeviceAddr,Epoint},{Type:1,ElseScenesId}]; any Type other than 0
                    // takes the second form.
                    sceneRemoveMemberData.DeviceList.ForEach(deviceInfo =>
                    {
                        if(deviceInfo.Type == 0)
                        {
                            JObject dInfo = new JObject
                            {
                                { "Type",deviceInfo.Type},
                                { "DeviceAddr",deviceInfo.DeviceAddr },
                                { "Epoint",deviceInfo.Epoint },
                            };
                            deviceList.Add(dInfo);
                        }
                        else
                        {
                            JObject dInfo = new JObject
                            {
                                { "Type",deviceInfo.Type},
                                { "ElseScenesId",deviceInfo.ElseScenesId },
                            };
                            deviceList.Add(dInfo);
                        }
                    });
                    // An empty DeviceList still sends a request, with an empty DeviceList array.
                    JObject data = new JObject
                    {
                        { "ScenesId",sceneRemoveMemberData.ScenesId},
                        { "DeviceList",deviceList }
                    };
                    send.Add("Data", data);
                    ZbGateway.MainGateWay?.Send("Scene/RemoveMember", SecuritySet.Encryption(send.ToString()));
                }
                #endregion 发送
                DateTime dateTime = DateTime.Now;
                while ((DateTime.Now - dateTime).TotalMilliseconds < 1 * 1000)
                {
                    await Task.Delay(10);
                    // Stops on the first RemoveMember reply, whatever ScenesId it carries.
                    if (removeSceneMemberResponseAllData.removeSceneMemberResponseData != null)
                    {
                        break;
                    }
                }
                if (removeSceneMemberResponseAllData.removeSceneMemberResponseData == null && removeSceneMemberResponseAllData.errorMessageBase == null)
                {
                    removeSceneMemberResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                ZbGateway.MainGateWay.Actions -= action;
                // Logged after detaching, reading MainGateWay again for its gwID.
                Console.WriteLine("Scene/RemoveMember_Actions 退出_" + ZbGateway.MainGateWay.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                return removeSceneMemberResponseAllData;
            });
        }
        #endregion 删除场景成员
        #region 场景重命名
        /// <summary>
        /// 场景重命令请求综合实体
        /// </summary>
        [Serializable]
        public class SceneRenameResponseAllData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// 场景重命名回复实体
            /// </summary>
            public SceneRenameResponseData sceneRenameResponseData;
        }

        /// <summary>
        /// 场景重命名回复实体
        /// </summary>
        [Serializable]
        public class SceneRenameResponseData
        {
            /// <summary>
            /// 是否成功（0：失败，1：成功）
            /// </summary>
            public int Result;
            /// <summary>
            /// 场景ID
            /// </summary>
            public int ScenesId;
            /// <summary>
            ///场景名称
            /// </summary>
            public string ScenesName;
        }
        /// <summary>
        /// 场景重命名请求
        /// </summary>
        /// <param name="scenesId">场景ID</param>
        /// <param name="scenesName">场景名称</param>
        /// <returns></returns>
        public async static Task<SceneRenameResponseAllData> RenameSceneAsync(int scenesId, string scenesName)
        {
            // Renames one scene with raw command 804. The name is sent exactly as given, without
            // the 32-byte fitting that GetSceneNewIdAsync applies.
            return await Task.Run(async () =>
            {
                SceneRenameResponseAllData sceneRenameResponseAllData = new SceneRenameResponseAllData();
                // This early return sets only the message; sceneRenameResponseData stays null.
                if (ZbGateway.MainGateWay == null)
                {
                    sceneRenameResponseAllData.errorMessageBase = "当前没有主网关";
                    return sceneRenameResponseAllData;
                }
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jObject = JObject.Parse(message);
                    #region 错误回复
                    // Error handling matches the other calls and does not shorten the wait.
                    if (topic == gatewayId + "/" + "Error_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        string jsonData = jObject["Data"].ToString();
                        ErrorResponData errData = JsonConvert.DeserializeObject<ErrorResponData>(jsonData);
                        if (errData == null)
                        {
                            sceneRenameResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            sceneRenameResponseAllData.errorResponData = errData;
                            sceneRenameResponseAllData.errorMessageBase = ErrorMess(errData.Error);
                        }
                    }
                    #region 回复
                    if (topic == gatewayId + "/" + "Scene/Rename_Respon")
                    {
                        Scene sceneTemp = new Scene()
                        {
                            DataID = jObject.Value<int>("DataID"),
                            GateWayId = ZbGateway.MainGateWay.CurrentGateWayId
                        };
                        string jsonData = jObject["Data"].ToString();
                        // The reply echoes ScenesId and ScenesName together with a Result. This
                        // method does not update AllSceneList, so the cached name changes only
                        // when GetSceneAllInfoAsync runs again.
                        sceneTemp.sceneRenameResponseData = JsonConvert.DeserializeObject<SceneRenameResponseData>(jsonData);
                        if (sceneTemp.sceneRenameResponseData == null)
                        {
                            sceneRenameResponseAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            sceneRenameResponseAllData.sceneRenameResponseData = sceneTemp.sceneRenameResponseData;
                        }
                    }
                    #endregion 回复
                    #endregion 错误回复
                };
                ZbGateway.MainGateWay.Actions += action;
                Console.WriteLine("Scene/Rename_Actions 启动_" + ZbGateway.MainGateWay.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                #region 发送
                // Data carries ScenesId and ScenesName; a null scenesName becomes a JSON null
                // value in the request.
                JObject send = new JObject()
                {{ "Cluster_ID",(int)Cluster_ID.Gateway},
                 { "Command",804},
                 { "Data",new JObject { { "ScenesId",scenesId} ,{ "ScenesName",scenesName} } }
                };
                ZbGateway.MainGateWay?.Send("Scene/Rename", SecuritySet.Encryption(send.ToString()));
                #endregion 发送
                DateTime dateTime = DateTime.Now;
                while ((DateTime.Now - dateTime).TotalMilliseconds < 1 * 1000)
                {
                    await Task.Delay(10);
                    // Any Rename reply ends the wait, even one for a different scene.
                    if (sceneRenameResponseAllData.sceneRenameResponseData != null)
                    {
                        break;
                    }
                }
                if (sceneRenameResponseAllData.sceneRenameResponseData == null && sceneRenameResponseAllData.errorMessageBase == null)
                {
                    sceneRenameResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                ZbGateway.MainGateWay.Actions -= action;
                Console.WriteLine("Scene/Rename_Actions 退出_" + ZbGateway.MainGateWay.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                return sceneRenameResponseAllData;
            });
        }
        #endregion 场景重命名
        #region 场景删除
        /// <summary>
        /// 删除场景综合
        /// </summary>
        [Serializable]
        public class RemoveSceneAllData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// 删除场景回复实体
            /// </summary>
            public RemoveSceneData removeSceneData;
        }

        /// <summary>
        /// 删除场景回复实体
        /// </summary>
        [Serializable]
        public class RemoveSceneData
        {
            /// <summary>
            /// 是否成功（0：失败，1：成功）
            /// </summary>
            public int Result;
            /// <summary>
            /// 场景ID
            /// </summary>
            public int ScenesId;
        }
        /// <summary>
        /// 删除场景请求
        /// </summary>
        /// <param name="scenesId"></param>
        /// <returns></returns>
        public async static Task<RemoveSceneAllData> DeleteSceneAsync(int scenesId)
        {
            // Deletes one scene with raw command 803 and, when the reply reports success, drops it
            // from ZbGateway.AllSceneList.
            return await Task.Run(async () =>
            {
                RemoveSceneAllData removeSceneAllData = new RemoveSceneAllData();
                if (ZbGateway.MainGateWay == null)
                {
                    removeSceneAllData.errorMessageBase = "当前没有主网关";
                    return removeSceneAllData;
                }
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jObject = JObject.Parse(message);
                    #region 错误回复
                    // An error reply fills the message but leaves AllSceneList untouched.
                    if (topic == gatewayId + "/" + "Error_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        string jsonData = jObject["Data"].ToString();
                        ErrorResponData errData = JsonConvert.DeserializeObject<ErrorResponData>(jsonData);
                        if (errData == null)
                        {
                            removeSceneAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            removeSceneAllData.errorResponData = errData;
                            removeSceneAllData.errorMessageBase = ErrorMess(errData.Error);
                        }
                    }
                    #region 回复
                    if (topic == gatewayId + "/" + "Scene/Remove_Respon")
                    {
                        Scene sceneTemp = new Scene()
                        {
                            DataID = jObject.Value<int>("Data_ID"),
                            GateWayId = ZbGateway.MainGateWay.CurrentGateWayId
                        };
                        string jsonData = jObject["Data"].ToString();
                        // The reply holds only Result (0 failure, 1 success) and ScenesId.
                        sceneTemp.removeSceneData = JsonConvert.DeserializeObject<RemoveSceneData>(jsonData);
                        if (sceneTemp.removeSceneData == null)
                        {
                            removeSceneAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // The cache is pruned only when the reply's Result reports success.
                            for(int i = 0;i < ZbGateway.AllSceneList.Count; i++)
                            {
                                GetSceneAllInfo cache = ZbGateway.AllSceneList[i];
                                // The Result test sits inside the loop, so with Result 0 the loop
                                // still walks the whole list but removes nothing.
                                if(sceneTemp.removeSceneData.Result == 1 && sceneTemp.removeSceneData.ScenesId == cache.ScenesId)
                                {
                                    ZbGateway.AllSceneList.RemoveAt(i);
                                    // Stepping back keeps the item that slid into slot i from
                                    // being skipped. With ScenesIds [5,7,5] and 5 deleted, index 0
                                    // is removed, i returns to 0 and sees 7, then index 1 holds
                                    // the second 5 and that is removed too, leaving [7].
                                    i--;
                                }
                            }
                            // Only AllSceneList is pruned; MainGateWay.SceneDeviceList keeps any
                            // entry it has for the deleted scene.
                            removeSceneAllData.removeSceneData = sceneTemp.removeSceneData;
                        }
                    }
                    #endregion 回复
                    #endregion 错误回复
                };
                ZbGateway.MainGateWay.Actions += action;
                Console.WriteLine("Scene/Remove_Actions 启动_" + ZbGateway.MainGateWay.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                #region 发送
                // Data carries only the ScenesId to delete.
                JObject send = new JObject()
                {{ "Cluster_ID",(int)Cluster_ID.Gateway},
                 { "Command",803},
                 { "Data",new JObject { { "ScenesId",scenesId} } }
                };
                ZbGateway.MainGateWay?.Send("Scene/Remove", SecuritySet.Encryption(send.ToString()));
                #endregion 发送
                DateTime dateTime = DateTime.Now;
                while ((DateTime.Now - dateTime).TotalMilliseconds < 1 * 1000)
                {
                    await Task.Delay(10);
                    if (removeSceneAllData.removeSceneData != null)
                    {
                        break;
                    }
                }
                if (removeSceneAllData.removeSceneData == null && removeSceneAllData.errorMessageBase == null)
                {
                    removeSceneAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // Detached after the loop, so a Remove reply that arrives later does not prune the
                // cache.
                ZbGateway.MainGateWay.Actions -= action;
                Console.WriteLine("Scene/Remove_Actions 退出_" + ZbGateway.MainGateWay.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                return removeSceneAllData;
            });
        }
        #endregion 场景删除
        #region 场景控制
        /// <summary>
        /// 场景开启综合实体
        /// </summary>
        [Serializable]
        public class SceneOpenAllData
        {
            /// <summary>
            /// 错误信息
            /// </summary>
            public string errorMessageBase;
            /// <summary>
            /// /错误回复实体
            /// </summary>
            public ErrorResponData errorResponData;
            /// <summary>
            /// 场景开启回复实体
            /// </summary>
            public SceneOpenData sceneOpenData;
        }

        /// <summary>
        /// 场景开启回复实体
        /// </summary>
        [Serializable]
        public class SceneOpenData
        {
            /// <summary>
            /// 场景ID
            /// </summary>
            public int ScenesId;
            /// <summary>
            /// 是否成功（0：失败，1：成功）
            /// </summary>
            public int Result;
        }
        /// <summary>
        /// 场景开启
        /// </summary>
        /// <param name="ScenesId">场景Id</param>
        /// <returns></returns>
        public async static Task<SceneOpenAllData> ControlSceneAsync(int ScenesId)
        {
            // Unlike the other calls, a missing main gateway makes this return null rather than a
            // holder with errorMessageBase set, so callers must test for null first.
            if (ZbGateway.MainGateWay == null) 
                return null;
            return await Task.Run(async () =>
            {
                SceneOpenAllData sceneOpenAllData = new SceneOpenAllData();
                // Reached only if MainGateWay became null between the check above and this task
                // starting.
                if (ZbGateway.MainGateWay == null)
                {
                    sceneOpenAllData.errorMessageBase = "当前没有主网关";
                    return sceneOpenAllData;
                }
                Action<string, string> action = (topic, message) =>
                {
                    string gatewayId = topic.Split('/')[0];
                    JObject jObject = JObject.Parse(message);
                    #region 错误回复
                    // Error replies are recorded as elsewhere; the wait does not end early because
                    // of them.
                    if (topic == gatewayId + "/" + "Error_Respon")
                    {
                        ZbGateway gateway = new ZbGateway()
                        {
                            Time = jObject.Value<int>("Time"),
                            DataID = jObject.Value<int>("Data_ID"),
                            CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                        };
                        string jsonData = jObject["Data"].ToString();
                        ErrorResponData errData = JsonConvert.DeserializeObject<ErrorResponData>(jsonData);
                        if (errData == null)
                        {
                            sceneOpenAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            sceneOpenAllData.errorResponData = errData;
                            sceneOpenAllData.errorMessageBase = ErrorMess(errData.Error);
                        }
                    }
                    #region 回复
                    if (topic == gatewayId + "/" + "Scene/Open_Respon")
                    {
                        Scene sceneTemp = new Scene()
                        {
                            DataID = jObject.Value<int>("Data_ID"),
                            GateWayId = ZbGateway.MainGateWay.CurrentGateWayId
                        };
                        string jsonData = jObject["Data"].ToString();
                        // Result (0 failure, 1 success) is passed through, and the IsOpen values
                        // cached in AllSceneList are not changed here.
                        sceneTemp.sceneOpen = JsonConvert.DeserializeObject<SceneOpenData>(jsonData);
                        if (sceneTemp.sceneOpen == null)
                        {
                            sceneOpenAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            sceneOpenAllData.sceneOpenData = sceneTemp.sceneOpen;
                        }
                    }
                    #endregion 回复
                    #endregion 错误回复
                };
                ZbGateway.MainGateWay.Actions += action;
                Console.WriteLine("Scene/Open_Actions 启动_" + ZbGateway.MainGateWay.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                #region 发送
                // Raw command 808, with Data carrying the ScenesId to open.
                JObject send = new JObject()
                {{ "Cluster_ID",(int)Cluster_ID.Gateway},
                                 { "Command",808},
                                 { "Data",new JObject { { "ScenesId",ScenesId } } }
                                };
                ZbGateway.MainGateWay?.Send("Scene/Open", SecuritySet.Encryption(send.ToString()));
                #endregion 发送
                DateTime dateTime = DateTime.Now;
                while ((DateTime.Now - dateTime).TotalMilliseconds < 1 * 1000)
                {
                    await Task.Delay(10);
                    // Any Open reply ends the wait, whatever ScenesId it names.
                    if (sceneOpenAllData.sceneOpenData != null)
                    {
                        break;
                    }
                }
                if (sceneOpenAllData.sceneOpenData == null && sceneOpenAllData.errorMessageBase == null)
                {
                    sceneOpenAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // Detached after the loop, like every other call in this class.
                ZbGateway.MainGateWay.Actions -= action;
                Console.WriteLine("Scene/Open_Actions退出_" + ZbGateway.MainGateWay.getGatewayBaseInfo.gwID + DateTime.Now.ToString());
                return sceneOpenAllData;
            });
        }
        /// <summary>
        /// 场景中止实体
        /// </summary>
        [Serializable]
        public class SceneBreak
        {
            /// <summary>
            /// 场景ID
            /// </summary>
            public int ScenesId;
        }
        #endregion 场景控制
    }
}
