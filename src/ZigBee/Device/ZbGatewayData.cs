/*
 * Sends command messages to a ZigBee gateway and turns its replies into result objects. Most
 * request methods run on a pool thread and subscribe a reply handler to the gateway's Actions
 * event. They then pass a JSON command through SecuritySet.Encryption to gateway.Send under a
 * topic name, and poll in 10 ms steps until the handler fills a result field or a time limit
 * passes, then unsubscribe. Handlers match replies by the topic text after the first slash and
 * write decoded data or an error text into a holder that the polling loop reads. The two
 * device-list methods instead wait until messages stop arriving and merge devices into a list kept
 * on the gateway. Nested serializable classes at the end give the shapes of the replies and of
 * their holders.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using static ZigBee.Device.CommonDevice;

namespace ZigBee.Device
{
    /// <summary>
    /// Holds one field per kind of gateway reply next to the CommonDevice members, plus static
    /// request methods. Those methods work on a ZbGateway passed in or on ZbGateway.MainGateWay,
    /// never on this instance, so filling a field here is never a side effect of calling them.
    /// </summary>
    public class ZbGatewayData : CommonDevice
    {

        /// <summary>
        /// Type of holder the version request returns; GetZbGwVersionInfoAsync builds a fresh one
        /// for each call and does not store it in this field.
        /// </summary>
        public GetGwVersionAllData getGwVersionAllData = null;
        /// <summary>
        /// 网关版本信息
        /// </summary>
        public GetGwVersionData getGwVersion = null;
        /// <summary>
        /// Type of holder the info request returns; GetZbGwInfoAsync builds its own instance and
        /// writes only gateway.getGwInfo, never this field.
        /// </summary>
        public GetGwAllData getGwAllData = null;
        /// <summary>
        /// 网关信息
        /// </summary>
        public GetGwData getGwInfo = null;
        /// <summary>
        /// Type of holder GwReNameAsync returns; that method builds a new instance per call instead
        /// of setting this field.
        /// </summary>
        public GwReNameAllData gwReNameAllData = null;
        /// <summary>
        /// The rename reply handler writes a field of this name on a short-lived ZbGateway, then
        /// copies the reference into the GwReNameAllData it returns.
        /// </summary>
        public GwReNameData gwRename = null;
        /// <summary>
        /// Type of holder GwSetHomeIdAsync returns, built fresh for each call.
        /// </summary>
        public GwSetHomeIdAllData gwSetHomeIdAllData = null;
        /// <summary>
        /// The HomeId reply handler fills a field of this name on a short-lived ZbGateway and
        /// copies the reference into its holder's gwSetHomeIdData.
        /// </summary>
        public GwSetHomeIdData gwSetHomeId = null;
        /// <summary>
        /// Request methods read getGatewayBaseInfo.gwID from the gateway they are given, in log
        /// lines and in CurrentGateWayId on reply objects. Where that read sits outside the
        /// handler, as in the version request's start-up log line, a null value throws before
        /// anything is sent.
        /// </summary>
        public GatewayBaseInfo getGatewayBaseInfo = null;
        /// <summary>
        /// Record for the main gateway's base data. Its initializers give Command_Id 3 and Retain 0
        /// whenever an instance is created without those values.
        /// </summary>
        public MainGatewayBaseInfo getMainGatewayBaseInfo = null;
        /// <summary>
        /// Type of holder GwLinuxResetAsync returns. Its Result starts at 2, the value that
        /// method's wait loop reads as no reply yet.
        /// </summary>
        public GwLinuxResetResponData gwLinuxResetResponData = null;
        /// <summary>
        /// Type of holder GwRebootAsync returns, with the same starting Result of 2 and the same
        /// meaning for its wait loop.
        /// </summary>
        public GwRebootResponData gwRebootResponData = null;
        /// <summary>
        /// 获取网关配置文件
        /// </summary>
        public SaveNVFileResponseAllData saveNVFileResponseData = null;
        /// <summary>
        /// The SaveNVFile reply handler writes a field of this name on a short-lived ZbGateway
        /// before copying the reference into the SaveNVFileResponseAllData it returns.
        /// </summary>
        public SaveNVFileResponseData zbGwOperationSaveNVFileData = null;
        /// <summary>
        /// Type of holder RestoreNV returns, built fresh on each call.
        /// </summary>
        public RestoreNVAllDtta restoreNVAllDtta = null;
        /// <summary>
        /// The RestoreNV reply handler fills a field of this name on a short-lived ZbGateway and
        /// copies it into its holder.
        /// </summary>
        public RestoreNVDtta restoreNVDtta = null;
        /// <summary>
        /// Type of holder UpgradeNVAsync returns. It keeps the reply in a member spelled
        /// bGwOperationUpgradeData, which is the member that method polls.
        /// </summary>
        public ZbGwOperationUpgradeAllData zbGwOperationUpgradeAllData = null;
        /// <summary>
        /// The upgrade reply handler writes a field of this name on a short-lived ZbGateway, then
        /// copies the reference into bGwOperationUpgradeData.
        /// </summary>
        public ZbGwOperationUpgradeData zbGwOperationUpgradeData = null;


        /// <summary>
        /// ZbGw	获取信道
        /// </summary>
        public GwGetChannelResponData zbGwGetChannelResponData = null;
        /// <summary>
        /// Type of holder ChangeChannelAsync returns; its changeChannelResponData becoming non-null
        /// is what ends that method's wait.
        /// </summary>
        public ChangeChannelResponAllData changeChannelResponAllData = null;
        /// <summary>
        /// Shape of the Data object in a ZbGw/ChangeChannel_Respon reply, with a Status and the
        /// channel in force afterwards.
        /// </summary>
        public ChangeChannelResponData changeChannelResponData = null;

        /// <summary>
        /// 获取发射功率
        /// </summary>
        public GwGetPowerResponData gwGetPowerResponData = null;
        /// <summary>
        /// Type of holder GwSetPowerAsync returns; a non-null setPoweResponData in it ends that
        /// method's wait.
        /// </summary>
        public SetPowerResponAllData setPoweResponAllData = null;
        /// <summary>
        /// Shape of the Data object in a ZbGw/SetPower_Respon reply.
        /// </summary>
        public SetPoweResponData setPoweResponData = null;


        /// <summary>
        ///获取网络 ID	PanId
        /// </summary>
        public GetPanIdResponData getPanIdResponData = null;

        /// <summary>
        ///获取 Mac 地址
        /// </summary>
        public GetMacResponData getMacResponData = null;
        /// <summary>
        ///安装码
        /// </summary>
        public InstallCodeResponData installCodeResponData = null;
        /// <summary>
        /// Type of holder GetSceneNewIdAsync returns; its passData is the raw Data string of a
        /// ZbDataPassthrough reply.
        /// </summary>
        public PassthroughAllData passthroughAllData = null;
        /// <summary>
        /// Type of holder SetOrGetAllDataAsync returns, built fresh for each call.
        /// </summary>
        public SetOrGetAllData setOrGetAllData = null;
        /// <summary>
        /// Shape of the Data object in a ZbGw/SetOrGetData_Respon reply.
        /// </summary>
        public SetOrGetData setOrGetData = null;


        /// <summary>
        /// Asks for the gateway's version numbers with command 92 on the GetZbGwVersion topic and
        /// waits up to one second for GetZbGwVersionRespon or Error_Respon. The holder comes back
        /// with getGwVersion set on success; otherwise errorMessageBase carries the gateway's error
        /// text, the empty-data text or the timeout text.
        /// </summary>
        public static async Task<GetGwVersionAllData> GetZbGwVersionInfoAsync(ZbGateway gateway)
        {

            // A null gateway gets null at once, before any handler is subscribed or message sent.
            // Callers therefore have to check for a null result as well as for errorMessageBase.
            if (gateway == null)
            {
                return null;
            }
            // Task.Run moves subscribing, sending and polling onto a pool thread. The outer await
            // then hands back the holder that the inner lambda returns.
            return await Task.Run(async () =>
            {
                // Shared by the handler, which fills it from replies, and by the polling loop
                // below, which reads it; it is also the object the caller receives.
                GetGwVersionAllData getGwVersionData = new GetGwVersionAllData();

                // Runs for every message the gateway raises through Actions while subscribed, not
                // only for replies to this request, so it picks its messages by topic.
                Action<string, string> action = (topic, message) =>
                {
                    // Only the first segment of the topic is taken. For
                    // "GW01/GetZbGwVersionRespon" this gives "GW01", and "GW01" plus
                    // "/GetZbGwVersionRespon" equals the topic again. The test below therefore
                    // depends only on the text after the first slash, and a reply under any id
                    // prefix is accepted.
                    var gatewayId = topic.Split('/')[0];
                    // Parsing comes before the topic tests, so every message seen while subscribed
                    // is parsed. A message that is not a JSON object makes JObject.Parse throw
                    // inside the handler.
                    var task = JObject.Parse(message);
                    // The error and success branches are separate ifs. A later message can
                    // overwrite what an earlier one wrote, so the holder reflects the last
                    // matching reply.
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // The Data member is written back to JSON text and deserialized. A Data
                        // value of JSON null yields a null record, and a message with no Data
                        // member makes task["Data"] null, so ToString throws.
                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        // An error reply without a record still sets the error text, and
                        // errorResponData stays null. Any non-null errorMessageBase later keeps
                        // the timeout text from being written.
                        if (errorData == null)
                        {
                            getGwVersionData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            getGwVersionData.errorResponData = errorData;
                            // Both the raw record and the text built by ErrorMess from its Error
                            // code are kept, so a caller can show the text or branch on the code.
                            getGwVersionData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Success replies come on GetZbGwVersionRespon, written without an underscore,
                    // unlike most other reply topics in this class.
                    if (topic == gatewayId + "/GetZbGwVersionRespon")
                    {
                        ZbGateway getGwVersionRespon = new ZbGateway
                        {

                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // The short-lived ZbGateway only carries the decoded data. AppVersion and
                        // ZigbeeVersion stay 0 if the reply's Data leaves them out.
                        getGwVersionRespon.getGwVersion = JsonConvert.DeserializeObject<GetGwVersionData>(task["Data"].ToString());

                        // An empty Data leaves getGwVersion null, so the loop below keeps waiting
                        // for the full second. The empty-data text set here then survives, because
                        // the timeout text is written only when errorMessageBase is still null.
                        if (getGwVersionRespon.getGwVersion == null)
                        {
                            getGwVersionData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // Setting this field is what the polling loop watches for, so it is
                            // the only event that ends the wait before one second.
                            getGwVersionData.getGwVersion = getGwVersionRespon.getGwVersion;
                        }
                    }

                };
                // Subscribing before Send matters: a reply raised between sending and subscribing
                // would reach no handler and the call would end in a timeout.
                gateway.Actions += action;

                // This log line reads getGatewayBaseInfo.gwID outside the handler, so a gateway
                // without base info throws here, before the request is sent.
                Console.WriteLine("GetGwVersionData_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                // The command is {"Cluster_ID": <Cluster_ID.Gateway>, "Command": 92} with no Data
                // member.
                JObject getGwVersion = new JObject();
                getGwVersion.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                getGwVersion.Add("Command", 92);

                // JObject.ToString gives indented JSON text, which goes through
                // SecuritySet.Encryption. The first argument is the topic name handed to
                // gateway.Send.
                gateway.Send("GetZbGwVersion", ZigBee.Common.SecuritySet.Encryption(getGwVersion.ToString()));



                // Polls every 10 ms for up to 1000 ms, about 100 checks. A reply handled at 230 ms
                // is seen at the next check, around 240 ms, and the loop leaves.
                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);

                    // Only a success reply ends the wait early. An Error_Respon sets
                    // errorMessageBase but the loop still runs until the second is up.
                    if (getGwVersionData.getGwVersion != null)
                    {
                        break;
                    }

                }
                // The timeout text is written only when neither data nor any error text arrived,
                // so a real error text is never replaced by it.
                if (getGwVersionData.getGwVersion == null && getGwVersionData.errorMessageBase == null)
                {
                    getGwVersionData.errorMessageBase = " 回复超时，请重新操作";
                }

                // After removal no further replies reach the handler, and the holder stops
                // changing before it is returned. A reply arriving later is not recorded anywhere.
                gateway.Actions -= action;
                Console.WriteLine("GetGwVersionData_Actions 退出" + DateTime.Now.ToString());

                // The caller gets the holder even on failure; success is told by getGwVersion
                // being non-null, failure by errorMessageBase.
                return getGwVersionData;
            });

        }


        /// <summary>
        /// Asks for the gateway's details (id, MAC, name, IP and so on). Unlike the other requests,
        /// a successful reply is also stored on gateway.getGwInfo.
        /// </summary>
        public static async Task<GetGwAllData> GetZbGwInfoAsync(ZbGateway gateway)
        {

            // A null gateway returns null; gateway.getGwInfo is only touched when a reply arrives.
            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                // On success its getGwData points to the same GetGwData object that is stored on
                // gateway.getGwInfo.
                GetGwAllData getGwAllData = new GetGwAllData();

                // Handles Error_Respon and GetZbGwInfo_Respon from any gateway id prefix, by the
                // same first-segment test as the version request.
                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            getGwAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            getGwAllData.errorResponData = errorData;
                            getGwAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // The reply topic here has an underscore before Respon, unlike the version
                    // request's GetZbGwVersionRespon.
                    if (topic == gatewayId + "/GetZbGwInfo_Respon")
                    {
                        ZbGateway getGwRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // A successful reply overwrites gateway.getGwInfo. An empty reply leaves
                        // it null.
                        gateway.getGwInfo = JsonConvert.DeserializeObject<GetGwData>(task["Data"].ToString());

                        // The test reads the field just written on the gateway. An empty reply
                        // therefore sets the empty-data text and leaves the holder's getGwData
                        // null, so the wait runs its full second.
                        if (gateway.getGwInfo == null)
                        {
                            getGwAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // Assigns a reference, so the holder and gateway.getGwInfo share one
                            // object, and later changes to one show in the other.
                            getGwAllData.getGwData = gateway.getGwInfo;

                        }
                    }



                };
                // Subscribed before Send, as in the version request, so a quick reply is not
                // missed.
                gateway.Actions += action;
                Console.WriteLine("GetGwData_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                JObject GetZbGwInfo = new JObject();
                GetZbGwInfo.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                // Command 95 with no Data member, sent under the GetZbGwInfo topic.
                GetZbGwInfo.Add("Command", 95);

                gateway.Send("GetZbGwInfo", ZigBee.Common.SecuritySet.Encryption(GetZbGwInfo.ToString()));



                DateTime dt = DateTime.Now;
                // Same polling as the version request: 10 ms steps, one second limit, early exit
                // only on success data.
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (getGwAllData.getGwData != null)
                    {
                        break;
                    }

                }
                // Timeout text only when neither data nor an error text arrived.
                if (getGwAllData.getGwData == null && getGwAllData.errorMessageBase == null)
                {
                    getGwAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                // Once unsubscribed, gateway.getGwInfo keeps whatever the last handled reply put
                // there, whether or not the caller reads the holder.
                gateway.Actions -= action;
                Console.WriteLine("GetGwData_Actions 退出" + DateTime.Now.ToString());

                return getGwAllData;
            });

        }


        /// <summary>
        /// Renames the gateway with command 91 on the GwReName topic, sending the name cut or
        /// padded to 32 bytes as below. It waits up to one second for GwReName_Respon or
        /// Error_Respon, and returns null for a null gateway.
        /// </summary>
        public static async Task<GwReNameAllData> GwReNameAsync(ZbGateway gateway, string gwName)
        {

            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                // Filled by the handler: gwReNameData on success, errorMessageBase and
                // errorResponData on an error reply.
                GwReNameAllData gwRenameAllData = new GwReNameAllData();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            gwRenameAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            gwRenameAllData.errorResponData = errorData;
                            gwRenameAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Success replies arrive on GwReName_Respon; the prefix test works as in the
                    // version request.
                    if (topic == gatewayId + "/GwReName_Respon")
                    {
                        ZbGateway getGwRenameRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // Data is decoded into GwReNameData on a short-lived ZbGateway. GwName
                        // holds whatever text the gateway sends back, with no trimming of zero
                        // characters.
                        getGwRenameRespon.gwRename = JsonConvert.DeserializeObject<GwReNameData>(task["Data"].ToString());

                        if (getGwRenameRespon.gwRename == null)
                        {
                            gwRenameAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            gwRenameAllData.gwReNameData = getGwRenameRespon.gwRename;
                        }
                    }

                };
                // The handler is in place before the name is encoded and the request sent, so no
                // reply can come before it is subscribed.
                gateway.Actions += action;
                Console.WriteLine("GwReName_Actions 启动" + DateTime.Now.ToString());

                // The name is cut or padded to exactly 32 UTF-8 bytes, with zero bytes filling the
                // rest. For example, "Hall" (4 bytes) goes out as "Hall" followed by 28 NUL
                // characters. A 40-byte name keeps only its whole characters within 32 bytes.
                var gwNameBytes = new byte[32];
                // A null gwName makes Encoding.GetBytes throw here, so no request goes out and the
                // returned task fails.
                byte[] nameBytes = Encoding.UTF8.GetBytes(gwName);
                // The copy length is the smaller of 32 and the encoded length, so a long name
                // never overflows the buffer, less the bytes of a character the cut would split.
                // An empty name becomes 32 NULs.
                int length = 32 < nameBytes.Length ? 32 : nameBytes.Length;
                // Bytes of the form 10xxxxxx continue a UTF-8 character, so the cut point steps
                // back until the next byte starts a character. Eleven 3-byte characters give 33
                // bytes: at 32 and 31 the bytes continue a character, at 30 one starts, so 30
                // bytes (10 characters) are kept.
                while (length < nameBytes.Length && (nameBytes[length] & 0xC0) == 0x80) { length--; }
                // Only length bytes are copied; the rest of gwNameBytes stays zero because new
                // byte arrays start zeroed.
                Array.Copy(nameBytes, 0, gwNameBytes, 0, length);
                // Decoding all 32 bytes keeps the trailing zeros as NUL characters in the string.
                // The 30-byte example above becomes 10 characters plus 2 NULs, 12 characters in
                // all.
                gwName = Encoding.UTF8.GetString(gwNameBytes);

                JObject GwReName = new JObject();
                GwReName.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                GwReName.Add("Command", 91);
                {
                    JObject data = new JObject();
                    data.Add("GwName", gwName);
                    GwReName.Add("Data", data);
                }

                // Sent under the GwReName topic after SecuritySet.Encryption, as in the other
                // requests.
                gateway.Send("GwReName", ZigBee.Common.SecuritySet.Encryption(GwReName.ToString()));



                DateTime dt = DateTime.Now;
                // Polls every 10 ms for up to a second; a rename reply with data ends it early, an
                // error reply does not.
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (gwRenameAllData.gwReNameData != null) { break; }
                }
                // The timeout text appears only if no data and no error text came back.
                if (gwRenameAllData.gwReNameData == null && gwRenameAllData.errorMessageBase == null)
                {
                    gwRenameAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("GwReName_Actions 退出" + DateTime.Now.ToString());

                // The caller checks gwReNameData for success and errorMessageBase for the reason
                // of a failure.
                return gwRenameAllData;
            });

        }


        /// <summary>
        /// Sets the gateway's HomeId with command 82 on the GwSetHomeId topic and waits up to one
        /// second for GwSetHomeId_Respon or Error_Respon. It returns null for a null gateway,
        /// otherwise a holder as in the other requests.
        /// </summary>
        public static async Task<GwSetHomeIdAllData> GwSetHomeIdAsync(ZbGateway gateway, int homeId)
        {

            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {

                // Filled by the handler below and read by the polling loop; gwSetHomeIdData is set
                // only by a reply with non-null Data.
                GwSetHomeIdAllData gwSetHomeIdAllData = new GwSetHomeIdAllData();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            gwSetHomeIdAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            gwSetHomeIdAllData.errorResponData = errorData;
                            gwSetHomeIdAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Reply topic for this command; matched by the text after the first slash.
                    if (topic == gatewayId + "/GwSetHomeId_Respon")
                    {
                        ZbGateway gwSetHomeIdRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // GwSetHomeIdData keeps HomeId as a string, and Json.NET fills it from
                        // either a JSON string or a number in the reply.
                        gwSetHomeIdRespon.gwSetHomeId = JsonConvert.DeserializeObject<GwSetHomeIdData>(task["Data"].ToString());

                        if (gwSetHomeIdRespon.gwSetHomeId == null)
                        {
                            gwSetHomeIdAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // Setting gwSetHomeIdData is what ends the polling loop early.
                            gwSetHomeIdAllData.gwSetHomeIdData = gwSetHomeIdRespon.gwSetHomeId;
                        }
                    }

                };
                gateway.Actions += action;
                Console.WriteLine("GwReName_Actions 启动" + DateTime.Now.ToString());

                // The message is {"Cluster_ID": <Gateway>, "Command": 82, "Data": {"HomeId":
                // homeId}}; with homeId 5 the Data is {"HomeId": 5}. No range check is made here,
                // so zero or negative values go out as given.
                JObject GwSetHomeId = new JObject();
                GwSetHomeId.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                GwSetHomeId.Add("Command", 82);
                {
                    JObject data = new JObject();
                    data.Add("HomeId", homeId);
                    GwSetHomeId.Add("Data", data);
                }

                // Topic GwSetHomeId; the payload passes through SecuritySet.Encryption first.
                gateway.Send("GwSetHomeId", ZigBee.Common.SecuritySet.Encryption(GwSetHomeId.ToString()));



                DateTime dt = DateTime.Now;
                // Early exit only when reply data has been stored, on a 10 ms polling step.
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (gwSetHomeIdAllData.gwSetHomeIdData != null) { break; }
                }
                // An error or empty-data text keeps the timeout text from being written.
                if (gwSetHomeIdAllData.gwSetHomeIdData == null && gwSetHomeIdAllData.errorMessageBase == null)
                {
                    gwSetHomeIdAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("GwReName_Actions 退出" + DateTime.Now.ToString());

                return gwSetHomeIdAllData;
            });

        }

        /// <summary>
        /// 获取网关下面的设备列表,单一网关的
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<List<CommonDevice>> GetGwDeviceList(ZbGateway gateway)
        {
            // A null gateway gives null here, not an empty list, so callers must tell the two
            // apart.
            if (gateway == null)
            {
                return null;
            }

            // The whole request runs on a pool thread; the result is gateway.DeviceList itself,
            // not a copy.
            return await Task.Run(async () =>
            {
                // Time of the last message seen. It is set before subscribing, so the 500 ms quiet
                // window also counts from the start: with no messages at all, the wait ends after
                // about half a second.
                DateTime dateTime = DateTime.Now;

                // Merges every device reported while subscribed into gateway.DeviceList, creating
                // a device object whose class depends on the reported Device_ID.
                Action<string, string> action = (topic, message) =>
                {
                    // Refreshed for every message on any topic, before the topic test, so any
                    // traffic from the gateway keeps the wait going, not only device replies.
                    dateTime = DateTime.Now;
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    // Each DeviceInfoRespon carries one device, with Device_ID, DeviceAddr and
                    // Epoint at the top level and the device details in Data.
                    if (topic == gatewayId + "/DeviceInfoRespon")
                    {
                        int deviceId = task.Value<int>("Device_ID");//更据DeviceId 确定设备类型
                        // Ids matching none of the cases below fall out of the switch with no
                        // effect, so such devices never enter the list.
                        switch ((DeviceType)deviceId)
                        {
                            //以下是目前支持的类型
                            case DeviceType.DimmableLight:
                            // The three light ids share one branch and all become
                            // ColorDimmableLight, while DeviceID keeps the id that actually
                            // arrived.
                            case DeviceType.ColorDimmableLight:
                            case DeviceType.ExtendedColorLight:
                                ColorDimmableLight dimmableLight = new ColorDimmableLight
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                                };
                                // A reply whose Data is null skips the device entirely: nothing is
                                // added, updated or saved.
                                dimmableLight.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (dimmableLight.DeviceInfo == null) { break; }
                                // Devices are keyed by Device_ID, DeviceAddr and Epoint together.
                                // One address with endpoints 1 and 2 gives two entries, and the
                                // same three values a second time update the first entry.
                                var cachedLight = gateway.DeviceList.Find(obj => obj.DeviceID == dimmableLight.DeviceID && obj.DeviceAddr == dimmableLight.DeviceAddr && obj.DeviceEpoint == dimmableLight.DeviceEpoint);

                                // A new device is appended with its name taken from the reply's
                                // DeviceInfo, then saved through LocalFileUtils.SaveDeviceInfo
                                // with its endpoint as text.
                                if (cachedLight == null)
                                {
                                    gateway.DeviceList.Add(dimmableLight);
                                    dimmableLight.DeviceName = dimmableLight.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(dimmableLight, dimmableLight.DeviceEpoint.ToString());
                                }
                                else
                                {
                                    // The existing object is updated in place rather than
                                    // replaced, so references held elsewhere see the new
                                    // DeviceInfo and name before it is saved again.
                                    cachedLight.DeviceInfo = dimmableLight.DeviceInfo;
                                    cachedLight.DeviceName = dimmableLight.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedLight, cachedLight.DeviceEpoint.ToString());
                                }

                                break;
                            case DeviceType.DimmerSwitch:
                                // DimmerSwitch ids become Switch objects and go through the same
                                // add-or-update-and-save steps as the lights.
                                Switch dimmerSwitch = new Switch
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                                };
                                dimmerSwitch.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (dimmerSwitch.DeviceInfo == null) { break; }
                                var cachedSwitch = gateway.DeviceList.Find(obj => obj.DeviceID == dimmerSwitch.DeviceID && obj.DeviceAddr == dimmerSwitch.DeviceAddr && obj.DeviceEpoint == dimmerSwitch.DeviceEpoint);
                                if (cachedSwitch == null)
                                {
                                    gateway.DeviceList.Add(dimmerSwitch);
                                    dimmerSwitch.DeviceName = dimmerSwitch.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(dimmerSwitch, dimmerSwitch.DeviceEpoint.ToString());
                                }
                                else
                                {
                                    cachedSwitch.DeviceInfo = dimmerSwitch.DeviceInfo;
                                    cachedSwitch.DeviceName = dimmerSwitch.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedSwitch, cachedSwitch.DeviceEpoint.ToString());
                                }
                                break;
                            // An OnOffwitch id is built as RenvetoKey here. The all-gateway list
                            // builds HDLbutton for the same id.
                            case DeviceType.OnOffwitch:
                                RenvetoKey renvetoButton = new RenvetoKey
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                                };
                                renvetoButton.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (renvetoButton.DeviceInfo == null) { break; }
                                var cachedButton = gateway.DeviceList.Find(obj => obj.DeviceID == renvetoButton.DeviceID && obj.DeviceAddr == renvetoButton.DeviceAddr && obj.DeviceEpoint == renvetoButton.DeviceEpoint);

                                if (cachedButton == null)
                                {
                                    gateway.DeviceList.Add(renvetoButton);
                                    renvetoButton.DeviceName = renvetoButton.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(renvetoButton, renvetoButton.DeviceEpoint.ToString());
                                }
                                else
                                {
                                    cachedButton.DeviceName = renvetoButton.DeviceInfo.DeviceName;
                                    cachedButton.DeviceInfo = renvetoButton.DeviceInfo;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedButton, cachedButton.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.WindowCoveringDevice:
                                // WindowCoveringDevice ids become Rollershade objects; add or
                                // update, then save, as above.
                                Rollershade windowCovering = new Rollershade
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                                };
                                windowCovering.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (windowCovering.DeviceInfo == null) { break; }
                                var cachedCovering = gateway.DeviceList.Find(obj => obj.DeviceID == windowCovering.DeviceID && obj.DeviceAddr == windowCovering.DeviceAddr && obj.DeviceEpoint == windowCovering.DeviceEpoint);
                                if (cachedCovering == null)
                                {
                                    gateway.DeviceList.Add(windowCovering);
                                    windowCovering.DeviceName = windowCovering.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(windowCovering, windowCovering.DeviceEpoint.ToString());
                                }
                                else
                                {
                                    cachedCovering.DeviceName = windowCovering.DeviceInfo.DeviceName;
                                    cachedCovering.DeviceInfo = windowCovering.DeviceInfo;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedCovering, cachedCovering.DeviceEpoint.ToString());
                                }
                                break;

                            case DeviceType.Thermostat:
                                // Thermostat ids become ThermostatObj objects, merged and saved
                                // the same way.
                                ThermostatObj thermostat = new ThermostatObj
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                                };
                                thermostat.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (thermostat.DeviceInfo == null) { break; }
                                var cachedThermostat = gateway.DeviceList.Find(obj => obj.DeviceID == thermostat.DeviceID && obj.DeviceAddr == thermostat.DeviceAddr && obj.DeviceEpoint == thermostat.DeviceEpoint);
                                if (cachedThermostat == null)
                                {
                                    gateway.DeviceList.Add(thermostat);
                                    thermostat.DeviceName = thermostat.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(thermostat, thermostat.DeviceEpoint.ToString());
                                }
                                else
                                {
                                    cachedThermostat.DeviceName = thermostat.DeviceInfo.DeviceName;
                                    cachedThermostat.DeviceInfo = thermostat.DeviceInfo;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedThermostat, cachedThermostat.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.TemperatureSensor:
                                // TemperatureSensor ids keep their own class name and follow the
                                // same merge-and-save path.
                                TemperatureSensor temperatureSensor = new TemperatureSensor
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                                };
                                temperatureSensor.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (temperatureSensor.DeviceInfo == null) { break; }
                                var cachedSensor = gateway.DeviceList.Find(obj => obj.DeviceID == temperatureSensor.DeviceID && obj.DeviceAddr == temperatureSensor.DeviceAddr && obj.DeviceEpoint == temperatureSensor.DeviceEpoint);
                                if (cachedSensor == null)
                                {
                                    gateway.DeviceList.Add(temperatureSensor);
                                    temperatureSensor.DeviceName = temperatureSensor.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(temperatureSensor, temperatureSensor.DeviceEpoint.ToString());
                                }
                                else
                                {
                                    cachedSensor.DeviceName = temperatureSensor.DeviceInfo.DeviceName;
                                    cachedSensor.DeviceInfo = temperatureSensor.DeviceInfo;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedSensor, cachedSensor.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.IASZone:
                                // IASZone ids become IASZone objects; new ones are appended and
                                // saved, known ones updated in place and saved.
                                IASZone ias = new IASZone
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                                };
                                ias.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (ias.DeviceInfo == null) { break; }
                                var cachedZone = gateway.DeviceList.Find(obj => obj.DeviceID == ias.DeviceID && obj.DeviceAddr == ias.DeviceAddr && obj.DeviceEpoint == ias.DeviceEpoint);
                                if (cachedZone == null)
                                {
                                    gateway.DeviceList.Add(ias);
                                    ias.DeviceName = ias.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(ias, ias.DeviceEpoint.ToString());
                                }
                                else
                                {
                                    cachedZone.DeviceName = ias.DeviceInfo.DeviceName;
                                    cachedZone.DeviceInfo = ias.DeviceInfo;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedZone, cachedZone.DeviceEpoint.ToString());
                                }
                                break;

                                //以上是目前支持的类型
                        }

                    }


                };
                // Subscribed before the request goes out, so the first device reply is not lost.
                gateway.Actions += action;

                // Reads getGatewayBaseInfo.gwID outside the handler; without base info this throws
                // before the request is sent.
                Console.WriteLine("DeviceInfo Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                JObject getGwData = new JObject();
                getGwData.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                // Command 93 with no Data, sent on the GetDeviceInfo topic.
                getGwData.Add("Command", 93);
                gateway.Send("GetDeviceInfo", ZigBee.Common.SecuritySet.Encryption(getGwData.ToString()));
                

                // The wait ends at 3000 ms or after 500 ms without any message. With replies at
                // 50, 200 and 380 ms and nothing after, it stops near 890 ms. With a message every
                // 200 ms it runs to the 3000 ms limit.
                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 3000)
                {
                    await Task.Delay(10);
                    // Compares against the time of the last message; the handler moves that time
                    // forward as messages arrive.
                    if ((DateTime.Now - dateTime).TotalMilliseconds > 500)
                    {
                        break;
                    }
                }
                // Devices reported after this point are not merged into the list.
                gateway.Actions -= action;

                Console.WriteLine("DeviceInfo_Actions 退出" + DateTime.Now.ToString());

                // Returns the live list, including entries from earlier calls that were not
                // reported this time; this method never removes entries.
                return gateway.DeviceList;
            });

        }

        /// <summary>
        /// 获取主网关下面的所有设备列表
        /// </summary>
        /// <returns></returns>
        public static async Task<List<CommonDevice>> GetAllGatewayDeviceInfoList()
        {
            // Works on the static ZbGateway.MainGateWay; while that is null the method returns
            // null without sending anything.
            if (ZbGateway.MainGateWay == null)
            {
                return null;
            }

            // Same structure as GetGwDeviceList, but the target list is
            // MainGateWay.AllGatewayDeviceList and the request is command 90.
            return await Task.Run(async () =>
            {
                DateTime dateTime = DateTime.Now;

                // Builds one device object per DeviceInfoRespon and merges it into
                // AllGatewayDeviceList by Device_ID, DeviceAddr and Epoint.
                Action<string, string> action = (topic, message) =>
                {
                    // Any message on any topic restarts the 500 ms quiet window, as in the
                    // single-gateway list.
                    dateTime = DateTime.Now;
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/DeviceInfoRespon")
                    {
                        int deviceId = task.Value<int>("Device_ID");//更据DeviceId 确定设备类型
                        switch ((DeviceType)deviceId)
                        {
                            //以下是目前支持的类型
                            case DeviceType.DimmableLight:
                            case DeviceType.ColorDimmableLight:
                            case DeviceType.ExtendedColorLight:
                                // Every device here gets the main gateway's gwID as
                                // CurrentGateWayId, whatever the id prefix of the reply topic.
                                ColorDimmableLight dimmableLight = new ColorDimmableLight
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                                };
                                dimmableLight.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (dimmableLight.DeviceInfo == null) { break; }
                                // Looked up in the main gateway's combined list, not in any
                                // gateway's DeviceList.
                                var cachedLight = ZbGateway.MainGateWay.AllGatewayDeviceList.Find(obj => obj.DeviceID == dimmableLight.DeviceID && obj.DeviceAddr == dimmableLight.DeviceAddr && obj.DeviceEpoint == dimmableLight.DeviceEpoint);

                                // A new light is appended and named but not saved through
                                // SaveDeviceInfo here; only the update path below saves.
                                if (cachedLight == null)
                                {
                                    ZbGateway.MainGateWay.AllGatewayDeviceList.Add(dimmableLight);
                                    dimmableLight.DeviceName = dimmableLight.DeviceInfo.DeviceName;
                                }
                                else
                                {
                                    // A known light receives both the new DeviceInfo and the new
                                    // name before it is saved.
                                    cachedLight.DeviceInfo = dimmableLight.DeviceInfo;
                                    cachedLight.DeviceName = dimmableLight.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedLight, cachedLight.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.DimmerSwitch:
                                Switch dimmerSwitch = new Switch
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                                };
                                dimmerSwitch.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (dimmerSwitch.DeviceInfo == null) { break; }
                                // Unlike lights, a known switch keeps its old DeviceInfo and only
                                // takes the new name; a new one is named and appended without
                                // saving.
                                var cachedSwitch = ZbGateway.MainGateWay.AllGatewayDeviceList.Find(obj => obj.DeviceID == dimmerSwitch.DeviceID && obj.DeviceAddr == dimmerSwitch.DeviceAddr && obj.DeviceEpoint == dimmerSwitch.DeviceEpoint);
                                if (cachedSwitch == null)
                                {
                                    dimmerSwitch.DeviceName = dimmerSwitch.DeviceInfo.DeviceName;
                                    ZbGateway.MainGateWay.AllGatewayDeviceList.Add(dimmerSwitch);
                                }
                                else
                                {

                                    cachedSwitch.DeviceName = dimmerSwitch.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedSwitch, cachedSwitch.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.OnOffwitch:
                                // OnOffwitch ids become HDLbutton objects in this list, not
                                // RenvetoKey as in the single-gateway list.
                                HDLbutton renvetoButton = new HDLbutton
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                                };
                                renvetoButton.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (renvetoButton.DeviceInfo == null) { break; }
                                var cachedButton = ZbGateway.MainGateWay.AllGatewayDeviceList.Find(obj => obj.DeviceID == renvetoButton.DeviceID && obj.DeviceAddr == renvetoButton.DeviceAddr && obj.DeviceEpoint == renvetoButton.DeviceEpoint);

                                if (cachedButton == null)
                                {
                                    renvetoButton.DeviceName = renvetoButton.DeviceInfo.DeviceName;
                                    // A new button joins the list only when the message had a
                                    // DeviceAddr. Value<string> gives null for a missing key, so
                                    // such a button is named but dropped.
                                    if(renvetoButton.DeviceAddr != null)
                                    {
                                        ZbGateway.MainGateWay.AllGatewayDeviceList.Add(renvetoButton);
                                    }
                                    
                                    
                                }
                                else
                                {
                                    // A known button gets the new name only and is saved; its
                                    // DeviceInfo stays as it was.
                                    cachedButton.DeviceName = renvetoButton.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedButton, cachedButton.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.WindowCoveringDevice:
                                Rollershade windowCovering = new Rollershade
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                                };
                                windowCovering.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (windowCovering.DeviceInfo == null) { break; }
                                // Window coverings follow the switch pattern: new ones are named
                                // and appended unsaved, known ones renamed and saved.
                                var cachedCovering = ZbGateway.MainGateWay.AllGatewayDeviceList.Find(obj => obj.DeviceID == windowCovering.DeviceID && obj.DeviceAddr == windowCovering.DeviceAddr && obj.DeviceEpoint == windowCovering.DeviceEpoint);
                                if (cachedCovering == null)
                                {
                                    windowCovering.DeviceName = windowCovering.DeviceInfo.DeviceName;
                                    ZbGateway.MainGateWay.AllGatewayDeviceList.Add(windowCovering);
                                }
                                else
                                {
                                    cachedCovering.DeviceName = windowCovering.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedCovering, cachedCovering.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.Thermostat:
                                ThermostatObj thermostat = new ThermostatObj
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                                };
                                thermostat.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (thermostat.DeviceInfo == null) { break; }
                                // Thermostats follow the same pattern: no save for new entries,
                                // name-only update and save for known ones.
                                var cachedThermostat = ZbGateway.MainGateWay.AllGatewayDeviceList.Find(obj => obj.DeviceID == thermostat.DeviceID && obj.DeviceAddr == thermostat.DeviceAddr && obj.DeviceEpoint == thermostat.DeviceEpoint);
                                if (cachedThermostat == null)
                                {
                                    thermostat.DeviceName = thermostat.DeviceInfo.DeviceName;
                                    ZbGateway.MainGateWay.AllGatewayDeviceList.Add(thermostat);
                                }
                                else
                                {
                                    cachedThermostat.DeviceName = thermostat.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedThermostat, cachedThermostat.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.TemperatureSensor:
                                TemperatureSensor temperatureSensor = new TemperatureSensor
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                                };
                                temperatureSensor.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (temperatureSensor.DeviceInfo == null) { break; }
                                // Temperature sensors follow the same name-only update and
                                // save-on-update rule.
                                var cachedSensor = ZbGateway.MainGateWay.AllGatewayDeviceList.Find(obj => obj.DeviceID == temperatureSensor.DeviceID && obj.DeviceAddr == temperatureSensor.DeviceAddr && obj.DeviceEpoint == temperatureSensor.DeviceEpoint);
                                if (cachedSensor == null)
                                {
                                    temperatureSensor.DeviceName = temperatureSensor.DeviceInfo.DeviceName;
                                    ZbGateway.MainGateWay.AllGatewayDeviceList.Add(temperatureSensor);
                                }
                                else
                                {
                                    cachedSensor.DeviceName = temperatureSensor.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedSensor, cachedSensor.DeviceEpoint.ToString());
                                }
                                break;
                            case DeviceType.IASZone:
                                IASZone ias = new IASZone
                                {
                                    DeviceID = task.Value<int>("Device_ID"),
                                    DeviceAddr = task.Value<string>("DeviceAddr"),
                                    DeviceEpoint = task.Value<int>("Epoint"),
                                    DataID = task.Value<int>("Data_ID"),
                                    CurrentGateWayId = ZbGateway.MainGateWay.getGatewayBaseInfo.gwID
                                };
                                ias.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfoData>(task["Data"].ToString());
                                if (ias.DeviceInfo == null) { break; }
                                var cachedZone = ZbGateway.MainGateWay.AllGatewayDeviceList.Find(obj => obj.DeviceID == ias.DeviceID && obj.DeviceAddr == ias.DeviceAddr && obj.DeviceEpoint == ias.DeviceEpoint);
                                // IASZone is the one type in this method whose new entries are
                                // saved at once; known ones get the new name only and are saved.
                                if (cachedZone == null)
                                {
                                    ZbGateway.MainGateWay.AllGatewayDeviceList.Add(ias);
                                    ias.DeviceName = ias.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(ias, ias.DeviceEpoint.ToString());
                                }
                                else
                                {
                                    cachedZone.DeviceName = ias.DeviceInfo.DeviceName;
                                    ZigBee.IO.LocalFileUtils.SaveDeviceInfo(cachedZone, cachedZone.DeviceEpoint.ToString());
                                }
                                break;

                                //以上是目前支持的类型
                        }

                    }


                };
                // Subscribes on the main gateway only, so messages raised by other ZbGateway
                // objects are not seen here.
                ZbGateway.MainGateWay.Actions += action;

                Console.WriteLine("MainGatewayDeviceInfo_Actions 启动" + DateTime.Now.ToString());

                JObject getGwData = new JObject();
                getGwData.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                // Command 90 with no Data, sent on the GetAllDeviceInfo topic to the main gateway.
                getGwData.Add("Command", 90);
                ZbGateway.MainGateWay.Send("GetAllDeviceInfo", ZigBee.Common.SecuritySet.Encryption(getGwData.ToString()));
                

                DateTime dt = DateTime.Now;
                // Same timing as the single-gateway list: at most 3000 ms, ending after 500 ms
                // without any message.
                while ((DateTime.Now - dt).TotalMilliseconds < 3000)
                {
                    await Task.Delay(10);
                    if ((DateTime.Now - dateTime).TotalMilliseconds > 500)
                    {
                        break;
                    }
                }
                ZbGateway.MainGateWay.Actions -= action;
                Console.WriteLine("MainGatewayDeviceInfo_Actions 退出" + DateTime.Now.ToString());

                // Returns the live AllGatewayDeviceList object, with earlier entries kept.
                return ZbGateway.MainGateWay.AllGatewayDeviceList;
            });

        }

        /// <summary>
        /// 态变化日志  通过获取 （典型应用场景：让页面设备图标闪烁 获取设备实时状态）
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="deviceAddr"></param>
        /// <param name="deviceEpoint"></param>
        /// <returns></returns>
        public static async Task<GetStatusRecordAllInfo> GetStatusRecordAsync(ZbGateway gateway, string deviceAddr, int deviceEpoint)
        {

            // A null gateway gives null without sending the request.
            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                // Filled with getStatusRecordInfo on success or with error text, and read by the
                // polling loop.
                GetStatusRecordAllInfo getStatusRecordAllInfo = new GetStatusRecordAllInfo();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            getStatusRecordAllInfo.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            getStatusRecordAllInfo.errorResponData = errorData;
                            getStatusRecordAllInfo.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Any GetStatusRecord_Respon during the wait is taken. The reply's DeviceAddr
                    // and Epoint are read but not compared with the ones requested.
                    if (topic == gatewayId + "/GetStatusRecord_Respon")
                    {
                        ZbGateway getStatusRecordRespon = new ZbGateway
                        {
                            DeviceID = task.Value<int>("Device_ID"),
                            DeviceAddr = task.Value<string>("DeviceAddr"),
                            DeviceEpoint = task.Value<int>("Epoint"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // The reply's Data becomes a GetStatusRecordInfo on the short-lived
                        // ZbGateway, then is copied into the holder if non-null.
                        getStatusRecordRespon.getStatusRecordInfo = JsonConvert.DeserializeObject<GetStatusRecordInfo>(task["Data"].ToString());

                        if (getStatusRecordRespon.getStatusRecordInfo == null)
                        {
                            getStatusRecordAllInfo.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            getStatusRecordAllInfo.getStatusRecordInfo = getStatusRecordRespon.getStatusRecordInfo;
                        }
                    }

                };
                // Subscribed before sending, as in the other requests.
                gateway.Actions += action;
                Console.WriteLine("GetStatusRecord Actions 启动" + DateTime.Now.ToString());

                JObject GetStatusRecord = new JObject();
                // The device is addressed at the top level: {"DeviceAddr": deviceAddr, "Epoint":
                // deviceEpoint, "Cluster_ID": <Gateway>, "Command": 80}, with no Data member.
                GetStatusRecord.Add("DeviceAddr", deviceAddr);
                GetStatusRecord.Add("Epoint", deviceEpoint);
                GetStatusRecord.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                GetStatusRecord.Add("Command", 80);

                gateway.Send("GetStatusRecord", ZigBee.Common.SecuritySet.Encryption(GetStatusRecord.ToString()));



                DateTime dt = DateTime.Now;
                // Waits up to one second in 10 ms steps, leaving early only when status data has
                // arrived.
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (getStatusRecordAllInfo.getStatusRecordInfo != null)
                    {
                        break;
                    }

                }
                // Timeout text only if neither data nor error text arrived.
                if (getStatusRecordAllInfo.getStatusRecordInfo == null && getStatusRecordAllInfo.errorMessageBase == null)
                {
                    getStatusRecordAllInfo.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("GetStatusRecord Actions 退出" + DateTime.Now.ToString());

                return getStatusRecordAllInfo;
            });

        }

        /// <summary>
        /// 添加新设备
        /// </summary>
        /// <param name="gateway"></param>
        public static async void AddNewDeviceToGateway(ZbGateway gateway, int time = 3)
        {
            // Returns void, so callers cannot await it or see its exceptions. Control goes back to
            // the caller at the first await, and the send happens on a pool thread.
            await Task.Run(async () =>
             {
                 // The handler does nothing and is removed right after Send, so no reply to the
                 // search is read here.
                 Action<string, string> action = (topic, message) =>
                 {
                 };
                 gateway.Actions += action;


                 JObject SearchNewDevice = new JObject();
                 SearchNewDevice.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                 // Command 94 with Data {"Time": time}; time defaults to 3 and is sent unchanged.
                 SearchNewDevice.Add("Command", 94);
                 {
                     JObject data = new JObject();
                     data.Add("Time", time);
                     SearchNewDevice.Add("Data", data);
                 }
                 // Sent on the SearchNewDevice topic; the method returns without waiting for any
                 // answer.
                 gateway.Send("SearchNewDevice", ZigBee.Common.SecuritySet.Encryption(SearchNewDevice.ToString()));


                 // Removed straight after Send, so the subscription lasts only for the send
                 // itself.
                 gateway.Actions -= action;
             });
        }
        /// <summary>
        /// Sends command 0xA0 on the ZbGwOperation/Reset topic with Data {"DelAllInfo":
        /// delAllInfo}, synchronously and without waiting for or reading any reply.
        /// </summary>
        public static void GwOperationReset(ZbGateway gateway, int delAllInfo) {
            // A null gateway returns at once with nothing sent.
            if (gateway == null)
            {
                return;
            }
            // Empty handler, added and removed around Send, so no reply is processed by this
            // method.
            Action<string, string> action = (topic, message) =>
             {

             };
            gateway.Actions += action;

            JObject GwReset = new JObject();
            GwReset.Add("Cluster_ID", (int)Cluster_ID.Gateway);
            GwReset.Add("Command", 0xA0);
            {
                JObject data = new JObject();
                 // delAllInfo goes out as given; no range check is made here.
                 data.Add("DelAllInfo", delAllInfo);
                GwReset.Add("Data", data);
            }

            // The topic contains a slash; it goes to gateway.Send exactly as written.
            gateway.Send("ZbGwOperation/Reset", ZigBee.Common.SecuritySet.Encryption(GwReset.ToString()));

            // Removal follows Send directly, so the method keeps no listener behind.
            gateway.Actions -= action;
        }

        /// <summary>
        /// 检测到Linux网关的版本是0.0.0.0，在几十秒钟之内重启linux网关，不需要app端操作. 不用做回超
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<GwLinuxResetResponData> GwLinuxResetAsync(ZbGateway gateway)
        {

            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                // Result starts at 2, and the wait loop treats 2 as no reply yet.
                GwLinuxResetResponData gwLinuxResetResponData = new GwLinuxResetResponData();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            gwLinuxResetResponData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            gwLinuxResetResponData.errorResponData = errorData;
                            gwLinuxResetResponData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Success replies come on GwLinuxReset_Respon; the error branch above handles
                    // Error_Respon the same way as the other requests.
                    if (topic == gatewayId + "/GwLinuxReset_Respon")
                    {
                        ZbGateway gwLinuxResetRespon = new ZbGateway
                        {
                            DeviceID = task.Value<int>("Device_ID"),
                            DeviceAddr = task.Value<string>("DeviceAddr"),
                            DeviceEpoint = task.Value<int>("Epoint"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // Data is a bare number here, not an object. A reply with Data 1 sets
                        // Result to 1, which ends the wait at the next check.
                        int result = JsonConvert.DeserializeObject<int>(task["Data"].ToString());
                        gwLinuxResetResponData.Result = result;
                    }

                };
                gateway.Actions += action;
                Console.WriteLine("GwLinuxReset Actions 启动" + DateTime.Now.ToString());

                JObject GwLinuxReset = new JObject();
                GwLinuxReset.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                // Command 0x54 with no Data member, on the GwLinuxReset topic.
                GwLinuxReset.Add("Command", 0x54);

                gateway.Send("GwLinuxReset", ZigBee.Common.SecuritySet.Encryption(GwLinuxReset.ToString()));



                DateTime dt = DateTime.Now;
                // This wait allows up to 5000 ms, five times the one second most other requests
                // use.
                while ((DateTime.Now - dt).TotalMilliseconds < 5000)
                {
                    await Task.Delay(10);
                    // Any Result other than 2 ends the wait, including 0.
                    if (gwLinuxResetResponData.Result != 2)
                    {
                        break;
                    }

                }
                // A reply whose Data is 2 looks the same as no reply and ends with the timeout
                // text, unless an error text arrived.
                if (gwLinuxResetResponData.Result == 2 && gwLinuxResetResponData.errorMessageBase == null)
                {
                    gwLinuxResetResponData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("GwLinuxReset Actions 退出" + DateTime.Now.ToString());

                return gwLinuxResetResponData;
            });

        }

        /// <summary>
        /// 检测到Arm网关的版本是0.0.0.0，在几十秒钟之内重启arm网关，不需要app端操作.  不用做回超
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<GwRebootResponData> GwRebootAsync(ZbGateway gateway)
        {

            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                // Result starts at 2, which this method's loop reads as still waiting.
                GwRebootResponData gwRebootResponData = new GwRebootResponData();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            gwRebootResponData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            gwRebootResponData.errorResponData = errorData;
                            gwRebootResponData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Success replies arrive on GwReboot_Respon, matched by the text after the
                    // first slash.
                    if (topic == gatewayId + "/GwReboot_Respon")
                    {
                        ZbGateway gwRebootRespon = new ZbGateway
                        {
                            DeviceID = task.Value<int>("Device_ID"),
                            DeviceAddr = task.Value<string>("DeviceAddr"),
                            DeviceEpoint = task.Value<int>("Epoint"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // Data is read as a single integer; a value of 0 or 1 ends the wait, a
                        // value of 2 keeps it going.
                        int result = JsonConvert.DeserializeObject<int>(task["Data"].ToString());

                        gwRebootResponData.Result = result;
                    }

                };
                gateway.Actions += action;


                JObject GwReboot = new JObject();
                GwReboot.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                // Command 0x53 with no Data, on the GwReboot topic; unlike the Linux reset, this
                // method writes no log lines.
                GwReboot.Add("Command", 0x53);

                gateway.Send("GwReboot", ZigBee.Common.SecuritySet.Encryption(GwReboot.ToString()));



                DateTime dt = DateTime.Now;
                // Up to 5000 ms in 10 ms steps, leaving as soon as Result is not 2.
                while ((DateTime.Now - dt).TotalMilliseconds < 5000)
                {
                    await Task.Delay(10);
                    if (gwRebootResponData.Result != 2)
                    {
                        break;
                    }

                }
                // Ending with Result 2 and no error text gives the timeout text.
                if (gwRebootResponData.Result == 2 && gwRebootResponData.errorMessageBase == null)
                {
                    gwRebootResponData.errorMessageBase = " 回复超时，请重新操作";
                }

                // After removal, a late reboot reply leaves the returned holder unchanged.
                gateway.Actions -= action;

                return gwRebootResponData;
            });

        }

        #region 网关配置文件
        /// <summary>
        /// 获取网关配置文件
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<SaveNVFileResponseAllData> SaveNVFile(ZbGateway gateway, string imageName, string imagePath)
        {
            // A null gateway gets null with nothing sent.
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // Filled by the handler; saveNVFileResponseData set means success.
                SaveNVFileResponseAllData saveNVFileResponseAllData = new SaveNVFileResponseAllData();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            saveNVFileResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            saveNVFileResponseAllData.errorResponData = errorData;
                            saveNVFileResponseAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Reply topic ZbGwOperation/SaveNVFile_Respon has slashes after the gateway
                    // id; only the first segment is cut off, as in
                    // "GW01/ZbGwOperation/SaveNVFile_Respon".
                    if (topic == gatewayId + "/ZbGwOperation/SaveNVFile_Respon")
                    {
                        ZbGateway saveNVFileRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID")
                        };

                        saveNVFileRespon.zbGwOperationSaveNVFileData = JsonConvert.DeserializeObject<SaveNVFileResponseData>(task["Data"].ToString());
                      
                        // A null Data payload ends the handler here, so neither data nor error
                        // text is set. The wait then runs out its second and ends with the timeout
                        // text.
                        if (saveNVFileRespon.zbGwOperationSaveNVFileData == null)
                        {
                            return;
                        }

                        if (saveNVFileRespon.zbGwOperationSaveNVFileData == null)
                        {
                            saveNVFileResponseAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            saveNVFileResponseAllData.saveNVFileResponseData = saveNVFileRespon.zbGwOperationSaveNVFileData;
                        }
                    }

                };
                gateway.Actions += action;

                JObject SaveNVFile = new JObject();
                SaveNVFile.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                // Commands 0x1F4, 0x1F5 and 0x1F6 (500, 501, 502) are used by the save, restore
                // and upgrade requests, all with the same Data layout.
                SaveNVFile.Add("Command", 0x1F4);
                {
                    JObject data = new JObject();
                    // Data is {"ImageName": imageName, "ImagePath": imagePath}, both strings
                    // passed through unchanged.
                    data.Add("ImageName", imageName);
                    data.Add("ImagePath", imagePath);
                    SaveNVFile.Add("Data", data);
                }

                // Sent on the ZbGwOperation/SaveNVFile topic after SecuritySet.Encryption.
                gateway.Send("ZbGwOperation/SaveNVFile", ZigBee.Common.SecuritySet.Encryption(SaveNVFile.ToString()));



                DateTime dt = DateTime.Now;
                // Waits up to one second, leaving early once saveNVFileResponseData is set.
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (saveNVFileResponseAllData.saveNVFileResponseData != null)
                    {
                        break;
                    }

                }
                // Timeout text only when nothing else was recorded.
                if (saveNVFileResponseAllData.saveNVFileResponseData == null && saveNVFileResponseAllData.errorMessageBase == null)
                {
                    saveNVFileResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;

                return saveNVFileResponseAllData;
            });

        }


        /// <summary>
        /// 还原上网关配置文件
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<RestoreNVAllDtta> RestoreNV(ZbGateway gateway, string imageName, string imagePath)
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // Holds the restore result; restoreNVDtta set means a reply with data arrived.
                RestoreNVAllDtta restoreNVAllDtta = new RestoreNVAllDtta();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            restoreNVAllDtta.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            restoreNVAllDtta.errorResponData = errorData;
                            restoreNVAllDtta.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Reply topic ZbGwOperation/RestoreNV_Respon, matched after the first slash.
                    if (topic == gatewayId + "/ZbGwOperation/RestoreNV_Respon")
                    {
                        ZbGateway restoreNVRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID"),
                        };

                        // Data becomes a RestoreNVDtta whose Flag stays 0 if the reply leaves it
                        // out.
                        restoreNVRespon.restoreNVDtta = JsonConvert.DeserializeObject<RestoreNVDtta>(task["Data"].ToString());

                        if (restoreNVRespon.restoreNVDtta == null)
                        {
                            restoreNVAllDtta.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            restoreNVAllDtta.restoreNVDtta = restoreNVRespon.restoreNVDtta;
                        }
                    }

                };
                gateway.Actions += action;

                JObject RestoreNV = new JObject();
                RestoreNV.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                // Command 0x1F5 with the same ImageName and ImagePath Data as the save request.
                RestoreNV.Add("Command", 0x1F5);
                {
                    JObject data = new JObject();
                    data.Add("ImageName", imageName);
                    data.Add("ImagePath", imagePath);
                    RestoreNV.Add("Data", data);
                }

                // Sent on ZbGwOperation/RestoreNV after SecuritySet.Encryption.
                gateway.Send("ZbGwOperation/RestoreNV", ZigBee.Common.SecuritySet.Encryption(RestoreNV.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Early exit only once restore data is stored; error replies wait out the
                    // second.
                    if (restoreNVAllDtta.restoreNVDtta != null)
                    {
                        break;
                    }

                }
                if (restoreNVAllDtta.restoreNVDtta == null && restoreNVAllDtta.errorMessageBase == null)
                {
                    restoreNVAllDtta.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;

                return restoreNVAllDtta;
            });

        }

        #endregion


        /// <summary>
        /// 网关升级
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<ZbGwOperationUpgradeAllData> UpgradeNVAsync(ZbGateway gateway, string imageName, string imagePath)
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // The holder's reply member is named bGwOperationUpgradeData, and both the handler
                // and the loop use that name.
                ZbGwOperationUpgradeAllData zbGwOperationUpgradeAllData = new ZbGwOperationUpgradeAllData();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            zbGwOperationUpgradeAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            zbGwOperationUpgradeAllData.errorResponData = errorData;
                            zbGwOperationUpgradeAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Reply topic ZbGwOperation/Upgrade_Respon, matched after the first slash.
                    if (topic == gatewayId + "/ZbGwOperation/Upgrade_Respon")
                    {
                        ZbGateway upgradeNVRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID"),
                        };

                        // The first Upgrade_Respon with data ends the wait, whatever its Flag and
                        // Percent. A reply with Flag 1 and Percent 40 is returned as the result,
                        // and later progress replies are not seen.
                        upgradeNVRespon.zbGwOperationUpgradeData = JsonConvert.DeserializeObject<ZbGwOperationUpgradeData>(task["Data"].ToString());

                        if (upgradeNVRespon.zbGwOperationUpgradeData == null)
                        {
                            zbGwOperationUpgradeAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            // Setting bGwOperationUpgradeData is the early-exit signal for the
                            // loop below.
                            zbGwOperationUpgradeAllData.bGwOperationUpgradeData = upgradeNVRespon.zbGwOperationUpgradeData;
                        }
                    }

                };
                gateway.Actions += action;

                JObject ZbGwOperationUpgrade = new JObject();
                ZbGwOperationUpgrade.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                // Command 0x1F6, carrying the same ImageName and ImagePath Data as the other two
                // file requests.
                ZbGwOperationUpgrade.Add("Command", 0x1F6);
                {
                    JObject data = new JObject();
                    data.Add("ImageName", imageName);
                    data.Add("ImagePath", imagePath);
                    ZbGwOperationUpgrade.Add("Data", data);
                }

                gateway.Send("ZbGwOperation/Upgrade", ZigBee.Common.SecuritySet.Encryption(ZbGwOperationUpgrade.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Waits at most one second; any upgrade reply with data ends it.
                    if (zbGwOperationUpgradeAllData.bGwOperationUpgradeData != null)
                    {
                        break;
                    }

                }
                if (zbGwOperationUpgradeAllData.bGwOperationUpgradeData == null && zbGwOperationUpgradeAllData.errorMessageBase == null)
                {
                    zbGwOperationUpgradeAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;

                return zbGwOperationUpgradeAllData;
            });

        }


        /// <summary>
        /// Reads the gateway's channel with cluster 0xFC00, command 0x08, on ZbGw/GetChannel, and
        /// waits up to one second. A null gateway gets null, otherwise the holder with Channel or
        /// an error text.
        /// </summary>
        public static async Task<GwGetChannelResponData> GetChannelAsync(ZbGateway gateway )
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // Channel starts at 0, and the wait loop takes 0 to mean no reply yet.
                GwGetChannelResponData getChannelResponData = new GwGetChannelResponData();
                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            getChannelResponData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            getChannelResponData.errorResponData = errorData;
                            getChannelResponData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // For "GW01/ZbGw/GetChannel_Respon" the first segment is "GW01", and adding
                    // "/ZbGw/GetChannel_Respon" gives the full topic back, so it matches.
                    if (topic == gatewayId + "/ZbGw/GetChannel_Respon")
                    {
                        ZbGateway getClusterRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID")
                        };


                        // Data is a bare number here; a reply with Data 15 sets Channel to 15.
                        int channel = JsonConvert.DeserializeObject<int>(task["Data"].ToString());
                        getChannelResponData.Channel = channel;
                    } 
                };
                gateway.Actions += action;


                JObject GwGetChannel = new JObject();
                // 0xFC00 is 64512, the same cluster value SetOrGetAllDataAsync writes in decimal.
                GwGetChannel.Add("Cluster_ID", 0xFC00);
                GwGetChannel.Add("Command", 0x08);
                
                gateway.Send("ZbGw/GetChannel", ZigBee.Common.SecuritySet.Encryption(GwGetChannel.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Any non-zero channel ends the wait; a reply of 0 cannot be told from no
                    // reply.
                    if (getChannelResponData.Channel != 0)
                    {
                        break;
                    }

                }
                // Channel still 0 with no error text gives the timeout text.
                if (getChannelResponData.Channel == 0 && getChannelResponData.errorMessageBase == null)
                {
                    getChannelResponData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;

                return getChannelResponData;
            });
        }
        /// <summary>
        /// 修改信道
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public static async Task<ChangeChannelResponAllData> ChangeChannelAsync(ZbGateway gateway, int channel)
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // Holds the change-channel result; changeChannelResponData set means a reply with
                // data arrived.
                ChangeChannelResponAllData changeChannelResponAllData = new ChangeChannelResponAllData();
                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            changeChannelResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            changeChannelResponAllData.errorResponData = errorData;
                            changeChannelResponAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Reply topic ZbGw/ChangeChannel_Respon, matched after the first slash.
                    if (topic == gatewayId + "/ZbGw/ChangeChannel_Respon")
                    {
                        ZbGateway changeChannelRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID")
                        };
          
                        // Data becomes a ChangeChannelResponData with Status and Channel; a reply
                        // with Status 1 still counts as a received reply.
                        ChangeChannelResponData changeChannel = JsonConvert.DeserializeObject<ChangeChannelResponData> (task["Data"].ToString());
                        
                        if (changeChannel == null)
                        {
                            changeChannelResponAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            changeChannelResponAllData.changeChannelResponData = changeChannel;
                        }

                        // Leaves the handler once this reply is handled; nothing follows it in the
                        // handler anyway.
                        return;
                    }

                };
                gateway.Actions += action;

                JObject GwChangeChannel = new JObject();
                // Cluster 0xFC00, command 0x09, with Data {"Channel": channel}.
                GwChangeChannel.Add("Cluster_ID", 0xFC00);
                GwChangeChannel.Add("Command", 0x09);
                {
                    JObject data = new JObject();
                    // channel is sent as given; no range check is made here.
                    data.Add("Channel", channel);
                    GwChangeChannel.Add("Data", data);
                }
                gateway.Send("ZbGw/ChangeChannel", ZigBee.Common.SecuritySet.Encryption(GwChangeChannel.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Early exit on any reply with data, whatever its Status.
                    if (changeChannelResponAllData.changeChannelResponData != null)
                    {
                        break;
                    }

                }
                if (changeChannelResponAllData.changeChannelResponData == null && changeChannelResponAllData.errorMessageBase == null)
                {
                    changeChannelResponAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;

                return changeChannelResponAllData;
            });

        }
        /// <summary>
        /// 获取发射功率
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<GwGetPowerResponData> GetPowerAsync(ZbGateway gateway)
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // Power starts at 0, which the loop below reads as no reply yet.
                GwGetPowerResponData gwGetPowerResponData = new GwGetPowerResponData();
                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            gwGetPowerResponData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            gwGetPowerResponData.errorResponData = errorData;
                            gwGetPowerResponData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Reply topic ZbGw/GetPower_Respon, matched after the first slash.
                    if (topic == gatewayId + "/ZbGw/GetPower_Respon")
                    {
                        ZbGateway getClusterRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID")
                        };

                        // Unlike the channel reply, the value sits inside Data: with Data
                        // {"Power": 20} the result is 20. A Data object without Power gives a null
                        // token, and ToString on it throws.
                        int power = JsonConvert.DeserializeObject<int>(task["Data"]["Power"].ToString());
                        // A power of 0 counts as empty data: the empty-data text is set and Power
                        // stays 0. The wait then runs its full second, and that text keeps the
                        // timeout text out.
                        if (power == 0)
                        {
                            gwGetPowerResponData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            gwGetPowerResponData.Power = power;
                            // This log line reads getGatewayBaseInfo.gwID inside the handler.
                            Console.WriteLine("GetPower_Actions对象返回数据_" + gateway.getGatewayBaseInfo.gwID + "_" + gwGetPowerResponData.Power.ToString() + "_" + DateTime.Now.ToString());
                        }
                    }

                };
                gateway.Actions += action;
                Console.WriteLine("GetPower_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                JObject GetPower = new JObject();
                GetPower.Add("Cluster_ID", 0xFC00);
                // Cluster 0xFC00, command 0x0a, with no Data member, on ZbGw/GetPower.
                GetPower.Add("Command", 0x0a);

                gateway.Send("ZbGw/GetPower", ZigBee.Common.SecuritySet.Encryption(GetPower.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Any non-zero power ends the wait at the next 10 ms check.
                    if (gwGetPowerResponData.Power != 0)
                    {
                        break;
                    }

                }
                if (gwGetPowerResponData.Power == 0 && gwGetPowerResponData.errorMessageBase == null)
                {
                    gwGetPowerResponData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("GetPower_Actions 退出_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                return gwGetPowerResponData;
            });

        }

        /// <summary>
        /// 设置发射功率
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="power"></param>
        /// <returns></returns>
        public static async Task<SetPowerResponAllData> GwSetPowerAsync(ZbGateway gateway, int power)
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // setPoweResponData set means a reply with data arrived, whatever its Status.
                SetPowerResponAllData setPowerResponAllData = new SetPowerResponAllData();
                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            setPowerResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            setPowerResponAllData.errorResponData = errorData;
                            setPowerResponAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    if (topic == gatewayId + "/ZbGw/SetPower_Respon")
                    {
                        ZbGateway setPowerRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID")
                        };

                        // Data becomes a SetPoweResponData with Status and Power as the gateway
                        // reports them.
                        SetPoweResponData getSetPowerData = JsonConvert.DeserializeObject<SetPoweResponData>(task["Data"].ToString());

                        if (getSetPowerData == null)
                        {
                            setPowerResponAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            setPowerResponAllData.setPoweResponData = getSetPowerData;
                        }
                    }

                };
                gateway.Actions += action;
                Console.WriteLine("ZbGw/SetPower_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                JObject SetPower = new JObject();
                SetPower.Add("Cluster_ID", 0xFC00);
                // Cluster 0xFC00, command 0x0b, with Data {"Power": power}.
                SetPower.Add("Command", 0x0b);
                {
                    JObject data = new JObject();
                    // power goes out unchanged; this method makes no range check.
                    data.Add("Power", power);
                    SetPower.Add("Data", data);
                }

                gateway.Send("ZbGw/SetPower", ZigBee.Common.SecuritySet.Encryption(SetPower.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Early exit on the first reply with data, whatever its Status.
                    if (setPowerResponAllData.setPoweResponData != null)
                    {
                        break;
                    }

                }
                if (setPowerResponAllData.setPoweResponData == null && setPowerResponAllData.errorMessageBase == null)
                {
                    setPowerResponAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("ZbGw/SetPower_Actions退出_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                return setPowerResponAllData;
            });

        }
        /// <summary>
        /// 获取网络 ID
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<GetPanIdResponData> ReadPanIdAsync(ZbGateway gateway)
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
               // PANID starts at 0, which the end-of-wait test reads as no reply.
               GetPanIdResponData getPanIdResponData = new GetPanIdResponData();
                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            getPanIdResponData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            getPanIdResponData.errorResponData = errorData;
                            getPanIdResponData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    if (topic == gatewayId + "/ZbGw/GetPanId_Respon")
                    {
                        ZbGateway getClusterRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID")
                        };

                        // Data is a bare number; Data 4660 sets PANID to 4660.
                        int result = JsonConvert.DeserializeObject<int>(task["Data"].ToString());
                        getPanIdResponData.PANID = result;
                    }

                };
                gateway.Actions += action;
                Console.WriteLine("ZbGw/GetPanId_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                JObject ReadPanId = new JObject();
                ReadPanId.Add("Cluster_ID", 0xFC00);
                // Cluster 0xFC00, command 0x0c, no Data, on ZbGw/GetPanId.
                ReadPanId.Add("Command", 0x0c);

                gateway.Send("ZbGw/GetPanId", ZigBee.Common.SecuritySet.Encryption(ReadPanId.ToString()));



                DateTime dt = DateTime.Now;
                // This loop has no exit test, so it always waits the whole 1000 ms, even after a
                // reply has arrived.
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                }
                // PANID is checked only once the time is up; a reply of 0 gives the timeout text.
                if (getPanIdResponData.PANID == 0 && getPanIdResponData.errorMessageBase == null)
                {
                    getPanIdResponData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("ZbGw/GetPanId_Actions 退出_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                return getPanIdResponData;
            });


        }
        /// <summary>
        /// 获取 Mac 地址
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<GetMacResponData> ReadMacAsync(ZbGateway gateway)
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // MacAddr starts null, which the loop reads as no reply yet.
                GetMacResponData getMacResponData = new GetMacResponData();
                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            getMacResponData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            getMacResponData.errorResponData = errorData;
                            getMacResponData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    if (topic == gatewayId + "/ZbGw/GetMac_Respon")
                    {
                        ZbGateway getClusterRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID")
                        };

                        // Data is read as a plain string with Value<string>, not deserialized into
                        // a class.
                        string result = task.Value<string>("Data");
                        
                        // A reply without Data, or with Data null, gives null here and the
                        // empty-data text.
                        if (result == null)
                        {
                            getMacResponData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            getMacResponData.MacAddr = result;
                        }
                    }
                };
                gateway.Actions += action;

                JObject GetMac = new JObject();
                GetMac.Add("Cluster_ID", 0xFC00);
                // Cluster 0xFC00, command 0x0d, no Data, on ZbGw/GetMac; this method writes no log
                // lines.
                GetMac.Add("Command", 0x0d);
                gateway.Send("ZbGw/GetMac", ZigBee.Common.SecuritySet.Encryption(GetMac.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Any non-null MacAddr, even an empty string, ends the wait.
                    if (getMacResponData.MacAddr != null)
                    {
                        break;
                    }

                }
                if (getMacResponData.MacAddr == null && getMacResponData.errorMessageBase == null)
                {
                    getMacResponData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                return getMacResponData;
            });

        }


        /// <summary>
        /// Sends an install code and its address with cluster 0xFC00, command 0x07, on
        /// ZbGw/InstallCode, and waits up to one second. It returns null for a null gateway,
        /// otherwise a holder whose Status is 2 until a reply changes it.
        /// </summary>
        public static async Task<InstallCodeResponData> InstallCodeAsync(ZbGateway gateway, string installCode , string installCodeAddr)
        {
            if (gateway == null)
            {
                return null;
            }

            return await Task.Run(async () =>
            {
                // Status starts at 2, the value the loop below reads as no reply yet.
                InstallCodeResponData installCodeResponData = new InstallCodeResponData();
                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            Time = task.Value<int>("Time"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            installCodeResponData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            installCodeResponData.errorResponData = errorData;
                            installCodeResponData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    if (topic == gatewayId + "/ZbGw/InstallCode_Respon")
                    {
                        ZbGateway getClusterRespon = new ZbGateway
                        {
                            DataID = task.Value<int>("Data_ID")
                        };

                        // Data is a bare integer; a reply of 0 or 1 ends the wait at the next
                        // check.
                        int result = JsonConvert.DeserializeObject<int>(task["Data"].ToString());
                        installCodeResponData.Status = result;
                    }
                };
                gateway.Actions += action;

                JObject InstallCode = new JObject();
                InstallCode.Add("Cluster_ID", 0xFC00);
                // The message is {"Cluster_ID": 0xFC00, "Command": 0x07, "Data": {...}} with both
                // strings placed inside Data.
                InstallCode.Add("Command", 0x07);
                {
                    JObject data = new JObject();
                    data.Add("InstallCode", installCode);
                    // installCodeAddr goes out unchanged; no format check is made here.
                    data.Add("InstallCodeAddr", installCodeAddr);
                    InstallCode.Add("Data", data);
                }
                gateway.Send("ZbGw/InstallCode", ZigBee.Common.SecuritySet.Encryption(InstallCode.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Any status other than 2 ends the wait.
                    if (installCodeResponData.Status != 2)
                    {
                        break;
                    }

                }
                // A reply of exactly 2 cannot be told from no reply and ends with the timeout text
                // unless an error text arrived.
                if (installCodeResponData.Status == 2 && installCodeResponData.errorMessageBase == null)
                {
                    installCodeResponData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                return installCodeResponData;
            });

        }

        /// <summary>
        /// 透传命令
        /// </summary>
        /// <param name="gateway"></param>
        /// <param name="deviceAddr"></param>
        /// <param name="devicePoint"></param>
        /// <param name="passData"></param>
        public static async void ClientDataPassthrough(ZbGateway gateway, string deviceAddr, int devicePoint, string passData)
        {
            // A null gateway returns at once with nothing sent.
            if (gateway == null)
            {
                return;
            }

            // Returns void, so callers cannot await the send; control goes back to the caller at
            // the first await.
            await Task.Run(async () =>
            {
                // Empty handler, added and removed around Send; no reply is read by this method.
                Action<string, string> action = (topic, message) =>
                {

                };
                gateway.Actions += action;

                JObject ClientDataPassthrough = new JObject();
                // The address and endpoint go at the top level of the message, passData inside
                // Data.
                ClientDataPassthrough.Add("DeviceAddr", deviceAddr);
                ClientDataPassthrough.Add("Epoint", devicePoint);
                // 64513 is 0xFC01, one above the 0xFC00 cluster used by the channel and power
                // requests.
                ClientDataPassthrough.Add("Cluster_ID", 64513);
                ClientDataPassthrough.Add("Command", 0x00);
                {
                    JObject data = new JObject();
                    // passData is placed as a string; no format check is made here.
                    data.Add("PassData", passData);
                    ClientDataPassthrough.Add("Data", data);
                }

                // Sent on the ClientDataPassthrough topic after SecuritySet.Encryption; the method
                // does not wait for anything.
                gateway.Send("ClientDataPassthrough", ZigBee.Common.SecuritySet.Encryption(ClientDataPassthrough.ToString()));


                // Removed right after Send, so nothing stays subscribed.
                gateway.Actions -= action;
            });
        }


        /// <summary>
        /// 获取场景NEWID
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public static async Task<PassthroughAllData> GetSceneNewIdAsync(ZbGateway gateway, int IsOn)
        {

            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                // Filled with passData on success or with error text, and read by the polling
                // loop.
                PassthroughAllData passthroughAllData = new PassthroughAllData();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        // Reads Device_ID, DeviceAddr and Epoint from the error message as well,
                        // unlike the gateway-level requests above.
                        ZbGateway errorMeg = new ZbGateway
                        {
                            DeviceID = task.Value<int>("Device_ID"),
                            DeviceAddr = task.Value<string>("DeviceAddr"),
                            DeviceEpoint = task.Value<int>("Epoint"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            passthroughAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            passthroughAllData.errorResponData = errorData;
                            passthroughAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Success replies come on the ZbDataPassthrough topic, matched after the first
                    // slash.
                    if (topic == gatewayId + "/ZbDataPassthrough")
                    {
                        ZbGateway getGwVersionRespon = new ZbGateway
                        {

                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // Data is taken as a plain string with Value<string>.
                        string result = task.Value<string>("Data");

                        if (result == null)
                        {
                            passthroughAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            passthroughAllData.passData = result;
                        }
                    }

                };
                gateway.Actions += action;

                Console.WriteLine("ZbDataPassthrough_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                JObject getGwVersion = new JObject();
                // Cluster 64513 and command 1, with no Data member.
                getGwVersion.Add("Cluster_ID", 64513);
                getGwVersion.Add("Command", 1);

                // The request goes out on the GetZbGwVersion topic, the same topic name the
                // version request uses.
                gateway.Send("GetZbGwVersion", ZigBee.Common.SecuritySet.Encryption(getGwVersion.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Any non-null passData ends the wait early.
                    if (passthroughAllData.passData != null)
                    {
                        break;
                    }

                }
                if (passthroughAllData.passData == null && passthroughAllData.errorMessageBase == null)
                {
                    passthroughAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("GetGwVersionData_Actions 退出" + DateTime.Now.ToString());

                return passthroughAllData;
            });

        }


        /// <summary>
        /// Sends a device-private command with cluster 64512 (0xFC00), command 0x02, on
        /// ZbGw/SetOrGetData, and waits up to one second for ZbGw/SetOrGetData_Respon or
        /// Error_Respon. It returns null for a null gateway, otherwise the holder.
        /// </summary>
        public static async Task<SetOrGetAllData> SetOrGetAllDataAsync(ZbGateway gateway, int commandID, string payload)
        {

            if (gateway == null)
            {
                return null;
            }
            return await Task.Run(async () =>
            {
                // setOrGetData set means a reply with data arrived; errorMessageBase carries any
                // failure text.
                SetOrGetAllData setOrGetAllData = new SetOrGetAllData();

                Action<string, string> action = (topic, message) =>
                {
                    var gatewayId = topic.Split('/')[0];
                    var task = JObject.Parse(message);
                    if (topic == gatewayId + "/Error_Respon")
                    {
                        ZbGateway errorMeg = new ZbGateway
                        {
                            DeviceID = task.Value<int>("Device_ID"),
                            DeviceAddr = task.Value<string>("DeviceAddr"),
                            DeviceEpoint = task.Value<int>("Epoint"),
                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        ErrorResponData errorData = JsonConvert.DeserializeObject<ErrorResponData>(task["Data"].ToString());

                        if (errorData == null)
                        {
                            setOrGetAllData.errorMessageBase = "网关错误回复，且数据是空";
                        }
                        else
                        {
                            setOrGetAllData.errorResponData = errorData;
                            setOrGetAllData.errorMessageBase = ErrorMess(errorData.Error);
                        }
                    }


                    // Reply topic ZbGw/SetOrGetData_Respon, matched after the first slash.
                    if (topic == gatewayId + "/ZbGw/SetOrGetData_Respon")
                    {
                        ZbGateway setOrGetRespon = new ZbGateway
                        {

                            DataID = task.Value<int>("Data_ID"),
                            CurrentGateWayId = gateway.getGatewayBaseInfo.gwID
                        };

                        // Data becomes a SetOrGetData; Json.NET matches its member names to the
                        // reply's keys without regard to case.
                        SetOrGetData result = JsonConvert.DeserializeObject<SetOrGetData>(task["Data"].ToString());

                        if (result == null)
                        {
                            setOrGetAllData.errorMessageBase = "网关返回的数据为空";
                        }
                        else
                        {
                            setOrGetAllData.setOrGetData = result;
                        }
                    }

                };
                gateway.Actions += action;

                Console.WriteLine("ZbDataPassthrough_Actions 启动_" + gateway.getGatewayBaseInfo.gwID + DateTime.Now.ToString());

                JObject ZbGwSetOrGetData = new JObject();
                // 64512 is written in decimal here but equals the 0xFC00 used by the channel and
                // power requests.
                ZbGwSetOrGetData.Add("Cluster_ID", 64512);
                ZbGwSetOrGetData.Add("Command", 0x02);
                {
                    JObject data = new JObject();
                    // Data is {"Command_ID": commandID, "Payload": payload}, both passed through
                    // unchanged.
                    data.Add("Command_ID", commandID);
                    data.Add("Payload", payload);
                    ZbGwSetOrGetData.Add("Data", data);
                }
                // Sent after SecuritySet.Encryption; the first argument is the topic name.
                gateway.Send("ZbGw/SetOrGetData", ZigBee.Common.SecuritySet.Encryption(ZbGwSetOrGetData.ToString()));



                DateTime dt = DateTime.Now;
                while ((DateTime.Now - dt).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    // Early exit on any reply with data; error replies wait out the second.
                    if (setOrGetAllData.setOrGetData != null)
                    {
                        break;
                    }

                }
                if (setOrGetAllData.setOrGetData == null && setOrGetAllData.errorMessageBase == null)
                {
                    setOrGetAllData.errorMessageBase = " 回复超时，请重新操作";
                }

                gateway.Actions -= action;
                Console.WriteLine("GetGwVersionData_Actions 退出" + DateTime.Now.ToString());

                return setOrGetAllData;
            });

        }

        #region 回复 兜底也就是三次操作之后的操作

        #region 网关回复相关

        /// <summary>
        ///获取网关版本信息
        /// </summary>
        [Serializable]
        public class GetGwVersionAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text set by the request method; null when only a
            /// successful reply arrived.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// The gateway's error record from an Error_Respon, kept next to the text; null when
            /// the error reply had no Data.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Set to the decoded version data on success; its being non-null is the success test.
            /// </summary>
            public GetGwVersionData getGwVersion = null;
        }

        /// <summary>
        /// 获取网关版本信息
        /// </summary>
        [Serializable]
        public class GetGwVersionData
        {
            /// <summary>
            /// Json.NET leaves this at 0 if the reply omits it.
            /// </summary>
            public int AppVersion = 0;//应用程序软件版本
            public int ZigbeeVersion = 0;//Zigbee底层软件版本
        }


        /// <summary>
        /// 获取网关信息
        /// </summary>
        [Serializable]
        public class GetGwAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text from GetZbGwInfoAsync; null on a clean success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if it carried Data.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// On success the same object as gateway.getGwInfo.
            /// </summary>
            public GetGwData getGwData = null;
        }


        /// <summary>
        /// 获取网关信息
        /// </summary>
        [Serializable]
        public class GetGwData
        {
            /// <summary>
            /// Json.NET leaves fields missing from the reply at these initial values, so null or -1
            /// marks a value the gateway did not send.
            /// </summary>
            public string GwId = null;
            public string GwMac = null;
            public string GwName = null;
            /// <summary>
            /// -1 marks an omitted value, since real replies are not expected to carry -1 here.
            /// </summary>
            public int IsDominant = -1;
            public int StartTime = -1;
            public int JoinMode = -1;/// 0x00: 不允许接入 0xff: 允许无限期接入 0x01~0xfe: 允许接入的时间，单位分钟
            public String GwIP = null;    /// Linux 系统
            public int Mask = -1;  /// Linux 系统
            public String RouteESSID = null;  /// Linux 系统
            public String DNSServer = null;  /// Linux 系统
            public int AppVersion = 0;//应用程序软件版本
            public int ZigbeeVersion = 0;//Zigbee底层软件版本
            public String ZigbeeMacAddr = null;
            /// <summary>
            /// -1 until a reply supplies a HomeId; compare GwSetHomeIdData, which keeps HomeId as
            /// text.
            /// </summary>
            public int HomeId = -1;
        }


        /// <summary>
        /// 修改网关名称
        /// </summary>
        [Serializable]
        public class GwReNameAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text from GwReNameAsync; null on success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Decoded rename reply; non-null ends GwReNameAsync's wait.
            /// </summary>
            public GwReNameData gwReNameData = null;
        }

        /// <summary>
        /// 修改网关名称
        /// </summary>
        [Serializable]
        public class GwReNameData
        {
            /// <summary>
            /// Filled from the reply as sent, trailing NUL characters included.
            /// </summary>
            public string GwName = null;   /// 自定义网关名称，固定长度 32 字
            ///节，ASCII 码，长度不足时填充 0
        }



        /// <summary>
        /// 设置网关 HomeID
        /// </summary>
        [Serializable]
        public class GwSetHomeIdAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text from GwSetHomeIdAsync; null on success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Decoded HomeId reply; non-null ends GwSetHomeIdAsync's wait.
            /// </summary>
            public GwSetHomeIdData gwSetHomeIdData = null;
        }

        /// <summary>
        /// 设置网关 HomeID
        /// </summary>
        [Serializable]
        public class GwSetHomeIdData
        {
            /// <summary>
            /// Text, though GwSetHomeIdAsync sends HomeId as an integer; Json.NET fills a string
            /// from either form.
            /// </summary>
            public string HomeId=null;
        }


        /// <summary>
        /// 网关基本信息
        /// </summary>
        [Serializable]
        public class GatewayBaseInfo
        {
            /// <summary>
            /// Null until set by code outside this class.
            /// </summary>
            public String IpAddress=null;    ///IP 地址
            public int HomeId = 0;        ///HomeID范围是1~1000
            public int Time = 0;       ///分配的字节数
            public Boolean isMainGateWay = false;    /// 是主网关
            public String PubKey= null;    /// 秘钥
            /// <summary>
            /// Read by most request methods for log lines and CurrentGateWayId.
            /// </summary>
            public String gwID=null;
        }


        /// <summary>
        /// 主网关基本信息
        /// </summary>
        [Serializable]
        public class MainGatewayBaseInfo
        {
            /// <summary>
            /// Null until set by code outside this class.
            /// </summary>
            public String IpAddress=null;    /// 网关地址
            public int HomeId = 0;     /// 家庭号
            public int Time = 0;   /// 时间搓
            public string PubKey=null;    /// 公钥
            /// <summary>
            /// Starts at 3 on every new instance.
            /// </summary>
            public int Command_Id = 3;  /// 固定3
            public String gwName = null;  /// 网关名字
            /// <summary>
            /// Starts at 0 on every new instance.
            /// </summary>
            public int Retain = 0; /// 固定0
            /// <summary>
            /// Null until assigned; no method shown here reads it.
            /// </summary>
            public string gwID = null;
        }


        /// <summary>
        /// 兜底网关回复 ，目前不用做兜底
        /// </summary>
        [Serializable]
        public class GwLinuxResetResponData
        {
            /// <summary>
            /// Error or timeout text from GwLinuxResetAsync; null when a reply arrived.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Starts at 2 so the wait loop can tell no reply from a reply; a reply carrying 2
            /// looks the same and ends with the timeout text.
            /// </summary>
            public int Result = 2; /// 2升级过程中 0网关出错 1停止升级等待系统重启 700过程结束等待重启
        }

        /// <summary>
        /// 兜底网关回复 ，目前不用做兜底
        /// </summary>
        [Serializable]
        public class GwRebootResponData
        {
            /// <summary>
            /// Error or timeout text from GwRebootAsync; null when a reply arrived.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Starts at 2, the value GwRebootAsync's loop reads as still waiting; any other value
            /// ends it.
            /// </summary>
            public int Result = 2; /// 2升级过程中 0网关出错 1停止升级等待系统重启 700过程结束等待重启
        }
        #endregion

        #region 网关配置文件

        /// <summary>
        /// 获取网关配置文件
        /// </summary>
        [Serializable]
        public class SaveNVFileResponseAllData
        {
            /// <summary>
            /// Error or timeout text from SaveNVFile; a SaveNVFile reply without Data also ends in
            /// the timeout text.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Decoded SaveNVFile reply; non-null ends that method's wait.
            /// </summary>
            public SaveNVFileResponseData saveNVFileResponseData = null;
        }

        /// <summary>
        /// 获取网关配置文件
        /// </summary>
        [Serializable]
        public class SaveNVFileResponseData
        {
            /// <summary>
            /// Stays 0 if the reply leaves Flag out.
            /// </summary>
            public int Flag = 0; /// 当前模式 1：单芯片模式；2：双芯片模式
        }

        /// <summary>
        /// 还原网关配置
        /// </summary>
        [Serializable]
        public class RestoreNVAllDtta
        {
            /// <summary>
            /// Error, empty-data or timeout text from RestoreNV; null on success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Decoded RestoreNV reply; non-null ends that method's wait.
            /// </summary>
            public RestoreNVDtta restoreNVDtta = null;
        }

        /// <summary>
        /// 还原网关配置
        /// </summary>
        [Serializable]
        public class RestoreNVDtta
        {
            /// <summary>
            /// Stays 0 if the reply leaves Flag out.
            /// </summary>
            public int Flag = 0; /// 当前模式 1：单芯片模式；2：双芯片模式
        }

        /// <summary>
        /// 网关升级
        /// </summary>
        [Serializable]
        public class ZbGwOperationUpgradeAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text from UpgradeNVAsync; null on success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Holds the first upgrade reply with data, which may be a progress report rather than
            /// a final one.
            /// </summary>
            public ZbGwOperationUpgradeData bGwOperationUpgradeData = null;
        }

        /// <summary>
        /// 网关升级 
        /// </summary>
        [Serializable]
        public class ZbGwOperationUpgradeData
        {
            /// <summary>
            /// Stays 0 when omitted, the same value the existing note gives a real meaning to, so
            /// Percent is needed to read it.
            /// </summary>
            public int Flag = 0; /// 0成功 1是正在升级中 2失败 3是对方已停止 4内存分配失败
            /// <summary>
            /// Stays 0 if the reply leaves it out.
            /// </summary>
            public int Percent = 0; ///升级百分比。Percent=0 时Flag=0 文件传输失败；Percent=100 且Flag=0 文件传输成功
        }

        /// <summary>
        /// 获取信道
        /// </summary>
        [Serializable]
        public class GwGetChannelResponData
        {
            /// <summary>
            /// Error or timeout text from GetChannelAsync; null when a non-zero channel arrived.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// 0 means no reply yet to GetChannelAsync; a reply of 0 ends with the timeout text.
            /// </summary>
            public int Channel = 0;///修改后的信道值
        }

        /// <summary>
        /// 修改信道 
        /// </summary>
        [Serializable]
        public class ChangeChannelResponAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text from ChangeChannelAsync; null on success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Decoded change-channel reply; non-null ends the wait whatever its Status.
            /// </summary>
            public ChangeChannelResponData changeChannelResponData = null;
        }

        /// <summary>
        /// Shape of the Data object in a ZbGw/ChangeChannel_Respon reply, read by
        /// ChangeChannelAsync.
        /// </summary>
        [Serializable]
        public class ChangeChannelResponData
        {
            /// <summary>
            /// Stays 0 if the reply omits it, the same value the note gives to success.
            /// </summary>
            public int Status = 0; ///操作完成后的结果：0成功;1失败
            public int Channel = 0;///修改后的信道值
        }
        /// <summary>
        /// 获取发射功率 
        /// </summary>
        [Serializable]
        public class GwGetPowerResponData
        {
            /// <summary>
            /// Error, empty-data or timeout text from GetPowerAsync; a reply of power 0 also sets
            /// the empty-data text.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// 0 means no usable reply; any non-zero value ends GetPowerAsync's wait.
            /// </summary>
            public int Power = 0;///设置的功率 
        }


        /// <summary>
        /// 设置发射功率 
        /// </summary>
        [Serializable]
        public class SetPowerResponAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text from GwSetPowerAsync; null on success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Decoded set-power reply; non-null ends the wait whatever its Status.
            /// </summary>
            public SetPoweResponData setPoweResponData = null;
        }

        /// <summary>
        /// 设置发射功率 
        /// </summary>
        [Serializable]
        public class SetPoweResponData
        {
            /// <summary>
            /// Stays 0 if the reply omits it, the same value the note gives to success.
            /// </summary>
            public int Status = 0;///用状态 0 成功，1 失败
            public int Power = 0;///设置的功率
        }

        /// <summary>
        /// 获取网络 ID PanId
        /// </summary>
        [Serializable]
        public class GetPanIdResponData
        {
            /// <summary>
            /// Error or timeout text from ReadPanIdAsync; null when a non-zero PANID arrived.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// 0 is read as no reply when ReadPanIdAsync's full second is up.
            /// </summary>
            public int PANID = 0;///网络 ID 
        }

        /// <summary>
        /// 获取 Mac 地址
        /// </summary>
        [Serializable]
        public class GetMacResponData
        {
            /// <summary>
            /// Error, empty-data or timeout text from ReadMacAsync; null on success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// The Data string of the reply, unchanged; null means no reply yet.
            /// </summary>
            public string MacAddr = null;///设备固有地址 
        }


        /// <summary>
        /// 安装码	Install Code
        /// </summary>
        [Serializable]
        public class InstallCodeResponData
        {
            /// <summary>
            /// Error or timeout text from InstallCodeAsync; null when a status other than 2
            /// arrived.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Starts at 2, which InstallCodeAsync's loop reads as still waiting.
            /// </summary>
            public int Status = 2;///操作完成后的结果：0成功 1失败 2等待
        }

        #endregion

        #region 数据透传

        /// <summary>
        /// Holder returned by GetSceneNewIdAsync, filled from a ZbDataPassthrough reply or an
        /// Error_Respon.
        /// </summary>
        [Serializable]
        public class PassthroughAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text; null when passData arrived.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Null until a reply's Data string is stored; any non-null value ends the wait.
            /// </summary>
            public string passData;/// 透传数据 0 错误，设备相关信息不正确
        }
        /// <summary>
        /// 设备私有命令数据透传
        /// </summary>
        [Serializable]
        public class SetOrGetAllData
        {
            /// <summary>
            /// Error, empty-data or timeout text from SetOrGetAllDataAsync; null on success.
            /// </summary>
            public string errorMessageBase = null;
            /// <summary>
            /// Raw error record from an Error_Respon reply, if any.
            /// </summary>
            public ErrorResponData errorResponData = null;
            /// <summary>
            /// Null until a reply with data arrives; non-null ends SetOrGetAllDataAsync's wait.
            /// </summary>
            public SetOrGetData setOrGetData;/// 透传数据 0 错误，设备相关信息不正确
        }

        /// <summary>
        /// Shape of the Data object in a ZbGw/SetOrGetData_Respon reply, decoded by
        /// SetOrGetAllDataAsync.
        /// </summary>
        [Serializable]
        public class SetOrGetData
        {
            /// <summary>
            /// Filled by Json.NET's name matching, which ignores case; stays 0 if no key matches.
            /// </summary>
            public int commandID;/// 设备响应命令 ID
            /// <summary>
            /// Stays null if the reply has no matching key.
            /// </summary>
            public string payload;/// 设备响应命令数据
        }

        #endregion

        #endregion
    }


}
