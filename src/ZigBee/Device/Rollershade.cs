using System;
using Newtonsoft.Json.Linq;
using ZigBee.Common;
namespace ZigBee.Device
{
    /// <summary>WindowCoverings Device</summary>
    [Serializable]
    public class Rollershade : CurtainBase
    {
        /// <summary>Current position lift</summary>
        public int WcdCurrentPositionLift = 0;

        /// <summary>Type</summary>
        public int WcdType = 0;

        /// <summary>Current position lift percent</summary>
        public int WcdCurrentPositionLiftPercentage = 0;

        /// <summary>Current Mode</summary>
        public int WcdCurrentMode = 0;

        /// <summary>Current open limit Lift</summary>
        public int WcdInstalledOpenLimitLift = 0;

        /// <summary>Current closed limit Lift</summary>
        public int WcdInstalledClosedLimitLift = 0;

        /// <summary>Current open limit Tilt</summary>
        public int WcdInstalledOpenLimitTilt = 0;

        /// <summary>Current closed limit Tilt</summary>
        public int WcdInstalledClosedLimitTilt = 0;

        /// <summary>Create a new device-related-device object</summary>
        public Rollershade()
        {
            // The base type must be set to WindowCoveringDevice so that replies and commands are
            // handled as a window covering.
            Type = DeviceType.WindowCoveringDevice;
        }

        /// <summary>Read WCD_Type</summary>
        public void ReadWcdType()
        {
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.WindowCoveringType);
        }

        /// <summary>Read current position lift</summary>
        public void ReadWcdCurrentPositionLift()
        {
            // Attribute ids are shared with other clusters; a reply is mapped to a field by the
            // pair of cluster and attribute, not by the attribute alone.
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.CurrentPositionLift);
        }

        /// <summary>Read current position lift percent</summary>
        public void ReadWcdCurrentPositionLiftPercentage()
        {
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.CurrentPositionLiftPercentage);
        }

        /// <summary>Read installed open limit</summary>
        public void ReadWcdInstalledOpenLimitLift()
        {
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.InstalledOpenLimitLift);
        }

        /// <summary>Read installed closed limit</summary>
        public void ReadWcdInstalledClosedLimitLift()
        {
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.InstalledClosedLimitLift);
        }

        /// <summary>Read installed open limit Tilt</summary>
        public void ReadWcdInstalledOpenLimitTilt()
        {
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.InstalledOpenLimitTilt);
        }

        /// <summary>Read installed closed limit Tilt</summary>
        public void ReadWcdInstalledClosedLimitTilt()
        {
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.InstalledClosedLimitTilt);
        }

        /// <summary>Read current mode</summary>
        public void ReadWcdCurrentMode()
        {
            ReadAttri(Cluster_ID.WindowCovering, AttriButeId.WindowCoveringMode);
        }

        /// <summary>Control Go to Lift Value</summary>
        /// <param name="value">goto Lift value</param>
        public void WcdGoToLiftValue(int value)
        {
            // The command is built as JSON, encrypted as a whole, and then published under the
            // "DeviceControl" topic; the four movement methods differ only in the command id.
            var CmdJson = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", DeviceEpoint },
                { "Cluster_ID", (int) Cluster_ID.WindowCovering },
                { "Command", (int) WindowCoveringCmdId.GoToLiftValue },
                { "SendMode", (int) ZigBee.Common.APSDE_DATA_REQ_SendMode.MACACK_APSNOACK },
                {
                    "Data", new JObject
                    {
                        { "Value", value }
                    }
                }
            };
            //Send Go to Lift command
            Gateway?.Send("DeviceControl", SecuritySet.Encryption(CmdJson.ToString()));
        }

        /// <summary>Control Go to Tilt Value</summary>
        /// <param name="value">goto Tilt value</param>
        public void WcdGoToTiltValue(int value)
        {
            var CmdJson = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", DeviceEpoint },
                { "Cluster_ID", (int) Cluster_ID.WindowCovering },
                { "Command", (int) WindowCoveringCmdId.GoToTiltValue },
                { "SendMode", (int) ZigBee.Common.APSDE_DATA_REQ_SendMode.MACACK_APSNOACK },
                {
                    "Data", new JObject
                    {
                        { "Value", value }
                    }
                }
            };
            //Send Go to Tilt command
            Gateway?.Send("DeviceControl", SecuritySet.Encryption(CmdJson.ToString()));
        }

        /// <summary>Control Go to Lift Percentpage</summary>
        /// <param name="value">goto Lift Percentpage</param>
        public void WcdGoToLiftPercentpage(int value)
        {
            // Lift and tilt each have an absolute form and a percentage form, sent as separate
            // commands with the same payload shape.
            var CmdJson = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", DeviceEpoint },
                { "Cluster_ID", (int) Cluster_ID.WindowCovering },
                { "Command", (int) WindowCoveringCmdId.GoToLiftPercentage },
                { "SendMode", (int) ZigBee.Common.APSDE_DATA_REQ_SendMode.MACACK_APSNOACK },
                {
                    "Data", new JObject
                    {
                        { "Value", value }
                    }
                }
            };
            //Send Go to Lift command
            Gateway?.Send("DeviceControl", SecuritySet.Encryption(CmdJson.ToString()));
        }

        /// <summary>Control Go to Tilt Percentpage</summary>
        /// <param name="value">goto Tilt Percentpage</param>
        public void WcdGoToTiltPercentpage(int value)
        {
            // Uses the GoToTiltPercentpage command id as named in WindowCoveringCmdId.
            var CmdJson = new JObject
            {
                { "DeviceAddr", DeviceAddr },
                { "Epoint", DeviceEpoint },
                { "Cluster_ID", (int) Cluster_ID.WindowCovering },
                { "Command", (int) WindowCoveringCmdId.GoToTiltPercentpage },
                { "SendMode", (int) ZigBee.Common.APSDE_DATA_REQ_SendMode.MACACK_APSNOACK },
                {
                    "Data", new JObject
                    {
                        { "Value", value }
                    }
                }
            };
            //Send Go to Tilt command
            Gateway?.Send("DeviceControl", SecuritySet.Encryption(CmdJson.ToString()));
        }
    }
}
