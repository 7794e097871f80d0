// The library's example: find the gateway, read it, list its devices and switch the light on.
// Start the gateway (or its stand-in, stubs/Gateway) first; see README.md.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZigBee.Common;
using ZigBee.Device;

namespace Example
{
    public static class Program
    {
        public static async Task<int> Main()
        {
            // The handler raises gw.Actions for every reply; the calls that wait for one listen there.
            Application.NewGateWayAction = gw => gw.Actions = (topic, message) => { };
            Application.Init();

            // The gateway is connected once it answers.
            ZbGatewayData.GetGwVersionAllData version = null;
            for (DateTime start = DateTime.Now; version?.getGwVersion == null; Thread.Sleep(500))
            {
                if ((DateTime.Now - start).TotalSeconds > 30)
                {
                    Console.WriteLine("No gateway answered within 30 s.");
                    return 1;
                }
                version = await ZbGatewayData.GetZbGwVersionInfoAsync(ZbGateway.MainGateWay);
            }
            ZbGateway gateway = ZbGateway.MainGateWay;

            var info = (await ZbGatewayData.GetZbGwInfoAsync(gateway)).getGwData;
            var devices = await ZbGatewayData.GetGwDeviceList(gateway);
            var light = devices.OfType<ColorDimmableLight>().First();
            light.LightOpenOFFControl(1);
            light.ReadOnOffStatus();
            for (DateTime start = DateTime.Now; light.OnOffStatus != 1 && (DateTime.Now - start).TotalSeconds < 2; Thread.Sleep(10))
            {
            }

            Console.WriteLine();
            Console.WriteLine("Gateway {0} \"{1}\": app version {2}, ZigBee version {3}, MAC {4}, home {5}",
                info.GwId, info.GwName, version.getGwVersion.AppVersion, version.getGwVersion.ZigbeeVersion, info.GwMac, info.HomeId);
            foreach (var device in devices)
            {
                Console.WriteLine("  {0,-20} {1,-20} {2}_{3}", device.DeviceName, device.Type, device.DeviceAddr, device.DeviceEpoint);
            }
            Console.WriteLine("{0} is {1}", light.DeviceName, light.OnOffStatus == 1 ? "on" : "off");
            return 0;
        }
    }
}
