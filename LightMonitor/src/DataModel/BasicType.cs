namespace LightMonitor.DataModel
{
    /// <summary>
    /// 数据显示类型
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// The order of the members sets their underlying integer values, so reordering changes any
        /// stored or compared number.
        /// </summary>
        Uint,
        ASCII,
        Hex,
        Int16,
        Int32
    }
    /// <summary>
    /// 字节序
    /// </summary>
    public enum ByteOrder
    {
        MSB,
        LSB
    }
    /// <summary>
    /// 校验类型
    /// </summary>
    public enum CrcType
    {
        CRC8,
        CRC16,
        CRC32
    }
    /// <summary>
    /// 通信类型
    /// </summary>
    public enum CommType
    {
        Read,
        Write,
        ReadAndWrite
    }
    /// <summary>
    /// BMS工作模式
    /// </summary>
    public enum RunMode
    {
        /// <summary>
        /// The underlying values run from 0 upward in this order; adding a new mode in the middle
        /// shifts every mode after it.
        /// </summary>
        DEFAULT,        //默认
        SYS_INIT,       //系统初始化状态
        SYS_WAIT,       //系统等待状态
        HV_ENABLE,      //系统高压拿触点状态
        HV_OUTPUT,      //系统高压输出状态
        FAULT,          //故障运行状态
        DIAG,           //释放状态
        CALB,           //校准模式
        DEBUG,          //调试模式
        SHUT_DOWN,      //停机模式
        PCS_CTRL,       //PCS控制模式
        FACTORY,        //工厂模式
        SLEEP,          //休眠模式
        UPGRADE,        //升级模式
        POWER_OFF,      //报电模式
        MAINTANCE,         //维护模式
    }

    /// <summary>
    /// Ok is the default value 0, so a CommStatus that was never set reads as Ok.
    /// </summary>
    public enum CommStatus
    {
        Ok,
        Error,
        TimeOut,
        RequestError,
        Fail
    }
    public enum WorkMode
    {
        STATIC,
        DISCHARGE,
        CHARGE
    }
}
