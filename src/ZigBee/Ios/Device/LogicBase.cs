using System;

namespace ZigBee.Ios.Device
{
    /// <summary>
    /// 设备基础类
    /// </summary>
    [Serializable()]
    public class LogicBase
    {
		#region 基础 

        /// <summary>
        /// 是否新设备
        /// </summary>
        public int IsNewDev;

        /// <summary>
        /// 电源开关
        /// </summary>
        public bool Power;

        /// <summary>
        /// 当前属性数据
        /// </summary>
        public int CurrentAttriButeData=0;

        #endregion
    }
}
