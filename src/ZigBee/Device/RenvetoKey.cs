using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZigBee.Common;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace ZigBee.Device
{
    /// <summary>
    /// A key panel device. Each async request registers a reply handler, sends an encrypted
    /// message, polls for the reply and then unregisters the handler.
    /// </summary>
    [Serializable]
    public class RenvetoKey : CommonDevice
    {
        /// <summary>
        /// The values are grouped by hundreds: 1xx are on/off, 2xx are level steps, 3xx are curtain
        /// moves. The integer value itself is written to the device.
        /// </summary>
        public enum KeyMode
        {
            OnOff_On = 100,
            OnOff_oFF = 101,
            OnOff_OnOff = 102,
            Level_Step_Up = 200,
            Level_Step_Down = 201,
            Level_Step_Up_Down = 202,
            Wcd_Up = 300,
            Wcd_Down = 301,
            Wcd_Stop = 302,
            Wcd_Up_Stop = 303,
            Wcd_Down_Stop = 304,
        }

        public GetControlDeviceBindResponseAllData getControlDeviceBindResponseAllData;
        public GetControlDeviceBindResponseData getControlDeviceBindResponseData;
        public AddedDeviceBindResponseAllData addedDeviceBindResponseAllData;
        public AddedDeviceBindResponseData addedDeviceBindResponseData;
        public DelDeviceBindResponseAllData delDeviceBindResponseAllData;
        public DelDeviceBindResponseData delDeviceBindResponseData;
        public GetBindListResponseAllData getBindListResponseAllData;
        public GetBindListResponseData getBindListFromDatResponseData;

        public RenvetoKey()
        {
            Type = DeviceType.OnOffwitch;
        }

        /// <summary>
        /// 配置Hdl抠图在类型
        /// </summary>
        /// <value>The value.</value>
        public async Task<SetWritableValueResponAllData> ConfigureRenvetoKeyValueAsync(KeyMode value)
        {
            // Without a gateway the method returns null rather than a result object, so callers
            // must check for both.
            if (Gateway == null) { return null; }
            return await Task.Run<SetWritableValueResponAllData>(async delegate
            {
                SetWritableValueResponAllData setWritableValueResponAllData = new SetWritableValueResponAllData();

                // The handler runs on the gateway's receive path and writes to the shared result
                // object, which the polling loop reads without a lock.
                Action<string, string> action = (topic, message) =>
                {

                    // Only the first topic segment is taken as the gateway id, so a reply on any
                    // gateway prefix with a matching suffix is accepted.
                    var gatewayId = topic.Split('/')[0];
                    var jsonRespon = JObject.Parse(message);
                    // Error replies are matched by topic alone, with no check of the request. An
                    // error for another request on the same gateway is recorded here too.
                    if (topic == (gatewayId + "/" + "Error_Respon"))
                    {
                        ZbGateway errorGateway = new ZbGateway
                        {
                            Time = jsonRespon.Value<int>("Time"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        // If the message has no "Data" field, the ToString call throws inside the
                        // handler.
                        var errorData = JsonConvert.DeserializeObject<ErrorResponData>(jsonRespon["Data"].ToString());
                        if (errorData == null)
                        {
                            setWritableValueResponAllData.errorMessageBase = "网关错误回复，且数据是空";
                            return;
                        }

                        setWritableValueResponAllData.errorResponData = errorData;
                        setWritableValueResponAllData.errorMessageBase = ErrorMess(errorData.Error);


                    }
                    // The success branch is checked independently of the error branch, so a single
                    // call can record both.
                    if (topic == (gatewayId + "/" + "SetWritableValue_Respon"))
                    {
                        ZbGateway gateway = new ZbGateway
                        {
                            DeviceID = jsonRespon.Value<int>("Device_ID"),
                            DeviceAddr = jsonRespon.Value<string>("DeviceAddr"),
                            DeviceEpoint = jsonRespon.Value<int>("Epoint"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var setWritableValueResponData = JsonConvert.DeserializeObject<SetWritableValueResponData>(jsonRespon["Data"].ToString());
                        if (setWritableValueResponData == null)
                        {
                            setWritableValueResponAllData.errorMessageBase = "网关返回的数据为空";
                            return;
                        }
                        setWritableValueResponAllData.setWritableValueResponData = setWritableValueResponData;

                    }
                };

                // The handler is attached before sending so that a fast reply is not missed.
                Gateway.Actions += action;
                Console.WriteLine("SetWritableValue_Actions 启动_" + Gateway.getGatewayBaseInfo.gwID + DateTime.Now);

                JObject json = new JObject();
                json.Add("DeviceAddr", DeviceAddr);
                json.Add("Epoint", DeviceEpoint);
                json.Add("Cluster_ID", (int)Cluster_ID.Switch);
                json.Add("Command", 120);
                JObject setData = new JObject();
                setData.Add("Undivided", 0);
                setData.Add("AttributeId", (int)AttriButeId.RenvetoKey);
                setData.Add("AttributeDataType", 33);
                // The enum is cast to its integer value and written to attribute 6533 with data
                // type 33.
                setData.Add("AttributeData", (int)value);
                json.Add("Data", setData);


                Gateway.Send("SetWritableValue", SecuritySet.Encryption(json.ToString()), 0);

                DateTime startTime = DateTime.Now;
                // Polls every 10 ms for about one second. Only success data ends the wait early,
                // so an error reply still waits out the full second.
                while ((DateTime.Now - startTime).TotalMilliseconds < 1000)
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
                // The handler is detached on every path after the wait, so later replies no longer
                // touch this result.
                Gateway.Actions -= action;
                Console.WriteLine("SetWritableValue_Actions 退出"+DateTime.Now);

                // The result may carry only errorMessageBase, only the response data, or neither
                // if no reply came in time.
                return setWritableValueResponAllData;
            });
        }

        /// <summary>
        /// 读取Hdl抠图在类型
        /// </summary>
        public void ReadRenvetoKeyConfigureInfo()
        {
            ReadAttri(Cluster_ID.Switch, AttriButeId.RenvetoKey);
        }

        #region 获取控制设备的Bind信息
        [Serializable]
        public class GetControlDeviceBindResponseAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public GetControlDeviceBindResponseData getControlDeviceBindResponseData;
        }

        [Serializable]
        public class GetControlDeviceBindResponseData
        {

            public List<DeviceObj> DeviceObj = new List<DeviceObj>();
        }
        public class DeviceObj
        {
            public string DeviceAddr;
            public int Epoint;
        }

        /// <summary>
        /// Returns null when there is no gateway. Otherwise it returns a result whose data field
        /// stays null if no matching reply arrived within the wait.
        /// </summary>
        public async Task<GetControlDeviceBindResponseAllData> GetControlDeviceAsync()
        {
            if (Gateway == null) { return null; }
            return await Task.Run<GetControlDeviceBindResponseAllData>(async delegate
            {
                GetControlDeviceBindResponseAllData getControlDeviceBindResponseAllData = new GetControlDeviceBindResponseAllData();

                // Same reply handling as the other requests: errors fill errorResponData and
                // errorMessageBase, and successful data fills the data field.
                Action<string, string> action = (topic, message) =>
                {

                    var gatewayId = topic.Split('/')[0];
                    var jsonRespon = JObject.Parse(message);
                    if (topic == (gatewayId + "/" + "Error_Respon"))
                    {
                        ZbGateway errorGateway = new ZbGateway
                        {
                            Time = jsonRespon.Value<int>("Time"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var errorData = JsonConvert.DeserializeObject<ErrorResponData>(jsonRespon["Data"].ToString());
                        if (errorData == null)
                        {
                            getControlDeviceBindResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                            return;
                        }

                        getControlDeviceBindResponseAllData.errorResponData = errorData;
                        getControlDeviceBindResponseAllData.errorMessageBase = ErrorMess(errorData.Error);


                    }
                    if (topic == (gatewayId + "/" + "DeviceBind/GetControlDevice_Respon"))
                    {
                        ZbGateway gateway = new ZbGateway
                        {
                            DeviceID = jsonRespon.Value<int>("Device_ID"),
                            DeviceAddr = jsonRespon.Value<string>("DeviceAddr"),
                            DeviceEpoint = jsonRespon.Value<int>("Epoint"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var getControlDeviceBindResponseData = JsonConvert.DeserializeObject<GetControlDeviceBindResponseData>(jsonRespon["Data"].ToString());
                        if (getControlDeviceBindResponseData == null)
                        {
                            getControlDeviceBindResponseAllData.errorMessageBase = "网关返回的数据为空";
                            return;
                        }
                        getControlDeviceBindResponseAllData.getControlDeviceBindResponseData = getControlDeviceBindResponseData;

                    }
                };

                Gateway.Actions += action;
                Console.WriteLine("GetControlDevice_Actions 启动_" + Gateway.getGatewayBaseInfo.gwID + DateTime.Now);

                JObject json = new JObject();
                // The request carries no device address or endpoint, only cluster 0 and command
                // 154.
                json.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                json.Add("Command", 154);
                Gateway.Send("DeviceBind/GetControlDevice", SecuritySet.Encryption(json.ToString()), 0);

                // Waits about one second in 10 ms steps and stops early only once data is set.
                DateTime startTime = DateTime.Now;
                while ((DateTime.Now - startTime).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (getControlDeviceBindResponseAllData.getControlDeviceBindResponseData != null)
                    {
                        break;
                    }
                }
                if (getControlDeviceBindResponseAllData.getControlDeviceBindResponseData == null && getControlDeviceBindResponseAllData.errorMessageBase == null)
                {
                    getControlDeviceBindResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // Detaching here stops replies that arrive late from changing the returned object.
                Gateway.Actions -= action;
                Console.WriteLine("GetControlDevice_Actions 退出" + DateTime.Now);

                return getControlDeviceBindResponseAllData;
            });
        }

        #endregion


        #region 为设备添加Bind信息（AddBind）
        [Serializable]
        public class AddedDeviceBindResponseAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public AddedDeviceBindResponseData addedDeviceBindResponseData;
        }

        [Serializable]
        public class AddedDeviceBindResponseData
        {
            public int Status;
        }
        /// <summary>
        /// 为设备添加Bind信息（AddBind）
        /// </summary>
        /// <returns>The device bind asynchronous.</returns>
        public async Task<AddedDeviceBindResponseAllData> AddDeviceBindAsync(int clusterID, string targetDeviceAddr, int targetDeviceEpoint)
        {
            if (Gateway == null) { return null; }
            return await Task.Run<AddedDeviceBindResponseAllData>(async delegate
            {
                AddedDeviceBindResponseAllData addedDeviceBindResponseAllData = new AddedDeviceBindResponseAllData();

                Action<string, string> action = (topic, message) =>
                {

                    var gatewayId = topic.Split('/')[0];
                    var jsonRespon = JObject.Parse(message);
                    if (topic == (gatewayId + "/" + "Error_Respon"))
                    {
                        ZbGateway errorGateway = new ZbGateway
                        {
                            Time = jsonRespon.Value<int>("Time"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var errorData = JsonConvert.DeserializeObject<ErrorResponData>(jsonRespon["Data"].ToString());
                        if (errorData == null)
                        {
                            addedDeviceBindResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                            return;
                        }

                        addedDeviceBindResponseAllData.errorResponData = errorData;
                        addedDeviceBindResponseAllData.errorMessageBase = ErrorMess(errorData.Error);


                    }
                    if (topic == (gatewayId + "/" + "DeviceBind/AddBind_Respon"))
                    {
                        ZbGateway gateway = new ZbGateway
                        {
                            DeviceID = jsonRespon.Value<int>("Device_ID"),
                            DeviceAddr = jsonRespon.Value<string>("DeviceAddr"),
                            DeviceEpoint = jsonRespon.Value<int>("Epoint"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var addedDeviceBindResponseData = JsonConvert.DeserializeObject<AddedDeviceBindResponseData>(jsonRespon["Data"].ToString());
                        if (addedDeviceBindResponseData == null)
                        {
                            addedDeviceBindResponseAllData.errorMessageBase = "网关返回的数据为空";
                            return;
                        }
                        addedDeviceBindResponseAllData.addedDeviceBindResponseData = addedDeviceBindResponseData;

                    }
                };

                Gateway.Actions += action;
                Console.WriteLine("AddDeviceBind_Actions 启动_" + Gateway.getGatewayBaseInfo.gwID + DateTime.Now);


                // The source is this device and endpoint. The target goes inside "Data".
                JObject json = new JObject();
                json.Add("DeviceAddr", DeviceAddr);
                json.Add("Epoint", DeviceEpoint);
                json.Add("Cluster_ID", clusterID);
                json.Add("Command", 152);
                JObject bindData = new JObject();
                bindData.Add("DeviceAddr", targetDeviceAddr);
                bindData.Add("Epoint", targetDeviceEpoint);
                json.Add("Data", bindData);


                // The handler is attached above before this send, so a fast reply is still caught.
                Gateway.Send("DeviceBind/AddBind", SecuritySet.Encryption(json.ToString()), 0);

                DateTime startTime = DateTime.Now;
                // Waits up to about one second. An error reply does not end the wait early.
                while ((DateTime.Now - startTime).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (addedDeviceBindResponseAllData.addedDeviceBindResponseData != null)
                    {
                        break;
                    }
                }
                if (addedDeviceBindResponseAllData.addedDeviceBindResponseData == null && addedDeviceBindResponseAllData.errorMessageBase == null)
                {
                    addedDeviceBindResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // Always detached before returning, whether data, an error or nothing arrived.
                Gateway.Actions -= action;
                Console.WriteLine("AddDeviceBind_Actions 退出" + DateTime.Now);

                return addedDeviceBindResponseAllData;
            });
        }
        #endregion


        #region 为设备删除Bind信息(DelBind)
        [Serializable]
        public class DelDeviceBindResponseAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public DelDeviceBindResponseData delDeviceBindResponseData;
        }

        [Serializable]
        public class DelDeviceBindResponseData
        {
            public int Status;
        }

        /// <summary>
        /// Removes a bind from this device's endpoint to the target on the given cluster. Returns
        /// null when there is no gateway.
        /// </summary>
        public async Task<DelDeviceBindResponseAllData> DelDeviceBindAsync(int clusterID, string targetDeviceAddr, int targetDeviceEpoint)
        {
            if (Gateway == null) { return null; }
            return await Task.Run<DelDeviceBindResponseAllData>(async delegate
            {
                DelDeviceBindResponseAllData delDeviceBindResponseAllData = new DelDeviceBindResponseAllData();

                Action<string, string> action = (topic, message) =>
                {

                    var gatewayId = topic.Split('/')[0];
                    var jsonRespon = JObject.Parse(message);
                    if (topic == (gatewayId + "/" + "Error_Respon"))
                    {
                        ZbGateway errorGateway = new ZbGateway
                        {
                            Time = jsonRespon.Value<int>("Time"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var errorData = JsonConvert.DeserializeObject<ErrorResponData>(jsonRespon["Data"].ToString());
                        if (errorData == null)
                        {
                            delDeviceBindResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                            return;
                        }

                        delDeviceBindResponseAllData.errorResponData = errorData;
                        delDeviceBindResponseAllData.errorMessageBase = ErrorMess(errorData.Error);


                    }
                    if (topic == (gatewayId + "/" + "DeviceBind/DelBind_Respon"))
                    {
                        ZbGateway gateway = new ZbGateway
                        {
                            DeviceID = jsonRespon.Value<int>("Device_ID"),
                            DeviceAddr = jsonRespon.Value<string>("DeviceAddr"),
                            DeviceEpoint = jsonRespon.Value<int>("Epoint"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var delDeviceBindResponseData = JsonConvert.DeserializeObject<DelDeviceBindResponseData>(jsonRespon["Data"].ToString());
                        if (delDeviceBindResponseData == null)
                        {
                            delDeviceBindResponseAllData.errorMessageBase = "网关返回的数据为空";
                            return;
                        }
                        delDeviceBindResponseAllData.delDeviceBindResponseData = delDeviceBindResponseData;

                    }
                };

                Gateway.Actions += action;
                Console.WriteLine("DeviceBind/DelBind_Actions 启动_" + Gateway.getGatewayBaseInfo.gwID + DateTime.Now);


                // The payload has the same shape as in AddDeviceBindAsync: the source device and
                // endpoint, with the target in "Data".
                JObject json = new JObject();
                json.Add("DeviceAddr", DeviceAddr);
                json.Add("Epoint", DeviceEpoint);
                json.Add("Cluster_ID", clusterID);
                json.Add("Command", 152);
                JObject bindData = new JObject();
                bindData.Add("DeviceAddr", targetDeviceAddr);
                bindData.Add("Epoint", targetDeviceEpoint);
                json.Add("Data", bindData);

                Gateway.Send("DeviceBind/DelBind", SecuritySet.Encryption(json.ToString()), 0);

                DateTime startTime = DateTime.Now;
                // Polls every 10 ms for about one second, stopping early only when status data has
                // been stored.
                while ((DateTime.Now - startTime).TotalMilliseconds < 1000)
                {
                    await Task.Delay(10);
                    if (delDeviceBindResponseAllData.delDeviceBindResponseData != null)
                    {
                        break;
                    }
                }
                if (delDeviceBindResponseAllData.delDeviceBindResponseData == null && delDeviceBindResponseAllData.errorMessageBase == null)
                {
                    delDeviceBindResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // Detaching ensures replies after the wait do not modify the returned result.
                Gateway.Actions -= action;
                Console.WriteLine("DeviceBind/DelBind_Actions 退出" + DateTime.Now);

                return delDeviceBindResponseAllData;
            });
        }
        #endregion


        #region 从数据库获取设备Bind信息(GetBind)
        [Serializable]
        public class GetBindListResponseAllData
        {
            public string errorMessageBase;
            public ErrorResponData errorResponData;
            public GetBindListResponseData getBindListResponseData;
        }

        [Serializable]
        public class GetBindListResponseData
        {
            public List<BindListObj> BindList = new List<BindListObj>();
        }
        /// <summary>
        /// One entry of the stored bind list. BeControlDeviceAddr is declared as int, so Json.NET
        /// can only read it from numeric JSON or a numeric string.
        /// </summary>
        public class BindListObj
        {
            public int Control_Epoint;
            public int Cluster_ID;
            public int BeControlDeviceAddr;
            public int BeControlDeviceEpoint;
        }
        /// <summary>
        /// Reads the bind list stored on the gateway for this device and endpoint. Returns null
        /// when there is no gateway.
        /// </summary>
        public async Task<GetBindListResponseAllData> GetBindListFromDatAsync()
        {
            if (Gateway == null) { return null; }
            return await Task.Run<GetBindListResponseAllData>(async delegate
            {
                GetBindListResponseAllData getBindListResponseAllData = new GetBindListResponseAllData();

                Action<string, string> action = (topic, message) =>
                {

                    var gatewayId = topic.Split('/')[0];
                    var jsonRespon = JObject.Parse(message);
                    if (topic == (gatewayId + "/" + "Error_Respon"))
                    {
                        ZbGateway errorGateway = new ZbGateway
                        {
                            Time = jsonRespon.Value<int>("Time"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var errorData = JsonConvert.DeserializeObject<ErrorResponData>(jsonRespon["Data"].ToString());
                        if (errorData == null)
                        {
                            getBindListResponseAllData.errorMessageBase = "网关错误回复，且数据是空";
                            return;
                        }

                        getBindListResponseAllData.errorResponData = errorData;
                        getBindListResponseAllData.errorMessageBase = ErrorMess(errorData.Error);
                    }
                    if (topic == (gatewayId + "/" + "DeviceBind/GetBindListFromDat_Respon"))
                    {
                        ZbGateway gateway = new ZbGateway
                        {
                            DeviceID = jsonRespon.Value<int>("Device_ID"),
                            DeviceAddr = jsonRespon.Value<string>("DeviceAddr"),
                            DataID = jsonRespon.Value<int>("Data_ID"),
                            CurrentGateWayId = Gateway.getGatewayBaseInfo.gwID
                        };

                        var getBindListResponseData = JsonConvert.DeserializeObject<GetBindListResponseData>(jsonRespon["Data"].ToString());
                        if (getBindListResponseData == null)
                        {
                            getBindListResponseAllData.errorMessageBase = "网关返回的数据为空";
                            return;
                        }
                        getBindListResponseAllData.getBindListResponseData = getBindListResponseData;

                    }
                };

                Gateway.Actions += action;
                Console.WriteLine("DeviceBind/GetBindListFromDat_Actions 启动_" + Gateway.getGatewayBaseInfo.gwID + DateTime.Now);

                // Cluster 0 and command 156 are sent along with this device's address and
                // endpoint.
                JObject json = new JObject();
                json.Add("DeviceAddr", DeviceAddr);
                json.Add("Epoint", DeviceEpoint);
                json.Add("Cluster_ID", (int)Cluster_ID.Gateway);
                json.Add("Command", 156);
                Gateway.Send("DeviceBind/GetBindListFromDat", SecuritySet.Encryption(json.ToString()), 0);

                DateTime startTime = DateTime.Now;
                // Waits up to about one second in 10 ms steps and stops early once the bind list
                // is stored.
                while ((DateTime.Now - startTime).TotalMilliseconds < 1000)
                {

                    await Task.Delay(10);
                    if (getBindListResponseAllData.getBindListResponseData != null)
                    {
                        break;
                    }
                }

                if (getBindListResponseAllData.getBindListResponseData == null && getBindListResponseAllData.errorMessageBase == null)
                {
                    getBindListResponseAllData.errorMessageBase = " 回复超时，请重新操作";
                }
                // The handler is removed before returning, so later replies cannot change the
                // returned result.
                Gateway.Actions -= action;
                Console.WriteLine("DeviceBind/GetBindListFromDat_Actions 退出" + DateTime.Now);

                return getBindListResponseAllData;
            });
        }
        #endregion
    }
}
