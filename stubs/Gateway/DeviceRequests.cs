// Part of the gateway stand-in (see Program.cs): the answers to device requests.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        /// <summary>Bindings made with DeviceBind/AddBind: a control device's cluster drives a target.</summary>
        readonly List<(Device Source, int Cluster, Device Target)> binds = new List<(Device, int, Device)>();

        void AnswerDevice(string topic, JObject request, JObject data)
        {
            int cluster = request.Value<int>("Cluster_ID");
            int command = request.Value<int>("Command");
            Device device;
            switch (topic)
            {
                case "DeviceRename":
                    if ((device = FindDevice(request)) != null)
                    {
                        device.Name = data.Value<string>("DeviceName").TrimEnd('\0');
                        Reply("DeviceRenameRespon", new JObject { { "Result", 0 }, { "DeviceName", device.Name } }, device);
                    }
                    break;
                case "FactoryReset":
                    // The device leaves the network, ready to join again.
                    if ((device = FindDevice(request)) != null)
                    {
                        Leave(new[] { device });
                    }
                    break;
                case "RemoveDevice":
                    var removed = new JArray();
                    foreach (var entry in data["DeviceAddrList"])
                    {
                        string addr = entry.Type == JTokenType.Object ? entry.Value<string>("DeviceAddr") : entry.Value<string>();
                        foreach (var leaving in devices.Where(obj => obj.Joined && obj.Addr == addr))
                        {
                            leaving.Joined = false;
                            binds.RemoveAll(obj => obj.Source == leaving || obj.Target == leaving);
                            removed.Add(new JObject { { "Device_ID", leaving.DeviceId }, { "MacAddr", leaving.Addr }, { "Epoint", leaving.Epoint } });
                        }
                    }
                    var first = removed.FirstOrDefault();
                    Publish("RemoveDeviceRespon", new JObject
                    {
                        { "Device_ID", first?.Value<int>("Device_ID") }, { "DeviceAddr", first?.Value<string>("MacAddr") },
                        { "Epoint", first?.Value<int>("Epoint") }, { "Data_ID", ++dataId },
                        { "Data", new JObject { { "Result", removed.Count > 0 ? 0 : 1 }, { "DeviceList", removed } } }
                    });
                    break;
                case "Identify":
                    if ((device = FindDevice(request)) != null)
                    {
                        // In ZigBee the identify time counts down by one each second until the
                        // device stops identifying. This stub stores the time and leaves it there,
                        // so a later read gives back the value written.
                        device[3, 0] = data.Value<int>("Time");
                    }
                    break;
                case "DeviceControl":
                    if ((device = FindDevice(request)) != null)
                    {
                        Control(device, cluster, command, data);
                    }
                    break;
                case "GetDeviceStatus":
                    if ((device = FindDevice(request)) != null)
                    {
                        Read(device, cluster, command, data);
                    }
                    break;
                case "SetWritableValue":
                    if ((device = FindDevice(request)) != null)
                    {
                        Write(device, cluster, data);
                    }
                    break;
                case "Cluster/OwnAttributes":
                    if ((device = FindDevice(request)) != null)
                    {
                        var attributes = device.Attributes.Keys.Where(obj => obj.Cluster == cluster)
                            .Select(obj => new JObject { { "AttributeId", obj.Attribute }, { "AttributeType", cluster == 6 && obj.Attribute == 0 ? 0x10 : 0x21 } });
                        Reply("Cluster/OwnAttributes_Respon", new JObject { { "Cluster", cluster }, { "Attribute", new JArray(attributes) } }, device);
                    }
                    break;
                case "Cluster/OwnCommand":
                    if ((device = FindDevice(request)) != null)
                    {
                        var commands = device.InClusters.Contains(cluster) ? ClusterCommands.GetValueOrDefault(cluster, new int[0]) : new int[0];
                        Reply("Cluster/OwnCommand_Respon", new JObject { { "Cluster", cluster }, { "Command", new JArray(commands.Select(obj => new JObject { { "commandId", obj } })) } }, device);
                    }
                    break;
                case "DeviceBind/GetControlDevice":
                    var controls = devices.Where(obj => obj.Joined && obj.OutClusters.Length > 0)
                        .Select(obj => new JObject { { "DeviceAddr", obj.Addr }, { "Epoint", obj.Epoint } });
                    Reply("DeviceBind/GetControlDevice_Respon", new JObject { { "DeviceObj", new JArray(controls) } });
                    break;
                case "DeviceBind/AddBind":
                case "DeviceBind/DelBind":
                    // Status 1 done, 2 no such binding, 3 a device that is not in the network.
                    var source = devices.Find(obj => obj.Joined && obj.Addr == request.Value<string>("DeviceAddr") && obj.Epoint == request.Value<int>("Epoint"));
                    var target = devices.Find(obj => obj.Joined && obj.Addr == data.Value<string>("DeviceAddr") && obj.Epoint == data.Value<int>("Epoint"));
                    int status = 3;
                    if (source != null && target != null && topic == "DeviceBind/AddBind")
                    {
                        status = 1;
                        binds.Remove((source, cluster, target));
                        binds.Add((source, cluster, target));
                    }
                    else if (source != null && target != null)
                    {
                        status = binds.Remove((source, cluster, target)) ? 1 : 2;
                    }
                    Reply(topic + "_Respon", new JObject { { "Status", status } }, source);
                    break;
                case "DeviceBind/GetBindListFromDat":
                    if ((device = FindDevice(request)) != null)
                    {
                        var bindList = binds.Where(obj => obj.Source == device).Select(obj => new JObject
                        {
                            { "Control_Epoint", device.Epoint }, { "Cluster_ID", obj.Cluster }, { "BeControlDeviceAddr", obj.Target.NwkAddr }, { "BeControlDeviceEpoint", obj.Target.Epoint }
                        });
                        Reply("DeviceBind/GetBindListFromDat_Respon", new JObject { { "BindList", new JArray(bindList) } }, device);
                    }
                    break;
                default:
                    if (topic.StartsWith("renvetoButton/"))
                    {
                        AnswerButton(topic, request, data);
                    }
                    // OTA/SetImage, FileTransfer/CreateFile, Group/GetNewId and Security/...: accepted,
                    // with no reply the library reads.
                    break;
            }
        }

        /// <summary>The commands of each cluster: identify, on/off, level, window covering, colour.</summary>
        static readonly Dictionary<int, int[]> ClusterCommands = new Dictionary<int, int[]>
        {
            { 3, new[] { 0, 1 } }, { 6, new[] { 0, 1, 2 } }, { 8, new[] { 0, 1, 2, 3, 4, 5, 6, 7 } },
            { 0x102, new[] { 0, 1, 2, 4, 5, 7, 8 } }, { 0x300, new[] { 0, 1, 2, 3, 4, 5, 6 } }
        };

        /// <summary>
        /// Each attribute read is reported on its own DeviceStatusReport topic; an IAS zone's IAS
        /// cluster is reported as an IASInfoReport. Command 0x78 on this topic writes instead.
        /// </summary>
        void Read(Device device, int cluster, int command, JObject data)
        {
            if (command == 0x78)
            {
                Write(device, cluster, data);
                return;
            }
            if (cluster == 0x500 && device.DeviceId == 0x0402)
            {
                Reply("IASInfoReport", IasInfo(device), device);
                return;
            }
            foreach (int attribute in data["AttriBute"].Select(obj => obj.Value<int>("AttriButeId")))
            {
                var report = new JObject
                {
                    { "CluterID", cluster },
                    { "AttriBute", new JArray { new JObject { { "AttributeId", attribute }, { "AttriButeData", device[cluster, attribute] } } } }
                };
                Reply("DeviceStatusReport/" + device.Addr + "/" + device.Epoint + "/" + cluster + "/" + attribute, report, device);
            }
        }

        /// <summary>A written attribute is stored when the device has the cluster: Status 1, else 2.</summary>
        void Write(Device device, int cluster, JObject data)
        {
            int attribute = data.Value<int>("AttributeId");
            bool written = device.InClusters.Contains(cluster);
            if (written)
            {
                device[cluster, attribute] = data.Value<int>("AttributeData");
            }
            Reply("SetWritableValue_Respon", new JObject { { "Cluster", cluster }, { "Status", written ? 1 : 2 }, { "AttributeId", attribute } }, device);
        }

        /// <summary>The IAS zone's status bits, as an IASInfoReport spells them out.</summary>
        static JObject IasInfo(Device device)
        {
            int zoneStatus = device[0x500, 2];
            var info = new JObject { { "ZoneStatus", zoneStatus }, { "ExtendedStatus", 0 }, { "ZoneId", 1 }, { "Delay", 0 } };
            string[] bits = { "Alarm1", "Alarm2", "Tamper", "Battery", "SupervisionReports", "RestoreReports", "Trouble", "MaAC_Mainsins", "Test", "BatteryDefect" };
            for (int i = 0; i < bits.Length; i++)
            {
                info.Add(bits[i], (zoneStatus >> i) & 1);
            }
            return info;
        }

        /// <summary>A DeviceControl command changes the device's state; nothing is answered.</summary>
        static void Control(Device device, int cluster, int command, JObject data)
        {
            switch (cluster)
            {
                case 6:
                    // 0 off, 1 on, 2 toggle
                    device[6, 0] = command == 2 ? 1 - device[6, 0] : command;
                    break;
                case 8:
                    // 0-3 move to level, move, step, stop; 4-7 the same with on/off
                    Change(device, 8, 0, command % 4, data, "Level", false);
                    if (command >= 4)
                    {
                        device[6, 0] = device[8, 0] > 0 ? 1 : 0;
                    }
                    break;
                case 0x300:
                    // 0-2 move to hue, move hue, step hue; 3-5 the same for saturation; 6 both at once
                    if (command == 6)
                    {
                        Change(device, 0x300, 0, 0, data, "Hue", true);
                        Change(device, 0x300, 1, 0, data, "Saturation", true);
                    }
                    else
                    {
                        Change(device, 0x300, command / 3, command % 3, data, command < 3 ? "Hue" : "Saturation", true);
                    }
                    break;
                case 0x102:
                    WindowCovering(device, command, data.Value<int>("Value"));
                    break;
            }
        }

        /// <summary>
        /// Moves an attribute to a value, at a rate, by a step, or stops it. Level modes are 0 up and
        /// 1 down; colour modes 1 up, 3 down and 0 stop.
        /// </summary>
        static void Change(Device device, int cluster, int attribute, int form, JObject data, string name, bool colour)
        {
            Func<string, int> direction = mode => colour ? (data.Value<int>(mode) == 1 ? 1 : data.Value<int>(mode) == 3 ? -1 : 0) : (data.Value<int>(mode) == 0 ? 1 : -1);
            switch (form)
            {
                case 0:
                    device[cluster, attribute] = Math.Clamp(data.Value<int>(name), 0, 254);
                    break;
                case 1:
                    device.Move(cluster, attribute, direction("MoveMode") * data.Value<int>("Rate"));
                    break;
                case 2:
                    device[cluster, attribute] = Math.Clamp(device[cluster, attribute] + direction("StepMode") * data.Value<int>("StepSize"), 0, 254);
                    break;
                default:
                    device.Move(cluster, attribute, 0);
                    break;
            }
        }

        /// <summary>
        /// 0 up (open), 1 down (closed), 2 stop; 4 and 5 go to a lift value or percentage, 7 and 8 to a
        /// tilt value or percentage. A position and its percentage of the installed limits agree.
        /// </summary>
        static void WindowCovering(Device device, int command, int value)
        {
            bool tilt = command == 7 || command == 8;
            int open = device[0x102, tilt ? 0x12 : 0x10];
            int closed = device[0x102, tilt ? 0x13 : 0x11];
            int percent;
            switch (command)
            {
                case 0:
                    percent = 0;
                    break;
                case 1:
                    percent = 100;
                    break;
                case 4:
                case 7:
                    percent = (Math.Clamp(value, open, closed) - open) * 100 / (closed - open);
                    break;
                case 5:
                case 8:
                    percent = Math.Clamp(value, 0, 100);
                    break;
                default:
                    return;
            }
            // A real covering travels to its new position over time and updates these attributes
            // as it goes. Here the position and its percentage are both set at once, so Stop (2)
            // finds nothing moving and changes nothing.
            device[0x102, tilt ? 4 : 3] = command == 4 || command == 7 ? Math.Clamp(value, open, closed) : open + percent * (closed - open) / 100;
            device[0x102, tilt ? 9 : 8] = percent;
        }
    }
}
