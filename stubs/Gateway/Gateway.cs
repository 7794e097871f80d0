// Part of the gateway stand-in (see Program.cs): its MQTT broker, its UDP announcements and the
// answers it computes from each request and from its own state.
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Server;
using Newtonsoft.Json.Linq;
using ZigBee.Common;

namespace GatewayStandIn
{
    public partial class Gateway : IDisposable
    {
        readonly Settings settings;
        readonly BlockingCollection<(string Topic, byte[] Payload)> requests = new BlockingCollection<(string, byte[])>();
        readonly UdpClient announcer = new UdpClient(AddressFamily.InterNetwork);
        MqttServer server;
        Timer announceTimer;
        int dataId;

        string gwName = "Gateway";
        int homeId;
        int startTime = Now;
        int joinMode;
        int channel = 11;
        int panId = 0x1A62;
        int power = 8;
        string lastPassData = "";
        readonly string gwMac = "00158D00000000FF";
        readonly Dictionary<string, (int Channel, int PanId, int Power)> nvImages = new Dictionary<string, (int, int, int)>();
        readonly Dictionary<int, string> privateData = new Dictionary<int, string>();

        public Gateway(Settings settings)
        {
            this.settings = settings;
            homeId = settings.HomeId;
        }

        static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public void Start()
        {
            var options = new MqttServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(settings.MqttPort).Build();
            server = new MqttServerFactory().CreateMqttServer(options);
            server.InterceptingPublishAsync += e =>
            {
                // Its own replies go out on <gwID>/...; everything else is a request.
                if (!e.ApplicationMessage.Topic.StartsWith(settings.GwId + "/"))
                {
                    requests.Add((e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray()));
                }
                return Task.CompletedTask;
            };
            server.StartAsync().GetAwaiter().GetResult();
            new Thread(() =>
            {
                foreach (var request in requests.GetConsumingEnumerable())
                {
                    Answer(request.Topic, request.Payload);
                }
            }) { IsBackground = true }.Start();
            announceTimer = new Timer(_ => Announce(), null, 0, 1000);
        }

        public void Dispose()
        {
            announceTimer?.Dispose();
            requests.CompleteAdding();
            server?.StopAsync().GetAwaiter().GetResult();
            announcer.Dispose();
        }

        /// <summary>
        /// The announcement Application.Init parses: bytes 3-6 the IP, 7-10 the home id, 11 0xa2,
        /// 12 main gateway, 13-16 a time, then the broker IP text, the gwID and the key (none),
        /// each after its length.
        /// </summary>
        void Announce()
        {
            byte[] brokerIp = Encoding.UTF8.GetBytes("127.0.0.1");
            byte[] id = Encoding.UTF8.GetBytes(settings.GwId);
            var bytes = new List<byte> { 0xfe, 0x09, 0x00, 127, 0, 0, 1 };
            bytes.AddRange(LittleEndian(homeId));
            bytes.Add(0xa2);
            bytes.Add(1);
            bytes.AddRange(LittleEndian(Now));
            bytes.Add((byte)brokerIp.Length);
            bytes.AddRange(brokerIp);
            bytes.Add((byte)id.Length);
            bytes.AddRange(id);
            bytes.AddRange(new byte[] { 0, 0 });
            try
            {
                announcer.Send(bytes.ToArray(), bytes.Count, new IPEndPoint(IPAddress.Loopback, settings.UdpPort));
            }
            catch (SocketException)
            {
            }
        }

        static byte[] LittleEndian(int value)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(bytes, value);
            return bytes;
        }

        void Publish(string topic, JObject message)
        {
            var applicationMessage = new MqttApplicationMessageBuilder().WithTopic(settings.GwId + "/" + topic)
                .WithPayload(SecuritySet.Encryption(message.ToString())).Build();
            server.InjectApplicationMessage(new InjectedMqttApplicationMessage(applicationMessage) { SenderClientId = settings.GwId }).GetAwaiter().GetResult();
        }

        void Reply(string topic, JToken data, Device device = null)
        {
            var message = new JObject { { "Data_ID", ++dataId } };
            if (device != null)
            {
                message.Add("Device_ID", device.DeviceId);
                message.Add("DeviceAddr", device.Addr);
                message.Add("Epoint", device.Epoint);
            }
            message.Add("Data", data);
            Publish(topic, message);
        }

        void Error(int error)
        {
            Publish("Error_Respon", new JObject { { "Time", Now }, { "Data_ID", ++dataId }, { "Data", new JObject { { "Error", error } } } });
        }

        void Answer(string topic, byte[] payload)
        {
            try
            {
                JObject request = JObject.Parse(SecuritySet.Decrypt(payload));
                Answer(topic, request, request["Data"] as JObject ?? new JObject());
            }
            catch (Exception)
            {
                Error(1);
            }
        }

        void Answer(string topic, JObject request, JObject data)
        {
            switch (topic)
            {
                case "GetZbGwVersion":
                    if (request.Value<int>("Cluster_ID") == 64513)
                    {
                        Reply("ZbDataPassthrough", lastPassData);
                    }
                    else
                    {
                        Reply("GetZbGwVersionRespon", new JObject { { "AppVersion", 10200 }, { "ZigbeeVersion", 30100 } });
                    }
                    break;
                case "ClientDataPassthrough":
                    if (FindDevice(request) != null)
                    {
                        lastPassData = data.Value<string>("PassData");
                    }
                    break;
                case "GetZbGwInfo":
                    Reply("GetZbGwInfo_Respon", new JObject
                    {
                        { "GwId", settings.GwId }, { "GwMac", gwMac }, { "GwName", gwName }, { "IsDominant", 1 },
                        { "StartTime", startTime }, { "JoinMode", joinMode }, { "GwIP", "127.0.0.1" }, { "Mask", 24 },
                        { "RouteESSID", "" }, { "DNSServer", "127.0.0.1" }, { "AppVersion", 10200 }, { "ZigbeeVersion", 30100 },
                        { "ZigbeeMacAddr", gwMac }, { "HomeId", homeId }
                    });
                    break;
                case "GwReName":
                    gwName = data.Value<string>("GwName").TrimEnd('\0');
                    Reply("GwReName_Respon", new JObject { { "GwName", gwName } });
                    break;
                case "GwSetHomeId":
                    homeId = data.Value<int>("HomeId");
                    Reply("GwSetHomeId_Respon", new JObject { { "HomeId", homeId } });
                    break;
                case "GetDeviceInfo":
                case "GetAllDeviceInfo":
                    var joined = devices.Where(obj => obj.Joined).ToList();
                    for (int i = 0; i < joined.Count; i++)
                    {
                        Reply("DeviceInfoRespon", joined[i].Info(joined.Count, i + 1), joined[i]);
                    }
                    break;
                case "GetStatusRecord":
                    var recorded = FindDevice(request);
                    if (recorded != null)
                    {
                        Reply("GetStatusRecord_Respon", new JObject
                        {
                            { "GwId", settings.GwId }, { "DeviceName", recorded.Name }, { "IsOnline", 1 }, { "AttributeStatus", recorded.AttributeStatus() }
                        }, recorded);
                    }
                    break;
                case "SearchNewDevice":
                    joinMode = data.Value<int>("Time");
                    // Devices in range that are not in the network join while the window is open.
                    foreach (var device in devices.Where(obj => !obj.Joined && joinMode > 0))
                    {
                        device.Joined = true;
                        device.JoinTime = Now;
                        Reply("DeviceInComingRespon", device.NewDeviceInfo(), device);
                    }
                    break;
                case "RemoveEqOfGw":
                    string gwId = data.Value<string>("GwId");
                    int removed = gwId == settings.GwId ? Leave(devices) : 0;
                    Reply("RemoveEqOfGw_Respon", new JObject { { "GwId", gwId }, { "RemoveNum", removed } });
                    break;
                case "ZbGwOperation/Reset":
                    // The coordinator forms a new network; DelAllInfo 1 also forgets what was in it.
                    panId = panId % 0xFFFE + 1;
                    if (data.Value<int>("DelAllInfo") == 1)
                    {
                        Leave(devices);
                        scenes.Clear();
                        logics.Clear();
                    }
                    break;
                case "GwLinuxReset":
                case "GwReboot":
                    startTime = Now;
                    Reply(topic + "_Respon", 0);
                    break;
                case "ZbGwOperation/SaveNVFile":
                    nvImages[Path.Combine(data.Value<string>("ImagePath"), data.Value<string>("ImageName"))] = (channel, panId, power);
                    Reply("ZbGwOperation/SaveNVFile_Respon", new JObject { { "Flag", 1 } });
                    break;
                case "ZbGwOperation/RestoreNV":
                    if (!nvImages.TryGetValue(Path.Combine(data.Value<string>("ImagePath"), data.Value<string>("ImageName")), out var image))
                    {
                        Error(4);
                        break;
                    }
                    (channel, panId, power) = image;
                    Reply("ZbGwOperation/RestoreNV_Respon", new JObject { { "Flag", 1 } });
                    break;
                case "ZbGwOperation/Upgrade":
                    bool found = File.Exists(Path.Combine(data.Value<string>("ImagePath"), data.Value<string>("ImageName")));
                    Reply("ZbGwOperation/Upgrade_Respon", new JObject { { "Flag", found ? 0 : 2 }, { "Percent", found ? 100 : 0 } });
                    break;
                case "ZbGw/GetChannel":
                    Reply("ZbGw/GetChannel_Respon", channel);
                    break;
                case "ZbGw/ChangeChannel":
                    int newChannel = data.Value<int>("Channel");
                    bool channelValid = newChannel >= 11 && newChannel <= 26;
                    channel = channelValid ? newChannel : channel;
                    Reply("ZbGw/ChangeChannel_Respon", new JObject { { "Status", channelValid ? 0 : 1 }, { "Channel", channel } });
                    break;
                case "ZbGw/GetPower":
                    Reply("ZbGw/GetPower_Respon", new JObject { { "Power", power } });
                    break;
                case "ZbGw/SetPower":
                    int newPower = data.Value<int>("Power");
                    bool powerValid = newPower >= 1 && newPower <= 20;
                    power = powerValid ? newPower : power;
                    Reply("ZbGw/SetPower_Respon", new JObject { { "Status", powerValid ? 0 : 1 }, { "Power", power } });
                    break;
                case "ZbGw/GetPanId":
                    Reply("ZbGw/GetPanId_Respon", panId);
                    break;
                case "ZbGw/GetMac":
                    Reply("ZbGw/GetMac_Respon", gwMac);
                    break;
                case "ZbGw/InstallCode":
                    // An install code is 6, 8, 12 or 16 bytes and its CRC; the address an IEEE address.
                    string code = data.Value<string>("InstallCode") ?? "";
                    string codeAddr = data.Value<string>("InstallCodeAddr") ?? "";
                    bool accepted = IsHex(code) && new[] { 16, 20, 28, 36 }.Contains(code.Length) && IsHex(codeAddr) && codeAddr.Length == 16;
                    Reply("ZbGw/InstallCode_Respon", accepted ? 0 : 1);
                    break;
                case "ZbGw/SetOrGetData":
                    int commandId = data.Value<int>("Command_ID");
                    string payload = data.Value<string>("Payload");
                    if (!string.IsNullOrEmpty(payload))
                    {
                        privateData[commandId] = payload;
                    }
                    Reply("ZbGw/SetOrGetData_Respon", new JObject { { "commandID", commandId }, { "payload", privateData.GetValueOrDefault(commandId, "") } });
                    break;
                default:
                    if (topic.StartsWith("Scene/"))
                    {
                        AnswerScene(topic, data);
                    }
                    else if (topic.StartsWith("Logic/") || topic == "logic/AddLogic")
                    {
                        AnswerLogic(topic, request, data);
                    }
                    else
                    {
                        AnswerDevice(topic, request, data);
                    }
                    break;
            }
        }

        static bool IsHex(string text) => text.Length > 0 && text.All(Uri.IsHexDigit);

        /// <summary>The devices leave the network; they join again when a search window opens.</summary>
        static int Leave(IEnumerable<Device> leaving)
        {
            int count = 0;
            foreach (var device in leaving.Where(obj => obj.Joined))
            {
                device.Joined = false;
                count++;
            }
            return count;
        }

        /// <summary>The device a request names by DeviceAddr and Epoint; Error 3 when there is none.</summary>
        Device FindDevice(JObject request)
        {
            var device = devices.Find(obj => obj.Joined && obj.Addr == request.Value<string>("DeviceAddr") && obj.Epoint == request.Value<int>("Epoint"));
            if (device == null)
            {
                Error(3);
            }
            return device;
        }
    }
}
