/*
 * Tests the shared helpers in ZigBee.Common against real values: a DES round trip, the conversions
 * between timestamps and local DateTime values, and an HTTP GET sent to a local listener. The time
 * and HTTP tests change process-wide state (the TZ variable and the static
 * CommonInfo.RequestHttpsHost) and put it back in finally blocks, so the other tests keep seeing
 * the original values.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZigBee.Common;

namespace ZigBee.Tests
{
    public class CommonTests
    {
        [Fact]
        public void DesDecryptGivesBackWhatDesEncryptMade()
        {
            // The eight-character key matches the DES key size, and the text mixes Chinese and
            // ASCII so the round trip also covers multibyte characters.
            string cipher = EncryptionService.DESEncrypt("开灯 on", "12345678");
            Assert.NotEqual("开灯 on", cipher);
            Assert.Equal("开灯 on", EncryptionService.DESDecrypt(cipher, "12345678"));
        }

        [Fact]
        public void TimeStampGetTimeAndConvertDateTimeLongAgree()
        {
            // GetTimeStamp gives milliseconds, so dividing by 1000 turns it into the seconds that
            // GetTime and ConvertDateTimeLong work in.
            long seconds = long.Parse(CommonInfo.GetTimeStamp()) / 1000;
            DateTime time = CommonInfo.GetTime(seconds.ToString());
            Assert.True(Math.Abs((DateTime.Now - time).TotalSeconds) < 5);
            Assert.Equal(seconds, CommonInfo.ConvertDateTimeLong(time));

            // In summer time, London is an hour ahead of UTC.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/London");
            // TimeZoneInfo caches the local zone, so without clearing it the TZ change would have
            // no effect on the conversions below.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var noon = new DateTime(2026, 7, 1, 12, 0, 0);
                long summer = new DateTimeOffset(2026, 7, 1, 11, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();
                // Local noon on 1 July in London is 11:00 UTC, so both conversions must apply the
                // one-hour summer offset, in opposite directions.
                Assert.Equal(summer, CommonInfo.ConvertDateTimeLong(noon));
                Assert.Equal(noon, CommonInfo.GetTime(summer.ToString()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void GetMethodGetsTheFeerViewPathAndReturnsTheBody()
        {
            // Binding to port 0 lets the OS choose a free port, and stopping the probe frees that
            // port so HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                // Only one request is served, and its reply is the method and path, so the assert
                // below checks both at once.
                HttpListenerContext context = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            string host = CommonInfo.RequestHttpsHost;
            CommonInfo.RequestHttpsHost = "http://127.0.0.1:" + port;
            try
            {
                // The expected body shows that GetMethod sends a GET and puts /FeerView/ before
                // the relative path it is given.
                Assert.Equal("GET /FeerView/home/list", CommonInfo.GetMethod("home/list"));
            }
            finally
            {
                CommonInfo.RequestHttpsHost = host;
            }
        }
    }
}
