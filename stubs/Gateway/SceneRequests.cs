// Part of the gateway stand-in (see Program.cs): its scenes (Scene/...).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        class SceneEntry
        {
            public int Id;
            public string Name;
            public int IsOpen;
            /// <summary>Devices (Type 0) with their tasks, and scenes (Type 1) opened with this one.</summary>
            public readonly List<JObject> Members = new List<JObject>();
        }

        readonly SortedDictionary<int, SceneEntry> scenes = new SortedDictionary<int, SceneEntry>();

        void AnswerScene(string topic, JObject data)
        {
            if (topic == "Scene/GetNewId")
            {
                var created = new SceneEntry { Id = scenes.Keys.LastOrDefault() + 1, Name = data.Value<string>("ScenesName").TrimEnd('\0') };
                scenes.Add(created.Id, created);
                Reply("Scene/GetNewId_Respon", new JObject { { "NewScenesId", created.Id }, { "ScenesName", created.Name } });
                return;
            }
            if (topic == "Scene/GetAllInfo")
            {
                int number = 0;
                foreach (var listed in scenes.Values)
                {
                    Reply("Scene/GetAllInfo_Respon", new JObject
                    {
                        { "ScenesSum", scenes.Count }, { "ScenesNum", ++number }, { "ScenesId", listed.Id }, { "IsOpen", listed.IsOpen },
                        { "ScenesName", listed.Name }, { "DeviceSum", listed.Members.Count }, { "DeviceList", new JArray(listed.Members) }
                    });
                }
                return;
            }
            if (!scenes.TryGetValue(data.Value<int>("ScenesId"), out var scene))
            {
                Error(3);
                return;
            }
            switch (topic)
            {
                case "Scene/GetDeviceList":
                    Reply("Scene/GetDeviceList_Respon", new JObject
                    {
                        { "ScenesId", scene.Id }, { "IsOpen", scene.IsOpen }, { "DeviceSum", scene.Members.Count }, { "DeviceList", new JArray(scene.Members) }
                    });
                    break;
                case "Scene/AddMember":
                    // A member is a device in the network or another scene; adding it again replaces its tasks.
                    var member = Member(data);
                    var device = devices.Find(obj => obj.Joined && obj.Addr == member.Value<string>("DeviceAddr") && obj.Epoint == member.Value<int>("Epoint"));
                    bool added = member.Value<int>("Type") == 0 ? device != null : scenes.ContainsKey(member.Value<int>("ElseScenesId")) && member.Value<int>("ElseScenesId") != scene.Id;
                    if (added)
                    {
                        member["DeviceName"] = device?.Name ?? scenes[member.Value<int>("ElseScenesId")].Name;
                        scene.Members.RemoveAll(obj => SameMember(obj, member));
                        scene.Members.Add(member);
                    }
                    var addReply = (JObject)member.DeepClone();
                    addReply.Remove("TaskList");
                    addReply.Add("Result", added ? 1 : 0);
                    addReply.Add("ScenesId", scene.Id);
                    Reply("Scene/AddMember_Respon", addReply);
                    break;
                case "Scene/RemoveMember":
                    var removeList = new JArray();
                    foreach (JObject entry in data["DeviceList"])
                    {
                        var removing = Member(entry);
                        removing.Remove("TaskList");
                        removing.Remove("DeviceName");
                        removing.Add("RemoveResult", scene.Members.RemoveAll(obj => SameMember(obj, removing)) > 0 ? 1 : 0);
                        removeList.Add(removing);
                    }
                    int removedCount = removeList.Count(obj => obj.Value<int>("RemoveResult") == 1);
                    Reply("Scene/RemoveMember_Respon", new JObject
                    {
                        { "ScenesId", scene.Id }, { "Result", removedCount == removeList.Count ? 1 : removedCount == 0 ? 0 : 2 }, { "RemoveList", removeList }
                    });
                    break;
                case "Scene/Rename":
                    scene.Name = data.Value<string>("ScenesName");
                    Reply("Scene/Rename_Respon", new JObject { { "Result", 1 }, { "ScenesId", scene.Id }, { "ScenesName", scene.Name } });
                    break;
                case "Scene/Remove":
                    scenes.Remove(scene.Id);
                    Reply("Scene/Remove_Respon", new JObject { { "Result", 1 }, { "ScenesId", scene.Id } });
                    break;
                case "Scene/Open":
                    Open(scene, new HashSet<int>());
                    Reply("Scene/Open_Respon", new JObject { { "ScenesId", scene.Id }, { "Result", 1 } });
                    break;
            }
        }

        /// <summary>A scene member as the gateway lists it, from a request's member.</summary>
        static JObject Member(JObject entry) => new JObject
        {
            { "Type", entry.Value<int>("Type") }, { "ElseScenesId", entry.Value<int>("ElseScenesId") }, { "DeviceAddr", entry.Value<string>("DeviceAddr") },
            { "Epoint", entry.Value<int>("Epoint") }, { "DeviceName", "" }, { "TaskList", entry["TaskList"] ?? new JArray() }
        };

        static bool SameMember(JObject member, JObject other) => member.Value<int>("Type") == other.Value<int>("Type")
            && (member.Value<int>("Type") == 0 ? member.Value<string>("DeviceAddr") == other.Value<string>("DeviceAddr") && member.Value<int>("Epoint") == other.Value<int>("Epoint")
                : member.Value<int>("ElseScenesId") == other.Value<int>("ElseScenesId"));

        /// <summary>Applies the scene's device tasks and opens its member scenes, each scene once.</summary>
        void Open(SceneEntry scene, HashSet<int> opened)
        {
            if (!opened.Add(scene.Id))
            {
                return;
            }
            scene.IsOpen = 1;
            foreach (var member in scene.Members)
            {
                if (member.Value<int>("Type") != 0)
                {
                    if (scenes.TryGetValue(member.Value<int>("ElseScenesId"), out var other))
                    {
                        Open(other, opened);
                    }
                    continue;
                }
                var device = devices.Find(obj => obj.Joined && obj.Addr == member.Value<string>("DeviceAddr") && obj.Epoint == member.Value<int>("Epoint"));
                if (device != null)
                {
                    RunTasks(device, member["TaskList"]);
                }
            }
        }

        /// <summary>The tasks of a scene member or a logic action: TaskType 1 switches the device to Data1.</summary>
        static void RunTasks(Device device, JToken taskList)
        {
            foreach (var task in taskList ?? new JArray())
            {
                if (task.Value<int>("TaskType") == 1)
                {
                    device[6, 0] = task.Value<int>("Data1");
                }
            }
        }
    }
}
