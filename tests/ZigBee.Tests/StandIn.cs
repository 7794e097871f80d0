using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GatewayStandIn;
using Newtonsoft.Json.Linq;
using ZigBee.Common;
using ZigBee.Device;

namespace ZigBee.Tests
{
    /// <summary>
    /// Starts the gateway stand-in in this process once, and finds it as an app does: through
    /// Application.Init, with NewGateWayAction handing each new gateway an Actions listener.
    /// </summary>
    static class StandIn
    {
        public static readonly Settings Settings = new Settings();
        public static readonly List<ZbGateway> NewGateways = new List<ZbGateway>();
        static readonly Lazy<ZbGateway> gateway = new Lazy<ZbGateway>(Connect);

        public static ZbGateway Gateway => gateway.Value;

        static ZbGateway Connect()
        {
            TempRoot.Use();
            new Gateway(Settings).Start();
            Application.NewGateWayAction = gw =>
            {
                NewGateways.Add(gw);
                gw.Actions = (topic, message) => { };
            };
            Application.Init();
            DateTime start = DateTime.Now;
            while ((DateTime.Now - start).TotalSeconds < 30)
            {
                if (ZbGatewayData.GetZbGwVersionInfoAsync(ZbGateway.MainGateWay).Result?.getGwVersion != null)
                {
                    return ZbGateway.MainGateWay;
                }
                Thread.Sleep(200);
            }
            throw new TimeoutException("the gateway stand-in was not found and connected within 30 s");
        }

        /// <summary>The gateway's device of a class, as GetGwDeviceList builds it.</summary>
        public static T Device<T>() where T : CommonDevice
        {
            return ZbGatewayData.GetGwDeviceList(Gateway).Result.OfType<T>().Single();
        }

        /// <summary>
        /// The value a DeviceStatusReport brings for one attribute, after the read that send makes
        /// (SendDataToGateway.ReadAttri by default).
        /// </summary>
        public static int ReadReport(CommonDevice device, Cluster_ID cluster, int attribute, Action send = null)
        {
            int? value = null;
            Action<string, string> listener = (topic, message) =>
            {
                if (topic.EndsWith("/DeviceStatusReport/" + device.DeviceAddr + "/" + device.DeviceEpoint + "/" + (int)cluster + "/" + attribute))
                {
                    value = JObject.Parse(message)["Data"]["AttriBute"][0].Value<int>("AttriButeData");
                }
            };
            Gateway.Actions += listener;
            (send ?? (() => SendDataToGateway.ReadAttri(Gateway, device.DeviceAddr, device.DeviceEpoint, cluster, (AttriButeId)attribute)))();
            WaitFor(() => value != null);
            Gateway.Actions -= listener;
            return value.Value;
        }

        /// <summary>
        /// Runs a call while a main gateway that nothing answers, "Silent", stands first in
        /// GateWayList: it has no MQTT client, so its requests go nowhere.
        /// </summary>
        public static async Task<T> Unanswered<T>(Func<Task<T>> call)
        {
            _ = Gateway;
            var silent = new ZbGateway { getGatewayBaseInfo = new ZbGatewayData.GatewayBaseInfo { gwID = "Silent", isMainGateWay = true } };
            ZbGateway.GateWayList.Insert(0, silent);
            try
            {
                return await call();
            }
            finally
            {
                ZbGateway.GateWayList.Remove(silent);
            }
        }

        /// <summary>Opens a search window and waits until the device has joined again.</summary>
        public static void Rejoin(string deviceAddr)
        {
            bool joined = false;
            Action<string, string> listener = (topic, message) => joined |= topic.EndsWith("/DeviceInComingRespon") && JObject.Parse(message).Value<string>("DeviceAddr") == deviceAddr;
            Gateway.Actions += listener;
            ZbGatewayData.AddNewDeviceToGateway(Gateway);
            WaitFor(() => joined);
            Gateway.Actions -= listener;
        }

        /// <summary>Waits up to 5 s for a condition that a reply makes true.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime start = DateTime.Now;
            while (!condition() && (DateTime.Now - start).TotalSeconds < 5)
            {
                Thread.Sleep(10);
            }
            return condition();
        }
    }

    /// <summary>An app's listener in ZbGateway.StatusList.</summary>
    class StatusListener : IStatus, IDisposable
    {
        public readonly ConcurrentQueue<CommonDevice> Devices = new ConcurrentQueue<CommonDevice>();
        public readonly ConcurrentQueue<Logic> Logics = new ConcurrentQueue<Logic>();

        public StatusListener()
        {
            ZbGateway.StatusList.Add(this);
        }

        public void Changed(CommonDevice common) => Devices.Enqueue(common);

        public void ChangedILogicStatus(Logic logic) => Logics.Enqueue(logic);

        public void ChangedISceneStatus(Scene scene)
        {
        }

        public void Dispose() => ZbGateway.StatusList.Remove(this);
    }
}
