// Part of the gateway stand-in (see Program.cs): its logic rules (Logic/...).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        class LogicEntry
        {
            public int Id, IsEnable, Relationship;
            public string Name;
            public List<JObject> Conditions = new List<JObject>();
            public List<JObject> Actions = new List<JObject>();
        }

        readonly SortedDictionary<int, LogicEntry> logics = new SortedDictionary<int, LogicEntry>();

        void LogicError(int error)
        {
            Publish("Logic/Error_Respon", new JObject { { "Data_ID", ++dataId }, { "Data", new JObject { { "Error", error } } } });
        }

        JObject LogicInfo(LogicEntry logic) => new JObject
        {
            { "LogicId", logic.Id }, { "Result", 0 }, { "IsEnable", logic.IsEnable }, { "LogicName", logic.Name }, { "Relationship", logic.Relationship },
            { "Conditions", new JArray(logic.Conditions) }, { "Actions", new JArray(logic.Actions) }
        };

        void AnswerLogic(string topic, JObject request, JObject data)
        {
            if (topic == "Logic/GetLogicList")
            {
                var list = logics.Values.Select(obj => new JObject { { "LogicId", obj.Id }, { "LogicName", obj.Name }, { "IsEnable", obj.IsEnable }, { "Relationship", obj.Relationship } });
                Reply("Logic/GetLogicList_Respon", new JObject { { "LogicList", new JArray(list) } });
                return;
            }
            int logicId = data.Value<int>("LogicId");
            if (topic == "logic/AddLogic" && logicId == 0)
            {
                logicId = logics.Keys.LastOrDefault() + 1;
                logics.Add(logicId, new LogicEntry { Id = logicId });
            }
            if (!logics.TryGetValue(logicId, out var logic))
            {
                LogicError(3);
                return;
            }
            var condition = logic.Conditions.Find(obj => obj.Value<int>("ConditionId") == data.Value<int>("ConditionId"));
            var reply = (JObject)data.DeepClone();
            reply["LogicId"] = logicId;
            switch (topic)
            {
                case "logic/AddLogic":
                    logic.Conditions.Clear();
                    foreach (JObject added in data["Conditions"] ?? new JArray())
                    {
                        ChangeCondition(logic, added);
                    }
                    logic.Actions = (data["Actions"] ?? new JArray()).Select(obj => (JObject)obj).ToList();
                    Revise(logic, data);
                    Reply("Logic/AddLogic_Respon", LogicInfo(logic));
                    foreach (var timing in logic.Conditions)
                    {
                        TimingWillArrive(logic, timing);
                    }
                    break;
                case "Logic/ReviseAttribute":
                    Revise(logic, data);
                    Reply("Logic/ReviseAttribute_Respon", new JObject
                    {
                        { "LogicId", logic.Id }, { "Result", 0 }, { "IsEnable", logic.IsEnable }, { "LogicName", logic.Name }, { "Relationship", logic.Relationship }
                    });
                    break;
                case "Logic/GetLogicInfo":
                    Reply("Logic/GetLogicInfo_Respon", LogicInfo(logic));
                    break;
                case "Logic/ChangeCondition":
                    var changed = ChangeCondition(logic, data);
                    reply.Merge(changed);
                    Reply("Logic/ChangeCondition_Respon", reply);
                    TimingWillArrive(logic, changed);
                    break;
                case "Logic/SetCondition":
                    // Operation 1 deletes the condition, 2 makes it valid, 3 invalid.
                    int operation = data.Value<int>("Operation");
                    if (condition != null && operation == 1)
                    {
                        logic.Conditions.Remove(condition);
                    }
                    else if (condition != null)
                    {
                        condition["IsValid"] = operation == 2 ? 1 : 0;
                    }
                    reply["Result"] = condition != null ? 0 : 1;
                    Reply("Logic/SetCondition_Respon", reply);
                    break;
                case "Logic/ChangeAction":
                    // A device action names a device in the network, a condition link a condition of this
                    // logic, a logic link another logic; it replaces the action with the same target.
                    var action = (JObject)data.DeepClone();
                    action.Remove("LogicId");
                    bool valid = action.Value<int>("LinkType") == 0 ? devices.Exists(obj => obj.Joined && obj.Addr == action.Value<string>("DeviceAddr") && obj.Epoint == action.Value<int>("Epoint"))
                        : action.Value<int>("LinkType") == 1 ? logic.Conditions.Exists(obj => obj.Value<string>("ConditionId") == action.Value<string>("DeviceAddr"))
                        : logics.ContainsKey(action.Value<int>("DeviceAddr"));
                    if (valid)
                    {
                        logic.Actions.RemoveAll(obj => SameAction(obj, action.Value<int>("LinkType"), action));
                        logic.Actions.Add(action);
                    }
                    reply["Result"] = valid ? 0 : 1;
                    Reply("Logic/ChangeAction_Respon", reply);
                    break;
                case "Logic/DelAction":
                    reply["Result"] = logic.Actions.RemoveAll(obj => SameAction(obj, data.Value<int>("Type"), data)) > 0 ? 0 : 1;
                    Reply("Logic/DelAction_Respon", reply);
                    break;
                case "Logic/DelLogic":
                    logics.Remove(logicId);
                    Reply("Logic/DelLogic_Respon", new JObject { { "LogicId", logicId }, { "Result", 0 } });
                    break;
                case "Logic/TimingWillArrive":
                    if (request.Value<int>("Command") == 2011)
                    {
                        reply["Result"] = condition != null ? 0 : 1;
                        reply["TriggerTime"] = condition?.Value<int>("Datetime") ?? 0;
                        Reply("Logic/TimeDelayTrigger_Respon", reply);
                    }
                    break;
                case "Logic/TestActions":
                    Reply("Logic/TestActions_Respon", new JObject { { "LogicId", logicId } });
                    foreach (var run in logic.Actions)
                    {
                        var device = devices.Find(obj => obj.Joined && obj.Addr == run.Value<string>("DeviceAddr") && obj.Epoint == run.Value<int>("Epoint"));
                        if (run.Value<int>("LinkType") == 0 && device != null)
                        {
                            RunTasks(device, run["TaskList"]);
                        }
                        else if (run.Value<int>("LinkType") == 2 && logics.TryGetValue(run.Value<int>("DeviceAddr"), out var linked))
                        {
                            linked.IsEnable = run.Value<int>("EnableLogic");
                        }
                    }
                    Reply("Logic/Execute_Respon", new JObject { { "LogicId", logicId } });
                    break;
            }
        }

        static void Revise(LogicEntry logic, JObject data)
        {
            logic.Name = data.Value<string>("LogicName");
            logic.IsEnable = data.Value<int>("IsEnable");
            logic.Relationship = data.Value<int>("Relationship");
        }

        /// <summary>Adds a condition, with a new ConditionId where it has none, or replaces the one with its id.</summary>
        static JObject ChangeCondition(LogicEntry logic, JObject data)
        {
            var condition = (JObject)data.DeepClone();
            condition.Remove("LogicId");
            if (condition.Value<int>("ConditionId") == 0)
            {
                condition["ConditionId"] = logic.Conditions.Select(obj => obj.Value<int>("ConditionId")).DefaultIfEmpty().Max() + 1;
            }
            logic.Conditions.RemoveAll(obj => obj.Value<int>("ConditionId") == condition.Value<int>("ConditionId"));
            logic.Conditions.Add(condition);
            return condition;
        }

        /// <summary>Device actions are one device endpoint; condition and logic links their target id.</summary>
        static bool SameAction(JObject action, int linkType, JObject other) => action.Value<int>("LinkType") == linkType
            && action.Value<string>("DeviceAddr") == other.Value<string>("DeviceAddr") && (linkType != 0 || action.Value<int>("Epoint") == other.Value<int>("Epoint"));

        /// <summary>A time condition with a reminder tells when it will trigger.</summary>
        void TimingWillArrive(LogicEntry logic, JObject condition)
        {
            if (condition.Value<int>("Type") == 0 && condition.Value<int>("RemindTime") > 0)
            {
                var timing = (JObject)condition.DeepClone();
                timing["LogicId"] = logic.Id;
                timing["TriggerTime"] = condition.Value<int>("Datetime");
                Reply("Logic/TimingWillArrive", timing);
            }
        }
    }
}
