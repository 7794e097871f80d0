/*
 * Process-wide static settings for the cloud MQTT broker login and the list of report topics.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using ZigBee.Device;

namespace ZigBee.Common
{
    public sealed class GlobalContext
    {
        /// <summary>
        /// 用于登录到server端cloud Brocker 用的固定 clientId
        /// </summary>
        public static string ConnectCloudMqttBrokerClientId { private set; get; }

        /// <summary>
        /// The user name and password, like the client ID, have private setters, so only this class
        /// can assign them.
        /// </summary>
        public static string ConnectCloudMqttBrokerUserName { private set; get; }

        public static string ConnectCloudMqttBrokerPwd { private set; get; }

        /// <summary>
        /// 当前要订阅的topic name list
        /// </summary>
        public static IList<string> CurrentReportTopicNameList { set; get; }= new List<string>();
    }
}
