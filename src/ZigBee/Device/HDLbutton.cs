/*
 * Sends configuration requests for a button-type device and declares the data types for their
 * replies. Each publish method builds a JSON message, usually carrying this device's address and
 * endpoint, cluster 64528 and a command byte, with the request fields nested under Data. It
 * encrypts the text with SecuritySet.Encryption and sends it through Gateway, and nothing is sent
 * when Gateway is null. The nested classes are plain holders whose numbers start at 0 and whose
 * lists start empty, and no method in this class fills them. Device binds and scene binds share a
 * topic and command byte, and their list entries differ only in which keys they carry.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using ZigBee.Common;
using ZigBee.Device;

namespace ZigBee.Device
{
    /// <summary>
    /// Wall-panel button device that publishes bind, lock and rename requests on
    /// "renvetoButton/..." topics; the nested classes hold the replies for each request.
    /// </summary>
    [Serializable]
    public class HDLbutton : LightBase
    {
        /// <summary>
        /// This runs after base(), so OnOffwitch is the Type this device ends with.
        /// </summary>
        public HDLbutton() : base()
        {
            this.Type = DeviceType.OnOffwitch;
        }

        /// <summary>
        /// This field starts null, and no statement in this class assigns it.
        /// </summary>
        public renvetoButtonGetAllBind renvetoButtonGetAllBindData;
        [Serializable]
        public class renvetoButtonGetAllBind
        {
            public renvetoButtonGetAllBind()
            {

            }
            /// <summary>
            /// BindSum and BindNum start at 0 until a caller sets them.
            /// </summary>
            public int BindSum = 0;
            public int BindNum = 0;
            public string BindName;
            public string ButtonMacAddr;
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int ButtonType = 0;
            public int BindClusterId = 0;
            public int BindCmdId = 0;
            /// <summary>
            /// Both lists start empty rather than null, so callers can add entries without a null
            /// check.
            /// </summary>
            public List<ParameterObj> ParameterList = new List<ParameterObj>();
            public List<GetAllBindListObj> ButtonList = new List<GetAllBindListObj>();
            
        }

        /// <summary>
        /// This holds a Length and Value pair of integers that fills the ParameterList collections
        /// of the reply types.
        /// </summary>
        public class ParameterObj
        {
            public int Length { get; set; }
            public int Value { get; set; }
        }

        /// <summary>
        /// This extends CommonDevice, so each entry carries the base device members plus bind
        /// target fields. It has room for both a MAC address with an endpoint and a scene id,
        /// matching the two kinds of entry the publish methods send.
        /// </summary>
        public class GetAllBindListObj : CommonDevice
        {
            public int BindType { get; set; }
            public string BindMacAddr { get; set; }
            public int BindEpoint { get; set; }
            public int BindScenesId { get; set; }

            public string ESName { get; set; }
        }

        /// <summary>
        /// Json.NET leaves this out of its output. The dictionary starts empty and maps a string
        /// key to a list of devices.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, List<CommonDevice>> BindedDeviceFilePathList = new Dictionary<string, List<CommonDevice>>();

        /// <summary>
        /// This holds ButtonMode, PhyFunction, Endpoint, ButtonType and Function, all starting at
        /// 0. It starts null.
        /// </summary>
        public renvetoButtonGetInfo renvetoButtonGetInfoData;
        [Serializable]
        public class renvetoButtonGetInfo
        {
            public renvetoButtonGetInfo()
            {

            }
            public int ButtonMode = 0;
            public int PhyFunction = 0;
            public int Endpoint = 0;
            public int ButtonType = 0;
            public int Function = 0;
        }

        /// <summary>
        /// This reply holder pairs the button's endpoint, mode, type and bind name with a Result
        /// code.
        /// </summary>
        public renvetoButtonSetBindAttribute renvetoButtonSetBindAttributeData;
        [Serializable]
        public class renvetoButtonSetBindAttribute
        {
            public renvetoButtonSetBindAttribute()
            {

            }
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int ButtonType = 0;
            public string BindName;
            public int Result = 0;
        }

        /// <summary>
        /// This has the fields SetBindAttributePublish sends, plus a Result, and its ParameterList
        /// starts empty.
        /// </summary>
        public renvetoButtonBindAttributeConfig renvetoButtonBindAttributeConfigData;
        [Serializable]
        public class renvetoButtonBindAttributeConfig
        {
            public renvetoButtonBindAttributeConfig()
            {

            }
            public int Result = 0;
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int ButtonType = 0;
            public string BindName;
            public int BindClusterId = 0;
            public int BindCmdId = 0;
            public List<ParameterObj> ParameterList = new List<ParameterObj>();
        }

        /// <summary>
        /// This holds a Status for a whole bind request, plus one BindListObj per target in
        /// BindList.
        /// </summary>
        public renvetoButtonSetBind renvetoButtonSetBindData;
        [Serializable]
        public class renvetoButtonSetBind
        {
            public renvetoButtonSetBind()
            {

            }
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int ButtonType = 0;
            public int Status = 0;
            public List<BindListObj> BindList = new List<BindListObj>();
        }

        /// <summary>
        /// This is one target in a bind reply. It has a Result code of its own and room for either
        /// a MAC address with an endpoint or a scene id.
        /// </summary>
        public class BindListObj
        {
            public string BindMacAddr { get; set; }
            public int BindEpoint { get; set; }
            public int BindType { get; set; }
            public int Result { get; set; }

            public int BindScenesId { get; set; }

            public string ESName { get; set; }
        }

        /// <summary>
        /// This holds the result for a single bind target, identified by its MAC address and
        /// endpoint.
        /// </summary>
        public renvetoButtonBindResult renvetoButtonBindResultData;
        [Serializable]
        public class renvetoButtonBindResult
        {
            public renvetoButtonBindResult()
            {

            }
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int Result = 0;
            public string BindMacAddr;
            public int BindEpoint = 0;
        }

        /// <summary>
        /// This mirrors renvetoButtonSetBind for removal, with a Status and one entry per removed
        /// target.
        /// </summary>
        public renvetoButtonRemoveBind renvetoButtonRemoveBindData;
        [Serializable]
        public class renvetoButtonRemoveBind
        {
            public renvetoButtonRemoveBind()
            {

            }
            public int Status = 0;
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int ButtonType = 0;
            public List<RemoveBindListObj> RemoveBindList = new List<RemoveBindListObj>();
        }

        /// <summary>
        /// This holds the result for removing a single target, identified by its MAC address and
        /// endpoint.
        /// </summary>
        public renvetoButtonRemoveBindResult renvetoButtonRemoveBindResultData;
        [Serializable]
        public class renvetoButtonRemoveBindResult
        {
            public renvetoButtonRemoveBindResult()
            {

            }
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int ButtonType = 0;
            public int Result = 0;
            public string BindMacAddr;
            public int BindEpoint = 0;
        }

        /// <summary>
        /// ESName is a public field while the other members are properties, and Json.NET serializes
        /// both kinds.
        /// </summary>
        public class RemoveBindListObj
        {
            public int Result { get; set; }
            public int BindType { get; set; }
            public string BindMacAddr { get; set; }
            public int BindEpoint { get; set; }

            public int BindScenesId { get; set; }

            public string ESName;
        }

        /// <summary>
        /// This holds the endpoint, mode and Result for a button function delete.
        /// </summary>
        public renvetoButtonDelButtonFunction renvetoButtonDelButtonFunctionData;
        [Serializable]
        public class renvetoButtonDelButtonFunction
        {
            public renvetoButtonDelButtonFunction()
            {

            }
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int Result = 0;
        }

        /// <summary>
        /// This has the same three fields as renvetoButtonDelButtonFunction.
        /// </summary>
        public renvetoButtonDelButtonFunctionResult renvetoButtonDelButtonFunctionResultData;
        [Serializable]
        public class renvetoButtonDelButtonFunctionResult
        {
            public renvetoButtonDelButtonFunctionResult()
            {

            }
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int Result = 0;
        }

        /// <summary>
        /// This holds the rename reply, which carries the button address and new BindName with a
        /// Result.
        /// </summary>
        public renvetoButtonBindRename renvetoButtonBindRenameData;
        [Serializable]
        public class renvetoButtonBindRename
        {
            public renvetoButtonBindRename()
            {

            }
            public int Result = 0;
            public string ButtonMacAddr;
            public int ButtonEpoint = 0;
            public int ButtonMode = 0;
            public int ButtonType = 0;
            public string BindName;
        }
        /// <summary>
        /// This message has only the cluster and command 0x0a, with no DeviceAddr, Epoint or Data,
        /// and is sent on "renvetoButton/BindInfo".
        /// </summary>
        public void GetAllBindPublish()
        {
            JObject JsonData = new JObject();
            JsonData.Add("Cluster_ID", 64528);
            JsonData.Add("Command", 0x0a);

            Gateway?.Send("renvetoButton/BindInfo", SecuritySet.Encryption(JsonData.ToString()), 0, false);
        }

        /// <summary>
        /// Epoint comes from the epoint argument rather than DeviceEpoint, and Data.Endpoint comes
        /// from endpoint. For example, epoint 1 and endpoint 3 send Epoint 1 with Data {Endpoint:3}
        /// under command 0x03.
        /// </summary>
        public void GetInfoPublish(ZbGateway gateway, string buttonMacAddr, int epoint, int endpoint)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", epoint);
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x03);

            JObject JsonData = new JObject();
            JsonData.Add("Endpoint", endpoint);

            JsonMsg.Add("Data", JsonData);

            Gateway?.Send("renvetoButton/GetInfo", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }

        /// <summary>
        /// isLock is sent as given with no check. For example, LockPublish(2, 1) sends command 0x05
        /// with Data {Endpoint:2, IsLock:1} on "renvetoButton/Lock".
        /// </summary>
        public void LockPublish(int endpoint, int isLock)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x05);

            JObject JsonData = new JObject();
            JsonData.Add("Endpoint", endpoint);
            JsonData.Add("IsLock", isLock);

            JsonMsg.Add("Data", JsonData);

            Gateway?.Send("renvetoButton/Lock", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }

        /// <summary>
        /// ButtonEpoint in Data is always this device's own endpoint. Mode, type, name, cluster id
        /// and command id come from the arguments, and the message uses command 0x04.
        /// </summary>
        public void SetBindAttributePublish(int buttonMode, int buttonType, string bindName, int bindClusterId, int bindCmdId)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x04);

            JArray ParameterList = new JArray();
            JObject ParameterObj = new JObject();
            ParameterList.Add(ParameterObj);

            JObject JsonData = new JObject();
            JsonData.Add("ButtonEpoint", this.DeviceEpoint);
            JsonData.Add("ButtonMode", buttonMode);
            JsonData.Add("ButtonType", buttonType);
            JsonData.Add("BindName", bindName);
            JsonData.Add("BindClusterId", bindClusterId);
            JsonData.Add("BindCmdId", bindCmdId);
            JsonData.Add("ParameterList", ParameterList);

            JsonMsg.Add("Data", JsonData);

            Gateway?.Send("renvetoButton/SetBindAttribute", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }

        /// <summary>
        /// A single bind target is wrapped as a one-element BindList array. For example, a target
        /// with BindType 1, address "A" and endpoint 2 gives BindList [{BindType:1,
        /// BindMacAddr:"A", BindEpoint:2}] under command 0x06.
        /// </summary>
        public void SetBindPublish(BindListDeviceInfo bindListObj, int buttonMode, int buttonType)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x06);

            JArray BindList = new JArray();
            JObject BindObj = new JObject();
            BindObj.Add("BindType", bindListObj.BindType);
            BindObj.Add("BindMacAddr", bindListObj.BindMacAddr);
            BindObj.Add("BindEpoint", bindListObj.BindEpoint);
            BindList.Add(BindObj);

            JObject JsonData = new JObject();
            JsonData.Add("ButtonEpoint", this.DeviceEpoint);
            JsonData.Add("ButtonMode", buttonMode);
            JsonData.Add("ButtonType", buttonType);
            JsonData.Add("BindList", BindList);

            JsonMsg.Add("Data", JsonData);
            Gateway?.Send("renvetoButton/SetBind", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }
        /// <summary>
        /// This uses the same topic and command 0x06 as SetBindPublish, but the list entry carries
        /// BindScenesId instead of an address and endpoint.
        /// </summary>
        public void SetSceneBindPublish(BindSceneInfo bindListObj, int buttonMode, int buttonType)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x06);

            JArray BindList = new JArray();
            JObject BindObj = new JObject();
            BindObj.Add("BindType", bindListObj.BindType);
            BindObj.Add("BindScenesId", bindListObj.BindScenesId);
            BindList.Add(BindObj);

            JObject JsonData = new JObject();
            JsonData.Add("ButtonEpoint", this.DeviceEpoint);
            JsonData.Add("ButtonMode", buttonMode);
            JsonData.Add("ButtonType", buttonType);
            JsonData.Add("BindList", BindList);

            JsonMsg.Add("Data", JsonData);
            Gateway?.Send("renvetoButton/SetBind", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }

        /// <summary>
        /// This sends command 0x07 with the target under the key RemoveBindList, which is a
        /// one-element array of BindType, BindMacAddr and BindEpoint.
        /// </summary>
        public void RemoveBindPublish(RemoveBindListInfo removeListObj, int buttonMode, int buttonType)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x07);

            JArray RemoveBindList = new JArray();
            JObject BindObj = new JObject();
            BindObj.Add("BindType", removeListObj.BindType);
            BindObj.Add("BindMacAddr", removeListObj.BindMacAddr);
            BindObj.Add("BindEpoint", removeListObj.BindEpoint);
            RemoveBindList.Add(BindObj);

            JObject JsonData = new JObject();
            JsonData.Add("ButtonEpoint", this.DeviceEpoint);
            JsonData.Add("ButtonMode", buttonMode);
            JsonData.Add("ButtonType", buttonType);
            JsonData.Add("RemoveBindList", RemoveBindList);

            JsonMsg.Add("Data", JsonData);
            Gateway?.Send("renvetoButton/RemoveBind", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }
        /// <summary>
        /// This sends the same removal request as RemoveBindPublish, but the entry names a scene id
        /// instead of an address and endpoint.
        /// </summary>
        public void RemoveSceneBindPublish(RemoveSceneBindListInfo removeListObj, int buttonMode, int buttonType)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x07);

            JArray RemoveBindList = new JArray();
            JObject BindObj = new JObject();
            BindObj.Add("BindType", removeListObj.BindType);
            BindObj.Add("BindScenesId", removeListObj.BindScenesId);
            RemoveBindList.Add(BindObj);

            JObject JsonData = new JObject();
            JsonData.Add("ButtonEpoint", this.DeviceEpoint);
            JsonData.Add("ButtonMode", buttonMode);
            JsonData.Add("ButtonType", buttonType);
            JsonData.Add("RemoveBindList", RemoveBindList);

            JsonMsg.Add("Data", JsonData);
            Gateway?.Send("renvetoButton/RemoveBind", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }


        /// <summary>
        /// This sends command 0x08. Both the top-level Epoint and Data.ButtonEpoint are
        /// DeviceEpoint, so only the button mode varies.
        /// </summary>
        public void DelButtonFunctionPublish(int buttonMode)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("DeviceAddr", this.DeviceAddr);
            JsonMsg.Add("Epoint", this.DeviceEpoint);
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x08);

            JObject JsonData = new JObject();
            JsonData.Add("ButtonEpoint", this.DeviceEpoint);
            JsonData.Add("ButtonMode", buttonMode);

            JsonMsg.Add("Data", JsonData);

            Gateway?.Send("renvetoButton/DelButtonFunction", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }

        /// <summary>
        /// Unlike the other requests, this message has no top-level DeviceAddr or Epoint. The
        /// button's address and endpoint go inside Data as ButtonMacAddr and ButtonEpoint, under
        /// command 0x09.
        /// </summary>
        public void BindRenamePublish(int buttonMode, int buttonType, string bindName)
        {
            JObject JsonMsg = new JObject();
            JsonMsg.Add("Cluster_ID", 64528);
            JsonMsg.Add("Command", 0x09);

            JObject JsonData = new JObject();
            JsonData.Add("ButtonMacAddr", this.DeviceAddr);
            JsonData.Add("ButtonEpoint", this.DeviceEpoint);
            JsonData.Add("ButtonMode", buttonMode);
            JsonData.Add("ButtonType", buttonType);
            JsonData.Add("BindName", bindName);

            JsonMsg.Add("Data", JsonData);

            Gateway?.Send("renvetoButton/BindRename", SecuritySet.Encryption(JsonMsg.ToString()), 0, false);
        }

        /// <summary>
        /// This is the argument type for SetBindPublish, whose three properties are copied into the
        /// single BindList entry.
        /// </summary>
        public class BindListDeviceInfo
        {
            public int BindType { get; set; }
            public string BindMacAddr { get; set; }
            public int BindEpoint { get; set; }
        }
        /// <summary>
        /// This is the argument type for SetSceneBindPublish and holds a bind type and a scene id.
        /// </summary>
        public class BindSceneInfo
        {
            public int BindType { get; set; }
            public int BindScenesId { get; set; }
        }
        /// <summary>
        /// This is the argument type for RemoveBindPublish, whose three properties are copied into
        /// the RemoveBindList entry.
        /// </summary>
        public class RemoveBindListInfo
        {
            public int BindType { get; set; }
            public string BindMacAddr { get; set; }
            public int BindEpoint { get; set; }
        }
        /// <summary>
        /// This is the argument type for RemoveSceneBindPublish and holds a bind type and a scene
        /// id.
        /// </summary>
        public class RemoveSceneBindListInfo
        {
            public int BindType { get; set; }
            public int BindScenesId { get; set; }
        }

    }
}
