/*
 * Numeric codes for device kinds, cluster IDs, attribute IDs and command IDs used by the device
 * code. Several enums give two names one value, which affects ToString, Enum.GetName and switch
 * statements.
 */
namespace ZigBee.Device
{
    public enum DeviceType
    {
        /// <summary>
        /// The values 0x9994 to 0x9999 mark app-side object kinds and don't collide with any device
        /// ID value below.
        /// </summary>
        UnKown = 0x9999,
        ZbGateway = 0x9998,
        Scene = 0x9997,
        Logic = 0x9996,
        Group = 0x9995,
        Security = 0x9994,

        OnOffwitch = 0x0000,       //可通断开关
        LevelControlSwitch = 0x0001,   //可调光开关
        OnOffLight = 0x0100,    //可通断灯 
        DimmableLight = 0x0101, //可调光灯
        ColorDimmableLight = 0x0102,//可调色灯
        OnOffLightSwitch = 0x0103, //可通断开关
        DimmerSwitch = 0x0104,  //可调光开关
        ColorDimmerSwitch = 0x0105,//可调色开关 
        LightSensor = 0x0106, //光照传感器
        OccupancySensor = 0x0107, //存在传感器  

        ExtendedColorLight = 0x0210,//可扩展色灯

        Thermostat = 0x0301,//空调

        TemperatureSensor = 0x0302,//温度传感器

        IASZone = 0x0402,//电磁铁

        /// <summary>
        /// Members aren't in value order: the window covering values 0x0200 to 0x0203 fall below
        /// ExtendedColorLight's 0x0210.
        /// </summary>
        ShadeCurtain = 0x0200,//开关窗帘

        ShadeController = 0x0201,//开关窗帘控制器

        WindowCoveringDevice = 0x0202,//有高度的窗帘

        WindowCoveringController = 0x0203//有高度的窗帘控制器
    }

    public enum Cluster_ID
    {
        /// <summary>
        /// Gateway and Basic share 0x0000, and Switch and RenvetoKey share 0x0006, so ToString on
        /// those values may return either name and a switch can't list both as cases.
        /// </summary>
        Gateway = 0X0000,

        //常见ID
        Basic = 0x0000,

        Identify = 0X0003,

        Groups = 0X0004,

        Scenes = 0X0005,

        Switch = 0x0006,

        LevelControl = 0x0008,

        ColorControl = 0x0300,

        WindowCovering = 0x0102,  //窗帘

        TemperatureMeasurement = 0X0402,

        RelativeHumidityMeasurement = 0X0405,

        /// <summary>
        /// Cluster_ID.Thermostat is 0x0201 while DeviceType.Thermostat is 0x0301, so the shared
        /// name needs its enum prefix.
        /// </summary>
        Thermostat = 0x0201,      //空调

        FanControl = 0X0202,      //风扇控制

        DoorLock = 0x0101,

        IAS = 0X0500,

        RenvetoKey = 0X0006,
        
    }

    public enum AttriButeId
    {
        /// <summary>
        /// An attribute ID only has meaning within its cluster: eight members here are 0x0000, and
        /// IAS, CurrentSaturation, MinMeasuredValue and FanModeSequence all equal 1.
        /// </summary>
        Switch = 0x0000,    //开关 

        LevelControl = 0x0000,    //亮度调节

        DoorLock = 0x0000,   //门锁


        //安防
        IAS = 0X0001,


        CurrentHue = 0x0000, //当前色调  

        CurrentSaturation = 0x0001,   //当前饱和度  

        EnhancedCurrentHu = 0x4000,

        CurrentX = 0x0003,  //  

        CurrentY = 0x0004,


        ColorTemperatureMireds = 0x0007,  //色温
        ColorTempPhysicalMinMireds = 0X400B,//物理最小色温
        ColorTempPhysicalMaxMireds = 0X400C,//物理最大色温

        ColorCapabilities = 0x400A,

        MeasuredValue = 0x0000,    //测量值  
        MinMeasuredValue = 0x0001, //最小测量值
        MaxMeasuredValue = 0x0002, //最大测量值
        Tolerance = 0x0003,        //容差

        FanMode = 0x00,//风速
        FanModeSequence = 0x0001,//风速可选值


        LocalTemperature = 0x00,//空调室内温度
        CoolingSetpoint = 0x0011,//制冷温度
        HeatingSetpoint = 0x0012,//制热温度
        SystemMode = 0x001C,//模式

        WindowCoveringType = 0x0000,//窗帘种类
        CurrentPositionLift = 0x0003,//提升距离
        CurrentPositionLiftPercentage = 0x0008, //提升时的百分比
        InstalledOpenLimitLift = 0x0010,//垂直完全打开高度
        InstalledClosedLimitLift = 0x0011,//垂直完全关闭高度
        InstalledOpenLimitTilt = 0x0012,//倾斜完全打开高度
        InstalledClosedLimitTilt = 0x0013,//倾斜完全关闭高度
        WindowCoveringMode = 0x0017,//控制模式

        RenvetoKey = 0x1985,//按钮声明的ID    

    }

    public enum Command
    {
        /// <summary>
        /// Logic commands span 0x7d0 to 0x7dc, 2000 to 2012 in decimal; the scene commands are
        /// 0x320 and 0x32a, 800 and 810.
        /// </summary>
        AddLogic = 0x7d0,
        ReviseAttribute = 0x7d1,
        GetLogicInfo = 0x7d2,
        GetLogicList = 0x7d4,
        LogicChangeCondition = 0x7d5,
        LogicSetConditionData = 0x7d6,
        LogicChangeAction = 0x7d7,
        LogicDelAction = 0x7d8,
        DelLogic = 0x7d9,
        LogicTimingWillArrive = 0x7da,
        LogicTimeDelayTrigger = 0x7db,
        ControlLogic = 0x7dc,

        SceneGetNewId = 0x320,
        SceneAddMember = 0x32a,
    }

    public enum WindowCoveringCmdId
    {
        /// <summary>
        /// Command IDs within the WindowCovering cluster, 0x0102 in Cluster_ID.
        /// </summary>
        GoToLiftValue = 4,//移动到指定高度
        GoToLiftPercentage = 5,//移动到指定高度百分比
        GoToTiltValue = 7,//移动到指定角度
        GoToTiltPercentpage = 8,//移动到指定角度百分比
    }
}
