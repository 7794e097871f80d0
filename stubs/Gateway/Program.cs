// Stand-in for the ZigBee gateway, a device that is not rebuilt here. It runs the gateway's MQTT
// broker, announces itself over UDP as the gateway does, and answers the library's requests from a
// small device table of its own (see ../../../shared/gateway-topics.md and README.md).
//
//   dotnet run --project stubs/Gateway [-- gwid=GW0001 homeid=95 mqttport=1883 udpport=7624]
using System;
using System.Threading;

namespace GatewayStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = new Settings();
            foreach (string arg in args)
            {
                string[] pair = arg.Split('=', 2);
                switch (pair[0].ToLowerInvariant())
                {
                    case "gwid": settings.GwId = pair[1]; break;
                    case "homeid": settings.HomeId = int.Parse(pair[1]); break;
                    case "mqttport": settings.MqttPort = int.Parse(pair[1]); break;
                    case "udpport": settings.UdpPort = int.Parse(pair[1]); break;
                    default: throw new ArgumentException("unknown setting " + arg);
                }
            }
            using var gateway = new Gateway(settings);
            gateway.Start();
            Console.WriteLine("Gateway {0} (home {1}): MQTT on 127.0.0.1:{2}, announcing to 127.0.0.1:{3}", settings.GwId, settings.HomeId, settings.MqttPort, settings.UdpPort);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class Settings
    {
        public string GwId = "GW0001";
        public int HomeId = 95;
        public int MqttPort = 1883;
        public int UdpPort = 7624;
    }
}
