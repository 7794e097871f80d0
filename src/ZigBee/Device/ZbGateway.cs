/*
 * Connects one MQTT client per ZigBee gateway, sends commands to it, and turns its encrypted JSON
 * replies into shared lists, local files and listener calls. StartMqtt connects a gateway's client
 * and subscribes to every topic under its gwID. Send wraps Cluster_ID, Command and optional Data
 * into JSON, encrypts it with SecuritySet and publishes it. Replies from the local and the cloud
 * client go through one static handler. It finds the gateway in GateWayList by the first topic
 * segment, handles new-device and Logic replies, raises that gateway's Actions, and then handles
 * button and IAS reports. A gateway must be in GateWayList, with getGatewayBaseInfo and Actions
 * set, before its messages can be processed.
 */
using Shared.IO;
using System;
using System.Collections.Generic;
using uPLibrary.Networking.M2Mqtt;
using ZigBee.Common;
using ZigBee.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace ZigBee.Device
{
	/// <summary>
	/// Lists marked JsonIgnore stay out of Json.NET output, so SceneDeviceList is the only list
	/// here that is serialized with the gateway's base data. Static members are shared by every
	/// gateway in the process.
	/// </summary>
	[Serializable]
	public class ZbGateway : ZbGatewayData
	{
		/// <summary>
		/// Listeners notified by UpdateDeviceStatus and UpdateLogicData, in index order. The list
		/// is shared across all gateways, so one listener sees changes from every gateway.
		/// </summary>
		public static readonly List<IStatus> StatusList = new List<IStatus>();

		[JsonIgnore]
		public static List<ZbGateway> GateWayList = new List<ZbGateway>();

		[JsonIgnore]
		public List<CommonDevice> DeviceList = new List<CommonDevice>();

		[JsonIgnore]
		public List<CommonDevice> AllGatewayDeviceList = new List<CommonDevice>();

		[JsonIgnore]
		public static List<Scene.GetSceneAllInfo> AllSceneList = new List<Scene.GetSceneAllInfo>();

		/// <summary>
		/// Not marked JsonIgnore, unlike the lists around it, so it is written and read along with
		/// the gateway when Json.NET serializes it.
		/// </summary>
		public List<Scene.GetSceneDeviceListInfo> SceneDeviceList = new List<Scene.GetSceneDeviceListInfo>();

		[JsonIgnore]
		public List<TemperatureSensor> SensorInfoList = new List<TemperatureSensor>();

		[JsonIgnore]
		public List<HDLbutton> RenvetoButtonList = new List<HDLbutton>();

		[JsonIgnore]
		public List<CommonDevice> ListNewDeviceInfoData = new List<CommonDevice>();//添加新设备的集合
	
		[JsonIgnore]
		public static List<Logic.GetLogicInfoData> LogicList = new List<Logic.GetLogicInfoData>();//逻辑信息列表

		[JsonIgnore]
		public Dictionary<string, IASInfoData> sensorIasInfoList = new Dictionary<string, IASInfoData>();

		[JsonIgnore]
		public Dictionary<string, HDLbutton> renvetoButtonInfoList = new Dictionary<string, HDLbutton>();

		[JsonIgnore]
		public Dictionary<string, Scene.TaskListInfo> sceneTaskInfoList = new Dictionary<string, Scene.TaskListInfo>();

		/// <summary>
		/// Raised with the topic and decrypted JSON for each message that gets past the new-device
		/// and Logic branches without an early return, before any button or IAS handling.
		/// </summary>
		public Action<string, string> Actions;

		public static Action<bool> IsRemoteAction;

		public Action<string> mqttAction;

		/// <summary>
		/// Created lazily by StartMqtt and set back to null by DisConnect, so the next StartMqtt
		/// builds a fresh client and attaches the receive handler again.
		/// </summary>
		private MqttClient mqttClient;

		/// <summary>
		/// Set while StartMqtt runs, so a call that arrives in that time does nothing. The finally
		/// block clears it whether the connection worked or not.
		/// </summary>
		private bool mqttIsConnecting;

		private static bool remoteMqttIsConnecting;

		/// <summary>
		/// One cloud client shared by all gateways. Its messages go to the same static handler as
		/// the local clients.
		/// </summary>
		private static MqttClient remoteMqttClient;

		/// <summary>
		/// Generated once per process and used as the MQTT client id for every gateway's local
		/// connection.
		/// </summary>
		private static readonly Guid currentGuid = Guid.NewGuid();

		/// <summary>
		/// Single callback set through SetAction. The button-binding branches pass it the HDLbutton
		/// they have just parsed.
		/// </summary>
		private Action<object> action;

		public Action<List<CommonDevice.AttributeObj>> actionReport;

		/// <summary>
		/// Called by the new-device branch with the tag "DeviceInComingRespon" and the parsed
		/// NewDeviceInfoData, before the device list is checked.
		/// </summary>
		public Action<string, object> NewDeviceComingReportAction;

		/// <summary>
		/// Holds the latest IAS report received by this gateway, whichever device sent it.
		/// Per-device copies are kept in sensorIasInfoList.
		/// </summary>
		public IASInfoData IASInfo;

		[Serializable]
		public class IASInfoData
		{
			public int ZoneStatus;
			public int ExtendedStatus;
			public int ZoneId;
			public int Delay;
			public int Alarm1;
			public int Alarm2;
			public int Tamper;
			public int Battery;
			public int SupervisionReports;
			public int RestoreReports;
			public int Trouble;
			public int MaAC_Mainsins;
			public int Test;
			public int BatteryDefect;
		}

		public class LogicType
		{
			public int Type = 0;
		}

		/// <summary>
		/// The IASInfoReport branch also creates a throwaway ZbGateway through this constructor,
		/// only to carry the parsed report fields.
		/// </summary>
		public ZbGateway()
		{
			base.Type = DeviceType.ZbGateway;
		}

		/// <summary>
		/// Returns the first gateway in GateWayList, in list order, whose base info marks it as the
		/// main gateway. It returns null when the list is empty or no entry is marked.
		/// </summary>
		public static ZbGateway MainGateWay
		{
			get
			{
				foreach(ZbGateway d in ZbGateway.GateWayList)
				{
				    if (d.getGatewayBaseInfo.isMainGateWay)
				    {
				        return (d == null || d.getGatewayBaseInfo == null) ? null : d;
				    }
				}
				return null;
			}
		}

		/// <summary>
		/// Passes the device to each listener in StatusList in index order and does nothing for
		/// null. The new-device branch passes the gateway itself, not the light it added.
		/// </summary>
		public static void UpdateDeviceStatus(CommonDevice commonDevice)
		{
			if (commonDevice != null)
			{
				for (int i = 0; i < ZbGateway.StatusList.Count; i++)
				{
					ZbGateway.StatusList[i].Changed(commonDevice);
				}
			}
		}

		//更新逻辑数据
		static void UpdateLogicData(Logic logicInfomation)
		{
			if (logicInfomation != null)
			{
				for (int i = 0; i < ZbGateway.StatusList.Count; i++)
				{
					ZbGateway.StatusList[i].ChangedILogicStatus(logicInfomation);
				}
			}
		}

		//更新场景数据
		static void UpdateSceneData(Scene sceneInfomation)
		{
			if (sceneInfomation != null)
			{
				for (int i = 0; i < ZbGateway.StatusList.Count; i++)
				{
					ZbGateway.StatusList[i].ChangedISceneStatus(sceneInfomation);
				}
			}
		}

		/// <summary>
		/// Nothing happens for a null broker or while another call is connecting. When the client
		/// is already connected the call also does nothing, so the subscription is made only once,
		/// right after Connect. Errors are written to the console, not thrown, so a caller cannot
		/// tell a failed connection from a successful one except by checking the client later.
		/// </summary>
		public void StartMqtt(string brokerName)
		{
			try
			{
				if (!this.mqttIsConnecting)
				{
					if (brokerName != null)
					{
						this.mqttIsConnecting = true;
						// The handler is attached only when the client is created, so repeated
						// calls on an existing client do not register the event twice.
						if (this.mqttClient == null)
						{
							this.mqttClient = new MqttClient(brokerName);
							this.mqttClient.MqttMsgPublishReceived += new MqttClient.MqttMsgPublishEventHandler(mqttClient_MqttMsgPublishReceived);
						}
						// Connect and Subscribe run only on a disconnected client. The
						// subscription uses QoS 0, the single byte in the array.
						if (!this.mqttClient.IsConnected)
						{
							this.mqttClient.Connect(ZbGateway.currentGuid.ToString());
							// Every reply of this gateway comes on a topic under its id.
							this.mqttClient.Subscribe(new string[] { this.getGatewayBaseInfo.gwID + "/#" }, new byte[] { 0 });
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(string.Format("StartMqtt:{0}", ex.Message));
			}
			finally
			{
				// Runs after a success and after an exception alike, so a later call can try
				// again.
				this.mqttIsConnecting = false;
			}
		}

		/// <summary>
		/// Guards itself with its own static flag, like StartMqtt. Any exception is swallowed
		/// without logging, and the flag is cleared in finally.
		/// </summary>
		public static void StartCloudMqtt()
		{
			try
			{
				if (!ZbGateway.remoteMqttIsConnecting)
				{
					ZbGateway.remoteMqttIsConnecting = true;
					// Created once per process. It uses the same static handler as the local
					// clients, so cloud messages must also carry a known gwID as their first topic
					// segment.
					if (ZbGateway.remoteMqttClient == null)
					{
						ZbGateway.remoteMqttClient = new MqttClient("203.0.113.10");
						ZbGateway.remoteMqttClient.MqttMsgPublishReceived += new MqttClient.MqttMsgPublishEventHandler(ZbGateway.mqttClient_MqttMsgPublishReceived);
					}
					if (!ZbGateway.remoteMqttClient.IsConnected)
					{
					}
				}
			}
			catch
			{
			}
			finally
			{
				ZbGateway.remoteMqttIsConnecting = false;
			}
		}

		/// <summary>
		/// After this the gateway has no client, and Send can only go through the cloud client
		/// until StartMqtt runs again.
		/// </summary>
		public void DisConnect()
		{
			if (this.mqttClient != null)
			{
				this.mqttClient.Disconnect();
				this.mqttClient = null;
			}
		}

		/// <summary>
		/// Builds the request JSON and sends it with QoS 0 and no retain. For example, cluster 6
		/// and command 1 with no message give {"Cluster_ID":6,"Command":1}. The enums are cast to
		/// int, so they are sent as numbers, and the Data key is left out entirely when message is
		/// null.
		/// </summary>
		public void Send(string topic, Cluster_ID cluster_ID, Command commnand, JObject message = null)
		{
			JObject jObject = new JObject();
			jObject.Add("Cluster_ID", (int)cluster_ID);
			jObject.Add("Command", (int)commnand);
			if (message != null)
			{
				jObject.Add("Data", message);
			}
			// The JSON text is encrypted here. The byte overload decrypts it again only to write
			// it to the console.
			this.Send(topic, SecuritySet.Encryption(jObject.ToString()), 0, false);
		}

		/// <summary>
		/// Replaces any earlier callback, so only one listener receives button results at a time.
		/// Passing null stops those notifications.
		/// </summary>
		public void SetAction(Action<object> action, int timeOut = 1000)
		{
			this.action = action;
		}

		/// <summary>
		/// 若果连接的是Remote的服务器，用这个方法去发。
		/// </summary>
		void RemoteDispose(string topicName, string message, byte qosLevel = 0, bool retain = false)
		{

		}

		/// <summary>
		/// Tries the gateway's own connected client first and the shared cloud client second. When
		/// neither is connected the message is dropped, and only the first console line shows it
		/// was attempted. Errors, including any from decrypting for the log, are written to the
		/// console and not thrown.
		/// </summary>
		public void Send(string topic, byte[] message, byte qosLevel = 0, bool retain = false)
		{
			try
			{
				string msg = SecuritySet.Decrypt(message);
				Console.WriteLine(string.Format("发送到网关的主题_{0}_发送到网关的数据_{1}", topic, msg));		
				if (mqttClient != null && mqttClient.IsConnected)
				{
					this.mqttClient.Publish(topic, message, qosLevel, retain);
					Console.WriteLine("已经发到网关的主题_" + topic);
				}
				else if (remoteMqttClient != null && remoteMqttClient.IsConnected)
				{
					RemoteDispose(topic, msg, qosLevel, retain);
					Console.WriteLine("已经发到Remote的主题_" + topic);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(string.Format("Send:{0}", ex.Message));
			}
		}

		static void mqttRemoteClient_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
		{

		}

		/// <summary>
		/// One handler serves both the local and the cloud client. Every failure after decryption,
		/// whether bad JSON, a missing key or a listener throwing, is logged by the catch at the
		/// end, and the message is dropped.
		/// </summary>
		private static void mqttClient_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
		{
			//收到的主题名字
			string topicName= e.Topic;
			//收到的Json数据
			string message = SecuritySet.Decrypt(e.Message);
			Console.WriteLine("网关返回主题_" + topicName);
			Console.WriteLine("网关返回数据_" + message);
			if(message == "恭喜您!连接云端MqttBroker成功!")
			{

			}

			try
			{
				// The first path segment is the gateway id. For example,
				// "GW01/Logic/DelLogic_Respon" gives "GW01". Every branch below rebuilds the full
				// expected topic from it and compares whole strings.
				string gatewayId = e.Topic.Split(new char[]
				{
					'/'
				})[0];
				
				//Json的数据带户:Cluster_ID,Command
				JObject jContent = JObject.Parse(message);
				//从list容器中，获取当前发来的GateWayID在list容器中对应的元素，赋给gw；
				ZbGateway gw = GateWayList.Find((ZbGateway obj) => obj.getGatewayBaseInfo.gwID == gatewayId);
				// Messages from gateways not in GateWayList stop here, with no Actions call.
				if (gw == null)
				{
					return;
				}
				// Set on every message, and copied into each object built below so that listeners
				// know which gateway it came from.
				gw.CurrentGateWayId = gatewayId;
				//收到新设备请求回复的主题
				if (e.Topic == gatewayId + "/DeviceInComingRespon")
				{
					// Device_ID is read as an int and cast to the enum. Only the three light types
					// are handled. Any other type leaves this branch without doing anything, and
					// the message still reaches Actions.
					DeviceType deviceType = (DeviceType)jContent.Value<int>("Device_ID");
					switch (deviceType)
					{
					case DeviceType.DimmableLight:
					case DeviceType.ColorDimmableLight:
					case DeviceType.ExtendedColorLight:
						{

							// All three light types are built as ColorDimmableLight.
							ColorDimmableLight dimmableLight = new ColorDimmableLight
							{
								DeviceID = jContent.Value<int>("Device_ID"),
								DeviceAddr = jContent.Value<string>("DeviceAddr"),
								DeviceEpoint = jContent.Value<int>("Epoint"),
								DataID = jContent.Value<int>("Data_ID"),
								CurrentGateWayId = gw.getGatewayBaseInfo.gwID
							};
							// A message with no Data key throws here. The catch logs it, so
							// neither the new-device callback nor Actions runs.
							dimmableLight.getNewDeviceInfo = JsonConvert.DeserializeObject<CommonDevice.NewDeviceInfoData>(jContent["Data"].ToString());
							if (gw.NewDeviceComingReportAction != null)//是否是新添件设备
							{
								Console.WriteLine("DeviceInComingRespon已经通知");
								gw.NewDeviceComingReportAction("DeviceInComingRespon", dimmableLight.getNewDeviceInfo);
							}
							// The match ignores the endpoint. With address "A1" endpoint 1 already
							// stored, a report for "A1" endpoint 2 of the same DeviceID counts as
							// known, so it is saved to file and not added to the list.
							CommonDevice commonDevice = gw.DeviceList.Find((CommonDevice obj) => obj.DeviceID == dimmableLight.DeviceID && obj.DeviceAddr == dimmableLight.DeviceAddr);
							if (commonDevice == null)
							{
								gw.DeviceList.Add(dimmableLight);
								dimmableLight.DeviceName = dimmableLight.DeviceInfo.DeviceName;
								// Listeners are told about a new device only when it is added to
								// the list. The known-device path updates the file without
								// notifying them.
								ZbGateway.UpdateDeviceStatus(gw);
							}
							else
							{
								dimmableLight.DeviceName = dimmableLight.DeviceInfo.DeviceName;
								// Saves the newly parsed object under its endpoint number. The
								// entry already in DeviceList is not changed.
								LocalFileUtils.SaveDeviceInfo(dimmableLight, dimmableLight.DeviceEpoint.ToString());
							}
							break;
						}
						}
				}
				else if (e.Topic == gatewayId + "/Logic/GetLogicList_Respon")
				{
				    // Clears the shared list and then asks the gateway for each logic by id.
				    // LogicList stays empty until the matching GetLogicInfo_Respon replies arrive
				    // and refill it one by one.
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // A Data object without a LogicList array throws here and is logged by the
				    // catch.
				    List<Logic.LogicListData> logicList = JsonConvert.DeserializeObject<List<Logic.LogicListData>>(jContent["Data"]["LogicList"].ToString());
					LogicList.Clear();
				    foreach (Logic.LogicListData logicId in logicList)
				    {
				        logic.LogicInfoPublish(logicId.LogicId);
				        
				    }
				}
				//logic
				else if (e.Topic == gatewayId + "/Logic/GetLogicInfo_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // A Data value that deserializes to null makes the branch return before any
				    // file write, listener call or Actions call.
				    var logicInfo = JsonConvert.DeserializeObject<Logic.GetLogicInfoData>(jContent["Data"].ToString());
				    if (logicInfo == null)
				    {
				        return;
				    }
				    // A missing Conditions key throws a NullReferenceException, and a value that
				    // is not an array makes Parse throw. Both are logged by the catch.
				    JArray conditions = JArray.Parse(jContent["Data"]["Conditions"].ToString());
				    for (int j = 0; conditions != null && j < conditions.Count; j++)
				    {
				        var info = conditions[j];
				        // Each condition is deserialized again into the class picked by its Type,
				        // read as text. For example, {"Type":3,...} becomes a
				        // CounterConditionsInfo. Types outside 0 to 5 are skipped without an
				        // error.
				        switch (info["Type"].ToString())
				        {
				        case "0":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.TimeConditionsInfo>(info.ToString()));
				            break;
				        case "1":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.DeviceConditionsInfo>(info.ToString()));
				            break;
				        case "2":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.LogicConditionsInfo>(info.ToString()));
				            break;
				        case "3":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.CounterConditionsInfo>(info.ToString()));
				            break;
				        case "4":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.CountdownConditionsInfo>(info.ToString()));
				            break;
				        case "5":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.TimeBucketConditionsInfo>(info.ToString()));
				            break;
				        }
				    }
				    logic.getLogicInfo = logicInfo;
				    // A logic already in the list is left as it was. Only a new LogicId is added,
				    // unlike AddLogic_Respon, which also updates an existing entry.
				    var listed = LogicList.Find(obj => obj.LogicId == logicInfo.LogicId);
					if (listed == null)
					{
						LogicList.Add(logicInfo);
					}
					// Each logic has one file named after its id, for example "Logic_5" for
					// LogicId 5.
					string path = String.Format("Logic_{0}", logic.getLogicInfo.LogicId);
				    // Loads the existing file so that each reply kind replaces only its own
				    // property. Properties saved from other reply kinds stay in the file.
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicInfo = logic.getLogicInfo;
				    // The whole Logic object is written as UTF-8 JSON, replacing the previous file
				    // contents.
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    // Listeners are called after the file is written, so any of them that reads
				    // the file sees this reply.
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/GetLogicInfo_Respon通知");
				
				}
				else if (e.Topic == gatewayId + "/Logic/AddLogic_Respon")
				{
				    // Parses the conditions the same way as GetLogicInfo_Respon. It then updates
				    // an existing LogicList entry field by field, so any code holding that entry
				    // sees the new name, state, conditions and actions.
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var logicInfo = JsonConvert.DeserializeObject<Logic.GetLogicInfoData>(jContent["Data"].ToString());
				    if (logicInfo == null)
				    {
				        return;
				    }
				    JArray conditions = JArray.Parse(jContent["Data"]["Conditions"].ToString());
				    for (int i = 0; conditions != null && i < conditions.Count; i++)
				    {
				        var info = conditions[i];
				        switch (info["Type"].ToString())
				        {
				        case "0":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.TimeConditionsInfo>(info.ToString()));
				            break;
				        case "1":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.DeviceConditionsInfo>(info.ToString()));
				            break;
				        case "2":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.LogicConditionsInfo>(info.ToString()));
				            break;
				        case "3":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.CounterConditionsInfo>(info.ToString()));
				            break;
				        case "4":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.CountdownConditionsInfo>(info.ToString()));
				            break;
				        case "5":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.TimeBucketConditionsInfo>(info.ToString()));
				            break;
				        }
				    }
				    logic.getLogicInfo = logicInfo;
				    var listed = LogicList.Find(obj => obj.LogicId == logicInfo.LogicId);
				    if (listed == null)
				    {
				        LogicList.Add(logicInfo);
				    }
				    else
				    {
				        listed.LogicId = logicInfo.LogicId;
				        listed.LogicName = logicInfo.LogicName;
				        listed.Relationship = logicInfo.Relationship;
				        listed.IsEnable = logicInfo.IsEnable;
				        listed.Conditions = logicInfo.Conditions;
				        listed.Actions = logicInfo.Actions;
				    }
				    // The same Data is deserialized a second time as SetOrGetAddLogicData. Its
				    // LogicId picks the file, and a null result ends the branch after LogicList
				    // has already been updated.
				    var setOrGetAddLogic = JsonConvert.DeserializeObject<Logic.SetOrGetAddLogicData>(jContent["Data"].ToString());
				    if (setOrGetAddLogic == null)
				    {
				        return;
				    }
				    logic.setOrGetAddLogic = setOrGetAddLogic;
				    string path = String.Format("Logic_{0}", logic.setOrGetAddLogic.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.setOrGetAddLogic = logic.setOrGetAddLogic;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/AddLogic_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/ReviseAttribute_Respon")
				{
				    // Pattern shared by the reply branches from here on: deserialize Data into the
				    // reply type, return early on null, save it into its own property in the Logic
				    // file, then notify listeners.
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getReviseAttribute = JsonConvert.DeserializeObject<Logic.GetReviseAttributeData>(jContent["Data"].ToString());
				    if (getReviseAttribute == null)
				    {
				        return;
				    }
				    logic.getReviseAttribute = getReviseAttribute;
				    string path = String.Format("Logic_{0}", logic.getReviseAttribute.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getReviseAttribute = logic.getReviseAttribute;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/ReviseAttribute_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/DelLogic_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // The file is still written, now holding the delete reply alongside whatever
				    // it held before. Only the in-memory list loses the entry.
				    var getLogicDelLogic = JsonConvert.DeserializeObject<Logic.GetLogicDelLogicData>(jContent["Data"].ToString());
				    if (getLogicDelLogic == null)
				    {
				        return;
				    }
				    logic.getLogicDelLogic = getLogicDelLogic;
				    string path = String.Format("Logic_{0}", logic.getLogicDelLogic.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicDelLogic = logic.getLogicDelLogic;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
					// Stepping i back after each removal keeps adjacent duplicates from being
					// skipped. With ids [4,4,7] and 4 deleted, the first removal leaves [4,7] with
					// i back at 0, and the second leaves [7].
					for (int i = 0; i < LogicList.Count; i++)
					{
						var log = LogicList[i];
						if (savedLogic.getLogicDelLogic.LogicId == log.LogicId)
						{
							LogicList.RemoveAt(i);
							i--;
						}
					}
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/DelLogic_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/ChangeCondition_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // Stored in the file as getLogicChangeCondition, leaving any earlier condition
				    // reply untouched.
				    var getLogicChangeCondition = JsonConvert.DeserializeObject<Logic.GetLogicChangeConditionData>(jContent["Data"].ToString());
				    if (getLogicChangeCondition == null)
				    {
				        return;
				    }
				    logic.getLogicChangeCondition = getLogicChangeCondition;
				    string path = String.Format("Logic_{0}", logic.getLogicChangeCondition.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicChangeCondition = logic.getLogicChangeCondition;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/ChangeCondition_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/SetCondition_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // Stored as getLogicCondition, separate from the change-condition reply above.
				    var getLogicCondition = JsonConvert.DeserializeObject<Logic.GetLogicConditionData>(jContent["Data"].ToString());
				    if (getLogicCondition == null)
				    {
				        return;
				    }
				    logic.getLogicCondition = getLogicCondition;
				    string path = String.Format("Logic_{0}", logic.getLogicCondition.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicCondition = logic.getLogicCondition;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/SetCondition_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/ChangeAction_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // Stored as getLogicChangeAction.
				    var getLogicChangeAction = JsonConvert.DeserializeObject<Logic.GetLogicChangeActionData>(jContent["Data"].ToString());
				    if (getLogicChangeAction == null)
				    {
				        return;
				    }
				    logic.getLogicChangeAction = getLogicChangeAction;
				    string path = String.Format("Logic_{0}", logic.getLogicChangeAction.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicChangeAction = logic.getLogicChangeAction;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/ChangeAction_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/DelAction_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // Stored as getLogicDelAction. No action is removed from the LogicList entry
				    // here.
				    var getLogicDelAction = JsonConvert.DeserializeObject<Logic.GetLogicDelActionData>(jContent["Data"].ToString());
				    if (getLogicDelAction == null)
				    {
				        return;
				    }
				    logic.getLogicDelAction = getLogicDelAction;
				    string path = String.Format("Logic_{0}", logic.getLogicDelAction.LogicId);
				    Logic savedLogic =  Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicDelAction = logic.getLogicDelAction;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/DelAction_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/TestActions_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // Stored as getControlLogic in the same logic file.
				    var getControlLogic = JsonConvert.DeserializeObject<Logic.ControlLogiData>(jContent["Data"].ToString());
				    if (getControlLogic == null)
				    {
				        return;
				    }
				    logic.getControlLogic = getControlLogic;
				    string path = String.Format("Logic_{0}", logic.getControlLogic.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getControlLogic = logic.getControlLogic;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/TestActions_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/Execute_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // Stored as getLogicExecuteRespo.
				    var getLogicExecuteRespo = JsonConvert.DeserializeObject<Logic.GetLogicExecuteRespo>(jContent["Data"].ToString());
				    if (getLogicExecuteRespo == null)
				    {
				        return;
				    }
				    logic.getLogicExecuteRespo = getLogicExecuteRespo;
				    string path = String.Format("Logic_{0}", logic.getLogicExecuteRespo.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicExecuteRespo = logic.getLogicExecuteRespo;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/Execute_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/TimingWillArrive")
				{
				    // Pushed by the gateway without a request, so the topic has no _Respon suffix.
				    // It is stored and passed on like the replies.
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicTimingWillArriveData = JsonConvert.DeserializeObject<Logic.GetLogicTimingWillArriveData>(jContent["Data"].ToString());
				    if (getLogicTimingWillArriveData == null)
				    {
				        return;
				    }
				    logic.getLogicTimingWillArrive = getLogicTimingWillArriveData;
				    string path = String.Format("Logic_{0}", logic.getLogicTimingWillArrive.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicTimingWillArrive = logic.getLogicTimingWillArrive;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/TimingWillArrive通知");
				}
				else if (e.Topic == gatewayId + "/Logic/TimeDelayTrigger_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    // Stored as getLogicTimeDelayTrigger.
				    var getLogicTimeDelayTrigger = JsonConvert.DeserializeObject<Logic.GetLogicTimeDelayTriggerData>(jContent["Data"].ToString());
				    if (getLogicTimeDelayTrigger == null)
				    {
				        return;
				    }
				    logic.getLogicTimeDelayTrigger = getLogicTimeDelayTrigger;
				    string path = String.Format("Logic_{0}", logic.getLogicTimeDelayTrigger.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicTimeDelayTrigger = logic.getLogicTimeDelayTrigger;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/TimeDelayTrigger_Respon通知");
				}
				else if (e.Topic == gatewayId + "/Logic/Error_Respon")
				{
				    // Error replies are passed to listeners only. They are not written to a logic
				    // file, because the error data is not tied to a file path here.
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicErrorData = JsonConvert.DeserializeObject<Logic.GetLogicErrorData>(jContent["Data"].ToString());
				    if (getLogicErrorData == null)
				    {
				        return;
				    }
				    logic.getLogicError = getLogicErrorData;
				    UpdateLogicData(logic);
					Console.WriteLine("Logic/Error_Respon通知");
				}
				// This is reached only when no branch above returned early. Actions must be
				// assigned on every gateway in GateWayList. If it is null the call throws, the
				// catch at the bottom logs it, and the button and IAS handling below never
				// runs for that message.
				gw.Actions(topicName, message);
				Console.WriteLine(("网关返回数据通知"));

				// Version replies get no handling beyond the Actions call above.
				if (e.Topic == gatewayId + "/GetZbGwVersionRespon")
				{
				}	
				//hdlbutton
				else if (e.Topic == gatewayId + "/renvetoButton/GetInfo_Respon")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DeviceID = jContent.Value<int>("Device_ID"),
						DeviceAddr = jContent.Value<string>("DeviceAddr"),
						DeviceEpoint = jContent.Value<int>("Epoint"),
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};

					renvetoButton.renvetoButtonGetInfoData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonGetInfo>(jContent["Data"].ToString());
					string infoFromKey = renvetoButton.DeviceAddr + "_" + renvetoButton.DeviceEpoint;
					gw.renvetoButtonInfoList.Remove(infoFromKey);
					gw.renvetoButtonInfoList.Add(infoFromKey, renvetoButton);
				}
				else if (e.Topic == gatewayId + "/renvetoButton/BindInfo")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					
					// A message without Data throws here and is logged by the catch, so gw.action
					// is not called.
					renvetoButton.renvetoButtonGetAllBindData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonGetAllBind>(jContent["Data"].ToString());

					// A binding counts as the same when BindNum, ButtonMacAddr and ButtonEpoint
					// all match. The lambda dereferences renvetoButtonGetAllBindData on every
					// stored entry, so each entry in RenvetoButtonList must have it set.
					var listed =gw.RenvetoButtonList.Find(obj => (obj.renvetoButtonGetAllBindData.BindNum == renvetoButton.renvetoButtonGetAllBindData.BindNum) 
						&& (obj.renvetoButtonGetAllBindData.ButtonMacAddr == renvetoButton.renvetoButtonGetAllBindData.ButtonMacAddr) 
						&& (obj.renvetoButtonGetAllBindData.ButtonEpoint == renvetoButton.renvetoButtonGetAllBindData.ButtonEpoint));

					// Both a button address and a non-zero ButtonMode are needed to store a
					// binding that was not already listed.
					if (listed == null && 
					    renvetoButton.renvetoButtonGetAllBindData.ButtonMacAddr != null &&
					    renvetoButton.renvetoButtonGetAllBindData.ButtonMode != 0)
					{
						gw.RenvetoButtonList.Add(renvetoButton);
					}
					else
					{
					    //若删除Bind有问题，这里会出错，加这2个判断。
					    if ((renvetoButton.renvetoButtonGetAllBindData.ButtonMacAddr == null)&&
					        (renvetoButton.renvetoButtonGetAllBindData.ButtonMode == 0))
					    {
					        return;
					    }
					    
					    // The fields are copied into the stored entry rather than replacing it, so
					    // any code holding a reference to that HDLbutton sees the new values. A
					    // binding that is neither listed nor added is only passed to listeners.
					    listed = listed ?? renvetoButton;
					    listed.renvetoButtonGetAllBindData.ParameterList = renvetoButton.renvetoButtonGetAllBindData.ParameterList;
					    listed.renvetoButtonGetAllBindData.ButtonList = renvetoButton.renvetoButtonGetAllBindData.ButtonList;
					    listed.renvetoButtonGetAllBindData.BindName = renvetoButton.renvetoButtonGetAllBindData.BindName;
					    listed.renvetoButtonGetAllBindData.ButtonMode = renvetoButton.renvetoButtonGetAllBindData.ButtonMode;
					    listed.renvetoButtonGetAllBindData.ButtonType = renvetoButton.renvetoButtonGetAllBindData.ButtonType;
					    listed.renvetoButtonGetAllBindData.BindClusterId = renvetoButton.renvetoButtonGetAllBindData.BindClusterId;
					    listed.renvetoButtonGetAllBindData.BindCmdId = renvetoButton.renvetoButtonGetAllBindData.BindCmdId;
					}
					// Listeners receive the freshly parsed object, not the stored entry from
					// RenvetoButtonList.
					if (gw.action != null)
					{
						gw.action(renvetoButton);
						
					}
				}
				else if (e.Topic == gatewayId + "/renvetoButton/BindRename")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					// Only Actions, raised earlier, sees rename messages. The parsed object is not
					// stored or passed to the action callback.
					renvetoButton.renvetoButtonBindRenameData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonBindRename>(jContent["Data"].ToString());
				}
				else if (e.Topic == gatewayId + "/renvetoButton/DelButtonFunction_Respon")
				{
					// Each button reply below builds a fresh HDLbutton with only DataID, the
					// gateway id and the one data property for its topic. The other data
					// properties stay at their defaults.
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					renvetoButton.renvetoButtonDelButtonFunctionData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonDelButtonFunction>(jContent["Data"].ToString());
					if (gw.action != null)
					{
						gw.action(renvetoButton);
					}
				}
				else if (e.Topic == gatewayId + "/renvetoButton/DelButtonFunctionResult")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					// Result of a delete request, sent separately from its acknowledgement on
					// DelButtonFunction_Respon. Both are passed to the action callback.
					renvetoButton.renvetoButtonDelButtonFunctionResultData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonDelButtonFunctionResult>(jContent["Data"].ToString());
					if (gw.action != null)
					{
						gw.action(renvetoButton);
					}
				}
				else if (e.Topic == gatewayId + "/renvetoButton/SetBindAttribute_Respon")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					renvetoButton.renvetoButtonSetBindAttributeData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonSetBindAttribute>(jContent["Data"].ToString());
					if (gw.action != null)
					{
						gw.action(renvetoButton);
					}
				}
				else if (e.Topic == gatewayId + "/renvetoButton/SetBind_Respon")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					// Acknowledgement of a bind request. The outcome comes on
					// renvetoButton/BindResult.
					renvetoButton.renvetoButtonSetBindData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonSetBind>(jContent["Data"].ToString());
					if (gw.action != null)
					{
						gw.action(renvetoButton);
					}
				}
				else if (e.Topic == gatewayId + "/renvetoButton/BindResult")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					renvetoButton.renvetoButtonBindResultData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonBindResult>(jContent["Data"].ToString());
					if (gw.action != null)
					{
						gw.action(renvetoButton);
					}
				}
				else if (e.Topic == gatewayId + "/renvetoButton/RemoveBind_Respon")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					// Acknowledgement of a remove request. The outcome comes on
					// renvetoButton/RemoveBindResult.
					renvetoButton.renvetoButtonRemoveBindData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonRemoveBind>(jContent["Data"].ToString());
					if (gw.action != null)
					{
						gw.action(renvetoButton);
					}
				}
				else if (e.Topic == gatewayId + "/renvetoButton/RemoveBindResult")
				{
					HDLbutton renvetoButton = new HDLbutton
					{
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};
					renvetoButton.renvetoButtonRemoveBindResultData = JsonConvert.DeserializeObject<HDLbutton.renvetoButtonRemoveBindResult>(jContent["Data"].ToString());
					if (gw.action != null)
					{
						gw.action(renvetoButton);
					}
				}
				else if (e.Topic == gatewayId + "/IASInfoReport")
				{
					// A temporary ZbGateway only carries the device fields of the report. It is
					// not added to GateWayList or DeviceList.
					ZbGateway zbGw = new ZbGateway
					{
						DeviceID = jContent.Value<int>("Device_ID"),
						DeviceAddr = jContent.Value<string>("DeviceAddr"),
						DeviceEpoint = jContent.Value<int>("Epoint"),
						DataID = jContent.Value<int>("Data_ID"),
						CurrentGateWayId = gw.CurrentGateWayId
					};

					zbGw.IASInfo = JsonConvert.DeserializeObject<IASInfoData>(jContent["Data"].ToString());
					// The gateway-wide IASInfo and the keyed entry refer to the same parsed
					// object.
					gw.IASInfo = zbGw.IASInfo;
					string infoFromKey =  zbGw.DeviceAddr + "_" + zbGw.DeviceEpoint;
					// Remove first so that a repeated report from the same endpoint replaces the
					// old one instead of making Add throw.
					gw.sensorIasInfoList.Remove(infoFromKey);
					gw.sensorIasInfoList.Add(infoFromKey, zbGw.IASInfo);
				}
				// Logic replies were handled before Actions was raised, and are not handled again.
				else if (e.Topic.StartsWith(gatewayId + "/Logic/"))
				{
				}
				else if (e.Topic == gatewayId + "/Logic/GetLogicList_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    List<Logic.LogicListData> logicList = JsonConvert.DeserializeObject<List<Logic.LogicListData>>(jContent["Data"]["LogicList"].ToString());
				    LogicList.Clear();
				    foreach (Logic.LogicListData logicId in logicList)
				    {
				        logic.LogicInfoPublish(logicId.LogicId);
				    }
				}
				//logic
				else if (e.Topic == gatewayId + "/Logic/GetLogicInfo_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var logicInfo = JsonConvert.DeserializeObject<Logic.GetLogicInfoData>(jContent["Data"].ToString());
				    if (logicInfo == null)
				    {
				        return;
				    }
				    JArray conditions = JArray.Parse(jContent["Data"]["Conditions"].ToString());
				    for (int j = 0; conditions != null && j < conditions.Count; j++)
				    {
				        var info = conditions[j];
				        switch (info["Type"].ToString())
				        {
				        case "0":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.TimeConditionsInfo>(info.ToString()));
				            break;
				        case "1":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.DeviceConditionsInfo>(info.ToString()));
				            break;
				        case "2":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.LogicConditionsInfo>(info.ToString()));
				            break;
				        case "3":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.CounterConditionsInfo>(info.ToString()));
				            break;
				        case "4":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.CountdownConditionsInfo>(info.ToString()));
				            break;
				        case "5":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.TimeBucketConditionsInfo>(info.ToString()));
				            break;
				        }
				    }
				    logic.getLogicInfo = logicInfo;
				    var listed = LogicList.Find(obj => obj.LogicId == logicInfo.LogicId);
				    if (listed == null)
				    {
				        LogicList.Add(logicInfo);
				    }
				    string path = String.Format("Logic_{0}", logic.getLogicInfo.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicInfo = logic.getLogicInfo;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/AddLogic_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var logicInfo = JsonConvert.DeserializeObject<Logic.GetLogicInfoData>(jContent["Data"].ToString());
				    if (logicInfo == null)
				    {
				        return;
				    }
				    JArray conditions = JArray.Parse(jContent["Data"]["Conditions"].ToString());
				    for (int i = 0; conditions != null && i < conditions.Count; i++)
				    {
				        var info = conditions[i];
				        switch (info["Type"].ToString())
				        {
				        case "0":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.TimeConditionsInfo>(info.ToString()));
				            break;
				        case "1":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.DeviceConditionsInfo>(info.ToString()));
				            break;
				        case "2":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.LogicConditionsInfo>(info.ToString()));
				            break;
				        case "3":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.CounterConditionsInfo>(info.ToString()));
				            break;
				        case "4":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.CountdownConditionsInfo>(info.ToString()));
				            break;
				        case "5":
				            logicInfo.Conditions.Add(JsonConvert.DeserializeObject<Logic.TimeBucketConditionsInfo>(info.ToString()));
				            break;
				        }
				    }
				    logic.getLogicInfo = logicInfo;
				    var listed = LogicList.Find(obj => obj.LogicId == logicInfo.LogicId);
				    if (listed == null)
				    {
				        LogicList.Add(logicInfo);
				    }
				    else
				    {
				        listed.LogicId = logicInfo.LogicId;
				        listed.LogicName = logicInfo.LogicName;
				        listed.Relationship = logicInfo.Relationship;
				        listed.IsEnable = logicInfo.IsEnable;
				        listed.Conditions = logicInfo.Conditions;
				        listed.Actions = logicInfo.Actions;
				    }
				    var setOrGetAddLogic = JsonConvert.DeserializeObject<Logic.SetOrGetAddLogicData>(jContent["Data"].ToString());
				    if (setOrGetAddLogic == null)
				    {
				        return;
				    }
				    logic.setOrGetAddLogic = setOrGetAddLogic;
				    string path = String.Format("Logic_{0}", logic.setOrGetAddLogic.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.setOrGetAddLogic = logic.setOrGetAddLogic;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/ReviseAttribute_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getReviseAttribute = JsonConvert.DeserializeObject<Logic.GetReviseAttributeData>(jContent["Data"].ToString());
				    if (getReviseAttribute == null)
				    {
				        return;
				    }
				    logic.getReviseAttribute = getReviseAttribute;
				    string path = String.Format("Logic_{0}", logic.getReviseAttribute.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getReviseAttribute = logic.getReviseAttribute;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/DelLogic_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicDelLogic = JsonConvert.DeserializeObject<Logic.GetLogicDelLogicData>(jContent["Data"].ToString());
				    if (getLogicDelLogic == null)
				    {
				        return;
				    }
				    logic.getLogicDelLogic = getLogicDelLogic;
				    string path = String.Format("Logic_{0}", logic.getLogicDelLogic.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicDelLogic = logic.getLogicDelLogic;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    for (int i = 0; i < LogicList.Count; i++)
				    {
				        var log = LogicList[i];
				        if (savedLogic.getLogicDelLogic.LogicId == log.LogicId)
				        {
				            LogicList.RemoveAt(i);
				            i--;
				        }
				    }
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/ChangeCondition_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicChangeCondition = JsonConvert.DeserializeObject<Logic.GetLogicChangeConditionData>(jContent["Data"].ToString());
				    if (getLogicChangeCondition == null)
				    {
				        return;
				    }
				    logic.getLogicChangeCondition = getLogicChangeCondition;
				    string path = String.Format("Logic_{0}", logic.getLogicChangeCondition.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicChangeCondition = logic.getLogicChangeCondition;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/SetCondition_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicCondition = JsonConvert.DeserializeObject<Logic.GetLogicConditionData>(jContent["Data"].ToString());
				    if (getLogicCondition == null)
				    {
				        return;
				    }
				    logic.getLogicCondition = getLogicCondition;
				    string path = String.Format("Logic_{0}", logic.getLogicCondition.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicCondition = logic.getLogicCondition;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/ChangeAction_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicChangeAction = JsonConvert.DeserializeObject<Logic.GetLogicChangeActionData>(jContent["Data"].ToString());
				    if (getLogicChangeAction == null)
				    {
				        return;
				    }
				    logic.getLogicChangeAction = getLogicChangeAction;
				    string path = String.Format("Logic_{0}", logic.getLogicChangeAction.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicChangeAction = logic.getLogicChangeAction;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/DelAction_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicDelAction = JsonConvert.DeserializeObject<Logic.GetLogicDelActionData>(jContent["Data"].ToString());
				    if (getLogicDelAction == null)
				    {
				        return;
				    }
				    logic.getLogicDelAction = getLogicDelAction;
				    string path = String.Format("Logic_{0}", logic.getLogicDelAction.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicDelAction = logic.getLogicDelAction;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/TestActions_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getControlLogic = JsonConvert.DeserializeObject<Logic.ControlLogiData>(jContent["Data"].ToString());
				    if (getControlLogic == null)
				    {
				        return;
				    }
				    logic.getControlLogic = getControlLogic;
				    string path = String.Format("Logic_{0}", logic.getControlLogic.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getControlLogic = logic.getControlLogic;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/Execute_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicExecuteRespo = JsonConvert.DeserializeObject<Logic.GetLogicExecuteRespo>(jContent["Data"].ToString());
				    if (getLogicExecuteRespo == null)
				    {
				        return;
				    }
				    logic.getLogicExecuteRespo = getLogicExecuteRespo;
				    string path = String.Format("Logic_{0}", logic.getLogicExecuteRespo.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicExecuteRespo = logic.getLogicExecuteRespo;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/TimingWillArrive")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicTimingWillArriveData = JsonConvert.DeserializeObject<Logic.GetLogicTimingWillArriveData>(jContent["Data"].ToString());
				    if (getLogicTimingWillArriveData == null)
				    {
				        return;
				    }
				    logic.getLogicTimingWillArrive = getLogicTimingWillArriveData;
				    string path = String.Format("Logic_{0}", logic.getLogicTimingWillArrive.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path) ?? new Logic();
				    savedLogic.getLogicTimingWillArrive = logic.getLogicTimingWillArrive;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/TimeDelayTrigger_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicTimeDelayTrigger = JsonConvert.DeserializeObject<Logic.GetLogicTimeDelayTriggerData>(jContent["Data"].ToString());
				    if (getLogicTimeDelayTrigger == null)
				    {
				        return;
				    }
				    logic.getLogicTimeDelayTrigger = getLogicTimeDelayTrigger;
				    string path = String.Format("Logic_{0}", logic.getLogicTimeDelayTrigger.LogicId);
				    Logic savedLogic = Logic.GetLogicByFilePath(path)??new Logic();
				    savedLogic.getLogicTimeDelayTrigger = logic.getLogicTimeDelayTrigger;
				    FileUtils.WriteFileByBytes(path, CommonInfo.EncodingUTF8.GetBytes(JsonConvert.SerializeObject(savedLogic)));
				    UpdateLogicData(logic);
				}
				else if (e.Topic == gatewayId + "/Logic/Error_Respon")
				{
				    Logic logic = new Logic {
				        DataID = jContent.Value<int>("Data_ID"),
				        GateWayId = gw.CurrentGateWayId
				    };
				    var getLogicErrorData = JsonConvert.DeserializeObject<Logic.GetLogicErrorData>(jContent["Data"].ToString());
				    if (getLogicErrorData == null)
				    {
				        return;
				    }
				    logic.getLogicError = getLogicErrorData;
				    UpdateLogicData(logic);
				}
			}
			catch (Exception ex)
			{
			    // Only the exception message is logged, not its type or stack. The message is
			    // dropped, and listeners are not told.
			    Console.WriteLine(string.Format("MqttMsgPublishReceived:{0}", ex.Message));
			}
		}
	}
}
