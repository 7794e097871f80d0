/*
 * Builds and sends the gateway commands that create, query, change, run and delete linkage rules
 * (logics), and declares the JSON shapes used for their requests and replies. Each publish method
 * puts its arguments, or one of the stored request fields, into a dictionary or object. It
 * serializes that with Json.NET, parses the result back into a JObject, and passes it to
 * ZbGateway.MainGateWay.Send with a topic string, the Gateway cluster and a command code. When
 * MainGateWay is null, the null-conditional call skips Send and its arguments, so nothing is built
 * or sent. A whole Logic can also be written to a file as UTF-8 JSON and read back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.IO;

namespace ZigBee.Device
{
    /// <summary>
    /// Json.NET writes every public instance field of this class, including the reply holders
    /// below. A saved file therefore carries whatever was last stored in them.
    /// </summary>
    [Serializable]
    public class Logic
    {
        public string GateWayId;
        public int DataID;

        /// <summary>
        /// Being static, this is shared by all instances and left out of the JSON that SaveLogicObj
        /// writes.
        /// </summary>
        public static string LogistFile = "LogistFile";

        /// <summary>
        /// Each of these fields holds one kind of reply or request body. Of the Set fields, only
        /// setOrGetAddLogic and setReviseAttribute are read by a publish method here; the other
        /// publish methods take their data as arguments instead.
        /// </summary>
        public GetLogicErrorData getLogicError;
        public SetOrGetAddLogicData setOrGetAddLogic;
        public GetLogicInfoData getLogicInfo;
        public GetReviseAttributeData getReviseAttribute;
        public SetReviseAttributeData setReviseAttribute;
        public GetLogicChangeConditionData getLogicChangeCondition;
        public SetLogicChangeConditionData setLogicChangeCondition;
        public GetLogicConditionData getLogicCondition;
        public SetLogicConditionData setLogicCondition;
        public GetLogicChangeActionData getLogicChangeAction;
        public SetLogicChangeActionData setLogicChangeAction;
        public GetLogicDelActionData getLogicDelAction;
        public SetLogicDelActionData setLogicDelAction;
        public GetLogicDelLogicData getLogicDelLogic;
        public GetLogicTimingWillArriveData getLogicTimingWillArrive;
        public GetLogicTimeDelayTriggerData getLogicTimeDelayTrigger;
        public GetLogicExecuteRespo getLogicExecuteRespo;

        /// <summary>
        /// ControlLogiData carries only the inherited LogicId.
        /// </summary>
        public ControlLogiData getControlLogic;

        public  void SaveLogicObj(string logicFilePath)
        {
            // Serialization uses default settings, so list elements are written with their runtime
            // type's fields. The Conditions and Actions lists of GetLogicInfoData are skipped
            // because they are marked JsonIgnore.
            FileUtils.WriteFileByBytes(logicFilePath,Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }

        public static Logic GetLogicByFilePath(string logicFilePath)
        {
            try
            {
                // Default settings store no type names, so a Conditions list read back holds plain
                // ConditionBase objects, and subclass fields such as Datetime or MacAddr are
                // dropped. A file holding the JSON literal null yields null here rather than an
                // exception.
                return JsonConvert.DeserializeObject<Logic>(Encoding.UTF8.GetString(FileUtils.ReadFile(logicFilePath)));
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or malformed JSON, gives a new Logic whose
                // fields are all null or zero instead of an exception.
                return  new Logic();
            }
        }

        /// <summary>
        ///  添加联动
        /// </summary>
        public void AddLogicPublish()
        {
            // setOrGetAddLogic must be set before this is called. A null field serializes to the
            // text null, which JObject.Parse rejects with an exception whenever a gateway exists.
            ZbGateway.MainGateWay?.Send("logic/AddLogic", Cluster_ID.Gateway, Command.AddLogic, JObject.Parse(JsonConvert.SerializeObject(setOrGetAddLogic)));
        }

        /// <summary>
        ///  联动列表请求
        /// </summary>
        public void LogicListPublish()
        {
            // The list request carries no payload, so null is passed as the body.
            ZbGateway.MainGateWay?.Send("Logic/GetLogicList", Cluster_ID.Gateway, Command.GetLogicList, null);
        }

        /// <summary>
        ///  联动信息查询
        /// </summary>
        /// <param name="logicId"></param>
        public void LogicInfoPublish(int logicId)
        {
            // The body is a single key, for example {"LogicId":5} for logicId 5.
            var data = new Dictionary<string, dynamic>() { { "LogicId", logicId } };
            ZbGateway.MainGateWay?.Send("Logic/GetLogicInfo", Cluster_ID.Gateway, Command.GetLogicInfo, JObject.Parse(JsonConvert.SerializeObject(data)));
        }

        /// <summary>
        ///  修改联动
        /// </summary>
        public void ReviseAttributePublish()
        {
            ZbGateway.MainGateWay?.Send("Logic/ReviseAttribute", Cluster_ID.Gateway, Command.ReviseAttribute, JObject.Parse(JsonConvert.SerializeObject(setReviseAttribute)));
        }

        /// <summary>
        ///  增加  或者修改 条件
        /// </summary>
        /// <param name="conditionInfo"></param>
        public void LogicAddOrChangeConditionPublish(SetLogicChangeConditionData conditionInfo)
        {
            var data = new Dictionary<string, dynamic>();
            // Type is compared with ConditionType cast to int, so Time is 0 and Device is 1. It is
            // read before any gateway check, so a null conditionInfo throws even when no gateway
            // is present. Only Time and Device fill the body. Logic, Counter, CountDown,
            // TimeBucket and any unknown code leave data empty, and {} is sent.
            switch (conditionInfo.Type)
            {
                case (int)ConditionType.Time:
                    // Time also requires a matching object: if conditionObj is not a
                    // TimeConditionsInfo, info is null and the reads below throw.
                    var info = conditionInfo.conditionObj as TimeConditionsInfo;
                    // IsValid comes from the inner object, not from conditionInfo.IsValid.
                    // Calendar, FinishTime, WeekDay, DelayTime, TimeZone and DST_WT are never
                    // sent.
                    data = new Dictionary<string, dynamic>()
                    {
                        {"LogicId",conditionInfo.LogicId },
                        {"ConditionId",conditionInfo.ConditionId },
                        {"Type",conditionInfo.Type },
                        {"IsValid",info.IsValid},
                        {"DateType",info.DateType},
                        {"Datetime",info.Datetime},
                        {"Repeat",info.Repeat},
                        {"RemindTime",info.RemindTime},
                        {"EnDelay",info.EnDelay}
                    };
                    break;
                case (int)ConditionType.Device:
                    // Type Device requires conditionObj to be a DeviceConditionsInfo, or deviceInfo
                    // is null and the field reads throw.
                    var deviceInfo = conditionInfo.conditionObj as DeviceConditionsInfo;
                    // AttriButeData2 and Range of the device condition are not part of the
                    // request.
                    data = new Dictionary<string, dynamic>()
                    {
                        {"LogicId",conditionInfo.LogicId },
                        {"ConditionId",conditionInfo.ConditionId },
                        {"Type",conditionInfo.Type },
                        {"IsValid",deviceInfo.IsValid},
                        {"MacAddr",deviceInfo.MacAddr},
                        {"Epoint",deviceInfo.Epoint},
                        {"Cluster_ID",deviceInfo.Cluster_ID},
                        {"AttriButeId",deviceInfo.AttriButeId},
                        {"AttriButeData1",deviceInfo.AttriButeData1}
                    };
                    break;
                case (int)ConditionType.Logic:
                    break;
                case (int)ConditionType.Counter:
                    break;
                case (int)ConditionType.CountDown:
                    break;
                case (int)ConditionType.TimeBucket:
                    break;
            }
            ZbGateway.MainGateWay?.Send("Logic/ChangeCondition", Cluster_ID.Gateway, Command.LogicChangeCondition,JObject.Parse(JsonConvert.SerializeObject(data)));
        }

        /// <summary>
        ///  删除 或者使能 条件
        /// </summary>
        /// <param name="logicId"></param>
        /// <param name="conditionId"></param>
        /// <param name="operation"></param>
        public void DelOrEnabledLogicConditionPublish(int logicId,int conditionId,int operation = 1)
        {
            // Operation is passed through unchecked. It is 1 when the caller omits it.
            var data = new Dictionary<string, dynamic>() { { "LogicId", logicId },
                { "ConditionId",conditionId},
                { "Operation",operation }
            };
            ZbGateway.MainGateWay?.Send("Logic/SetCondition", Cluster_ID.Gateway, Command.LogicSetConditionData, JObject.Parse(JsonConvert.SerializeObject(data)));
        }

        /// <summary>
        ///  增加 修改 动作
        /// </summary>
        /// <param name="actionData"></param>
        public void LogicChangeActionPublish(SetLogicChangeActionData actionData)
        {
            // A null actionData sends nothing at all.
            if (actionData != null)
            {
                var data = new Dictionary<string, dynamic>();

                    // LinkType is matched against the LinkType enum as an int: 0 controls a
                    // device, 1 links a condition and 2 links another logic. 3, 4 and unknown
                    // codes leave data empty, and {} is sent. ConditionId, EnableCondition and
                    // Time are never sent.
                    switch (actionData.LinkType)
                    {
                        case (int)LinkType.ControlDevice:
                            // Only this case keeps DeviceAddr as text and includes TaskList.
                            // TaskList is written as an array of {TaskType, Data1, Data2} objects,
                            // or [] when empty.
                            data = new Dictionary<string, dynamic>() { { "LogicId", actionData.LogicId },
                                { "LinkType",actionData.LinkType },
                                { "DeviceAddr",actionData.DeviceAddr },
                                { "Epoint",actionData.Epoint},
                                { "TaskList",actionData.TaskList }
                            };
                            break;
                        case (int)LinkType.ConditionLink:
                            // Here DeviceAddr must hold a decimal integer; for example, "12" is
                            // sent as the number 12. A null or non-numeric value throws before
                            // anything is sent.
                            int addr = int.Parse(actionData.DeviceAddr);
                            data = new Dictionary<string, dynamic>() { { "LogicId", actionData.LogicId },
                                { "LinkType",actionData.LinkType },
                                { "DeviceAddr",addr },
                                { "Epoint",actionData.Epoint}
                            };
                            break;

                        case (int)LinkType.LogicLinkage:
                            // DeviceAddr carries the other logic's id as text, for example "7"
                            // sent as 7. EnableLogic takes the place of Epoint.
                            int linkedLogicId = int.Parse(actionData.DeviceAddr);
                            data = new Dictionary<string, dynamic>() { { "LogicId", actionData.LogicId },
                                { "LinkType",actionData.LinkType },
                                { "DeviceAddr",linkedLogicId },
                                { "EnableLogic",actionData.EnableLogic}
                            };
                            break;
                        case (int)LinkType.TriggeredAction:

                            break;
                        case (int)LinkType.TriggeredAccelerationAction:

                            break;
                    }

                // The same send happens for every LinkType, including the empty {} body.
                ZbGateway.MainGateWay?.Send("Logic/ChangeAction", Cluster_ID.Gateway, Command.LogicChangeAction, JObject.Parse(JsonConvert.SerializeObject(data)));
            }
        }

        /// <summary>
        ///    删除动作
        /// </summary>
        /// <param name="delActionData"></param>
        public void LogicDelActionPublish(SetLogicDelActionData delActionData)
        {
            // There is no null guard here, so a null delActionData throws at the switch.
            var data = new Dictionary<string, dynamic>();

                // The delete request names the code Type rather than LinkType but uses the same
                // enum values. Cases 3, 4 and unknown codes send {}. ConditionId and
                // SecurityModeId of the argument are never sent.
                switch (delActionData.Type)
                {
                    case (int)LinkType.ControlDevice:
                        // For a device action, the address stays text and the endpoint is
                        // included.
                        data = new Dictionary<string, dynamic>() { { "LogicId", delActionData.LogicId },
                            { "Type",delActionData.Type },
                            { "DeviceAddr",delActionData.DeviceAddr },
                            { "Epoint",delActionData.Epoint }
                        };
                        break;
                    case (int)LinkType.ConditionLink:
                        // As in LogicChangeActionPublish, DeviceAddr must parse as an int, or the
                        // call throws before sending. No Epoint is sent.
                        int addr = int.Parse(delActionData.DeviceAddr);
                        data = new Dictionary<string, dynamic>() { { "LogicId", delActionData.LogicId },
                            { "Type",delActionData.Type },
                            { "DeviceAddr",addr }
                        };
                        break;
                    case (int)LinkType.LogicLinkage:
                        // The linked logic id is parsed from DeviceAddr text, for example "7"
                        // becomes 7.
                        int linkedLogicId = int.Parse(delActionData.DeviceAddr);
                        data = new Dictionary<string, dynamic>() { { "LogicId", delActionData.LogicId },
                            { "Type",delActionData.Type },
                            { "DeviceAddr",linkedLogicId }
                        };
                        break;
                    case (int)LinkType.TriggeredAction:

                        break;
                    case (int)LinkType.TriggeredAccelerationAction:

                        break;
                }

            ZbGateway.MainGateWay?.Send("Logic/DelAction", Cluster_ID.Gateway, Command.LogicDelAction, JObject.Parse(JsonConvert.SerializeObject(data)));
        }

        /// <summary>
        ///  删除联动
        /// </summary>
        /// <param name="logicId"></param>
        public void DelLogicPublish(int logicId)
        {
            // Only the logic id is sent, for example {"LogicId":3}.
            var data = new Dictionary<string, dynamic>() { { "LogicId", logicId } };
            ZbGateway.MainGateWay?.Send("Logic/DelLogic", Cluster_ID.Gateway, Command.DelLogic, JObject.Parse(JsonConvert.SerializeObject(data)));
        }

        /// <summary>
        ///  时间延迟切换查询 指令
        /// </summary>
        /// <param name="logicId"></param>
        /// <param name="conditionId"></param>
        public void LogicTimeDelayTriggerPublish(int logicId, int conditionId)
        {
            // The body pairs the logic with one of its conditions and is sent on the
            // TimingWillArrive topic under the LogicTimeDelayTrigger command.
            var data = new Dictionary<string, dynamic>() { { "LogicId", logicId },
                { "ConditionId",conditionId}
            };
            ZbGateway.MainGateWay?.Send("Logic/TimingWillArrive", Cluster_ID.Gateway, Command.LogicTimeDelayTrigger, JObject.Parse(JsonConvert.SerializeObject(data)));
        }

        /// <summary>
        ///    执行联动指令
        /// </summary>
        /// <param name="logicId"></param>
        public void ControlLogicPublish(int logicId)
        {
            // The logic is named by id alone and sent on the TestActions topic under the
            // ControlLogic command.
            var data = new Dictionary<string, dynamic>() { { "LogicId", logicId } };
            ZbGateway.MainGateWay?.Send("Logic/TestActions", Cluster_ID.Gateway, Command.ControlLogic, JObject.Parse(JsonConvert.SerializeObject(data)));
        }


        /// <summary>
        /// Common base that gives every request and reply type its LogicId.
        /// </summary>
        [Serializable]
        public class LogicBase
        {
            public int LogicId;
        }

        [Serializable]
        public class GetLogicErrorData
        {
            public int Error;
        }

        /// <summary>
        /// LogicName starts as an empty string and IsEnable as 1. The lists start empty rather than
        /// null, so AddLogicPublish sends [] when nothing was added.
        /// </summary>
        public class SetOrGetAddLogicData : LogicBase
        {
            public string LogicName = "";
            public int IsEnable = 1;
            public int Relationship;
            public List<ConditionBase> Conditions = new List<ConditionBase>();
            public List<ActionsInfo> Actions = new List<ActionsInfo>();
        }
        [Serializable] 
        public class LogicListData : LogicBase
        {
            public string LogicName;
            public int IsEnable;
            public int Relationship;
        }

        /// <summary>
        /// Conditions and Actions are marked JsonIgnore. They are never filled from JSON or saved
        /// by SaveLogicObj, and stay empty unless code adds to them.
        /// </summary>
        [Serializable]
        public class GetLogicInfoData : LogicBase
        {
            public int Result;
            public int IsEnable;
            public string LogicName;
            public int Relationship;
            [JsonIgnoreAttribute]
            public List<ConditionBase> Conditions = new List<ConditionBase>();
            [JsonIgnoreAttribute]
            public List<ActionsInfo> Actions = new List<ActionsInfo>();
        }

        /// <summary>
        /// Type holds a ConditionType code, numbered from 0. IsValid defaults to 1.
        /// </summary>
        [Serializable]
        public class ConditionBase
        {
            public int Type;
            public int ConditionId;
            public int IsValid = 1;
        }

        [Serializable]
        public class GetReviseAttributeData : LogicBase
        {
            public int Result;
            public int IsEnable;
            public string LogicName;
            public int Relationship;
        }

        [Serializable]
        public class SetReviseAttributeData : LogicBase
        {
            public string LogicName;
            public int IsEnable = 1;
            public int Relationship;
        }

        [Serializable]
        public class GetLogicChangeConditionData : LogicBase
        {
            public int ConditionId;
            public string IsValid;
            public int Type;
            public int Calendar;
            public int DateType;
            public int Datetime;
            public int FinishTime;
            public int Repeat;
            public int RemindTime;
            public int EnDelay;
            public int DelayTime;
            public int TimeZone;
            public int DST_WT;
            public int TriggerTime;
        }

        /// <summary>
        /// conditionObj carries the type-specific fields that LogicAddOrChangeConditionPublish
        /// reads. That method reads neither this object's own IsValid nor conditionObj's
        /// ConditionId.
        /// </summary>
        [Serializable]
        public class SetLogicChangeConditionData : LogicBase
        {
            public int ConditionId;
            public int Type;
            public int IsValid = 1;
            public ConditionBase conditionObj;
        }

        [Serializable]
        public class GetLogicConditionData : LogicBase
        {
            public int Result;
            public int ConditionId;
            public int Operation;
        }

        /// <summary>
        /// Operation is private, so Json.NET neither writes nor reads it by default.
        /// </summary>
        [Serializable]
        public class SetLogicConditionData : LogicBase
        {
            public int ConditionId;
            int Operation = 1;
        }


        /// <summary>
        /// Mirrors the fields of SetLogicChangeActionData, plus a Result.
        /// </summary>
        [Serializable]
        public class GetLogicChangeActionData : LogicBase
        {
            public int Result;
            public int LinkType;
            public string DeviceAddr;
            public int Epoint;
            public int EnableLogic;
            public int ConditionId;
            public int EnableCondition;
            public int Time;
            public List<TaskListInfo> TaskList = new List<TaskListInfo>();
        }

        [Serializable]
        public class SetLogicChangeActionData : LogicBase
        {
            public int LinkType;
            public string DeviceAddr;
            public int Epoint;
            public int EnableLogic;
            public int ConditionId;
            public int EnableCondition;
            public int Time;
            public List<TaskListInfo> TaskList = new List<TaskListInfo>();
        }

        [Serializable]
        public class GetLogicDelActionData : LogicBase
        {
            public int Result;
            public int Type;
            public string DeviceAddr;
            public int Epoint;
            public int GwId;
        }
        /// <summary>
        /// Only Type, DeviceAddr, LogicId and, for device actions, Epoint reach the request built
        /// by LogicDelActionPublish.
        /// </summary>
        [Serializable]
        public class SetLogicDelActionData : LogicBase
        {
            public int Type;
            public string DeviceAddr;
            public int Epoint;
            public int ConditionId;
            public int SecurityModeId;
        }

        [Serializable]
        public class GetLogicDelLogicData : LogicBase
        {
            public int Result;
        }


        /// <summary>
        /// Shares the time fields of GetLogicChangeConditionData, minus IsValid and Type, plus
        /// WeekDay.
        /// </summary>
        [Serializable]
        public class GetLogicTimingWillArriveData : LogicBase
        {
            public int ConditionId;
            public int Calendar;
            public int DateType;
            public int Datetime;
            public int FinishTime;
            public int Repeat;
            public int WeekDay;
            public int RemindTime;
            public int EnDelay;
            public int DelayTime;
            public int TimeZone;
            public int DST_WT;
            public int TriggerTime;
        }

        [Serializable]
        public class GetLogicTimeDelayTriggerData : LogicBase
        {
            public int Result;
            public int ConditionId;
            public int TriggerTime;
        }


        /// <summary>
        /// No fields of its own; only the inherited LogicId is carried.
        /// </summary>
        [Serializable]
        public class GetLogicExecuteRespo : LogicBase
        {
          
        }

        [Serializable]
        public class ControlLogiData : LogicBase
        {
           
        }

        /// <summary>
        /// Neither this nor the counter, countdown, time-bucket and security condition types below
        /// is read by LogicAddOrChangeConditionPublish. Their types fall into cases that send an
        /// empty body.
        /// </summary>
        [Serializable]
        public class LogicConditionsInfo : ConditionBase
        {
            public int Condition_LogicId;
        }
        [Serializable]
        public class CounterConditionsInfo : ConditionBase
        {
            public string MacAddr;
            public int Epoint;
            public int Cluster_ID;        
            public int AttriButeId;           
            public int AttriButeData1;            
            public int AttriButeData2;          
            public int Range;             
            public int Number;             
            public int Time;          
            public int Cycle;
        }
        [Serializable]
        public class CountdownConditionsInfo : ConditionBase
        {
            public int Time;
        }
        [Serializable]
        public class TimeBucketConditionsInfo : ConditionBase
        {
            public int Calendar;
            public int Datetime;
            public int Datetime2;
            public int FinishTime;
            public int Repeat;
            public int WeekDay;
            public int TimeZone;
            public int DST_WT;
        }
        [Serializable]
        public class SecurityConditionsInfo : ConditionBase
        {
            public int EnOrWithdrawMode;
            public int ModeId;
        }

        /// <summary>
        /// Element type of the Actions lists. It adds security and delay fields that the
        /// single-action requests above never send.
        /// </summary>
        [Serializable]
        public class ActionsInfo
        {
            public int LinkType;
            public string DeviceAddr;
            public int Epoint;
            public int EnableLogic;
            public int ConditionId;
            public int EnableCondition;
            public int Time;
            public int SecuritySetting;
            public int SecurityModeId;
            public int CheckIASStatus;
            public int IsDelayStart;
            public int Password;
            public List<TaskListInfo> TaskList = new List<TaskListInfo>();
        }
        /// <summary>
        /// Declares its own ConditionId beside the inherited one, and setting one leaves the other
        /// unchanged. Of its fields, only IsValid, DateType, Datetime, Repeat, RemindTime and
        /// EnDelay are sent.
        /// </summary>
        [Serializable]
        public class TimeConditionsInfo: ConditionBase
        {
            public int ConditionId;
            public int Calendar;
            public int DateType;
            public int Datetime;
            public int FinishTime;
            public int Repeat;
            public int WeekDay;
            public int RemindTime;
            public int EnDelay;
            public int DelayTime;
            public int TimeZone;
            public int DST_WT;
        }
        [Serializable]
        public class DeviceConditionsInfo : ConditionBase
        {
            public string MacAddr;
            public int Epoint;
            public int Cluster_ID;              //0-0xffff
            public int AttriButeId;             //0-0x64
            public int AttriButeData1;              //0-0xffffffff
            public int AttriButeData2;            //0-0xffffffff
            public int Range;               //0-0xff
        }


        /// <summary>
        /// Sent only inside the TaskList of a ControlDevice action.
        /// </summary>
        [Serializable]
        public class TaskListInfo
        {
            public int TaskType;              //任务类型
            public int Data1;                   //任务数据
            public int Data2;                   //任务数据
        }


      
        /// <summary>
        /// Members are numbered from 0 in declaration order, Time 0 through TimeBucket 5. The
        /// publish methods compare them as ints with incoming Type codes, so reordering members
        /// changes the codes they match.
        /// </summary>
        public enum ConditionType
        {
            Time,
            Device,
            Logic,
            Counter,
            CountDown,
            TimeBucket
        }

        /// <summary>
        /// The LinkType (Type when deleting) codes of an action, numbered from 0 as ConditionType is.
        /// </summary>
        public enum LinkType
        {
            ControlDevice,
            ConditionLink,
            LogicLinkage,
            TriggeredAction,
            TriggeredAccelerationAction
        }
    }
}
