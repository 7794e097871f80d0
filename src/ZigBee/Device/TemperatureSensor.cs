/*
 * Models a temperature and humidity sensor. It keeps the current, minimum, maximum and tolerance
 * values for both quantities in public fields, which all start at zero. Each read method calls the
 * inherited ReadAttri twice, first on the temperature measurement cluster and then on the relative
 * humidity cluster, with the same attribute id for both. No code in this class writes the fields.
 */
using System;
using Newtonsoft.Json.Linq;
using ZigBee.Common;

namespace ZigBee.Device
{
    public class TemperatureSensor : CommonDevice
    {
        /// <summary>Temperature</summary>
        public int CurentTemperature = 0;
        /// <summary>Temperature，Min 温度最小值</summary>
        public int MinTemperature = 0;
        /// <summary>Temperature，Max 温度最大值</summary>
        public int MaxTemperature = 0;
        /// <summary>Temperature Tolerance 温度精确度 </summary>
        public int TorleranceTemperature = 0;

         /// <summary>Humidity</summary>
        public int CurentHumidity = 0;
        /// <summary>Humidity，Min </summary>
        public int MinHumidity = 0;
        /// <summary>Humidity，Max  </summary>
        public int MaxHumidity = 0;
        /// <summary>Humidity Tolerance  </summary>
        public int ToleranceHumidity = 0;

        /// <summary>
        /// Only sets the inherited device type, so every reading stays zero until something outside
        /// this class assigns it.
        /// </summary>
        public TemperatureSensor()
        {
            Type = DeviceType.TemperatureSensor;
        }

        /// <summary>Read Temperature And Relative Humidity</summary>
        public void ReadTemperature()
        {
            // Both requests use MeasuredValue, so only the cluster id tells the temperature read
            // apart from the humidity read.
            ReadAttri(Cluster_ID.TemperatureMeasurement, AttriButeId.MeasuredValue);    
            ReadAttri(Cluster_ID.RelativeHumidityMeasurement, AttriButeId.MeasuredValue);    
        }

        /// <summary>ReadMinMeasuredValue</summary>
        public void ReadMinMeasuredValue()
        {
            ReadAttri(Cluster_ID.TemperatureMeasurement, AttriButeId.MinMeasuredValue);
            ReadAttri(Cluster_ID.RelativeHumidityMeasurement, AttriButeId.MinMeasuredValue);                               
        }

        /// <summary>ReadMaxMeasuredValue</summary>
        public void ReadMaxMeasuredValue()
        {
            // Follows the same two-cluster pattern as the minimum read above, with
            // MaxMeasuredValue as the attribute.
            ReadAttri(Cluster_ID.TemperatureMeasurement, AttriButeId.MaxMeasuredValue);     
            ReadAttri(Cluster_ID.RelativeHumidityMeasurement, AttriButeId.MaxMeasuredValue);      
        }

        /// <summary>ReadTolerance</summary>
        public void ReadTolerance()
        {
            ReadAttri(Cluster_ID.TemperatureMeasurement, AttriButeId.Tolerance);
            ReadAttri(Cluster_ID.RelativeHumidityMeasurement, AttriButeId.Tolerance);
        }
        
    }


}
