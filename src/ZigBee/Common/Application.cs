/*
 * Init starts one background thread that keeps broadcasting a UDP discovery packet on the local
 * network. It parses gateway replies, adds gateways not seen before to ZbGateway.GateWayList and
 * fires NewGateWayAction for each. Each round sleeps one second, then a helper thread sends five
 * packets 200 ms apart through the shared FindGateWaySocket, while the discovery thread reads
 * replies until that sender is done. Replies heard in one round decide the next. If any gateway
 * answered, local MQTT is started for every listed gateway that has an IP. If none answered for
 * several rounds, cloud MQTT is started instead.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZigBee.Device;

namespace ZigBee.Common
{
    public static class Application
    {
        /// <summary>
        /// Set by the first Init call; later calls return at once after it is set, so repeat calls
        /// don't start another discovery thread.
        /// </summary>
        private static bool isInited = false;

        public static void Init()
        {
            if (isInited) return;

            isInited = true;
            Thread findGateway = new Thread(new ThreadStart(() =>
            {
                // Gateways heard during the previous round; it is cleared when read, so a
                // non-empty list at the top of a round means a reply arrived last round.
                List<ZbGateway> Models = new List<ZbGateway>();

                // Rounds left before falling back to the cloud broker. With no replies it goes 5,
                // 4, 3, 2, 1, 0 over five rounds, so StartCloudMqtt first runs in the sixth round
                // and again in every later empty round as it keeps dropping below zero; any reply
                // resets it to 5.
                int timeCount = 5;

                while (true)
                {
                    int homeId = 95;

                    try
                    {
                        // A new NetWiFi object supplies the broadcast address on every round.
                        IPAddress broadcastIpAddress = new Shared.Net.NetWiFi().BroadcastIpAddress;

                        if (Models.Count > 0)
                        {
                            timeCount = 5;
                            Models.Clear();
                            foreach (var obj in ZbGateway.GateWayList)
                            {
                                if (!string.IsNullOrEmpty(obj.getGatewayBaseInfo.IpAddress))
                                {
                                    // MQTT starts for every gateway in the shared list, not only
                                    // those heard last round; entries without an IP address are
                                    // skipped.
                                    obj.StartMqtt(obj.getGatewayBaseInfo.IpAddress);
                                }
                            }
                        }
                        else
                        {
                            if (timeCount <= 0)
                            {
                                ZbGateway.StartCloudMqtt();
                            }
                        }

                        System.Threading.Thread.Sleep(1000);
                        timeCount--;

                        // Packets still to send: the sender thread counts it down and the receive
                        // loop below runs while it is positive, so reception ends once the fifth
                        // packet has gone out.
                        int n = 5;
                        byte[] byteHomeId = new byte[4];
                        // Splits homeId into four bytes, lowest first: 0x01020304 gives {0x04,
                        // 0x03, 0x02, 0x01}, which fill bytes 7 to 10 of the packet.
                        for (int i = 0; i < byteHomeId.Length; i++)
                        {
                            byteHomeId[i] = (byte)((homeId >> (8 * i)) & 0xff);
                        }

                        // Opens the shared UDP socket if it isn't open, so it is bound before the
                        // receive loop below runs.
                        FindGateWaySocket.Start();
                        new Thread(new ThreadStart(() =>
                        {
                            while (n > 0)
                            {
                                n--;
                                try
                                {
                                    // Send errors are swallowed, so a failed send still counts n
                                    // down and the receive loop still ends.
                                    FindGateWaySocket.BeginSend(new IPEndPoint(broadcastIpAddress, 7624), new byte[] { 0xfe, 0x09, 0x00, 0x00, 0x00, 0x00, 0x00, byteHomeId[0], byteHomeId[1], byteHomeId[2], byteHomeId[3], 0x02 });
                                    System.Threading.Thread.Sleep(200);
                                }
                                catch
                                { }
                            }
                        })).Start();


                        while (n > 0)
                        {
                            try
                            {
                                byte[] body = new byte[1024];
                                // With the one-second receive timeout this throws when nothing
                                // arrives; the catch below swallows it and the loop checks n
                                // again.
                                int length = FindGateWaySocket.busSocket.Receive(body, body.Length, SocketFlags.None);


                                // Replies shorter than the 18-byte fixed header, or without the
                                // expected byte at offset 11, are ignored; a 12-byte packet like
                                // the request fails both tests.
                                if (length >= 18 && body[11] == 0xa2)
                                {
                                    // Fixed header: bytes 3 to 6 are the gateway IPv4 octets, 7 to
                                    // 10 the home ID and 13 to 16 the time, both little-endian,
                                    // and byte 12 the main gateway flag.
                                    string ipAddress = string.Format("{0}.{1}.{2}.{3}", body[3], body[4], body[5], body[6]);

                                    //协调器家ID
                                    int gatewayHomeId = (((body[10] & 0xff) << 24) | ((body[9] & 0xff) << 16) | ((body[8] & 0xff) << 8) | ((body[7] & 0xff)));

                                    //是否是协调器开关
                                    bool isMainGateway = body[12] == 1;

                                    //更新时间
                                    int time = (((body[16] & 0xff) << 24) | ((body[15] & 0xff) << 16) | ((body[14] & 0xff) << 8) | ((body[13] & 0xff)));

                                    // With L this IP length, C the client ID length and K the key
                                    // length: IP string at 18, C at 18+L, client ID from 19+L, K
                                    // as two little-endian bytes at 19+L+C and 20+L+C, key from
                                    // 21+L+C. For L=9, C=4, K=3 the key ends at byte 36, so 37
                                    // bytes are needed.
                                    byte mqttIPLength = body[17];

                                    // Byte 18+L, where C is read, must lie inside the reply,
                                    // otherwise the reply is skipped.
                                    if (17 + mqttIPLength + 1 >= length)
                                    {
                                        continue;
                                    }

                                    string Ip = System.Text.Encoding.UTF8.GetString(body, 18, mqttIPLength);

                                    byte mqttClientIDLength = body[17 + mqttIPLength + 1];

                                    // Both key length bytes, up to 20+L+C, must lie inside the
                                    // reply.
                                    if (17 + mqttIPLength + 1 + mqttClientIDLength + 2 >= length)
                                    {
                                        continue;
                                    }

                                    byte[] mqttClientID = new byte[mqttClientIDLength];

                                    Array.Copy(body, 17 + mqttIPLength + 2, mqttClientID, 0, mqttClientIDLength);//复制客户端ID

                                    string id = System.Text.Encoding.UTF8.GetString(mqttClientID);

                                    byte mqttPubKeyByte0 = body[17 + mqttIPLength + 1 + mqttClientIDLength + 1];
                                    byte mqttPubKeyByte1 = body[17 + mqttIPLength + 1 + mqttClientIDLength + 2];

                                    int mqttPubKeylength = ((mqttPubKeyByte1 & 0xff) << 8) | ((mqttPubKeyByte0 & 0xff));

                                    // The whole key must fit: 21+L+C+K may equal length but not
                                    // exceed it.
                                    if (17 + mqttIPLength + 1 + mqttClientIDLength + 2 + 1 + mqttPubKeylength > length)
                                    {
                                        continue;
                                    }

                                    byte[] mqttPubKey = new byte[mqttPubKeylength];

                                    Array.Copy(body, 17 + mqttIPLength + 1 + mqttClientIDLength + 2 + 1, mqttPubKey, 0, mqttPubKeylength);//复制公钥

                                    string mqttPubKeyForString = System.Text.Encoding.UTF8.GetString(mqttPubKey);//公钥

                                    ZbGateway zbGateway = new ZbGateway()
                                    {
                                        getGatewayBaseInfo = new ZigBee.Device.ZbGatewayData.GatewayBaseInfo()
                                        {
                                            IpAddress=ipAddress,
                                            Time= time,
                                            isMainGateWay=isMainGateway,
                                            PubKey= mqttPubKeyForString,
                                            HomeId= gatewayHomeId,
                                        gwID=id
                                        }
                                    };

                                    // A gateway counts as seen only when both gwID and IP match,
                                    // so the same ID at a new IP is listed as another gateway.
                                    if (Models.Find(obj => obj.getGatewayBaseInfo.gwID == id && obj.getGatewayBaseInfo.IpAddress == ipAddress) == null)
                                    {
                                        Models.Add(zbGateway);
                                    }

                                    // NewGateWayAction fires only for entries new to the shared
                                    // list, and its handlers run on this background discovery
                                    // thread.
                                    if (ZbGateway.GateWayList.Find(obj => obj.getGatewayBaseInfo.gwID == id && obj.getGatewayBaseInfo.IpAddress == ipAddress) == null)
                                    {
                                        ZbGateway.GateWayList.Add(zbGateway);
                                        NewGateWayAction?.Invoke(zbGateway);

                                    }

                                }

                            }
                            catch (Exception)
                            { }
                        }
                    }
                    catch (Exception)
                    {
                        // A failure outside the receive loop waits a second before the next round
                        // starts.
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }))
            { IsBackground = true };
            // IsBackground is set, so this endless loop doesn't keep the process alive.
            findGateway.Start();
        }

        /// <summary>
        /// Called with each newly listed gateway; as a public field, any caller can replace or
        /// clear it.
        /// </summary>
        public static Action<ZbGateway> NewGateWayAction;

        /// <summary>
        /// Holds one UDP socket shared by discovery sends and receives; a null socket means closed.
        /// </summary>
        public static class FindGateWaySocket
        {
            public static Socket busSocket;

            /// <summary>
            /// Returns at once if a socket is open, so repeated calls, including the one inside
            /// BeginSend, reuse it; binds to every local interface on the given port.
            /// </summary>
            public static void Start(int port = 7624)
            {
                if (IsRunning)
                    return;

                busSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                busSocket.EnableBroadcast = true;
                // Receive gives up after a second, so discovery goes on when no gateway answers.
                busSocket.ReceiveTimeout = 1000;
                busSocket.Bind(new IPEndPoint(IPAddress.Any, port));
            }

            /// <summary>
            /// Close errors are ignored, and setting the field to null lets a later Start open a
            /// new socket.
            /// </summary>
            public static void Stop()
            {
                if (!IsRunning)
                    return;

                try
                {
                    busSocket.Close();
                }
                catch
                { }

                busSocket = null;
                Console.WriteLine("BusSocket关闭成功!");
            }

            public static bool IsRunning
            {
                get
                {
                    return busSocket != null;
                }
            }

            /// <summary>
            /// Opens the socket on port 7624 if closed, then sends without waiting; any error,
            /// including a null endpoint or byte array, is swallowed and not reported.
            /// </summary>
            public static void BeginSend(IPEndPoint iPEndPoint, byte[] bytes)
            {
                try
                {
                    Start(7624);
                    busSocket.BeginSendTo(bytes, 0, bytes.Length, SocketFlags.None, iPEndPoint, new AsyncCallback(asyncEndSend), null);
                }
                catch
                { }
            }

            /// <summary>
            /// Completes the send begun in BeginSend; errors, such as the socket having been closed
            /// by Stop meanwhile, are dropped.
            /// </summary>
            private static void asyncEndSend(IAsyncResult iar)
            {
                try
                {
                    busSocket.EndSendTo(iar);
                }
                catch
                { }
            }
        }
    }
}
