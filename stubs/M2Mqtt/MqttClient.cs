// Stand-in for the M2Mqtt client (uPLibrary.Networking.M2Mqtt), which NuGet does not serve.
// It has only the members the library calls, and hands the MQTT work on to the MQTTnet client.
using System;
using System.Buffers;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public class MqttClient
    {
        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        private readonly string brokerHostName;
        private readonly IMqttClient client = new MqttClientFactory().CreateMqttClient();

        /// <summary>Connects later, on MQTT's usual port 1883.</summary>
        public MqttClient(string brokerHostName)
        {
            this.brokerHostName = brokerHostName;
            client.ApplicationMessageReceivedAsync += e =>
            {
                MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray()));
                return Task.CompletedTask;
            };
        }

        public bool IsConnected => client.IsConnected;

        /// <summary>Blocks until the broker has accepted the connection; throws when it cannot.</summary>
        public void Connect(string clientId)
        {
            var options = new MqttClientOptionsBuilder().WithTcpServer(brokerHostName, 1883).WithClientId(clientId).Build();
            client.ConnectAsync(options).GetAwaiter().GetResult();
        }

        public void Disconnect()
        {
            client.DisconnectAsync().GetAwaiter().GetResult();
        }

        public void Subscribe(string[] topics, byte[] qosLevels)
        {
            var options = new MqttClientSubscribeOptionsBuilder();
            for (int i = 0; i < topics.Length; i++)
            {
                options.WithTopicFilter(topics[i], (MqttQualityOfServiceLevel)qosLevels[i]);
            }
            client.SubscribeAsync(options.Build()).GetAwaiter().GetResult();
        }

        public void Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            var applicationMessage = new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(message)
                .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)qosLevel).WithRetainFlag(retain).Build();
            client.PublishAsync(applicationMessage).GetAwaiter().GetResult();
        }
    }
}
