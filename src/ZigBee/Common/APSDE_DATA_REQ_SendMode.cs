namespace ZigBee.Common
{
    /// <summary>
    /// 设备控制命令的发送方式
    /// </summary>
    public enum APSDE_DATA_REQ_SendMode
    {
        MACACK_APSNOACK = 2,
    }
}
