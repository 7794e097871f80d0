/*
 * Drives scenes and logic rules end to end through the gateway from StandIn. SceneTests create,
 * fill, list, rename, open and delete scenes, checking both the awaited replies and the static
 * lists that the replies update (ZbGateway.AllSceneList, SceneDeviceList). LogicTests publish
 * logic commands without awaiting, then find each reply among the Logic objects a StatusListener
 * collects, and check that replies are also written to a file named Logic_<id>. Helpers at the top
 * of each class wrap the create-and-wait steps that the tests repeat.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZigBee.Common;
using ZigBee.Device;

namespace ZigBee.Tests
{
    public class SceneTests
    {
        public SceneTests()
        {
            // Reading StandIn.Gateway brings up the gateway before each test, since the Scene
            // calls take no gateway argument.
            _ = StandIn.Gateway;
        }

        static async Task<int> NewScene(string name)
        {
            // The reply carries only the new id; the scene counts as made once AllSceneList, which
            // is filled separately, contains it.
            int id = (await Scene.GetSceneNewIdAsync(name)).getSceneIdData.NewScenesId;
            Assert.True(StandIn.WaitFor(() => ZbGateway.AllSceneList.Any(obj => obj.ScenesId == id)));
            return id;
        }

        static Scene.AddSceneMemberData LightMember(int scenesId, int onOff)
        {
            // Type 0 marks a device member; task type 1 with Data1 sets the light's on/off state
            // on endpoint 1, where 1 switches it on, as the opening test shows.
            var member = new Scene.AddSceneMemberData { ScenesId = scenesId, Type = 0, DeviceAddr = StandIn.Device<ColorDimmableLight>().DeviceAddr, Epoint = 1 };
            member.TaskList.Add(new Scene.TaskListInfo { TaskType = 1, Data1 = onOff });
            return member;
        }

        [Fact]
        public async Task SceneIsMadeFilledListedRenamedAndDeleted()
        {
            int id = await NewScene("Evening");
            int other = await NewScene("Porch");
            Assert.Equal("Evening", ZbGateway.AllSceneList.Single(obj => obj.ScenesId == id).ScenesName);

            var device = (await Scene.AddSceneMemberAsync(LightMember(id, 1))).addSceneMemberResponseData;
            Assert.Equal((1, id, "Light"), (device.Result, device.ScenesId, device.DeviceName));
            // Type 1 adds another scene as a member through ElseScenesId, and the reply names it
            // by that scene's name in DeviceName.
            var scene = (await Scene.AddSceneMemberAsync(new Scene.AddSceneMemberData { ScenesId = id, Type = 1, ElseScenesId = other })).addSceneMemberResponseData;
            Assert.Equal((1, other, "Porch"), (scene.Result, scene.ElseScenesId, scene.DeviceName));

            // The second request goes out while the first still waits, so each sees both replies.
            var listing = Scene.GetSceneDeviceListAsync(id);
            await Task.Delay(5);
            // The later call must still get the reply for its own scene, even though the earlier
            // request is pending at the same time.
            Assert.Equal(other, (await Scene.GetSceneDeviceListAsync(other)).getSceneDeviceListInfo.ScenesId);
            var list = (await listing).getSceneDeviceListInfo;
            // The earlier call gets its own scene with both members, and SceneDeviceList holds one
            // entry for that scene with those two members.
            Assert.Equal((id, 2), (list.ScenesId, list.DeviceSum));
            Assert.Equal(2, ZbGateway.MainGateWay.SceneDeviceList.Single(obj => obj.ScenesId == id).DeviceList.Count);

            var renamed = (await Scene.RenameSceneAsync(id, "Night")).sceneRenameResponseData;
            Assert.Equal((1, "Night"), (renamed.Result, renamed.ScenesName));
            // The lambda reruns GetSceneAllInfoAsync on each check, until AllSceneList shows the
            // new name and both members.
            Assert.True(StandIn.WaitFor(() =>
            {
                Scene.GetSceneAllInfoAsync().Wait();
                return ZbGateway.AllSceneList.Any(obj => obj.ScenesId == id && obj.ScenesName == "Night" && obj.DeviceList.Count == 2);
            }));

            // Removing the scene member gives RemoveResult 1 for its one entry and leaves only the
            // light in a fresh listing.
            var remove = new Scene.SceneRemoveMemberData { ScenesId = id };
            remove.DeviceList.Add(new Scene.RemoveSceneDeviceListInfo { Type = 1, ElseScenesId = other });
            var removed = (await Scene.RemoveSceneMemberAsync(remove)).removeSceneMemberResponseData;
            Assert.Equal((1, 1), (removed.Result, removed.RemoveList.Single().RemoveResult));
            Assert.Single((await Scene.GetSceneDeviceListAsync(id)).getSceneDeviceListInfo.DeviceList);

            // For scenes, Result 1 means deleted (logic deletes use 0); the other scene is deleted
            // afterwards without checks.
            Assert.Equal(1, (await Scene.DeleteSceneAsync(id)).removeSceneData.Result);
            Assert.DoesNotContain(ZbGateway.AllSceneList, obj => obj.ScenesId == id);
            await Scene.DeleteSceneAsync(other);
        }

        [Fact]
        public async Task OpeningASceneAppliesItsMembersTasks()
        {
            var light = StandIn.Device<ColorDimmableLight>();
            int id = await NewScene("Lights on");
            await Scene.AddSceneMemberAsync(LightMember(id, 1));
            // The light is switched off and read back first, so a later status of 1 can only come
            // from opening the scene.
            light.LightOpenOFFControl(0);
            light.ReadOnOffStatus();
            Assert.True(StandIn.WaitFor(() => light.OnOffStatus == 0));

            var opened = (await Scene.ControlSceneAsync(id)).sceneOpenData;
            Assert.Equal((id, 1), (opened.ScenesId, opened.Result));
            light.ReadOnOffStatus();
            Assert.True(StandIn.WaitFor(() => light.OnOffStatus == 1));
            await Scene.DeleteSceneAsync(id);
        }

        [Fact]
        public async Task ASceneTheGatewayLacksGivesError3()
        {
            // Scene 9999 does not exist: the reply has no rename data, error 3 and its text;
            // through StandIn.Unanswered, the same call ends with the text used when no reply
            // comes.
            var renamed = await Scene.RenameSceneAsync(9999, "None");
            Assert.Null(renamed.sceneRenameResponseData);
            Assert.Equal((3, "操作设备 / 组 / 场景不存在"), (renamed.errorResponData.Error, renamed.errorMessageBase));
            Assert.Equal(" 回复超时，请重新操作", (await StandIn.Unanswered(() => Scene.RenameSceneAsync(9999, "None"))).errorMessageBase);
        }
    }

    public class LogicTests
    {
        /// <summary>
        /// Returns the first collected Logic that matches once one exists; matches that arrive
        /// later are ignored.
        /// </summary>
        static Logic Reply(StatusListener listener, Func<Logic, bool> match)
        {
            Assert.True(StandIn.WaitFor(() => listener.Logics.Any(match)));
            return listener.Logics.First(match);
        }

        /// <summary>Waits until the file Logic_&lt;id&gt; holds what the reply brought.</summary>
        static bool Saved(int id, Func<Logic, bool> match)
        {
            // The null check covers a read that returns no object before the file exists.
            return StandIn.WaitFor(() =>
            {
                var saved = Logic.GetLogicByFilePath("Logic_" + id);
                return saved != null && match(saved);
            });
        }

        /// <summary>A rule that switches the light on when the sensor reads above 30 degrees.</summary>
        static int AddLogic(StatusListener listener, string name)
        {
            // 0x402 is the ZigBee temperature measurement cluster, whose values are in hundredths
            // of a degree, so 3000 is 30 degrees; the action's task turns the light on.
            var logic = new Logic { setOrGetAddLogic = new Logic.SetOrGetAddLogicData { LogicName = name } };
            logic.setOrGetAddLogic.Conditions.Add(new Logic.DeviceConditionsInfo
            {
                Type = 1, MacAddr = StandIn.Device<TemperatureSensor>().DeviceAddr, Epoint = 1, Cluster_ID = 0x402, AttriButeData1 = 3000, Range = 1
            });
            var action = new Logic.ActionsInfo { LinkType = 0, DeviceAddr = StandIn.Device<ColorDimmableLight>().DeviceAddr, Epoint = 1 };
            action.TaskList.Add(new Logic.TaskListInfo { TaskType = 1, Data1 = 1 });
            logic.setOrGetAddLogic.Actions.Add(action);
            logic.AddLogicPublish();
            // The new id is taken from the add reply found by name, so rules added in one test
            // need different names.
            return Reply(listener, obj => obj.setOrGetAddLogic?.LogicName == name).setOrGetAddLogic.LogicId;
        }

        [Fact]
        public void AddedLogicIsSavedListedAndRead()
        {
            TempRoot.Use();
            using var listener = new StatusListener();
            int id = AddLogic(listener, "Hot");
            // The add reply both updates ZbGateway.LogicList and is saved under Logic_<id>.
            Assert.Contains(ZbGateway.LogicList, obj => obj.LogicId == id && obj.LogicName == "Hot");
            Assert.True(Saved(id, obj => obj.setOrGetAddLogic?.LogicName == "Hot"));

            // Clearing LogicList and then publishing a list request shows that the list is rebuilt
            // from the gateway's reply.
            ZbGateway.LogicList.Clear();
            new Logic().LogicListPublish();
            Assert.True(StandIn.WaitFor(() => ZbGateway.LogicList.Any(obj => obj.LogicId == id)));

            // Info replies are counted before and after one request, with 200 ms pauses on both
            // sides, so exactly one more reply shows the request was answered once.
            Func<Logic, bool> infoReply = obj => obj.getLogicInfo?.LogicId == id && obj.setOrGetAddLogic == null;
            Thread.Sleep(200);
            int replies = listener.Logics.Count(infoReply);
            new Logic().LogicInfoPublish(id);
            Assert.True(StandIn.WaitFor(() => listener.Logics.Count(infoReply) > replies));
            Thread.Sleep(200);
            Assert.Equal(replies + 1, listener.Logics.Count(infoReply));
            var info = listener.Logics.Last(infoReply).getLogicInfo;
            Assert.Equal("Hot", info.LogicName);
            // The stored condition comes back typed as DeviceConditionsInfo.
            Assert.IsType<Logic.DeviceConditionsInfo>(Assert.Single(info.Conditions));
            Assert.True(Saved(id, obj => obj.getLogicInfo?.LogicName == "Hot"));
        }

        [Fact]
        public void AttributesAndConditionsAreChanged()
        {
            TempRoot.Use();
            using var listener = new StatusListener();
            int id = AddLogic(listener, "Conditions");
            // IsEnable 0 disables the rule; the revise reply echoes the new name and the disabled
            // flag, and is saved.
            new Logic { setReviseAttribute = new Logic.SetReviseAttributeData { LogicId = id, LogicName = "Late", IsEnable = 0 } }.ReviseAttributePublish();
            Assert.Equal(0, Reply(listener, obj => obj.getReviseAttribute?.LogicName == "Late").getReviseAttribute.IsEnable);
            Assert.True(Saved(id, obj => obj.getReviseAttribute?.LogicName == "Late"));

            // Condition type 0 is a time condition at 1800; once it is added, a timing-will-arrive
            // message also reports 1800 as its TriggerTime.
            new Logic().LogicAddOrChangeConditionPublish(new Logic.SetLogicChangeConditionData
            {
                LogicId = id, Type = 0, conditionObj = new Logic.TimeConditionsInfo { Datetime = 1800, RemindTime = 5 }
            });
            int time = Reply(listener, obj => obj.getLogicChangeCondition?.LogicId == id && obj.getLogicChangeCondition.Type == 0).getLogicChangeCondition.ConditionId;
            Assert.Equal(1800, Reply(listener, obj => obj.getLogicTimingWillArrive?.ConditionId == time).getLogicTimingWillArrive.TriggerTime);
            new Logic().LogicAddOrChangeConditionPublish(new Logic.SetLogicChangeConditionData
            {
                LogicId = id, Type = 1, conditionObj = new Logic.DeviceConditionsInfo { MacAddr = StandIn.Device<TemperatureSensor>().DeviceAddr, Epoint = 1, Cluster_ID = 0x405, AttriButeData1 = 8000 }
            });
            int device = Reply(listener, obj => obj.getLogicChangeCondition?.LogicId == id && obj.getLogicChangeCondition.Type == 1).getLogicChangeCondition.ConditionId;
            // Each added condition gets its own ConditionId.
            Assert.NotEqual(time, device);

            // A delay trigger on the time condition reports the same TriggerTime of 1800.
            new Logic().LogicTimeDelayTriggerPublish(id, time);
            Assert.Equal(1800, Reply(listener, obj => obj.getLogicTimeDelayTrigger?.ConditionId == time).getLogicTimeDelayTrigger.TriggerTime);

            // The first call on the condition gives Result 0, and that reply is saved; repeating
            // the same call gives Result 1.
            new Logic().DelOrEnabledLogicConditionPublish(id, time);
            Assert.Equal(0, Reply(listener, obj => obj.getLogicCondition?.ConditionId == time).getLogicCondition.Result);
            Assert.True(Saved(id, obj => obj.getLogicCondition?.ConditionId == time));
            new Logic().DelOrEnabledLogicConditionPublish(id, time);
            Assert.True(StandIn.WaitFor(() => listener.Logics.Any(obj => obj.getLogicCondition?.Result == 1)));
        }

        [Fact]
        public void ActionsAreChangedDeletedAndRun()
        {
            TempRoot.Use();
            using var listener = new StatusListener();
            var light = StandIn.Device<ColorDimmableLight>();
            int id = AddLogic(listener, "Actions");
            int linked = AddLogic(listener, "Linked");
            var logic = new Logic();
            logic.LogicAddOrChangeConditionPublish(new Logic.SetLogicChangeConditionData { LogicId = id, Type = 0, conditionObj = new Logic.TimeConditionsInfo { Datetime = 600 } });
            int condition = Reply(listener, obj => obj.getLogicChangeCondition?.LogicId == id).getLogicChangeCondition.ConditionId;

            // One action is added per link type, and the wait expects the types to be 0, 1 and 2;
            // for the two link types, DeviceAddr carries the condition or logic id as text.
            var device = new Logic.SetLogicChangeActionData { LogicId = id, LinkType = (int)Logic.LinkType.ControlDevice, DeviceAddr = light.DeviceAddr, Epoint = 1 };
            device.TaskList.Add(new Logic.TaskListInfo { TaskType = 1, Data1 = 0 });
            logic.LogicChangeActionPublish(device);
            logic.LogicChangeActionPublish(new Logic.SetLogicChangeActionData { LogicId = id, LinkType = (int)Logic.LinkType.ConditionLink, DeviceAddr = condition.ToString(), Epoint = 1 });
            logic.LogicChangeActionPublish(new Logic.SetLogicChangeActionData { LogicId = id, LinkType = (int)Logic.LinkType.LogicLinkage, DeviceAddr = linked.ToString(), EnableLogic = 0 });
            Assert.True(StandIn.WaitFor(() => Enumerable.Range(0, 3).All(type => listener.Logics.Any(obj => obj.getLogicChangeAction?.LinkType == type && obj.getLogicChangeAction.Result == 0))));

            // The light is turned on first; running the rule must then switch it off through the
            // device action with Data1 0, after both a control reply and an execute reply arrive.
            light.LightOpenOFFControl(1);
            logic.ControlLogicPublish(id);
            Reply(listener, obj => obj.getControlLogic?.LogicId == id);
            Reply(listener, obj => obj.getLogicExecuteRespo?.LogicId == id);
            light.ReadOnOffStatus();
            Assert.True(StandIn.WaitFor(() => light.OnOffStatus == 0));

            // One action of each type is deleted; all three replies must give Result 0, and the
            // saved file ends up holding the type 2 delete reply.
            logic.LogicDelActionPublish(new Logic.SetLogicDelActionData { LogicId = id, Type = (int)Logic.LinkType.ControlDevice, DeviceAddr = light.DeviceAddr, Epoint = 1 });
            logic.LogicDelActionPublish(new Logic.SetLogicDelActionData { LogicId = id, Type = (int)Logic.LinkType.ConditionLink, DeviceAddr = condition.ToString() });
            logic.LogicDelActionPublish(new Logic.SetLogicDelActionData { LogicId = id, Type = (int)Logic.LinkType.LogicLinkage, DeviceAddr = linked.ToString() });
            Assert.True(StandIn.WaitFor(() => Enumerable.Range(0, 3).All(type => listener.Logics.Any(obj => obj.getLogicDelAction?.Type == type && obj.getLogicDelAction.Result == 0))));
            Assert.True(Saved(id, obj => obj.getLogicDelAction?.Type == 2));
        }

        [Fact]
        public void DeletedLogicLeavesTheListAndAnUnknownOneIsAnError()
        {
            TempRoot.Use();
            using var listener = new StatusListener();
            int id = AddLogic(listener, "Deleted");
            // Deleting gives Result 0, removes the rule from LogicList and is saved; asking for
            // its info afterwards gives error 3.
            new Logic().DelLogicPublish(id);
            Assert.Equal(0, Reply(listener, obj => obj.getLogicDelLogic?.LogicId == id).getLogicDelLogic.Result);
            Assert.DoesNotContain(ZbGateway.LogicList, obj => obj.LogicId == id);
            Assert.True(Saved(id, obj => obj.getLogicDelLogic?.LogicId == id));

            new Logic().LogicInfoPublish(id);
            Assert.Equal(3, Reply(listener, obj => obj.getLogicError != null).getLogicError.Error);
        }

        [Fact]
        public void SavedLogicIsReadBackAndABrokenFileGivesAnEmptyLogic()
        {
            string root = TempRoot.Use();
            // A saved Logic reads back field by field; a file with cut-off JSON still yields a
            // Logic object, only with GateWayId null.
            var logic = new Logic { GateWayId = "GW", getLogicDelLogic = new Logic.GetLogicDelLogicData { LogicId = 4 } };
            logic.SaveLogicObj("saved");
            var read = Logic.GetLogicByFilePath("saved");
            Assert.Equal(("GW", 4), (read.GateWayId, read.getLogicDelLogic.LogicId));
            File.WriteAllText(root + "broken", "{\"GateWayId\":");
            Assert.Null(Logic.GetLogicByFilePath("broken").GateWayId);
        }

        [Fact]
        public async Task SendDataToGatewaySceneAndLogicRequestsAreAnswered()
        {
            TempRoot.Use();
            using var listener = new StatusListener();
            ZbGateway gw = StandIn.Gateway;
            int id = AddLogic(listener, "Listed");
            // Also creates a scene, which is deleted at the end.
            int scenesId = (await Scene.GetSceneNewIdAsync("Listed")).getSceneIdData.NewScenesId;
            var topics = new ConcurrentQueue<string>();
            // The full topic is kept here, including the gateway id prefix that the gateway test
            // strips.
            Action<string, string> collect = (topic, message) => topics.Enqueue(topic);
            gw.Actions += collect;
            SendDataToGateway.SceneGetAllInfo(gw);
            Assert.True(StandIn.WaitFor(() => topics.Contains(gw.getGatewayBaseInfo.gwID + "/Scene/GetAllInfo_Respon")));
            gw.Actions -= collect;

            // LogicGetLogicList takes no gateway argument; clearing LogicList first shows that its
            // reply refills the list.
            ZbGateway.LogicList.Clear();
            SendDataToGateway.LogicGetLogicList();
            Assert.True(StandIn.WaitFor(() => ZbGateway.LogicList.Any(obj => obj.LogicId == id)));
            await Scene.DeleteSceneAsync(scenesId);
        }
    }
}
