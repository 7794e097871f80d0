// Part of the gateway stand-in (see Program.cs): the key panel buttons' bindings (renvetoButton/...).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        /// <summary>What one button mode of one button endpoint does, and the devices or scenes it drives.</summary>
        class ButtonBinding
        {
            public Device Button;
            public int ButtonEpoint, ButtonMode, ButtonType, BindClusterId, BindCmdId;
            public string BindName = "";
            public JArray ParameterList = new JArray();
            public readonly List<JObject> ButtonList = new List<JObject>();
        }

        readonly List<ButtonBinding> buttonBindings = new List<ButtonBinding>();

        /// <summary>Button endpoints whose bindings are locked against change.</summary>
        readonly HashSet<(Device, int)> lockedButtons = new HashSet<(Device, int)>();

        void AnswerButton(string topic, JObject request, JObject data)
        {
            if (topic == "renvetoButton/BindInfo")
            {
                for (int i = 0; i < buttonBindings.Count; i++)
                {
                    var binding = buttonBindings[i];
                    Reply(topic, new JObject
                    {
                        { "BindSum", buttonBindings.Count }, { "BindNum", i + 1 }, { "BindName", binding.BindName }, { "ButtonMacAddr", binding.Button.Addr },
                        { "ButtonEpoint", binding.ButtonEpoint }, { "ButtonMode", binding.ButtonMode }, { "ButtonType", binding.ButtonType },
                        { "BindClusterId", binding.BindClusterId }, { "BindCmdId", binding.BindCmdId }, { "ParameterList", binding.ParameterList },
                        { "ButtonList", new JArray(binding.ButtonList) }
                    });
                }
                if (buttonBindings.Count == 0)
                {
                    Reply(topic, new JObject { { "BindSum", 0 } });
                }
                return;
            }
            if (topic == "renvetoButton/BindRename")
            {
                var renamed = buttonBindings.Find(obj => obj.Button.Addr == data.Value<string>("ButtonMacAddr") && obj.ButtonEpoint == data.Value<int>("ButtonEpoint") && obj.ButtonMode == data.Value<int>("ButtonMode"));
                if (renamed != null)
                {
                    renamed.BindName = data.Value<string>("BindName");
                }
                data["Result"] = renamed != null ? 0 : 1;
                Reply(topic, data);
                return;
            }
            var button = FindDevice(request);
            if (button == null)
            {
                return;
            }
            int buttonEpoint = data.Value<int>("ButtonEpoint");
            int buttonMode = data.Value<int>("ButtonMode");
            bool locked = lockedButtons.Contains((button, buttonEpoint));
            var bound = buttonBindings.Find(obj => obj.Button == button && obj.ButtonEpoint == buttonEpoint && obj.ButtonMode == buttonMode);
            switch (topic)
            {
                case "renvetoButton/GetInfo":
                    int endpoint = data.Value<int>("Endpoint");
                    var info = buttonBindings.FindLast(obj => obj.Button == button && obj.ButtonEpoint == endpoint) ?? new ButtonBinding();
                    Reply("renvetoButton/GetInfo_Respon", new JObject
                    {
                        { "ButtonMode", info.ButtonMode }, { "PhyFunction", 1 }, { "Endpoint", endpoint }, { "ButtonType", info.ButtonType }, { "Function", info.BindClusterId }
                    }, button);
                    break;
                case "renvetoButton/Lock":
                    if (data.Value<int>("IsLock") == 1)
                    {
                        lockedButtons.Add((button, data.Value<int>("Endpoint")));
                    }
                    else
                    {
                        lockedButtons.Remove((button, data.Value<int>("Endpoint")));
                    }
                    break;
                case "renvetoButton/SetBindAttribute":
                    if (!locked)
                    {
                        bound = Bind(bound, button, data);
                        bound.BindName = data.Value<string>("BindName");
                        bound.BindClusterId = data.Value<int>("BindClusterId");
                        bound.BindCmdId = data.Value<int>("BindCmdId");
                        bound.ParameterList = data["ParameterList"] as JArray ?? new JArray();
                    }
                    Reply("renvetoButton/SetBindAttribute_Respon", new JObject
                    {
                        { "ButtonEpoint", buttonEpoint }, { "ButtonMode", buttonMode }, { "ButtonType", data.Value<int>("ButtonType") },
                        { "BindName", data.Value<string>("BindName") }, { "Result", locked ? 1 : 0 }
                    });
                    break;
                case "renvetoButton/SetBind":
                    bound = locked ? null : Bind(bound, button, data);
                    var results = data["BindList"].Select(obj => BindTarget(bound, (JObject)obj, true)).ToList();
                    Reply("renvetoButton/SetBind_Respon", new JObject
                    {
                        { "ButtonEpoint", buttonEpoint }, { "ButtonMode", buttonMode }, { "ButtonType", data.Value<int>("ButtonType") },
                        { "Status", results.All(obj => obj.Value<int>("Result") == 0) ? 0 : 1 }, { "BindList", new JArray(results) }
                    });
                    foreach (var result in results)
                    {
                        result.Merge(new JObject { { "ButtonEpoint", buttonEpoint }, { "ButtonMode", buttonMode } });
                        Reply("renvetoButton/BindResult", result);
                    }
                    break;
                case "renvetoButton/RemoveBind":
                    var removed = data["RemoveBindList"].Select(obj => BindTarget(locked ? null : bound, (JObject)obj, false)).ToList();
                    Reply("renvetoButton/RemoveBind_Respon", new JObject
                    {
                        { "Status", removed.All(obj => obj.Value<int>("Result") == 0) ? 0 : 1 }, { "ButtonEpoint", buttonEpoint }, { "ButtonMode", buttonMode },
                        { "ButtonType", data.Value<int>("ButtonType") }, { "RemoveBindList", new JArray(removed) }
                    });
                    foreach (var result in removed)
                    {
                        result.Merge(new JObject { { "ButtonEpoint", buttonEpoint }, { "ButtonMode", buttonMode }, { "ButtonType", data.Value<int>("ButtonType") } });
                        Reply("renvetoButton/RemoveBindResult", result);
                    }
                    break;
                case "renvetoButton/DelButtonFunction":
                    var deleted = new JObject { { "ButtonEpoint", buttonEpoint }, { "ButtonMode", buttonMode }, { "Result", !locked && buttonBindings.Remove(bound) ? 0 : 1 } };
                    Reply("renvetoButton/DelButtonFunction_Respon", deleted);
                    Reply("renvetoButton/DelButtonFunctionResult", deleted);
                    break;
            }
        }

        /// <summary>The binding a request sets, made if new; the last one set comes last.</summary>
        ButtonBinding Bind(ButtonBinding binding, Device button, JObject data)
        {
            binding = binding ?? new ButtonBinding { Button = button, ButtonEpoint = data.Value<int>("ButtonEpoint"), ButtonMode = data.Value<int>("ButtonMode") };
            binding.ButtonType = data.Value<int>("ButtonType");
            buttonBindings.Remove(binding);
            buttonBindings.Add(binding);
            return binding;
        }

        /// <summary>
        /// Adds a device or scene to a binding, or takes it out; the entry comes back with its Result:
        /// 0 done, 1 not (no binding, or no such device or scene in it).
        /// </summary>
        JObject BindTarget(ButtonBinding binding, JObject entry, bool add)
        {
            var result = (JObject)entry.DeepClone();
            bool scene = entry["BindScenesId"] != null;
            var device = devices.Find(obj => obj.Joined && obj.Addr == entry.Value<string>("BindMacAddr") && obj.Epoint == entry.Value<int>("BindEpoint"));
            var existing = binding?.ButtonList.Find(obj => scene ? obj.Value<int>("BindScenesId") == entry.Value<int>("BindScenesId")
                : obj.Value<string>("BindMacAddr") == entry.Value<string>("BindMacAddr") && obj.Value<int>("BindEpoint") == entry.Value<int>("BindEpoint"));
            bool done = binding != null && (add ? existing == null && (scene ? scenes.ContainsKey(entry.Value<int>("BindScenesId")) : device != null) : existing != null);
            if (done && add)
            {
                result["ESName"] = scene ? scenes[entry.Value<int>("BindScenesId")].Name : device.Name;
                binding.ButtonList.Add(result);
            }
            else if (done)
            {
                binding.ButtonList.Remove(existing);
            }
            result = (JObject)result.DeepClone();
            result["Result"] = done ? 0 : 1;
            return result;
        }
    }
}
