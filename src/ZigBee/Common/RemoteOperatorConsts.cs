/*
 * String and character constants shared by the remote and MQTT code.
 */
namespace ZigBee.Common
{
    public sealed class RemoteOperatorConsts
    {
        /// <summary>
        /// Two casings of the same word; an ordinal comparison against one won't match the other.
        /// </summary>
        public const string SUCCESS = "Success";
        public const string SUCCESS_UPPER = "SUCCESS";

        public const string PARAMETER_OR_EMPTY = "ParameterOrEmpty";

        /// <summary>
        /// mqtt客户端连接时固定开头
        /// </summary>
        public const string ZIGBEE_APP_UNDER_STARTS_WITH = "ZigbeeApp_";
        /// <summary>
        /// app连接Mqtt Broker成功
        /// </summary>
        public const string ZIGBEE_APP_CONNECT_MQTT_BROKER_SUCCESS = "/ZigbeeAppConnectMqttBrokerSuccess";

        /// <summary>
        /// Same prefix as ZIGBEE_APP_UNDER_STARTS_WITH without the trailing underscore.
        /// </summary>
        public const string ZIGBEE_APP_STARTS_WITH = "ZigbeeApp";

        public const char CAP_NUMBER = ':';

    }
}
