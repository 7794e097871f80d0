/*
 * Works out the IPv4 broadcast address of the local wireless network as a computed property that
 * reads the network interfaces again on every get.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Shared.Net
{
    /// <summary>
    /// WiFi网络
    /// </summary>
    public class NetWiFi
    {
        /// <summary>
        /// 广播地址：第一个已连接的无线网卡的 IPv4 地址 | ~子网掩码；没有无线网卡时为本机回环广播地址
        /// </summary>
        public IPAddress BroadcastIpAddress
        {
            get
            {
                var address = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(obj => obj.OperationalStatus == OperationalStatus.Up && obj.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    .SelectMany(obj => obj.GetIPProperties().UnicastAddresses)
                    .FirstOrDefault(obj => obj.Address.AddressFamily == AddressFamily.InterNetwork);
                if (address == null)
                {
                    return IPAddress.Parse("127.255.255.255");
                }
                // GetAddressBytes returns a new array, so the loop below leaves the interface's
                // own address unchanged.
                byte[] ip = address.Address.GetAddressBytes();
                byte[] mask = address.IPv4Mask.GetAddressBytes();
                for (int i = 0; i < ip.Length; i++)
                {
                    ip[i] = (byte)(ip[i] | ~mask[i]);
                }
                return new IPAddress(ip);
            }
        }
    }
}
