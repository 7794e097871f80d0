/*
 * Checks the local-file side of the program: Config loading, saving, login expiry, token and home
 * lookup; Global's per-home file helpers; and how LocalFileUtils names and reads device files.
 * Tests that touch disk call TempRoot.Use() first and build paths by appending names to the folder
 * it returns. Config.ReFresh() follows, so Config.Instance is loaded from that root and not from
 * an earlier test.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Shared.Common;
using Xunit;
using ZigBee.Device;
using ZigBee.IO;

namespace ZigBee.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void FreshInstallGivesDefaultConfigThatIsNotLoggedIn()
        {
            TempRoot.Use();
            // With no Config.json under the fresh root, ReFresh gives defaults: not logged in and
            // an empty HomeId.
            Config.ReFresh();
            Assert.False(Config.Instance.IsLogin);
            Assert.Equal(string.Empty, Config.Instance.HomeId);
        }

        [Fact]
        public void SaveWritesConfigJsonThatReFreshReadsBack()
        {
            string root = TempRoot.Use();
            Config.ReFresh();
            Config before = Config.Instance;
            before.UserName = "user";
            before.HomeId = "home7";
            // The loop waits, in 10 ms steps for up to five seconds, until Config.Instance is no
            // longer the saved object; the test treats that as Save having finished writing.
            before.Save();
            DateTime start = DateTime.Now;
            while (ReferenceEquals(Config.Instance, before) && (DateTime.Now - start).TotalSeconds < 5)
            {
                Thread.Sleep(10);
            }
            Assert.True(File.Exists(root + "Config.json"));
            Config.ReFresh();
            Assert.Equal("user", Config.Instance.UserName);
            Assert.Equal("home7", Config.Instance.HomeId);
        }

        [Fact]
        public void IsLoginHoldsForSevenDaysAfterLogin()
        {
            // IsLogin holds for seven days after LoginDateTime: 6.9 days ago still counts as
            // logged in, 7.1 days ago does not.
            var config = new Config { LoginDateTime = DateTime.Now.AddDays(-6.9) };
            Assert.True(config.IsLogin);
            config.LoginDateTime = DateTime.Now.AddDays(-7.1);
            Assert.False(config.IsLogin);
        }

        [Fact]
        public void TokenIsBase64OfUserAndPasswordMd5WithPaddingEscaped()
        {
            var config = new Config { UserName = "user", Password = "pw" };
            // The expected token is fixed text for user "user" and password "pw"; the trailing
            // %3D%3D is two '=' padding characters, URL-escaped.
            Assert.Equal("dXNlcjo4RkU0QzExNDUxMjgxQzA5NEE2NTc4RTZEREJGNUVFRA%3D%3D", config.Token);
        }

        [Fact]
        public void HomeIsTheSelectedHomeOrABlankOne()
        {
            var config = new Config { HomeId = "2" };
            config.HomeList.Add(new Home { Id = "1", Name = "one" });
            config.HomeList.Add(new Home { Id = "2", Name = "two" });
            // Home looks up HomeId in HomeList; an id with no match gives a blank Home with an
            // empty Id instead of null, and nothing is added to the list.
            Assert.Equal("two", config.Home.Name);
            config.HomeId = "3";
            Assert.Equal(string.Empty, config.Home.Id);
            Assert.Equal(2, config.HomeList.Count);
        }
    }

    public class GlobalTests
    {
        [Fact]
        public void FilesByHomeIdStayInsideTheCurrentHomeFolder()
        {
            string root = TempRoot.Use();
            Config.ReFresh();
            // The per-home helpers resolve names under root/<HomeId>, so HomeId is set before the
            // folder is created and files are written.
            Config.Instance.HomeId = "home1";
            Global.CreateHomeDirectory("home1");
            Assert.True(Directory.Exists(root + "home1"));

            Global.WriteFileByBytesByHomeId("a.txt", Encoding.UTF8.GetBytes("data"));
            Assert.True(File.Exists(Path.Combine(root, "home1", "a.txt")));
            Assert.Equal("data", Encoding.UTF8.GetString(Global.ReadFileByHomeId("a.txt")));
            Assert.True(Global.IsExistsByHomeId("a.txt"));

            // After renaming, the old name is gone and the same bytes are found on disk under the
            // new name.
            Global.ReNameFileByHomeId("a.txt", "b.txt");
            Assert.False(Global.IsExistsByHomeId("a.txt"));
            Assert.Equal("data", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(root, "home1", "b.txt"))));

            Global.DeleteFilebyHomeId("b.txt");
            Assert.False(Global.IsExistsByHomeId("b.txt"));
        }
    }

    public class LocalFileUtilsTests
    {
        [Fact]
        public void SaveDeviceInfoNamesTheFileWithATwoDigitEndpoint()
        {
            var light = new ColorDimmableLight { DeviceAddr = "A1" };
            // Endpoint "1" becomes "_01"; calling without an endpoint drops the suffix entirely.
            LocalFileUtils.SaveDeviceInfo(light, "1");
            Assert.Equal("Zigbee_DimmableLight_A1_01", light.SavePath);
            LocalFileUtils.SaveDeviceInfo(light);
            Assert.Equal("Zigbee_DimmableLight_A1", light.SavePath);
        }

        [Fact]
        public void ReadEquipmentMessageReadsTheFileSaveDeviceInfoNamed()
        {
            string root = TempRoot.Use();
            var light = new ColorDimmableLight { DeviceAddr = "A1", DeviceEpoint = 1 };
            LocalFileUtils.SaveDeviceInfo(light, light.DeviceEpoint.ToString());
            // The file is written at root plus SavePath, so ReadEquipmentMessage must read exactly
            // that path; the non-ASCII text checks that it round-trips.
            File.WriteAllText(root + light.SavePath, "灯");
            Assert.Equal("灯", LocalFileUtils.ReadEquipmentMessage(light));
        }
    }
}
