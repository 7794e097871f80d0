/*
 * Models a thermostat with fan control, keeping the fan mode, local temperature, cooling and
 * heating setpoints and system mode in public fields. These fields start at non-zero defaults: 999
 * for the fan mode, 25 for the temperature and both setpoints, and 3 for the system mode. Each
 * read method requests attributes through the inherited ReadAttri. The fan mode comes from the fan
 * control cluster and every other attribute comes from the thermostat cluster.
 */
using System;
using Newtonsoft.Json.Linq;
using ZigBee.Common;

namespace ZigBee.Device
{
    public class ThermostatObj : CommonDevice
    {
        /// <summary>Get Thermostat StateMode </summary>
         public Int32 CurentFanControlMode = 999;
        /// <summary>Local Thermostat</summary>
         public Int32 LocalThermostat = 25;
        /// <summary>Thermostat CurentCoolingSetpoint</summary>
         public Int32 CurentCoolingSetpoint = 25;
        /// <summary>Thermostat CurentHeatingSetpoint</summary>
         public Int32 CurentHeatingSetpoint = 25;
         /// <summary>Thermostat CurentSystemMode</summary>
         public Int32 CurentSystemMode = 3;
        /// <summary>
        /// Only sets the inherited device type, so the field defaults above stay in place until
        /// they are changed elsewhere.
        /// </summary>
        public ThermostatObj()
        {
            Type = DeviceType.Thermostat;
        }

        /// <summary>Read Thermostat Curent mode </summary>
        public void ReadThermostatCurrentMode()
        {
            // Reads the fan mode attribute from the fan control cluster, not from the thermostat
            // cluster that the other methods use.
            ReadAttri(Cluster_ID.FanControl, AttriButeId.FanMode);       
        }

        /// <summary>Read Thermostat Attribute</summary>
        public void ReadThermostatAttribute()
        {
            // Requests the same four attributes that the single-attribute readers below ask for
            // one at a time.
            ReadAttri(Cluster_ID.Thermostat, AttriButeId.LocalTemperature);
            ReadAttri(Cluster_ID.Thermostat, AttriButeId.SystemMode);
            ReadAttri(Cluster_ID.Thermostat, AttriButeId.CoolingSetpoint);
            ReadAttri(Cluster_ID.Thermostat, AttriButeId.HeatingSetpoint);
        }

        /// <summary>Read LocalTemperature</summary>
        public void ReadThermostatLocalTemperature()
        {
            ReadAttri(Cluster_ID.Thermostat, AttriButeId.LocalTemperature);
        }

        /// <summary>Read CoolingSetpoint</summary>
        public void ReadThermostatCoolingSetpoint()
        {
            ReadAttri(Cluster_ID.Thermostat, AttriButeId.CoolingSetpoint);
        }

        /// <summary>Read HeatingSetpoint </summary>
        public void ReadThermostatHeatingSetpoint()
        {
            ReadAttri(Cluster_ID.Thermostat, AttriButeId.HeatingSetpoint);
        }

        /// <summary>Read Thermostat SystemMode </summary>
        public void ReadThermostatSystemMode()
        {
            ReadAttri(Cluster_ID.Thermostat, AttriButeId.SystemMode);
        }

    }


}
