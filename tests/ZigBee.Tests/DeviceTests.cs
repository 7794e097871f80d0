/*
 * Drives the device classes against the gateway that StandIn gives access to: each test gets a
 * device from StandIn.Device, sends it a command or a request, and checks the result. Awaited
 * calls are checked on the reply object they return. Void commands and reads are checked later
 * through StandIn.WaitFor or StandIn.ReadReport, because their effect only shows up after the call
 * returns. Tests that take a device out of the network call StandIn.Rejoin, and tests that add to
 * the gateway's shared lists remove the additions again.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZigBee.Common;
using ZigBee.Device;

namespace ZigBee.Tests
{
    public class CommonDeviceTests
    {
        [Fact]
        public async Task RenameKeepsTheConfirmedNameAndAMissingDeviceGivesError3()
        {
            var light = StandIn.Device<ColorDimmableLight>();
            var renamed = await light.RenameDeviceNameAsync(light.DeviceAddr, light.DeviceEpoint, "Lamp");
            Assert.Equal(0, renamed.deviceRenameData.Result);
            Assert.Equal("Lamp", renamed.deviceRenameData.DeviceName);
            Assert.Equal("Lamp", light.DeviceName);
            // An address that no device has gives a reply with no rename data and only the error
            // message.
            var missing = await light.RenameDeviceNameAsync("0000000000000000", 1, "Lamp");
            Assert.Null(missing.deviceRenameData);
            Assert.Equal("操作设备 / 组 / 场景不存在", missing.errorMessageBase);
            // Puts the name back, so the light does not keep Lamp for the tests that use it after
            // this one.
            await light.RenameDeviceNameAsync(light.DeviceAddr, light.DeviceEpoint, "Light");
            var unanswered = new ColorDimmableLight { CurrentGateWayId = "Silent", DeviceAddr = light.DeviceAddr, DeviceEpoint = 1 };
            // Nothing answers for the Silent gateway, so the call ends with the timeout message,
            // which is compared including its leading space.
            Assert.Equal(" 回复超时，请重新操作", (await StandIn.Unanswered(() => unanswered.RenameDeviceNameAsync(light.DeviceAddr, 1, "Lamp"))).errorMessageBase);
        }

        [Fact]
        public void FactoryResetTakesTheDeviceOutOfTheNetwork()
        {
            var dimmer = StandIn.Device<Switch>();
            // The call is not awaited; the reset only shows when the status record for the address
            // reports error 3.
            dimmer.ResetDeviceFactoryAsync(dimmer.DeviceAddr, dimmer.DeviceEpoint);
            Assert.True(StandIn.WaitFor(() => ZbGatewayData.GetStatusRecordAsync(StandIn.Gateway, dimmer.DeviceAddr, 1).Result.errorResponData?.Error == 3));
            StandIn.Rejoin(dimmer.DeviceAddr);
        }

        [Fact]
        public async Task DeleteDeviceRepliesWithTheDevicesRemoved()
        {
            var ias = StandIn.Device<IASZone>();
            var data = new CommonDevice.RemoveDeviceData { CompelClear = 1 };
            data.DeviceAddrList.Add(new CommonDevice.RemoveDeviceListInfo { MacAddr = ias.DeviceAddr });
            var removed = (await ias.DeleteDeviceAsync(data)).removeDeviceResponseData;
            Assert.True(StandIn.WaitFor(() => !StandIn.Gateway.DeviceList.Any(obj => obj.DeviceAddr == ias.DeviceAddr)));
            // Rejoin comes before the asserts on the reply, so a mismatch there still leaves the
            // device back in the network.
            StandIn.Rejoin(ias.DeviceAddr);
            Assert.Equal(0, removed.Result);
            var device = Assert.Single(removed.DeviceList);
            Assert.Equal((0x0402, ias.DeviceAddr, 1), (device.Device_ID, device.MacAddr, device.Epoint));
        }

        [Fact]
        public async Task IdentifyTimeIsSetOnTheDevice()
        {
            var light = StandIn.Device<ColorDimmableLight>();
            light.IdentifyControl(light.DeviceAddr, light.DeviceEpoint, 5);
            var report = await light.ReadAttriAsync(Cluster_ID.Identify, AttriButeId.Switch);
            Assert.Equal(5, report.deviceStatusReportData.AttriBute.Single().AttriButeData);
        }

        [Fact]
        public async Task ReadAttriAsyncReturnsTheReportAndUpdatesTheDeviceAndListeners()
        {
            var thermostat = StandIn.Device<ThermostatObj>();
            var sensor = StandIn.Device<TemperatureSensor>();
            using var listener = new StatusListener();
            var report = await thermostat.ReadAttriAsync(Cluster_ID.Thermostat, AttriButeId.LocalTemperature);
            // The thermostat gets the raw 2350 in the report but keeps 23 as LocalThermostat,
            // while the sensor below stores its raw -4000 unchanged in SensorInfoList.
            Assert.Equal(2350, report.deviceStatusReportData.AttriBute.Single().AttriButeData);
            Assert.Equal(23, thermostat.LocalThermostat);
            Assert.Contains(thermostat, listener.Devices);

            report = await sensor.ReadAttriAsync(Cluster_ID.TemperatureMeasurement, AttriButeId.MinMeasuredValue);
            Assert.Equal(-4000, report.deviceStatusReportData.AttriBute.Single().AttriButeData);
            Assert.Equal(-4000, StandIn.Gateway.SensorInfoList.Single(obj => obj.DeviceAddr == sensor.DeviceAddr).MinTemperature);
            Assert.Contains(listener.Devices, obj => obj is TemperatureSensor && obj.DeviceAddr == sensor.DeviceAddr);
        }

        [Fact]
        public async Task AReportUpdatesTheDeviceAtItsAddressNotAnotherOfItsType()
        {
            var light = StandIn.Device<ColorDimmableLight>();
            // The second light has the same DeviceID and is placed first in DeviceList, so an
            // update that looked the device up by type alone would land on it instead of on the
            // light at its own address.
            var other = new ColorDimmableLight { DeviceID = light.DeviceID, DeviceAddr = "00158D00000000AA", DeviceEpoint = 1 };
            StandIn.Gateway.DeviceList.Insert(0, other);
            try
            {
                // -1 is not a value a report would give, so any change made by the reports below
                // is visible.
                light.Level = light.OnOffStatus = -1;
                var report = await light.ReadAttriAsync(Cluster_ID.LevelControl, AttriButeId.Switch);
                Assert.Equal(report.deviceStatusReportData.AttriBute.Single().AttriButeData, light.Level);
                light.ReadOnOffStatus();
                Assert.True(StandIn.WaitFor(() => light.OnOffStatus != -1));
                // The inserted light still has the int default 0 in both fields, which shows that
                // neither report reached it.
                Assert.Equal((0, 0), (other.Level, other.OnOffStatus));
            }
            finally
            {
                StandIn.Gateway.DeviceList.Remove(other);
            }
        }

        [Fact]
        public async Task SetWritableValueStoresTheValueOnlyInAClusterTheDeviceHas()
        {
            ZbGateway gw = StandIn.Gateway;
            var light = StandIn.Device<ColorDimmableLight>();
            // The write to cluster 8 is confirmed with status 1 and can be read back, while
            // cluster 0x402, which the light does not have, gives status 2.
            var written = (await light.SetWritableValueAsync(gw, 8, new CommonDevice.SetWritableValueData { AttributeId = 0x10, AttributeDataType = 0x21, AttributeData = 7 })).setWritableValueResponData;
            Assert.Equal((8, 1, 0x10), (written.Cluster, written.Status, written.AttributeId));
            Assert.Equal(7, (await light.ReadAttriAsync(Cluster_ID.LevelControl, (AttriButeId)0x10)).deviceStatusReportData.AttriBute.Single().AttriButeData);
            Assert.Equal(2, (await light.SetWritableValueAsync(gw, 0x402, new CommonDevice.SetWritableValueData { AttributeId = 0 })).setWritableValueResponData.Status);
        }

        [Fact]
        public void SwitchControlSwitchesTheDevice()
        {
            var dimmer = StandIn.Device<Switch>();
            foreach (int command in new[] { 1, 0 })
            {
                dimmer.SwitchControl(command);
                dimmer.ReadOnOffStatus();
                Assert.True(StandIn.WaitFor(() => dimmer.AttriButeData == command));
            }
        }

        [Fact]
        public async Task ClusterAttributesAndCommandsAreListed()
        {
            ZbGateway gw = StandIn.Gateway;
            var light = StandIn.Device<ColorDimmableLight>();
            var attributes = (await light.ClusterOwnAttributesAsync(gw, 6)).clusterOwnAttributesResponData;
            Assert.Equal(6, attributes.Cluster);
            // Cluster 6 lists attribute 0 with type 0x10, and cluster 8 lists the commands 0 to 7
            // in order.
            Assert.Contains(attributes.AttributeList, obj => obj.AttributeId == 0 && obj.AttributeType == 0x10);
            var commands = (await light.ClusterOwnCommandAsync(gw, 8)).clusterOwnCommandResponData;
            Assert.Equal(Enumerable.Range(0, 8), commands.Command.Select(obj => obj.commandId));
        }
    }

    public class LightAndCurtainTests
    {
        [Fact]
        public void LightIsSwitchedAndItsStateReadBack()
        {
            var light = StandIn.Device<ColorDimmableLight>();
            foreach (int command in new[] { 1, 0 })
            {
                light.LightOpenOFFControl(command);
                light.ReadOnOffStatus();
                // ReadOnOffStatus returns nothing, so the state is checked through WaitFor until
                // the report has updated OnOffStatus.
                Assert.True(StandIn.WaitFor(() => light.OnOffStatus == command));
            }
        }

        [Fact]
        public void LevelThatIsSetStepsMovesAndStopsIsTheLevelRead()
        {
            var light = StandIn.Device<ColorDimmableLight>();
            light.SetLevel(100);
            light.ReadLevel();
            Assert.True(StandIn.WaitFor(() => light.Level == 100));
            // Step 0 raises the level by 50, so 100 becomes 150.
            light.StepLevel(0);
            light.ReadLevel();
            Assert.True(StandIn.WaitFor(() => light.Level == 150));
            // Moving with 1 lowers the level, so after 300 ms and a stop it reads below 150; the
            // second read 300 ms later must give the same value, which shows that the stop held.
            light.MoveLevel(1);
            Thread.Sleep(300);
            light.StopLevel();
            light.ReadLevel();
            Assert.True(StandIn.WaitFor(() => light.Level < 150));
            int stopped = light.Level;
            Thread.Sleep(300);
            light.ReadLevel();
            Thread.Sleep(300);
            Assert.Equal(stopped, light.Level);
        }

        [Fact]
        public void CurtainGoesUpAndDown()
        {
            var curtain = StandIn.Device<Rollershade>();
            // Command 1 drives the curtain to 100 percent and lift 210, command 2 leaves it at
            // that position, and command 0 brings it to 0 percent and lift 10.
            foreach (var (command, percent, lift) in new[] { (1, 100, 210), (2, 100, 210), (0, 0, 10) })
            {
                curtain.CurtainUpDownStopControl(command);
                curtain.ReadWcdCurrentPositionLiftPercentage();
                curtain.ReadWcdCurrentPositionLift();
                Assert.True(StandIn.WaitFor(() => curtain.WcdCurrentPositionLiftPercentage == percent && curtain.WcdCurrentPositionLift == lift));
            }
        }

        [Fact]
        public void RollershadePositionThatIsSetIsThePositionRead()
        {
            var curtain = StandIn.Device<Rollershade>();
            curtain.WcdGoToLiftPercentpage(40);
            curtain.ReadWcdCurrentPositionLiftPercentage();
            curtain.ReadWcdCurrentPositionLift();
            // With the lift limits 10 and 210 read at the end, 40 percent is 10 + 0.4 × 200 = 90,
            // and lift 60 is (60 − 10) / 200 = 25 percent.
            Assert.True(StandIn.WaitFor(() => curtain.WcdCurrentPositionLiftPercentage == 40 && curtain.WcdCurrentPositionLift == 90));
            curtain.WcdGoToLiftValue(60);
            curtain.ReadWcdCurrentPositionLiftPercentage();
            Assert.True(StandIn.WaitFor(() => curtain.WcdCurrentPositionLiftPercentage == 25));
            curtain.WcdGoToTiltPercentpage(50);
            Assert.Equal(50, StandIn.ReadReport(curtain, Cluster_ID.WindowCovering, 4));
            curtain.WcdGoToTiltValue(95);
            // Tilt value 95 is the closed tilt limit read below, so between the limits 5 and 95 it
            // comes out as 100 percent.
            Assert.Equal(100, StandIn.ReadReport(curtain, Cluster_ID.WindowCovering, 9));

            curtain.ReadWcdType();
            curtain.ReadWcdCurrentMode();
            curtain.ReadWcdInstalledOpenLimitLift();
            curtain.ReadWcdInstalledClosedLimitLift();
            curtain.ReadWcdInstalledOpenLimitTilt();
            curtain.ReadWcdInstalledClosedLimitTilt();
            Assert.True(StandIn.WaitFor(() => (curtain.WcdCurrentMode, curtain.WcdInstalledOpenLimitLift, curtain.WcdInstalledClosedLimitLift,
                curtain.WcdInstalledOpenLimitTilt, curtain.WcdInstalledClosedLimitTilt) == (8, 10, 210, 5, 95)));
        }
    }

    public class SensorTests
    {
        [Fact]
        public void TemperatureSensorReadsFillItsEntryInSensorInfoList()
        {
            var sensor = StandIn.Device<TemperatureSensor>();
            using var listener = new StatusListener();
            sensor.ReadTemperature();
            sensor.ReadMinMeasuredValue();
            sensor.ReadMaxMeasuredValue();
            sensor.ReadTolerance();
            Func<TemperatureSensor> entry = () => StandIn.Gateway.SensorInfoList.Find(obj => obj.DeviceAddr == sensor.DeviceAddr);
            // One set of temperature reads fills all eight values of the sensor's entry, the
            // humidity ones included, and all are kept as raw values.
            Assert.True(StandIn.WaitFor(() => entry() != null && (entry().CurentTemperature, entry().MinTemperature, entry().MaxTemperature, entry().TorleranceTemperature,
                entry().CurentHumidity, entry().MinHumidity, entry().MaxHumidity, entry().ToleranceHumidity) == (2150, -4000, 12500, 50, 4500, 100, 10000, 300)));
            Assert.Contains(listener.Devices, obj => obj.DeviceAddr == sensor.DeviceAddr);
        }

        [Fact]
        public void ThermostatReadsFillItsFields()
        {
            var thermostat = StandIn.Device<ThermostatObj>();
            thermostat.ReadThermostatCurrentMode();
            thermostat.ReadThermostatAttribute();
            Assert.True(StandIn.WaitFor(() => (thermostat.CurentFanControlMode, thermostat.LocalThermostat, thermostat.CurentCoolingSetpoint,
                thermostat.CurentHeatingSetpoint, thermostat.CurentSystemMode) == (5, 23, 26, 20, 4)));
            // Clearing two fields first shows that the single reads below fill them again on their
            // own, without the grouped reads above.
            thermostat.CurentSystemMode = 0;
            thermostat.LocalThermostat = 0;
            thermostat.ReadThermostatSystemMode();
            thermostat.ReadThermostatLocalTemperature();
            thermostat.ReadThermostatCoolingSetpoint();
            thermostat.ReadThermostatHeatingSetpoint();
            Assert.True(StandIn.WaitFor(() => (thermostat.CurentSystemMode, thermostat.LocalThermostat) == (4, 23)));
        }

        [Fact]
        public void IasZoneReadBringsAnIasInfoReport()
        {
            ZbGateway gw = StandIn.Gateway;
            var ias = StandIn.Device<IASZone>();
            ias.ReadAttri(Cluster_ID.IAS, AttriButeId.IAS);
            // The dictionary key is the device address plus an underscore and the endpoint, and
            // IASInfo refers to the very same object as that entry.
            Assert.True(StandIn.WaitFor(() => gw.sensorIasInfoList.ContainsKey(ias.DeviceAddr + "_1")));
            var info = gw.sensorIasInfoList[ias.DeviceAddr + "_1"];
            Assert.Equal((1, 1, 0), (info.ZoneStatus, info.Alarm1, info.Tamper));
            Assert.Same(info, gw.IASInfo);
        }
    }

    public class KeyTests
    {
        [Fact]
        public async Task KeyModeThatIsConfiguredIsReadBack()
        {
            var key = StandIn.Device<RenvetoKey>();
            Assert.Equal(1, (await key.ConfigureRenvetoKeyValueAsync(RenvetoKey.KeyMode.Level_Step_Up)).setWritableValueResponData.Status);
            // The extra argument is the read that ReadReport uses to get the key's setting back,
            // which shows the configured mode as 200.
            Assert.Equal(200, StandIn.ReadReport(key, Cluster_ID.Switch, (int)AttriButeId.RenvetoKey, key.ReadRenvetoKeyConfigureInfo));
        }

        [Fact]
        public async Task ABindThatIsAddedIsListedAndOneThatIsDeletedIsNot()
        {
            var key = StandIn.Device<RenvetoKey>();
            var light = StandIn.Device<ColorDimmableLight>();
            var controls = (await key.GetControlDeviceAsync()).getControlDeviceBindResponseData.DeviceObj;
            // Before any bind exists, the list of devices the key controls has the key itself but
            // not the light.
            Assert.Contains(controls, obj => obj.DeviceAddr == key.DeviceAddr);
            Assert.DoesNotContain(controls, obj => obj.DeviceAddr == light.DeviceAddr);

            Assert.Equal(1, (await key.AddDeviceBindAsync(6, light.DeviceAddr, 1)).addedDeviceBindResponseData.Status);
            var bind = Assert.Single((await key.GetBindListFromDatAsync()).getBindListResponseData.BindList);
            Assert.Equal((1, 6, 0x1001, 1), (bind.Control_Epoint, bind.Cluster_ID, bind.BeControlDeviceAddr, bind.BeControlDeviceEpoint));
            Assert.Equal(1, (await key.DelDeviceBindAsync(6, light.DeviceAddr, 1)).delDeviceBindResponseData.Status);
            Assert.Empty((await key.GetBindListFromDatAsync()).getBindListResponseData.BindList);
            // Deleting the same bind a second time gives status 2, since there is nothing left to
            // delete.
            Assert.Equal(2, (await key.DelDeviceBindAsync(6, light.DeviceAddr, 1)).delDeviceBindResponseData.Status);
        }
    }

    public class ButtonTests
    {
        /// <summary>
        /// Single throws unless the gateway has exactly one HDLbutton, so every test below works
        /// with that same button.
        /// </summary>
        static HDLbutton Button() => ZbGatewayData.GetAllGatewayDeviceInfoList().Result.OfType<HDLbutton>().Single();

        [Fact]
        public void ButtonBindingIsSetListedAndRenamed()
        {
            ZbGateway gw = StandIn.Gateway;
            var button = Button();
            string lightAddr = StandIn.Device<ColorDimmableLight>().DeviceAddr;
            var replies = new ConcurrentQueue<HDLbutton>();
            // Replies come in through the gateway's action callback, so they go into a
            // ConcurrentQueue that the test reads while more are still being added.
            gw.SetAction(obj => replies.Enqueue((HDLbutton)obj));

            button.SetBindAttributePublish(1, 2, "Hall", 6, 2);
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonSetBindAttributeData?.BindName == "Hall" && obj.renvetoButtonSetBindAttributeData.Result == 0)));
            button.SetBindPublish(new HDLbutton.BindListDeviceInfo { BindType = 0, BindMacAddr = lightAddr, BindEpoint = 1 }, 1, 2);
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonSetBindData?.Status == 0)
                && replies.Any(obj => obj.renvetoButtonBindResultData?.BindMacAddr == lightAddr && obj.renvetoButtonBindResultData.Result == 0)));

            // Only bindings with a mode other than 0 are kept in RenvetoButtonList, so the lookup
            // is by button address and mode 1.
            Func<HDLbutton> listed = () => gw.RenvetoButtonList.Find(obj => obj.renvetoButtonGetAllBindData.ButtonMacAddr == button.DeviceAddr && obj.renvetoButtonGetAllBindData.ButtonMode == 1);
            button.GetAllBindPublish();
            Assert.True(StandIn.WaitFor(() => listed() != null && listed().renvetoButtonGetAllBindData.ButtonList.Any(obj => obj.BindMacAddr == lightAddr)));
            Assert.Equal("Hall", listed().renvetoButtonGetAllBindData.BindName);
            Assert.Contains(replies, obj => obj.renvetoButtonGetAllBindData?.BindName == "Hall");

            button.BindRenamePublish(1, 2, "Porch");
            button.GetAllBindPublish();
            Assert.True(StandIn.WaitFor(() => listed().renvetoButtonGetAllBindData.BindName == "Porch"));

            // A binding without a mode is not listed, but still reaches the listener.
            button.SetBindAttributePublish(0, 2, "Idle", 6, 2);
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonSetBindAttributeData?.BindName == "Idle")));
            // Clearing the list first shows that the Idle reply reaches the listener without being
            // stored in the list.
            gw.RenvetoButtonList.Clear();
            button.GetAllBindPublish();
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonGetAllBindData?.BindName == "Idle")));
        }

        [Fact]
        public void ButtonInfoIsStoredAndALockedButtonRefusesChanges()
        {
            ZbGateway gw = StandIn.Gateway;
            var button = Button();
            var replies = new ConcurrentQueue<HDLbutton>();
            gw.SetAction(obj => replies.Enqueue((HDLbutton)obj));
            button.SetBindAttributePublish(3, 2, "Stairs", 8, 4);
            button.GetInfoPublish(gw, button.DeviceAddr, button.DeviceEpoint, 1);
            // Button information is stored under the address plus "_1", the endpoint asked for.
            Assert.True(StandIn.WaitFor(() => gw.renvetoButtonInfoList.ContainsKey(button.DeviceAddr + "_1")));
            var info = gw.renvetoButtonInfoList[button.DeviceAddr + "_1"].renvetoButtonGetInfoData;
            Assert.Equal((1, 3, 2), (info.Endpoint, info.ButtonMode, info.ButtonType));

            button.LockPublish(1, 1);
            button.SetBindAttributePublish(3, 2, "Locked", 8, 4);
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonSetBindAttributeData?.BindName == "Locked")));
            // While the button is locked, the Locked reply carries result 1; this relies on that
            // reply being the last one queued.
            Assert.Equal(1, replies.Last().renvetoButtonSetBindAttributeData.Result);
            button.LockPublish(1, 0);
            button.SetBindAttributePublish(3, 2, "Unlocked", 8, 4);
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonSetBindAttributeData?.BindName == "Unlocked" && obj.renvetoButtonSetBindAttributeData.Result == 0)));
        }

        [Fact]
        public async Task BindsAreRemovedAndTheButtonFunctionDeleted()
        {
            ZbGateway gw = StandIn.Gateway;
            var button = Button();
            string lightAddr = StandIn.Device<ColorDimmableLight>().DeviceAddr;
            var replies = new ConcurrentQueue<HDLbutton>();
            // The new scene id from GetSceneNewIdAsync is what the scene bind uses, and its reply
            // carries the scene name Away as ESName.
            int sceneId = (await Scene.GetSceneNewIdAsync("Away")).getSceneIdData.NewScenesId;
            gw.SetAction(obj => replies.Enqueue((HDLbutton)obj));
            button.SetBindPublish(new HDLbutton.BindListDeviceInfo { BindType = 0, BindMacAddr = lightAddr, BindEpoint = 1 }, 2, 1);
            button.SetSceneBindPublish(new HDLbutton.BindSceneInfo { BindType = 1, BindScenesId = sceneId }, 2, 1);
            Assert.True(StandIn.WaitFor(() => replies.Count(obj => obj.renvetoButtonBindResultData?.Result == 0) == 2));
            Assert.Contains(replies, obj => obj.renvetoButtonSetBindData?.BindList.SingleOrDefault()?.ESName == "Away");

            button.RemoveBindPublish(new HDLbutton.RemoveBindListInfo { BindType = 0, BindMacAddr = lightAddr, BindEpoint = 1 }, 2, 1);
            button.RemoveSceneBindPublish(new HDLbutton.RemoveSceneBindListInfo { BindType = 1, BindScenesId = sceneId }, 2, 1);
            Assert.True(StandIn.WaitFor(() => replies.Count(obj => obj.renvetoButtonRemoveBindData?.Status == 0) == 2
                && replies.Any(obj => obj.renvetoButtonRemoveBindResultData?.BindMacAddr == lightAddr && obj.renvetoButtonRemoveBindResultData.Result == 0)));
            // Removing the light's bind again gives status 1, since it was already removed.
            button.RemoveBindPublish(new HDLbutton.RemoveBindListInfo { BindType = 0, BindMacAddr = lightAddr, BindEpoint = 1 }, 2, 1);
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonRemoveBindData?.Status == 1)));

            button.DelButtonFunctionPublish(2);
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonDelButtonFunctionData?.Result == 0)
                && replies.Any(obj => obj.renvetoButtonDelButtonFunctionResultData?.Result == 0)));
            // Deleting the button function a second time gives result 1.
            button.DelButtonFunctionPublish(2);
            Assert.True(StandIn.WaitFor(() => replies.Any(obj => obj.renvetoButtonDelButtonFunctionData?.Result == 1)));
        }
    }

    public class SendDataToGatewayDeviceTests
    {
        [Fact]
        public void OnOffAndLevelCommandsChangeTheLight()
        {
            ZbGateway gw = StandIn.Gateway;
            var light = StandIn.Device<ColorDimmableLight>();
            string addr = light.DeviceAddr;
            SendDataToGateway.OpenCloseDevice(gw, light, 1);
            // StandIn.ReadReport gives back the value at once, so these static commands are
            // checked without WaitFor.
            Assert.Equal(1, StandIn.ReadReport(light, Cluster_ID.Switch, 0));
            SendDataToGateway.SwitchControll(gw, addr, 1, 0);
            Assert.Equal(0, StandIn.ReadReport(light, Cluster_ID.Switch, 0));
            SendDataToGateway.SetLevel(gw, addr, 1, 60);
            Assert.Equal(60, StandIn.ReadReport(light, Cluster_ID.LevelControl, 0));
            SendDataToGateway.StepLevel(gw, addr, 1, 0);
            // Step 0 raises the level by 50, so 60 becomes 110.
            Assert.Equal(110, StandIn.ReadReport(light, Cluster_ID.LevelControl, 0));
            SendDataToGateway.MoveLevel(gw, addr, 1, 0);
            Thread.Sleep(300);
            SendDataToGateway.StopLevel(gw, addr, 1);
            int stopped = StandIn.ReadReport(light, Cluster_ID.LevelControl, 0);
            // Moving with 0 raises the level above 110, and it must stay the same 300 ms after the
            // stop.
            Assert.InRange(stopped, 111, 254);
            Thread.Sleep(300);
            Assert.Equal(stopped, StandIn.ReadReport(light, Cluster_ID.LevelControl, 0));
        }

        [Fact]
        public void HueAndSaturationCommandsChangeTheLight()
        {
            ZbGateway gw = StandIn.Gateway;
            var light = StandIn.Device<ColorDimmableLight>();
            string addr = light.DeviceAddr;
            SendDataToGateway.SetHue(gw, addr, 1, 30);
            Assert.Equal(30, StandIn.ReadReport(light, Cluster_ID.ColorControl, 0));
            SendDataToGateway.StepHue(gw, addr, 1, 1);
            // Step 1 raises the hue by 50, from 30 to 80; moving with 3 then lowers it below 80,
            // and the call with 0 stops it there.
            Assert.Equal(80, StandIn.ReadReport(light, Cluster_ID.ColorControl, 0));
            SendDataToGateway.MoveHue(gw, addr, 1, 3);
            Thread.Sleep(300);
            SendDataToGateway.MoveHue(gw, addr, 1, 0);
            Assert.InRange(StandIn.ReadReport(light, Cluster_ID.ColorControl, 0), 0, 79);

            SendDataToGateway.setHueAndStaturation(gw, addr, 1, 100, 120);
            Assert.Equal((100, 120), (StandIn.ReadReport(light, Cluster_ID.ColorControl, 0), StandIn.ReadReport(light, Cluster_ID.ColorControl, 1)));
            SendDataToGateway.SetSaturation(gw, addr, 1, 50);
            Assert.Equal(50, StandIn.ReadReport(light, Cluster_ID.ColorControl, 1));
            SendDataToGateway.StepSaturation(gw, addr, 1, 1);
            // Step 1 raises the saturation by 50, from 50 to 100, and moving up with 1 takes it
            // above 100 before the call with 0 stops it.
            Assert.Equal(100, StandIn.ReadReport(light, Cluster_ID.ColorControl, 1));
            SendDataToGateway.MoveUpSaturation(gw, addr, 1, 1);
            Thread.Sleep(300);
            SendDataToGateway.MoveUpSaturation(gw, addr, 1, 0);
            Assert.InRange(StandIn.ReadReport(light, Cluster_ID.ColorControl, 1), 101, 254);
        }

        [Fact]
        public void CurtainAndWriteCommandsChangeTheDevices()
        {
            ZbGateway gw = StandIn.Gateway;
            var curtain = StandIn.Device<Rollershade>();
            var light = StandIn.Device<ColorDimmableLight>();
            SendDataToGateway.CurtainControll(gw, curtain.DeviceAddr, 1, 1);
            Assert.Equal(100, StandIn.ReadReport(curtain, Cluster_ID.WindowCovering, 8));
            // The value 200 written to attribute 0x11 of cluster 8 can be read back from the
            // light.
            SendDataToGateway.SetWritableValue(gw, light.DeviceAddr, 1, 8, 0x11, 0x20, 200);
            Assert.Equal(200, StandIn.ReadReport(light, Cluster_ID.LevelControl, 0x11));
        }
    }
}
