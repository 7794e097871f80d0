/*
 * Exercises the gateway calls in ZbGatewayData and SendDataToGateway against the gateway from
 * StandIn.Gateway, which the first test shows to be ZbGateway.MainGateWay. The areas covered are
 * discovery, version and info reads, renaming, device lists, resets, NV save and restore, upgrade,
 * radio settings and raw commands. Awaited calls return the parsed reply. Fire-and-forget sends
 * are checked through a callback, or by a later read once StandIn.WaitFor reports the condition
 * met. Channel, power and name changes stay on the gateway, so each test checks values it set
 * itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZigBee.Common;
using ZigBee.Device;

namespace ZigBee.Tests
{
    public class GatewayTests
    {
        /// <summary>
        /// Address of the light device, used to pick it out of device lists and as the target of
        /// status and pass-through requests.
        /// </summary>
        const string LightAddr = "00158D0000000001";

        [Fact]
        public void InitFindsTheAnnouncedGatewayAndConnectsToIt()
        {
            ZbGateway gw = StandIn.Gateway;
            Assert.Same(gw, ZbGateway.MainGateWay);
            // Assert.Single checks that the list holds exactly one gateway and returns it, so
            // count and identity are checked in one line.
            Assert.Same(gw, Assert.Single(ZbGateway.GateWayList));
            Assert.Same(gw, Assert.Single(StandIn.NewGateways));
            Assert.Equal(StandIn.Settings.GwId, gw.getGatewayBaseInfo.gwID);
            // The announced gateway is expected at the loopback address, while gwID and HomeId
            // must match the values in StandIn.Settings.
            Assert.Equal("127.0.0.1", gw.getGatewayBaseInfo.IpAddress);
            Assert.Equal(StandIn.Settings.HomeId, gw.getGatewayBaseInfo.HomeId);
        }

        [Fact]
        public async Task VersionAndInfoComeFromTheGateway()
        {
            ZbGateway gw = StandIn.Gateway;
            var version = await ZbGatewayData.GetZbGwVersionInfoAsync(gw);
            // Versions come back as integers, so 10200 and 30100 are compared as plain numbers.
            Assert.Equal(10200, version.getGwVersion.AppVersion);
            Assert.Equal(30100, version.getGwVersion.ZigbeeVersion);
            var info = await ZbGatewayData.GetZbGwInfoAsync(gw);
            Assert.Equal(StandIn.Settings.GwId, info.getGwData.GwId);
            Assert.Equal("00158D00000000FF", info.getGwData.GwMac);
            // Same rather than Equal: GetZbGwInfoAsync must store the very reply object on
            // gw.getGwInfo, not a copy of it.
            Assert.Same(info.getGwData, gw.getGwInfo);
        }

        [Fact]
        public async Task RenameAndHomeIdAreKeptByTheGateway()
        {
            ZbGateway gw = StandIn.Gateway;
            var renamed = await ZbGatewayData.GwReNameAsync(gw, "Hall");
            Assert.Equal("Hall", renamed.gwReNameData.GwName);
            // The home id goes out as an int; the set reply carries it as text ("96"), while the
            // info reply carries it as a number.
            var homeId = await ZbGatewayData.GwSetHomeIdAsync(gw, 96);
            Assert.Equal("96", homeId.gwSetHomeIdData.HomeId);
            var info = await ZbGatewayData.GetZbGwInfoAsync(gw);
            Assert.Equal("Hall", info.getGwData.GwName);
            Assert.Equal(96, info.getGwData.HomeId);
            // Puts the configured home id back for later tests; the name "Hall" is left in place.
            await ZbGatewayData.GwSetHomeIdAsync(gw, StandIn.Settings.HomeId);
        }

        [Fact]
        public async Task DeviceListsBuildOneObjectOfTheRightClassPerDevice()
        {
            ZbGateway gw = StandIn.Gateway;
            var devices = await ZbGatewayData.GetGwDeviceList(gw);
            // Seven devices and seven distinct classes in the set means exactly one device of each
            // class, with none missing.
            Assert.Equal(7, devices.Count);
            Assert.Equal(new HashSet<Type> { typeof(ColorDimmableLight), typeof(Switch), typeof(Rollershade), typeof(ThermostatObj), typeof(TemperatureSensor), typeof(IASZone), typeof(RenvetoKey) },
                devices.Select(obj => obj.GetType()).ToHashSet());
            var light = devices.Single(obj => obj.DeviceAddr == LightAddr);
            Assert.Equal("Light", light.DeviceName);
            // SavePath is "Zigbee_DimmableLight_", then the address, then the endpoint padded to
            // two digits, so endpoint 1 gives "_01".
            Assert.Equal("Zigbee_DimmableLight_" + LightAddr + "_01", light.SavePath);
            // A second call returns the same list object without adding duplicates, so the count
            // stays at 7.
            Assert.Same(devices, await ZbGatewayData.GetGwDeviceList(gw));
            Assert.Equal(7, devices.Count);

            // The all-gateways list also has seven entries, but one with DeviceID 0 is built as
            // HDLbutton, a class the per-gateway set above does not contain.
            var all = await ZbGatewayData.GetAllGatewayDeviceInfoList();
            Assert.Equal(7, all.Count);
            Assert.IsType<HDLbutton>(all.Single(obj => obj.DeviceID == 0));
        }

        [Fact]
        public async Task StatusRecordOfAFreshlyFoundGatewayIsReturned()
        {
            ZbGateway gw = StandIn.Gateway;
            // With getGwInfo cleared, the gateway looks as if its info was never read, yet
            // GetStatusRecordAsync must still return the matching GwId.
            gw.getGwInfo = null;
            var record = await ZbGatewayData.GetStatusRecordAsync(gw, LightAddr, 1);
            Assert.Equal(StandIn.Settings.GwId, record.getStatusRecordInfo.GwId);
            Assert.Equal("Light", record.getStatusRecordInfo.DeviceName);
            // Cluster 6, attribute 0 is the ZigBee On/Off cluster's on/off attribute, so the
            // record must include the light's switch state.
            Assert.Contains(record.getStatusRecordInfo.AttributeStatus, obj => obj.ClusterId == 6 && obj.AttributeId == 0);
        }

        [Fact]
        public async Task AnErrorReplyGivesTheErrorMessage()
        {
            // For an address the gateway does not know, the reply has no record, error code 3, and
            // errorMessageBase holds the text for that code.
            var record = await ZbGatewayData.GetStatusRecordAsync(StandIn.Gateway, "0000000000000000", 1);
            Assert.Null(record.getStatusRecordInfo);
            Assert.Equal(3, record.errorResponData.Error);
            Assert.Equal("操作设备 / 组 / 场景不存在", record.errorMessageBase);
        }

        [Fact]
        public async Task RemovedDevicesLeaveTheListAndJoinAgainWhenSearched()
        {
            ZbGateway gw = StandIn.Gateway;
            // Fills AllGatewayDeviceList first, so the removal has something to clear.
            await ZbGatewayData.GetAllGatewayDeviceInfoList();
            Assert.NotEmpty(gw.AllGatewayDeviceList);
            // The removal is keyed by gateway id and reports how many devices it dropped;
            // afterwards both the cached list and a fresh query must be empty.
            var removed = await gw.RemoveGatewayDeviceListAsync(StandIn.Settings.GwId);
            Assert.Equal(7, removed.removeGatewayDeviceListData.RemoveNum);
            Assert.Empty(gw.AllGatewayDeviceList);
            Assert.Empty(await ZbGatewayData.GetAllGatewayDeviceInfoList());

            var joined = new ConcurrentQueue<CommonDevice.NewDeviceInfoData>();
            // The callback runs off the test thread, so reports go into a concurrent queue; the
            // cast expects each report to be a NewDeviceInfoData.
            gw.NewDeviceComingReportAction = (topic, info) => joined.Enqueue((CommonDevice.NewDeviceInfoData)info);
            ZbGatewayData.AddNewDeviceToGateway(gw);
            Assert.True(StandIn.WaitFor(() => joined.Count == 1));
            // Unhooking before the asserts means a failed assert cannot leave the callback
            // attached to the gateway that later tests use.
            gw.NewDeviceComingReportAction = null;
            // Searching yields one report flagged IsNewDev 1, the light is back in DeviceList, and
            // the full list is back to seven.
            Assert.Equal(1, joined.Single().IsNewDev);
            Assert.Contains(gw.DeviceList, obj => obj is ColorDimmableLight && obj.DeviceAddr == LightAddr);
            Assert.Equal(7, (await ZbGatewayData.GetAllGatewayDeviceInfoList()).Count);
        }

        [Fact]
        public async Task CoordinatorResetFormsANetworkWithAnotherPanId()
        {
            ZbGateway gw = StandIn.Gateway;
            int panId = (await ZbGatewayData.ReadPanIdAsync(gw)).PANID;
            // A PAN id of 0 is ruled out first; GwOperationReset with 0 must then form a network
            // with a different PAN id while still listing all seven devices.
            Assert.NotEqual(0, panId);
            ZbGatewayData.GwOperationReset(gw, 0);
            Assert.NotEqual(panId, (await ZbGatewayData.ReadPanIdAsync(gw)).PANID);
            Assert.Equal(7, (await ZbGatewayData.GetGwDeviceList(gw)).Count);
        }

        [Fact]
        public async Task LinuxResetAndRebootOfAFreshlyFoundGatewayAreDone()
        {
            ZbGateway gw = StandIn.Gateway;
            // As in the status record test, cached info is cleared so both calls must work without
            // it; Result 0 marks each as done.
            gw.getGwInfo = null;
            Assert.Equal(0, (await ZbGatewayData.GwLinuxResetAsync(gw)).Result);
            Assert.Equal(0, (await ZbGatewayData.GwRebootAsync(gw)).Result);
        }

        [Fact]
        public async Task RestoreNvBringsBackWhatSaveNvFileSaved()
        {
            ZbGateway gw = StandIn.Gateway;
            // Channel 12 is saved to nv.bin and the channel is then moved to 20; restoring the
            // file must bring 12 back, and Flag 1 marks success for both save and restore.
            await ZbGatewayData.ChangeChannelAsync(gw, 12);
            Assert.Equal(1, (await ZbGatewayData.SaveNVFile(gw, "nv.bin", "/tmp/")).saveNVFileResponseData.Flag);
            await ZbGatewayData.ChangeChannelAsync(gw, 20);
            Assert.Equal(1, (await ZbGatewayData.RestoreNV(gw, "nv.bin", "/tmp/")).restoreNVDtta.Flag);
            Assert.Equal(12, (await ZbGatewayData.GetChannelAsync(gw)).Channel);
        }

        [Fact]
        public async Task UpgradeSucceedsOnlyWithAnImageThatExists()
        {
            ZbGateway gw = StandIn.Gateway;
            // The returned folder is joined directly to file names, so it ends in a separator; the
            // three-byte image only needs to exist.
            string folder = TempRoot.Use();
            File.WriteAllBytes(folder + "image.bin", new byte[] { 1, 2, 3 });
            var done = (await ZbGatewayData.UpgradeNVAsync(gw, "image.bin", folder)).bGwOperationUpgradeData;
            // Upgrade success is Flag 0 at 100 percent and a missing image is Flag 2 at 0 percent,
            // unlike SaveNVFile and RestoreNV, where 1 means success.
            Assert.Equal((0, 100), (done.Flag, done.Percent));
            var failed = (await ZbGatewayData.UpgradeNVAsync(gw, "missing.bin", folder)).bGwOperationUpgradeData;
            Assert.Equal((2, 0), (failed.Flag, failed.Percent));
        }

        [Fact]
        public async Task ChannelAndPowerAreChangedWithinTheirRange()
        {
            ZbGateway gw = StandIn.Gateway;
            var changed = (await ZbGatewayData.ChangeChannelAsync(gw, 15)).changeChannelResponData;
            Assert.Equal((0, 15), (changed.Status, changed.Channel));
            // Channel 30 lies outside the ZigBee 2.4 GHz channels 11 to 26, so Status 1 rejects it
            // and the next read still shows 15.
            Assert.Equal(1, (await ZbGatewayData.ChangeChannelAsync(gw, 30)).changeChannelResponData.Status);
            Assert.Equal(15, (await ZbGatewayData.GetChannelAsync(gw)).Channel);

            // Power 10 is accepted with Status 0 and is read back unchanged.
            var power = (await ZbGatewayData.GwSetPowerAsync(gw, 10)).setPoweResponData;
            Assert.Equal((0, 10), (power.Status, power.Power));
            Assert.Equal(10, (await ZbGatewayData.GetPowerAsync(gw)).Power);
        }

        [Fact]
        public async Task MacAddressIsReadAsText()
        {
            Assert.Equal("00158D00000000FF", (await ZbGatewayData.ReadMacAsync(StandIn.Gateway)).MacAddr);
        }

        [Fact]
        public async Task InstallCodeIsSentAndCheckedByTheGateway()
        {
            ZbGateway gw = StandIn.Gateway;
            // The longer install code is accepted with Status 0 and the shorter one is rejected
            // with Status 1, for the same device address.
            Assert.Equal(0, (await ZbGatewayData.InstallCodeAsync(gw, "83FED3407A939723A5C639B26916D505C3B5", "00158D0000001234")).Status);
            Assert.Equal(1, (await ZbGatewayData.InstallCodeAsync(gw, "83FED3407A93", "00158D0000001234")).Status);
        }

        [Fact]
        public void PassthroughDataIsReadBack()
        {
            ZbGateway gw = StandIn.Gateway;
            ZbGatewayData.ClientDataPassthrough(gw, LightAddr, 1, "A1B2C3");
            // The echoed payload is read through GetSceneNewIdAsync's passData; .Result blocks
            // inside the lambda, which issues a fresh request on each check.
            Assert.True(StandIn.WaitFor(() => ZbGatewayData.GetSceneNewIdAsync(gw, 1).Result.passData == "A1B2C3"));
        }

        [Fact]
        public async Task PrivateDataIsSetThenGot()
        {
            ZbGateway gw = StandIn.Gateway;
            // Command 5 with a payload stores it; the same command with an empty payload reads it
            // back, so "0102" returns.
            var set = (await ZbGatewayData.SetOrGetAllDataAsync(gw, 5, "0102")).setOrGetData;
            Assert.Equal((5, "0102"), (set.commandID, set.payload));
            Assert.Equal("0102", (await ZbGatewayData.SetOrGetAllDataAsync(gw, 5, "")).setOrGetData.payload);
        }

        [Fact]
        public async Task SendDataToGatewayCommandsReachTheGateway()
        {
            ZbGateway gw = StandIn.Gateway;
            var topics = new ConcurrentQueue<string>();
            // Topics start with the gateway id and a slash; cutting through the first slash leaves
            // names such as "ZbGw/GetChannel_Respon" to compare.
            Action<string, string> listener = (topic, message) => topics.Enqueue(topic.Substring(topic.IndexOf('/') + 1));
            gw.Actions += listener;
            SendDataToGateway.GetZbGwVersion(gw);
            SendDataToGateway.GetZbGwInfo(gw);
            SendDataToGateway.GetDeviceInfo(gw);
            SendDataToGateway.GetAllDeviceInfo(gw);
            SendDataToGateway.ZbGwInstallCode(gw, "83FED3407A939723A5C639B26916D505C3B5", "00158D0000001234");
            SendDataToGateway.ZbGwGetChannel(gw);
            SendDataToGateway.ZbGwChangeChannel(gw, 25);
            SendDataToGateway.ZbGwGetPower(gw);
            SendDataToGateway.ZbGwSetPower(gw, 9);
            SendDataToGateway.ZbGwGetPanId(gw);
            SendDataToGateway.ZbGwGetMac(gw);
            SendDataToGateway.ZbGwSetOrGetData(gw, 6, "0A");
            // GetZbGwVersion, GetZbGwInfo and the ZbGw commands each expect their own reply topic;
            // both device-info requests are answered on DeviceInfoRespon.
            var expected = new[] { "GetZbGwVersionRespon", "GetZbGwInfo_Respon", "DeviceInfoRespon", "ZbGw/InstallCode_Respon", "ZbGw/GetChannel_Respon",
                "ZbGw/ChangeChannel_Respon", "ZbGw/GetPower_Respon", "ZbGw/SetPower_Respon", "ZbGw/GetPanId_Respon", "ZbGw/GetMac_Respon", "ZbGw/SetOrGetData_Respon" };
            // The count of 14 DeviceInfoRespon topics is twice the seven devices, since both
            // GetDeviceInfo and GetAllDeviceInfo were sent.
            bool all = StandIn.WaitFor(() => expected.All(topics.Contains) && topics.Count(obj => obj == "DeviceInfoRespon") == 14);
            // The listener is removed before asserting, and the failure message lists the topics
            // that did arrive.
            gw.Actions -= listener;
            Assert.True(all, string.Join(", ", topics));
            // The channel change to 25, sent without awaiting, has taken effect by the time its
            // reply is seen.
            Assert.Equal(25, (await ZbGatewayData.GetChannelAsync(gw)).Channel);
        }
    }
}
