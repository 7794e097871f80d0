// Part of the gateway stand-in (see Program.cs): the answers to device requests.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        /// <summary>A DeviceControl command changes the device's state; nothing is answered.</summary>
        void Control(Device device, int cluster, int command, JObject data)
        {
            switch (cluster)
            {
                case 6:
                    // 0 off, 1 on, 2 toggle
                    device[6, 0] = command == 2 ? 1 - device[6, 0] : command;
                    break;
            }
        }

        /// <summary>Each attribute read is reported on its own DeviceStatusReport topic.</summary>
        void ReadAttributes(Device device, int cluster, JObject data)
        {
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
    }
}
