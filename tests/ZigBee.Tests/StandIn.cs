using System;
using System.Collections.Generic;
using System.Threading;
using GatewayStandIn;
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
}
