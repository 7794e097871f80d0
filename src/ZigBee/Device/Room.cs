using System;

namespace ZigBee.Device
{
    /// <summary>
    /// 房间类
    /// </summary>
    [Serializable]
    public class Room
    {

    }
}
