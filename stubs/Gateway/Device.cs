// Part of the gateway stand-in (see Program.cs): the devices in its network and their attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GatewayStandIn
{
    public class Device
    {
        public int DeviceId;
        public string Addr;
        public int Epoint = 1;
        public int NwkAddr;
        public string Name;
        public int ZigbeeType = 2;
        public bool Joined = true;
        public int JoinTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public int[] InClusters;
        public int[] OutClusters = new int[0];
        public int ReportTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>Attribute values by (cluster, attribute).</summary>
        public readonly Dictionary<(int Cluster, int Attribute), int> Attributes = new Dictionary<(int, int), int>();

        /// <summary>Attributes that are moving: where from, how many units a second, since when.</summary>
        readonly Dictionary<(int, int), (int From, int Rate, DateTime Since)> moves = new Dictionary<(int, int), (int, int, DateTime)>();

        public int this[int cluster, int attribute]
        {
            get
            {
                if (moves.TryGetValue((cluster, attribute), out var move))
                {
                    return Math.Clamp(move.From + (int)(move.Rate * (DateTime.Now - move.Since).TotalSeconds), 0, 254);
                }
                return Attributes.GetValueOrDefault((cluster, attribute));
            }
            set
            {
                moves.Remove((cluster, attribute));
                Attributes[(cluster, attribute)] = value;
                ReportTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
        }

        /// <summary>Starts moving an attribute at a rate, or stops it where it is with rate 0.</summary>
        public void Move(int cluster, int attribute, int rate)
        {
            int from = this[cluster, attribute];
            this[cluster, attribute] = from;
            if (rate != 0)
            {
                moves[(cluster, attribute)] = (from, rate, DateTime.Now);
            }
        }

        JArray Clusters(int[] clusters, string name) => new JArray(clusters.Select(obj => new JObject { { name, obj } }));

        public JArray AttributeStatus() => new JArray(Attributes.Keys.Select(obj => new JObject
        {
            { "ClusterId", obj.Cluster }, { "AttributeId", obj.Attribute }, { "AttributeData", this[obj.Cluster, obj.Attribute] }, { "ReportTime", ReportTime }
        }));

        /// <summary>The Data of a DeviceInfoRespon.</summary>
        public JObject Info(int totalNum, int deviceNum) => new JObject
        {
            { "TotalNum", totalNum }, { "DeviceNum", deviceNum }, { "JoinTime", JoinTime }, { "ZigbeeType", ZigbeeType },
            { "NwkAddr", NwkAddr }, { "DeviceType", DeviceId }, { "Profile", 0x0104 }, { "DeviceName", Name }, { "IsOnline", 1 },
            { "InClusterList", Clusters(InClusters, "InCluster") }, { "OutClusterList", Clusters(OutClusters, "OutCluster") },
            { "AttributeStatus", AttributeStatus() }
        };

        /// <summary>The Data of a DeviceInComingRespon.</summary>
        public JObject NewDeviceInfo() => new JObject
        {
            { "JoinTime", JoinTime }, { "ZigbeeType", ZigbeeType }, { "NwkAddr", NwkAddr }, { "DeviceType", DeviceId }, { "Profile", 0x0104 },
            { "IsNewDev", 1 }, { "InClusterList", Clusters(InClusters, "InCluster") }, { "OutClusterList", Clusters(OutClusters, "OutCluster") }
        };
    }

    public partial class Gateway
    {
        /// <summary>One device of each type the library knows, with the state a new install has.</summary>
        readonly List<Device> devices = new List<Device>
        {
            new Device
            {
                DeviceId = 0x0102, Addr = "00158D0000000001", NwkAddr = 0x1001, Name = "Light", InClusters = new[] { 0, 3, 4, 5, 6, 8, 0x300 },
                Attributes = { [(6, 0)] = 0, [(8, 0)] = 128, [(0x300, 0)] = 0, [(0x300, 1)] = 0 }
            },
            new Device
            {
                DeviceId = 0x0104, Addr = "00158D0000000002", NwkAddr = 0x1002, Name = "DimmerSwitch", InClusters = new[] { 0, 3, 6, 8 }, OutClusters = new[] { 6, 8 },
                Attributes = { [(6, 0)] = 0, [(8, 0)] = 0 }
            },
            new Device
            {
                DeviceId = 0x0202, Addr = "00158D0000000003", NwkAddr = 0x1003, Name = "Curtain", InClusters = new[] { 0, 3, 0x102 },
                Attributes =
                {
                    [(0x102, 0)] = 0, [(0x102, 3)] = 10, [(0x102, 4)] = 5, [(0x102, 8)] = 0, [(0x102, 9)] = 0,
                    [(0x102, 0x10)] = 10, [(0x102, 0x11)] = 210, [(0x102, 0x12)] = 5, [(0x102, 0x13)] = 95, [(0x102, 0x17)] = 8
                }
            },
            new Device
            {
                DeviceId = 0x0301, Addr = "00158D0000000004", NwkAddr = 0x1004, Name = "Thermostat", InClusters = new[] { 0, 3, 0x201, 0x202 },
                Attributes = { [(0x201, 0)] = 2350, [(0x201, 0x11)] = 2600, [(0x201, 0x12)] = 2000, [(0x201, 0x1C)] = 4, [(0x202, 0)] = 5 }
            },
            new Device
            {
                DeviceId = 0x0302, Addr = "00158D0000000005", NwkAddr = 0x1005, Name = "TemperatureSensor", ZigbeeType = 1, InClusters = new[] { 0, 3, 0x402, 0x405 },
                Attributes =
                {
                    [(0x402, 0)] = 2150, [(0x402, 1)] = -4000, [(0x402, 2)] = 12500, [(0x402, 3)] = 50,
                    [(0x405, 0)] = 4500, [(0x405, 1)] = 100, [(0x405, 2)] = 10000, [(0x405, 3)] = 300
                }
            },
            new Device
            {
                DeviceId = 0x0402, Addr = "00158D0000000006", NwkAddr = 0x1006, Name = "IASZone", ZigbeeType = 1, InClusters = new[] { 0, 3, 0x500 },
                Attributes = { [(0x500, 0)] = 1, [(0x500, 1)] = 0x15, [(0x500, 2)] = 0x0001 }
            },
            new Device
            {
                DeviceId = 0x0000, Addr = "00158D0000000007", NwkAddr = 0x1007, Name = "KeyPanel", InClusters = new[] { 0, 3, 6 }, OutClusters = new[] { 6, 8, 0x102 },
                Attributes = { [(6, 0)] = 0, [(6, 0x1985)] = 100 }
            },
        };
    }
}
